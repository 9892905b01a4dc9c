//-----------------------------------------------------
// Nom du fichier : OConfig.cs
// Commentaire    : Classe répertoires-fichiers
//-----------------------------------------------------
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using commun;

namespace configuration
{
    public class OConfig
    {
        /// <summary>
        /// These paths are fixed once by the constructor, and only the getters below touch the
        /// disk.
        /// </summary>
        private string DirApp;
        private string DirSys;
        private string DirWks;
        private string DirMnf;
        private string DirDoc;
        private string FicDoc;
        private string FicIni;
        private string DirLog;
        private string DirExp;
        private string DirSauv;
        private string DirCtl;

        /// <summary>
        /// Builds every path from the folder that holds sExecutable. For an executable in C:\app,
        /// the system folder is C:\app\sys and the work folder is C:\app\wks. FileInfo only parses
        /// the path, so nothing needs to exist yet.
        /// </summary>
        public OConfig(string sExecutable)
        {
            DirApp = new System.IO.FileInfo(sExecutable).DirectoryName;

            DirSys = DirApp + "\\sys";
            DirDoc = DirApp + "\\doc";
            // The manual and ini names follow the product name in lower case, for example a
            // product "Vellelor" gives "vellelor.pdf" and "vellelor.ini".
            FicDoc = DirDoc + "\\" + Application.ProductName.ToLower() + ".pdf";
            FicIni = DirApp + "\\" + Application.ProductName.ToLower() + ".ini";

            DirWks = DirApp + "\\wks";
            // ctl and mnf sit inside wks, so clearing the files of wks alone leaves their files in
            // place.
            DirCtl = DirWks + "\\ctl";
	        DirMnf = DirWks + "\\mnf";
            DirLog = DirApp + "\\log";
	        DirExp = DirApp + "\\export";
	        DirSauv = DirApp + "\\sauvegarde";

        }
        #region Les accesseurs
        public string sDirApp
        { get { return DirApp; } }
        public string sPathApp
        { get { return DirApp; } }

        /// <summary>
        /// Each folder getter creates its folder when it is missing, so callers get a path they can
        /// write to. The check repeats on every access.
        /// </summary>
        public string sDirSauv
        {
            get {
                if (!Directory.Exists(DirSauv)) Directory.CreateDirectory(DirSauv);
                return DirSauv;
            }
        }
        public string sDirExp
        {
            get
            {
                if (!Directory.Exists(DirExp)) Directory.CreateDirectory(DirExp);
                return DirExp;
            }
        }
        public string sDirWks
        {
            get
            {
                if (!Directory.Exists(DirWks)) Directory.CreateDirectory(DirWks);
                return DirWks;
            }
        }
        /// <summary>
        /// sauvin and sauvout are rebuilt from sDirWks on each call, which first makes sure wks
        /// exists, and then the subfolder itself is created.
        /// </summary>
        public string sDirSauvIn
        {
            get
            {
                if (!Directory.Exists(sDirWks + "\\sauvin")) Directory.CreateDirectory(sDirWks + "\\sauvin");
                return sDirWks + "\\sauvin";
            }
        }
        public string sDirSauvOut
        {
            get
            {
                if (!Directory.Exists(sDirWks + "\\sauvout")) Directory.CreateDirectory(sDirWks + "\\sauvout");
                return sDirWks + "\\sauvout";
            }
        }
        public string sDirCtl
        {
            get
            {
                if (!Directory.Exists(DirCtl)) Directory.CreateDirectory(DirCtl);
                return DirCtl;
            }
        }
        public string sDirMnf
        {
            get
            {
                if (!Directory.Exists(DirMnf)) Directory.CreateDirectory(DirMnf);
                return DirMnf;
            }
        }
        /// <summary>
        /// Unlike the folders, the manual is never created: a missing pdf raises OException so the
        /// caller can report it.
        /// </summary>
        public string sFicDoc
        {
            get
            {
                if (!File.Exists(FicDoc)) throw new commun.OException("Manuel de documentation absent");
                return FicDoc;
            }       
        }
        /// <summary>
        /// Returned without checking the disk, so the ini file may not exist yet.
        /// </summary>
        public string sFicIni
        {
            get { return FicIni; }
        }
        /// <summary>
        /// sys is the one folder never created here because it holds the installed cfg and xml
        /// files, so its absence means an incomplete install.
        /// </summary>
        public string sDirSys
        {
            get
            {
                if (!Directory.Exists(DirSys)) throw new commun.OException("INSTALLATION INCOMPLETE: dossier SYS manquant");
                return DirSys;
            }
        }
        public string sDirLog
        {
            get
            {
                if (!Directory.Exists(DirLog)) Directory.CreateDirectory(DirLog);
                return DirLog;
            }
        }
        #endregion Les accesseurs

