/*
 * Writes anonymous RPS and RAA copies to the work folder, replacing identifiers and dates with an
 * index and an age. The RPS pass looks each stay up in Moteur.HospPmsi and fills Moteur.Index,
 * which GenererANO and Rapports read. If a stay is missing, the pass stops before RPSA.txt is
 * written.
 */
using System.Collections.Generic;
using System.Linq;
using Quatevia.Pmsi.Commun;

namespace Quatevia.Pmsi.PivoineOQN.Metier.Anonymisation
{
  /// <summary>
  /// Anonymisation des RPS dans RPSA.txt
  /// </summary>
  public static class AnonymisationRPS
  {
    public static bool Anonymiser()
    {
      return Anonymiser(false);
    }

    public static bool Anonymiser2014()
    {
      return Anonymiser(true);
    }

    private static bool Anonymiser(bool moisFin)
    {
      List<string> rpsa = new List<string>();
      foreach (string l in Moteur.Lire(Moteur.FicRPS))
      {
        if (!Moteur.HospPmsi.TryGetValue(l.Substring(9, 20).Trim(), out string adm))
        {
          Suivi.Renseigne("Le séjour " + l.Substring(9, 20).Trim() + " est absent du fichier HOSP-PMSI.");
          return false;
        }
        if (!Moteur.Index.ContainsKey(adm))
        {
          // Index numbers count up in order of first appearance, so several rows of one
          // administrative number share one number.
          Moteur.Index[adm] = Moteur.Index.Count + 1;
        }
        // Birth 15061980 and start 01012014 give age "033"; the 2014 variant appends chars 47–52,
        // for example "012014" from end date 10012014.
        rpsa.Add(l.Substring(0, 9) + Moteur.Index[adm].ToString("D10") + Moteur.Age(l.Substring(29, 8), l.Substring(37, 8)) + l.Substring(53) + (moisFin ? l.Substring(47, 6) : ""));
      }
      Moteur.Ecrire("RPSA.txt", rpsa);
      return true;
    }
  }

  /// <summary>
  /// Anonymisation des RAA dans R3A.txt
  /// </summary>
  public static class AnonymisationRAA
  {
    public static bool Anonymiser()
    {
      Moteur.Ecrire("R3A.txt", Moteur.Lire(Moteur.FicRPA).Select(l => l.Substring(0, 9) + Moteur.Age(l.Substring(29, 8), l.Substring(37, 8)) + l.Substring(39, 6) + l.Substring(45)));
      return true;
    }
  }
}
