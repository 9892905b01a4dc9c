/*
 * Drives a full run over a hospital invoice file, coordinating the preliminary check, record
 * control, anonymisation, backup and export objects created in the constructor. TraitFacture, or
 * TraitFactureVidHosp for the older layout, gives one name stem to every helper and copies the
 * user file into sDirSauvIn. It then computes two version signatures, runs the checks and
 * anonymisation, and lets the control object handle its files. Finally it archives and signs the
 * results. OConf and sFicEnt must be set before that call. GestionFic and Exportation read the
 * names and signatures it leaves behind, and Dispose releases every helper.
 */
using System;
using System.Text;
using configuration;
using sauvegarde;
using exportation;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using UtilPOP;
using System.CodeDom.Compiler;
using commun;
using commun.facture;



namespace traitement
{
    /// <summary>
    /// Classe de pilotage du traitement des fichiers de facture
    /// </summary>
    public class OTraitement
    {
        #region déclaration des variables
        /// <summary>
        /// MajParam replaces this with the path of its copy in sDirSauvIn, and later steps read
        /// that copy.
        /// </summary>
        string FicEnt=string.Empty;      //chemin+nom court vers fichier d'entree zip
        string FicSor;      //chemin+nom court vers fichier de sortie RSF
        string FicExp;      //chemin+nom court vers fichier de sortie EXPORT
        string LogControl;   //chemin+nom court vers fichier de log controle_facture
        string LogPreTt;    //chemin+nom court vers fichier de log
        string Finess=string.Empty;       //numero FINESS fixé a l'installation
        string Periode=string.Empty;      //Semestre, Trimestre ou mois
        string Annee=string.Empty;        //Annee

        /// <summary>
        /// Computed in MajParam and handed to the export object as the application signature.
        /// </summary>
        string sSgnAPP = string.Empty;              //contient signature de l'exécutable dans Dir Inst
        string sSgnCNAM = string.Empty;             //contient signature du datim dans Dir Inst

        /// <summary>
        /// Set by Sauvegarde from the backup object and passed to the export object, so Exportation
        /// must follow a completed run.
        /// </summary>
        string sSgnDATIM = string.Empty;            //Contient le fichier de signature des traitements
        //Declaration des objets dynamiques

        configuration.OConfig Config;
        OAnonymisation OAno;
        sauvegarde.OSauvegarde OSauv;
        OControl OCtr;
        OTtPrel OTtFic;
        exportation.OExportation OExp;
        /// <summary>
        /// Set in Traitement just before ControlFact; sDateHeure formats it for the log headers.
        /// </summary>
        DateTime dtTt;                          //Contient la date de la facture
        public bool bExpGrs=false;
        #endregion

        #region Constructeurs et Destructeurs
        public OTraitement()
        {
            OTtFic = new OTtPrel();
            OAno = new OAnonymisation();
            OCtr = new OControl();
            OSauv = new sauvegarde.OSauvegarde();
            OExp = new exportation.OExportation();
        }
        #endregion

        #region accesseurs
        
        public configuration.OConfig OConf
        {
            get { return Config; }
            set { Config = value; }
        }
        public string sFicEnt
        {
            get
            {
                return FicEnt;
            }
            set
            {
                FicEnt = value;
            }
        }
        public string sFicSor
        {
            get
            {
                return FicSor;
            }
            set
            {
                FicSor = value;
            }
        }
        public string sFicExp
        {
            get
            {
                return FicExp;
            }
            set
            {
                FicExp = value;
            }
        }
        public string sLogFact
        {
            get
            {
                return LogControl;
            }
            set
            {
                LogControl = value;
            }
        }
        public string sLogPreTt
        {
            get
            {
                return LogPreTt;
            }
            set
            {
                LogPreTt = value;
            }
        }
        public string sFiness
        {
            get { return Finess; }
            set { Finess = value; }
        }
        public string sPeriode
        {
            get { return Periode; }
            set { Periode = value; }
        }
        public string sLibPeriode
        {
            get {
                // The period label is read from the Param section of the ini file on every access,
                // not from the sPeriode field.
                IniFile IniS = new IniFile(OConf.sFicIni);
                return IniS.IniReadValue("Param", "Periode");
            }
        }
        public string sAnnee
        {
            get { return Annee; }
            set { Annee = value; }
        }
        public string sDateHeure
        {
            get
            {
                // Short date and short time of dtTt in the current culture, separated by a space.
                return dtTt.ToShortDateString() + " " + dtTt.ToShortTimeString();
            }
        }
        #endregion

