/*
 * Makes timestamped backups of an input folder and an output folder, and writes a signature file
 * for a set of backup files. MajParam must run first: it builds the ".in.zip" and ".out.zip" names
 * that CreaSauvegarde appends to OConfCurr.sDirSauv before handing each folder to
 * ZipLib64.ArchiverDossier. CreaFicSignDatim copies the listed files into a scratch folder,
 * computes one signature over them with ControlIntegrite.CalculVersion, and writes it to
 * sgndatim.ver beside the CNAM signature. Initialise registers that file so Dispose deletes it.
 */
using System;
using System.Collections;
using System.IO;
using System.CodeDom.Compiler;
using System.Text;
using commun;
using cnf = configuration;
using util = UtilPOP;


namespace sauvegarde
{
	public class OSauvegarde : ZipLib64
	{

		public OSauvegarde()
		{
			TmpCol =  new TempFileCollection();
		}

        #region Definition des attributs

        /// <summary>
        /// Relative name beginning with a backslash, so it can be appended straight to
        /// OConfCurr.sDirSauv; null until MajParam runs.
        /// </summary>
        private String sNomSauvIn;

        private String sNomSauvOut;

        private String ParamTrait;

        private String SIGDATIM = string.Empty;

        private String SIGCNAM = string.Empty;

        private cnf.OConfig CnfCurr;
        TempFileCollection TmpCol;
        #endregion

        #region Definition des proprietes

        public cnf.OConfig OConfCurr
        {
            get { return CnfCurr ;}
            set { CnfCurr = value ;}
        }
        /// <summary>
        /// Built from OConfCurr.sDirSauvOut, so OConfCurr must be set before this is read.
        /// </summary>
        public string sFicSIGDATIM 
        {
            get 
            { 
                return OConfCurr.sDirSauvOut+"\\sgndatim.ver" ;
            }
        }

        public String sSgnDATIM
        {
            get { return SIGDATIM; }
            set { SIGDATIM = value; }
        }

        public String sSgnCNAM
        {
            get { return SIGCNAM; }
            set { SIGCNAM = value; }
        }
        #endregion

        #region Methodes
        
        /// <summary>
        /// For parameter "X" this gives "\X.&lt;stamp&gt;.in.zip" and "\X.&lt;stamp&gt;.out.zip",
        /// where the stamp comes from CalcDateHeurTt.
        /// </summary>
        public void MajParam(String sParametres)
        {
            String RetDat = CalcDateHeurTt();
            String NomSauv = sParametres + "." + RetDat;
            this.sNomSauvIn = "\\" + NomSauv + ".in.zip";
            this.sNomSauvOut = "\\" + NomSauv + ".out.zip";
            this.ParamTrait = NomSauv;

        }
        public void Initialise()
        {
            // Passing false marks the signature file as not kept, so TmpCol.Delete in Dispose
            // removes it.
            TmpCol.AddFile(OConfCurr.sDirSauvOut+"\\"+"sgndatim.ver",false);
        }

        private String CalcDateHeurTt()
        {
            Char[] delimiterChar = {'/',':'};
                       
            // The stamp has the three short-date parts padded to 2, 2 and 4 digits, followed by
            // the hour, minute and second padded to 2 each. The short date comes from the current
            // culture, so the text must split on '/' or ':' into at least three parts, or indexing
            // oDate[2] throws.
            DateTime oDateTime = DateTime.Now;
            string[] oDate = oDateTime.Date.ToString("d").Split(delimiterChar);
            String RetDat = oDate[0].PadLeft(2, '0') + oDate[1].PadLeft(2, '0') + oDate[2].PadLeft(4, '0') + oDateTime.Hour.ToString().PadLeft(2,'0') + oDateTime.Minute.ToString().PadLeft(2, '0')+ oDateTime.Second.ToString().PadLeft(2,'0');
            return RetDat;
        }

        public void CreaSauvegarde(String sDirIn, String sDirOut)
        {
            try
            {
                ZipLib64.ArchiverDossier(sDirIn, OConfCurr.sDirSauv + sNomSauvIn);
                ZipLib64.ArchiverDossier(sDirOut, OConfCurr.sDirSauv + sNomSauvOut);
            }
            catch (Exception oExcept)
            {
                // The new exception carries the original message and the original's
                // InnerException.
                throw new commun.OException("Problème dans la création des fichiers de sauvegarde"
                    + Environment.NewLine 
                    + oExcept.Message, oExcept.InnerException) ;
            }
        }

        public void AjoutSauvegarde(String sDirIn, String sFicAAj)
        {
            FileInfo fileInfo = new FileInfo(sFicAAj);
            // Keeps the file name but overwrites any file of that name already in sDirIn.
            File.Copy(fileInfo.FullName,sDirIn+"\\"+fileInfo.Name,true);
        }

        public void CreaFicSignDatim(String[] sZipSauvIn, String[] sZipSauvOut)
        {
            ArrayList lesZipSauv = new ArrayList();
            String sDirWrk = OConfCurr.sDirWks + @"\temp2" ;
            // Opening the writer here creates or truncates sgndatim.ver before any copying starts.
            StreamWriter oStream = new StreamWriter(sFicSIGDATIM, false,Encoding.Default);

            lesZipSauv.AddRange(sZipSauvIn);
            lesZipSauv.AddRange(sZipSauvOut);


            if (!Directory.Exists(sDirWrk)) 
            { 
                Directory.CreateDirectory(sDirWrk);
            }

            for (int i = 0; i < lesZipSauv.Count; i++)
            {
                string[] tousRepertoirs = lesZipSauv[i].ToString().Split('\\');
                string repertoir = tousRepertoirs[tousRepertoirs.Length - 1];
                // Text files ending in .err.txt, .dif.txt or .log.txt are left out of the
                // signature.
                if (!repertoir.EndsWith(".err.txt") && !repertoir.EndsWith(".dif.txt") && !repertoir.EndsWith(".log.txt"))
                {
                    // Copy without overwrite throws if two listed files share a name.
                    File.Copy(lesZipSauv[i].ToString(), sDirWrk + "\\" + repertoir);
                }
            }
            // The signature covers every file in the work folder, not only those just copied.
            String[] FicSauv = Directory.GetFiles(sDirWrk);
            try
            {
                sSgnDATIM = util.ControlIntegrite.CalculVersion(FicSauv);
                oStream.WriteLine(sSgnDATIM);
                // The second line holds whatever sSgnCNAM was set to beforehand; it is empty when
                // it was never set.
                oStream.WriteLine(sSgnCNAM);
            }
            catch (Exception oExcept)
            {
                throw new commun.OException("Problème dans le calcul de la signature DATIM " + Environment.NewLine + oExcept.Message, oExcept.InnerException);
            }
            finally
            {

                // Cleanup runs whether or not the signature succeeded, emptying and then removing
                // the work folder.
                oStream.Close();

                //Libération du répertoire temp
                DirectoryInfo perTemp = new DirectoryInfo(sDirWrk);
                FileInfo[] conShem = perTemp.GetFiles("*.*");
                foreach (FileInfo fic in conShem)
                {
                    fic.Delete();
                }
                Directory.Delete(sDirWrk);
            }

        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            sNomSauvIn = null;
            sNomSauvOut = null;
            // Each registered file is deleted before TmpCol.Delete runs, so that call only finds
            // files already gone.
            foreach (string NomFic in TmpCol)
            {
                File.Delete(NomFic);
            }
            TmpCol.Delete();

        }

        #endregion
    }
}
