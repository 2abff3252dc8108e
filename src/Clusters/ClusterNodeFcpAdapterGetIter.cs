using System;
// ODCT
using odct.FilerConfig;
using odct.Clusters; // Global using statement

namespace odct.Clusters
{
    /// <summary>
    /// Lists FCP adapters on this node, asking only for the fields named in desired-attributes.
    /// </summary>
    public class ClusterNodeFcpAdapterGetIter : Section
	{
	    public const string ZapiCommand = "fcp-adapter-get-iter";
	    private ClusterNode cn;

        // NetApp.Manage.NaElement methods
		public ClusterNodeFcpAdapterGetIter(Credentials c, Messenger m, ClusterNode clusterNode) : base(c, m)
		{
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
            string zapiCommand = ZapiCommand;
            NetApp.Manage.NaElement api = new NetApp.Manage.NaElement(zapiCommand);
            // The field list is passed as one text value rather than as child elements.
            api.AddNewChild("desired-attributes", "<fcp-adapter-info><node-name></node-name><adapter></adapter><media-type></media-type><speed></speed><firmware-rev></firmware-rev><state></state></fcp-adapter-info>");
            api.AddNewChild("max-records", "1000");
            NetApp.Manage.NaElement filter = new NetApp.Manage.NaElement("query");
            NetApp.Manage.NaElement fcpAdapter = new NetApp.Manage.NaElement("fcp-adapter-info");
            fcpAdapter.AddNewChild("node-name", cn.nodeName);
            filter.AddChildElement(fcpAdapter);
            api.AddChildElement(filter);
            return SafeInvokeElement(api);
        }
	}
}
