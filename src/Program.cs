/*
 * Entry point that chooses, from flags in args, between help text, an unattended command-line run
 * and a windowed run. Settings load first, from the -settings file when it exists, because every
 * path reads OdctSettings.Instance. The command-line path sets the static outputPath and
 * messenger, checks licence acceptance and the program version, then either verifies each host or
 * hands all of them to Collector, and finally removes temporary DLLs and folders. The windowed
 * path runs on its own STA thread and leaves host entry to MainWindow. Flags match only by exact,
 * case-sensitive token.
 */
using odct.Clusters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using odct.Settings;
using odct.View;

namespace odct
{
    public class Program
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        /// <summary>
        /// These exit codes are passed to Environment.Exit when the licence dialog or the
        /// data-entry dialog is not accepted.
        /// </summary>
        public const int EXIT_DECLINED_LICENSE = 1;
        public const int EXIT_CANCELED_UI = 2;

        /// <summary>
        /// This is null until RunFromCommandLine sets it, and GetTargetArchiveFilePath falls back
        /// to the settings target path while it is null.
        /// </summary>
        static string outputPath = null;

        delegate void MessageAction(string title, string message);

        /// <summary>
        /// Only the command-line path sets this, and VerifyAll and getHostDefinitionsFromFile read
        /// it.
        /// </summary>
        private static Messenger messenger;

        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int pid);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [MTAThread]
        public static void Main(string[] args)
        {
            OdctSettings.InitializeInstance(getSettingsFile(args));

            if (HasHelpFlag(args))
            { 
                // A pid of -1 attaches to the parent process's console so output reaches the
                // launching shell; without one, a new console is opened.
                if (!AttachConsole(-1))
                {
                    AllocConsole(); // probably invoked from App Runner
                }
                DisplayHelp();
            }
            else if (UserPassedArgsToRunFromCommandLine(args))
            {
                if (!AttachConsole(-1))
                {
                    AllocConsole(); // probably invoked from App Runner
                }
                RunFromCommandLine(args);
            }
            else
            {
                // Main runs as MTA, but WinForms dialogs need an STA thread. This foreground
                // thread keeps the process alive after Main returns.
                ThreadStart threadStart = delegate { RunFromUserInterface(args); };
                Thread thread = new Thread(threadStart);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        public static bool UserPassedArgsToRunFromCommandLine(string[] args)
        {
            // Only the presence of the flags is checked. Example: "-hosts h.tsv -out x.zip" runs
            // from the command line, and adding "-gui" switches to the GUI.
            return hasArgFlag("-hosts", args) && hasArgFlag("-out", args) && !hasArgFlag("-gui", args);
        }

        public static void RunFromCommandLine(string[] args)
        {
            // This must come first because creating PayloadLogger calls GetTargetTempPath, which
            // reads outputPath.
            outputPath = getOutputPath(args);
            messenger = new MessageRepeater(new Messenger[] {
                new ConsoleUI(messageLevels.debug),
                new PayloadLogger(GetTargetTempPath())
            });
            // On the command line the dialog still appears unless -a is passed or the acceptance
            // file already exists.
            ShowLicenseAgreementDialogAndExitIfDeclined(args);
            ProgramVersionValidator validator = new ProgramVersionValidator(messenger);
            if (!validator.CheckEverything())
            {
                // A validation failure skips collection, but the cleanup below still runs.
                messenger.closeMessenger();
            }
            else
            {
                string hostDefinitionsFile = getHostDefinitionsFile(args);
                // If -hosts names a file that does not exist, getHostDefinitionsFile returns null
                // and the hosts come from settings even though the flag was given.
                ICollection<Credentials> creds =
                    hostDefinitionsFile != null ?
                    getHostDefinitionsFromFile(hostDefinitionsFile) :
                    OdctSettings.Instance.GetHostConnections();

                if (hasArgFlag("-verify", args))
                {
                    VerifyAll(creds);
                }
                else
                {
                    Collector collector = new Collector(messenger, OdctSettings.Instance);
                    collector.Collect(creds, GetTargetArchiveFilePath(), GetTargetTempPath());
                }
            }
            CmaplWrapper.CleanupDlls();
            new TempFolder().Cleanup();
        }

        public static void VerifyAll(ICollection<Credentials> creds)
        {
            // Keyed by server, so a host listed twice shows only its last result in the summary.
            Dictionary<string, string> lastVerify = new Dictionary<string, string>();
            foreach (Credentials cred in creds)
            {
                messenger.sendInfo("Program.VerifyAll() started.");
                VerifyResults vr = cred.Verify(messenger);
                vr.logResults(messenger, "Program", cred.Server);
                // This reads the property that Verify has just stored on the same Credentials.
                lastVerify[cred.Server] = cred.verifyResults.resultDescription;
            }
            
            messenger.sendInfo("Summary of Filers Processed:");
            messenger.sendInfo("-----------------------------");
            foreach (KeyValuePair<string, string> kv in lastVerify)
            {
                messenger.sendInfo(string.Format("Filer {0}: {1}", kv.Key, kv.Value));
            }
            messenger.closeMessenger();
        }

        public static void RunFromUserInterface(string[] args)
        {
            // Both calls must run before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ShowLicenseAgreementDialogAndExitIfDeclined(args);
            ProgramVersionValidator validator = new ProgramVersionValidator();
            if (!validator.CheckEverything())
            {
                // validation failure encountered above
            }
            else
            {
                ShowDataEntryDialogAndExitIfCanceled(args);
            }
        }

        public static void ShowLicenseAgreementDialogAndExitIfDeclined(string[] args)
        {
            // With -a the check is skipped and no acceptance file is written.
            if (hasArgFlag("-a", args))
            {
                return; // accept eula with argument flag
            }

            if (!eulaAcceptanceIsFound())
            {
                LicenseAgreementWindow window = new LicenseAgreementWindow();
                DialogResult windowDialogResult = window.ShowDialog();
                if (windowDialogResult != DialogResult.OK)
                {
                    // The process ends here with code 1, and nothing after this runs.
                    Environment.Exit(EXIT_DECLINED_LICENSE);
                }
                // Writing the file lets later runs skip the dialog.
                setEulaAcceptanceToTrue();
            }
        }

        public static void setEulaAcceptanceToTrue()
        {
            File.WriteAllText(getEulaFile(), "OK");
        }

        public static string getEulaPath()
        {
            string eulaPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Exampleco");

            // The folder is created here so that File.WriteAllText in setEulaAcceptanceToTrue does
            // not fail on a missing directory.
            if (!Directory.Exists(eulaPath))
            {
                Directory.CreateDirectory(eulaPath);
            }

            return eulaPath;
        }

        public static string getEulaFile()
        {
            return Path.Combine(getEulaPath(), "OnsiteDataCollection_EULA.txt");
        }

        public static bool eulaAcceptanceIsFound()
        {
            bool returnMe = false;
            try
            {
                string eulaLines = File.ReadAllText(getEulaFile());
                // The comparison is exact: a file holding "OK" followed by a newline is not
                // accepted.
                if ("OK".Equals(eulaLines))
                {
                    returnMe = true;
                }
            }
            catch (Exception)
            {
                // A missing or unreadable file counts as not accepted, so the dialog is shown.
                returnMe = false;
            }
            return returnMe;
        }

        public static void ShowDataEntryDialogAndExitIfCanceled(string[] args)
        {
            string hostDefinitionsFile = getHostDefinitionsFile(args);
            // This local hides the static outputPath, which stays null on the GUI path.
            string outputPath = getOutputPath(args);

            MainWindow window = new MainWindow(hostDefinitionsFile, outputPath);
            DialogResult result = window.ShowDialog();
            if (result != DialogResult.OK)
            {
                Environment.Exit(EXIT_CANCELED_UI);
            }
        }

        public static bool hasArgFlag(string argFlag, string[] args)
        {
            for (int index = 0; index < args.Length; index++)
            {
                // Matching is ordinal and case-sensitive, so "-Hosts" does not count as "-hosts".
                if (argFlag.Equals(args[index]))
                {
                    return true;
                }
            }
            return false;
        }

        public static string getArgValue(string argKey, string[] args)
        {
            for (int index = 0; index < args.Length; index++)
            {
                if (argKey.Equals(args[index]))
                {
                    // A flag in the last position yields nothing. Example: {"-out"} returns null,
                    // while {"-out", "-a"} returns "-a" even though it is another flag.
                    if (args.Length > index + 1)
                    {
                        return args[index + 1];
                    }
                }
            }
            return null;
        }

        public static string getMustPreExistFilePathArgValue(string argKey, string[] args)
        {
            string arg = getArgValue(argKey, args);
            // File.Exists returns false for null, so a missing flag and a missing file both give
            // null.
            if (!File.Exists(arg))
            {
                return null;
            }
            return arg;
        }

        public static string getHostDefinitionsFile(string[] args)
        {
            return getMustPreExistFilePathArgValue("-hosts", args);
        }

        public static string getOutputPath(string[] args)
        {
            return getArgValue("-out", args);
        }

        public static string getSettingsFile(string[] args)
        {
            return getMustPreExistFilePathArgValue("-settings", args);
        }

        public static bool HasHelpFlag(string[] args)
        {
            return hasArgFlag("--help", args) || hasArgFlag("-help", args) || hasArgFlag("-?", args);
        }

        public static void DisplayHelp()
        {
            //        1         2         3         4         5         6         7
            // 1234567890123456789012345678901234567890123456789012345678901234567890123456789
            Console.WriteLine("Exampleco Onsite Data Collector Tool v1.0.0");
            Console.WriteLine("usage: ");
            Console.WriteLine("\t<missing -hosts -out>\tRun GUI");
            Console.WriteLine("\t-gui <other arguments>\tForce GUI to run");
            Console.WriteLine("\t-a\t\t\tAccept and bypass EULA dialog");
            Console.WriteLine("\t-hosts <csv/tsv-file>\tPath to delimited text file of: host-or-ip,username,password");
            Console.WriteLine("\t\t\t\tWhen running from the command line the hosts file MUST be tab separated (tsv)");
            Console.WriteLine("\t-out <output-zip>\tPath to output payload");
            Console.WriteLine("\t-settings <xml>\t\tPath to XML file with advanced options");
            Console.WriteLine("\t-verify\t\t\tVerify connection credentials only and exit");
            Console.WriteLine();
            Console.WriteLine("example: odct -hosts .\\filer-hosts-list.tsv");
            Console.WriteLine("example: odct -settings .\\advanced.xml -hosts .\\filer-hosts-list.tsv");
        }

        static ICollection<Credentials> getHostDefinitionsFromFile(String hostDefinitionsFilename)
        {
            List<Credentials> credentials = new List<Credentials>();
            using (StreamReader sr = new StreamReader(hostDefinitionsFilename))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Each line is split on tabs, as the help text requires, and a blank line
                    // throws because it has fewer than three fields.
                    Credentials cred = new Credentials(line, '\t');
                    cred.messenger = messenger;
                    credentials.Add(cred);
                    line = sr.ReadLine();
                }
            }
            return credentials;
        }
        public static string GetTargetTempPath()
        {
            // The temp path is derived from the archive path, so it follows outputPath or the
            // settings.
            return Collector.GetTempPath(Program.GetTargetArchiveFilePath());
        }
        public static string GetTargetArchiveFilePath()
        {
            string archiveFilePath = outputPath ?? OdctSettings.Instance.GetTargetPath();
            // A path without an extension is treated as a folder. Example: "C:\out" becomes
            // "C:\out\odct-payload.zip" and "C:\out\run.zip" is kept as is, but a folder named
            // "C:\out.v2" counts as having an extension and is used as the file path.
            if (!Path.HasExtension(archiveFilePath))
            {
                return Path.Combine(archiveFilePath, "odct-payload.zip");
            }
            else
            {
                return archiveFilePath;
            }
        }
    }
}
