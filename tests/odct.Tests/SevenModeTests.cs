using System;
using System.IO;
using System.Linq;
using System.Reflection;
using odct.Settings;
using StorageSystem;
using Xunit;

namespace odct.Tests
{
    [Collection("odct")]
    public class SevenModeTests
    {
        /// <summary>
        /// Builds the zip entry name of an hourly counters file as
        /// serial/counters/yyyy-MM-dd/object/hour_HH.csv. Argument {1} supplies both the date
        /// folder and the hour, so an hour of 14:00 gives a file named hour_14.csv.
        /// </summary>
        private static string CountersOf(string serial, string objectName, DateTime hour)
        {
            return string.Format("{0}/counters/{1:yyyy-MM-dd}/{2}/hour_{1:HH}.csv", serial, hour, objectName);
        }

        [Fact]
        public void CollectsTheHaPairWithItsCountersFromItsFirstSystem()
        {
            CollectedPayload payload = StandInFixture.Collect(OdctSettings.Instance, StandInFixture.Host("127.0.0.2"));

            Assert.Contains("odct-log.txt", payload.Entries.Keys);
            foreach (string serial in new[] { "700000112201", "700000112202" })
            {
                string[] sections = payload.Names(serial + "/configuration/");
                // Each filer of the pair must yield exactly 29 configuration entries, so adding or
                // removing a collected section changes this count.
                Assert.Equal(29, sections.Length);
                Assert.Contains(serial + "/configuration/system-cli-sysconfig-a.xml", sections);
                Assert.Contains(serial + "/configuration/volume-options-list-info-vol1.xml", sections);
                Assert.Contains(serial + "/configuration/license-v2-list-info.xml", sections);
                Assert.Contains("<system-serial-number>" + serial + "</system-serial-number>", payload[serial + "/configuration/system-get-info.xml"]);
                // Two archives are older than an hour; the one begun ten minutes ago is left out.
                Assert.Equal(8, payload.Names(serial + "/counters/").Length);
                // Exactly one diagnostics entry per filer.
                Assert.Single(payload.Names(serial + "/diagnostics/"));
            }
            // filer-a's lookup of its partner's name must return the partner's address.
            Assert.Contains("<ip-address>127.0.0.3</ip-address>", payload["700000112201/configuration/net-resolve-filer-b.xml"]);

            // Trim drops the trailing newline, so Split gives no empty last row. The three rows
            // are a header, a row beginning 131072 and the sample row.
            string[] rows = payload[CountersOf("700000112201", "system", StandInFixture.ArchiveStart(2))].Trim().Split('\n');
            Assert.Equal(3, rows.Length);
            Assert.StartsWith("instanceFlag,TIMESTAMP,msecs_since_boot,instance_num,system:system_model,", rows[0]);
            Assert.StartsWith("131072,", rows[1]);
            Assert.Contains(",FAS3250,", rows[1]);
            // nfs_ops, counter 7 of the hourly sample (the fifth record) of the only instance
            Assert.Equal("501070", rows[2].Split(',')[10]);

            string manifest = payload["manifest.json"];
            // The manifest is matched as exact text with a newline between fields. Any change to
            // field order, field names or line layout makes this assertion fail.
            Assert.Contains("\"700000112201\":{\n\"collected\":true,\n\"system-id\":\"0151700201\",\n\"system-name\":\"filer-a\",\n\"system-model\":\"FAS3250\",\n\"system-version\":\"8.2.4 7-Mode\",\n\"address\":\"127.0.0.2\",\n\"partner-name\":\"filer-b\",\n\"partner-system-id\":\"0151700202\",\n\"partner-address\":\"127.0.0.3\"", manifest);
            Assert.Contains("\"700000112202\":{\n\"collected\":true,", manifest);
            // No host in this run may be recorded as uncollected.
            Assert.DoesNotContain("\"collected\":false", manifest);

            Assert.Contains("Info - 127.0.0.2 : Configuration collected successfully with credentials provided.", payload.Messages);
            Assert.Contains("Info - 127.0.0.3 : Configuration collected successfully with credentials provided.", payload.Messages);
            // The progress message must report four files in total.
            Assert.Matches("processed file [0-9]+ of 4 files", payload.Messages);
        }

