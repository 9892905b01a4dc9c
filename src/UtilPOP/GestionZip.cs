/*
 * Uses the AxXceedZip control to zip a list of files into one archive, split into volumes or not,
 * and to unzip an archive into a folder; it also has helpers to delete and create folders. Each
 * zip method builds a new control and calls CreateControl before setting properties. It disposes
 * the control on both outcomes and returns false when the result is not success.
 */
namespace UtilPOP
{
	/// <summary>
	/// Summary description for GestionZip.
	/// </summary>
	public class GestionZip
	{
		public bool ZipFolder(string[] sFilesPath, string sFileOut)
		{
			AxXceedZipLib.AxXceedZip OZip = new AxXceedZipLib.AxXceedZip();
			OZip.CreateControl();
			// Entries are stored without their folder paths.
			OZip.PreservePaths = false;
			OZip.ZipFilename = sFileOut;
			for(int i=0; i<sFilesPath.Length; i++)
			{
				OZip.AddFilesToProcess(sFilesPath[i]);
			}
			XceedZipLib.xcdError retour = OZip.Zip();
			if(retour != XceedZipLib.xcdError.xcdSuccess)
			{
				OZip.Dispose();
				return false;
			}
			OZip.Dispose();
			return true;
		}

		public bool ZipFolderMP(string[] sFilesPath, string sFileOut)
		{
			/// Découpage en volume 10Mo
			AxXceedZipLib.AxXceedZip OZip = new AxXceedZipLib.AxXceedZip();
			OZip.CreateControl();
			// 10 * 1024 * 1024 = 10,485,760 bytes per volume.
			OZip.SplitSize = 10 * 1024 * 1024;
			OZip.PreservePaths = false;
			OZip.ZipFilename = sFileOut;
			for(int i=0; i<sFilesPath.Length; i++)
			{
				OZip.AddFilesToProcess(sFilesPath[i]);
			}
			XceedZipLib.xcdError retour = OZip.Zip();
			if(retour != XceedZipLib.xcdError.xcdSuccess)
			{
				OZip.Dispose();
				return false;
			}
			OZip.Dispose();
			return true;
		}

		public bool UnZipToFolder(string sFilePath, string sFolder)
		{
			AxXceedZipLib.AxXceedZip OZip = new AxXceedZipLib.AxXceedZip();
			OZip.CreateControl();
			OZip.FilesToProcess = "";
			OZip.PreservePaths = false;
			OZip.ZipFilename = sFilePath;
			OZip.UnzipToFolder = sFolder;
			XceedZipLib.xcdError retour = OZip.Unzip();
			if(retour != XceedZipLib.xcdError.xcdSuccess)
			{
				OZip.Dispose();
				return false;
			}
			OZip.Dispose();
			return true;
		}

        /// <summary>
        /// A folder that is already gone counts as success. Only a SecurityException returns false;
        /// other errors, such as an IOException, propagate.
        /// </summary>
        public bool DeleteFolder(string sFolderPath)
		{
			try
			{
				System.IO.Directory.Delete(sFolderPath, true);
			}
			catch(System.IO.DirectoryNotFoundException)
			{
			}
			catch(System.Security.SecurityException)
			{
				return false;		
			}
			return true;
		}

		/// <summary>
		/// A missing drive or path, or a SecurityException, returns false; other IO errors
		/// propagate.
		/// </summary>
		public bool CreateFolder(string sFolderPath)
		{
			try
			{
				System.IO.Directory.CreateDirectory(sFolderPath);
			}
			catch(System.IO.DirectoryNotFoundException)
			{
				return false;
			}
			catch(System.Security.SecurityException)
			{
				return false;		
			}
			return true;
		}
	}
}
