/*
 * Drives an invoice file through preliminary record checks, a native control, anonymisation, log
 * handling, backup and export, sharing one set of helper objects across the steps. OConf must be
 * assigned first, since every step reads its folders from it. TraitFacture or TraitFactureVidHosp
 * sets Finess, period and year, pushes one parameter string into each helper, copies the input,
 * runs checks and anonymisation, moves the control log and zips the backups; GestionFic then heads
 * the logs and publishes their paths, and Exportation builds the export files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace traitement
{
	//-----------------------------------------------
	// Nom	: OTraitement
	//-----------------------------------------------
	public class OTraitement
	{
	
		
		private string FicEnt = string.Empty;
		private string FicSor;
		private string FicExp;
		private string FicExpPan;

		private string LogControl;
		private string LogPreTt;
		private string Finess = string.Empty;
		private string Periode = string.Empty;
		private string Annee = string.Empty;
		private DateTime dtTt;
	
		
		private configuration.OConfig Config;
		private OAnonymisation OAno;
		private OSauvegarde OSauv;
		private OTtPrel OTtFic;
		private OControl OCtr;
		private exportation.OExportation OExp;

		public bool bExpGrs = false;

		//-----------------------
		//Constructeur
		//-----------------------
		public OTraitement()
		{
			OTtFic = new OTtPrel ();
			OAno = new OAnonymisation();

			OCtr = new OControl();
			OCtr.Initialise();
			
			OSauv = new OSauvegarde();
			OExp = new exportation.OExportation();
		}

		//--------
		//Accesseurs
		//--------
		public configuration.OConfig OConf
		{
			get { return Config;}
			set { Config = value;}
		}
		public string sFicEnt
		{
			get{ return FicEnt;}
			set{FicEnt = value;}
		}
		public string sFicSor
		{
			get{ return FicSor;}
			set{ FicSor = value;}
		}
		public string sFicExp
		{
			get{ return FicExp;}
			set{FicExp = value;}
		}
		public string sFicExpPan
		{
			get{ return FicExpPan;}
			set{ FicExpPan = value;}
		}
		public string sLogFact
		{
			get{ return LogControl;}
			set{ LogControl = value; }
		}
		public string sLogPreTt
		{
			get{ return LogPreTt; }
			set{ LogPreTt = value; }
		}
		public string sFiness
		{
			get{ return Finess; }
			set{ Finess = value; }
		}
		public string sPeriode
		{
			get{ 
				   // The getter normalises and stores the value: empty becomes "1" and anything
				   // above 4 becomes "4", so "7" is saved back as "4"; 0 and negatives pass
				   // unchanged, and a non-numeric value makes Convert.ToInt32 throw
				   // FormatException, which TraitFacture catches.
				   if (Periode==string.Empty) 
					   Periode ="1";
				   if (Convert.ToInt32(Periode) > 4)
					   Periode="4"; 
				   return Periode; 
			}
			set{ Periode = value; }

		}
		public string sLibPeriode
		{
			get
			   {
					// Lists the quarters covered: "0" gives "de test", "1" gives "1", "2" gives "1
					// et 2", "3" gives "1, 2 et 3".
					string sTit = string.Empty;
					if (sPeriode == "0")
					{
						sTit = "de test";
					}
					else
						sTit = "1";
					int iTrim = Convert.ToInt32(sPeriode);
					for (int i = 2; i <= iTrim; i++)
					{
						if (i != iTrim)
						{
							sTit += ", " + i.ToString();
						}
						else
							sTit +=  " et " + i.ToString();
					}
					return sTit; 

			   }
						  
		}
		public string sAnnee
		{ 
			get{ return Annee;}
			set{ Annee = value;}
		}
		public string sDateHeure
		{
			get{ return dtTt.ToShortDateString() + " " +  dtTt.ToShortTimeString();}
		}

		//--------
		//Methodes
		//--------
	
		//--------
		//Methodes privées
		//--------
		private void Parametrage(string sParam)
			{
				//Initialisation des param globaux
				OAno.MajParam(sParam);
				// Each helper derives its own file names from the same parameter; the backup
				// timestamp is taken at this call.
				OSauv.MajParam(sParam);
				OTtFic.MajParam(sParam);
				OExp.MajParam(sParam);
				MajParam(sParam);
			}
		private void MajParam(string sParam)
			{

				//Sauvegarde du fichier entrant pour le TtPrel
				string fic_b_traiter = OConf.sDirSauvIn + @"\" + sParam + ".rsf.ori.txt";
				// The input is copied, overwriting any earlier copy, to backup-in as
				// <param>.rsf.ori.txt, and sFicEnt then points at the copy, so every later step
				// reads the copy.
				File.Copy(sFicEnt, fic_b_traiter, true);
				sFicEnt = fic_b_traiter;
			}
		private void Traitement()
			{
				//Initialisation des attributs
				string sRapRefType = OConf.sDirWks;
				string sDirApp= OConf.sDirApp;
			
				//Contrôle des enregistrements de facture
				OTtFic.sFicUtil = sFicEnt;
				// ControlPrel sets bTtOk false when every data line was rejected, which includes a
				// file with no data lines at all.
				OTtFic.ControlPrel(sDirApp);

				if (!OTtFic.bTtOk)
					throw new commun.OException("CONTROLE PRELIMINAIRE: Tous les enregistrements de votre fichier de facture sont incorrects."
						+ '\n' +"Veuiilez consulter le rapport \"Contrôle des enregistrements de factures\" pour plus de renseignements.");

				//Contrôle du fichier de facture
				OCtr.sFicUtil = OConf.sDirSauvIn + OTtFic.sFicGen;
				// Resets the intermediate and log names, which GestionFicFact of a previous run
				// renamed to <param>.fact.err.txt, so this control uses the default names again.
				OCtr.Initialise();	//Initialisation OCtr
				dtTt = DateTime.Now;
				// A non-zero return from the native control throws OException before any
				// anonymisation.
				OCtr.ControlFact(sDirApp);

				//Anonymisation fichier de facture intermédiaire
				OAno.sFicUtil = OConf.sDirSauvIn + OTtFic.sFicGen;
				OAno.CreaAnoInter(sRapRefType);

				//Anonymisation du fichier de facture final
				OAno.sFicUtil = sDirApp + OCtr.sFicFactInter;
				OAno.CreaAno(sRapRefType,OConf.sDirSauvOut);
			}

		//-------
		//Methodes publiques
		//-------
		public void TraitFacture(string sFin,string sTrim,string sAn)
		{
			Initialise (sFin,sTrim,sAn);

			// The parameter is Finess.year.period; if reading sPeriode throws FormatException a
			// warning is shown and processing continues with an empty parameter.
			string sParam = "";
			try
			{
				//Paramétrage
				sParam = sFiness +  "." + sAnnee + "." + sPeriode;
			}
				catch (FormatException)
			{
				MessageBox.Show("Problème dans la récupération de la période","Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Information);
				sParam = "";
			}
			Parametrage(sParam);
			//Lancement du traitement complet
			Traitement();

			// Must follow Traitement: moves the control log under <param>.fact.err.txt and records
			// that name, which GestionFic later reads.
			OCtr.GestionFicFact(OConf.sDirApp,sParam);

			//Sauvegarde
			Sauvegarde();
		}

		public void Initialise(string sFin,string sTrim,string sAn)
		{
			sFiness = sFin;
			sPeriode = sTrim;
			sAnnee = sAn;
		}

		//-------
		//Methodes Vid Hospitaliere
		//-------
		
		public void TraitFactureVidHosp(string sFiness,string sTrimestre,string sAnnee)
		{
			Initialise(sFiness, sTrimestre, sAnnee);
			// This path orders the parameter Finess.quarter.year and uses the raw quarter, not the
			// normalised sPeriode.
			string sParam = sFiness +  "." + sTrimestre + "." + sAnnee;
			Parametrage(sParam);

			//Lancement du traitement complet
			TraitementVidHosp();

			OCtr.GestionFicFact(OConf.sDirApp,sParam);

			//Gestion Sauvegarde
			GestionSauv();
			
			//Sauvegarde
			Sauvegarde();
		}

		private void TraitementVidHosp()
		{
			//Initialisation des attributs
			string sRapRefType = OConf.sDirWks;
			string sDirApp= OConf.sDirApp;
			
			//Contrôle des enregistrements de facture
			OTtFic.sFicUtil = sFicEnt;
			// Unlike Traitement, the preliminary control gets the work folder, and the generated
			// file is then looked up there rather than in backup-in.
			OTtFic.ControlPrel(sRapRefType);

			if (!OTtFic.bTtOk)
				throw new commun.OException("CONTROLE PRELIMINAIRE: Tous les enregistrements de votre fichier de facture sont incorrects."
					+ '\n' +"Veuiilez consulter le rapport \"Contrôle des enregistrements de factures\" pour plus de renseignements.");

			//Contrôle du fichier de facture
			OCtr.sFicUtil = sRapRefType + OTtFic.sFicGen;
			OCtr.Initialise();	//Initialisation OCtr
			OCtr.ControlFact(sDirApp);

			//Anonymisation fichier de facture intermédiaire
			OAno.sFicUtil = sRapRefType + OTtFic.sFicGen;
			OAno.CreaAnoInterVidHosp(sRapRefType);

			//Anonymisation du fichier de facture final
			OAno.sFicUtil = sDirApp + OCtr.sFicFactInter;
			OAno.CreaAno(sRapRefType,OConf.sDirSauvOut);
		}


		//-------
		// Gestion des fichiers de logs dans wks
		//-------

		public void GestionFic(bool EtatTraitement)
		{
			string sDirLog = OConf.sDirLog;
			string sDirExp = OConf.sDirExp;

			//Ajout des entêtes dans les fichiers de logs 
			if (EtatTraitement)
			{
				// The control log header omits the processing time; the preliminary log header
				// includes it.
				AjoutEnteteLog(sDirLog + OCtr.sFicFactLog,false);
				AjoutEnteteLog(sDirLog + OTtFic.sFicLog, true);
			}
			sLogFact = sDirLog + OCtr.sFicFactLog;
			sLogPreTt = sDirLog + OTtFic.sFicLog ;

			sFicExp = sDirExp + "\\" + OExp.sFicExp;
			sFicExpPan = sDirExp + "\\" + OExp.sFicExpPan;
		}

		public void GestionSupprFic()
		{
			//Gestion Suppression dans répertoire applicatif
			OCtr.GestionDelFic(OConf.sDirApp);
		}
		
		private void AjoutEnteteLog(string sLogVoulu, bool HeureLog)
		{
			// The reader is opened before the try, so a missing log raises its exception to the
			// caller instead of reaching the catch.
			StreamReader FicEntree = new StreamReader(sLogVoulu,System.Text.Encoding.Default);
			// Header and original lines go to <log>.def.txt, which then replaces the log.
			StreamWriter FicSortie = new StreamWriter(sLogVoulu + ".def.txt", false,System.Text.Encoding.Default);
			string sLigne = string.Empty;
			try
			{
				
				FicSortie.WriteLine("/****************************************************************************/");
				FicSortie.WriteLine("/ RAPPORT GENERE PAR LE LOGICIEL {0}:",OConf.RenvoiVersionLogiciel());
				FicSortie.WriteLine("/");
				FicSortie.WriteLine("/ Finess de l'établissement:\t{0}",sFiness);
				FicSortie.WriteLine("/ Période traitée:\t\tTrimestre(s) {0} de l'année {1}",sLibPeriode,sAnnee);
				if (HeureLog)
				{
					FicSortie.WriteLine("/ Date et heure du traitement:\t{0}",sDateHeure);
				}				
				FicSortie.WriteLine("/****************************************************************************/");
				FicSortie.WriteLine();
				while ((sLigne = FicEntree.ReadLine()) !=null)
				{
					FicSortie.WriteLine(sLigne);
				}
				FicSortie.Close();
				FicEntree.Close();
				if (File.Exists(sLogVoulu + ".def.txt") == true)
				{
					File.Delete(sLogVoulu);
					File.Copy(sLogVoulu + ".def.txt", sLogVoulu);
					File.Delete(sLogVoulu + ".def.txt");
				}
			}
			catch
			{
				FicSortie.Close();
				FicEntree.Close();
				// The temporary copy is removed, unless it is all that is left of the log, and the
				// error is swallowed, so a run still finishes without headers.
				if (File.Exists(sLogVoulu)) File.Delete(sLogVoulu + ".def.txt");
			}
		}

		private void GestionSauv()
		{
			
			//Chargement des rapports des logs dans sauvegarde out
			//Récupération du répertoire log
			string sDirOut = OConf.sDirSauvOut;
			string sDirLog = OConf.sDirLog;

			// Every log file is copied into backup-out before Sauvegarde zips that folder; this
			// File.Copy does not overwrite, so a name already present there throws.
			string[] tListFile = Directory.GetFiles(sDirLog);
			foreach (string sNomFile in tListFile)
			{
				//Copie du fichier
				File.Copy(sNomFile,sDirOut + @"\" + new FileInfo(sNomFile).Name);
			}

		}

		/// <summary>
		/// Zips backup-in and backup-out using the names OSauv computed in Parametrage.
		/// </summary>
		private void Sauvegarde()
		{
			//Récupération du répertoire en entrée
			string sDirRep = OConf.sDirWks;			
			string sDirLog = OConf.sDirLog;			
			
			//Création chemin de sauvegarde
			OSauv.CreaSauvegarde(OConf.sDirSauv,OConf.sDirSauvIn,OConf.sDirSauvOut);

		}
		

		//-------
		//Méthodes d'exportations
		//-------
		public void Exportation()
		{	
			string sDirOut = OConf.sDirSauvOut;
			
			OExp.OConfig = OConf;
			OExp.Initialise();
			// Export starts from the anonymised file named by OAno, looked up in backup-out.
			OExp.PreparExp(sDirOut + OAno.sFicAnoDef);

			OExp.CreaFicExpPan();
			bExpGrs = OExp.ExpGros;
		}
		public void EnvoiEpopPanier(string sDirEpop)
		{
			OExp.MajIniEpop(sDirEpop);			
		}
		public void Dispose()
		{
			Config.Dispose();
			OAno.Dispose();
			OSauv.Dispose();
			OTtFic.Dispose();
			OCtr.Dispose();
			OExp.Dispose();
			FicEnt = null;
			FicSor = null;
			FicExp= null;
			FicExpPan = null;
			LogControl = null;
			LogPreTt = null;
		}

	}//Fin de la class OTraitement
}//Fin du namespace traitement
