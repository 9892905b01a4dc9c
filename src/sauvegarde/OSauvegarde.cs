/*
 * Builds the backup zips for one processing run and the signature file that goes with them.
 * MajParam must run first. It stamps the run's parameters with the current date and time to name
 * the input and output archives that CreaSauvegarde writes under sDirSauv. CreaFicSignDatim hashes
 * a flat copy of the backed-up files. It writes that value, then the sSgnCNAM value set beforehand
 * by the caller, to sgndatim.ver in sDirSauvOut. Initialise registers that signature file in a
 * TempFileCollection so that Dispose deletes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using commun;

using System.CodeDom.Compiler;

namespace sauvegarde
{
    /// <summary>
    /// Classe de base contenant les methodes de sauvegarde
    /// </summary>
    public class OSauvegarde:ZipLib64
    {
       
        #region déclaration des variables privées
        /// <summary>
        /// Archive names such as \stem.stamp.in.zip are set by MajParam; the leading backslash lets
        /// them be appended directly to sDirSauv.
        /// </summary>
        string sNomSauvIn;
        string sNomSauvOut;
        string ParamTrait;
        /// <summary>
        /// Computed by CreaFicSignDatim, while SIGCNAM is set by the caller and only written out.
        /// </summary>
        string SIGDATIM = String.Empty;
        string SIGCNAM = String.Empty;
        configuration.OConfig CnfCurr;
        /// <summary>
        /// Holds the signature file registered by Initialise so that Dispose can remove it.
        /// </summary>
        TempFileCollection TmpCol;
        #endregion

        #region constructeurs/destructeurs
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public OSauvegarde()
        {
            TmpCol = new TempFileCollection();
        }
        #endregion

        #region accesseurs
        public configuration.OConfig OConfCurr
        {
            get { return CnfCurr; }
            set { CnfCurr = value; }
        }
        public string sFicSIGDATIM
        {
            // The path is rebuilt from OConfCurr on each read, so OConfCurr must be set first.
            get { return OConfCurr.sDirSauvOut + @"\sgndatim.ver"; }
        }
        public string sSgnDATIM
        {
            get { return SIGDATIM; }
            set { SIGDATIM = value; }
        }
        public string sSgnCNAM
        {
            get { return SIGCNAM; }
            set { SIGCNAM = value; }
        }
        #endregion

        #region METHODES PUBLIQUES
        /// <summary>
        /// Parametrage des paramétres de l'objet
        /// </summary>
        /// <param name="sParametres">chaine de caractére des paramètres</param>
        public void MajParam(string sParametres)
        {
            // The stamp is the day and month parts, a four-digit year, then hours, minutes and
            // seconds, each run together without separators.
            string sSuffixe = CalcDateHeurTt();
            string sFicNomSauv = sParametres + "." + sSuffixe;

            // For stem s the input archive becomes \s.<stamp>.in.zip and the output one
            // \s.<stamp>.out.zip, so two runs with the same parameters in the same second share
            // names.
            sNomSauvIn = @"\" + sFicNomSauv + ".in.zip";
            sNomSauvOut = @"\" + sFicNomSauv + ".out.zip";
            ParamTrait = sFicNomSauv;
        }
        /// <summary>
        /// Enregistre le fichier de signature datim comme fichier temporaire de la session
        /// </summary>
        public void Initialise()
        {
            // keepFile false marks the file for deletion when the collection is cleaned up in
            // Dispose.
            TmpCol.AddFile(OConfCurr.sDirSauvOut + @"\sgndatim.ver", false);
        }
        /// <summary>
        /// Calcule la concaténation de la date et de l'heure
        /// </summary>
        /// <returns></returns>
        private string CalcDateHeurTt()
        {
            char[] cSepDate = new char[2];
            DateTime dDateDuJour = DateTime.Now;
            string[] sDtTime;

            cSepDate[0] = '/';
            cSepDate[1] = ':';

            // Splits the date, written day/month/year whatever the culture, on '/' (':' is also
            // listed).
            sDtTime = dDateDuJour.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).Split(cSepDate);
            string[] strRes = new string[6];
            strRes[0] = sDtTime[0].PadLeft(2, '0');
            strRes[1] = sDtTime[1].PadLeft(2, '0');
            // Worked case: 5 March gives 05, 03 and the year; at 9:05:07 the hour, minute and
            // second then add 090507.
            strRes[2] = sDtTime[2].PadLeft(4, '0');
            strRes[3] = dDateDuJour.Hour.ToString().PadLeft(2, '0');
            strRes[4] = dDateDuJour.Minute.ToString().PadLeft(2, '0');
            strRes[5] = dDateDuJour.Second.ToString().PadLeft(2, '0');
            return String.Concat(strRes);
        }
        /// <summary>
        /// Crée les fichiers de sauvegarde 
        /// </summary>
        /// <param name="sDirIn">chemin vers le dossier à sauvegarde</param>
        /// <param name="sDirOut">chemin vers le dossier à sauvegarder</param>
        public void CreaSauvegarde(string sDirIn, string sDirOut)
        {
            try
            {
                // Relies on MajParam having set sNomSauvIn and sNomSauvOut; the in folder is
                // archived before the out folder.
                ZipLib64.ArchiverDossier(sDirIn, OConfCurr.sDirSauv + sNomSauvIn);
                ZipLib64.ArchiverDossier(sDirOut, OConfCurr.sDirSauv + sNomSauvOut);
            }
            catch (Exception exc)
            {
                // The wrapper carries the caught exception's message and the exception itself.
                throw (new commun.OException("Problème dans la création des fichiers de sauvegarde" + System.Environment.NewLine + exc.Message, exc));
            }
        }
        /// <summary>
        /// Ajoute à un dosseir de sauvegarde un fichier
        /// </summary>
        /// <param name="sDirIn">chemin vers le dossier de sauvegarde</param>
        /// <param name="sFicAAj">chemin vers le fichier à ajouter</param>
        public void AjoutSauvegarde(string sDirIn, string sFicAAj)
        {
            FileInfo inFIDestination = new FileInfo(sFicAAj);
            File.Copy(inFIDestination.FullName,
                      sDirIn + @"\" + inFIDestination.Name, true);
        }
        /// <summary>
        /// Crée le fichier de signature datim sur la sauvegarde
        /// </summary>
        public void CreaFicSignDatim(string[] sZipSauvIn, string[] sZipSauvOut)
        {
            // The writer opened below truncates sgndatim.ver before anything is hashed, and it is
            // closed in the finally block, which also empties temp2 when a copy fails.
            ArrayList myCollection = new ArrayList();
            String sDirWksTemp = OConfCurr.sDirWks + @"\temp2";
            //Flux d'éxcirture de la signature
            StreamWriter myOutFile = new StreamWriter(sFicSIGDATIM, false, Encoding.Default);
            //Construit la collection d'origine
            myCollection.AddRange(sZipSauvIn);
            // Input paths come first, then output paths; both arrays are listed by the caller
            // before this call.
            myCollection.AddRange(sZipSauvOut);
            //Vérifie la présence du dossier temporaire à créer
            if (!Directory.Exists(sDirWksTemp))
            {
                Directory.CreateDirectory(sDirWksTemp);
            }
            try
            {
                //Construit le dossier ou sont présents les fichiers à vérifier
                for (int iCptCollection = 0; iCptCollection < myCollection.Count; iCptCollection++)
                {
                    String sFicNom = myCollection[iCptCollection].ToString();
                    String[] sLigneFic = sFicNom.Split('\\', '/');
                    // Only the short name is kept, so the files are flattened into temp2.
                    string sLigne = sLigneFic[sLigneFic.Length - 1];

                    // Report files ending in .err.txt, .dif.txt or .log.txt are left out of the
                    // signature; every other file is copied.
                    if (!(sLigne.EndsWith(".err.txt") || sLigne.EndsWith(".dif.txt") || sLigne.EndsWith(".log.txt")))
                    {
                        // Copy does not overwrite, so a short name found in both the input and
                        // output lists makes it throw.
                        File.Copy(myCollection[iCptCollection].ToString(), sDirWksTemp + @"\" + sLigne);
                    }
                }
                //Récupère tous le fichier
                string[] sZipWks = Directory.GetFiles(sDirWksTemp);
                //Calcul la signature datim
                // The signature is computed over the copies found in temp2, not over the original
                // paths.
                sSgnDATIM = new UtilPOP.ControlIntegrite().CalculVersion(sZipWks);
                //Ecrit les signatures
                myOutFile.WriteLine(sSgnDATIM);
                // The file ends up with two lines: this run's signature, then the value held in
                // sSgnCNAM.
                myOutFile.WriteLine(sSgnCNAM);
               
            }
            catch (Exception exc)
            {
                throw (new commun.OException("Problème dans le calcul de la signature DATIM " + System.Environment.NewLine + exc.Message, exc));
            }
            finally
            {
                //Fermeture du flux
                myOutFile.Close();
                //Supprime les fichiers temporaires Work
                DirectoryInfo objDir = new DirectoryInfo(sDirWksTemp);
                // Runs whether or not the signature succeeded. Files are deleted first because
                // Directory.Delete without recursion needs an empty folder, and the next run then
                // finds temp2 absent.
                FileInfo[] objFile = objDir.GetFiles("*.*");
                foreach (FileInfo aFile in objFile)
                {
                    aFile.Delete();
                }
                Directory.Delete(sDirWksTemp);
            }
        }
        /// <summary>
        /// Supprime les références de l'objet
        /// </summary>
        public void Dispose()
        {
            
            sNomSauvIn = null;
            sNomSauvOut = null;

            // Deletes each file still listed, which is the signature file when Initialise was
            // called, before the collection's own cleanup.
            foreach (string sFic in TmpCol)
            {
                File.Delete(sFic);
            }
            TmpCol.Delete();
        }
        #endregion
    }
}