        #region Utilitaires prives

        private void Parametrage(string sParam)
        {
            // Every helper gets the same stem before MajParam below copies the input file, so all
            // generated names share it.
            OAno.MajParam(sParam);
            OSauv.MajParam(sParam);
            OTtFic.MajParam(sParam);
            OExp.MajParam(sParam);
            MajParam(sParam);
        }
        private void MajParam(string sParam)
        {
            string sFicSauvIn = OConf.sDirSauvIn + @"\" + sParam + ".rsf.ini.txt";
            // Overwrites any earlier copy for the same stem, then points sFicEnt at the copy so
            // the original file is not read again.
            File.Copy(sFicEnt, sFicSauvIn, true);
            sFicEnt=sFicSauvIn;
            // Both signatures are recomputed for each run from the installed files.
            sSgnAPP = CalcCtlVersion(OConf); //fichier valeur attendue signature appli
            sSgnCNAM = CalcCtlCNAM(OConf); //fichier valeur attendue signature datim
        }

        private  void Traitement()
        {
            string sDirWks = OConf.sDirWks;
            string sDirApp = OConf.sDirApp;

            // Reads the copy in sDirSauvIn made by MajParam.
            OTtFic.sFicUtil = sFicEnt;
            OTtFic.ControlPrel2008(sDirApp);
            // The generated file is copied to the input backup folder before the bTtOk test, so it
            // is kept there even when every record was rejected.
            File.Copy(OConf.sDirWks + OTtFic.sFicGen, OConf.sDirSauvIn + OTtFic.sFicGen, true);


            // The run stops here when the preliminary check rejected everything, before any
            // control, anonymisation or backup.
            if (!OTtFic.bTtOk)
            {
                throw new OException("CONTROLE PRELIMINAIRE: Tous les enregistrements de votre fichier de facture sont incorrects." + '\n'
                                      + "Veuiilez consulter le rapport \"Contrôle des enregistrements de factures\" pour plus de renseignements.");
            }

            // The control step works on the work-folder copy of the generated file.
            OCtr.sFicUtil = OConf.sDirWks + OTtFic.sFicGen;

            //Initialisation des chemins de génération des rapports
            OCtr.Initialise();

            // The timestamp is taken before ControlFact, so the log header shows when control
            // started.
            dtTt = System.DateTime.Now;
            //Ajout du DateTime

            OCtr.ControlFact(sDirApp);


            // Anonymisation runs in two steps. The first is an intermediate pass on the saved
            // generated file. The second is a final pass on the control object's intermediate
            // output, written to sDirSauvOut.
            OAno.sFicUtil = OConf.sDirSauvIn + OTtFic.sFicGen;
            OAno.CreaAnoInter();

            OAno.sFicUtil = sDirApp + OCtr.sFicFactInter;
            OAno.CreaAno(OConf.sDirSauvOut);
        }

        #endregion

        #region Utilitaires métiers publiques

