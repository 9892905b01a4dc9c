using System.Runtime.InteropServices;

namespace commun
{
	/// <summary>
	/// Summary description for ZipLib.
	/// </summary>
	public class ZipLib64
	{
		public ZipLib64()
		{
		}

		/// <summary>
		/// Zipper(Avec583) un dossier, methode ZipLib64
		/// </summary>
		/// <param name="Folder2Zip">Le dossier à zipper</param>
		/// <param name="ZipFileName">Le nom du fichier zip de resultat</param>
		[ DllImport( "ZipLib64.dll", CallingConvention = CallingConvention.StdCall ) ]
		static extern private void ZipFolder(
			string Folder2Zip,
			string ZipFileName,
			int VolumeSize
			);

		/// <summary>
		/// Volume size 41943040 bytes is 40 MB; larger output produces split volumes.
		/// </summary>
		public static void ArchiverDossier(string Folder2Zip, string ZipFileName)
		{
			ZipFolder(Folder2Zip, ZipFileName, 41943040);
		}
	}
}
