/*
 * Runs the external control routine leclc on the user's billing file and then manages the side
 * files it leaves in the working directory. ControlFact calls the routine with the directory, the
 * file, the temporary name "fact.$$$" and the letter "C". GestionFicFact moves the error log into
 * a "log" subfolder under a name built from a parameter. GestionDelFic removes the routine's work
 * files. Initialise sets the default file names and must run before the two file-handling methods.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace traitement
{
	/// <summary>
	/// Description résumée de OControle.
	/// </summary>
	public class OControl
	{
		string		FicFactInter;
		string		FicLog;
		/// <summary>
		/// Full path of the user's billing file passed to the control routine.
		/// </summary>
		string		FicEnt;
		string		ExtLog;

		/// <summary>
		/// Description de la fonction
		/// Premier paramètre : répertoire de travail
		///	Second paramètre : chemin complet du fichier de facturation
		///	Troisième paramètre : chemin complet du fichier facturation temporaire
		///	Dernier paramètre : lettre d'identification du résultat du contrôle
		/// </summary>
		/// <param name="sRep"></param>
		/// <param name="sFicFact"></param>
		/// <param name="sFicFactTemp"></param>
		/// <param name="sLetter"></param>
		/// <returns></returns>
		[DllImport("lecletc.dll", EntryPoint="leclc", CallingConvention=CallingConvention.Cdecl)]
		private static extern int leclc( string sRep, string sFicFact, string sFicFactTemp, string sLetter );
		/// <summary>
		/// Initialise l'extension du fichier log
		/// </summary>
		public OControl()
		{
			// Suffix added to the parameter to name the saved error log.
			this.ExtLog=".fact.err.txt";
		}
		/// <summary>
		/// Initialise les path des fichiers utilisés
		/// </summary>
		public void Initialise()
		{
			// Both names begin with a backslash so they can be appended directly to a directory.
			FicFactInter="\\rsfa.$$$";
			FicLog="\\fact.err";
		}
		/// <summary>
		/// Initialise le nom du fichier facture intermédiaire 
		/// </summary>
		public string sFicFactInter
		{
			get{return FicFactInter;}
		}
		/// <summary>
		/// Fichier de facturation utilisateur
		/// </summary>
		public string sFicUtil
		{
			set{FicEnt=value;}
			get{return FicEnt;}
		}
		/// <summary>
		/// Nom du fichier log facture erreur
		/// </summary>
		public string sFicFactLog
		{
			// Like the defaults, the setter adds the leading backslash.
			set{FicLog="\\"+value;}
			get{return FicLog;}
		}
		/// <summary>
		/// LANCE LE CONTROLE ET LE REDECOUPAGE DES ENREGISTREMENTS DE FACTURATION
		/// 
		/// Description de la fonction
		/// Premier paramètre : répertoire de travail
		///	Second paramètre : chemin complet du fichier de facturation
		///	Troisième paramètre : chemin complet du fichier facturation temporaire
		///	Dernier paramètre : lettre d'identification du résultat du contrôle
		/// </summary>
		/// <param name="sRep">Répertoire de travail</param>
		/// <param name="sFicFact">chemin complet du fichier de facturation</param>
		/// <param name="sFicFactTemp">chemin complet du fichier facturation temporaire</param>
		/// <param name="sLetter">lettre d'identification du résultat du contrôle</param>
		/// <returns>Code retour du contrôle</returns>
		private int lance_controle(string sRep, string sFicFact, string sFicFactTemp, string sLetter)
		{
			// leclc is imported with the cdecl convention; its non-zero return is treated as a
			// failure by ControlFact.
			return leclc( sRep, sFicFact, sFicFactTemp, sLetter );
		}
		/// <summary>
		/// Contrôle les erreurs dans le fichier anonymisé
		/// </summary>
		public void ControlFact(string sDir)
		{
			// Adds a trailing backslash to the directory; a non-zero return raises OException.
			if(this.lance_controle(sDir+"\\", sFicUtil, "fact.$$$", "C")!=0) //appel de la procédure de controle des erreurs
				throw new commun.OException("Problème dans la génération du fichier temporaire de facture");
		}
		/// <summary>
		/// Sauvegarde le fichier log des erreurs
		/// </summary>
		public void GestionFicFact(string sDir, string sParam)
		{
			// Looks for the log in sDir under the current sFicFactLog name.
			string FLog=sDir+sFicFactLog;
			if(File.Exists(FLog))
			{
				// Overwrites any earlier log with the same name. A missing log subfolder makes
				// File.Copy throw.
				File.Copy(FLog, sDir+"\\log\\"+sParam+this.ExtLog, true);
				File.Delete(FLog);
				// After the move, sFicFactLog names the copied file but relative to sDir, not the
				// log subfolder, so a second call looks in sDir for it.
				this.sFicFactLog=sParam+this.ExtLog;
			}
		}
		/// <summary>
		/// Suppression des fichiers internes à RSFRECUP
		/// </summary>
		public void GestionDelFic(string sDir)
		{
			// Removes five work files by fixed name, except the first, which comes from
			// sFicFactInter. File.Delete ignores a missing file but throws if the directory does
			// not exist.
			string sWork=sDir+this.sFicFactInter;
			File.Delete(sWork);
			sWork=sDir+"\\fact.err";
			File.Delete(sWork);
			sWork=sDir+"\\lsterrfact.txt";
			File.Delete(sWork);
			sWork=sDir+"\\fact.$$$";
			File.Delete(sWork);
			sWork=sDir+"\\fact.res";
			File.Delete(sWork);
		}
		/// <summary>
		/// Libère les différents objets references ici
		/// </summary>
		public void Dispose()
		{
			// Only clears the name fields; no files are touched.
			FicFactInter=null;
			FicLog=null;
			FicEnt=null;
			ExtLog=null;
		}
	}
}
