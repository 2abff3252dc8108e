/*
 * Queries the details of one storage adapter on one node with storage-adapter-get-adapter-info.
 * The node and adapter names come from a NodeAdapterPair and are copied before FinishConstructor.
 * Process sends both names.
 */
using NetApp.Manage;

namespace odct.Clusters
{
    public class ClusterStorageAdapterGetAdapterInfo : FilerConfig.Section
    {
        public string AdapterName;
        public string NodeName;

        public ClusterStorageAdapterGetAdapterInfo(Credentials c, Messenger m, NodeAdapterPair na)
            : base(c, m)
        {
            NodeName = na.nodeName;
            AdapterName = na.adapterName;

            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement adapterInfo = new NaElement(GetZapiCommandString());
            adapterInfo.AddNewChild("adapter-name", AdapterName);
            adapterInfo.AddNewChild("node-name",NodeName);

            // InvokeElem is called directly, not through SafeInvokeElement, so a failing request
            // throws out of Process.
            NaElement returnValue =  credentials.naServer.InvokeElem(adapterInfo);

            return returnValue;
        }

        public override string GetZapiCommandString()
        {
            return "storage-adapter-get-adapter-info";
        }

        public override string GetSectionTitle()
        {
            // For example, node1 and 0a give "storage-adapter-get-adapter-info-node1-0a", so each
            // adapter gets its own title.
            return string.Format("{0}-{1}-{2}", GetZapiCommandString(), NodeName, AdapterName);
        }
    }
}
