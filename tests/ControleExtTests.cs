/*
 * Runs each ControlExt step on small files in a fresh temporary folder, for 2014, quarter 1, month
 * 03, and checks return values and the files under PIVOINE. Init writes each non-null text to a
 * file named by its position 0–5 and requires InitialiserMoteur to succeed. Rps and Rsf build
 * fixed-width lines, L joins them, and Sortie reads an output.
 */
using System;
using System.IO;
using System.Linq;
using Quatevia.Pmsi.Pivoine.ControleExterne;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Xunit;

/// <summary>
/// Étapes de ControlExt, période 2014 1 03
/// </summary>
public class ControleExtTests
{
  private string _rep;

  private static string Rps(string sejour, string fin = "10012014", string sexe = "1")
  {
    // A 65-character RPS line: FINESS, stay padded to 20, birth 15061980, start 01012014, end,
    // sex, then days 010 at 56 and diagnosis at 59.
    return "750000001" + sejour.PadRight(20) + "1506198001012014" + fin + sexe + "01010F200  ";
  }

  private static string Rsf(string facture, int montant, string b = "")
  {
    // Without b this is a 40-character A line; b adds the B fields: start date, 5-character key
    // letter, 3-digit quantity and, for 2014, an end date.
    return (b == "" ? "A" : "B") + "750000001" + facture.PadRight(20) + montant.ToString("D10") + b;
  }

  private ControlExt Init(string rps = null, string raa = null, string vidHosp = null, string hospPmsi = null, string rsf = null, string hospFact = null)
  {
    // One Guid folder per call keeps tests apart; the trailing slash lets paths be built by
    // concatenation.
    _rep = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName + "/";
    string[] textes = { rps, raa, vidHosp, hospPmsi, rsf, hospFact };
    for (int i = 0; i < 6; i++)
    {
      if (textes[i] != null)
      {
        // A null text leaves no file, so that input is missing for the step.
        File.WriteAllText(_rep + i, textes[i]);
      }
    }
    ControlExt c = new ControlExt { FicRPS = _rep + 0, FicRPA = _rep + 1, FicVidHosp = _rep + 2, FicHospPmsi = _rep + 3, FicRSF = _rep + 4, FicHospFact = _rep + 5, Annee = "2014", Trimestre = "1", Mois = "03" };
    Assert.True(c.InitialiserMoteur());
    return c;
  }

  private string[] Sortie(string nom)
  {
    return File.ReadAllLines(_rep + "PIVOINE/" + nom);
  }

  private static string L(params string[] lignes)
  {
    return string.Join("\n", lignes);
  }

  [Fact]
  public void InitialiserMoteur_CreePIVOINE_RefusePeriodeOuFichiersAbsents()
  {
    ControlExt c = Init(Rps("S1"));
    Assert.True(Directory.Exists(_rep + "PIVOINE"));
    c.Mois = "13";
    Assert.False(c.InitialiserMoteur());
    c.Mois = "03";
    // Both RPS and RAA paths now name an unwritten file, and initialisation is expected to fail.
    c.FicRPS = c.FicRPA;
    Assert.False(c.InitialiserMoteur());
  }

  /// <summary>
  /// Rows: valid; sex 3; end in April, past month 03; end 09012014, where 9 days cannot hold 010
  /// days of presence.
  /// </summary>
  [Theory]
  [InlineData("1", "10012014", true)]
  [InlineData("3", "10012014", false)]
  [InlineData("1", "10042014", false)]
  [InlineData("1", "09012014", false)]
  public void CtlRPS_NommeLaLigneFautive(string sexe, string fin, bool ok)
  {
    ControlExt c = Init(L(Rps("S1"), Rps("S2", fin, sexe)));
    Assert.Equal(ok, c.LancerCtlRPS());
    Assert.Equal(ok ? 0 : 1, Sortie("ERREURS_RPS.txt").Count(e => e.StartsWith("Ligne 2 :")));
  }

  [Fact]
  public void CtlRPS_PreliminaireRefuseLongueurEtFINESS()
  {
    // A trailing space gives 66 characters; a changed first digit changes the FINESS.
    Assert.False(Init(L(Rps("S1"), Rps("S2") + " ")).LancerCtlRPS());
    Assert.False(Init(L(Rps("S1"), "9" + Rps("S2").Substring(1))).LancerCtlRPS());
  }

  [Fact]
  public void CtlRPSA_IndexParSejourAgeSansNaissance()
  {
    // Both S1 rows get index 1 and S2 gets 2; every age is 033, and the date columns are dropped.
    ControlExt c = Init(L(Rps("S1"), Rps("S1", "20012014"), Rps("S2")));
    Assert.True(c.LancerCtlRPSA());
    Assert.Equal(2, Sortie("HOSP-PMSI.txt").Length);
    Assert.Equal(new[] { "1", "1", "2" }.Select(n => "750000001000000000" + n + "033101010F200  "), Sortie("RPSA.txt"));
    Assert.True(c.LancerCtlRPSA2014());
    Assert.EndsWith("F200  012014", Sortie("RPSA.txt")[1]);
    // A supplied HOSP-PMSI lacking S2 makes the step fail.
    Assert.False(Init(L(Rps("S1"), Rps("S2")), hospPmsi: "S1".PadRight(20) + "S1".PadRight(20)).LancerCtlRPSA());
  }

