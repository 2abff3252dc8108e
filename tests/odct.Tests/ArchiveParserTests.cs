using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using odct.Counters;
using StorageSystem;
using Xunit;

namespace odct.Tests
{
    /// <summary>
    /// The parser's rules, on archives this test writes in the layout of CounterDefinitions.cs.
    /// </summary>
    [Collection("odct")]
    public class ArchiveParserTests
    {
        /// <summary>
        /// Each {name} is filled from the lambda given to Archives.Binary, so system has one
        /// instance whose hostname reads node-a. Counters without a type leave empty cells in the
        /// configuration row.
        /// </summary>
        private const string Counters = @"<counters>
  <object name=""system"" oid=""1"" instances=""{name}"">
    <counter name=""hostname"" type=""3"" size=""16"" flag=""131072"" value=""{name}"" />
    <counter name=""nfs_ops"" />
    <counter name=""latency_hist"" x_name=""fast,slow"" />
  </object>
  <object name=""volume"" oid=""2"" instances=""vol0,vol1"">
    <counter name=""read_ops"" type=""1"" />
  </object>
</counters>";
        /// <summary>
        /// 10:00 UTC on that day is 1456826400000 ms since 1970, the configuration row's TIMESTAMP.
        /// The hourly row one hour later is 1456830000000.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2016, 3, 1, 10, 0, 0, DateTimeKind.Utc);
        private static readonly Dictionary<string, int> Requested = new Dictionary<string, int> {
            { "system.hostname", 4 }, { "system.nfs_ops", 4 }, { "system.latency_hist", 4 }, { "volume.read_ops", 4 } };

        private static ArchiveFileSource Source(bool instanceNames, Action<byte[]> change = null)
        {
            XmlDocument counters = new XmlDocument();
            counters.LoadXml(Counters);
            byte[] archive = Archives.Binary(counters.DocumentElement, fact => "node-a", Start, instanceNames);
            if (change != null) change(archive);
            // Each call gets a fresh folder, so a parser writing counters/ and diagnostics/ never
            // sees another test's output.
            string folder = Path.Combine(StandInFixture.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "archive.gz"), Archives.Gzip(archive));
            return new ZapiArchiveFileSource(null) { Path = folder, Filename = "archive.gz" };
        }

        private static string[] Rows(ArchiveFileSource source, string objectName)
        {
            // Both the 10:00 configuration row and the 11:00 hourly row are read from this one
            // hour_10.csv.
            return File.ReadAllText(Path.Combine(source.Path, "counters", "2016-03-01", objectName, "hour_10.csv")).Trim().Split('\n');
        }

        [Fact]
        public void RowsComeFromTheRequestedTimerBitsWithHistogramBucketsAndEveryInstance()
        {
            ArchiveFileSource source = Source(false);
            new ArchiveParser_8_2("S1", new MessageKeeper(), source, source.Path, Requested, true).processRecords();

            string[] system = Rows(source, "system");
            Assert.Equal("instanceFlag,TIMESTAMP,msecs_since_boot,instance_num,system:hostname,system:nfs_ops,system:latency_hist:fast,system:latency_hist:slow", system[0].TrimEnd('\r'));
            // The configuration record and the hourly one; the minute and five-minute records write no row.
            Assert.Equal(3, system.Length);
            // 259200000 ms is 72 hours, and the hourly row's 262800000 is one hour more.
            Assert.Equal("131072,1456826400000,259200000,1,node-a,,,", system[1].TrimEnd('\r'));
            Assert.Equal("2097152,1456830000000,262800000,1,,501020,501030,501031", system[2].TrimEnd('\r'));

            string[] volume = Rows(source, "volume");
            Assert.Equal(new[] { "2097152,1456830000000,262800000,1,501010", "2097152,1456830000000,262800000,2,502010" },
                new[] { volume[1].TrimEnd('\r'), volume[2].TrimEnd('\r') });
            Assert.True(File.Exists(Path.Combine(source.Path, "diagnostics", "archive.xml")));
        }

        [Fact]
        public void The73LayoutReadsEachInstanceNameBeforeItsCounters()
        {
            ArchiveFileSource source = Source(true);
            new ArchiveParser_7_3("S1", new MessageKeeper(), source, source.Path, Requested, false).processRecords();

            string[] volume = Rows(source, "volume");
            Assert.Equal("instanceFlag,TIMESTAMP,msecs_since_boot,instance_num,instance_name,volume:read_ops", volume[0].TrimEnd('\r'));
            Assert.Equal("2097152,1456830000000,262800000,2,vol1,502010", volume[2].TrimEnd('\r'));
        }

        [Fact]
        public void ABadRecordLengthStopsTheArchiveAndAMissingCounterTheParser()
        {
            ArchiveFileSource source = Source(false, archive =>
            {
                // "</archive>\n" is 11 characters long, so this index is the first byte after the
                // header.
                int firstRecord = System.Text.Encoding.ASCII.GetString(archive).IndexOf("</archive>\n") + 11;
                // The four bytes at offset 8 of the first record become int.MaxValue, and
                // processRecords must refuse them with InvalidDataException rather than read on.
                BitConverter.GetBytes(int.MaxValue).CopyTo(archive, firstRecord + 8);
            });
            ArchiveParser parser = new ArchiveParser_8_2("S1", new MessageKeeper(), source, source.Path, Requested, false);
            Assert.Throws<InvalidDataException>(() => parser.processRecords());

            Dictionary<string, int> absent = new Dictionary<string, int>(Requested) { { "system.absent", 4 } };
            // The unknown counter fails in the constructor, before any record is read, so the
            // empty output folder is never used.
            Assert.Throws<KeyNotFoundException>(() => new ArchiveParser_8_2("S1", new MessageKeeper(), Source(false), "", absent, false));
        }
    }
}
