using NetApp.Manage;

namespace odct.Clusters
{
    /// <summary>
    /// Lists the network interfaces whose home node is the given node.
    /// </summary>
    public class ClusterNodeNetInterfaceGetIter : FilerConfig.Section
    {
        string nodeName; 

        public ClusterNodeNetInterfaceGetIter(Credentials c, Messenger m, ClusterNode cn)
            : base(c, m)
        {
            nodeName = cn.nodeName;

            // FinishConstructor is called last so that nodeName is in place for the query.
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement iface = new NaElement(GetZapiCommandString());
            // At most 2000 interface records come back from this single call.
            iface.AddNewChild("max-records", "2000");
            NaElement query = new NaElement("query");
            iface.AddChildElement(query);
            NaElement info = new NaElement("net-interface-info");
            query.AddChildElement(info);
            
            // Interfaces are matched on home-node. An interface that currently sits on another
            // node is still listed under its home node.
            info.AddNewChild("home-node", nodeName);

            // Generate our API call
            return SafeInvokeElement(iface); 
        }

        public override string GetZapiCommandString()
        {
            return string.Format("net-interface-get-iter");
        }

        public override string GetSectionTitle()
        {
            return string.Format("{0}", GetZapiCommandString());
        }

    }
}
