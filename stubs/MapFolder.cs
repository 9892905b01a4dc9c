// Stand-in for the MapFolder library (VolumeFunctions), which maps a folder to a virtual
// Windows drive. No drive letters exist here: a mapping is a symbolic link named after the
// drive in the user's application data folder (dosdevices/a: -> folder), so the drive path
// reaches the mapped folder and the mapping lasts until it is unmapped.
using System;
using System.IO;
using Mono.Unix;

namespace MapFolder
{
	public class VolumeFunctions
	{
		static string LienLecteur(string sLecteur)
		{
			string sDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "dosdevices");
			Directory.CreateDirectory(sDir);
			return Path.Combine(sDir, sLecteur.ToLower());
		}

		public static bool MapFolderToDrive(string sLecteur, string sDossier)
		{
			UnixSymbolicLinkInfo lien = new UnixSymbolicLinkInfo(LienLecteur(sLecteur));
			if (lien.Exists) return false;
			lien.CreateSymbolicLinkTo(sDossier.Replace('\\', '/'));
			return true;
		}

		public static void UnmapFolderFromDrive(string sLecteur, string sDossier)
		{
			UnixSymbolicLinkInfo lien = new UnixSymbolicLinkInfo(LienLecteur(sLecteur));
			if (lien.Exists) lien.Delete();
		}

		public static string DriveIsMappedTo(string sLecteur)
		{
			UnixSymbolicLinkInfo lien = new UnixSymbolicLinkInfo(LienLecteur(sLecteur));
			return lien.Exists ? lien.ContentsPath : String.Empty;
		}
	}
}