  [Fact]
  public void CtlRSF_EtCtlRSFA_SurFacturesEtPrestations()
  {
    // Invoice S1 totals 150 over two services; F2 holds 30 and one service.
    string[] rsf = { Rsf("S1", 150), Rsf("S1", 100, "01012014PJ   010"), Rsf("S1", 50, "01012014SEA  005"), Rsf("F2", 30), Rsf("F2", 30, "01012014PJ   010") };
    ControlExt c = Init(Rps("S1"), rsf: L(rsf));
    Assert.True(c.LancerCtlRSF());
    // 56-character B lines fail the 2014 length, and the 64-character set fails the older check.
    Assert.False(c.LancerCtlRSF2014());
    c = Init(Rps("S1"), rsf: L(rsf.Select(l => l.Length == 56 ? l + "10012014" : l).ToArray()));
    Assert.True(c.LancerCtlRSF2014());
    Assert.False(c.LancerCtlRSF());
    Assert.True(c.LancerCtlRSFA());
    // The auto-created HOSP-FACT holds the single RPS stay S1.
    Assert.Single(Sortie("HOSP-FACT.txt"));
    Assert.Equal(new[] { "PJ   000020000000000130", "SEA  000005000000000050" }, Sortie("LETCLE.txt"));
    // S1 is an RPS stay, giving 0; F2 has no HOSP-FACT entry, giving 1.
    Assert.Equal(new[] { "0", "1" }, Sortie("CTLF.txt").Select(l => l.Substring(40)));
    // F2's B line right after S1's A line is a service without its invoice.
    Assert.False(Init(Rps("S1"), rsf: L(rsf[0], rsf[4])).LancerCtlRSF());
    rsf[0] = Rsf("S1", 151);
    Assert.False(Init(Rps("S1"), rsf: L(rsf)).LancerCtlRSF());
    Assert.StartsWith("Ligne 1 :", Sortie("ERREURS_RSF.txt").Single());
  }

  [Fact]
  public void LancerHOSPFACT_ChargeOuRefuseLigneCourte()
  {
    string lien = "S9".PadRight(20) + "F2".PadRight(20);
    // HOSP-FACT links F2 to S9, which no RPS row holds, hence code 2.
    ControlExt c = Init(Rps("S1"), rsf: Rsf("F2", 30), hospFact: lien);
    Assert.True(c.LancerHOSPFACT());
    Assert.True(c.LancerCtlRSFA());
    Assert.Equal("F2".PadRight(20) + "S9".PadRight(20) + "2", Sortie("CTLF.txt").Single());
    // Trimmed to 22 characters, the line fails the 40-character length.
    Assert.False(Init(Rps("S1"), hospFact: lien.Trim()).LancerHOSPFACT());
  }

  [Fact]
  public void LancerRPA_AnonymiseOuNommeActeHorsPeriode()
  {
    Func<string, string> raa = acte => "750000001P1                  15061980" + acte + "104F320  ";
    Assert.True(Init(raa: L(raa("20012014"), raa("05032014"))).LancerRPA());
    // Act 20012014 gives age 033 and keeps "012014", its month and year.
    Assert.Equal(new[] { "750000001033012014104F320  ", "750000001033032014104F320  " }, Sortie("R3A.txt"));
    Assert.False(Init(raa: L(raa("20012014"), raa("05042014"))).LancerRPA());
    Assert.StartsWith("Ligne 2 :", Sortie("ERREURS_RAA.txt").Single());
  }

  [Fact]
  public void LancerChainage_CleParPatientCodesRetourEtSejourSansVidHosp()
  {
    string patient = "1800675123456150619801";
    // S1 and S2 share one patient; S9 has a blank NIR (100); S8 has the invalid date 31021980 and
    // sex 3 (011).
    ControlExt c = Init(L(Rps("S1"), Rps("S2")), vidHosp: L("S1".PadRight(20) + patient, "S2".PadRight(20) + patient, "S9".PadRight(33) + "150619801", "S8".PadRight(20) + "1800675123456310219803"));
    Assert.True(c.LancerCtlRPSA());
    Assert.True(c.LancerChainage());
    string[] ano = Sortie("ANO-HOSP.txt").Select(l => l.Substring(20)).ToArray();
    Assert.StartsWith("000", ano[0]);
    Assert.Equal(new[] { ano[0], ano[0], "100" + new string('x', 17), "011" + new string('x', 17) }, ano);
    // ANO lines use index numbers, not stay numbers.
    Assert.Equal(new[] { "0000000001" + ano[0], "0000000002" + ano[0] }, Sortie("ANO.txt"));
    // Four VID-HOSP lines give two valid keys, but both belong to one patient.
    Assert.Equal(new[] { "Séjours dans RPSA : 2", "Lignes de VID-HOSP : 4", "Clés valides : 2", "Clés en erreur : 2", "Patients distincts : 1" }, Sortie("RAPPORT_CHAINAGE.txt"));
    c = Init(L(Rps("S1"), Rps("S2")), vidHosp: "S1".PadRight(20) + patient);
    Assert.True(c.LancerCtlRPSA());
    // S2 has no VID-HOSP line, so chaining fails and names it in Moteur.AnoLog.
    Assert.False(c.LancerChainage());
    Assert.Contains("S2", Moteur.AnoLog);
  }
}
