/*
 * Runs the main window of a single-instance desktop tool. The user picks an invoice file, and its
 * sFiness value is read and saved to the ini settings. A launch then processes the file for the
 * period stored in those settings and opens the two report files. The export file can then be
 * copied to a chosen folder, or its path can be written into the upload tool's ini before that
 * tool is started. OGstCurr reads and writes settings and shares OConfCurr with the processing
 * object OTraitCurr. EtatTraitement gates both export buttons, and loading the form mounts a
 * virtual disk that closing unmounts.
 */
namespace moduleRSF
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;
	using traitement;
	using configuration;
	using commun;
	using commun.facture;
	using System.Text;
	using System.IO;
	using System.Resources;
	
	/// <summary>
	/// Description résumée de ClassPp.
	/// </summary>
	public class ClassPp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btClear1;
		private System.Windows.Forms.Label lbPathRsf;
		private System.Windows.Forms.TextBox ztPathRsf;
		private System.Windows.Forms.Button btPathRsf;
		private System.Windows.Forms.Button btLant;
		private System.Windows.Forms.Button btExpEpop;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btLanc;
		private System.Windows.Forms.Button btExpPan;
		private System.Windows.Forms.Button btAide;
		private System.Windows.Forms.Button btExp;
		private System.Windows.Forms.Button btQuit;
		private System.Windows.Forms.MainMenu mMenu;
		private System.Windows.Forms.MenuItem mniVisu;
		private System.Windows.Forms.MenuItem mniAide;
		private System.Windows.Forms.MenuItem mniManuel;
		private System.Windows.Forms.MenuItem mniApps;
		private System.Windows.Forms.MenuItem mniLogFact;
		private System.Windows.Forms.MenuItem mniLogTtPrel;
		private System.Windows.Forms.OpenFileDialog ofdFicFact;
		/// <summary>
		/// Replaced by a new instance on load and again on every launch; each launch disposes its
		/// own instance in finally.
		/// </summary>
		private traitement.OTraitement OTraitCurr;
		private configuration.OConfig OConfCurr;
		private configuration.OGestionInterface OGstCurr ; 
		/// <summary>
		/// Period settings cached by Initialise from the ini; a launch passes sTrimestre and sAnnee
		/// to TraitFacture.
		/// </summary>
		private string sTrimestre;
		private string sAnnee;	
		private string sLibTrimestre;
		/// <summary>
		/// Paths copied from the processing object after a launch; they stay null until then, and
		/// the report menu items and export buttons read them.
		/// </summary>
		private string sFicExp;
		private string sLogFact;
		private string sLogPreTt;
		private System.Windows.Forms.StatusBar sbProgression;
		private System.Windows.Forms.MenuItem mnParam;
		private System.Windows.Forms.MenuItem mniPerTt;
		private System.Windows.Forms.StatusBarPanel sbEtap;
		private System.Windows.Forms.FolderBrowserDialog fbdSvExp;
		/// <summary>
		/// Cleared at the start of each launch and whenever the period dialog confirms; set true
		/// once the export files have been created.
		/// </summary>
		private bool EtatTraitement;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Computed from the configuration on load and passed to VerifSig.
		/// </summary>
		private string sSignature = string.Empty;
		private string sFiness = string.Empty;		

		/// <summary>
		/// The configuration is built from the executable path and handed to the settings helper
		/// before InitializeComponent, so later handlers can use both.
		/// </summary>
		public ClassPp()
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			OConfCurr = new OConfig(System.Windows.Forms.Application.ExecutablePath);
			OGstCurr = new OGestionInterface(); 
			OGstCurr.OConfCurr = OConfCurr ;
			EtatTraitement = false;
			InitializeComponent();
			sbEtap.Text = string.Empty;
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main() 
		{		
			bool bCreatedNewMutex;
			string sNomUniqueMutex = "UNE CHAINE QUELCONQUE ET UNIQUE Du MODULE RSF";
			// The mutex is created as owned, so only the first process runs the form; a later
			// process sees bCreatedNewMutex false and only shows the warning.
			Mutex newMutex = new Mutex(true, sNomUniqueMutex, out bCreatedNewMutex);
			
			if (bCreatedNewMutex)
			{
				System.Windows.Forms.Application.Run(new ClassPp());
				// Released once the message loop of the form ends.
				newMutex.ReleaseMutex();
			}
			else
			{
				MessageBox.Show("Une instance de " + Application.ProductName + " est déjà lancée...", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Designer layout. btLant, btExpEpop, button1 and button2 are placed at negative Y
		/// positions outside the client area and have no Click handlers.
		/// </summary>
		private void InitializeComponent()
		{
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
			this.fbdSvExp = new System.Windows.Forms.FolderBrowserDialog();
			((System.ComponentModel.ISupportInitialize)(this.sbEtap)).BeginInit();
			this.SuspendLayout();
			// 
			// btClear1
			// 
			this.btClear1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btClear1.Image = ((System.Drawing.Image)(resources.GetObject("btClear1.Image")));
			this.btClear1.Location = new System.Drawing.Point(504, 56);
			this.btClear1.Name = "btClear1";
			this.btClear1.Size = new System.Drawing.Size(24, 24);
			this.btClear1.TabIndex = 7;
			this.btClear1.Click += new System.EventHandler(this.btClear1_Click);
			// 
			// lbPathRsf
			// 
			this.lbPathRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			this.btPathRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btPathRsf.Image = ((System.Drawing.Image)(resources.GetObject("btPathRsf.Image")));
			this.btPathRsf.Location = new System.Drawing.Point(472, 56);
			this.btPathRsf.Name = "btPathRsf";
			this.btPathRsf.Size = new System.Drawing.Size(24, 23);
			this.btPathRsf.TabIndex = 1;
			this.btPathRsf.Click += new System.EventHandler(this.btPathRsf_Click);
			// 
			// btLant
			// 
			this.btLant.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btLant.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btLant.Location = new System.Drawing.Point(0, -130);
			this.btLant.Name = "btLant";
			this.btLant.Size = new System.Drawing.Size(128, 37);
			this.btLant.TabIndex = 63;
			this.btLant.Text = "2- Lancement";
			// 
			// btExpEpop
			// 
			this.btExpEpop.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btExpEpop.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btExpEpop.Location = new System.Drawing.Point(0, -130);
			this.btExpEpop.Name = "btExpEpop";
			this.btExpEpop.Size = new System.Drawing.Size(248, 37);
			this.btExpEpop.TabIndex = 62;
			this.btExpEpop.Text = "3- Ajout dans le panier d\'e-POP";
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.LightSkyBlue;
			this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button1.Location = new System.Drawing.Point(0, -98);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(128, 37);
			this.button1.TabIndex = 68;
			this.button1.Text = "2- Lancement";
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.LightSkyBlue;
			this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button2.Location = new System.Drawing.Point(0, -98);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(248, 37);
			this.button2.TabIndex = 67;
			this.button2.Text = "3- Ajout dans le panier d\'e-POP";
			// 
			// btLanc
			// 
			this.btLanc.BackColor = System.Drawing.Color.Transparent;
			this.btLanc.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			this.btExpPan.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			this.btAide.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btAide.Location = new System.Drawing.Point(344, 104);
			this.btAide.Name = "btAide";
			this.btAide.Size = new System.Drawing.Size(24, 24);
			this.btAide.TabIndex = 5;
			this.btAide.Text = "?";
			this.btAide.Click += new System.EventHandler(this.btAide_Click);
			// 
			// btExp
			// 
			this.btExp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btExp.Location = new System.Drawing.Point(240, 104);
			this.btExp.Name = "btExp";
			this.btExp.Size = new System.Drawing.Size(88, 24);
			this.btExp.TabIndex = 3;
			this.btExp.Text = "Export";
			this.btExp.Click += new System.EventHandler(this.btExp_Click);
			// 
			// btQuit
			// 
			this.btQuit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			this.mniAide.Text = "Aide";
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
			this.sbProgression.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			// ClassPp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(602, 195);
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
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mMenu;
			this.Name = "ClassPp";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ClassPp_Closing);
			this.Load += new System.EventHandler(this.ClassPp_Load);
			((System.ComponentModel.ISupportInitialize)(this.sbEtap)).EndInit();
			this.ResumeLayout(false);

		}
	

		/// <summary>
		/// Startup checks run in this order: folders, background colour, cached settings, window
		/// title, version signature, virtual disk remount and signature check. Any exception shows
		/// its message and exits the application.
		/// </summary>
		private void ClassPp_Load(object sender, System.EventArgs e)
		{
			OTraitCurr = new OTraitement();
			OTraitCurr.OConf = OConfCurr;
			try
			{			
				OConfCurr.VerifDossiers();
				this.BackColor = OGstCurr.RecupBackGrdCfg() ;
				Initialise();	
				this.Text = RenvoiParametres();	
				sSignature = OTraitCurr.CalcCtlVersion(OConfCurr);
				// Each launch makes its own processing object.
				OTraitCurr.Dispose();
				// The disk is unmounted and then mounted again; ClassPp_Closing unmounts it when
				// drive A: is mapped.
				VirtualFoin VirtualDisk = new VirtualFoin();
				VirtualDisk.UnMountDiskFoin();
				VirtualDisk.MountDiskFoin();
				OConfCurr.VerifSig(sSignature);		
			}
			catch (System.Exception exc)
			{
				MessageBox.Show(exc.Message,"Avertissement",MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Application.Exit();
			}
		}

		/// <summary>
		/// Builds the title from the software name and version. It appends [sFiness] [period label]
		/// [year] only when all three ini values are non-empty.
		/// </summary>
		private string RenvoiParametres()
		{

			sFiness = OGstCurr.RenvoiVariableIni("Finess");
			sLibTrimestre = OGstCurr.RenvoiVariableIni("PeriodeLib");
			// A label beginning with "T" is erased from the ini and treated as empty. For example,
			// "T1" yields only the name and version, and RechParamPeriode then blocks launches.
			if(sLibTrimestre.StartsWith("T"))
			{
				OGstCurr.EcritVariableIni("PeriodeLib",string.Empty);
				sLibTrimestre = string.Empty;
			}
			string sAn = OGstCurr.RenvoiVariableIni("Annee") ;
			string sTitre= " " + OConfCurr.RenvoiNomLogiciel()+ " " + OConfCurr.RenvoiVersionLogiciel();

			if(	sFiness != "" && sLibTrimestre != "" && sAn != "")
			{
				sTitre = sTitre + "  [" + sFiness + "]" + "  ["+ sLibTrimestre + "]" + "  ["+ sAn + "]"  ;			
			}

			return sTitre ; 
		}

		/// <summary>
		/// Reloads the four cached settings from the ini; called on load and after the period
		/// dialog confirms.
		/// </summary>
		private void Initialise()
		{
			sAnnee = OGstCurr.RenvoiVariableIni("Annee"); 
			sTrimestre = OGstCurr.RenvoiVariableIni("Periode");
			sLibTrimestre = OGstCurr.RenvoiVariableIni("PeriodeLib");
			sFiness = OGstCurr.RenvoiVariableIni("Finess");
		}

		private void btPathRsf_Click(object sender, System.EventArgs e)
		{    
			string sRsfPath = string.Empty;			
			ofdFicFact.Title = lbPathRsf.Text;
			ofdFicFact.InitialDirectory = "C:\\";
			ofdFicFact.Filter = "All files (*.*)|*.*";			
			// A cancelled dialog leaves sRsfPath empty, so the path already in the text box is
			// kept and checked below.
			if (ofdFicFact.ShowDialog() == DialogResult.OK)
			{
				sRsfPath = ofdFicFact.FileName;
				sbEtap.Text = string.Empty;			
			}
		
			if(sRsfPath != string.Empty)
			{
				ztPathRsf.Text = sRsfPath;					
			}
			// An existing file has its sFiness read and saved; a missing one produces an
			// OException, which is caught here and shown as a message.
			try
			{
				if(System.IO.File.Exists(ztPathRsf.Text.Trim()))
				{		
					sbEtap.Text = "Définition des paramètres...";	
					RechParamFiness(ztPathRsf.Text);								
				}
				else
				{
					throw new OException("Le fichier indiqué n'existe pas. Veuillez le modifier.");
				}	
				sbEtap.Text = string.Empty;
			}
			catch(System.Exception exc)
			{
				MessageBox.Show(exc.Message,"Avertissement",MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	
		private void btClear1_Click(object sender, System.EventArgs e)
		{				
			ztPathRsf.Text = string.Empty;
		}
	
		/// <summary>
		/// Runs one processing pass on the file in the text box with the cached sFiness, sTrimestre
		/// and sAnnee. Folders are refreshed, invoices processed, export files created, files
		/// managed and temporary folders deleted. The paths are then copied back for the menus and
		/// export buttons.
		/// </summary>
		private void btLanc_Click(object sender, System.EventArgs e)
		{					
			OTraitCurr = new OTraitement();
			OTraitCurr.OConf = OConfCurr;
			OTraitCurr.sFicEnt = ztPathRsf.Text;

			try
			{
				// Cleared first, so a failure before Exportation completes leaves both export
				// buttons refusing to run.
				EtatTraitement = false ; 				
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				// Checks the label stored in the ini rather than the cached fields.
				if(RechParamPeriode() == false)
				{
					throw new OException ("Période de traitement erronée, veuillez la modifier à partir du menu Paramètres" + Environment.NewLine);
				}
				sbEtap.Text = "Traitement en cours... Cette étape peut durer quelques minutes. Veuillez patienter..";
				OConfCurr.RefreshDossiers();
				OTraitCurr.TraitFacture(sFiness,sTrimestre,sAnnee);
				sbEtap.Text = "Création des fichiers d'exportation...";
				OTraitCurr.Exportation();
				EtatTraitement = true ;
				OTraitCurr.GestionFic(EtatTraitement);
				OTraitCurr.GestionSupprFic();
				OConfCurr.DeleteDossiers();
				sLogFact = OTraitCurr.sLogFact;
				sLogPreTt = OTraitCurr.sLogPreTt;
				sFicExp = OTraitCurr.sFicExp;
				this.Cursor = System.Windows.Forms.Cursors.Default;	

				// Each report opens through its menu handler unless it is larger than 50 * 1024 *
				// 1024 = 52,428,800 bytes. In that case the user is asked first.
				System.IO.FileInfo OInfoLogFile = new System.IO.FileInfo (sLogFact); 
				System.IO.FileInfo OInfoLogFile2 = new System.IO.FileInfo (sLogPreTt);
				if (OInfoLogFile.Length>(50*1024*1024))
				{
					if (MessageBox.Show("Le fichier de rapport 'Erreurs sur factures' est volumineux (plus de 50 Mo).\r\nVoulez-vous le consulter maintenant ?","Avertissement",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
					{
						mniLogFact.PerformClick();
					}
				}
				else
				{
					mniLogFact.PerformClick();
				}
				
				if (OInfoLogFile2.Length>(50*1024*1024))
				{
					if (MessageBox.Show("Le fichier de rapport 'Contrôle des enregistrements de facture' est volumineux (plus de 50 Mo).\r\nVoulez-vous le consulter maintenant ?","Avertissement",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
					{
						mniLogTtPrel.PerformClick();
					}
				}
				else
				{
					mniLogTtPrel.PerformClick();
				}

				sbEtap.Text = "Traitement terminé";
				MessageBox.Show(sbEtap.Text,"Information",MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(System.Exception exc)
			{
				MessageBox.Show(exc.Message,"Traitement erroné",MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// A failure after Exportation leaves the path fields of the previous launch, so
				// export stays refused.
				EtatTraitement = false;
				sbEtap.Text = "Traitement interrompu";
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
			finally
			{
				// Runs on success and failure alike. After a failure, the path fields keep their
				// values from the previous successful launch, which export no longer offers.
				OTraitCurr.Dispose();
			}			
		}

		/// <summary>
		/// Opens the report with its associated program. Before any launch sLogPreTt is null,
		/// File.Exists returns false and the message is shown.
		/// </summary>
		private void mniLogTtPrel_Click(object sender, System.EventArgs e)
		{			
			if(System.IO.File.Exists(sLogPreTt))
			{
				OConfig.Ouvre(sLogPreTt);
			}
			else
			{
				MessageBox.Show("Ce fichier n'a pas été généré ou n'existe pas","Information",MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Same pattern as mniLogTtPrel_Click, for sLogFact.
		/// </summary>
		private void mniLogFact_Click(object sender, System.EventArgs e)
		{

			if(System.IO.File.Exists(sLogFact))
			{
				OConfig.Ouvre(sLogFact);
			}
			else
			{
				MessageBox.Show("Ce fichier n'a pas été généré ou n'existe pas","Information",MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Opens the manual only if the file exists; otherwise nothing happens.
		/// </summary>
		private void mniManuel_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(System.IO.File.Exists(OConfCurr.sFicDoc))
				{
					OConfig.Ouvre(OConfCurr.sFicDoc);
				}
			}
			catch (System.Exception exc)
			{
				MessageBox.Show(exc.Message,"Information",MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void mniApps_Click(object sender, System.EventArgs e)
		{
			Apropos OApps = new Apropos();
			try
			{
				OApps.OConf = OConfCurr; 
				OApps.Initialise();
				OApps.ShowDialog(this);
			}
			catch (System.Exception exc)
			{
				MessageBox.Show("A Propos" + System.Environment.NewLine + exc.Message,"Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			finally
			{
				// Runs whether the dialog succeeded or failed.
				OApps.Dispose();
			}
		}

		/// <summary>
		/// Opens the period dialog, which shares both configuration objects.
		/// </summary>
		private void mniPerTt_Click(object sender, System.EventArgs e)
		{
			frPeriode OPer = new frPeriode();
			try
			{			
				OPer.OCnfCur = OConfCurr; 
				OPer.OGstCur = OGstCurr;					   
				if(OPer.ShowDialog(this)==DialogResult.OK)
				{	
					// Cleared so that an export cannot reuse a run made under the previous period.
					EtatTraitement = false ;					
					// For this Annee value, a Periode of "1" or "2" is refused; the title and
					// cached fields are then not refreshed.
					if(OGstCurr.RenvoiVariableIni("Annee") == "2007")						
					{
						if((OGstCurr.RenvoiVariableIni("Periode") == "1")  || (OGstCurr.RenvoiVariableIni("Periode") == "2"))
						{
							throw new OException("Le traitement ne peut se faire pour cette période");
						}
					}
					// RenvoiParametres may erase a "T" label, so Initialise runs afterwards and
					// caches the result.
					this.Text = RenvoiParametres();						
					Initialise();
					sbEtap.Text = string.Empty;
				}
			}
			catch (System.Exception exc)
			{
				MessageBox.Show("Définition de paramètres" + System.Environment.NewLine + exc.Message,"Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			finally
			{
				OPer.Dispose();
			}
		}

		private void btQuit_Click(object sender, System.EventArgs e)
		{
			// Disposes the configuration; the form is disposed after Application.Exit, which
			// raises Closing (under Mono a form already disposed gets no Closing).
			OConfCurr.Dispose();
			Application.Exit();		
			Dispose(false);
		}

		/// <summary>
		/// Copies the export file into a folder the user picks, keeping its file name. Each cancel
		/// becomes an OException, so the catch reports it and sets the status.
		/// </summary>
		private void btExp_Click(object sender, System.EventArgs e)
		{
			fbdSvExp.Description = "Enregistrement du fichier d\'export";				

			try
			{
				if(EtatTraitement)
				{
					FileInfo OFicInfo = new FileInfo(sFicExp);
					switch(fbdSvExp.ShowDialog())
					{
						case DialogResult.Cancel:
							throw new OException("Exportation annulée");

						case DialogResult.OK:
							string sDir = fbdSvExp.SelectedPath;
							// This is a plain text prefix test. If sDirApp is "C:\App", both
							// "C:\App\x" and "C:\App2" are refused.
							if(sDir.StartsWith(OConfCurr.sDirApp))
							{
								throw new OException("Le fichier d\'export ne peut s\'enregistrer dans le dossier d\'installation de l\'application");
							}							
							string sFileName = sDir + "\\" + OFicInfo.Name ;
							if(System.IO.File.Exists(sFileName))
							{
								if(MessageBox.Show("Vous avez déjà un fichier d\'export dans ce répertoire, voulez-vous le remplacer ?","Export",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
								{
									throw new OException("Exportation annulée");
								}
							}
							// Overwrites the file, since the user either had no file there or
							// agreed to replace it.
							System.IO.File.Copy(sFicExp,sFileName,true);
							string sInfoTrt = "L\'export a réussi et le fichier RSFA a été enregistré sous le nom " + OFicInfo.Name + " dans le dossier " + sDir;
							MessageBox.Show(sInfoTrt,"Export", MessageBoxButtons.OK, MessageBoxIcon.Information);		
							break;
					}
					sbEtap.Text = "Exportation terminée";
				}				
				else
				{
					throw new OException("Vous ne pouvez faire d\'export, il n\'a pas été effectué de traitement valide");
				}
				
			}
			catch(System.Exception exc)
			{
				MessageBox.Show("EXPORTATION : " + exc.Message,"Avertissement",MessageBoxButtons.OK, MessageBoxIcon.Warning);
				sbEtap.Text = "Exportation interrompue";
			}
		}
	
		/// <summary>
		/// Hands the export file to the upload tool. An empty "RepEpop" value, or one equal to the
		/// first listed folder, is rewritten to the default folder. If the executable is missing
		/// there, the user picks its folder.
		/// </summary>
		private void btExpPan_Click(object sender, System.EventArgs e)
		{
			fbdSvExp.Description = "Emplacement du logiciel e-POP 2.0.0";				
			string sNomRep = "";
			try
			{
				if(EtatTraitement)
				{					
					// RenvoiVariableIni is read twice in the condition, once per comparison.
					if((OGstCurr.RenvoiVariableIni("RepEpop") == "") || (OGstCurr.RenvoiVariableIni("RepEpop") =="C:\\Program Files\\POP-T2A\\e-POP"))
                    {
						OGstCurr.EcritVariableIni("RepEpop","C:\\Program Files\\e-POP");
					}
					sNomRep = OGstCurr.RenvoiVariableIni("RepEpop");					
		
					FileInfo OFicInfo = new FileInfo(sNomRep + "\\e-POP.exe");
					if(OFicInfo.Exists == false)
					{
						MessageBox.Show("L\'application e-POP ne se trouve pas dans le répertoire par défaut","Avertissement",MessageBoxButtons.OK, MessageBoxIcon.Warning);	
						switch(fbdSvExp.ShowDialog())
						{
							case DialogResult.Cancel:
								throw new OException("Exportation annulée");
							case DialogResult.OK:			
								sNomRep = fbdSvExp.SelectedPath;
								FileInfo OFicInfo2 = new FileInfo(sNomRep + "\\e-POP.exe");
								// A chosen folder is saved to the ini only when it contains the
								// executable; otherwise an OException is raised.
								if(OFicInfo2.Exists)
								{			
									OGstCurr.EcritVariableIni("RepEpop",sNomRep);
                                    // Writes sFicExp under key nomfic of section export in
                                    // epop.ini, then starts the executable from the same folder.
                                    IniFile IF = new IniFile(sNomRep + "\\epop.ini");
                                    IF.IniWriteValue("export", "nomfic", sFicExp);
                                    
                                    System.Diagnostics.Process.Start(sNomRep + "\\e-POP.exe");	
									sbEtap.Text = "Exportation terminée";
								}
								else
								{
									throw new OException("Le répertoire e-POP ne se trouve pas dans le répertoire indiqué.");
								}
								break;
						}
					}
					else
					{
						// Default folder found: same save, ini write and start as the
						// chosen-folder branch.
						OGstCurr.EcritVariableIni("RepEpop",sNomRep);
                        IniFile IF = new IniFile(sNomRep + "\\epop.ini");
                        IF.IniWriteValue("export", "nomfic", sFicExp);
                        System.Diagnostics.Process.Start(sNomRep + "\\e-POP.exe");	
						sbEtap.Text = "Exportation terminée";
					}
				}				
				else
				{
					throw new OException("Vous ne pouvez faire d\'export, il n\'a pas été fait de traitement valide avec ces paramètres.");
				}				
			}
			catch(System.Exception exc)
			{
				MessageBox.Show("EXPORTATION :"  + System.Environment.NewLine + exc.Message,"Avertissement",MessageBoxButtons.OK, MessageBoxIcon.Warning);
				sbEtap.Text = "Exportation annulée";
			}
		}

		private void btAide_Click(object sender, System.EventArgs e)
		{
            // Static help text only; it changes no state.
            MessageBox.Show("Pour effectuer l\'export de vos fichiers : " + '\n' + 
                            "Transmettez votre fichier d\'export dans le panier d\'e-POP en cliquant sur [Ajout dans le panier d\'e-POP]."
                            + '\n' + " N\'utilisez le bouton [Export] que dans le cas où vous ne disposez pas d\'accès Internet.", 
                            "Aide à l'exportation", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Skips lines whose trimmed length is 59 or less. sFiness is taken from the first longer
		/// line, starting at OFmtRSF_A.POS_FINESS for OFmtRSF_A.LG_FINESS characters.
		/// </summary>
		private void RechParamFiness(string sPathFicRsf)
		{
			string sLigne;			
			StreamReader OLecFicRsf = new StreamReader(sPathFicRsf,Encoding.Default);
			sLigne = OLecFicRsf.ReadLine();
			try
			{
				// With an empty file or no long enough line, ReadLine returns null and Trim
				// throws; the catch turns that into the OException.
				while(sLigne.Trim().Length <= ORSF.ENTETE)
				{
					sLigne = OLecFicRsf.ReadLine();
				}
				if(sLigne != null)
				{
					sFiness = sLigne.Substring(OFmtRSF_A.POS_FINESS,OFmtRSF_A.LG_FINESS);
				}
			}
			catch
			{
				// The previous file's FINESS is not kept for this one.
				sFiness = string.Empty;
				throw new OException("Problème dans la récupération du FINESS de l\'établissement");
			}
			finally
			{				
				OGstCurr.EcritVariableIni("Finess",sFiness);				
				this.Text = RenvoiParametres();
				OLecFicRsf.Close();
			}
		}

		/// <summary>
		/// Reads PeriodeLib directly from the ini file at OConfCurr.sFicIni. "" and "T3" yield
		/// false, while any other non-empty label yields true.
		/// </summary>
		private bool RechParamPeriode()
		{
			bool bPeriode = true;			
			IniFile OFiniFile = new IniFile(OConfCurr.sFicIni);
			if((OFiniFile.IniReadValue("Param","PeriodeLib") == "") || (OFiniFile.IniReadValue("Param","PeriodeLib").StartsWith("T")))
			{
				bPeriode = false;
			}
			return bPeriode;
		}

		private void ClassPp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The virtual disk is unmounted only when drive A: is mapped to something.
			if(MapFolder.VolumeFunctions.DriveIsMappedTo("A:") != String.Empty)
			{
				VirtualFoin VirtualDisk = new VirtualFoin();
				VirtualDisk.UnMountDiskFoin();
			}
		}
	}
}
