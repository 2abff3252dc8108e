/*
 * Fetches one node's shelf environment list by passing the node name and system id as direct
 * arguments instead of through a query.
 */
using System;
using NetApp.Manage;
using odct.Clusters;
using odct.Counters;

namespace odct.FilerConfig
{
    public class NodeStorageShelfEnvironmentListInfo : Section
	{
		public const string ZapiCommand = "node-storage-shelf-environment-list-info";
		private ClusterNode cn;

        // NetApp.Manage.NaElement methods
		public NodeStorageShelfEnvironmentListInfo(Credentials c, Messenger m, ClusterNode clusterNode) : base(c, m)
		{
			cn = clusterNode;
			FinishConstructor();
		}
		public override String GetZapiCommandString()
		{
			// Unlike the other node sections, this title starts with the node name and ends with
			// FilerSystemId, for example n1-node-storage-shelf-environment-list-info-<id>.
			return String.Format("{0}-{1}-{2}", cn.nodeName, ZapiCommand, cn.FilerSystemId);

		}
		protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement api = new NaElement(ZapiCommand);

            api.AddNewChild("node-name", cn.nodeName);
            api.AddNewChild("system-host-id", cn.FilerSystemId);
            return SafeInvokeElement(api);
        }
	}
}
