/*
 * Gathers the per-node configuration sections for one ClusterNode in a fixed order.
 */
using System.Collections.Generic;
using odct.FilerConfig;

namespace odct.Clusters
{
	public class ClusterNodeConfiguration
	{
	    private ClusterNode thisNode;
	    public IEnumerable<Section> Sections;
	    public string[] SimpleZapiCommands = new string[] {
	    };
	
		public ClusterNodeConfiguration (ClusterNode thisNode)
		{
		    this.thisNode = thisNode;
		}
		/// <summary>
		/// Each section's constructor sends its ZAPI request at once, so Build issues nine requests
		/// one after another. A failing request leaves that section's element null instead of
		/// stopping the list. Sections is assigned only after all of them are built.
		/// </summary>
		public void Build(Credentials credentials, Messenger messenger)
		{
		    messenger.sendDebug("ClusterNodeConfiguration.Build() started.");
		    List<Section> sections = new List<Section>();
		    sections.Add(new NodeStorageShelfEnvironmentListInfo(credentials, messenger, thisNode));
		    sections.Add(new ClusterNodeNetInterfaceGetIter(credentials, messenger, thisNode));
		    sections.Add(new ClusterNodeFcpAdapterGetIter(credentials, messenger, thisNode));
		    sections.Add(new ClusterNodeStorageDiskGetIter(credentials, messenger, thisNode));
		    // The three sysconfig variants differ only in their flag, which gives each one a
		    // distinct section title and file name.
		    string commandStr = string.Format("system node run {0} sysconfig -a", thisNode.nodeName);
		    sections.Add(new ClusterNodeCli(thisNode,commandStr,credentials, messenger));
		    commandStr = string.Format("system node run {0} sysconfig -ac", thisNode.nodeName);
		    sections.Add(new ClusterNodeCli(thisNode,commandStr, credentials, messenger));
		    commandStr = string.Format("system node run {0} sysconfig -r", thisNode.nodeName);
		    sections.Add(new ClusterNodeCli(thisNode,commandStr, credentials, messenger));
		    sections.Add(new ClusterNodeOptionsListInfo(thisNode, credentials, messenger));
		    sections.Add(new ClusterNodeSystemGetNodeInfoIter(credentials,messenger,thisNode));
		    Sections = sections;
		}

	}
}
