using System;
using System.Diagnostics;
using System.IO;
using odct.Settings;
using Xunit;

namespace odct.Tests
{
    [Collection("odct")]
    public class ProgramTests
    {
        [Fact]
        public void UsageIsPrintedOnTheConsole()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "odct.exe") + "\" --help")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = StandInFixture.Folder
            };
            using (Process odct = Process.Start(start))
            {
                // Standard output is read to its end before WaitForExit; otherwise a full pipe
                // would leave both processes waiting.
                string output = odct.StandardOutput.ReadToEnd();
                odct.WaitForExit();
                Assert.Equal(0, odct.ExitCode);
                Assert.Contains("usage: ", output);
                Assert.Contains("\t-hosts <csv/tsv-file>\tPath to delimited text file of: host-or-ip,username,password", output);
            }
        }

        [Fact]
        public void TheExpiredVersionIsReportedWithItsDateAndDownloadAddress()
        {
            MessageKeeper keeper = new MessageKeeper();
            Assert.False(new ProgramVersionValidator(keeper).CheckEverything());
            // ToLongDateString follows the current culture, so the expected text is built the same
            // way as the message.
            Assert.Contains(string.Format("Error - This version of ODCT expired on {0}.", new DateTime(2016, 12, 31).ToLongDateString()), keeper.GetMessages());
            Assert.Contains("Please download the latest version from https://tools.example/noauth/odct/", keeper.GetMessages());
        }

        [Fact]
        public void AVersionBelowTheVersionFilesMinimumStops()
        {
            string versionFile = Path.Combine(StandInFixture.Folder, "version.xml");
            File.WriteAllText(versionFile, "<xml><version><min>9.1.0.0</min><latest>9.2.0.0</latest></version></xml>");
            // OdctSettings.Instance is shared by the whole collection, so the override is cleared
            // in finally even when an assertion fails.
            OdctSettings.Instance.SetValue("Debug", "VersionUriOverride", versionFile);
            try
            {
                MessageKeeper keeper = new MessageKeeper();
                Assert.False(new ProgramVersionValidator(keeper).CheckVersion());
                // Carriage returns are removed so the match holds whichever line ending the
                // messages use.
                Assert.Contains("A newer ODCT version is present: \n9.1.0.0.\nPlease download it from https://tools.example/noauth/odct/", keeper.GetMessages().Replace("\r", ""));
            }
            finally
            {
                OdctSettings.Instance.SetValue("Debug", "VersionUriOverride", null);
            }
        }
    }
}