        /// <summary>
        /// Effectue le traitement de la facturation
        /// </summary>
        public void TraitFacture(string sFin, string sTrim, string sAn)
        {
            Initialise(sFin, sTrim, sAn);


            string sParametres = String.Empty;

            try
            {
                // The finess, year and period joined by dots form the stem of every file name for
                // this run.
                sParametres = sFiness + "." + sAnnee + "." + sPeriode;
            }
            catch (FormatException)
            {
                MessageBox.Show("Problème dans la récupération de la période", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Information);
                sParametres = String.Empty;
            }

            // Order matters. The names and input copy come first, then the checks and
            // anonymisation, then the control object's file handling. The backup comes last so it
            // archives everything produced before it.
            Parametrage(sParametres);
            Traitement();
            OCtr.GestionFicFact(OConf.sDirApp, sParametres);
            Sauvegarde();
        }
        public void Initialise(string sFin, string sTrim, string sAn)
        {
            sFiness = sFin;
            sPeriode = sTrim;
            sAnnee = sAn;
        }

        public void TraitFactureVidHosp(string sFiness, string sTrimestre, string sAnnee)
        {
            // The stem here is finess, period, year, an order different from TraitFacture. The
            // stored finess, period and year are those the log headers show.
            Initialise(sFiness, sTrimestre, sAnnee);
            string sParametres = sFiness + "." + sTrimestre + "." + sAnnee;

            Parametrage(sParametres);
            TraitementVidHosp();
            OCtr.GestionFicFact(OConf.sDirApp, sParametres);
            Sauvegarde(); 
        }

        
        #endregion

        /// <summary>
        /// Procedure specifique de traitement sur facture de 2003(vidal-hospitalier)
        /// </summary>
        private void TraitementVidHosp()
        {
            string sDirWks = OConf.sDirWks;
            string sDirApp = OConf.sDirApp;

            OTtFic.sFicUtil = sFicEnt;
            // The older check writes under sDirWks. Unlike Traitement, the generated file is not
            // copied into sDirSauvIn.
            OTtFic.ControlPrel(sDirWks);

            if (!OTtFic.bTtOk)
            {
                throw new OException("CONTROLE PRELIMINAIRE: Tous les enregistrements de votre fichier de facture sont incorrects." + '\n'
                                      + "Veuiilez consulter le rapport \"Contrôle des enregistrements de factures\" pour plus de renseignements.");
            }

            OCtr.sFicUtil = sDirWks + OTtFic.sFicGen;
            OCtr.Initialise();
            OCtr.ControlFact(sDirApp);


            // The intermediate anonymisation pass reads the work-folder file with the older-format
            // variant.
            OAno.sFicUtil = sDirWks + OTtFic.sFicGen;
            OAno.CreaAnoInterVidHosp();

            OAno.sFicUtil = sDirApp + OCtr.sFicFactInter;
            OAno.CreaAno(OConf.sDirSauvOut);
        }

