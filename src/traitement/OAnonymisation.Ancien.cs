/*
 * Produces the anonymised RSF file in two phases that share sSignCurr and the temp file names. The
 * first phase writes one line per source line, header excepted, into the anohosp temp file, either
 * directly or through an intermediate vidhosp file. For each type A record, a key of identity
 * fields goes to the native fabanohosp routine, and its result is repeated for the non-A records
 * that follow. CreaAno then pairs source and temp lines by position to build the final file.
 * sFicUtil and MajParam must be set first.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using commun;
using commun.facture;

namespace traitement
{
    /// <summary>
    /// Summary description for OAnonymisation.
    /// </summary>
    public class OAnonymisation
    {
        private string FicEnt;
        private string FicAnoTemp;
        private string FicVidHosp;
        private string FicAnoDef;
        private ORSFType ORSFCurr;
        private StringBuilder sbInter;
        private string sSignCurr;

        public OAnonymisation()
        {
            // The names start with a backslash and are appended straight to a folder path.
            FicAnoTemp = "\\anohosp.int.txt";
            FicVidHosp = "\\vidhosp.int.txt";
            ORSFCurr = new ORSFType();
            sbInter = new StringBuilder(255);
        }

        public string sFicUtil 
        {
            get{return(FicEnt);}
            set{FicEnt = value;}
        }

        public string sFicAnoTemp
        {
            get{return(FicAnoTemp);}
        }

        public string sFicVidHosp
        {
            get{return(FicVidHosp);}
        }

        public string sFicAnoDef 
        {
            get{return(FicAnoDef);}
            // A value of "F" is stored as "\F.rsfa".
            set{FicAnoDef = "\\" + value + ".rsfa";}
        }

        public void MajParam(string sParametres)
        {
            sFicAnoDef = sParametres;
        }

        /// <summary>
        /// Builds a 42-character key: 13 characters at offset 19, 8 at offset 51 and 1 at offset
        /// 17, then 20 zeros. The offsets are zero-based, so the record needs at least 59
        /// characters. The shared sbInter buffer is cleared first.
        /// </summary>
        private string RecupVidHosp(string sEnrgt)
        {
            sbInter.Remove(0, sbInter.Length);
            sbInter.Append(sEnrgt.Substring(OFmtRSF_A.POS_NUM_SECU, OFmtRSF_A.LG_NUM_SECU));
            sbInter.Append(sEnrgt.Substring(OFmtRSF_A.POS_DAT_NAIS, OFmtRSF_A.LG_DATE));
            sbInter.Append(sEnrgt.Substring(OFmtRSF_A.POS_SEXE, OFmtRSF_A.LG_SEXE));
            sbInter.Append("00000000000000000000");
            return sbInter.ToString();
        }

        /// <summary>
        /// Writes one anonymised line per input line but a header first line, so that CreaAno can
        /// pair them by position; a non-A record repeats the last A result.
        /// </summary>
        public void CreaAnoInter(string sDir)
        {
            StreamReader sr = new StreamReader(sFicUtil, Encoding.Default);
            StreamWriter sw = new StreamWriter(sDir + sFicAnoTemp, false, Encoding.Default);
            string sEnrgt = string.Empty;
            // No result of an earlier file is written for this one.
            sSignCurr = string.Empty;
            try
            {
                if((sEnrgt = sr.ReadLine()) != null)
                {
                    // A blank line throws ArgumentOutOfRangeException here, and it passes through
                    // unwrapped because only OException is caught.
                    ORSFCurr.Typage(sEnrgt.Substring(0, 1));
                    // Only the first line can be a header, meaning 59 characters with an unknown
                    // type letter; it gets no output line.
                    if(!(sEnrgt.Length == ORSF.ENTETE && ORSFCurr.sFmt == "X"))
                    {
                        if(ORSFCurr.sFmt == "A")
                        {
                            AnoEnrgt(RecupVidHosp(sEnrgt));
                        }
                        // Until the first type A record, sSignCurr is still empty, so empty lines
                        // are written.
                        sw.WriteLine(sSignCurr);
                    }
                }
                while((sEnrgt = sr.ReadLine()) != null)
                {
                    ORSFCurr.Typage(sEnrgt.Substring(0, 1));
                    if(ORSFCurr.sFmt == "A")
                    {
                        AnoEnrgt(RecupVidHosp(sEnrgt));
                    }
                    sw.WriteLine(sSignCurr);
                }
            }
            catch(OException exErr)
            {
                throw new OException("ANONYMISATION: " + exErr.Message);
            }
            finally
            {
                sw.Close();
                sr.Close();
            }
        }
        
        public void CreaAnoInterVidHosp(string sDir)
        {
            CreaVidHosp(sDir);
            CreaAnohosp(sDir);
        }

        private void CreaVidHosp(string sDir)
        {
            StreamReader sr = new StreamReader(sFicUtil, Encoding.Default);
            StreamWriter sw = new StreamWriter(sDir + sFicVidHosp, false, Encoding.Default);
            string sEnrgt = string.Empty;
            // sVidHosp is local, so each call starts with an empty key, and lines before the first
            // type A record are written empty.
            string sVidHosp = "";
            try
            {
                if((sEnrgt = sr.ReadLine()) != null)
                {
                    ORSFCurr.Typage(sEnrgt.Substring(0, 1));
                    if(!(sEnrgt.Length == ORSF.ENTETE && ORSFCurr.sFmt == "X"))
                    {
                        if(ORSFCurr.sFmt == "A")
                        {
                            sVidHosp = RecupVidHosp(sEnrgt);
                        }
                        sw.WriteLine(sVidHosp);
                    }
                }
                while((sEnrgt = sr.ReadLine()) != null)
                {
                    ORSFCurr.Typage(sEnrgt.Substring(0, 1));
                    if(ORSFCurr.sFmt == "A")
                    {
                        sVidHosp = RecupVidHosp(sEnrgt);
                    }
                    sw.WriteLine(sVidHosp);
                }
            }
            catch(OException exErr)
            {
                throw new OException("ANONYMISATION: " + exErr.Message);
            }
            finally
            {
                sw.Close();
                sr.Close();
            }
        }

        /// <summary>
        /// Sends every vidhosp line to the native routine, empty lines included, and writes each
        /// result, so the temp file keeps the same line count.
        /// </summary>
        private void CreaAnohosp(string sDir)
        {
            StreamReader sr = new StreamReader(sDir + sFicVidHosp, Encoding.Default);
            StreamWriter sw = new StreamWriter(sDir + sFicAnoTemp, false, Encoding.Default);
            string sEnrgt = string.Empty;
            try
            {
                while((sEnrgt = sr.ReadLine()) != null)
                {
                    AnoEnrgt(sEnrgt);
                    sw.WriteLine(sSignCurr);
                }
            }
            catch(OException exErr)
            {
                throw new OException("ANONYMISATION: " + exErr.Message);
            }
            finally
            {
                sw.Close();
                sr.Close();
            }
        }
        
        /// <summary>
        /// Line counts of the source, less a header first line, and the temp file must match; a
        /// shorter temp file throws at Substring.
        /// </summary>
        public void CreaAno(string sDirWks, string sDirSauvOut)
        {
            StreamReader sr = new StreamReader(sFicUtil, Encoding.Default);
            StreamReader srAnoTemp = new StreamReader(sDirWks + sFicAnoTemp, Encoding.Default);
            StreamWriter sw = new StreamWriter(sDirSauvOut + sFicAnoDef, false, Encoding.Default);
            string sEnrgt = string.Empty;
            string sEnrgtAno = string.Empty;
            int iLigne = 0;
            try
            {
                while((sEnrgt = sr.ReadLine()) != null)
                {
                    // The temp-file builders skip a header first line, so it is copied as it is.
                    ORSFCurr.Typage(sEnrgt.Substring(0, 1));
                    // iLigne++ runs first on every line, so the header test applies only to the
                    // first line.
                    if(iLigne++ == 0 && sEnrgt.Length == ORSF.ENTETE && ORSFCurr.sFmt == "X")
                    {
                        sw.WriteLine(sEnrgt);
                        continue;
                    }
                    sEnrgtAno = srAnoTemp.ReadLine();
                    // Each output line is temp characters 8 to 24, then 4 to 7, then the source
                    // from offset 7, so a 140-character A record becomes 17 + 4 + 133 = 154
                    // characters. Temp lines need at least 25 characters; any failure becomes the
                    // generic OException.
                    sw.WriteLine("{0}{1}{2}", sEnrgtAno.Substring(8, 17), sEnrgtAno.Substring(4, 4), sEnrgt.Substring(7, sEnrgt.Length-7));
                }
            }
            catch
            {
                throw new OException("Problème dans la création du fichier de RSFA définitif");
            }
            finally
            {
                sw.Close();
                sr.Close();
                srAnoTemp.Close();
            }
        }

        #region Implementation
        /// <summary>
        /// Native routine as AnoEnrgt uses it: it takes the key, fills the builder, and writes a
        /// character count and a return code as 32-bit integers through the two pointers.
        /// </summary>
        [DllImport("magic.dll", CallingConvention = CallingConvention.StdCall)]
        static extern private void fabanohosp(
            string vidhosp,
            StringBuilder anohosp,
            IntPtr inbCar,
            IntPtr CodeRetour);
        #endregion

        private void AnoEnrgt(string sEnrgt)
        {
            IntPtr plInb_Car = IntPtr.Zero;
            IntPtr plCode_Retour = IntPtr.Zero;
            StringBuilder sbAnoRes = new StringBuilder(255);
            try
            {
                // The native routine writes through these blocks, and the finally block frees them
                // whatever happens.
                plInb_Car = Marshal.AllocHGlobal(1024);
                plCode_Retour = Marshal.AllocHGlobal(1024);

			    fabanohosp(sEnrgt, sbAnoRes, plInb_Car, plCode_Retour);
                // A nonzero code becomes an OException. Through CreaAnoInter its message reads
                // "ANONYMISATION: Disquette Image FOIN: " followed by the original text.
                if(Marshal.ReadInt32(plCode_Retour) != 0)
                {
                    throw new OException("Problème de lecture de la disquette image (fichier non trouvé ou détérioré)");
                }
                // The result is cut to the returned count. A count larger than the builder's
                // length throws ArgumentOutOfRangeException, which is not rewrapped.
                sSignCurr = sbAnoRes.ToString().Substring(0, Marshal.ReadInt32(plInb_Car));
            }
            catch(OException exErr)
            {
                throw new OException("Disquette Image FOIN: " + exErr.Message);
            }
            finally
            {
                if(plInb_Car != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(plInb_Car);
                }
                if(plCode_Retour != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(plCode_Retour);
                }
                sbAnoRes = null;
            }
        }

        /// <summary>
        /// Only clears references; later calls fail with NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            FicEnt = null;
            FicAnoTemp = null;
            FicVidHosp = null;
            FicAnoDef = null;
            ORSFCurr = null;
            sbInter = null;
            sSignCurr = null;
        }
    }
}
