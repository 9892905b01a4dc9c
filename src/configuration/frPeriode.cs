/*
 * Lets the user choose a processing period and year and saves the choice to the ini file through
 * the OGestionInterface in OGstCur, which must be assigned, along with an owner, before showing.
 * On load both lists are filled and the last saved year and period label are typed back in.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using configuration;
using commun;

namespace configuration
{
	public class frPeriode : System.Windows.Forms.Form
	{	
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btAnnuler;
		private System.Windows.Forms.ComboBox cbPeriode;
		private System.Windows.Forms.ComboBox cbAnnee;

		private OGestionInterface GstTt;
		private OConfig CnfCur;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frPeriode()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public OConfig OCnfCur
		{
			get
			{
				return CnfCur;
			}
			set
			{
				CnfCur = value;
			}
		}
		public configuration.OGestionInterface OGstCur
		{
			get
			{
				return GstTt;
			}
			set
			{
				GstTt = value;
			}
		}
		#region Code généré par le Concepteur Windows Form

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbAnnee = new System.Windows.Forms.ComboBox();
			this.cbPeriode = new System.Windows.Forms.ComboBox();
			this.btAnnuler = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cbAnnee
			// 
			this.cbAnnee.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbAnnee.Location = new System.Drawing.Point(312, 24);
			this.cbAnnee.Name = "cbAnnee";
			this.cbAnnee.Size = new System.Drawing.Size(104, 28);
			this.cbAnnee.TabIndex = 1;
			// 
			// cbPeriode
			// 
			this.cbPeriode.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbPeriode.Location = new System.Drawing.Point(8, 24);
			this.cbPeriode.Name = "cbPeriode";
			this.cbPeriode.Size = new System.Drawing.Size(288, 28);
			this.cbPeriode.TabIndex = 0;
			// 
			// btAnnuler
			// 
			this.btAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btAnnuler.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btAnnuler.Location = new System.Drawing.Point(336, 72);
			this.btAnnuler.Name = "btAnnuler";
			this.btAnnuler.TabIndex = 3;
			this.btAnnuler.Text = "Annuler";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btOK.Location = new System.Drawing.Point(64, 72);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// frPeriode
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btAnnuler;
			this.ClientSize = new System.Drawing.Size(426, 104);
			this.Controls.Add(this.cbAnnee);
			this.Controls.Add(this.cbPeriode);
			this.Controls.Add(this.btAnnuler);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frPeriode";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Période de traitement";
			this.Load += new System.EventHandler(this.frPeriode_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Stores the number of months to the period end: with a quarterly setting and the
			// second item chosen, (1 + 1) × 3 gives 6; the last item, the test period, gives 0.
			OGstCur.EcritVariableIni("Periode",OGstCur.RenvoiPer(cbPeriode));
			OGstCur.EcritVariableIni("PeriodeLib",OGstCur.RenvoiPerLib(cbPeriode));
			OGstCur.EcritVariableIni("Annee",OGstCur.RenvoiAnnee(cbAnnee));
		}

		private void frPeriode_Load(object sender, System.EventArgs e)
		{
			this.BackColor = this.Owner.BackColor;
			this.Icon = this.Owner.Icon;

			OGstCur.CreaAnnee(this.cbAnnee);
			// Must follow CreaAnnee: period labels use the chosen year, item 0 when none, to count
			// each end month's days, so February ends on 28 or 29.
			OGstCur.CreaPeriode(this.cbPeriode,this.cbAnnee);

			cbAnnee.Text = OGstCur.RenvoiVariableIni("Annee");
			cbPeriode.Text = OGstCur.RenvoiVariableIni("PeriodeLib");
		}

	}
}
