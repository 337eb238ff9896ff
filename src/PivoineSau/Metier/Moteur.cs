/*
 * Holds the shared state of a control run in static fields, plus the helpers every step uses.
 * InitialiserExt sets the file paths and period and empties the four tables. PreTraitement then
 * places RepTravail beside the RPS or RAA file; Ecrire and CreerAuto need it. Controler applies a
 * per-line rule and either stops at the first error or writes a full report. CtlPrel and Charger
 * are built on Controler, and DansPeriode judges dates against Annee and Mois.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Atih;
using Quatevia.Pmsi.Commun;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
  /// <summary>
  /// Variables générales du traitement et outils communs aux étapes
  /// </summary>
  public static class Moteur
  {
    public static string FicRPS, FicRPA, FicVidHosp, FicHospPmsi, FicRSF, FicHospFact, Annee, Trimestre, Mois, RepTravail, AnoLog;
    public static bool BoolTraitementRPSOK;
    // séjour -> N° administratif, facture -> séjour, N° administratif -> codes retour + clé, N° administratif -> N° d'index
    public static Dictionary<string, string> HospPmsi = new Dictionary<string, string>(), HospFact = new Dictionary<string, string>(), Chainage = new Dictionary<string, string>();
    public static Dictionary<string, int> Index = new Dictionary<string, int>();

    public static bool InitialiserExt(string ficRPS, string ficRPA, string ficVidHosp, string ficHospPmsi, string ficRSF, string ficHospFact, string annee, string trimestre, string mois)
    {
      FicRPS = ficRPS;
      FicRPA = ficRPA;
      FicVidHosp = ficVidHosp;
      FicHospPmsi = ficHospPmsi;
      FicRSF = ficRSF;
      FicHospFact = ficHospFact;
      Annee = annee;
      Trimestre = trimestre;
      Mois = mois;
      HospPmsi.Clear();
      HospFact.Clear();
      Index.Clear();
      Chainage.Clear();
      // A value counts only at its exact length and all digits, else -1: month "03" passes, "3" or
      // null gives -1.
      Func<string, int, long> entier = (s, lg) => s != null && s.Length == lg && Nombre(s, out long n) ? n : -1;
      long t = entier(trimestre, 1), m = entier(mois, 2);
      if (entier(annee, 4) < 0 || t < 1 || t > 4 || m < 1 || m > 12)
      {
        Suivi.Renseigne("Période incorrecte : année sur 4 chiffres, trimestre de 1 à 4, mois de 01 à 12.");
        return false;
      }
      return true;
    }

    public static string[] Lire(string fic)
    {
      // A missing file reads as zero lines, which Controler then reports as empty or absent.
      return File.Exists(fic) ? File.ReadAllLines(fic) : new string[0];
    }

    public static void Ecrire(string nom, IEnumerable<string> lignes)
    {
      // RepTravail must be set by PreTraitement first; Path.Combine throws on a null folder.
      File.WriteAllLines(Path.Combine(RepTravail, nom), lignes);
    }

    public static bool Nombre(string s, out long n)
    {
      n = 0;
      // The digit test rejects signs and spaces that long.TryParse would accept; an empty string
      // passes it but fails the parse.
      return s.All(char.IsDigit) && long.TryParse(s, out n);
    }

    public static bool Date(string s, out DateTime d)
    {
      return DateTime.TryParseExact(s, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
    }

    public static bool DansPeriode(DateTime d)
    {
      // The month is only an upper bound within the year: with 2014 and 03, any 2014 date up to
      // March passes and April does not.
      return d.Year == int.Parse(Annee) && d.Month <= int.Parse(Mois);
    }

    public static string Age(string naissance, string date)
    {
      Date(naissance, out DateTime n);
      Date(date, out DateTime d);
      // One year is taken off when the birthday has not yet come in the year of date: 15061980 to
      // 01012014 gives 34 − 1 = "033".
      return (d.Year - n.Year - (d < n.AddYears(d.Year - n.Year) ? 1 : 0)).ToString("D3");
    }

    // Sans rapport, contrôle bloquant : s'arrête à la première erreur
    public static bool Controler(string fic, string rapport, Func<string[], int, string> regle)
    {
      string[] t = Lire(fic);
      List<string> erreurs = new List<string>();
      if (t.Length == 0)
      {
        // An empty or missing file counts as an error, so it fails in both modes.
        erreurs.Add("Le fichier " + fic + " est vide ou absent");
      }
      for (int i = 0; i < t.Length && (rapport != null || erreurs.Count == 0); i++)
      {
        string e = regle(t, i);
        if (e != null)
        {
          // Line numbers in messages are 1-based.
          erreurs.Add("Ligne " + (i + 1) + " : " + e);
        }
      }
      if (rapport != null)
      {
        // The report is written even with no errors, so a rerun replaces older results.
        Ecrire(rapport, erreurs);
      }
      if (erreurs.Count > 0)
      {
        Suivi.Renseigne(rapport == null ? erreurs[0] : erreurs.Count + " erreur(s), voir " + rapport);
      }
      return erreurs.Count == 0;
    }

    // Contrôle préliminaire des RPS et des RAA
    public static bool CtlPrel(string fic, int longueur)
    {
      return Controler(fic, null, (t, i) => t[i].Length != longueur ? "longueur " + t[i].Length + " au lieu de " + longueur
        : t[i].Substring(0, 9) != t[0].Substring(0, 9) ? "FINESS différent de la première ligne" : null);
    }

    // Charge HOSP-PMSI ou HOSP-FACT : clé en 20,20, valeur en 0,20
    public static bool Charger(string fic, Dictionary<string, string> table)
    {
      return Controler(fic, null, (t, i) =>
      {
        if (t[i].Length != 40)
        {
          return "longueur " + t[i].Length + " au lieu de 40";
        }
        // Both sides are trimmed; a later duplicate key overwrites an earlier one.
        table[t[i].Substring(20, 20).Trim()] = t[i].Substring(0, 20).Trim();
        return null;
      });
    }

    // Crée HOSP-PMSI ou HOSP-FACT : chaque séjour des RPS y est son propre lien
    public static string CreerAuto(string nom)
    {
      // Each distinct stay, padded to 20, appears twice on one 40-character line; the returned
      // full path replaces the caller's input path.
      Ecrire(nom, Lire(FicRPS).Select(l => l.Substring(9, 20)).Distinct().Select(s => s + s));
      return Path.Combine(RepTravail, nom);
    }
  }

  /// <summary>
  /// Prétraitement : dossier de travail
  /// </summary>
  public static class PreTraitement
  {
    public static bool LancerPreTraitement()
    {
      // The RPS file takes precedence; the RAA file places the folder only when no RPS file
      // exists.
      string fic = File.Exists(Moteur.FicRPS) ? Moteur.FicRPS : Moteur.FicRPA;
      if (!File.Exists(fic))
      {
        Suivi.Renseigne("Aucun fichier RPS ni RAA à traiter.");
        return false;
      }
      Moteur.RepTravail = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fic)), "PIVOINE");
      // CreateDirectory does nothing if the folder already exists, so reruns reuse it.
      Directory.CreateDirectory(Moteur.RepTravail);
      return true;
    }
  }

  /// <summary>
  /// Montage de la FOIN pour le chaînage
  /// </summary>
  public static class VirtualFoin
  {
    /// <summary>
    /// Set by MonteDisquetteFOIN; TtChainage calls Occulter through it, so it must be mounted
    /// before chaining.
    /// </summary>
    public static Foin Foin;

    public static void MonteDisquetteFOIN()
    {
      Foin = new Foin();
    }
  }
}
