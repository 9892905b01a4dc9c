/*
 * Fills the form's year and period combo boxes from application settings and turns the user's
 * choices back into a year, a month count and a label. Settings come from the appSettings keys
 * "periode", "annee_ref" and "background". A separate INI file, whose path comes from the current
 * configuration object, is read and written under section "Param" and opened on first use.
 * OConfCurr must be set before any INI call. The year combo must be filled before CreaPeriode
 * runs, because period labels take their days-in-month from the selected year.
 */
using System;

namespace configuration
{
	/// <summary>
	/// Description résumée de GestionInterface.
	/// </summary>
	public class OGestionInterface
	{
		/// <summary>
		/// Configuration object; its sFicIni gives the INI path used by RenvoiVariableIni and
		/// EcritVariableIni.
		/// </summary>
		private OConfig	ConfCurr;
		/// <summary>
		/// Created on the first INI read or write and then reused; Dispose clears it, so the next
		/// INI call opens it again.
		/// </summary>
		private commun.IniFile OIni;

		public OGestionInterface()
		{
		}

		public OConfig OConfCurr
		{
			get {return ConfCurr; }
			set { ConfCurr = value;} 
		}
		/// <summary>
		/// Création des périodes de traitement
		/// </summary>
		/// <param name="OPeriode">Objet pour stocker les périodes de traitement</param>
		/// <param name="OAnnee">Objet pour stocker les années de traitement</param>
		public void CreaPeriode(System.Windows.Forms.ComboBox OPeriode, System.Windows.Forms.ComboBox OAnnee)
		{
			string sPer=string.Empty;
			string sLib=string.Empty;
			int iPer=0;
				
			try
			{
				sPer = RecupPer();
				// Only 1, 3 and 6 months are accepted; any other value, including a missing key
				// (null), falls back to monthly.
				if (sPer!="6" && sPer!="3" && sPer!="1")
				{
					sPer="1";
				}
				sLib = RecupSymb(sPer);
				iPer = Convert.ToInt32(sPer);
				//Création des périodes "M"
				for(int i=0;i<format.OFmtInterface.Mois.Length;i=i+iPer)
				{
					// With a period of 3 months, i takes 0, 3, 6, 9, the end month is i+3 and the
					// number is (i+3)/3, giving T1 to T4. The start month is always Mois[0]. The
					// last day comes from DaysInMonth for the year in the year combo, so February
					// follows leap years.
					OPeriode.Items.Add("du 1er "+format.OFmtInterface.Mois[0]+" au "+System.DateTime.DaysInMonth(Convert.ToInt32(RenvoiAnnee(OAnnee)),(i+iPer))+" "+format.OFmtInterface.Mois[i+iPer-1]+" ("+sLib+Convert.ToString((i+iPer)/iPer)+")");
				}
				//Création de la période de test
				OPeriode.Items.Add("Période de test ("+sLib+"0)");
			}
			catch(Exception e)
			{
				// Any failure, such as a non-numeric year or period, comes out as OException with
				// the original message appended.
				throw new commun.OException("Initialisation des périodes de traitement interrompue"+Environment.NewLine+e.Message, e.InnerException);
			}
		}
		/// <summary>
		/// Création des années de traitement
		/// </summary>
		/// <param name="OAnnee">Objet pour stocker les années de traitement</param>
		public void CreaAnnee(System.Windows.Forms.ComboBox OAnnee)
		{
			int iSin=0;
			try
			{
				iSin = Convert.ToInt32(RecupAnRef());
				// Adds every year from the reference year through next calendar year, inclusive; a
				// reference year later than next year leaves the combo empty.
				for(int i=iSin;i<=System.DateTime.Now.Year+1;i++)
				{
					OAnnee.Items.Add( i.ToString());
				}
			}
			catch(Exception e)
			{
				throw new commun.OException("Initialisation de l'année de traitement interrompue"+Environment.NewLine+e.Message, e.InnerException);
			}
		}
		/// <summary>
		/// Récupération de la période de traitement
		/// </summary>
		/// <returns>Nombre de mois dans la période</returns>
		private string RecupPer()
		{
			// Anything but 3 or 6 months, a missing setting included, is monthly, as in CreaPeriode.
			string sPer=RecupVariableSetting("periode");
			return (sPer=="3" || sPer=="6") ? sPer : "1";
		}
		/// <summary>
		/// Récupère l'année de référence du programme
		/// </summary>
		/// <returns>Année de référence</returns>
		private string RecupAnRef()
		{
			return RecupVariableSetting("annee_ref");
		}

		/// <summary>
		/// Récupération du symbole de la période
		/// </summary>
		/// <param name="sPeriode">Valeur de la période (1, 3, 6)</param>
		/// <returns>Symbole associé à la période en cours (M, T, S)</returns>
		private string RecupSymb(string sPeriode)
		{
			string sSymb=string.Empty;
	
			// Maps the period length to its one-letter symbol; any value other than "3" or "6"
			// gives "M".
			switch(sPeriode)
			{
				case "3"://Trimestriel
					sSymb="T";
					break;
				case "6"://Semestriel
					sSymb="S";
					break;
				default://Mensuel
					sSymb="M";
					break;
			}
			return sSymb;
		}

