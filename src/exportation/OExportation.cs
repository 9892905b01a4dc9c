/*
 * Builds the submission archive for the anonymised files. MajParam splits "finess.year.period"
 * into parameters that also name the archive. GenereExport deletes any archive already at that
 * path, sets the ePOPArchive fields and calls construitArchive. AjoutExport adds files to the same
 * archive object. OConfCurr and MajParam must be set before GenereExport, because the archive path
 * uses OConfCurr.sDirExp and the stored name.
 */
using System;
using commun;
using GestionArchivePop;

namespace exportation
{
	/// <summary>
	/// Génération de l'export au format archive rafael-pop,
	/// Plusieurs fonctions permettent de construire l'export.
	/// Les deux premières permettent de construire un export minimum
	/// pour une erreur système par exemple dont les infos sont les
	/// suivantes:
	///		PSMI :		ANO-VID donc FINESS-ANO-VID
	///		DATE :		Date de génération à AAAAMMJJ
	///		Signature :	Null
	///		Export :
	///			Complet si le volume est acceptable
	///			Minimum si le volume d'erreur est de sortie est trop important
	/// -> Dans ce cas 1 seul fichier devra se trouver dans le zip ano-control.txt
	/// 
	/// Le format de sortie devra être basé sur la classe
	/// OErrSys ou OErrGest et OErrControl pour l'affichage
	/// </summary>
	public class OExportation : ZipLib64
	{
		configuration.OConfig		MyConfig;
		GestionArchivePop.ePOPArchive	OArchive;
		string		SgnApp=string.Empty;
		string		SgnDAT=string.Empty;
		/// <summary>
		/// Three empty strings, so the getters work before MajParam runs. Index 0 is the FINESS, 1
		/// the year and 2 the period.
		/// </summary>
		string[]	Param=new string[]{string.Empty, string.Empty, string.Empty};
		string		NomExp=string.Empty;

		/// <summary>
		/// Initialisation des objets centraux
		/// </summary>
		public OExportation()
		{
			OArchive=new ePOPArchive();
		}
		/// <summary>
		/// Initialise l'objet de configuration
		/// </summary>
		public configuration.OConfig OConfCurr
		{
			set{MyConfig=value;}
			get{return MyConfig;}
		}
		private string sFiness
		{
			get{return Param[0];}
		}
		private string sPeriode
		{
			get{return Param[2];}
		}
		private string sAnnee
		{
			get{return Param[1];}
		}
		/// <summary>
		/// Chemin de l'export
		/// </summary>
		public string sNomExp
		{
			// For example, directory D and parameters "F.A.P" give D\F.A.P.rsfa.zip.
			get{return OConfCurr.sDirExp+"\\"+NomExp+".rsfa.zip";}
		}
		/// <summary>
		/// Signature de l'application génératrice
		/// </summary>
		public string sSgnAppli
		{
			set{SgnApp=value;}
			get{return SgnApp;}
		}
		/// <summary>
		/// Signature du couple AnneeMoisJour.Heure .SgnAppli
		/// </summary>
		public string sSgnDATIM
		{
			set{SgnDAT=value;}
			get{return SgnDAT;}
		}
		/// <summary>
		/// Mise à jour des paramètres (finess, année période)
		/// de l'export + nom de l'export
		/// </summary>
		/// <param name="sParametres">Finess.Année.Période</param>
		public void MajParam(string sParametres)
		{
			if(sParametres!=string.Empty && sParametres!=null)
			{
				// Fewer than three dot-separated parts leaves Param shorter, so reading sPeriode
				// then throws IndexOutOfRangeException. Parts after the third are ignored.
				Param=sParametres.Split('.');
				
				NomExp=sFiness+"."+sAnnee+"."+sPeriode;
			}
		}
		/// <summary>
		/// lance la création de l'archive un format DGF
		/// </summary>
		public void GenereExport()
		{
			// The old archive is deleted outside the try, so a failed deletion is not wrapped in
			// OException.
			if(System.IO.File.Exists(sNomExp))System.IO.File.Delete(sNomExp);
			try
			{
				OArchive.Annee=sAnnee;
				OArchive.Finess=sFiness;
				OArchive.Periode=sPeriode;
				OArchive.ArchiveFilePath=sNomExp;
				OArchive.ApplicationCible="mat2a";
				OArchive.ChampPMSI="mco";
				OArchive.TypeArchive="rafael";
				OArchive.Statut="dgf";
				// The generator name is the software name and version from the configuration,
				// separated by a space.
				OArchive.ApplicationGeneratrice=OConfCurr.RenvoiNomLogiciel()+" "+OConfCurr.RenvoiVersionLogiciel();
				OArchive.SignatureApplicationGeneratrice=sSgnAppli;
				OArchive.ArchiveID=sSgnDATIM;
				OArchive.NbPartiesArchive="1";
				OArchive.NumeroArchive="0";
				OArchive.DatafileName="data.zip";
				// Every field above must be set before this call.
				OArchive.construitArchive();
			}
			catch(Exception e)
			{
				throw new commun.OException("Création de l'archive"+Environment.NewLine+e.Message, e.InnerException);
			}
		}
		/// <summary>
		/// Charge le fichier spécifié dans l'archive
		/// </summary>
		/// <param name="sFichier">Fichier à charger</param>
		public void AjoutExport(string sFichier)
		{
			// Passes the path unchanged to the archive object.
			OArchive.ajoutFichier(sFichier);
		}
		/// <summary>
		/// Libère la mémoire
		/// </summary>
		public void Dispose()
		{
			// After this, sFiness, sAnnee, sPeriode and sNomExp cannot be read, because Param is
			// null.
			OArchive=null;
			Param=null;
			NomExp=null;
		}
	}
}
