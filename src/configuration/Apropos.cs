/*
 * Shows an about dialog with the product name and version and three clickable links whose targets
 * come from application settings. The caller sets OConf and then calls Initialise, which fills the
 * product label, hands the configuration to the OGestionInterface helper and builds the links; any
 * failure there is shown as a warning and the form closes. On load the form copies the owner's
 * colour and icon, so it must be shown with an owner. Each link click marks the link visited and
 * passes its data to OConfig.Ouvre.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using configuration;
using configuration.format;
using commun;

namespace configuration
{
	public class Apropos : System.Windows.Forms.Form
	{
		private OConfig Conf; 
		private OGestionInterface OGestCurr = new OGestionInterface();
		// Controls
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lbRef;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lbRef1;
		private System.Windows.Forms.Label lbRef2;
		private System.Windows.Forms.LinkLabel lkSite;
		private System.Windows.Forms.LinkLabel lkSupport;
		private System.Windows.Forms.LinkLabel lkDemo;
		private System.Windows.Forms.GroupBox gbRef;
		private System.Windows.Forms.Label lbDemo;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Apropos()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public OConfig OConf{get{return Conf;} set{Conf = value;}}
			
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			OGestCurr = null;
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Apropos));
			this.btnOK = new System.Windows.Forms.Button();
			this.lbRef = new System.Windows.Forms.Label();
			this.lblProduct = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lkSite = new System.Windows.Forms.LinkLabel();
			this.lbRef1 = new System.Windows.Forms.Label();
			this.lbRef2 = new System.Windows.Forms.Label();
			this.lkSupport = new System.Windows.Forms.LinkLabel();
			this.lkDemo = new System.Windows.Forms.LinkLabel();
			this.gbRef = new System.Windows.Forms.GroupBox();
			this.lbDemo = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.gbRef.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(408, 296);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lbRef
			// 
			this.lbRef.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbRef.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef.Location = new System.Drawing.Point(16, 104);
			this.lbRef.Name = "lbRef";
			this.lbRef.Size = new System.Drawing.Size(208, 64);
			this.lbRef.TabIndex = 3;
			this.lbRef.Text = "Pour tout problème concernant ce logiciel, veuillez contacter le support techniqu" +
				"e de l\'QUATEVIA : ";
			this.lbRef.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProduct.ForeColor = System.Drawing.Color.Navy;
			this.lblProduct.Location = new System.Drawing.Point(224, 24);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(248, 32);
			this.lblProduct.TabIndex = 4;
			this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(8, 8);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(85, 59);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 5;
			this.pictureBox2.TabStop = false;
			// 
			// lkSite
			// 
			this.lkSite.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkSite.BackColor = System.Drawing.Color.Transparent;
			this.lkSite.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkSite.Location = new System.Drawing.Point(8, 312);
			this.lkSite.Name = "lkSite";
			this.lkSite.Size = new System.Drawing.Size(280, 16);
			this.lkSite.TabIndex = 7;
			this.lkSite.TabStop = true;
			this.lkSite.Text = "Dernières nouvelles du PMSI (site de l\' QUATEVIA )";
			this.lkSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSite_LinkClicked);
			// 
			// lbRef1
			// 
			this.lbRef1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbRef1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef1.Location = new System.Drawing.Point(16, 176);
			this.lbRef1.Name = "lbRef1";
			this.lbRef1.Size = new System.Drawing.Size(208, 40);
			this.lbRef1.TabIndex = 8;
			this.lbRef1.Text = "par téléphone au 01 00 00 00 00 (de 9h à 12h)";
			this.lbRef1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbRef2
			// 
			this.lbRef2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbRef2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef2.Location = new System.Drawing.Point(16, 224);
			this.lbRef2.Name = "lbRef2";
			this.lbRef2.Size = new System.Drawing.Size(208, 32);
			this.lbRef2.TabIndex = 9;
			this.lbRef2.Text = "ou par courrier électronique à :";
			this.lbRef2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lkSupport
			// 
			this.lkSupport.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkSupport.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkSupport.Location = new System.Drawing.Point(16, 256);
			this.lkSupport.Name = "lkSupport";
			this.lkSupport.Size = new System.Drawing.Size(208, 23);
			this.lkSupport.TabIndex = 10;
			this.lkSupport.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lkSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSupport_LinkClicked);
			// 
			// lkDemo
			// 
			this.lkDemo.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkDemo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkDemo.Location = new System.Drawing.Point(8, 80);
			this.lkDemo.Name = "lkDemo";
			this.lkDemo.Size = new System.Drawing.Size(216, 23);
			this.lkDemo.TabIndex = 12;
			this.lkDemo.TabStop = true;
			this.lkDemo.Text = "Aller voir ...";
			this.lkDemo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkDemo_LinkClicked);
			// 
			// gbRef
			// 
			this.gbRef.Controls.Add(this.lbDemo);
			this.gbRef.Controls.Add(this.lkDemo);
			this.gbRef.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gbRef.Location = new System.Drawing.Point(240, 104);
			this.gbRef.Name = "gbRef";
			this.gbRef.Size = new System.Drawing.Size(240, 112);
			this.gbRef.TabIndex = 13;
			this.gbRef.TabStop = false;
			this.gbRef.Text = "INFOS";
			// 
			// lbDemo
			// 
			this.lbDemo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbDemo.Location = new System.Drawing.Point(8, 16);
			this.lbDemo.Name = "lbDemo";
			this.lbDemo.Size = new System.Drawing.Size(224, 56);
			this.lbDemo.TabIndex = 13;
			this.lbDemo.Text = "L\'espace de téléchargement présente toutes les mises à jour du logiciel disponible" +
				"s ...";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Location = new System.Drawing.Point(120, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(72, 64);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// Apropos
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(504, 334);
			this.Controls.Add(this.gbRef);
			this.Controls.Add(this.lkSupport);
			this.Controls.Add(this.lbRef2);
			this.Controls.Add(this.lbRef1);
			this.Controls.Add(this.lkSite);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lbRef);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Apropos";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "A propos";
			this.Load += new System.EventHandler(this.Apropos_Load);
			this.gbRef.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Apropos_Load(object sender, System.EventArgs e)
		{
			// Requires an owner form: with none, Owner is null and this line throws.
			this.BackColor = this.Owner.BackColor;
			this.Icon = this.Owner.Icon;
			// The owner's icon is also drawn into pictureBox1, which gets no image of its own in
			// the designer code.
			pictureBox1.Image = this.Owner.Icon.ToBitmap();
		}

		private void InitializeMyLinkLabel()
		{
			string ssupport = "";
			string sDemo = "";
			string sPMSI = "";

			try
			{
				// Values come from the appSettings section; a missing key yields null rather than
				// an exception.
				ssupport = OGestCurr.RecupVariableSetting("mail_support");
				sDemo = OGestCurr.RecupVariableSetting("adresse_info");
				sPMSI = OGestCurr.RecupVariableSetting("adresse_quatevia_PMSI");

				// initialize LinkLabel, 
				lkSite.Links.Add(0,lkSite.Text.Length,sPMSI);

				lkSupport.Text = ssupport;
				// initialize the LinkLabel
				lkSupport.Links.Add(0,lkSupport.Text.Length,"mailto:"+ssupport);

				// initialize LinkLabel, 
				lkDemo.Links.Add(0,lkDemo.Text.Length,sDemo);
			}
			catch(Exception OErr)
			{
				// Wraps the failure with a prefix and keeps the original as inner exception;
				// Initialise catches it and shows only the message.
				throw new commun.OException(
					"Initialisation des liens :" + Environment.NewLine +
					OErr.Message, 
					OErr);
			}
		}

		private void lkSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lkSite.Links[lkSite.Links.IndexOf(e.Link)].Visited = true;
			// A link whose address setting is missing carries no data and opens nothing.
			if (e.Link.LinkData != null) OConfig.Ouvre(e.Link.LinkData.ToString());
		}

		private void lkSupport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lkSupport.Links[lkSupport.Links.IndexOf(e.Link)].Visited = true;
			// No null check is needed here: the data was built as "mailto:" plus the setting, and
			// string concatenation never gives null.
			OConfig.Ouvre(e.Link.LinkData.ToString());
		}

		private void lkDemo_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lkDemo.Links[lkDemo.Links.IndexOf(e.Link)].Visited = true;
			if (e.Link.LinkData != null) OConfig.Ouvre(e.Link.LinkData.ToString());
		}
		public void Initialise()
		{
			// Lecture des infos de configuration
			lblProduct.Text = OConf.RenvoiNomLogiciel() + " " + OConf.RenvoiVersionLogiciel();

			OGestCurr.OConfCurr = OConf;
			try
			{
				InitializeMyLinkLabel();
			}
			catch(Exception OErr)
			{
				System.Windows.Forms.MessageBox.Show(OErr.Message,"Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				this.Close();
			}
		}
	}
}
