using System;
using System.IO;
using Quatevia.Pmsi.Pivoine.ControleExterne;

/// <summary>
/// Exemple.exe dossier année trimestre mois : contrôle externe des fichiers du dossier
/// </summary>
public static class Exemple
{
  public static void Main(string[] a)
  {
    Func<string, string> f = nom => Path.Combine(a[0], nom + ".txt");
    ControlExt c = new ControlExt { FicRPS = f("RPS"), FicRPA = f("RAA"), FicVidHosp = f("VID-HOSP"), FicHospPmsi = f("HOSP-PMSI"), FicRSF = f("RSF"), FicHospFact = f("HOSP-FACT"), Annee = a[1], Trimestre = a[2], Mois = a[3] };
    bool ok = c.InitialiserMoteur(), n = string.CompareOrdinal(a[1], "2014") >= 0;
    Console.WriteLine("InitialiserMoteur : " + ok);
    Func<bool>[] etapes = { n ? c.LancerCtlRPS2014 : (Func<bool>)c.LancerCtlRPS, n ? c.LancerCtlRPSA2014 : (Func<bool>)c.LancerCtlRPSA, n ? c.LancerCtlRSF2014 : (Func<bool>)c.LancerCtlRSF, c.LancerHOSPFACT, c.LancerCtlRSFA, c.LancerRPA, c.LancerChainage };
    foreach (Func<bool> e in ok ? etapes : new Func<bool>[0])
    {
      Console.WriteLine(e.Method.Name + " : " + e());
    }
  }
}
