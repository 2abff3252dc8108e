using NetApp.Manage;

namespace odct.Clusters
{
    /// <summary>
    /// Lists the disks owned by one node. The filter is nested under disk-ownership-info, as the
    /// query shape requires.
    /// </summary>
    public class ClusterNodeStorageDiskGetIter : FilerConfig.Section
    {
        string nodeName; 

        public ClusterNodeStorageDiskGetIter(Credentials c, Messenger m, ClusterNode cn)
            : base(c, m)
        {
            nodeName = cn.nodeName;

            // nodeName has to be assigned before FinishConstructor, because the query reads it.
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement nodeiter = new NaElement(GetZapiCommandString());
            // At most 2000 disk records are requested in one call; no next-tag is followed here.
            nodeiter.AddNewChild("max-records", "2000");
            NaElement query = new NaElement("query");
            nodeiter.AddChildElement(query);
            NaElement info = new NaElement("storage-disk-info");
            query.AddChildElement(info);
            NaElement diskOwnershipInfo = new NaElement("disk-ownership-info");
            info.AddChildElement(diskOwnershipInfo);

            // Ownership is matched on owner-node-name, so disks owned by other nodes are left out.
            diskOwnershipInfo.AddNewChild("owner-node-name", nodeName);

            // Generate our API call
            return SafeInvokeElement(nodeiter);
        }

        public override string GetZapiCommandString()
        {
            return string.Format("storage-disk-get-iter");
        }

        public override string GetSectionTitle()
        {
            return string.Format("{0}", GetZapiCommandString());
        }

    }
}
