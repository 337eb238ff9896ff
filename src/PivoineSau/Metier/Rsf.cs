/*
 * Checks and summarises the RSF file, made of A invoice lines each followed by their B service
 * lines. The preliminary check stops at the first structural error. The format check writes every
 * error to ERREURS_RSF.txt. HOSP-FACT links invoices to stays, and CTLF.txt marks each invoice as
 * attached, unknown, or linked to a stay absent from the RPS. LETCLE.txt totals services by key
 * letter.
 */
using System;
using System.Linq;
using Quatevia.Pmsi.Commun;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
  /// <summary>
  /// Contrôle préliminaire (bloquant) du fichier RSF
  /// </summary>
  public static class CtlPrelRSF
  {
    public static bool TtPrelRSF()
    {
      return TtPrel(56);
    }

    public static bool TtPrelRSF2014()
    {
      return TtPrel(64);
    }

    /// <summary>
    /// A lines are 40 characters; B lines are 56, or 64 in the 2014 layout, which adds an end date.
    /// </summary>
    private static bool TtPrel(int longueurB)
    {
      return Moteur.Controler(Moteur.FicRSF, null, (t, i) =>
      {
        // Searches backwards from i; a B line needs an earlier A line with the same invoice number
        // in columns 10–29, and -1 means none.
        int a = Array.FindLastIndex(t, i, l => l.StartsWith("A"));
        return !t[i].StartsWith("A") && !t[i].StartsWith("B") ? "type d'enregistrement incorrect"
          : t[i].Length != (t[i][0] == 'A' ? 40 : longueurB) ? "longueur " + t[i].Length + " incorrecte pour le type " + t[i][0]
          : t[i].Substring(1, 9) != t[0].Substring(1, 9) ? "FINESS différent de la première ligne"
          : t[i][0] == 'B' && (a < 0 || t[a].Substring(10, 20) != t[i].Substring(10, 20)) ? "prestation sans sa facture" : null;
      });
    }
  }

  /// <summary>
  /// Contrôle des formats des RSF, erreurs dans ERREURS_RSF.txt
  /// </summary>
  public static class CtlFormatRSF
  {
    public static bool VerificationFormat()
    {
      return Moteur.Controler(Moteur.FicRSF, "ERREURS_RSF.txt", (t, i) =>
      {
        // For an A line, sums the amounts of the B lines right after it, up to the next A; a
        // non-numeric amount adds 0. A 150 with B 100 and B 50 matches; A 151 does not.
        long somme = t[i][0] != 'A' ? 0 : t.Skip(i + 1).TakeWhile(b => b[0] == 'B').Sum(b => Moteur.Nombre(b.Substring(30, 10), out long q) ? q : 0);
        // B lines need a start date (40–47) in the period, a key letter (48–52) and a nonzero
        // quantity (53–55); a 64-character line also needs an end date (56–63) not before the
        // start.
        return !Moteur.Nombre(t[i].Substring(30, 10), out long m) ? "montant non numérique"
          : t[i][0] == 'A' ? (somme != m ? "montant différent de la somme des prestations (" + somme + ")" : null)
          : !Moteur.Date(t[i].Substring(40, 8), out DateTime d) || !Moteur.DansPeriode(d) ? "date de début invalide ou hors période"
          : t[i].Substring(48, 5).Trim() == "" ? "lettre clé absente"
          : !Moteur.Nombre(t[i].Substring(53, 3), out long n) || n == 0 ? "quantité incorrecte"
          : t[i].Length == 64 && (!Moteur.Date(t[i].Substring(56, 8), out DateTime f) || f < d) ? "date de fin invalide" : null;
      });
    }
  }

  /// <summary>
  /// Fichier HOSP-FACT : création automatique et chargement
  /// </summary>
  public static class TtHOSPFACT
  {
    public static bool CreerAuto()
    {
      Moteur.FicHospFact = Moteur.CreerAuto("HOSP-FACT.txt");
      return true;
    }

    public static bool ChargerHOSPFACT()
    {
      return Moteur.Charger(Moteur.FicHospFact, Moteur.HospFact);
    }
  }

  /// <summary>
  /// Totaux des prestations par lettre clé dans LETCLE.txt
  /// </summary>
  public static class LetClePsy
  {
    public static bool CreerLETCLE()
    {
      // For each key letter, gives a 6-digit quantity total and a 12-digit amount total: PJ with
      // 010 + 010 and 100 + 30 gives "PJ   000020000000000130".
      Moteur.Ecrire("LETCLE.txt", Moteur.Lire(Moteur.FicRSF).Where(l => l[0] == 'B').GroupBy(l => l.Substring(48, 5)).OrderBy(g => g.Key)
        .Select(g => g.Key + g.Sum(l => long.Parse(l.Substring(53, 3))).ToString("D6") + g.Sum(l => long.Parse(l.Substring(30, 10))).ToString("D12")));
      return true;
    }
  }

  /// <summary>
  /// Contrôle des factures dans CTLF.txt
  /// </summary>
  public static class Ctlf
  {
    public static bool CreerCTLF()
    {
      string[] sejours = Moteur.Lire(Moteur.FicRPS).Select(l => l.Substring(9, 20).Trim()).ToArray();
      // Line is invoice (20 characters), then the linked stay padded to 20 with 0 if it is in the
      // RPS or 2 if not, or 20 blanks and 1 when HOSP-FACT has no entry.
      string[] ctlf = Moteur.Lire(Moteur.FicRSF).Where(l => l[0] == 'A').Select(l => l.Substring(10, 20)
        + (Moteur.HospFact.TryGetValue(l.Substring(10, 20).Trim(), out string s) ? s.PadRight(20) + (sejours.Contains(s) ? "0" : "2") : new string(' ', 20) + "1")).ToArray();
      // Counts codes 1 and 2 together.
      Suivi.Renseigne(ctlf.Count(c => !c.EndsWith("0")) + " facture(s) non rattachée(s) à un séjour des RPS.");
      Moteur.Ecrire("CTLF.txt", ctlf);
      return true;
    }
  }
}
