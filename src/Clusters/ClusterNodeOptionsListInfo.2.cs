using System;
using NetApp.Manage;

namespace odct.Clusters
{
    /// <summary>
    /// Reads the option list of one node by tunnelling the call to that node's vserver context.
    /// </summary>
    public class ClusterNodeOptionsListInfo : FilerConfig.Section
    {
        private ClusterNode thisClusterNode;
        public string Name { get; private set; }

        public ClusterNodeOptionsListInfo(ClusterNode cn, Credentials c, Messenger m)
            : base(c, m)
        {
            thisClusterNode = cn;

            FinishConstructor();
        }

        public override string GetZapiCommandString()
        {
            return "options-list-info";
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement nodeopts = new NaElement(GetZapiCommandString());
            // Tunnelling is set on the shared server object, so every call made until the reset
            // goes to this node.
            credentials.naServer.SetVfilerTunneling(thisClusterNode.nodeName);
            messenger.sendDebug(String.Format("Trying node vserver {0}", thisClusterNode.nodeName));
            NaElement returnValue = SafeInvokeElement(nodeopts);
            // Tunnelling is reset after the call so that later sections go to the cluster again.
            credentials.resetVfilerTunneling();

            return returnValue;

        }
    }
}
