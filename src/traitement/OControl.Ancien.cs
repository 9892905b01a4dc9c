using System.IO;
using System.Runtime.InteropServices;

namespace traitement
{
	//-----------------------------------------------
	// Nom	: OControl
	//-----------------------------------------------

	public class OControl
	{


		//--------------------------------
		//  Declaration variable privées
		//--------------------------------
		
		private string FicFactInter;
		private string FicLog;
		private string FicEnt;
		private string ExtLog = ".fact.err.txt";


		//--------------------------
		//Declaration DLL
		//--------------------------
	
        [DllImport(@"lecletc.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern int leclc(string drep, string ficfacture, string ficfacttemp, string letter);

		//--------------------------
		//Constructeur
		//--------------------------

		public OControl() {}

		//-------------------------------
		//Méthodes publiques
		//-------------------------------

		public void Initialise()
		{
			// Both names carry a leading backslash because callers append them to a folder with no
			// trailing separator.
			FicFactInter	= @"\rsfa.$$$";
			FicLog			= @"\fact.err";
		}

		//-----------------
		// Propriétés
		//-----------------
		public string sFicFactInter
		{
			get{ return FicFactInter; }
		}
		public string sFicUtil
		{
			get{ return FicEnt; }
			set{ FicEnt = value; }
		}
		public string sFicFactLog
		{
			get{ return FicLog; }
			// A leading backslash is added so the value can be appended straight to a folder path.
			set{ FicLog = @"\" + value; }
		}

		//-------------------------------
		//Méthodes privées
		//-------------------------------


		private int lance_controle(string sRep,string sFicFact,string sFicFactTemp,string sLetter)
		{
			return leclc(sRep,sFicFact,sFicFactTemp,sLetter);
		}

		//--------------------------------
		//Méthodes publiques
		//--------------------------------

		//-------		
		// Fonction de contrôle de factures
		//-------
		public void ControlFact(string sDir)
		{

			// The native check returns 0 on success; any other value aborts the run. It is given
			// the folder with a trailing backslash and writes fact.$$$ there.
			if (lance_controle(sDir + @"\", sFicUtil, "fact.$$$", "C") != 0)
				throw new commun.OException("Problème dans la génération du fichier temporaire de facture");

		}

		//-------
		// Fonction de gestion du fichier de sortie du CF
		//-------
		public void GestionFicFact(string sDir,string sParam)
		{
			string fic_a_traiter = sDir + sFicFactLog;
			if (File.Exists (fic_a_traiter) ==true)
			{
				//Sauvegarde du fichier de sortie dans log
				File.Copy (fic_a_traiter, sDir + @"\log\" + sParam + ExtLog, true);
				//Suppression du fichier de sortie
				File.Delete(fic_a_traiter);

				// Once the output is moved to the log folder, later readers of sFicFactLog get the
				// archived name instead of fact.err.
				sFicFactLog = sParam + ExtLog;
			}
		}
		public void GestionDelFic(string sDir)
		{
			//Suppression du fichier de facture intermédiaire
			string fic_a_traiter = sDir + sFicFactInter;
			// File.Delete does nothing when the file is absent, so each cleanup step runs even if
			// the check never produced that file.
			File.Delete(fic_a_traiter);

			fic_a_traiter = sDir + @"\fact.err";
			File.Delete(fic_a_traiter);

			fic_a_traiter = sDir + @"\lsterrfact.txt";
			File.Delete(fic_a_traiter);
			
			fic_a_traiter = sDir +  @"\fact.$$$";
			File.Delete(fic_a_traiter);
			
			fic_a_traiter = sDir + @"\fact.res";
			File.Delete(fic_a_traiter);
		}

		public void Dispose()
		{
			FicFactInter = null;
			FicLog = null;
			FicEnt = null;
			ExtLog = null;
		}

	}//Fin de la class OControl
}//Fin du namespace traitement
