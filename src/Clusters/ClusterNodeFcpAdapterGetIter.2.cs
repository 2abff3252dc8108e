using NetApp.Manage;

namespace odct.Clusters
{
    /// <summary>
    /// Lists the FCP adapters whose home node is the given node.
    /// </summary>
    public class ClusterNodeFcpAdapterGetIter : FilerConfig.Section
    {
        string nodeName; 

        public ClusterNodeFcpAdapterGetIter(Credentials c, Messenger m, ClusterNode cn)
            : base(c, m)
        {
            nodeName = cn.nodeName;
            // nodeName is set before FinishConstructor so the query filter sees it.
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement iface = new NaElement(GetZapiCommandString());
            // Up to 9999 records are requested in one call.
            iface.AddNewChild("max-records", "9999");
            NaElement query = new NaElement("query");
            iface.AddChildElement(query);
            NaElement info = new NaElement("fcp-adapter-get-iter");
            query.AddChildElement(info);

            // The node is matched on home-node inside the query element.
            info.AddNewChild("home-node", nodeName);

            // Generate our API call
            return SafeInvokeElement(iface); 
        }

        public override string GetZapiCommandString()
        {
            return string.Format("fcp-adapter-get-iter");
        }

        public override string GetSectionTitle()
        {
            return string.Format("{0}", GetZapiCommandString());
        }

    }
}
