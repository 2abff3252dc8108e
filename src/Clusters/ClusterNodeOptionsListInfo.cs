using System;
using NetApp.Manage;
using odct.FilerConfig;

namespace odct.Clusters
{
    /// <summary>
    /// Saves the options list, titled per node.
    /// </summary>
    public class ClusterNodeOptionsListInfo : Section
    {
        public const string ZapiCommand = "options-list-info";
        private ClusterNode thisClusterNode;
        
        public ClusterNodeOptionsListInfo(ClusterNode cn, Credentials c, Messenger m) : base(c, m)
		{
		    thisClusterNode = cn;
			FinishConstructor();
		}
        /// <summary>
        /// The request is plain options-list-info, tunnelled to the node.
        /// </summary>
        protected override NaElement Process(string specificZapiCommand = null)
        {
            // Overrides Section.Process
            NaElement api = new NaElement(ZapiCommand);
            // Tunnelling applies to the shared server object until resetVfilerTunneling is called
            // below, which restores the cluster context for the sections that follow.
            credentials.naServer.SetVfilerTunneling(thisClusterNode.nodeName);
            NaElement returnValue = SafeInvokeElement(api);
            credentials.resetVfilerTunneling();
            return returnValue;
        }
        public override String GetZapiCommandString()
        {
			// Overrides FilerConfig.Section.GetZapiCommandString()
            return String.Format("{0}-{1}", ZapiCommand, thisClusterNode.nodeName);
        }
    }
}