        [Fact]
        public void MistakesInTheHostsListAreReportedAndTheRestIsCollected()
        {
            CollectorOptions noCounters = new CollectorOptions { AutoCollectHaPartner = true, AppCountersRequested = "" };
            CollectedPayload payload = StandInFixture.Collect(noCounters,
                StandInFixture.Host("127.0.0.2"), StandInFixture.Host("127.0.0.2"), StandInFixture.Host("127.0.0.3", "wrong"),
                StandInFixture.Host("127.0.0.9"), StandInFixture.Host("127.0.0.4"), StandInFixture.Host("127.0.0.5"));

            // The partner is listed with its own (wrong) credentials, so it is not collected with
            // filer-a's; filer-c's partner name resolves to a cluster, which is refused.
            Assert.Equal(new[] { "700000081501", "700000112201" }, payload.Entries.Keys.Where(name => name.Contains("/")).Select(name => name.Split('/')[0]).Distinct().OrderBy(name => name));
            Assert.Empty(payload.Names("700000112201/counters/"));
            string[] summary = {
                "127.0.0.2 : Configuration collected successfully with credentials provided.",
                "127.0.0.2 : Duplicate filer collection request identified, duplicate not processed.",
                "127.0.0.3 : Filer refused access with the credentials provided.",
                "127.0.0.9 : Failed to connect to filer at address provided.",
                "127.0.0.4 : Version 8.0 system identified, this version is not supported by Onsite Data Collection Tool.",
                "127.0.0.5 : Configuration collected successfully with credentials provided.",
                "127.0.0.10 : cDOT not implemented" };
            foreach (string line in summary)
                Assert.Contains("Info - " + line, payload.Messages);

            string manifest = payload["manifest.json"];
            // The manifest's duplicate description begins in lower case, while the summary line
            // begins with a capital.
            Assert.Contains("\"127.0.0.2\":{\n\"collected\":false,\n\"failure-description\":\"duplicate filer collection request identified, duplicate not processed.\"", manifest);
            Assert.Contains("\"127.0.0.3\":{\n\"collected\":false,\n\"failure-description\":\"Filer refused access with the credentials provided.\"", manifest);
            Assert.Contains("\"127.0.0.9\":{\n\"collected\":false,\n\"failure-description\":\"Failed to connect to filer at address provided.\"", manifest);
            // Only the uncollected flag is checked for the 8.0 system, not its description.
            Assert.Contains("\"127.0.0.4\":{\n\"collected\":false,", manifest);
            Assert.Contains("\"127.0.0.10\":{\n\"collected\":false,\n\"failure-description\":\"cDOT not implemented\"", manifest);
        }

        [Fact]
        public void WithoutAutoCollectThePartnerIsLeftOutAndTheFileLimitCapsTheArchivesRead()
        {
            OdctSettings.Instance.SetValue("Collection", "PerformanceFilesCollectionLimit", "1");
            try
            {
                CollectorOptions options = new CollectorOptions { AutoCollectHaPartner = false, AppCountersRequested = "trt" };
                CollectedPayload payload = StandInFixture.Collect(options, StandInFixture.Host("127.0.0.2"), StandInFixture.Host("127.0.0.5"));

                Assert.Empty(payload.Names("700000112202/"));
                // With the limit at 1, filer-a keeps 4 counter files instead of the 8 it had in
                // the first test.
                Assert.Equal(4, payload.Names("700000112201/counters/").Length);
                // An 8.1 7-Mode filer gets the common counters and its own.
                Assert.Equal(5, payload.Names("700000081501/counters/").Length);
                // The one archive read is the one begun three hours before the current hour.
                Assert.Contains(CountersOf("700000112201", "volume", StandInFixture.ArchiveStart(3)), payload.Entries.Keys);
            }
            finally
            {
                OdctSettings.Instance.SetValue("Collection", "PerformanceFilesCollectionLimit", null);
            }
        }

        [Fact]
        public void MoreThan64FilersAreAllCollected()
        {
            // 65 stand-in filers, each with its own serial number, on 127.0.1.1 to 127.0.1.65.
            string data = Path.Combine(StandInFixture.Folder, "many");
            // Builds a second data folder from the build output's counters.xml and 7mode.xml plus
            // a generated systems.xml.
            Directory.CreateDirectory(data);
            foreach (string name in new[] { "counters.xml", "7mode.xml" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "systems", name), Path.Combine(data, name));
            // Each system's partner is many-(i % 65 + 1), so the partners form a ring: i=1 gives
            // many-2 and i=65 gives many-1. With {0:D4} padding, i=7 gives serial 710000000007.
            File.WriteAllText(Path.Combine(data, "systems.xml"), "<systems>" + string.Concat(Enumerable.Range(1, 65).Select(i => string.Format(
                "<system name=\"many-{0}\" kind=\"7mode\" address=\"127.0.1.{0}\" user=\"admin\" password=\"stand-in\" version=\"NetApp Release 8.2.4 7-Mode\" serial=\"71000000{0:D4}\" id=\"{0}\" model=\"FAS3250\" partner=\"many-{1}\" />",
                i, i % 65 + 1))) + "</systems>");
            StandIn many = StandIn.Start(data);
            try
            {
                // Auto-collect is off, so each filer is collected only from its own host entry.
                CollectorOptions options = new CollectorOptions { AutoCollectHaPartner = false, AppCountersRequested = "trt" };
                CollectedPayload payload = StandInFixture.Collect(options, Enumerable.Range(1, 65).Select(i => StandInFixture.Host("127.0.1." + i)).ToArray());

                // One system-get-info entry per generated filer proves that all 65 were collected.
                Assert.Equal(65, payload.Entries.Keys.Count(name => name.EndsWith("/configuration/system-get-info.xml")));
            }
            finally
            {
                many.Stop();
            }
        }

