/*
 * Command-line driver: args[0] is the folder holding the six .txt inputs, and args[1..3] are the
 * year, quarter and month. It prints InitialiserMoteur's result, then each step's method name and
 * result. From year "2014" on, an ordinal string comparison picks the 2014 variants.
 */
using System;
using System.IO;
using Quatevia.Pmsi.Pivoine.ControleExterne;

/// <summary>
/// Exemple.exe dossier année trimestre mois : contrôle externe des fichiers du dossier
/// </summary>
public static class Exemple
{
  public static void Main(string[] args)
  {
    Func<string, string> fichier = nom => Path.Combine(args[0], nom + ".txt");
    ControlExt c = new ControlExt { FicRPS = fichier("RPS"), FicRPA = fichier("RAA"), FicVidHosp = fichier("VID-HOSP"), FicHospPmsi = fichier("HOSP-PMSI"), FicRSF = fichier("RSF"), FicHospFact = fichier("HOSP-FACT"), Annee = args[1], Trimestre = args[2], Mois = args[3] };
    bool ok = c.InitialiserMoteur(), format2014 = string.CompareOrdinal(args[1], "2014") >= 0;
    Console.WriteLine("InitialiserMoteur : " + ok);
    Func<bool>[] etapes = { format2014 ? c.LancerCtlRPS2014 : (Func<bool>)c.LancerCtlRPS, format2014 ? c.LancerCtlRPSA2014 : (Func<bool>)c.LancerCtlRPSA, format2014 ? c.LancerCtlRSF2014 : (Func<bool>)c.LancerCtlRSF, c.LancerHOSPFACT, c.LancerCtlRSFA, c.LancerRPA, c.LancerChainage };
    // An empty array skips every step if initialisation failed; otherwise all of them run in
    // order, whatever each one returns.
    foreach (Func<bool> e in ok ? etapes : new Func<bool>[0])
    {
      Console.WriteLine(e.Method.Name + " : " + e());
    }
  }
}
