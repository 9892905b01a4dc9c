/*
 * Computes MD5 digests of a file, a set of files or a byte buffer and writes each digest as text
 * in its own base-32 alphabet, two characters per digest byte, so a 16-byte digest gives a
 * 32-character string. CalculHashFiles joins the files into one temporary file before hashing it,
 * and CalculVersion hashes a temporary list of per-file digests. The manifest methods write that
 * text as one line, and VerifieIntegrite compares a file's fresh digest with such a line.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.CodeDom.Compiler;
using System.Security.Cryptography;
using System.Text;


namespace UtilPOP
{
	public class ControlIntegrite
	{
		/// <summary>
		/// Digit table for BinToBase32: indexes 0 to 31 map to '0' to '9' and then 'A' to 'V'.
		/// </summary>
		private char[] tabCorIntBase32 = {'0', '1', '2', '3', '4', '5', '6', '7',
											'8', '9', 'A', 'B', 'C', 'D', 'E', 'F',
											'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T',
											'U', 'V'};

		/// <summary>
		/// An empty array gives an empty string, and so does any failure, such as a missing input.
		/// The digest covers the files' bytes back to back in array order, so reordering the array
		/// changes it.
		/// </summary>
		public string CalculHashFiles(string[] sFilesPath)
		{
			if(sFilesPath.Length == 0) {return "";}
			try
			{
				string sMD5 = "";
				TempFileCollection tmpFic = new TempFileCollection();
				// The file is registered with keepFile false, so Delete removes it after hashing.
				tmpFic.AddFile(tmpFic.BasePath + "~ctlint.tmp", false);
				FileStream fsOut = new FileStream(tmpFic.BasePath + "~ctlint.tmp", FileMode.Create);
				for(int i = 0; i < sFilesPath.Length; i++)
				{
					FileStream fsSrc = new FileStream(sFilesPath[i], FileMode.Open, FileAccess.Read);
					byte[] aTable = new byte[fsSrc.Length];
					fsSrc.Read(aTable, 0, Convert.ToInt32(fsSrc.Length));
					fsOut.Write(aTable, 0, Convert.ToInt32(fsSrc.Length));
					fsOut.Flush();
					fsSrc.Close();
				}
				fsOut.Close();
				sMD5 = CalculHashFile(tmpFic.BasePath + "~ctlint.tmp");
				tmpFic.Delete();
				return sMD5;
			}
			catch(Exception){return "";}
		}

		public string CalculHashFile(string sFilePath)
		{
			string sMD5 = "";
			FileStream fs = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);
			System.Security.Cryptography.MD5 OMD5 = new MD5CryptoServiceProvider();
			byte[] aTable = OMD5.ComputeHash(fs);
			fs.Close();
			for(int i = 0; i < aTable.Length; i++)
			{
				// Each byte is widened to 10 bits and split into two 5-bit groups. Byte 255 gives
				// "0011111111", read as 7 and 31, so "7V"; byte 0 gives "00".
				sMD5 += BinToBase32(IntToBin(aTable[i], 10));		
			}
			return sMD5;
		}

		public string CalculHashBuf(byte[] aTable)
		{
			string sMD5 = "";
			System.Security.Cryptography.MD5 OMD5 = new MD5CryptoServiceProvider();
			aTable = OMD5.ComputeHash(aTable);
			for(int i = 0; i < aTable.Length; i++)
			{
				// Uses the same encoding as CalculHashFile, so equal bytes give equal text from
				// both methods.
				sMD5 += BinToBase32(IntToBin(aTable[i], 10));		
			}
			return sMD5;
		}



		/// <summary>
		/// Pads the bit string on the left with zeros to a multiple of five, then maps each 5-bit
		/// group to a table character; "101" becomes "00101", which is value 5, so "5".
		/// </summary>
		public string BinToBase32(string sValue)
		{
			int iNbVal;
			string sRes = "";
			string sTemp = "";
			iNbVal = sValue.Length;
			if(iNbVal % 5 != 0) {iNbVal = (iNbVal/5 + 1) * 5;}
			sTemp = sValue.PadLeft(iNbVal, '0');
			for(int i = 0; i < iNbVal/5; i++)
			{
				sRes += tabCorIntBase32[BinToInt(sTemp.Substring(5*i, 5))];
			}
			return sRes;
		}

		/// <summary>
		/// Reads the digits from most significant to least, doubling the total at each step;
		/// "00111" gives 7. Each character must parse as an integer or Convert throws.
		/// </summary>
		public int BinToInt(string sValue)
		{
			int iRes = 0;
			for(int i = 0; i < sValue.Length; i++)
			{
				iRes = Convert.ToInt32(sValue.Substring(i, 1)) + 2 * iRes;
			}
			return iRes;
		}

		/// <summary>
		/// Each recursive call takes off the low bit and uses up one pad digit, and the base case
		/// pads the top bit to the digits that remain. A value with more than iNbDigit+1 bits makes
		/// that width negative and PadLeft throws; a byte needs at most 8 bits of the 10.
		/// </summary>
		public string IntToBin(int iValue, int iNbDigit)
		{
			if(iValue/2 == 0) 
			{
				return Convert.ToString(iValue%2).PadLeft(iNbDigit, '0');
			}
			else {return IntToBin(iValue/2, iNbDigit - 1) + Convert.ToString(iValue%2);}
		}

		/// <summary>
		/// The signature hashes one text line per file digest, in array order, as the UTF-8 writer
		/// encodes it. Closing the writer before hashing flushes the lines. If a file is missing,
		/// the finally block still deletes the temp file and the exception propagates.
		/// </summary>
		public string CalculVersion(string[] saLstFic)
		{
			string sCtlSign = "";
			TempFileCollection tmpFic = new TempFileCollection();
			tmpFic.AddFile(tmpFic.BasePath + "~signver.tmp", false);
			StreamWriter swTempFic = new StreamWriter(tmpFic.BasePath + "~signver.tmp", false, Encoding.UTF8);
			try
			{
				for(int i = 0; i < saLstFic.Length; i++)
				{
					swTempFic.WriteLine(CalculHashFile(saLstFic[i]));
				}
				swTempFic.Close();
				sCtlSign = CalculHashFile(tmpFic.BasePath + "~signver.tmp");
			}
			finally
			{
				swTempFic.Close();
				tmpFic.Delete();
			}
			return sCtlSign;
		}

		public bool GenereManifeste(string sFilePath, string sFileManifestePath)
		{
			try
			{
				string sMD5 = CalculHashFile(sFilePath);
				StreamWriter sw;
				sw = new StreamWriter(sFileManifestePath);
				sw.WriteLine(sMD5);
				sw.Close();
				return true;
			}
			catch(Exception){return false;}
		}

		public bool GenereManifesteMulti(string[] sFilePath, string sFileManifestePath)
		{
			try
			{
				string sMD5 = CalculHashFiles(sFilePath);
				if(sMD5 == "") {return false;}
				StreamWriter sw;
				sw = new StreamWriter(sFileManifestePath);
				sw.WriteLine(sMD5);
				sw.Close();
				return true;
			}
			catch(Exception){return false;}
		}

		/// <summary>
		/// Only the manifest's first line counts. An empty manifest reads as null and gives false,
		/// while a missing file or manifest throws.
		/// </summary>
		public bool VerifieIntegrite(string sFilePath, string sFileManifestePath)
		{
			StreamReader sr;
			string sCurMD5;
			sr = new StreamReader(sFileManifestePath);
			sCurMD5 = sr.ReadLine();
			sr.Close();
			if(sCurMD5 == CalculHashFile(sFilePath)) {return true;}
			else {return false;}
		}
	}
}
