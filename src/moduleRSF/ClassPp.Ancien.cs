/*
 * The main window of a module that takes an invoice input file, reads an establishment identifier
 * from it, processes it for a chosen quarter and year, and then offers the result for copying to a
 * folder or for adding to an external program's basket. Main allows one running instance. The
 * constructor hands one OConfig to the processing, about and period objects, and Load checks
 * folders and reads the period and the stored identifier. sFiness, sTrimestre and sAnnee carry
 * that state into btLanc_Click. EtatTraitement becomes true only after a full run, gates both
 * export buttons, and is cleared when a run fails or the period changes.
 */
#region Imported Types

using commun;
using commun.facture;
using configuration;
using exportation;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using traitement;

#endregion

namespace moduleRSF {
    public class ClassPp : Form {
        #region Working Vars

        private Container components = null;
        private MainMenu mMenu;
        private MenuItem mniVisu;
        private MenuItem mniAide;
        private MenuItem mniManuel;
        private MenuItem mniApps;
        private MenuItem mniLogFact;
        private MenuItem mniLogTtPrel;
        /// <summary>
        /// Processing object: receives the input path in sFicEnt and, after a run, supplies the
        /// export path sFicExp, the two log paths and the bExpGrs size flag.
        /// </summary>
        private OTraitement OTraitCurr;
        /// <summary>
        /// The single configuration instance shared with OTraitCurr, OApps and OPeriode, so all of
        /// them read the same settings and folders.
        /// </summary>
        private OConfig OConfCurr;
        private Apropos OApps;
        private frPeriode OPeriode;
        /// <summary>
        /// Persists the "Finess" and "RepEpop" values under section "Param" between sessions.
        /// </summary>
        private IniFile OIni;
        private string sTrimestre;
        private string sAnnee;
        private string sLibTrimestre;
        /// <summary>
        /// Both log paths stay null until a run reaches its end; File.Exists(null) is false, so the
        /// log menu items then show their "not generated" message.
        /// </summary>
        private string sLogFact;
        private string sLogPreTt;
        /// <summary>
        /// While empty, the window title shows only the software version.
        /// </summary>
        private string sFiness = string.Empty;
        private MenuItem mnParam;
        private MenuItem mniPerTt;
        /// <summary>
        /// True only between a completed run and the next run, failure or period change; both
        /// export handlers refuse to work while it is false.
        /// </summary>
        private bool EtatTraitement;

        #endregion

