/*
 * Fetches the disks owned by one node that sit in a container and are usable as root, and keeps
 * them as a configuration section.
 */
using System;
// ODCT
using odct.FilerConfig;

namespace odct.Clusters
{
    public class ClusterNodeStorageDiskGetIter : Section
    {
        public const string ZapiCommand = "storage-disk-get-iter";
        private ClusterNode cn;
        public ClusterNodeStorageDiskGetIter(Credentials c, Messenger m, ClusterNode clusterNode) : base(c, m)
		{
			// Set before FinishConstructor because Process runs there and reads cn.nodeName.
			cn = clusterNode;
			FinishConstructor();
		}
        /// <summary>
        /// The title is storage-disk-get-iter-&lt;node&gt;, for example storage-disk-get-iter-n1,
        /// and it also names the saved file.
        /// </summary>
        public override String GetZapiCommandString()
		{
			// Overrides FilerConfig.Section.GetZapiCommandString()
		    return String.Format("{0}-{1}", ZapiCommand, cn.nodeName);
		}
        protected override NetApp.Manage.NaElement Process(string specificZapiCommand = null)
        {
            // Overrides Section.Process
            messenger.sendDebug(String.Format("...GetNaElement(\"{0}\") started. Node={1}", ZapiCommand, cn.nodeName));
            // All three conditions share one query object. The RAID conditions sit in
            // disk-raid-info and the owner condition in disk-ownership-info, both under one
            // storage-disk-info.
            NetApp.Manage.NaElement naQuery = new NetApp.Manage.NaElement("query");
            NetApp.Manage.NaElement naStorageDiskInfo = new NetApp.Manage.NaElement("storage-disk-info");
            NetApp.Manage.NaElement naDiskRaidInfo = new NetApp.Manage.NaElement("disk-raid-info");
            // The query keeps disks whose container type is not unassigned and that are usable as
            // root, owned by this node.
            naDiskRaidInfo.AddNewChild("container-type", "!unassigned");
            naDiskRaidInfo.AddNewChild("is-usable-as-root", "true");
            naStorageDiskInfo.AddChildElement(naDiskRaidInfo);
            NetApp.Manage.NaElement naDiskOwnershipInfo = new NetApp.Manage.NaElement("disk-ownership-info");
            naDiskOwnershipInfo.AddNewChild("owner-node-name", cn.nodeName);
            naStorageDiskInfo.AddChildElement(naDiskOwnershipInfo);
			naQuery.AddChildElement(naStorageDiskInfo);
            NetApp.Manage.NaElement api = new NetApp.Manage.NaElement(ZapiCommand);
			api.AddChildElement(naQuery);
            // At most 1000 matching disks are asked for in one request.
            api.AddNewChild("max-records", "1000");
            
            return SafeInvokeElement(api);
        }
	}
}
