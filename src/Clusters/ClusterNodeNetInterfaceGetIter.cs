/*
 * Fetches the network interfaces whose home node is one given node and keeps them as a
 * configuration section titled net-interface-get-iter-<node>.
 */
using System;
// ODCT
using odct.FilerConfig;
// Global using statement
using odct.Clusters;

namespace odct.Clusters
{
    public class ClusterNodeNetInterfaceGetIter : Section
	{
		public const string ZapiCommand = "net-interface-get-iter";
		private ClusterNode cn;
		public ClusterNodeNetInterfaceGetIter(Credentials c, Messenger m, ClusterNode clusterNode) : base(c, m)
		{
			// Set before FinishConstructor because Process runs there and reads cn.nodeName.
			cn = clusterNode;
			FinishConstructor();
		}
        public override String GetZapiCommandString()
		{
			// Overrides FilerConfig.Section.GetZapiCommandString()
		    return String.Format("{0}-{1}", ZapiCommand, cn.nodeName);
		}
        protected override NetApp.Manage.NaElement Process(string specificZapiCommand = null)
        {
            // Overrides Section.Process
            messenger.sendDebug(String.Format("...GetNaElement(\"{0}\") started. Node={1}", ZapiCommand, cn.nodeName));
            // The query keeps only interfaces whose home-node equals this node's name, and at most
            // 1000 records are asked for in the single request.
            NetApp.Manage.NaElement naQuery = new NetApp.Manage.NaElement("query");
            NetApp.Manage.NaElement naNetInterfaceInfo = new NetApp.Manage.NaElement("net-interface-info");
            naNetInterfaceInfo.AddNewChild("home-node", cn.nodeName);
            naQuery.AddChildElement(naNetInterfaceInfo);
            NetApp.Manage.NaElement api = new NetApp.Manage.NaElement(ZapiCommand);
			api.AddChildElement(naQuery);
            api.AddNewChild("max-records", "1000");
            return SafeInvokeElement(api);
        }
	}
}
