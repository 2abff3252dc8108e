/*
 * Asks the cluster for one node's FC adapters as a configuration section, limited to a chosen set
 * of fields and titled fcp-adapter-get-iter-<node>.
 */
using System;
// ODCT
using odct.FilerConfig;
using odct.Clusters; // Global using statement

namespace odct.Clusters
{
    public class ClusterNodeFcpAdapterGetIter : Section
	{
	    public const string ZapiCommand = "fcp-adapter-get-iter";
	    private ClusterNode cn;

        // NetApp.Manage.NaElement methods
		public ClusterNodeFcpAdapterGetIter(Credentials c, Messenger m, ClusterNode clusterNode) : base(c, m)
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
            NetApp.Manage.NaElement api = new NetApp.Manage.NaElement(ZapiCommand);
            // The field list is passed as empty child elements of fcp-adapter-info.
            NetApp.Manage.NaElement desiredAttributes = new NetApp.Manage.NaElement("desired-attributes");
            NetApp.Manage.NaElement desiredInfo = new NetApp.Manage.NaElement("fcp-adapter-info");
            // Empty children under desired-attributes name the only fields returned: node name,
            // adapter, media type, speed, firmware revision and state.
            foreach (string field in new string[] { "node-name", "adapter", "media-type", "speed", "firmware-rev", "state" })
            {
                desiredInfo.AddNewChild(field, "");
            }
            desiredAttributes.AddChildElement(desiredInfo);
            api.AddChildElement(desiredAttributes);
            api.AddNewChild("max-records", "1000");
            // The query keeps only adapters whose node-name equals this node, and up to 1000
            // records come back in one reply.
            NetApp.Manage.NaElement filter = new NetApp.Manage.NaElement("query");
            NetApp.Manage.NaElement fcpAdapter = new NetApp.Manage.NaElement("fcp-adapter-info");
            fcpAdapter.AddNewChild("node-name", cn.nodeName);
            filter.AddChildElement(fcpAdapter);
            api.AddChildElement(filter);
            return SafeInvokeElement(api);
        }
	}
}
