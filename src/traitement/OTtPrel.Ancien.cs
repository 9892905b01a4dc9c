using System.IO;

namespace traitement
{
	//-----------------------------------------------
	// Nom	: OTtPrel
	//-----------------------------------------------
	public class OTtPrel
	{
		private string FicLog;
		private string FicGen;
		private string FicUtil;
		private bool TtOk = false;

		public OTtPrel()
		{}

		//===============================
		// ACCESSEURS
		//===============================

		public string sFicLog
		{
			get{ return FicLog;}
			set{ FicLog = @"\" + value + ".rsf.log.txt" ;}
		}
		public string sFicGen
		{
			get{ return FicGen;}
			set{ FicGen = @"\" + value + ".rsf.txt" ;}
		}
		public string sFicUtil
		{
			get{return FicUtil;}
			set{ FicUtil = value ;}
		}
		public bool bTtOk
		{
			get{return TtOk;}
			set{ TtOk = value ;}
		}
		//===============================
		// METHODES
		//===============================
		//-------
		// Methodes de Parametrage
		//-------
		public void MajParam(string sParametres)
		{
			sFicGen = sParametres;
			sFicLog = sParametres;
		}
		public void ControlPrel(string sDir)
		{
			commun.facture.ORSFType TypeFic = new commun.facture.ORSFType();

			// Lecture d'un fichier text
			StreamReader FicEntree = new StreamReader(sFicUtil,System.Text.Encoding.Default);
			StreamWriter FicGenere = new StreamWriter(sDir + @"\wks\sauvin" + sFicGen, false, System.Text.Encoding.Default);
			StreamWriter FicDefini = new StreamWriter(sDir + @"\log" + sFicLog, false, System.Text.Encoding.Default);


			System.Text.StringBuilder sbVid = new System.Text.StringBuilder (255);

			string sLigne = string.Empty;
			string sLiLigne = string.Empty;
			int i = 0;
			int j = 0;
			int k = 0;
			bool b = false;
			try
			{
				while ((sLigne = FicEntree.ReadLine()) != null)
				{
					// Throws on an empty line because Substring(0,1) needs at least one character;
					// the error surfaces as the generic message below.
					TypeFic.Typage(sLigne.Substring(0,1));
					// A 59-character line is written unchanged as the file header.
					if (sLigne.Length == commun.facture.ORSF.ENTETE)
					{
						FicGenere.WriteLine(sLigne);					
						b=true;
					}
					else
					{
						if (b==false)
						{
							// When the first line is not a 59-character header, a blank
							// 59-character line is written in its place, so the generated file
							// always begins with one.
							FicGenere.WriteLine(sLiLigne.PadLeft(commun.facture.ORSF.ENTETE,' '));
							b=true;
						}
						i++;

						// Vérification de la longueur du Suspect
						if (TypeFic.sFmt == "A")
						{
							k ++;
							if (TypeFic.iLongSus == sLigne.Length )
							{
								// An "A" record of the longer length loses two characters from
								// position 10 so that it matches the standard length.
								sLigne = sLigne.Remove(10, 2);
							}
						}
						// Characters 10 to 16 are replaced with the running count of "A" records,
						// zero-padded to 7 digits, e.g. 0000003; a shorter line is left as it is
						// for the length check to report.
						if (sLigne.Length >= 17)
						{
							sbVid.Append (sLigne.Substring(0,10));
							sbVid.Append (k.ToString ("0000000"));
							sbVid.Append (sLigne.Substring(17,sLigne.Length - 17));
							sLigne = sbVid.ToString ();
						}

						//Vérification de la longueur des enregistrements
						if (TypeFic.sFmt == "X")
						{	
							FicDefini.WriteLine("ligne n°{0} [TYPE INCONNU] :{1}",i.ToString("########0"),sLigne);
							j++;
						}
						else if (TypeFic.iLong != sLigne.Length)
						{
							FicDefini.WriteLine("ligne n°{2} [LONGUEUR INCORRECTE :{1} car trouvés, {0} car attendus] :{3}", TypeFic.iLong,sLigne.Length,i.ToString("########0"),sLigne);
							j++;
						}
						else
						{
							//Aucune erreur. Ecriture de la ligne dans le fichier temporaire
							FicGenere.WriteLine(sLigne);					
						}
							
						// Cleared for the next line, because the builder is shared across
						// iterations.
						sbVid.Remove (0 , sbVid.Length);
					}
				}

				// Succeeds when at least one record is valid; fails only when every non-header
				// line was rejected, including when no such line exists.
				if (j == i)
				{
					bTtOk = false;
				}
				else
				{
					bTtOk = true;
				}
		

			}
				catch
			{
				// Any read or format error is reported as one message, and the streams are still
				// closed in finally.
				throw new commun.OException ("Problème dans la génération du fichier de RSF intermédiaire");  
			}
			finally
			{
				//Fermer le flux d'enregistrement
				FicGenere.Close();
				FicEntree.Close();
				FicDefini.Close();
			}

		}
		public void Dispose()
		{
			FicLog = null;
			FicGen = null;
			FicUtil = null;
		}

	}//Fin de la class OTtPrel
}//Fin du namespace traitement