        [Fact]
        public void HostsOfTheSettingsFileAreCollectedWhenTheHostsFileIsMissing()
        {
            // Hosts are stored as address,user,password groups separated by semicolons, with a
            // space and a trailing semicolon included.
            OdctSettings.Instance.SetValue(OdctSettings.FilerSection, OdctSettings.Hosts, "127.0.0.4,admin,stand-in; 127.0.0.3,admin,stand-in;");
            try
            {
                string[] args = { "-a", "-hosts", Path.Combine(StandInFixture.Folder, "missing.tsv"), "-out", "x.zip" };
                // The hosts file named on the command line does not exist, so no hosts file is
                // returned and the settings' hosts are used instead.
                Assert.Null(Program.getHostDefinitionsFile(args));
                CollectorOptions options = new CollectorOptions { AutoCollectHaPartner = false, AppCountersRequested = "" };
                CollectedPayload payload = StandInFixture.Collect(options, OdctSettings.Instance.GetHostConnections().ToArray());

                Assert.NotEmpty(payload.Names("700000112202/configuration/"));
                Assert.Contains("Info - 127.0.0.4 : Version 8.0 system identified", payload.Messages);
            }
            finally
            {
                // Clears the hosts value so that later tests do not read it.
                OdctSettings.Instance.SetValue(OdctSettings.FilerSection, OdctSettings.Hosts, null);
            }
        }

        [Fact]
        public void VerifyTellsFoundRefusedClusteredAnd80SystemsApart()
        {
            MessageKeeper keeper = new MessageKeeper();
            Credentials good = StandInFixture.Host("127.0.0.2"), cluster = StandInFixture.Host("127.0.0.10"),
                refused = StandInFixture.Host("127.0.0.3", "wrong"), missing = StandInFixture.Host("127.0.0.9"),
                old = StandInFixture.Host("127.0.0.4");

            // One keeper receives the messages of every Verify call and of VerifyAll.
            VerifyResults result = good.Verify(keeper);
            Assert.True(result.IsVerified && result.IsAuthenticated && result.IsFound);
            Assert.False(result.IsHttps);
            Assert.Equal("700000112201", result.FilerSerialNumber);
            result = cluster.Verify(keeper);
            Assert.True(result.IsVerified && result.IsClusterMode);
            // A wrong password still finds the filer but fails authentication.
            result = refused.Verify(keeper);
            Assert.True(result.IsFound);
            Assert.False(result.IsAuthenticated || result.IsVerified);
            result = missing.Verify(keeper);
            Assert.False(result.IsFound || result.IsVerified);
            // An 8.0 system is recognised but not counted as verified.
            result = old.Verify(keeper);
            Assert.True(result.IsVersion8_0);
            Assert.False(result.IsVerified);

            // Program's messenger is a private static field, so it is set through reflection to
            // send VerifyAll's output to the keeper.
            FieldInfo messenger = typeof(Program).GetField("messenger", BindingFlags.NonPublic | BindingFlags.Static);
            messenger.SetValue(null, keeper);
            try
            {
                Program.VerifyAll(new[] { good, cluster, refused, missing, old });
            }
            finally
            {
                // Clears the field again so that later tests do not write into this keeper.
                messenger.SetValue(null, null);
            }
            // If the summary heading is missing, IndexOf returns -1 and Substring throws, so the
            // test fails there.
            string summary = keeper.GetMessages().Substring(keeper.GetMessages().IndexOf("Summary of Filers Processed:"));
            Assert.Contains("Filer 127.0.0.2: Credentials were successfully verified.", summary);
            Assert.Contains("Filer 127.0.0.10: Cluster identified. Credentials were successfully verified.", summary);
            Assert.Contains("Filer 127.0.0.3: Connection refused with the credentials provided.", summary);
            Assert.Contains("Filer 127.0.0.9: Unable to connect at the address provided.", summary);
            // The expected text has two spaces after the first full stop.
            Assert.Contains("Filer 127.0.0.4: 8.0 filer identified.  ODCT does not support 8.0 data collections.", summary);
        }
    }
}