        /// <summary>
        /// Procedure de gestion des fichiers de facture a la fin des controles
        /// </summary>
        /// <param name="EtatTraitement">indique si les entetes doivent etre ajoutees aux fichiers log</param>
        public void GestionFic(bool EtatTraitement)
        {
            string sDirLog = OConf.sDirLog;
            string sDirExp = OConf.sDirExp;
            if (EtatTraitement)
            {
                // The control log gets a header without a time, and the preliminary log gets one
                // with the processing date and time.
                AjoutEnteteLog(sDirLog + OCtr.sFicFactLog, false);
                AjoutEnteteLog(sDirLog + OTtFic.sFicLog, true);
            }
            // Paths are published whether or not headers were added.
            sLogFact = sDirLog + OCtr.sFicFactLog;
            sLogPreTt = sDirLog + OTtFic.sFicLog;
            // The export name comes from OExp, so it reflects the export object's current state.
            sFicExp = OExp.sNomExp;
        }
        /// <summary>
        /// Procedure de suppression des fichiers inter-fact et inter-erreur-fact
        /// </summary>
        public void GestionSupprFic()
        {
            OCtr.GestionDelFic(OConf.sDirApp);
        }
        /// <summary>
        ///  Procedure de mise en entete-date/heure generation des fichiers log
        /// </summary>
        /// <param name="sLogVoulu">string directory</param>
        /// <param name="HeureLog">Heure present dans log(bool)</param>
        private void AjoutEnteteLog(string sLogVoulu, bool HeureLog)
        {
            // Both streams open outside the try block, so a missing log file throws straight to
            // the caller instead of being handled below.
            StreamReader fLogFactBase = new StreamReader(sLogVoulu, Encoding.Default);
            // The new content goes to a side file named after the log with .def.txt appended.
            StreamWriter fLogFactEnt = new StreamWriter(sLogVoulu + ".def.txt", false, Encoding.Default);
            String sLigne = String.Empty;

            try
            {
                fLogFactEnt.WriteLine("/****************************************************************************/");
                fLogFactEnt.WriteLine("/ RAPPORT GENERE PAR LE LOGICIEL {0}:", OConf.RenvoiNomLogiciel() + " " + OConf.RenvoiVersionLogiciel());
                fLogFactEnt.WriteLine("/");
                fLogFactEnt.WriteLine("/ Finess de l'établissement:\t{0}", sFiness);
                fLogFactEnt.WriteLine("/ Période traitée:\t\t{0} de l'année {1}", sLibPeriode, sAnnee);
                if (HeureLog)
                {
                    fLogFactEnt.WriteLine("/ Date et heure du traitement:\t{0}", sDateHeure);
                }
                fLogFactEnt.WriteLine("/****************************************************************************/");
                fLogFactEnt.WriteLine();
                // The original lines follow the header unchanged.
                while ((sLigne = fLogFactBase.ReadLine()) != null)
                {
                    fLogFactEnt.WriteLine(sLigne);
                }
                // Both streams are closed before the original is deleted, since open handles would
                // block the delete and the copy.
                fLogFactEnt.Close();
                fLogFactBase.Close();
                if (File.Exists(sLogVoulu + ".def.txt"))
                {
                    // The log is replaced by a delete then a copy, and the side file is then
                    // removed.
                    File.Delete(sLogVoulu);
                    File.Copy(sLogVoulu + ".def.txt", sLogVoulu);

                    //Suppression du fichier temporaire .def.txt
                    File.Delete(sLogVoulu + ".def.txt");
                }
            }
            catch
            {
                // Any failure is swallowed here: the streams are closed and the log keeps whatever
                // state it had reached; the side file is deleted unless it is all that is left of
                // the log.
                fLogFactEnt.Close();
                fLogFactBase.Close();
                if (File.Exists(sLogVoulu)) File.Delete(sLogVoulu + ".def.txt");
            }
        }

        #region Gestion du chiffrement
        private void Sauvegarde()
        {
            string[] sFicsLog=null;

            try
            {
                // The backup object needs the configuration for its paths, and needs sSgnCNAM
                // before CreaFicSignDatim writes it.
                OSauv.OConfCurr = OConf;
                OSauv.sSgnCNAM = sSgnCNAM;

                // Every .txt file in the log folder is copied into sDirSauvOut, so the logs travel
                // in the output archive. CreaFicSignDatim then leaves those ending in .log.txt out
                // of the signature.
                sFicsLog = Directory.GetFiles(OConf.sDirLog, "*.txt");
                foreach (string sFicLog in sFicsLog)
                {
                    OSauv.AjoutSauvegarde(OConf.sDirSauvOut,sFicLog);
                }

                OSauv.CreaSauvegarde(OConf.sDirSauvIn, OConf.sDirSauvOut);
                // The folder listings are taken at this call, after the archives have been written
                // to sDirSauv.
                OSauv.CreaFicSignDatim(Directory.GetFiles(OConf.sDirSauvIn), Directory.GetFiles(OConf.sDirSauvOut));
                sSgnDATIM = OSauv.sSgnDATIM;



            }
            catch (Exception exc)
            {
                // The message is prefixed with SAUVEGARDE and keeps the caught exception's inner
                // exception.
                throw new OException("SAUVEGARDE" + System.Environment.NewLine + exc.Message, exc.InnerException);
            }
            finally
            {
                sFicsLog = null;
            }
        }
        #endregion

