/*
 * Drives the WinForms windows on a separate STA thread: the main window's host grid, the progress
 * window that runs or cancels work, and the licence window. OnUiThread runs each body on its own
 * thread and rethrows any failure on the test thread, so assertion failures inside a window test
 * still fail the test. The licence test also removes and recreates the acceptance file, then
 * restores what was there before.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using odct.Settings;
using odct.View;
using Xunit;

namespace odct.Tests
{
    /// <summary>Needs a display: the README runs the tests under xvfb-run.</summary>
    [Collection("odct")]
    public class WindowTests
    {
        private static void OnUiThread(Action action)
        {
            // Any exception is captured and rethrown after Join, which keeps its original stack
            // trace and makes it reach xUnit.
            ExceptionDispatchInfo failure = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
            });
            // WinForms windows need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null) failure.Throw();
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls. Single throws unless exactly one control has that name.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void TheMainWindowShowsTheRowsOfItsHostsFile()
        {
            string hosts = Path.Combine(StandInFixture.Folder, "hosts.tsv");
            // The second row has empty user and password fields and is still expected to be
            // listed.
            File.WriteAllText(hosts, "127.0.0.2\tadmin\tstand-in\n127.0.0.10\t\t\n");
            OnUiThread(() =>
            {
                using (MainWindow window = new MainWindow(hosts, Path.Combine(StandInFixture.Folder, "out.zip")))
                {
                    window.Show();
                    DataGridView grid = Find<DataGridView>(window, "ControllerDataGrid");
                    Assert.Equal(new[] { "127.0.0.2", "127.0.0.10" }, window.Credentials.Select(c => c.Server));
                    Assert.Equal("127.0.0.10", grid.Rows[1].Cells["HostnameColumn"].Value);
                    // Start waits for a test of the hosts.
                    Assert.False(Find<Button>(window, "StartButton").Enabled);
                }
            });
        }

        [Fact]
        public void MessageProgressRunsACollectionAndClosesWhenItEnds()
        {
            string target = Path.Combine(StandInFixture.Folder, "window.zip");
            OnUiThread(() =>
            {
                MessageProgress progress = new MessageProgress();
                Messenger messenger = new MessageRepeater(new Messenger[] { progress, new PayloadLogger(Collector.GetTempPath(target)) });
                progress.SetWork(state => new Collector(messenger, new CollectorOptions { AutoCollectHaPartner = true, AppCountersRequested = "trt" })
                    .Collect(new[] { StandInFixture.Host("127.0.0.2") }, target, Collector.GetTempPath(target)));
                bool cancelled = false;
                progress.InitAndShow(744, state => cancelled = true);
                // The cancel callback must not run when the work ends normally.
                Assert.False(cancelled);
            });
            // Cleanup happens after the UI thread has joined, and the zip is then read with no
            // message text.
            odct.Clusters.CmaplWrapper.CleanupDlls();
            new TempFolder().Cleanup();
            // filer-b's entry appears because auto-collect brings in the partner.
            Assert.Contains("700000112202/configuration/system-get-info.xml", new CollectedPayload(target, "").Entries.Keys);
        }

        [Fact]
        public void CancelStopsTheWorkAndClosesTheProgressWindow()
        {
            bool cancelled = false, finished = false;
            OnUiThread(() =>
            {
                MessageProgress progress = new MessageProgress();
                // The work would take 30 seconds. finished stays false when cancelling ends the
                // wait first.
                progress.SetWork(state => { Thread.Sleep(30000); finished = true; });
                // A WinForms timer ticks on the UI thread. It stops itself in its first tick, so
                // the button is clicked only once.
                System.Windows.Forms.Timer click = new System.Windows.Forms.Timer { Interval = 500 };
                click.Tick += (sender, e) =>
                {
                    click.Stop();
                    ((Button)Application.OpenForms.Cast<Form>().Last().Controls[0].Controls[2]).PerformClick();
                };
                click.Start();
                progress.InitAndShow(1, state => cancelled = true);
            });
            // The cancel callback ran, and the test expects the sleeping work not to have
            // finished.
            Assert.True(cancelled);
            Assert.False(finished);
        }

        [Fact]
        public void TheLicenceIsAgreedBeforeContinuingAndItsAcceptanceIsRemembered()
        {
            OnUiThread(() =>
            {
                using (LicenseAgreementWindow window = new LicenseAgreementWindow())
                {
                    window.Show();
                    Button continueButton = Find<Button>(window, "ContinueButton");
                    // Continue stays disabled until the agree box is ticked.
                    Assert.False(continueButton.Enabled);
                    Find<CheckBox>(window, "AgreeCheckBox").Checked = true;
                    Assert.True(continueButton.Enabled);
                }
            });

            string acceptance = Program.getEulaFile();
            // Saves any existing acceptance so the finally block can put it back, or delete the
            // new file if none existed.
            string before = File.Exists(acceptance) ? File.ReadAllText(acceptance) : null;
            try
            {
                File.Delete(acceptance);
                Assert.False(Program.eulaAcceptanceIsFound());
                Program.setEulaAcceptanceToTrue();
                Assert.True(Program.eulaAcceptanceIsFound());
            }
            finally
            {
                if (before == null) File.Delete(acceptance);
                else File.WriteAllText(acceptance, before);
            }
        }
    }
}
