namespace configuration.format {
	using System;
	using commun;
	using commun.facture;

	/// <summary>
	/// Month names in calendar order; index 0 is January.
	/// </summary>
	public class OFmtInterface
	{
		public static string[] Mois=new string[]{"Janvier", "Février", "Mars", "Avril", "Mai", "Juin", "Juillet", "Aout", "Septembre", "Octobre", "Novembre", "Décembre"};
		public OFmtInterface ()
		{
			
		}
	}
}

namespace configuration {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Configuration;
	using commun;
	using commun.facture;
	using configuration;
	using configuration.format;

	/// <summary>
	/// Definit les formats internes de manipulation des dates et les 
	/// methodes associees.
	/// </summary>
	public class OGestionInterface {
		OConfig
			ConfCurr;
		commun.IniFile
			OIni;

		public OGestionInterface () {
		} // fin constructeur

		public OConfig OConfCurr {
			get {
				return ConfCurr;
			}

			set {
			ConfCurr = value;
		}
		}
      
		/// <summary>
		/// Creation de la liste de mise en forme de la période
		/// </summary>
		/// <param name="OPeriode">Combobox de sortie</param>
		/// <param name="OAnnee">Combobox d'entrée - année de rattachement des fichiers en entrée</param>
		public void CreaPeriode (ComboBox OPeriode, ComboBox OAnnee) {
			string
				sTrim = string.Empty;
			string
				sSymb = string.Empty;
			int
				iTrim = 0;
			try {
				// 
				// Recup de la periode qui permet de borner ma liste
				// 
				sTrim = this.RecupPer();
				// Only 1, 3 or 6 months per entry are accepted. Anything else, including a missing
				// setting, falls back to monthly.
				if (sTrim != "6" & sTrim != "3" && sTrim != "1") {
					sTrim = "1";
				}
				sSymb = this.RecupSymb(sTrim);
				iTrim = System.Convert.ToInt32(sTrim);

				int i = 0;
				// Each entry runs from 1 January to the end of month i+iTrim. Quarterly in 2024
				// gives 4 entries: "...au 31 Mars (T1)", "...au 30 Juin (T2)", "...au 30 Septembre
				// (T3)", "...au 31 Décembre (T4)". 1, 3 and 6 all divide 12, so the month stays
				// within 1..12.
				while (i < configuration.format.OFmtInterface.Mois.Length) {
					// 
					// bon y'a un dec du 1er de l'année
					// 
					OPeriode.Items.Add("du 1er " + OFmtInterface.Mois[0] + " au " + DateTime.DaysInMonth(System.Convert.ToInt32(RenvoiAnnee(OAnnee)), i + iTrim) + " " + OFmtInterface.Mois[i + iTrim - 1] + " (" + sSymb + System.Convert.ToString((i + iTrim) / iTrim) + ")");
					i = i + iTrim;
					// 
					// incrementation de la periode de trimestre à semestre
					// ou de mois à trimestre selon le cas
					// 
				}
				// The test period is always the last item. RenvoiPer relies on that position to
				// return 0.
				OPeriode.Items.Add("Période de test (" + sSymb + "0)");
			} 
				catch (Exception OErr) {
					throw new commun.OException("Initialisation des périodes de traitement interrompue" + Environment.NewLine + OErr.Message,
					OErr.InnerException
					);
				}
		}

		/// <summary>
		/// Creation de la liste de l'annee de traitement
		/// a partir de l'annee de reference 
		/// </summary>
		/// <param name="OAnnee">ComboBox de l'année</param>
		public void CreaAnnee (ComboBox OAnnee) {
			int
				iAnnee = 0;
			try {
				// The list runs from annee_ref up to next year: annee_ref 2020 in 2024 gives
				// 2020..2025. If annee_ref is later than next year, the list is empty.
				iAnnee = System.Convert.ToInt32(RecupAnRef());
				int i = iAnnee;
				while (i <= System.DateTime.Now.Year + 1) {
					OAnnee.Items.Add(i.ToString());
					i++;
				}
			} 
				catch (Exception OErr) {
					throw new commun.OException("Initialisation de l'année de traitement interrompue" + Environment.NewLine + OErr.Message,
					OErr.InnerException
					);
				}
		}

		/// <summary>
		/// recupere les variables de fichier de configuration
		/// </summary>
		/// <returns>la valeur du parametre periode</returns>
		private string RecupPer () {
			// Anything but 3 or 6 months, a missing setting included, is monthly, as in CreaPeriode.
			string
				sPer = RecupVariableSetting("periode");
			return (sPer == "3" || sPer == "6") ? sPer : "1";
		}

		/// <summary>
		/// recupere les variables de fichier de configuration
		/// </summary>
		/// <returns>la valeur du parametre anne_ref</returns>
		private string RecupAnRef () {
			return RecupVariableSetting("annee_ref");
		}