        [STAThread]
        private static void Main() {
            bool bFirst;
            string sProductName = "UNE CHAINE QUELCONQUE ET UNIQUE Du MODULE RSF";
            // initiallyOwned is true, and bFirst comes back false when another process already
            // holds this name, so a second launch only shows the warning and ends.
            Mutex VerifProgramAlreadyRunning = new Mutex(true, sProductName, out bFirst);
            if (bFirst) {
                Application.Run(new ClassPp());
                // Reached only after the window closes, which frees the name for the next launch.
                VerifProgramAlreadyRunning.ReleaseMutex();
            } else MessageBox.Show("Une instance de " + Application.ProductName + " est déjà lancée...", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public ClassPp() {
            OTraitCurr = new OTraitement();
            OConfCurr = new OConfig();
            // The sharing must happen before InitializeComponent and Load, which call into these
            // objects.
            OTraitCurr.OConf = OConfCurr;
            OApps = new Apropos();
            OApps.OConf = OConfCurr;
            OPeriode = new frPeriode();
            OPeriode.OConf = OConfCurr;
            // Built after OConfCurr because the ini path comes from its sFicIni.
            OIni = new IniFile(OConfCurr.sFicIni);
            EtatTraitement = false;
            InitializeComponent();
            // Runs after InitializeComponent, because the status panel does not exist before that
            // call.
            sbEtap.Text = string.Empty;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        private Button btClear1;

        private Label lbPathRsf;
        private TextBox ztPathRsf;
        private Button btPathRsf;
        private Button btLant;
        private Button btExpEpop;
        private Button button1;
        private Button button2;
        private Button btLanc;
        private Button btExpPan;
        private Button btAide;
        private Button btExp;
        private Button btQuit;
        private OpenFileDialog ofdFicFact;
        private StatusBar sbProgression;
        private StatusBarPanel sbEtap;
        private AxXceedZipLib.AxXceedZip axXceedZip2;
        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne pas modifier
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ClassPp));
            this.btClear1 = new System.Windows.Forms.Button();
            this.lbPathRsf = new System.Windows.Forms.Label();
            this.ztPathRsf = new System.Windows.Forms.TextBox();
            this.btPathRsf = new System.Windows.Forms.Button();
            this.btLant = new System.Windows.Forms.Button();
            this.btExpEpop = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.btLanc = new System.Windows.Forms.Button();
            this.btExpPan = new System.Windows.Forms.Button();
            this.btAide = new System.Windows.Forms.Button();
            this.btExp = new System.Windows.Forms.Button();
            this.btQuit = new System.Windows.Forms.Button();
            this.mMenu = new System.Windows.Forms.MainMenu();
            this.mniVisu = new System.Windows.Forms.MenuItem();
            this.mniLogTtPrel = new System.Windows.Forms.MenuItem();
            this.mniLogFact = new System.Windows.Forms.MenuItem();
            this.mnParam = new System.Windows.Forms.MenuItem();
            this.mniPerTt = new System.Windows.Forms.MenuItem();
            this.mniAide = new System.Windows.Forms.MenuItem();
            this.mniManuel = new System.Windows.Forms.MenuItem();
            this.mniApps = new System.Windows.Forms.MenuItem();
            this.ofdFicFact = new System.Windows.Forms.OpenFileDialog();
            this.sbProgression = new System.Windows.Forms.StatusBar();
            this.sbEtap = new System.Windows.Forms.StatusBarPanel();
            this.axXceedZip2 = new AxXceedZipLib.AxXceedZip();
            ((System.ComponentModel.ISupportInitialize)(this.sbEtap)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axXceedZip2)).BeginInit();
            this.SuspendLayout();
            // 
            // btClear1
            // 
            this.btClear1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btClear1.Image = ((System.Drawing.Image)(resources.GetObject("btClear1.Image")));
            this.btClear1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btClear1.Location = new System.Drawing.Point(504, 56);
            this.btClear1.Name = "btClear1";
            this.btClear1.Size = new System.Drawing.Size(24, 24);
            this.btClear1.TabIndex = 7;
            this.btClear1.Click += new System.EventHandler(this.btClear1_Click);
            // 
            // lbPathRsf
            // 
            this.lbPathRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbPathRsf.Location = new System.Drawing.Point(40, 32);
            this.lbPathRsf.Name = "lbPathRsf";
            this.lbPathRsf.Size = new System.Drawing.Size(336, 23);
            this.lbPathRsf.TabIndex = 8;
            this.lbPathRsf.Text = "Nom du fichier de facture :";
            // 
            // ztPathRsf
            // 
            this.ztPathRsf.Location = new System.Drawing.Point(40, 56);
            this.ztPathRsf.Name = "ztPathRsf";
            this.ztPathRsf.Size = new System.Drawing.Size(424, 20);
            this.ztPathRsf.TabIndex = 0;
            this.ztPathRsf.Text = "";
            // 
            // btPathRsf
            // 
            this.btPathRsf.BackColor = System.Drawing.Color.Transparent;
            this.btPathRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btPathRsf.Location = new System.Drawing.Point(472, 56);
            this.btPathRsf.Name = "btPathRsf";
            this.btPathRsf.Size = new System.Drawing.Size(24, 23);
            this.btPathRsf.TabIndex = 1;
            this.btPathRsf.Text = "...";
            this.btPathRsf.Click += new System.EventHandler(this.btPathRsf_Click);
            // 
            // btLant
            // 
            this.btLant.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btLant.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btLant.Location = new System.Drawing.Point(0, -130);
            this.btLant.Name = "btLant";
            this.btLant.Size = new System.Drawing.Size(128, 32);
            this.btLant.TabIndex = 63;
            this.btLant.Text = "2- Lancement";
            // 
            // btExpEpop
            // 
            this.btExpEpop.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btExpEpop.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btExpEpop.Location = new System.Drawing.Point(0, -130);
            this.btExpEpop.Name = "btExpEpop";
            this.btExpEpop.Size = new System.Drawing.Size(248, 32);
            this.btExpEpop.TabIndex = 62;
            this.btExpEpop.Text = "3- Ajout dans le panier d\'e-POP";
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.LightSkyBlue;
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(0, -98);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(128, 32);
            this.button1.TabIndex = 68;
            this.button1.Text = "2- Lancement";
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.LightSkyBlue;
            this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button2.Location = new System.Drawing.Point(0, -98);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(248, 32);
            this.button2.TabIndex = 67;
            this.button2.Text = "3- Ajout dans le panier d\'e-POP";
            // 
            // btLanc
            // 
            this.btLanc.BackColor = System.Drawing.Color.Transparent;
            this.btLanc.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btLanc.Location = new System.Drawing.Point(32, 104);
            this.btLanc.Name = "btLanc";
            this.btLanc.Size = new System.Drawing.Size(128, 23);
            this.btLanc.TabIndex = 2;
            this.btLanc.Text = "Lancement";
            this.btLanc.Click += new System.EventHandler(this.btLanc_Click);
            // 
            // btExpPan
            // 
            this.btExpPan.BackColor = System.Drawing.Color.Transparent;
            this.btExpPan.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btExpPan.Location = new System.Drawing.Point(168, 136);
            this.btExpPan.Name = "btExpPan";
            this.btExpPan.Size = new System.Drawing.Size(248, 23);
            this.btExpPan.TabIndex = 4;
            this.btExpPan.Text = "Ajout dans le panier d\'e-POP";
            this.btExpPan.Click += new System.EventHandler(this.btExpPan_Click);
            // 
            // btAide
            // 
            this.btAide.BackColor = System.Drawing.Color.Transparent;
            this.btAide.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btAide.Location = new System.Drawing.Point(344, 104);
            this.btAide.Name = "btAide";
            this.btAide.Size = new System.Drawing.Size(24, 24);
            this.btAide.TabIndex = 5;
            this.btAide.Text = "?";
            this.btAide.Click += new System.EventHandler(this.btAide_Click);
            // 
            // btExp
            // 
            this.btExp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btExp.Location = new System.Drawing.Point(240, 104);
            this.btExp.Name = "btExp";
            this.btExp.Size = new System.Drawing.Size(88, 24);
            this.btExp.TabIndex = 3;
            this.btExp.Text = "Export";
            this.btExp.Click += new System.EventHandler(this.btExp_Click);
            // 
            // btQuit
            // 
            this.btQuit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btQuit.Location = new System.Drawing.Point(440, 104);
            this.btQuit.Name = "btQuit";
            this.btQuit.Size = new System.Drawing.Size(96, 24);
            this.btQuit.TabIndex = 6;
            this.btQuit.Text = "Quitter";
            this.btQuit.Click += new System.EventHandler(this.btQuit_Click);
            // 
            // mMenu
            // 
            this.mMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mniVisu,
            this.mnParam,
            this.mniAide});
            // 
            // mniVisu
            // 
            this.mniVisu.Index = 0;
            this.mniVisu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mniLogTtPrel,
            this.mniLogFact});
            this.mniVisu.Text = "Visualisation";
            // 
            // mniLogTtPrel
            // 
            this.mniLogTtPrel.Index = 0;
            this.mniLogTtPrel.Text = "Contrôle des enregistrements de facture";
            this.mniLogTtPrel.Click += new System.EventHandler(this.mniLogTtPrel_Click);
            // 
            // mniLogFact
            // 
            this.mniLogFact.Index = 1;
            this.mniLogFact.Text = "Erreurs sur factures";
            this.mniLogFact.Click += new System.EventHandler(this.mniLogFact_Click);
            // 
            // mnParam
            // 
            this.mnParam.Index = 1;
            this.mnParam.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mniPerTt});
            this.mnParam.Text = "Paramètres";
            // 
            // mniPerTt
            // 
            this.mniPerTt.Index = 0;
            this.mniPerTt.Text = "Période de traitement";
            this.mniPerTt.Click += new System.EventHandler(this.mniPerTt_Click);
            // 
            // mniAide
            // 
            this.mniAide.Index = 2;
            this.mniAide.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mniManuel,
            this.mniApps});
            this.mniAide.Text = "?";
            // 
            // mniManuel
            // 
            this.mniManuel.Index = 0;
            this.mniManuel.Text = "Manuel d\'utilisation";
            this.mniManuel.Click += new System.EventHandler(this.mniManuel_Click);
            // 
            // mniApps
            // 
            this.mniApps.Index = 1;
            this.mniApps.Text = "A propos";
            this.mniApps.Click += new System.EventHandler(this.mniApps_Click);
            // 
            // sbProgression
            // 
            this.sbProgression.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sbProgression.Location = new System.Drawing.Point(0, 173);
            this.sbProgression.Name = "sbProgression";
            this.sbProgression.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbEtap});
            this.sbProgression.ShowPanels = true;
            this.sbProgression.Size = new System.Drawing.Size(602, 22);
            this.sbProgression.TabIndex = 70;
            // 
            // sbEtap
            // 
            this.sbEtap.Width = 568;
            // 
            // axXceedZip2
            // 
            this.axXceedZip2.Enabled = true;
            this.axXceedZip2.Location = new System.Drawing.Point(536, 0);
            this.axXceedZip2.Name = "axXceedZip2";
            this.axXceedZip2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axXceedZip2.OcxState")));
            this.axXceedZip2.Size = new System.Drawing.Size(32, 32);
            this.axXceedZip2.TabIndex = 71;
            // 
            // ClassPp
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(602, 195);
            this.Controls.Add(this.axXceedZip2);
            this.Controls.Add(this.sbProgression);
            this.Controls.Add(this.btAide);
            this.Controls.Add(this.btExp);
            this.Controls.Add(this.btQuit);
            this.Controls.Add(this.btLanc);
            this.Controls.Add(this.btExpPan);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.btLant);
            this.Controls.Add(this.btExpEpop);
            this.Controls.Add(this.btClear1);
            this.Controls.Add(this.lbPathRsf);
            this.Controls.Add(this.ztPathRsf);
            this.Controls.Add(this.btPathRsf);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mMenu;
            this.Name = "ClassPp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.ClassPp_Load);
            ((System.ComponentModel.ISupportInitialize)(this.sbEtap)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axXceedZip2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Evènements du menu principal

        private void ClassPp_Load(object sender, EventArgs e) {
            try {
                // Any exception during start-up shows its message and ends the application, so a
                // failed folder check or period read never leaves a half-set window.
                OConfCurr.VerifDossiers();
                BackColor = OConfCurr.RecupBackGrdCfg();
                OPeriode.Initialise();
                // Called after OPeriode.Initialise so the copied period values are fresh.
                Initialise();
                Text = RenvoiParametres();
            } catch (Exception Erreur) {
                MessageBox.Show(Erreur.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Application.Exit();
            }
        }

        /// <summary>
        /// Renvoi les paramètres
        /// </summary>
        /// <returns>Chaine retournée</returns>
        private string RenvoiParametres() {
            // With sFiness X, period label L and year A, the title is the version followed by "
            // [X] [L] [A]".
            if (sFiness == string.Empty) return OConfCurr.RenvoiVersionLogiciel();
            else return OConfCurr.RenvoiVersionLogiciel() + "   [" + sFiness + "] [" + sLibTrimestre + "] [" + sAnnee + "]";
        }

        private void Initialise() {
            sAnnee = OPeriode.sAnnee;
            sTrimestre = OPeriode.sTrimestre;
            sLibTrimestre = OPeriode.sLibTrimestre;
            // The identifier stored by the last RechParamFiness, so a new session reuses the
            // previous file's identifier until another file is chosen with the browse button.
            sFiness = OIni.IniReadValue("Param", "Finess");
        }

        private void btPathRsf_Click(object sender, EventArgs e) {
            string sSel = string.Empty;
            ofdFicFact.Title = lbPathRsf.Text;
            ofdFicFact.InitialDirectory = "C:\\";
            ofdFicFact.Filter = "All files (*.*)|*.*";
            // Cancelling leaves sSel empty, so the text box keeps its content and the existence
            // check below still runs on it; an empty box gives the "does not exist" message.
            if (ofdFicFact.ShowDialog() == DialogResult.OK) {
                sSel = ofdFicFact.FileName;
                sbEtap.Text = string.Empty;
            }
            if (sSel != string.Empty) ztPathRsf.Text = sSel;
            try {
                if (File.Exists(ztPathRsf.Text.Trim())) {
                    OTraitCurr.sFicEnt = ztPathRsf.Text;
                    sbEtap.Text = "Définition des paramètres...";
                    // The identifier is read only through this button; typing a path by hand skips
                    // this step.
                    RechParamFiness(OTraitCurr.sFicEnt);
                }
                else throw new OException("Le fichier indiqué n'existe pas. Veuillez le modifier.");
            } catch (Exception Erreur) {
                MessageBox.Show(Erreur.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btClear1_Click(object sender, EventArgs e) {
            ztPathRsf.Text = string.Empty;
        }

        private void btLanc_Click(object sender, EventArgs e) {
            try {
                // Only the trimmed path's existence is checked here; sFiness is not re-read, so it
                // keeps whatever value was last set.
                if (!File.Exists(ztPathRsf.Text.Trim())) throw new OException("Le fichier indiqué n'existe pas. Veuillez le modifier.");
                // Cleared before any work, so a run that fails partway leaves both exports
                // blocked.
                EtatTraitement = false;
                Cursor = Cursors.WaitCursor;
                sbEtap.Text = "Traitement en cours... Cette étape peut durer quelques minutes. Veuillez patienter..";
                // Processing starts only if the dialog returns OK and a file named IMAGE exists at
                // the root of drive A:; otherwise the exception below is thrown and nothing is
                // processed.
                if (MessageBox.Show("Insérer la disquette Image FOIN dans le lecteur A: Puis cliquez sur OK quand vous êtes prêt(e)", "Disquette IMAGE foin", MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK && File.Exists("A:\\IMAGE")) {
                    OConfCurr.RefreshDossiers();
                    OTraitCurr.TraitFacture(sFiness, sTrimestre, sAnnee);
                } else throw new OException("Problème de lecture de la disquette image (disquette ou fichier non trouvé)\n\nSi vous n'avez pas de lecteur disquette, veuillez vous référer au manuel d'utilisation.");
                sbEtap.Text = "Création des fichiers d'exportation...";
                OTraitCurr.Exportation();
                // Set before GestionFic because that call receives the flag; if any later step
                // throws, the catch block sets it back to false.
                EtatTraitement = true;
                OTraitCurr.GestionFic(EtatTraitement);
                OTraitCurr.GestionSupprFic();
                OConfCurr.DeleteDossiers();
                // Copied only on this success path, so after a failed run the menus still point at
                // the previous run's logs.
                sLogFact = OTraitCurr.sLogFact;
                sLogPreTt = OTraitCurr.sLogPreTt;
                Cursor = Cursors.Default;
                // Ouverture du log d'erreurs
                FileInfo LogFact = new FileInfo(sLogFact);
                FileInfo LogPreTt = new FileInfo(sLogPreTt);
                // 52428800 bytes is 50 × 1024 × 1024, the 50 MB limit in the message. Smaller logs
                // open automatically, and a missing one gets the menu's message; larger ones only if
                // the user agrees.
                if (LogFact.Exists && LogFact.Length > 52428800) { // Limit 50 Mo
                    if (MessageBox.Show("Le fichier de rapport 'Erreurs sur factures' est volumineux (plus de 50 Mo).\r\nVoulez-vous le consulter maintenant ?", "Avertissement", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                        // PerformClick reuses the menu handler, which checks again whether the
                        // file exists before opening it.
                        mniLogFact.PerformClick();
                    }
                } else {
                    mniLogFact.PerformClick();
                }
                // Ouverture du log de contrôle premier ticket
                if (LogPreTt.Exists && LogPreTt.Length > 52428800) { // Limit 50 Mo
                    if (MessageBox.Show("Le fichier de rapport 'Contrôle des enregistrements de facture' est volumineux (plus de 50 Mo).\r\nVoulez-vous le consulter maintenant ?", "Avertissement", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                        mniLogTtPrel.PerformClick();
                    }
                } else {
                    mniLogTtPrel.PerformClick();
                }
                // Stores the path again, in untrimmed form, so it matches the text box after the
                // run.
                OTraitCurr.sFicEnt = ztPathRsf.Text;
                sbEtap.Text = "Traitement terminé";
                MessageBox.Show(sbEtap.Text, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } catch (Exception Erreur) {
                MessageBox.Show(Erreur.Message, "Traitement erroné", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                EtatTraitement = false;
                // Restores the wait cursor set before processing, which would otherwise stay after
                // a failure.
                Cursor = Cursors.Default;
                sbEtap.Text = "Traitement interrompu";
            }
        }

        private void mniLogTtPrel_Click(object sender, EventArgs e) {
            // Process.Start opens the log with the program associated with its file type.
            if (File.Exists(sLogPreTt)) Process.Start(sLogPreTt);
            else MessageBox.Show("Ce fichier n'a pas été généré ou n'existe pas", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void mniLogFact_Click(object sender, EventArgs e) {
            if (File.Exists(sLogFact)) Process.Start(sLogFact);
            else MessageBox.Show("Ce fichier n'a pas été généré ou n'existe pas", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void mniManuel_Click(object sender, EventArgs e) {
            try {
                // A missing manual does nothing at all; only failures from Process.Start reach the
                // message below.
                if (File.Exists(OConfCurr.sFicDoc)) Process.Start(OConfCurr.sFicDoc);
            } catch (Exception Erreur) {
                MessageBox.Show(Erreur.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void mniApps_Click(object sender, EventArgs e) {
            // The about dialog is re-initialised before each display and reused between displays,
            // not created again.
            OApps.Initialise();
            OApps.ShowDialog(this);
        }

        private void mniPerTt_Click(object sender, EventArgs e) {
            OPeriode.Initialise();
            // Cancel leaves every value unchanged; OK reloads the period and stored identifier and
            // makes the previous run unusable for export.
            if (OPeriode.ShowDialog(this) == DialogResult.OK) {
                Initialise();
                Text = RenvoiParametres();
                sbEtap.Text = string.Empty;
                EtatTraitement = false;
            }
        }

        #endregion

        #region Evenements de la fiche

        private void btQuit_Click(object sender, EventArgs e) {
            // The owned objects are disposed before the form itself, then the message loop is
            // ended.
            OConfCurr.Dispose();
            OTraitCurr.Dispose();
            OApps.Dispose();
            OPeriode.Dispose();
            OIni = null;
            Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Envoi des fichiers sur un répertoire ou dans le panier e-pop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btExp_Click(object sender, EventArgs e) {
            Explorateur Exp = new Explorateur();
            FileInfo FicEnv;
            // Without an export file the method returns silently, before the EtatTraitement check
            // and without changing the status bar.
            if (!File.Exists(OTraitCurr.sFicExp)) return;
            FicEnv = new FileInfo(OTraitCurr.sFicExp);
            try {
                if (EtatTraitement) {
                    switch (Exp.ShowDialog()) {
                        case DialogResult.Cancel:
                            Exp.Hide();
                            sbEtap.Text = "Exportation terminée";
                            break;

                        case DialogResult.OK:
                            // Le répertoire arrive avec le nom du fichier
                            string fPath = Exp.sGetChemin() + "\\";
                            // Appending a backslash and cutting at the last one gives back the
                            // chosen text: D:\out becomes D:\out\ and then D:\out again, and the
                            // export file name is joined to it below.
                            fPath = fPath.Substring(0, fPath.LastIndexOf("\\"));
                            // A plain prefix comparison on the path text, with no case folding or
                            // path normalisation.
                            if (fPath.StartsWith(OConfCurr.sDirApp)) throw new OException("Le fichier d'export ne peut s'enregistrer dans le dossier d'installation de l'application");
                            string tPath = fPath + "\\" + FicEnv.Name;
                            if (File.Exists(tPath))
                                if (MessageBox.Show("Vous avez déjà un fichier d'export dans ce répertoire, voulez-vous le remplacer ?", "Export", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
                            // Overwrite is allowed because the target either did not exist or the
                            // user agreed to replace it.
                            File.Copy(OTraitCurr.sFicExp, tPath, true);
                            MessageBox.Show("L'export a réussi et le fichier RSFA a été enregistré sous le nom " + FicEnv.Name + " dans le dossier " + fPath, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            sbEtap.Text = "Exportation terminée";
                            break;
                    }
                    // Runs after either case, and also when the dialog returns any other result.
                    sbEtap.Text = "Exportation terminée";
                } else throw new OException("Vous ne pouvez faire d'export, il n'a pas été effectué de traitement valide");
            } catch (Exception Erreur) {
                MessageBox.Show("EXPORTATION : " + Erreur.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                sbEtap.Text = "Exportation interrompue";
            }
        }

        private void btExpPan_Click(object sender, EventArgs e) {
            Explorateur Exp = new Explorateur();
            Exp.Text = "Emplacement du logiciel e-POP";
            string fPath = "";
            try {
                if (EtatTraitement) {
                    // When the processing flagged the export file as too large, sending is refused
                    // with the message below.
                    if (!OTraitCurr.bExpGrs) {
                        // An empty setting is replaced by a default folder and written back, so
                        // the read that follows always has a value.
                        if (OIni.IniReadValue("Param", "RepEpop") == "") OIni.IniWriteValue("Param", "RepEpop", "C:\\Program Files\\POP-T2A\\e-POP");
                        fPath = OIni.IniReadValue("Param", "RepEpop");
                        // The external program counts as installed only if its executable file is
                        // present in the stored folder.
                        FileInfo FicEpop = new FileInfo(fPath + "\\e-POP.exe");
                        if (FicEpop.Exists) {
                            OTraitCurr.EnvoiEpopPanier(FicEpop.DirectoryName);
                        } else {
                            MessageBox.Show("L'application e-POP ne se trouve pas dans le répertoire par défaut", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            switch (Exp.ShowDialog()) {
                                case DialogResult.Cancel:
                                    Exp.Hide();
                                    sbEtap.Text = "Exportation interrompue";
                                    break;

                                case DialogResult.OK:
                                    // Le répertoire arrive avec le nom du fichier
                                    fPath = Exp.sGetChemin() + "\\";
                                    fPath = fPath.Substring(0, fPath.LastIndexOf("\\"));
                                    FileInfo FicEpop2 = new FileInfo(fPath + "\\e-POP.exe");
                                    if (FicEpop2.Exists) {
                                        // The chosen folder is saved only when it holds the
                                        // executable, so the next export finds it without asking.
                                        OIni.IniWriteValue("Param", "RepEpop", fPath);
                                        OTraitCurr.EnvoiEpopPanier(FicEpop2.DirectoryName);
                                        sbEtap.Text = "Exportation terminée";
                                    } else throw new OException("Le répertoire e-POP ne se trouve pas dans le répertoire indiqué.");
                                    break;
                            }
                        }
                    } else throw new OException("Le fichier d'export est trop gros pour une télétransmission via le logiciel e-POP, veuillez consulter le manuel d'utilisation pour connaître la procédure à suivre.");
                } else throw new OException("Vous ne pouvez faire d'export, il n'a pas été fait de traitement valide avec ces paramètres.");
            } catch (Exception Erreur) {
                MessageBox.Show("EXPORTATION :" + Erreur.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                sbEtap.Text = "Exportation du panier interrompue";
            }
        }

        private void btAide_Click(object sender, EventArgs e) {
            MessageBox.Show("Pour effectuer l'export de vos fichiers : " + '\n' + "Transmettez votre fichier d'export dans le panier d'e-POP en cliquant sur [Ajout dans le panier d'e-POP]." + '\n' +
                            " N'utilisez le bouton [Export] que dans le cas où vous ne disposez pas d'accès Internet.", "Aide à l'exportation", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        /// <summary>
        /// Traitement pour récupérer le FINESS sur le valeur du fichier d'entrée
        /// </summary>
        /// <param name="sPathFicRsf"></param>
        private void RechParamFiness(string sPathFicRsf) {
            StreamReader srFicEntRsfMoy;
            string sRowFic = string.Empty;
            // Encoding.Default reads the file with the system's ANSI code page. The reader is
            // opened before the try block, so a failure to open it goes straight to the caller.
            srFicEntRsfMoy = new StreamReader(sPathFicRsf, Encoding.Default);
            sRowFic = srFicEntRsfMoy.ReadLine();
            try {
                // Skips every line whose trimmed length is at most ORSF.ENTETE. If the file ends
                // first, ReadLine returns null, Trim throws, and the catch turns this into the
                // identifier error.
                while (sRowFic.Trim().Length <= ORSF.ENTETE) {
                    sRowFic = srFicEntRsfMoy.ReadLine();
                }
                // The identifier is cut from fixed positions; a line too short for them makes
                // Substring throw, and that also ends in the catch block.
                if (sRowFic != null) sFiness = sRowFic.Substring(OFmtRSF_A.POS_FINESS, OFmtRSF_A.LG_FINESS);
            } catch {
                // The previous file's identifier is not kept for this one.
                sFiness = string.Empty;
                throw new OException("Problème dans la récupération du FINESS de l'établissement");
            } finally {
                // Runs even when reading fails, so the identifier held (empty after a failure) is
                // written to the ini and shown in the title.
                OIni.IniWriteValue("Param", "Finess", sFiness);
                // Refreshes the title so it shows the identifier just stored.
                Text = RenvoiParametres();
                srFicEntRsfMoy.Close();
            }
        }
    }
}
