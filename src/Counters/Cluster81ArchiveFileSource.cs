/*
 * Supplies one archive file of a cluster node. ReadAsBytes copies the file from the node's spi
 * path into the node's local archive directory, then gunzips the copy. deleteLocalFile removes
 * that copy afterwards.
 */
using System;
using System.IO;
using NetApp.Manage;
using System.IO.Compression;

namespace odct.Counters
{
    public class Cluster81ArchiveFileSource : ArchiveFileSource
    {
        private Clusters.ClusterNode clusterNode;
        private string fileName;
        private string localPath;
        private string spiPath;
        private Messenger messenger;

        public Cluster81ArchiveFileSource(Clusters.ClusterNode cn, string filename)
        {
            clusterNode = cn;
            fileName = filename;
            Filename = filename;
            messenger = clusterNode.messenger;

        }

        public override byte[] ReadAsBytes()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} Cluster81ArchiveFileSource ReadAsBytes started.", clusterNode.nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... filename is {1}", clusterNode.nodeName, fileName));
            localPath = System.IO.Path.Combine(clusterNode.getLocalArchiveDirectory(), fileName);
            spiPath = String.Format("{3}://{0}/spi/{1}/etc/log/stats/archive/{2}", clusterNode.nodeMgmtIp, clusterNode.nodeName, fileName, clusterNode.spiScheme);

            clusterNode.copySpiFileToLocal(spiPath, localPath);

            byte[] gzippedBytes = File.ReadAllBytes(localPath);
            return ReadGZippedByteArrayAsBytes(gzippedBytes);
        }

        public void deleteLocalFile()
        {
            // localPath is set only by ReadAsBytes, so this call must follow a read.
            File.Delete(localPath);
        }
    }
}
