using System;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
  /// <summary>
  /// Contrôle préliminaire (bloquant) du fichier RPS
  /// </summary>
  public static class CtlPrelRps
  {
    public static bool TtPrelRPS()
    {
      // RPS lines are exactly 65 characters.
      return Moteur.CtlPrel(Moteur.FicRPS, 65);
    }
  }

  /// <summary>
  /// Contrôle des formats des RPS, erreurs dans ERREURS_RPS.txt
  /// </summary>
  public static class CtlFormatRPS
  {
    public static bool VerifFormat()
    {
      // Only the first failing rule is reported per line. Fields: birth 29, start 37, end 45, sex
      // 53, days 56–58, diagnosis 59–64. Days may not exceed the inclusive span: 01012014 to
      // 10012014 allows 10.
      return Moteur.Controler(Moteur.FicRPS, "ERREURS_RPS.txt", (t, i) =>
        !Moteur.Date(t[i].Substring(29, 8), out _) || !Moteur.Date(t[i].Substring(37, 8), out DateTime d) || !Moteur.Date(t[i].Substring(45, 8), out DateTime f) ? "date invalide"
        : d > f ? "début de séquence après la fin"
        : !Moteur.DansPeriode(f) ? "fin de séquence hors période"
        : t[i][53] != '1' && t[i][53] != '2' ? "sexe incorrect"
        : !Moteur.Nombre(t[i].Substring(56, 3), out long j) || j > (f - d).Days + 1 ? "jours de présence incorrects"
        : t[i].Substring(59, 6).Trim() == "" ? "diagnostic principal absent" : null);
    }
  }

  /// <summary>
  /// Fichier HOSP-PMSI : création automatique et chargement
  /// </summary>
  public static class TtHospPmsi
  {
    public static bool CreerAuto()
    {
      // Replaces the configured path with the file generated in the working folder.
      Moteur.FicHospPmsi = Moteur.CreerAuto("HOSP-PMSI.txt");
      return true;
    }

    public static bool ChargerHOSPPMSI()
    {
      return Moteur.Charger(Moteur.FicHospPmsi, Moteur.HospPmsi);
    }
  }

  /// <summary>
  /// Contrôle préliminaire (bloquant) du fichier RAA
  /// </summary>
  public static class CtlPrelRAA
  {
    public static bool TtPrelRAA()
    {
      // RAA lines are exactly 54 characters.
      return Moteur.CtlPrel(Moteur.FicRPA, 54);
    }
  }

  /// <summary>
  /// Contrôle des formats des RAA, erreurs dans ERREURS_RAA.txt
  /// </summary>
  public static class CtlFormatRAA
  {
    public static bool VerifFormat()
    {
      // Act date at 37, sex at 45, diagnosis 48–53. Only the act date is checked against the
      // period.
      return Moteur.Controler(Moteur.FicRPA, "ERREURS_RAA.txt", (t, i) =>
        !Moteur.Date(t[i].Substring(29, 8), out _) || !Moteur.Date(t[i].Substring(37, 8), out DateTime a) ? "date invalide"
        : !Moteur.DansPeriode(a) ? "acte hors période"
        : t[i][45] != '1' && t[i][45] != '2' ? "sexe incorrect"
        : t[i].Substring(48, 6).Trim() == "" ? "diagnostic principal absent" : null);
    }
  }
}