        #region "EXPORTATION"

        /// <summary>
        /// Exportation
        /// </summary>
        public void Exportation()
        {
            string[] sListFicsSauv;
            string [] sListFics;

            // Only the first matching file of each pattern in sDirSauvOut is exported; a pattern
            // with no match is skipped without error.
            sListFicsSauv = new string[2] { "*.rsfa", "*.ano-ace" };

            try
            {
                OExp.OConfCurr = OConf;
                // Signatures are handed over before any file is added; sSgnDATIM holds the value
                // from the last Sauvegarde.
                OExp.sSgnDATIM = sSgnDATIM;
                OExp.sSgnAppli = sSgnAPP;

                foreach (string sFicSearch in sListFicsSauv)
                {
                    sListFics = Directory.GetFiles(OConf.sDirSauvOut, sFicSearch);
                    if(sListFics.Length>0)
                    {
                        OExp.AjoutExport(sListFics[0]);
                    }
                }
                // The signature file is added after the rsfa and ano files.
                OExp.AjoutExport(OSauv.sFicSIGDATIM);

                // GenereExport runs once, after every file has been registered.
                OExp.GenereExport();
            }
            catch (Exception exc)
            {
                throw new OException("EXPORTATION" + System.Environment.NewLine + exc.Message, exc.InnerException);
            }
        }
        #endregion

        #region Controle integrite PN11
        public string CalcCtlVersion(OConfig OCnfTt)
        {

            // A fixed set of eight installed files, all taken from sPathApp, makes up the
            // application signature.
            string[] sAllFics = new string[8];             //Tableau de donnees qui contient le chemin vers les dll permettant de calculer la signature appli

                //Constitution de la collection
                //Methode historique
                int iCnt = 0;
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\ANO1.dll";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\QUATEVIAZipLib64.dll";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\ControlIntegrite.dll";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\GestionArchivePOP.dll";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\lecletc.dll";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\magic.dll";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\preface.exe";
                sAllFics[iCnt++] = OCnfTt.sPathApp + @"\ZipLib64.dll";

                //calcule versions actuelles
                try
                {
                    // Any failure is rethrown with a message naming the application signature and
                    // the caught exception's inner exception.
                    return new ControlIntegrite().CalculVersion(sAllFics);
                }
                catch (Exception exc)
                {
                    throw new OException("Signature de l'application erronée" + System.Environment.NewLine + exc.Message, exc.InnerException);
                }
                finally
                {
                    sAllFics = null;

                }
        }
        private string CalcCtlCNAM(OConfig OCnfTt)
        {

            // The CNAM signature covers two of the files also included in the application
            // signature.
            string[] sAllFics = new string[2];             //Tableau de donnees qui contient le chemin vers les dll permettant de calculer la signature CNAM

            //Constitution de la collection
            //Methode historique
            int iCnt = 0;
            sAllFics[iCnt++] = OCnfTt.sPathApp + @"\lecletc.dll";
            sAllFics[iCnt++] = OCnfTt.sPathApp + @"\magic.dll";

            //calcule versions actuelles
            try
            {

                return new ControlIntegrite().CalculVersion(sAllFics);
            }
            catch (Exception exc)
            {
                throw new OException("Signature CNAM erronée" + System.Environment.NewLine + exc.Message, exc.InnerException);
            }
            finally
            {
                sAllFics = null;

            }
        }
        #endregion

        public void Dispose()
        {
            // Each helper is disposed first. For the backup object this deletes the signature file
            // registered by its Initialise, if that was called. The path fields are then cleared,
            // and OConf is left as is.
            OAno.Dispose();
            OSauv.Dispose();
            OTtFic.Dispose();
            OCtr.Dispose();
            OExp.Dispose();
            FicEnt = null;
            FicSor = null;
            FicExp = null;
            LogControl = null;
            LogPreTt = null;
        }
    }
}
