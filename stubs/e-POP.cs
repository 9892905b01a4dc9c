// Stand-in for the e-POP sending tool that the main window starts: it reads the file name that
// the program wrote to epop.ini ([export] nomfic) beside it, reports it and adds it to its
// basket (panier.txt in the same folder).
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

class EPop
{
	[DllImport("kernel32")]
	static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

	static int Main()
	{
		// Started by a path with backslashes, the base directory stops at the last slash.
		string sDir = Path.GetDirectoryName(typeof(EPop).Assembly.Location.Replace('\\', '/'));
		StringBuilder sFichier = new StringBuilder(1024);
		GetPrivateProfileString("export", "nomfic", "", sFichier, 1024, Path.Combine(sDir, "epop.ini"));
		if (sFichier.Length == 0 || !File.Exists(sFichier.ToString()))
		{
			Console.WriteLine("e-POP : aucun fichier d'export valide dans epop.ini ({0})", sFichier);
			return 1;
		}
		File.AppendAllText(Path.Combine(sDir, "panier.txt"), sFichier + Environment.NewLine);
		Console.WriteLine("e-POP : fichier ajouté au panier : {0}", sFichier);
		return 0;
	}
}
