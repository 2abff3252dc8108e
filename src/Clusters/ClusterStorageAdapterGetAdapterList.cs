/*
 * Lists the storage adapters of the cluster as node and adapter name pairs, which
 * ClusterStorageAdapterGetAdapterInfo can then query one at a time.
 */
using System.Collections.Generic;
using NetApp.Manage;

namespace odct.Clusters
{
    public class ClusterStorageAdapterGetAdapterList : FilerConfig.Section
    {
        public IEnumerable<NodeAdapterPair> NodeAdapterPairs;

        public ClusterStorageAdapterGetAdapterList(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();

            // Parsing must follow FinishConstructor because it reads naElement. Each child of
            // adapter-list yields one NodeAdapterPair, kept in response order.
            NaElement adapterListEl = naElement.GetChildByName("adapter-list");
            List<NaElement> adapterInfoEls = adapterListEl.GetChildren();

            List<NodeAdapterPair> nodeAdapterPairs = new List<NodeAdapterPair>();

            foreach (NaElement adapterInfoEl in adapterInfoEls)
            {
                string nodeName = adapterInfoEl.GetChildContent("node-name");
                string adapterName = adapterInfoEl.GetChildContent("adapter-name");
                nodeAdapterPairs.Add(new NodeAdapterPair(nodeName, adapterName));
            }

            NodeAdapterPairs = nodeAdapterPairs;

        }
        
        public override string GetZapiCommandString()
        {
            return "storage-adapter-get-adapter-list";
        }
    }
}
