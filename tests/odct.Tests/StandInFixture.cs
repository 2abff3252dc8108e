using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using odct;
using odct.Clusters;
using odct.Settings;
using StorageSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace odct.Tests
{
    /// <summary>
    /// The tests share odct's statics (settings, temp folder, progress), so they run one at a time,
    /// against the stand-in storage systems of stubs/ (port 80: run as root).
    /// </summary>
    [CollectionDefinition("odct")]
    public class OdctCollection : ICollectionFixture<StandInFixture> { }

    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// A fresh folder name for each test run, shared by every test through this static.
        /// </summary>
        public static string Folder = Path.Combine(Path.GetTempPath(), "odct-tests-" + Guid.NewGuid().ToString("N"));
        private readonly StandIn standIn;

        public StandInFixture()
        {
            // The folder must exist before the settings file inside it is initialised.
            Directory.CreateDirectory(Folder);
            OdctSettings.InitializeInstance(Path.Combine(Folder, "odct-settings.xml"));
            standIn = StandIn.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "systems"));
        }

        public void Dispose()
        {
            standIn.Stop();
            // Deleted recursively, which also removes the zips and hosts files that the tests
            // wrote.
            Directory.Delete(Folder, true);
        }

        /// <summary>The start of the stand-in's archive written that many hours before this hour.</summary>
        public static DateTime ArchiveStart(int hoursAgo)
        {
            DateTime now = DateTime.UtcNow;
            // Truncates the current UTC time to the hour and steps back. At 14:37 UTC,
            // ArchiveStart(2) gives 12:00 UTC of the same day.
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc).AddHours(-hoursAgo);
        }

        public static Credentials Host(string server, string password = "stand-in")
        {
            return new Credentials(server, "admin", password);
        }

        /// <summary>
        /// Collects as the command line does behind the expiry check, and ends as it does.
        /// </summary>
        public static CollectedPayload Collect(ICollectorOptions options, params Credentials[] creds)
        {
            // A new GUID for each call keeps zips from different collections apart inside the
            // shared folder.
            string target = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".zip");
            string temp = Collector.GetTempPath(target);
            MessageKeeper keeper = new MessageKeeper();
            // Messages go to the keeper for the returned text, to the console at warning level,
            // and to a PayloadLogger in the temp path.
            Messenger messenger = new MessageRepeater(new Messenger[] {
                keeper, new ConsoleUI(messageLevels.warning), new PayloadLogger(temp) });
            new Collector(messenger, options).Collect(creds, target, temp);
            // Cleanup runs after the collection ends, as at the end of a command-line run.
            CmaplWrapper.CleanupDlls();
            new TempFolder().Cleanup();
            return new CollectedPayload(target, keeper.GetMessages());
        }
    }

    public class CollectedPayload
    {
        public readonly Dictionary<string, string> Entries = new Dictionary<string, string>();
        public readonly string Messages;

        public CollectedPayload(string zipPath, string messages)
        {
            Messages = messages;
            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                // Directory entries are skipped; each file entry is read fully into memory and
                // decoded as UTF-8.
                foreach (ZipEntry entry in zip.Entries.Where(e => !e.IsDirectory))
                {
                    MemoryStream content = new MemoryStream();
                    entry.Extract(content);
                    Entries[entry.FileName] = System.Text.Encoding.UTF8.GetString(content.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when no entry has that name.
        /// </summary>
        public string this[string name] { get { return Entries[name]; } }

        public string[] Names(string prefix)
        {
            // Sorted, so tests can compare results independently of the order of entries in the
            // zip.
            return Entries.Keys.Where(name => name.StartsWith(prefix)).OrderBy(name => name).ToArray();
        }
    }
}
