/*
 * Produces anonymised copies of a billing file. For each A record, the secu number, birth date and
 * sex are joined with twenty zeros and passed to the native routine fabanohosp, which returns the
 * anonymous number into sSignCurr. CreaAnoInter writes one anonymous line per A record with its
 * sequence number. CreaAnoInterVidHosp instead writes a key file with one line per input line,
 * then anonymises each key. CreaAno then writes the .rsfa and .ano-ace files into a given
 * directory. The expected order is sFicUtil and MajParam, one of the two CreaAnoInter methods,
 * CreaAno, and finally Dispose, which deletes the temporary files; ORSFCurr, sbInter and sSignCurr
 * are shared between these calls.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace traitement
{
	/// <summary>
	/// Description résumée de Anonymisation.
	/// </summary>
	public class OAnonymisation
	{
		string					FicEnt;
		string					FicAnoTemp;
		string					FicVidHosp;
		string					FicAnoDef;
		string					FicAno;
		commun.facture.ORSFType	ORSFCurr;
		StringBuilder			sbInter;
		string					sSignCurr;
		TempFileCollection		TmpCol;

		/// <summary>
		/// Initialise les variables & les chemin complets des fichiers temporaires
		/// </summary>
		public OAnonymisation()
		{
			ORSFCurr=new commun.facture.ORSFType();
			sbInter=new StringBuilder(255);
			TmpCol=new TempFileCollection();
			// Temporary paths are built from the collection's base path and registered with
			// keepFile false, so Dispose removes them.
			FicAnoTemp=TmpCol.BasePath+"anohosp.int.txt";
			FicVidHosp=TmpCol.BasePath+"vidhosp.int.txt";
			TmpCol.AddFile(FicAnoTemp, false);
			TmpCol.AddFile(FicVidHosp, false);
		}
		/// <summary>
		/// Fichier utilisateur
		/// </summary>
		public string sFicUtil
		{
			set{FicEnt=value;}
			get{return FicEnt;}
		}
		/// <summary>
		/// Fichier temporaire des numéros anonymisés
		/// </summary>
		public string sFicAnoTemp
		{
			get{return FicAnoTemp;}
		}

		public string sFicVidHosp
		{
			get{return FicVidHosp;}
		}
		/// <summary>
		/// Fichier anonymisé Def
		/// </summary>
		public string sFicAnoDef
		{
			// The setter adds a leading backslash and the .rsfa extension, so the value can be
			// appended directly to a directory in CreaAno.
			set{FicAnoDef="\\"+value+".rsfa";}
			get{return FicAnoDef;}
		}
		/// <summary>
		/// Fichier anonymisé
		/// </summary>
		public string sFicAno
		{
			set{FicAno="\\"+value+".ano-ace";}
			get{return FicAno;}
		}
		/// <summary>
		/// Mise à jour de la variable de la classe avec la valeur du paramètre
		/// </summary>
		/// <param name="sParametres">Contient le rep de l'export différé</param>
		public void MajParam(string sParametres)
		{
			// Both output names come from the same base name, e.g. "X" gives "\X.rsfa" and
			// "\X.ano-ace".
			sFicAnoDef=sParametres;
			sFicAno=sParametres;
		}
		/// <summary>
		/// Construction de la chaîne n°sécu + date de naissance + sexe
		/// servant au calcul du numéro d'anonymisation
		/// </summary>
		/// <param name="sEnrgt">Enregistrement RSFa</param>
		private string RecupVidHosp(string sEnrgt)
		{
			// Clears the shared builder. The result is 13 + 8 + 1 + 20 = 42 characters. The 2008
			// MCO offsets require lines of at least 55 characters (47 + 8); shorter lines throw
			// ArgumentOutOfRangeException.
			sbInter.Remove(0,sbInter.Length);
			sbInter.Append(sEnrgt.Substring(commun.facture.OFmtRSF_A_MCO2008.POS_NUM_SECU, commun.facture.OFmtRSF_A2008.LG_NUM_SECU));
			sbInter.Append(sEnrgt.Substring(commun.facture.OFmtRSF_A_MCO2008.POS_DAT_NAIS, commun.facture.OFmtRSF_A2008.LG_DATE));
			sbInter.Append(sEnrgt.Substring(commun.facture.OFmtRSF_A_MCO2008.POS_SEXE, commun.facture.OFmtRSF_A2008.LG_SEXE));
			sbInter.Append("00000000000000000000");
			return sbInter.ToString();
		}

		public void CreaAnoInter()
		{
			string sLigne=string.Empty;
			StreamReader FicUtil = new StreamReader(sFicUtil, Encoding.Default);
			StreamWriter FicAnoVid = new StreamWriter(sFicAnoTemp, false, Encoding.Default);
			
			try 
			{
				if((sLigne=FicUtil.ReadLine())!=null)
				{
					//On récupère le type du premier enregistrement, si c'est l'entête on passe 
					// à la suite
					ORSFCurr.Typage(sLigne.Substring(0,1));
					// A first line of header length with an unknown type is skipped. Any other
					// first line is written with sSignCurr as it is, without the cut and sequence
					// suffix applied to later lines.
					if(!(sLigne.Length==commun.facture.ORSF.ENTETE && ORSFCurr.sFmt=="X"))
					{
						if(ORSFCurr.sFmt=="A")
							AnoEnrgt(RecupVidHosp(sLigne));
						FicAnoVid.WriteLine(sSignCurr);
					}
				}
				while ((sLigne=FicUtil.ReadLine())!=null) 
				{
					// An empty line makes Substring(0,1) throw; that exception is not an
					// OException, so it passes the catch unchanged after the finally closes both
					// files.
					ORSFCurr.Typage(sLigne.Substring(0,1));
					
					// Comparing one character of sFmt with "A" is the same as testing for type A.
					if( string.Compare(ORSFCurr.sFmt, 0, "A", 0, 1)==0 )
					{
						// Each line is 21 characters of the anonymous number, taken from index 4,
						// plus the 8-character sequence number starting at index 31
						// (POS_NUM_SEQUENTIEL + 1), 29 characters in all. The anonymous number
						// must be at least 25 characters. PadLeft changes nothing, because the cut
						// is already 8 long.
						AnoEnrgt(RecupVidHosp(sLigne));
						// On recupère la signature du RUM et on y rajoute le numéro séquentiel
						FicAnoVid.WriteLine( sSignCurr.Substring(4 ,21) + 
							sLigne.Substring(commun.facture.OFmtRSF_A_MCO2008.POS_NUM_SEQUENTIEL + 1, commun.facture.OFmtRSF_A_MCO2008.LG_NUM_SEQUENTIEL).PadLeft(commun.facture.OFmtRSF_A_MCO2008.LG_NUM_SEQUENTIEL, '0'));
					}
				}
			}
			catch(commun.OException e)
			{
				// Only OException is re-wrapped with the prefix; I/O errors and other exceptions
				// propagate unchanged.
				throw new commun.OException("ANONYMISATION: "+e.Message);
			}
			finally
			{
				FicAnoVid.Close();
				FicUtil.Close();
			}
		}

		public void CreaAnoInterVidHosp()
		{
			// The key file must be written completely before CreaAnohosp reads it.
			CreaVidHosp();
			CreaAnohosp();
		}

		private void CreaVidHosp()
		{
			// sVidInter carries the last A key forward, so each non-A line repeats the key of the
			// A record before it. Lines before any A record get an empty string.
			string sLigne=string.Empty, sVidInter="";
			StreamReader FicUtil = new StreamReader(sFicUtil, Encoding.Default);
			StreamWriter FicAnoVid = new StreamWriter(sFicVidHosp, false, Encoding.Default);
			
			try 
			{
				if((sLigne=FicUtil.ReadLine())!=null)
				{
					//On récupère le type du premier enregistrement, si c'est l'entête on passe 
					// à la suite
					ORSFCurr.Typage(sLigne.Substring(0,1));
					// The header test is the same as in CreaAnoInter; the output has one line per
					// input line, except for a skipped header.
					if(!(sLigne.Length==commun.facture.ORSF.ENTETE && ORSFCurr.sFmt=="X"))
					{
						if(ORSFCurr.sFmt=="A")
							sVidInter=RecupVidHosp(sLigne);
						FicAnoVid.WriteLine(sVidInter);
					}
				}
				while ((sLigne=FicUtil.ReadLine())!=null) 
				{
					ORSFCurr.Typage(sLigne.Substring(0,1));
					if( string.Compare(ORSFCurr.sFmt, 0, "A", 0, 1)==0 )
						sVidInter=RecupVidHosp(sLigne);
					FicAnoVid.WriteLine(sVidInter);
				}
			}
			catch(commun.OException e)
			{
				throw new commun.OException("ANONYMISATION: "+e.Message);
			}
			finally
			{
				FicAnoVid.Close();
				FicUtil.Close();
			}
		}

		private void CreaAnohosp()
		{
			string	sLigne=string.Empty;
			StreamReader	FicAnoVid=new StreamReader(sFicVidHosp, Encoding.Default);
			StreamWriter	FicAnoTemp=new StreamWriter(sFicAnoTemp, false, Encoding.Default);
			
			try 
			{
				// Calls the native routine once per key line, including repeated and empty keys,
				// so the output stays line-aligned with the input file.
				while ( (sLigne=FicAnoVid.ReadLine()) != null ) 
				{
					AnoEnrgt(sLigne);

					FicAnoTemp.WriteLine(sSignCurr);
				}
			}
			catch(commun.OException e)
			{
				throw new commun.OException("ANONYMISATION: "+e.Message);
			}
			finally
			{
				FicAnoTemp.Close();
				FicAnoVid.Close();
			}			
		}
		/// <summary>
		/// Création des fichiers anonymisées
		/// </summary>
		public void CreaAno(string sDirSauvOut)
		{
			string			sLigne=string.Empty;
			string			sLigneAno=string.Empty;
			string			FApseudo=string.Empty;
			StreamReader	FicUtil=new StreamReader(sFicUtil, Encoding.Default);
			StreamReader	FicAnoTemp=new StreamReader(sFicAnoTemp, Encoding.Default);
			StreamWriter	FicAnoDef=new StreamWriter(sDirSauvOut+this.sFicAnoDef, false, Encoding.Default);
			StreamWriter	FicAno=new StreamWriter(sDirSauvOut+this.sFicAno, false, Encoding.Default);

			try 
			{
				// Each input line is copied without its first character. FApseudo is overwritten
				// on every line, so after the loop it holds characters 20–28 of the last line.
				while ((sLigne=FicUtil.ReadLine())!=null) 
				{
					FApseudo=sLigne.Substring(20, 9);
					FicAnoDef.WriteLine("{0}", sLigne.Substring(1));
				}

				// Every anonymous line is prefixed with that same 9-character value.
				while ( (sLigneAno=FicAnoTemp.ReadLine())!=null ) 
				{
					FicAno.WriteLine("{0}{1}", FApseudo, sLigneAno);
				}
			}
			catch
			{
				// Any exception, including a line shorter than 29 characters, is replaced by this
				// generic message.
				throw new commun.OException("Problème dans la création du fichier de RSFA définitif");
			}
			finally
			{
				FicAnoDef.Close();
				FicUtil.Close();
				FicAnoTemp.Close();
				FicAno.Close();
			}
		}

		/// <summary>
		/// Méthode faisant un appel à la dll fabanohosp pour calculer le numéro d'anoymisation
		/// </summary>
		/// <param name="sEnrgt">Enregistrement au format RSF.</param>
		private void AnoEnrgt(string sEnrgt)
		{
			IntPtr		inbCar = IntPtr.Zero;
			IntPtr		CodeRetour = IntPtr.Zero;
			StringBuilder	ResultBufferID=new StringBuilder(255);
			
			try 
			{
				// Two 1024-byte unmanaged blocks receive the result length and the return code
				// from the native routine. They are freed in finally even when the call fails.
				inbCar = Marshal.AllocHGlobal(1024);
				CodeRetour = Marshal.AllocHGlobal(1024);
				
				// Native stdcall entry point: the key goes in as a string, the StringBuilder
				// (capacity 255) receives the anonymous number, and the two pointers receive the
				// length and the return code.
				fabanohosp(sEnrgt, ResultBufferID, inbCar, CodeRetour); // appel de la dll
				  
				// A non-zero return code raises OException, which the catch below re-wraps with
				// its own prefix.
				if(Marshal.ReadInt32(CodeRetour)!=0)
					throw new commun.OException("Problème de lecture de la disquette image (fichier non trouvé ou détérioré)");
            
				// Keeps the first inbCar characters of the buffer. A length longer than the buffer
				// throws ArgumentOutOfRangeException, which the OException catch does not handle.
				sSignCurr=ResultBufferID.ToString().Substring(0, (Marshal.ReadInt32(inbCar)));

			}
			catch (commun.OException e)
			{
				throw new commun.OException("Disquette Image FOIN: "+e.Message);
			}
			finally
			{
				if (inbCar != IntPtr.Zero) 
					Marshal.FreeHGlobal (inbCar);
				if (CodeRetour != IntPtr.Zero)
					Marshal.FreeHGlobal(CodeRetour); 
				ResultBufferID = null;
			}
		}

		/// <summary>
		/// Nettoyage de la mémoire
		/// </summary>
		public void Dispose()
		{
			FicEnt=null;
			FicAnoTemp=null;
			FicVidHosp=null;
			FicAnoDef=null;
			ORSFCurr=null;
			sbInter=null;
			sSignCurr=null;
			// Deletes each registered temporary file; File.Delete does nothing for a file that
			// does not exist.
			foreach(string s in TmpCol)
				File.Delete(s);
			TmpCol.Delete();
		}
		/// <summary>
		/// ce méthode permet de récupérer le numéro d'anonymisation,
		/// en fonction du n°sécu + date de naissance + sexe
		/// </summary>
		/// <param name="vidhosp"> le  1° paramètre : chaine de caractères,
		///	contenant la concaténation du n°sécu + date de naissance + sexe.cette donnée est passée en entrée de la procédure</param>
		/// <param name="anohosp">le  2° paramètre : tampon de caractères,
		///	qui en sortie de programme contient le numéro anonymisé</param>
		/// <param name="inbCar">le 3° paramètre : pointeur de la longueur de la zone de 											
		///	retour</param>
		/// <param name="CodeRetour">le 4° paramètre : pointeur contenant la valeur 0 si pas d'erreurs, ou différent de 0</param>
		/// <remarks>Les paramètres de retour sont à récupérer en lecture</remarks>
		[DllImport("magic.dll", EntryPoint="fabanohosp", CallingConvention=CallingConvention.StdCall)]
		private static extern void fabanohosp( string vidhosp, StringBuilder anohosp, IntPtr inbCar, IntPtr CodeRetour);
	}
}
