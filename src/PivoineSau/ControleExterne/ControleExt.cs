/*
 * Collects input file paths and the period (year, quarter, month), passes them to Moteur in
 * InitialiserMoteur, and then offers a series of control steps that each return a bool. After
 * initialisation, every step reads Moteur's own properties and never the fields of this instance.
 * The private helpers catch their own exceptions, write the message to the console and return
 * false, so each public launcher mostly just passes their result on. Each 2014 variant differs
 * from its plain twin in at most one call.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Quatevia.Pmsi.Commun;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.Pmsi.PivoineOQN.Metier.Anonymisation;

namespace Quatevia.Pmsi.Pivoine.ControleExterne
{
  public class ControlExt
  {
    /// <summary>
    /// Backing fields for the properties below. InitialiserMoteur is the only method that reads
    /// them, so changing a property after that call has no effect on the later steps.
    /// </summary>
    private string _ficRPS;
    private string _ficRPA;
    private string _ficRSF;
    private string _Trimestre;
    private string _Mois;
    private string _Annee;
    private string _ficVidHosp;
    private string _ficHospPmsi;
    private string _ficHospFact;
    #region Propriétés

    /// <summary>
    /// Fichier RPS
    /// </summary>
    public string FicRPS
    {
      get { return _ficRPS; }
      set { _ficRPS = value; }
    }
    /// <summary>
    /// Fichier RPA
    /// </summary>
    public string FicRPA
    {
      get { return _ficRPA; }
      set { _ficRPA = value; }
    }
    /// <summary>
    /// Fichier Facture
    /// </summary>
    public string FicRSF
    {
      get { return _ficRSF; }
      set { _ficRSF = value; }
    }
    /// <summary>
    /// Numéro du trimestre sur 1 caractères
    /// </summary>
    public string Trimestre
    {
      get { return _Trimestre; }
      set { _Trimestre = value; }
    }
    /// <summary>
    /// Numéro du mois sur 2 caractères
    /// </summary>
    public string Mois
    {
      get { return _Mois; }
      set { _Mois = value; }
    }
    /// <summary>
    /// Année exercice fiscal sur 4 caractères
    /// </summary>
    public string Annee
    {
      get { return _Annee; }
      set { _Annee = value; }
    }

    public string FicVidHosp
    {
      get { return _ficVidHosp; }
      set { _ficVidHosp = value; }
    }

    public string FicHospPmsi
    {
      get { return _ficHospPmsi; }
      set { _ficHospPmsi = value; }
    }
    public string FicHospFact
    {
      get { return _ficHospFact; }
      set { _ficHospFact = value; }
    }
    #endregion


    #region Constructeurs
    /// <summary>
    /// Constructeur
    /// </summary>
    public ControlExt()
    {

    }

    #endregion


    #region Méthodes
    /// <summary>
    /// Stops at the first failure: engine initialisation, then the preprocessing, and only when
    /// both return true the virtual disk mount, after which it returns true. Unlike the other
    /// methods, it catches no exceptions, so anything thrown here reaches the caller.
    /// </summary>
    public bool InitialiserMoteur()
    {

      // Arguments are passed by position, so this order (RPS, RPA, VidHosp, HospPmsi, RSF,
      // HospFact, year, quarter, month) must match InitialiserExt's parameter list, which differs
      // from the field declaration order above.
      if (Moteur.InitialiserExt(_ficRPS, _ficRPA, _ficVidHosp, _ficHospPmsi, _ficRSF, _ficHospFact, _Annee, _Trimestre, _Mois)) // Initialisation des variables générales
      {
        if(PreTraitement.LancerPreTraitement())
        {
          VirtualFoin.MonteDisquetteFOIN();
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Records the outcome in Moteur.BoolTraitementRPSOK and reports failures through Suivi with
    /// the default cursor. If an exception escapes, it returns false and leaves the flag as it was.
    /// </summary>
    public bool LancerCtlRPS()
    {
      try
      {
        if (!CtlRPS()) // Contrôle des RPS
        {
          Suivi.Renseigne("Erreur de traitement des RPS/RPA...", Cursors.Default);
          Moteur.BoolTraitementRPSOK = false;
          return false;
        }
        else
        {
          Moteur.BoolTraitementRPSOK = true;
          return true;
        }
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// Same flow as LancerCtlRPS, but it calls CtlRPS2014, whose body as shown matches CtlRPS.
    /// </summary>
    public bool LancerCtlRPS2014()
    {
      try
      {
        if (!CtlRPS2014()) // Contrôle des RPS
        {
          Suivi.Renseigne("Erreur de traitement des RPS/RPA...", Cursors.Default);
          Moteur.BoolTraitementRPSOK = false;
          return false;
        }
        else
        {
          Moteur.BoolTraitementRPSOK = true;
          return true;
        }
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Writes the same Moteur.BoolTraitementRPSOK flag and the same message as the RPS launchers,
    /// so the flag reflects whichever of these launchers ran last.
    /// </summary>
    public bool LancerCtlRPSA()
    {
      try
      {
        if (!CtlRPSA())
        {
          Suivi.Renseigne("Erreur de traitement des RPS/RPA...", Cursors.Default);
          Moteur.BoolTraitementRPSOK = false;
          return false;
        }
        Moteur.BoolTraitementRPSOK = true;
        return true;
      }
      catch
      {
        return false;
      }
    }
    public bool LancerCtlRPSA2014()
    {
      try
      {
        if(!CtlRPSA2014())
        {
          Suivi.Renseigne("Erreur de traitement des RPS/RPA...", Cursors.Default);
          Moteur.BoolTraitementRPSOK = false;
          return false;
        }
        Moteur.BoolTraitementRPSOK = true;
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// A missing RPS file counts as success and runs no check. When the file exists, the
    /// preliminary pass must succeed before the format check runs. On an exception, the message and
    /// a title are joined into one string and printed to the console.
    /// </summary>
    private static bool CtlRPS()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicRPS)) // Si le fichier RPS existe on le traite
        {
          // The wait cursor is set here. The later call gives no cursor, and only the failure path
          // in the launcher sets the default cursor again.
          Suivi.Renseigne("Traitement préliminaire du fichier RPS...", Cursors.WaitCursor);
          if (!CtlPrelRps.TtPrelRPS())
          {
            return false;
          }
          Suivi.Renseigne("Vérification des formats des RPS...");
          if (!CtlFormatRPS.VerifFormat())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Une erreur s'est produite lors du traitement du fichier fmtRPS. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage+("PIVOINE - Traitement du fichier fmtRPS"));
        return false;
      }
    }
    private static bool CtlRPS2014()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicRPS)) // Si le fichier RPS existe on le traite
        {
          Suivi.Renseigne("Traitement préliminaire du fichier RPS...", Cursors.WaitCursor);
          if (!CtlPrelRps.TtPrelRPS())
          {
            return false;
          }
          Suivi.Renseigne("Vérification des formats des RPS...");
          if (!CtlFormatRPS.VerifFormat())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Une erreur s'est produite lors du traitement du fichier fmtRPS. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage + ("PIVOINE - Traitement du fichier fmtRPS"));
        return false;
      }
    }

    /// <summary>
    /// When the RPS file exists, HOSP-PMSI is created automatically if absent, then loaded, and
    /// only then are the RPS anonymised. Loading must come first because the anonymisation runs
    /// only after it succeeds. Without an RPS file, HOSP-PMSI is neither created nor loaded.
    /// </summary>
    private static bool CtlRPSA()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicRPS)) // Si le fichier RPS existe on le traite
        {
          if(!File.Exists(Moteur.FicHospPmsi)) // On vérifie si le fichier HOSP-PMSI n'existe pas en entrée
          {
            Suivi.Renseigne("Création automatique du fichier HOSP-PMSI...");
            if(!TtHospPmsi.CreerAuto())
            {
              return false;
            }
          }
          Suivi.Renseigne("Chargement du fichier HOSP-PMSI...");
          if (!TtHospPmsi.ChargerHOSPPMSI())
          {
            return false;
          }
          Suivi.Renseigne("Anonymisation des RPS...");
          if (!AnonymisationRPS.Anonymiser())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Une erreur s'est produite lors du traitement du fichier RPSA. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage + ("PIVOINE - Traitement du fichier RPSA"));
        return false;
      }
    }

    /// <summary>
    /// Same steps as CtlRPSA, except that anonymisation goes through Anonymiser2014.
    /// </summary>
    private static bool CtlRPSA2014()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicRPS)) // Si le fichier RPS existe on le traite
        {
          if(!File.Exists(Moteur.FicHospPmsi)) // On vérifie si le fichier HOSP-PMSI n'existe pas en entrée
          {
            Suivi.Renseigne("Création automatique du fichier HOSP-PMSI...");
            if(!TtHospPmsi.CreerAuto())
            {
              return false;
            }
          }
          Suivi.Renseigne("Chargement du fichier HOSP-PMSI...");
          if (!TtHospPmsi.ChargerHOSPPMSI())
          {
            return false;
          }
          Suivi.Renseigne("Anonymisation des RPS...");
          if (!AnonymisationRPS.Anonymiser2014())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Une erreur s'est produite lors du traitement du fichier RPSA. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage + ("PIVOINE - Traitement du fichier RPSA"));
        return false;
      }
    }

    /// <summary>
    /// CtlRSF already catches its own exceptions, so this method effectively returns its result.
    /// </summary>
    public bool LancerCtlRSF()
    {
      try
      {
        if(!CtlRSF())
        {
          return false;
        }
        return true;
      }
      catch
      {
        return false;
      }
    }
    public bool LancerCtlRSF2014()
    {
      try
      {
        if(!CtlRSF2014())
        {
          return false;
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// A missing RSF file returns true. Otherwise the preliminary pass runs before the format
    /// check, with no Suivi progress messages, unlike the RPS helpers.
    /// </summary>
    private static bool CtlRSF()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicRSF)) // Si le fichier RSF existe on le traite
        {
          if (!CtlPrelRSF.TtPrelRSF())
          {
            return false;
          }
          if (!CtlFormatRSF.VerificationFormat())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Problème lors du traitement des factures. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage, ("PIVOINE - Traitement des factures"));
        return false;
      }
    }
    /// <summary>
    /// Differs from CtlRSF only in its preliminary call, TtPrelRSF2014. The format check is the
    /// same.
    /// </summary>
    private static bool CtlRSF2014()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicRSF)) // Si le fichier RSF existe on le traite
        {
          if (!CtlPrelRSF.TtPrelRSF2014())
          {
            return false;
          }
          if (!CtlFormatRSF.VerificationFormat())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Problème lors du traitement des factures. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage, ("PIVOINE - Traitement des factures"));
        return false;
      }
    }

    /// <summary>
    /// HOSPFACT is generated only when it is absent and an RPS file exists. It is then loaded if
    /// present, whether supplied or just created. The LETCLE and CTLF steps run in every case. For
    /// example, with neither HOSPFACT nor RPS present, creation and loading are both skipped and
    /// the method goes straight to LetClePsy.
    /// </summary>
    public bool LancerCtlRSFA()
    {
      string errMessage;
      try
      {
        if (!File.Exists(Moteur.FicHospFact) && File.Exists(Moteur.FicRPS))
        {
          if (!TtHOSPFACT.CreerAuto())// On vérifie si le fichier HOSPFACT n'existe pas en entrée
          {
            return false;
          }
        }
        // This is checked again rather than using an else branch, so that a file created just
        // above is also loaded.
        if (File.Exists(Moteur.FicHospFact))
        {
          if (!TtHOSPFACT.ChargerHOSPFACT())
          {
            return false;
          }
        }
        if (!LetClePsy.CreerLETCLE())
        {
          return false;
        }
        if (!Ctlf.CreerCTLF())
        {
          return false;
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Problème lors du traitement des factures. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage, ("PIVOINE - Traitement des factures"));
        return false;
      }
    }
    /// <summary>
    /// Only loads HOSPFACT. A missing file returns true without any action.
    /// </summary>
    public bool LancerHOSPFACT()
    {
      string errMessage;
      try
      {
        if (File.Exists(Moteur.FicHospFact))
        {
          if (!TtHOSPFACT.ChargerHOSPFACT())
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Problème lors du traitement HOSPFACT ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage, ("PIVOINE - Traitement de HOSPFACT"));
        return false;
      }
    }
    /// <summary>
    /// Runs the preliminary pass, the format check and the anonymisation on the assembly data, in
    /// that order. There is no file-existence test here, unlike the other control steps.
    /// </summary>
    public bool LancerRPA()
    {
      string errMessage;
      try
      {
        if (!CtlPrelRAA.TtPrelRAA()) // Contrôle préliminaire assemblage
        {
          return false;
        }
        if (!CtlFormatRAA.VerifFormat()) // Contrôle format assemblage
        {
          return false;
        }
        if (!AnonymisationRAA.Anonymiser()) // Anonymisation assemblage
        {
          return false;
        }
        return true;
      }
      catch (Exception err)
      {
        errMessage = ("Une erreur s'est produite lors du traitement du fichier RAA. ");
        errMessage += ("L'erreur est la suivante : ");
        errMessage += (Environment.NewLine + Environment.NewLine + err.Message);
        Console.WriteLine(errMessage, ("PIVOINE - Traitement du fichier RAA"));
        return false;
      }
    }
    /// <summary>
    /// Unlike the control helpers, a missing RPS file makes this return false. The steps are
    /// chaining, HOSP anonymisation, anonymisation and the chaining report, in that order. There is
    /// no try/catch, so exceptions reach the caller.
    /// </summary>
    public bool LancerChainage()
    {
      if (File.Exists(Moteur.FicRPS))
      {
        if (!TtChainage.Process())
        {
          return false;
        }
        if (!GenererANO.CreerANOHOSP())
        {
          return false;
        }
        // CreerAno is called on an instance because its AnoLog is read afterwards.
        GenererANO go = new GenererANO();
        if (!go.CreerAno())
        {
          // On failure, copies the instance's log into Moteur.AnoLog before returning, so the
          // caller can find it there.
          Moteur.AnoLog = go.AnoLog;
          return false;
        }
        if (!Rapports.RapportChainage())
        {
          return false;
        }
        return true;
      }
      return false;
    }
    #endregion

  }
}
