/*
 * Builds timestamped backup names from a processing parameter and zips an input and an output
 * folder into a backup tree. MajParam must run first: it fixes ParamTrait and both archive names,
 * which CreaSauvegarde then uses to create the folders and write the two zips.
 */
using System;

namespace traitement
{
	/// <summary>
	/// Description résumée de OSauvegarde.
	/// </summary>
	
	
	public class OSauvegarde : commun.ZipLib64
	{
		private UtilPOP.GestionZip OGestion;

		public string sNomSauvIn;
		public string sNomSauvOut;
		private string ParamTrait;

		public OSauvegarde() 
		{			
			OGestion = new UtilPOP.GestionZip();
		}

		public void MajParam(string sParametres)
		{
			string DtTt = CalcDateHeurTt();
			string Trans = sParametres + "." + DtTt;
			sNomSauvIn = @"\" + Trans + ".in.zip";
			sNomSauvOut = @"\" + Trans + ".out.zip";
			ParamTrait = Trans;

		}
		private string CalcDateHeurTt()
		{
			char[] SepDat={'/',':'};
			DateTime dtDateSys = System.DateTime.Now;
			
			string [] sDat = dtDateSys.Date.ToString("d").Split(SepDat);
			// The short date is split on '/' and ':' and its first three parts padded to 2, 2 and
			// 4 digits, then hour, minute and second padded to 2, so '5' becomes '05'.
			string sDtTt = sDat[0].PadLeft(2,'0') + sDat[1].PadLeft(2,'0')+ sDat[2].PadLeft(4,'0') 
				+ dtDateSys.Hour.ToString().PadLeft(2,'0') +dtDateSys.Minute.ToString().PadLeft(2,'0')+ dtDateSys.Second.ToString().PadLeft(2,'0');
			return sDtTt;
		}

		public void CreaSauvegarde(string sDirSauv, string sDirIn,string sDirOut)
		{
			
			//Création des répertoire pour la sauvegarde
			OGestion.CreateFolder(sDirSauv + @"\" + ParamTrait);
			OGestion.CreateFolder(sDirSauv + @"\" + ParamTrait + @"\in");
			OGestion.CreateFolder(sDirSauv + @"\" + ParamTrait + @"\out");
			
			// Ecriture d'un fichier zip comprenant le fichier initial
			try
			{
				// Any failure while archiving is replaced by one generic OException.
				ArchiverDossier(sDirIn ,sDirSauv + @"\"+  ParamTrait + @"\in" + sNomSauvIn);
				ArchiverDossier(sDirOut ,sDirSauv + @"\"+  ParamTrait + @"\out" + sNomSauvOut);
			}
			catch
			{
				throw new commun.OException("Problème dans la création des fichiers de sauvegarde");
			}
		}
		public void Dispose()
		{
			OGestion = null;
			sNomSauvIn = null;
			sNomSauvOut = null;
		}
	}
}
