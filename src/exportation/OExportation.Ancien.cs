/*
 * Builds the export package. It signs the application files, zips the save-output folder, writes
 * an MD5 manifest of that zip, then zips the manifest folder into the export archive. Unless split
 * volumes appear, CreaFicExpPan then builds a basket holding an XML description with the archive's
 * signature, signs it and zips everything into the basket archive. MajIniEpop passes the basket
 * path and parameters to e-POP and starts it. Initialise must run after OConfig is set and before
 * any export method, because it derives the manifest, zip and signature paths.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using configuration;
using UtilPOP;
using commun;

namespace exportation
{
    /// <summary>
    /// Summary description for OExportation.
    /// </summary>
    public class OExportation:ZipLib64
    {
        private OConfig Config;
        private string sFileManif;
        private string sZipAnoPath;
        private string FicExp;
        private string FicExpPan;
        private string sFileCtl;
        private ControlIntegrite OCtlIntg = new ControlIntegrite();
        private GestionZip OGest = new GestionZip();
        public bool ExpGros = false;

        public OExportation()
        {
            OCtlIntg = new ControlIntegrite();
        }

        public OConfig OConfig
        {
            get{return(Config);}
            set{Config = value;}
        }

        public string sFicExp
        {
            get{return(FicExp);}
            // The setter appends a fixed suffix, so the getter returns the value that was set plus
            // ".rsfa.zip".
            set{FicExp = value + ".rsfa.zip";}
        }

        public string sFicExpPan
        {
            get{return(FicExpPan);}
            set{FicExpPan = value + ".panier.zip";}
        }

        public void Initialise()
        {
            sFileManif = OConfig.sDirMnf + "\\manifeste.mnf";
            sZipAnoPath = OConfig.sDirMnf + "\\ano_rsa.zip";
            sFileCtl = OConfig.sDirCtl + "\\ctlversion.sig";
        }

        /// <summary>
        /// Both names share one base: "F" gives "F.rsfa.zip" and "F.panier.zip".
        /// </summary>
        public void MajParam(string sParametres)
        {
            sFicExp = sParametres;
            sFicExpPan = sParametres;
        }


        private void CreaFicExp()
        {
            CreaCtlVersion();
            // File.Copy without overwrite throws if a file with that name is already in the
            // save-output folder. The copy puts the signature inside the first zip.
            File.Copy(sFileCtl,  OConfig.sDirSauvOut + "\\" + new FileInfo(sFileCtl).Name);
            try
            {
                // ZipLib64 splits the archive at 41,943,040 bytes (40 MiB). Any exception here,
                // including a native load failure, becomes an OException without the inner
                // exception.
                ZipLib64.ArchiverDossier(OConfig.sDirSauvOut, sZipAnoPath);
            }
            catch
            {
                throw new OException("TRAITEMENT EXPORT: Premier niveau de compression de fichier interrompu");
            }
            //Creation manifeste
            CalculManifeste();

            // CalculManifeste must follow the first zip because it hashes ano_rsa.zip. This second
            // zip then packs the manifest folder, which holds both that zip and its manifest.
            try
            {
                ZipLib64.ArchiverDossier(OConfig.sDirMnf, OConfig.sDirExp + "\\" + sFicExp);
            }
            catch
            {
                throw new OException("TRAITEMENT EXPORT: Deuxième niveau de compression de fichier interrompu");
            }
        }

        public void CreaFicExpPan()
        {
            CreaFicExp();

            // A .z01 file in the export folder is taken as a sign that the archive was split. In
            // that case no basket is built, and ExpGros stays true for this instance.
            if(Directory.GetFiles(OConfig.sDirExp, "*.z01").Length == 0)
            {
                CreaPanierEpop();
            }
            else
            {
                ExpGros = true;
                MessageBox.Show("Le fichier d'export est trop gros pour une télétransmission via le logiciel e-POP, veuillez consulter le manuel d'utilisation pour connaître la procédure à suivre.");
            }
        }

        private void CreaPanierEpop()
        {
            string sDir = OConfig.sDirExp + "\\panier";
            string sFicPan = "\\panier.xml";
            string sFicMan = "\\export.zip";
            string sFicMnf = "\\manifeste.mnf";
            string sCtlPan = "";
            string sDebCpt = "<?xml version=" + '"' + "1.0" + '"' + " encoding=" + '"' + "ISO-8859-1" + '"' + " ?>\n<popmco version=" + '"' + "1.9" + '"' + ">\n";
			string sFinCpt = "</popmco>\n";
            string sFicNam = "";
            string sFicSig = "";
            int iNbFic = 2;
            int iCpt = 0;
            string[] aFileOut = new string[iNbFic]; 
            sCtlPan = sDebCpt;
            // sFicExp serves as the search pattern, so only the archive's exact name matches. The
            // match fills slot 0 of aFileOut, and panier.xml later fills slot 1.
            string[] saLstFic = Directory.GetFiles(OConfig.sDirExp, sFicExp);
            if(saLstFic.Length != 0)
            {
                FileInfo FicExp = new FileInfo(saLstFic[0]);
                sFicNam = FicExp.Name;
                sFicSig = OCtlIntg.CalculHashFile(FicExp.FullName);
                // The date element holds DateTime.Now in the current culture's default format.
                sCtlPan += "<fichier>\n" + 
                    "\t<libelle>Factures Taux de conversion</libelle>\n" +
                    "\t<nomfichier>" + sFicNam + "</nomfichier>\n" +
                    "\t<date>" + DateTime.Now.ToString() + "</date>\n" +
                    "\t<type></type>\n" + 
                    "\t<validation></validation>\n" +
                    "\t<extension>rafael</extension>\n" + 
                    "\t<signature>" + sFicSig + "</signature>\n" +
                    "</fichier>\n";
                aFileOut[iCpt++] = OConfig.sDirExp + "\\" + sFicNam;
            }
            else
			{
                throw new OException("TRAITEMENT EXPORT PANIER: Fichier d'export introuvable.Vérifier si vous possédez les droits d'écriture au niveau du dossier 'export'.");
			}
            sCtlPan += sFinCpt;
            byte[] lsXmlPancar;
            lsXmlPancar = new byte[sCtlPan.Length];
            int i = 0;
            // Each char becomes one byte, matching the declared ISO-8859-1; a char above 255 makes
            // Convert.ToByte throw OverflowException.
            foreach(char car in sCtlPan.ToCharArray())
            {
                lsXmlPancar[i] = Convert.ToByte(car);
                i++;
            }
            // CreateDirectory does nothing on an existing folder, so the second call makes sure
            // the folder exists even when the delete returned false.
            if(OGest.DeleteFolder(sDir))
            {
                OGest.CreateFolder(sDir);
            }
            OGest.CreateFolder(sDir);
            try
            {
                // Creating the file and then reopening it truncates any old panier.xml before
                // writing.
                FileStream OCtlCrea = new FileStream(sDir + sFicPan, FileMode.Create);
                OCtlCrea.Close();
                OCtlCrea = File.OpenWrite(sDir + sFicPan);
                OCtlCrea.Write(lsXmlPancar, 0, sCtlPan.Length);
                OCtlCrea.Close();
            }
            catch
            {
                throw new OException("TRAITEMENT EXPORT PANIER: Problème dans la génération du panier d'export.");
            }
            aFileOut[iCpt] = sDir + sFicPan;
            // The result of this zip is not checked. The manifest then signs export.zip, and the
            // final archive packs export.zip with its manifest in 10 MiB volumes.
            OGest.ZipFolderMP(aFileOut, sDir + sFicMan);
            OCtlIntg.GenereManifeste(sDir + sFicMan, sDir + sFicMnf);
            string[] aFicPan = new string[2];
            aFicPan[0] = sDir + sFicMan;
            aFicPan[1] = sDir + sFicMnf;
            if(!OGest.ZipFolderMP(aFicPan, OConfig.sDirExp + "\\" + sFicExpPan))
            {
                throw new OException("TRAITEMENT EXPORT PANIER: Génération du panier d'export interrompu");
            }
            OGest.DeleteFolder(sDir);
        }

        /// <summary>
        /// Writes the basket path, the Finess value and the converted year and period indexes into
        /// epop.ini in the given folder, then starts e-POP.exe from there. A start failure becomes
        /// an OException.
        /// </summary>
        public void MajIniEpop(string sPathEpop)
        {
            IniFile OEpopIni = new IniFile(sPathEpop + "\\epop.ini");
            IniFile OPrefIni = new IniFile(OConfig.sFicIni);
            OEpopIni.IniWriteValue("export", "nomfic", OConfig.sDirExp + "\\" + sFicExpPan);
            OEpopIni.IniWriteValue("parametre", "finess", OPrefIni.IniReadValue("Param", "Finess"));
            OEpopIni.IniWriteValue("parametre", "annee", CorrIndexAnn(OPrefIni.IniReadValue("Param", "Annee")));
            OEpopIni.IniWriteValue("parametre", "trimestre", CorrIndexTrim(OPrefIni.IniReadValue("Param", "Periode")));
            try
            {
                Process.Start(sPathEpop + "\\e-POP.exe");
            }
            catch
            {
                throw new OException("Génération du panier d'export interrompu");
            }
        }

        /// <summary>
        /// Returns the year's offset from iAnBase, never below zero. Empty text counts as iAnBase
        /// and gives "0", a year three above gives "3", and an earlier year gives "0"; non-numeric
        /// text throws FormatException.
        /// </summary>
        private string CorrIndexAnn(string sAnnee)
        {
            int iAnBase = 2006;
            if(sAnnee == string.Empty) 
            {
                sAnnee = iAnBase.ToString();
            }
            int iAnPar = Convert.ToInt32(sAnnee);
            int iIndAn = iAnPar-iAnBase;
            if(iIndAn < 0)
            {
                iIndAn = 0;
            }
            return iIndAn.ToString();
        }

        /// <summary>
        /// Shifts the period down by one, mapping "0" to "5": "3" gives "2", and empty text is read
        /// as "1" and gives "0".
        /// </summary>
        private string CorrIndexTrim(string sTrim)
        {
            if(sTrim == string.Empty) 
            {
                sTrim = "1";
            }
            if(sTrim == "0") 
            {
                sTrim = "5";
            }
            else
            {
                sTrim = Convert.ToString(Convert.ToInt16(sTrim)-1);
            }
            return sTrim;
        }

        /// <summary>
        /// Deletes every file in the save-output folder except the one whose path string equals
        /// sFicIn exactly. sFicIn must therefore be spelled as Directory.GetFiles returns it,
        /// folder prefix included.
        /// </summary>
        public void PreparExp(string sFicIn)
        {
            string[] saListRes = Directory.GetFiles(OConfig.sDirSauvOut);
            foreach(string sEnrgt in saListRes)
            {
                if(string.Compare(sEnrgt, sFicIn) != 0)
                {
                    File.Delete(sEnrgt);
                }
            }
        }

        /// <summary>
        /// The writer is opened outside the try, so a failure there propagates unchanged. A failure
        /// while hashing ano_rsa.zip becomes an OException, and the writer still closes.
        /// </summary>
        private void CalculManifeste()
        {
            StreamWriter sw;
            sw = new StreamWriter(sFileManif);
            try
            {
                string sMD5 = OCtlIntg.CalculHashFile(sZipAnoPath);
                sw.WriteLine(sMD5);
            }
            catch
            {
                throw new OException("EXPORT: Problème dans le calcul de signature du fichier d'export");
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Only shows a message on a mismatch; it neither throws nor returns the result.
        /// </summary>
        private void VerifCalculManifeste()
        {
            if(!OCtlIntg.VerifieIntegrite(sZipAnoPath, sFileManif))
            {
                MessageBox.Show("Mauvaise signature, veuillez en référer au support technique de l'QUATEVIA.", "EXPORT", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

        private void CreaCtlVersion()
        {
            // The six files are hashed in this order, so reordering or changing any of them
            // changes the signature; a missing file becomes an OException.
            string[] saLstFic = new string[6];
            int i = 0;
            saLstFic[i++] = OConfig.sDirApp + "\\preface.exe";
            saLstFic[i++] = OConfig.sDirApp + "\\ano1.dll";
            saLstFic[i++] = OConfig.sDirApp + "\\magic.dll";
            saLstFic[i++] = OConfig.sDirApp + "\\lecletc.dll";
            saLstFic[i++] = OConfig.sDirSys + "\\preface.cfg";
            saLstFic[i++] = OConfig.sDirSys + "\\preface.xml";

            StreamWriter sw;
            sw = new StreamWriter(sFileCtl);
            try
            {
                sw.WriteLine(OCtlIntg.CalculVersion(saLstFic));

            }
            catch
            {
                throw new OException("EXPORT: Problème dans le calcul de signature le l'application");
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Only clears references; after it, methods that use OCtlIntg or OGest throw
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            OCtlIntg = null;
            OGest = null;
            sFileManif = null;
            sZipAnoPath = null;
            FicExp = null;
            FicExpPan = null;
            sFileCtl = null;
        }
    }
}
