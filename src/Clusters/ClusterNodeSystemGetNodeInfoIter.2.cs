using NetApp.Manage;

namespace odct.Clusters
{
    /// <summary>
    /// Collects the system information for one node by filtering the iterator query on that node's
    /// system name.
    /// </summary>
    public class ClusterNodeSystemGetNodeInfoIter : FilerConfig.Section
    {
        string nodeName; 

        public ClusterNodeSystemGetNodeInfoIter(Credentials c, Messenger m, ClusterNode cn)
            : base(c, m)
        {
            nodeName = cn.nodeName;

            // FinishConstructor is called last so that nodeName is already set when the query is
            // built.
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement nodeiter = new NaElement(GetZapiCommandString());
            NaElement query = new NaElement("query");
            nodeiter.AddChildElement(query);
            NaElement info = new NaElement("system-info");
            query.AddChildElement(info);

            // The query is filtered on system-name, so only the record for this node comes back.
            info.AddNewChild("system-name", nodeName);
            
            // Generate our API call
            return SafeInvokeElement(nodeiter);
        }

        public override string GetZapiCommandString()
        {
            return string.Format("system-get-node-info-iter");
        }

        public override string GetSectionTitle()
        {
            return string.Format("{0}", GetZapiCommandString());
        }

    }
}