		/// <summary>
		/// renvoi un symbole en fonction du nombre de mois de l'année de traitement
		/// </summary>
		/// <param name="sPeriode"></param>
		/// <returns>string symbole caracteristique</returns>
		private string RecupSymb (string sPeriode) {
			string
				sSymb = string.Empty;
			switch (sPeriode) {
				case "3":
					sSymb = "T";
					break;
				case "6":
					sSymb = "S";
					break;
				default:
					sSymb = "M";
					break;
			}
			return sSymb;
		}

		/// <summary>
		/// renvoi l'annee actuelle affichée
		/// </summary>
		/// <param name="OAnnee">ComboBox OAnnee</param>
		/// <returns>l'annee de traitement affiche selectionné</returns>
		public string RenvoiAnnee (ComboBox OAnnee) {
			return RenvoiLib(OAnnee);
		}

		/// <summary>
		/// renvoi la déclinaison du trimestre en cours (1, 2, 3, 4)
		/// </summary>
		/// <param name="OPeriode">ComboBox</param>
		/// <returns>la chaine de retour contient 1,2,3,4</returns>
		public string RenvoiPer (ComboBox OPeriode) {
			string
				sTrim = OPeriode.Text;
			int
				iTrim;
			if (sTrim.Trim() != string.Empty && OPeriode.Items.Contains(sTrim)) {
				iTrim = (OPeriode.Items.IndexOf(sTrim) + 1) * System.Convert.ToInt32(this.RecupPer());
			} 
 else {
				iTrim = (OPeriode.SelectedIndex + 1) * System.Convert.ToInt32(this.RecupPer());
			}
			// With no selection and no matching text, the first period is taken, the one whose
			// label RenvoiLib returns.
			if (iTrim <= 0) {
				iTrim = System.Convert.ToInt32(this.RecupPer());
			}
			if (OPeriode.SelectedIndex == OPeriode.Items.Count - 1) {
				//dernier élément de la liste, test
				iTrim = 0;
			} // test
			return iTrim.ToString();
		}

		/// <summary>
		/// renvoi le libellé authentic de la période en cours
		/// </summary>
		/// <param name="OPeriode">ComboBox</param>
		/// <returns>longue chaine mise en forme affichée</returns>
		public string RenvoiPerLib (ComboBox OPeriode) {
			return RenvoiLib(OPeriode);
		}
		/// <summary>
		/// lit le fichier ini dans le répertoire en cours
		/// </summary>
		/// <param name="sParametre">parametre</param>
		/// <returns>valeur associée au parametre dans le fichier ini</returns>
		public string RenvoiVariableIni (string sParametre) {
			// Lecture du fichier ini.
			if (OIni == null) {
				OIni = new commun.IniFile(OConfCurr.sFicIni);
			}
			return OIni.IniReadValue("Param", sParametre);
		}
		/// <summary>
		/// écrit la variable sParametre avec la valeur sValeur dans le fichier Ini
		/// </summary>
		/// <param name="sParametre">parametre</param>
		/// <param name="sValeur">valeur</param>
		public void EcritVariableIni (string sParametre, string sValeur) {
			// Lecture du fichier ini.
			if (OIni == null) {
				OIni = new commun.IniFile(OConfCurr.sFicIni);
			}
			OIni.IniWriteValue("Param", sParametre, sValeur);
		}
		/// <summary>
		/// retourne l'entre selectionnée dans la liste
		/// </summary>
		/// <param name="OCombo">ComboBox</param>
		/// <returns></returns>
		private string RenvoiLib (ComboBox OCombo) {
			string
				sTrim = OCombo.Text;
			int
				iPos = OCombo.SelectedIndex;
			if (sTrim.Trim() != string.Empty && OCombo.Items.Contains(sTrim)) {
				sTrim = OCombo.Items[OCombo.Items.IndexOf(sTrim)].ToString();
			} 
				else if (iPos < 0) {
				sTrim = OCombo.Items[0].ToString();
			} 
				else {
				sTrim = OCombo.Items[OCombo.SelectedIndex].ToString();
			}
			return sTrim;
		}

		/// <summary>
		/// Retourne la couleur d'arrière plan du fichier ini
		/// </summary>
		/// <returns>une couleur holala une couleur</returns>
		public Color RecupBackGrdCfg () {
			Color
				oRetour = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
			try {
				// The expected format is "R,G,B", each part 0..255, e.g. "240,240,255". A missing
				// key, too few parts or an out-of-range value keeps the Control colour.
				string sCouleur = this.RecupVariableSetting("background");
				string[] sCouleurRGB = sCouleur.Split(new char[] {','});
				oRetour = System.Drawing.Color.FromArgb(System.Convert.ToByte(sCouleurRGB[0]), System.Convert.ToByte(sCouleurRGB[1]), System.Convert.ToByte(sCouleurRGB[2]));
			} 
				catch {}
			return oRetour;
		}

		/// <summary>
		/// récuperation des appsettings
		/// </summary>
		/// <param name="sBalise">balise a recuperer</param>
		/// <returns>chaine valeur</returns>
		public string RecupVariableSetting (string sBalise) {
			// This returns null for a key absent from appSettings.
			return System.Configuration.ConfigurationSettings.AppSettings[sBalise];
		}

		public void Dispose () {
			OIni = null;
		}
	} // fin classe
}