        #region Les méthodes
        /// <summary>
        /// Clears the files of log and export, then does everything DeleteDossiers does.
        /// </summary>
        public void RefreshDossiers()
        {
            SupprDir(sDirLog, "*.*");
            SupprDir(sDirExp, "*.*");
            DeleteDossiers();
        }
        /// <summary>
        /// SupprDir only removes files at the top level of a folder, so ctl and mnf, which lie
        /// under wks, need their own calls.
        /// </summary>
        public void DeleteDossiers()
        {
            SupprDir(sDirCtl, "*.*");
            SupprDir(sDirWks, "*.*");
            SupprDir(sDirMnf, "*.*");
            // The sauvin and sauvout getters recreate these folders just before the recursive
            // delete, so Directory.Delete does not fail on a missing folder. Both folders end up
            // removed along with their content.
            Directory.Delete(sDirSauvIn, true);
            Directory.Delete(sDirSauvOut, true);
        }
        /// <summary>
        /// Throws OException through sDirSys if sys is missing, then again if sys holds no cfg file
        /// or no xml file. One file of each kind is enough.
        /// </summary>
        public void VerifDossiers()
        {
            //1) Verification présence des fichiers pivot dans le dossier SYS
            DirectoryInfo di;

            di = new DirectoryInfo(sDirSys);
            if (di.GetFiles("*.cfg").Length <= 0) throw new commun.OException("INSTALLATION INCOMPLETE: fichier CFG manquant");
            if (di.GetFiles("*.xml").Length <= 0) throw new commun.OException("INSTALLATION INCOMPLETE: fichier XML manquant");
        }
        /// <summary>
        /// Deletes the files of sDir that match sPattern, but not its subfolders. The listing
        /// happens before the try, so a missing folder throws to the caller. A failed delete shows
        /// one warning and stops at that file, leaving the later files in place.
        /// </summary>
        public void SupprDir(string sDir, string sPattern)
        {
            DirectoryInfo d = new DirectoryInfo(sDir);
            FileInfo[] Files = d.GetFiles(sPattern);
            try
            {
                foreach (FileInfo file in Files) file.Delete();
            }
            catch
            {
                MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + d.Name, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Scans the first cfg file in sys for elements named after the product in lower case and
        /// keeps the version attribute of the last one met. With no cfg file or no such element,
        /// the result stays empty. A read error shows a message and returns whatever was found
        /// before it.
        /// </summary>
        private string RecupVersionCfg()
        {
            string sVersion="";

            DirectoryInfo di;

            di = new DirectoryInfo(sDirSys);
            FileInfo[] Files = di.GetFiles("*.cfg");
            if (Files.Length > 0)
            {
                XmlTextReader reader = new XmlTextReader(Files[0].FullName);
                reader.XmlResolver = null;
                try
                {
                    while(reader.Read())
                    {
                        // Only start tags are matched, because end tags carry the same name but no
                        // attributes.
                        if ((reader.Name == Application.ProductName.ToLower()) && (reader.NodeType == XmlNodeType.Element))
                        {
                            sVersion = reader.GetAttribute("version");
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("Version de l'application indisponible", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    reader.Close();
                }
            }
            return sVersion;
        }
        /// <summary>
        /// Starts from the system Control colour and replaces it with the colour of each background
        /// element in the first xml file of sys, so the last element wins.
        /// </summary>
        public Color RecupBackGrdCfg()
        {
            Color BackGround;

            BackGround = Color.FromKnownColor(KnownColor.Control);

            DirectoryInfo di;

            di = new DirectoryInfo(sDirSys);
            FileInfo[] Files = di.GetFiles("*.xml");
            if (Files.Length > 0)
            {
                XmlTextReader reader = new XmlTextReader(Files[0].FullName);
                reader.XmlResolver = null;
                string sBackGround;
                string[] Couleurs;
                try
                {
                    while (reader.Read())
                    {
                        if ((reader.Name == "background") && (reader.NodeType == XmlNodeType.Element))
                        {
                            // Steps onto the element's text node. The text is expected as three
                            // decimal components separated by semicolons, so "240;240;230" gives
                            // an opaque colour with red 240, green 240 and blue 230.
                            reader.Read();
                            sBackGround = reader.Value.Trim();
                            Couleurs = sBackGround.Split(';');
                            // A component above 255 or not numeric, or fewer than three parts,
                            // throws here. The catch then shows a message and the colour read
                            // earlier stays in force.
                            BackGround = Color.FromArgb(Convert.ToByte(Couleurs[0]), Convert.ToByte(Couleurs[1]), Convert.ToByte(Couleurs[2]));
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("Initialisation des couleurs interrompue.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    reader.Close();
                }
            }
            return BackGround;
        }
        /// <summary>
        /// Joins the product name and the cfg version with a space, so when no version was found
        /// the result ends with that space.
        /// </summary>
        public string RenvoiVersionLogiciel()
        {
            return Application.ProductName + " " + RecupVersionCfg();
        }
        public string RenvoiNomLogiciel()
        {
            // Takes the title from the AssemblyTitle attribute of the executing assembly rather
            // than from the product name.
            return ((System.Reflection.AssemblyTitleAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTitleAttribute))).Title;
        }
        /// <summary>
        /// Compares the signature computed from the installed files with the one the installation
        /// recorded in the signature attribute of the cfg element.
        /// </summary>
        public void VerifSig(string sSignature)
        {
            XmlDocument doc = new XmlDocument();
            // Requires a cfg file in sys, which VerifDossiers checks; with none, indexing the
            // empty array throws before any comparison. Only the first matching element is
            // compared, and if it is absent the same OException as for a wrong signature is
            // raised.
            doc.Load(new DirectoryInfo(sDirSys).GetFiles("*.cfg")[0].FullName);
            XmlElement elt = (XmlElement)doc.GetElementsByTagName(Application.ProductName.ToLower())[0];
            if (elt == null || elt.GetAttribute("signature") != sSignature)
                throw new commun.OException("INSTALLATION ALTEREE: la signature de l'application ne correspond pas à celle de l'installation");
        }
        /// <summary>
        /// Opens a document or a link with the desktop's program for it. Mono's shell execute
        /// on Linux does not hand either on, so there xdg-open is asked.
        /// </summary>
        public static void Ouvre(string sFic)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + sFic.Replace('\\', '/') + "\"");
            else
                System.Diagnostics.Process.Start(sFic);
        }
        #endregion Les méthodes
        /// <summary>
        /// Clears the stored paths. Nothing else is released, since the class keeps no file or
        /// reader open between calls.
        /// </summary>
        public void Dispose()
        {
            DirApp = null;
            DirSys = null;
            DirWks = null;
            DirMnf = null;
            DirDoc = null;
            FicDoc = null;
            DirLog = null;
            DirExp = null;
            DirSauv = null;
            DirCtl = null;
        }
    }
}
