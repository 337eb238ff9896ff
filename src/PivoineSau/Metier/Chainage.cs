/*
 * Builds the patient-linking outputs from VID-HOSP. Process fills Moteur.Chainage: for each
 * administrative number it stores three return-code digits, then either a 17-character key from
 * Occulter or 17 'x' when any digit is not 0. GenererANO writes that table to ANO-HOSP.txt and
 * joins it with Moteur.Index into ANO.txt. Rapports counts both tables into RAPPORT_CHAINAGE.txt.
 * Index must already be filled by the RPS anonymisation, or ANO.txt and the stay count stay empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quatevia.Pmsi.Commun;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
  /// <summary>
  /// Chaînage : codes retour et clé anonyme de chaque N° administratif du VID-HOSP
  /// </summary>
  public static class TtChainage
  {
    public static bool Process()
    {
      if (!File.Exists(Moteur.FicVidHosp))
      {
        Suivi.Renseigne("Fichier VID-HOSP absent : chaînage impossible.");
        return false;
      }
      foreach (string v in Moteur.Lire(Moteur.FicVidHosp))
      {
        // Padding to 42 lets short lines be cut: columns 20–32 are the NIR, 33–40 the ddMMyyyy
        // birth date and 41 the sex.
        string l = v.PadRight(42), nir = l.Substring(20, 13), naissance = l.Substring(33, 8);
        // Digits are 1 for a NIR with a blank, 1 for an invalid birth date, and 1 for a sex other
        // than 1 or 2. A line holding only "15061980" plus sex "1" gives "100".
        string codes = (nir.Any(char.IsWhiteSpace) ? "1" : "0") + (Moteur.Date(naissance, out _) ? "0" : "1") + (l[41] == '1' || l[41] == '2' ? "0" : "1");
        // A repeated administrative number overwrites its earlier entry; only "000" codes get a
        // real key.
        Moteur.Chainage[l.Substring(0, 20).Trim()] = codes + (codes == "000" ? VirtualFoin.Foin.Occulter(nir + naissance + l[41]) : new string('x', 17));
      }
      return true;
    }
  }

  /// <summary>
  /// Fichiers ANO-HOSP.txt et ANO.txt
  /// </summary>
  public class GenererANO
  {
    public string AnoLog; // séjours sans ligne dans le VID-HOSP

    public static bool CreerANOHOSP()
    {
      Moteur.Ecrire("ANO-HOSP.txt", Moteur.Chainage.Select(p => p.Key.PadRight(20) + p.Value));
      return true;
    }

    public bool CreerAno()
    {
      IEnumerable<KeyValuePair<string, int>> index = Moteur.Index.OrderBy(p => p.Value);
      // Stays come in index order; the method returns false when any is missing from VID-HOSP, but
      // ANO.txt is still written for the others.
      AnoLog = string.Concat(index.Where(p => !Moteur.Chainage.ContainsKey(p.Key)).Select(p => "Séjour " + p.Key + " absent du fichier VID-HOSP" + Environment.NewLine));
      Moteur.Ecrire("ANO.txt", index.Where(p => Moteur.Chainage.ContainsKey(p.Key)).Select(p => p.Value.ToString("D10") + Moteur.Chainage[p.Key]));
      return AnoLog == "";
    }
  }

  /// <summary>
  /// Rapport du chaînage dans RAPPORT_CHAINAGE.txt
  /// </summary>
  public static class Rapports
  {
    public static bool RapportChainage()
    {
      // The same NIR, birth date and sex give the same key, so two stays of one patient count as
      // one distinct patient.
      string[] valides = Moteur.Chainage.Values.Where(c => c.StartsWith("000")).ToArray();
      string[] rapport =
      {
        "Séjours dans RPSA : " + Moteur.Index.Count,
        "Lignes de VID-HOSP : " + Moteur.Lire(Moteur.FicVidHosp).Length,
        "Clés valides : " + valides.Length,
        "Clés en erreur : " + (Moteur.Chainage.Count - valides.Length),
        "Patients distincts : " + valides.Distinct().Count()
      };
      foreach (string r in rapport)
      {
        Suivi.Renseigne(r);
      }
      Moteur.Ecrire("RAPPORT_CHAINAGE.txt", rapport);
      return true;
    }
  }
}
