/*
 * Builds the archive file list for one cluster node at construction time and exposes each file as
 * an ArchiveFileSource. No file is fetched until a source's ReadAsBytes runs.
 */
using System.Collections;
using System.Collections.Generic;

namespace odct.Counters
{
    public class Cluster81SourceGenerator : ArchiveSourceGenerator
    {
        Clusters.ClusterNode clusterNode;
        List<Cluster81ArchiveFileSource> sources;
        List<string> filenames;

        public Cluster81SourceGenerator(Clusters.ClusterNode cn)
        {
            clusterNode = cn;
            sources = new List<Cluster81ArchiveFileSource>();

            // The regex captures names made of stats_archive_data_ followed by runs of 10, 8 and 6
            // digits and ending in gz. getArchiveBaseList fills in the URL template's
            // placeholders.
            filenames = clusterNode.getArchiveBaseList("{2}://{0}/spi/{1}/etc/log/stats/archive/", "<A HREF=\"(?<filebase>stats_archive_data_\\d{10}_\\d{8}_\\d{6}.gz)\">");

            foreach (string s in filenames)
            {
                sources.Add(new Cluster81ArchiveFileSource(clusterNode, s));
            }
        }

        public IEnumerable<ArchiveFileSource> GetSources()
        {
            foreach (ArchiveFileSource source in sources)
            {
                yield return source;
            }
        }

        public int Count()
        {
            return sources.Count;
        }
    }
}
