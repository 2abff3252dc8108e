using System;
using System.IO;
using System.Linq;
using odct.Settings;
using Xunit;

namespace odct.Tests
{
    [Collection("odct")]
    public class ClusterTests
    {
        [Fact]
        public void CollectsAClusterListedTwiceOnceWithItsNodesCountersThroughCmapl()
        {
            const string cluster = "5ba3a5f2-2b71-11e6-8000-00a0981f0a01/";
            // Both addresses answer for the same cluster. The first is collected, and the second
            // is recorded as a duplicate in the manifest and the messages.
            CollectedPayload payload = StandInFixture.Collect(OdctSettings.Instance, StandInFixture.Host("127.0.0.10"), StandInFixture.Host("127.0.0.11"));

            Assert.Equal(new[] { "options-get-iter.xml", "storage-adapter-get-adapter-info-cluster1-01-0a.xml",
                "storage-adapter-get-adapter-info-cluster1-02-0a.xml", "storage-adapter-get-adapter-list.xml",
                "system-cli-node-show-fields-all.xml", "volume-get-iter.xml", "volume-options-list-info-vs1-vs1_data.xml",
                "volume-options-list-info-vs1-vs1_root.xml" }, payload.Names(cluster + "configuration/").Select(Path.GetFileName));
            foreach (string name in new[] { "cluster1-01", "cluster1-02" })
            {
                // "cluster1-01" gives "01" from index 9, so the node folder is 721540000101.
                string node = cluster + "7215400001" + name.Substring(9) + "/configuration/";
                Assert.Equal(9, payload.Names(node).Length);
                Assert.Equal(10, payload.Names(node.Replace("configuration", "counters")).Length);
                Assert.Single(payload.Names(node.Replace("configuration", "diagnostics")));
                // The node's own system info, disks and options.
                Assert.Contains("<system-name>" + name + "</system-name>", payload[node + "system-get-node-info-iter-" + name + ".xml"]);
                Assert.Contains("<owner-node-name>" + name + "</owner-node-name>", payload[node + "storage-disk-get-iter-" + name + ".xml"]);
                Assert.Contains("<value>" + name + "</value>", payload[node + "options-list-info-" + name + ".xml"]);
            }
            // These hourly files are named in local time down to the minute. The quoted {0}
            // survives ToString and is then filled with each object name.
            string local = StandInFixture.ArchiveStart(2).ToLocalTime().ToString("yyyy-MM-dd/'{0}'/'hour'_HH_mm");
            string[] rows = payload[cluster + "721540000101/counters/" + string.Format(local, "system") + "_hourly.csv"].Trim().Split('\n');
            Assert.Equal(2, rows.Length);
            Assert.StartsWith("timestamp,instance,system_model,ontap_version,serial_no,system_id,hostname,uptime,nfs_ops", rows[0]);
            Assert.Contains(",cluster1-01,FAS8040,", rows[1]);
            rows = payload[cluster + "721540000101/counters/" + string.Format(local, "cifs") + "_hourly.csv"].Trim().Split('\n');
            Assert.Equal("timestamp,instance,cifs_read_ops,cifs_write_ops,cifs_read_latency_hist,cifs_write_latency_hist", rows[0]);
            // Here a histogram is one column with its buckets joined by '|', where the archive
            // parser writes one column per bucket.
            Assert.EndsWith(",cifs,501010,501020,501030|501031|501032|501033,501040|501041|501042|501043", rows[1]);
            Assert.Equal(3, payload[cluster + "721540000101/counters/" + string.Format(local, "volume") + "_other.csv"].Trim().Split('\n').Length);

            string manifest = payload["manifest.json"];
            // The manifest is matched as text, so key order and the newline after each entry are
            // part of what is checked.
            Assert.Contains("\"721540000101\":{\n\"collected\":true,\n\"collected-config\":true,\n\"system-id\":\"0537011101\",\n\"cluster\":{\n\"id\":\"5ba3a5f2-2b71-11e6-8000-00a0981f0a01\",\n\"cluster-location\":\"lab row 1\",\n\"cluster-name\":\"cluster1\",\n\"cluster-serial-number\":\"1-80-000101\",\n\"cluster-version\":\"8.3.2 clustered Data ONTAP\"\n},\n\"system-name\":\"cluster1-01\",\n\"system-model\":\"FAS8040\",\n\"address\":\"127.0.0.11\",\n\"partner-name\":\"cluster1-02\",\n\"partner-system-id\":\"0537011102\",\n\"partner-address\":\"127.0.0.12\"", manifest);
            Assert.Contains("\"5ba3a5f2-2b71-11e6-8000-00a0981f0a01\":{\n\"collected\":false,\n\"collected-config\":false,\n\"failure-description\":\"duplicate cluster collection request identified, duplicate not processed.\"", manifest);
            Assert.Contains("Info - 127.0.0.10 : Cluster identified. Credentials were successfully verified. (cluster1: 5ba3a5f2-2b71-11e6-8000-00a0981f0a01)", payload.Messages);
            Assert.Contains("Info - 127.0.0.11 : Duplicate cluster collection request, not processed. (cluster1: 5ba3a5f2-2b71-11e6-8000-00a0981f0a01)", payload.Messages);

            // CleanupDlls took the libraries it wrote beside odct away.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(Collector).Assembly.Location), "cmapl_api.dll")));
        }

        [Fact]
        public void Collects81ClusterNodesCountersThroughTheArchiveParser()
        {
            const string node = "0f4c1e66-7b1c-11e3-9a5e-123478563412/700000081402/";
            CollectedPayload payload = StandInFixture.Collect(OdctSettings.Instance, StandInFixture.Host("127.0.0.20"));

            Assert.Equal(9, payload.Names(node + "configuration/").Length);
            Assert.Equal(4, payload.Names(node + "counters/").Length);
            // These file names come from ArchiveStart unconverted and carry the hour only, unlike
            // the local-time names of the cluster above.
            string[] rows = payload[string.Format("{0}counters/{1:yyyy-MM-dd}/volume/hour_{1:HH}.csv", node, StandInFixture.ArchiveStart(2))].Trim().Split('\n');
            Assert.Equal(5, rows.Length);
            Assert.StartsWith("2097152,", rows[4]);
            Assert.Contains(",2,vol1,", rows[4]);
            DateTime first = StandInFixture.ArchiveStart(3);
            // The diagnostics name carries the archive's start twice: once as seconds since 1970
            // and once as a timestamp.
            Assert.Equal(string.Format("{0}diagnostics/stats_archive_data_{1}_{2:yyyyMMdd_HHmmss}.xml", node, (first - new DateTime(1970, 1, 1)).TotalSeconds, first),
                payload.Names(node + "diagnostics/").Single());
            // The quotes inside the location come out escaped as \" in the JSON.
            Assert.Contains("\"cluster-location\":\"lab \\\"row 2\\\"\",", payload["manifest.json"]);
            Assert.Contains("\"cluster-version\":\"8.1.4 clustered Data ONTAP\"", payload["manifest.json"]);
            // Its nodes are not HA partners.
            Assert.Contains("\"partner-name\":\"\",\n\"partner-system-id\":\"\",\n\"partner-address\":\"\"", payload["manifest.json"]);
            Assert.Contains("\"700000081401\":{\n\"collected\":true,", payload["manifest.json"]);
        }
    }
}