		/// <summary>
		/// Renvoi l'année de traitement
		/// </summary>
		/// <param name="OAnnee">Combo box contenant l'année de traitement</param>
		/// <returns>Année de traitement</returns>
		public string RenvoiAnnee(System.Windows.Forms.ComboBox OAnnee)
		{
			return RenvoiLib(OAnnee);
		}
		/// <summary>
		/// Renvoi le nombre de mois de la période
		/// </summary>
		/// <param name="OPeriode">Combo box contenant la période de traitement</param>
		/// <returns>Nombre de mois de traitement</returns>
		public string RenvoiPer(System.Windows.Forms.ComboBox OPeriode)
		{
			// The month count is (item index + 1) × period length. For example, quarterly with the
			// third item (index 2) gives 9, the end month of that quarter. Typed text that matches
			// an item takes priority over the selected index.
			string		sLib=OPeriode.Text;
			int			iMois;

			//Si la valeur de la combo est renseignée on s'en sert
			//Sinon on utilise l'index sélectionné
			if (sLib.Trim()!=string.Empty && OPeriode.Items.Contains(sLib))
			{
				//Récupère l'index de la valeur de la combo et le convertie en mois
				iMois=(OPeriode.Items.IndexOf(sLib)+1 ) * Convert.ToInt32(RecupPer());
			}
			else
			{
				//Récupère l'index sélectionné et le convertie en mois
				iMois=(OPeriode.SelectedIndex+1) * Convert.ToInt32(RecupPer());
			}
			
			// With no selection and no matching text, the first period is taken, the one whose
			// label RenvoiLib returns.
			if (iMois<=0)
			{
				iMois=Convert.ToInt32(RecupPer());
			}
			//Si il s'agit de la période de test
			if (OPeriode.SelectedIndex == OPeriode.Items.Count - 1)
			{
				// The test period returns "0". This check looks only at SelectedIndex, even when
				// the month count above came from the typed text.
				iMois=0;
			}

			return iMois.ToString();
		}
		/// <summary>
		/// Renvoi le libellé de la période de traitement
		/// </summary>
		/// <param name="OPeriode">Combo box contenant la période de traitement</param>
		/// <returns>Période de traitement</returns>
		public string RenvoiPerLib(System.Windows.Forms.ComboBox OPeriode)
		{
			return RenvoiLib(OPeriode);
		}
		/// <summary>
		/// Récupère la valeur d'un paramètre du fichier ini
		/// </summary>
		/// <returns>Valeur du paramètre</returns>
		public string RenvoiVariableIni(string sParametre)
		{
			if (OIni == null)
			{
				// Needs OConfCurr to be set; otherwise reading sFicIni throws
				// NullReferenceException.
				OIni = new commun.IniFile(OConfCurr.sFicIni);
			}
			return OIni.IniReadValue("Param", sParametre);
		}
		/// <summary>
		/// Enregistre la valeur d'un paramètre dans le fichier ini
		/// </summary>
		public void EcritVariableIni(string sParametre, string sValeur)
		{
			if (OIni == null)
			{
				OIni = new commun.IniFile(OConfCurr.sFicIni);
			}
			OIni.IniWriteValue("Param", sParametre, sValeur);
		}
		/// <summary>
		/// Renvoi de la valeur d'une combo box
		/// </summary>
		/// <param name="OCombo">Objet contenant la combo box</param>
		/// <returns>Valeur de la combo box</returns>
		private string RenvoiLib(System.Windows.Forms.ComboBox OCombo)
		{
			// Priority order: typed text matching an item, then the first item when nothing is
			// selected, then the selected item. An empty combo with no selection throws on
			// Items[0].
			string		sLib=OCombo.Text;
			int			iCpt=OCombo.SelectedIndex;

			//Si la valeur de la combo est renseignée on s'en sert
			//Sinon on utilise l'index sélectionné
			if (sLib.Trim()!=string.Empty && OCombo.Items.Contains(sLib))
			{
				sLib = OCombo.Items[OCombo.Items.IndexOf(sLib)].ToString();
			}
			else if (iCpt<=-1)
			{
				sLib = OCombo.Items[0].ToString();
			}
			else
			{
				sLib = OCombo.Items[OCombo.SelectedIndex].ToString();
			}
			return sLib;
		}
		/// <summary>
		/// Récupère la couleur de fond de l'interface pour l'affectation à l'objet central
		/// Dans le cas de l'erreur retourne la couleur système des contrôles
		/// </summary>
		/// <returns>La couleur de fond. Couleur système des contrôles si config non trouvée</returns>
		public System.Drawing.Color RecupBackGrdCfg()
		{
			// Default when the "background" setting is missing or malformed.
			System.Drawing.Color sColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
			try
			{
				// The expected format is "R,G,B", each 0–255, e.g. "240,240,240". Fewer than three
				// parts or a value out of byte range throws, and the empty catch keeps the default
				// colour.
				string[] sCouleur = RecupVariableSetting("background").Split(',');
				sColor = System.Drawing.Color.FromArgb(Convert.ToByte(sCouleur[0]), Convert.ToByte(sCouleur[1]), Convert.ToByte(sCouleur[2]));
			}
			catch
			{
			}

			return sColor;
		}
		public string RecupVariableSetting(string sBalise)
		{
			// NameValueCollection.Get returns null for a missing key; callers such as RecupPer
			// treat null as an invalid value.
			return System.Configuration.ConfigurationSettings.AppSettings.Get(sBalise);
		}
		public void Dispose()
		{
			// Releases only the INI reference; the configuration object is kept.
			OIni=null;
		}
	}
}
