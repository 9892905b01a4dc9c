// The project's tests: one per job of the main window, through the program's own classes as
// ClassPp joins them, then the rules those jobs rest on. They run in a copy of bin/ (tests/run).
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using commun;
using configuration;
using traitement;

[assembly: AssemblyProduct("preface")]

[TestFixture]
public class Tests
{
	/// <summary>
	/// Every path the tests build or check (preface.exe, magic.dll, export, log, sauvegarde, sys)
	/// starts from this folder, trimmed so that Dir + "/x" holds a single slash.
	/// </summary>
	static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');

	public static int Main(string[] args)
	{
		// Environment.Exit ends the process with the runner's result, so the return below is never
		// reached; it is there only because the method must return an int.
		Environment.Exit(NUnit.ConsoleRunner.Runner.Main(args));
		return 1;
	}

	static OConfig Conf() { return new OConfig(Dir + "/preface.exe"); }

	/// <summary>
	/// The name must be unique among the type's non-public instance methods, since GetMethod
	/// without parameter types throws AmbiguousMatchException when it is overloaded.
	/// </summary>
	static object Call(object o, string method, params object[] args)
	{
		// Unwrapping TargetInvocationException lets Assert.Throws<OException> see the exception
		// that the handler itself threw.
		try { return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args); }
		catch (TargetInvocationException e) { throw e.InnerException; }
	}

	static void Set(object o, string field, object value)
	{
		// Only fields declared on the runtime type are searched; private fields of a base class
		// are not found this way.
		o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
	}

	static object Get(object o, string field)
	{
		return o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// Calls a handler of the main window that opens modal windows: each message box is closed and
	// its text returned, any other modal window is handed to answer.
	static string Modal(Form pp, string handler, Action<Form> answer)
	{
		return Modal(delegate { Call(pp, handler, pp, EventArgs.Empty); }, answer);
	}

	static string Modal(Action run, Action<Form> answer)
	{
		// Texts of all message boxes closed during the run, each followed by a newline.
		string said = "";
		ArrayList answered = new ArrayList();
		// A WinForms timer ticks on the UI thread, and a modal dialog runs its own message loop,
		// so ticks keep firing while run() is blocked inside ShowDialog or MessageBox.Show.
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			// The open forms are copied first because closing a form inside the loop changes
			// Application.OpenForms.
			foreach (Form f in new ArrayList(Application.OpenForms))
				if (f.Modal && !answered.Contains(f))
				{
					// A form stays open for a while after Close or after answer sets its result;
					// remembering it keeps later ticks from handling it twice.
					answered.Add(f);
					// The message box form is recognised by its type name alone; callers pass null
					// for answer when only message boxes are expected.
					if (f.GetType().Name == "MessageBoxForm")
					{
						said += Get(f, "msgbox_text") + "\n";
						f.Close();
					}
					else
						answer(f);
				}
		};
		timer.Start();
		try { run(); }
		finally { timer.Dispose(); }
		return said;
	}

	// A header, two A records with their B, C and M records, and two faulty lines.
	static string Invoice(string name, params string[] lines)
	{
		string path = Path.Combine(Path.GetTempPath(), name);
		// Lines are joined with CRLF and the file ends with one; a second call with the same name
		// overwrites the file.
		File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
		return path;
	}

	/// <summary>
	/// Fields: "A" at 0, FINESS at 1–9, "1 " at 10–11, the 13-digit key at 12–24, then blanks,
	/// zeros and the birth date; those 55 characters are padded with 'x' to 136.
	/// </summary>
	static string A(string finess, string secu) { return ("A" + finess + "1 " + secu + new string(' ', 5) + "000000000" + new string(' ', 8) + "01011970").PadRight(136, 'x'); }

	static string GoodInvoice(string finess)
	{
		return Invoice(finess + ".rsf", "H".PadRight(59), A(finess, "1234567890123"), ("B" + finess).PadRight(110, '0'),
			("C" + finess).PadRight(110, '0'), A(finess, "2345678901234"), ("M" + finess).PadRight(104, '0'),
			"Cshort record", ("C" + finess + "{x}").PadRight(109, '0'));
	}

	static string[] Lines(ZipArchive zip, string name)
	{
		// TrimEnd drops the final newline, so no empty last element, and removing CR makes CRLF
		// and LF files split alike.
		return new StreamReader(zip.GetEntry(name).Open()).ReadToEnd().TrimEnd().Replace("\r", "").Split('\n');
	}

	// The main window after a successful launch on a good invoice of this FINESS.
	static Form AfterRun(string finess)
	{
		Form pp = new moduleRSF.ClassPp();
		// Setting the state and export path directly gives the window a finished run without
		// clicking Launch.
		Set(pp, "EtatTraitement", true);
		Set(pp, "sFicExp", Run(Conf(), GoodInvoice(finess), finess).sFicExp);
		return pp;
	}

	static OTraitement Run(OConfig conf, string file, string finess)
	{
		OTraitement tt = new OTraitement();
		tt.OConf = conf;
		tt.sFicEnt = file;
		// Folders are refreshed before processing and removed after, as the window does around one
		// launch.
		conf.RefreshDossiers();
		// Period "3" and year "2008" appear in every output name, such as
		// 750000003.2008.3.rsfa.zip.
		tt.TraitFacture(finess, "3", "2008");
		tt.Exportation();
		tt.GestionFic(true);
		tt.GestionSupprFic();
		conf.DeleteDossiers();
		return tt;
	}

	[Test]
	public void StartUpAcceptsTheInstalledFilesAndRefusesAChangedOne()
	{
		OConfig conf = Conf();
		conf.VerifDossiers();
		OTraitement tt = new OTraitement();
		conf.VerifSig(tt.CalcCtlVersion(conf));
		// The original bytes are kept so the finally block restores magic.dll for the tests that
		// follow.
		byte[] original = File.ReadAllBytes(Dir + "/magic.dll");
		try
		{
			// One appended byte is enough for VerifSig to refuse the installation.
			File.AppendAllText(Dir + "/magic.dll", "x");
			Assert.Throws<OException>(delegate { conf.VerifSig(tt.CalcCtlVersion(conf)); });
		}
		finally { File.WriteAllBytes(Dir + "/magic.dll", original); }
	}

	[Test]
	public void ChoosingTheFileSavesItsFiness()
	{
		IniFile ini = new IniFile(Conf().sFicIni);
		// The period label and year are written before the window reads the file's parameters.
		ini.IniWriteValue("Param", "PeriodeLib", "du 1er Avril au 30 Juin (T2)");
		ini.IniWriteValue("Param", "Annee", "2008");
		using (Form pp = new moduleRSF.ClassPp())
		{
			Call(pp, "RechParamFiness", GoodInvoice("920000002"));
			Assert.AreEqual("920000002", new IniFile(Conf().sFicIni).IniReadValue("Param", "Finess"));
			StringAssert.Contains("[920000002]", pp.Text);
			// A file holding only a header line is too short to yield a FINESS, so RechParamFiness
			// throws.
			File.WriteAllText(Path.GetTempPath() + "short.rsf", "H\r\n");
			Assert.Throws<OException>(delegate { Call(pp, "RechParamFiness", Path.GetTempPath() + "short.rsf"); });
		}
	}

	[Test]
	public void PeriodDialogOffersTheYearsAndPeriodsAndSavesTheChoice()
	{
		OGestionInterface gst = new OGestionInterface();
		gst.OConfCurr = Conf();
		using (frPeriode per = new frPeriode())
		{
			per.Owner = new Form();
			per.OCnfCur = gst.OConfCurr;
			per.OGstCur = gst;
			Call(per, "frPeriode_Load", per, EventArgs.Empty);
			ComboBox annee = (ComboBox)per.Controls["cbAnnee"], periode = (ComboBox)per.Controls["cbPeriode"];
			// Years run from 2007 to next year.
			Assert.AreEqual("2007", annee.Items[0]);
			Assert.AreEqual((DateTime.Now.Year + 1).ToString(), annee.Items[annee.Items.Count - 1]);
			Assert.AreEqual(13, periode.Items.Count);
			annee.SelectedIndex = 1;
			// Year index 1 is 2008 and period index 5 is saved as "6", labelled "(M6)".
			periode.SelectedIndex = 5;
			Call(per, "btOK_Click", per, EventArgs.Empty);
			Assert.AreEqual("6", gst.RenvoiVariableIni("Periode"));
			Assert.AreEqual("2008", gst.RenvoiVariableIni("Annee"));
			StringAssert.EndsWith("(M6)", gst.RenvoiVariableIni("PeriodeLib"));
			// With nothing chosen, the first period, whose label is saved, and not the test period.
			periode.SelectedIndex = -1;
			periode.Text = "";
			Call(per, "btOK_Click", per, EventArgs.Empty);
			Assert.AreEqual("1", gst.RenvoiVariableIni("Periode"));
			StringAssert.EndsWith("(M1)", gst.RenvoiVariableIni("PeriodeLib"));
		}
	}

	[Test]
	public void PeriodDialogRefusesTheFirstMonthsOf2007()
	{
		using (Form pp = new moduleRSF.ClassPp())
		{
			string said = Modal(pp, "mniPerTt_Click", delegate(Form per)
			{
				((ComboBox)per.Controls["cbAnnee"]).SelectedIndex = 0;
				((ComboBox)per.Controls["cbPeriode"]).SelectedIndex = 1;
				((Button)per.Controls["btOK"]).PerformClick();
			});
			StringAssert.Contains("Le traitement ne peut se faire pour cette période", said);
		}
	}

	[Test]
	public void ProcessingRunPseudonymisesBacksUpAndExports()
	{
		OTraitement tt = Run(Conf(), GoodInvoice("750000003"), "750000003");
		// The export path is built with backslashes, while the zip is opened below through forward
		// slashes.
		Assert.AreEqual(Dir + "\\export\\750000003.2008.3.rsfa.zip", tt.sFicExp);
		using (ZipArchive zip = ZipFile.OpenRead(Dir + "/export/750000003.2008.3.rsfa.zip"))
		{
			StringAssert.StartsWith("H", Lines(zip, "750000003.2008.3.rsfa")[0]);
			string[] ano = Lines(zip, "750000003.2008.3.ano-ace");
			StringAssert.DoesNotContain("1234567890123", string.Join("\n", ano));
			// No ano-ace line carries the key 1234567890123 in clear.
			Assert.AreEqual(3, ano.Length);
		}
		// The run leaves two zips for this FINESS and period in the backup folder.
		Assert.AreEqual(2, Directory.GetFiles(Dir + "/sauvegarde", "750000003.2008.3.*.zip").Length);
		string log = File.ReadAllText(Dir + "/log/750000003.2008.3.rsf.log.txt", System.Text.Encoding.Default);
		StringAssert.Contains("ligne n°7 [LONGUEUR INCORRECTE] :Cshort record", log);
		StringAssert.Contains("109 car trouvés, 110 car attendus] :C750000003{x}", log);
		StringAssert.DoesNotContain("TYPE INCONNU", File.ReadAllText(Dir + "/log/750000003.2008.3.fact.err.txt"));
	}

	[Test]
	public void PseudonymDependsOnTheKeyAloneAndAllLinesShareOnePrefix()
	{
		string a = A("750000006", "1234567890123");
		// The second A record repeats the first but ends in 'y' instead of 'x', so only its key is
		// shared; the fourth has another key.
		Run(Conf(), Invoice("750000006.rsf", "H".PadRight(59), a, a.Substring(0, 135) + "y", A("750000006", "2345678901234")), "750000006");
		using (ZipArchive zip = ZipFile.OpenRead(Dir + "/export/750000006.2008.3.rsfa.zip"))
		{
			string[] rsfa = Lines(zip, "750000006.2008.3.rsfa"), ano = Lines(zip, "750000006.2008.3.ano-ace");
			Assert.AreEqual(4, ano.Length);
			// Characters 9 to 29 hold the pseudonym: equal for the two records with the same key,
			// different for the other key.
			Assert.AreEqual(ano[1].Substring(9, 21), ano[2].Substring(9, 21));
			Assert.AreNotEqual(ano[1].Substring(9, 21), ano[3].Substring(9, 21));
			foreach (string line in ano)
				StringAssert.StartsWith(rsfa[rsfa.Length - 1].Substring(19, 9), line);
		}
	}

	[Test]
	public void ColourAndVersionComeFromTheSysFilesOrStayDefault()
	{
		OConfig conf = Conf();
		// These are the values of the installed sys files.
		Assert.AreEqual(System.Drawing.Color.FromArgb(236, 233, 216), conf.RecupBackGrdCfg());
		Assert.AreEqual("preface 4.0", conf.RenvoiVersionLogiciel());
		string xml = Dir + "/sys/preface.xml", cfg = Dir + "/sys/preface.cfg";
		string xmlText = File.ReadAllText(xml), cfgText = File.ReadAllText(cfg);
		try
		{
			// A red of 300 is out of the 0–255 range and the cfg is cut off, so both readings fail
			// with a message box.
			File.WriteAllText(xml, "<preface><background>300;0;0</background></preface>");
			File.WriteAllText(cfg, "<preface version=");
			System.Drawing.Color colour = System.Drawing.Color.Empty;
			string version = null;
			string said = Modal(delegate { colour = conf.RecupBackGrdCfg(); version = conf.RenvoiVersionLogiciel(); }, null);
			StringAssert.Contains("Initialisation des couleurs interrompue", said);
			StringAssert.Contains("Version de l'application indisponible", said);
			Assert.AreEqual(System.Drawing.SystemColors.Control.ToArgb(), colour.ToArgb());
			// Without a readable version, only "preface " with its trailing space is returned.
			Assert.AreEqual("preface ", version);
			File.Delete(xml);
			File.Delete(cfg);
			// These calls run outside Modal, so missing files must give the fallbacks without any
			// message box, or the test would block.
			Assert.AreEqual(System.Drawing.SystemColors.Control.ToArgb(), conf.RecupBackGrdCfg().ToArgb());
			Assert.AreEqual("preface ", conf.RenvoiVersionLogiciel());
		}
		finally
		{
			File.WriteAllText(xml, xmlText);
			File.WriteAllText(cfg, cfgText);
		}
	}

	[Test]
	public void AFileOfOnlyBadRecordsIsRefused()
	{
		OTraitement tt = new OTraitement();
		tt.OConf = Conf();
		// A short C line, an unknown record type Z and an 80-character C line: none is valid.
		tt.sFicEnt = Invoice("bad.rsf", "Cshort", "Z".PadRight(70, 'x'), "C".PadRight(80, '0'));
		tt.OConf.RefreshDossiers();
		OException e = Assert.Throws<OException>(delegate { tt.TraitFacture("750000001", "3", "2008"); });
		StringAssert.StartsWith("CONTROLE PRELIMINAIRE: Tous les enregistrements", e.Message);
	}

	[Test]
	public void ReportsOpenTheLogsOfTheLastRun()
	{
		// xdg-open, which OConfig.Ouvre calls, is replaced by a script that notes what it opens.
		string opened = Dir + "/opened.txt";
		Directory.CreateDirectory(Dir + "/path");
		// The script appends each path it is given, one per line, to opened.txt.
		File.WriteAllText(Dir + "/path/xdg-open", "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
		System.Diagnostics.Process.Start("chmod", "+x " + Dir + "/path/xdg-open").WaitForExit();
		// The script's folder goes first on PATH so it is found before any system xdg-open.
		Environment.SetEnvironmentVariable("PATH", Dir + "/path:" + Environment.GetEnvironmentVariable("PATH"));
		File.Delete(opened);
		IniFile ini = new IniFile(Conf().sFicIni);
		ini.IniWriteValue("Param", "PeriodeLib", "du 1er Janvier au 31 Mars (T1)");
		ini.IniWriteValue("Param", "Periode", "3");
		ini.IniWriteValue("Param", "Annee", "2008");
		using (Form pp = new moduleRSF.ClassPp())
		{
			// Before any launch, the report handler says the log was not generated.
			StringAssert.Contains("n'a pas été généré", Modal(pp, "mniLogTtPrel_Click", null));
			TextBox path = (TextBox)Get(pp, "ztPathRsf");
			path.Text = GoodInvoice("750000005");
			Call(pp, "RechParamFiness", path.Text);
			// The file is chosen and its parameters read as the window does before a launch can
			// run.
			Call(pp, "Initialise");
			StringAssert.Contains("Traitement terminé", Modal(pp, "btLanc_Click", null));
		}
		// The opener is started without waiting, so this loop polls for both paths for up to 50 ×
		// 100 ms, five seconds.
		for (int i = 0; i < 50 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++)
			System.Threading.Thread.Sleep(100);
		string logs = File.ReadAllText(opened);
		StringAssert.Contains("/log/750000005.2008.3.fact.err.txt", logs);
		StringAssert.Contains("/log/750000005.2008.3.rsf.log.txt", logs);
	}

	[Test]
	public void ExportCopiesTheFileButNotIntoTheInstallationFolder()
	{
		using (Form pp = new moduleRSF.ClassPp())
			StringAssert.Contains("il n'a pas été effectué de traitement valide", Modal(pp, "btExp_Click", null));
		using (Form pp = AfterRun("750000004"))
		{
			FolderBrowserDialog folder = (FolderBrowserDialog)Get(pp, "fbdSvExp");
			// Setting DialogResult closes the folder dialog as if OK had been pressed, keeping the
			// SelectedPath set below.
			Action<Form> ok = delegate(Form f) { f.DialogResult = DialogResult.OK; };
			folder.SelectedPath = Dir + "/export";
			// The export folder lies inside the installation folder Dir, so saving there is
			// refused.
			StringAssert.Contains("ne peut s'enregistrer dans le dossier d'installation", Modal(pp, "btExp_Click", ok));
			string copy = Path.GetTempPath() + "750000004.2008.3.rsfa.zip";
			File.Delete(copy);
			// GetTempPath ends with a slash; it is trimmed so the copy is expected at exactly the
			// path checked below.
			folder.SelectedPath = Path.GetTempPath().TrimEnd('/');
			StringAssert.Contains("L'export a réussi", Modal(pp, "btExp_Click", ok));
			Assert.IsTrue(File.Exists(copy));
		}
	}

	[Test]
	public void BasketWritesTheExportToEpopIni()
	{
		using (Form pp = AfterRun("750000001"))
		{
			// RepEpop points at the e-POP folder beside the test binaries, where the handler
			// writes epop.ini.
			new IniFile(Conf().sFicIni).IniWriteValue("Param", "RepEpop", Dir + "/e-POP");
			Call(pp, "btExpPan_Click", pp, EventArgs.Empty);
			// The [export] nomfic entry holds the same path as the window's export file.
			Assert.AreEqual(Get(pp, "sFicExp"), new IniFile(Dir + "/e-POP/epop.ini").IniReadValue("export", "nomfic"));
		}
	}

	[Test]
	public void ClosingUnmountsTheVirtualDisk()
	{
		using (Form pp = new moduleRSF.ClassPp())
		{
			// Mounting maps drive A:, so it reports a target before closing.
			new VirtualFoin().MountDiskFoin();
			Assert.AreNotEqual("", MapFolder.VolumeFunctions.DriveIsMappedTo("A:"));
			// The closing handler must remove the A: mapping, after which the drive reports an
			// empty target.
			Call(pp, "ClassPp_Closing", pp, new System.ComponentModel.CancelEventArgs());
			Assert.AreEqual("", MapFolder.VolumeFunctions.DriveIsMappedTo("A:"));
		}
	}

	[Test]
	public void IniFileReadsBackWhatItWrites()
	{
		// Two sections with the same key are kept apart, and an absent key reads as an empty
		// string.
		IniFile ini = new IniFile(Dir + "\\round.ini");
		ini.IniWriteValue("S", "k", "v1");
		ini.IniWriteValue("T", "k", "v2");
		Assert.AreEqual("v1", ini.IniReadValue("S", "k"));
		Assert.AreEqual("v2", ini.IniReadValue("T", "k"));
		Assert.AreEqual("", ini.IniReadValue("S", "absent"));
	}

	[Test]
	public void SignatureChangesWithAFileReadsALockedOneAndNoManifestForAMissingOne()
	{
		UtilPOP.ControlIntegrite ctl = new UtilPOP.ControlIntegrite();
		string f = Dir + "/sig.txt";
		File.WriteAllText(f, "a");
		string before = ctl.CalculVersion(new string[] { f });
		File.WriteAllText(f, "b");
		Assert.AreNotEqual(before, ctl.CalculVersion(new string[] { f }));
		// The file is held open with FileShare.Read; hashing it as part of a list still reads it
		// and gives a result as long as the single-file hash.
		using (new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.Read))
			Assert.AreEqual(ctl.CalculHashFile(f).Length, ctl.CalculHashFiles(new string[] { f }).Length);
		// Building a manifest for a missing file returns false.
		Assert.IsFalse(ctl.GenereManifesteMulti(new string[] { Dir + "/absent.txt" }, Dir + "/sig.mnf"));
	}

	[Test]
	public void AFailedBackupSignatureLeavesNoCopies()
	{
		OConfig conf = Conf();
		conf.RefreshDossiers();
		sauvegarde.OSauvegarde sauv = new sauvegarde.OSauvegarde();
		sauv.OConfCurr = conf;
		// Signing a backup that does not exist throws OException.
		Assert.Throws<OException>(delegate { sauv.CreaFicSignDatim(new string[] { Dir + "/absent.zip" }, new string[0]); });
		// After that failure no temp2 folder is left in the working folder.
		Assert.IsFalse(Directory.Exists(conf.sDirWks.Replace('\\', '/') + "/temp2"));
	}
}
