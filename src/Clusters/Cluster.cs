/*
 * Reads a cluster's identity, ONTAP version and network interfaces over one ZAPI connection, then
 * collects its configuration and writes it to XML files. The constructor runs the three reads in a
 * fixed order. The identity read sets clusterUuid and clusterPath, and getNodes then hands
 * clusterPath to each ClusterNode it builds from a node-management interface. CollectConfig builds
 * a ClusterConfiguration, saves each of its sections under clusterPath/configuration, asks each
 * healthy node to do the same, and registers the cluster in the collector's map by UUID. Every
 * request goes through the naServer taken from the credentials.
 */
using System;
using System.IO;
using System.Collections.Generic;
// ODCT
using NetApp.Manage;

namespace odct.Clusters
{
	public class Cluster
	{
		/// <summary>
		/// Set by CollectClusterConfiguration and read by SaveClusterConfig, so SaveClusterConfig
		/// must run after it.
		/// </summary>
		private ClusterConfiguration clusterConfig;
		public string clusterContact { get; private set; }
		public string clusterLocation { get; private set; }
		public string clusterName { get; private set; }
		public string clusterUuid { get; private set; }
		public string clusterSerialNumber { get; private set; }
		public string clusterRdbUuid { get; private set; }
		/// <summary>
		/// clusterMgmtIp and clusterHomeNode are filled by getNodes from the cluster_mgmt
		/// interface; if several such interfaces are listed, the last one read wins.
		/// </summary>
		public string clusterMgmtIp { get; private set; }
		public string clusterHomeNode { get; private set; }
		// Ontap
		public int ontapGeneration { get; private set; }
		public int ontapMajor { get; private set; }
		public int ontapMinor { get; private set; }
		public string ontapMajorVersion { get; private set; }
		public string ontapFullVersion { get; private set; }
		// Naserver associated with the node manager LIF
		public Credentials credentials { get; private set; }
		public NaServer naServer { get; private set; }
		public List<string> nodeNames { get; private set; }
		/// <summary>
		/// Keyed by each ClusterNode's own nodeName and filled only by getNodes.
		/// </summary>
		public Dictionary<string, ClusterNode> nodeNamesToNodes { get; private set; }
		public Messenger messenger {get; set; }
		public string payloadPath {get; set;}
		public string clusterPath {get; set;}
		public string clusterConfigPath {get; set;}
		
		/// <summary>
		/// Leaves every property unset, messenger and naServer included, so calling the other
		/// methods before assigning them throws NullReferenceException.
		/// </summary>
		public Cluster ()
		{
		}
		public Cluster (Credentials c, Messenger m, string payloadpath)
		{
			messenger = m;
			messenger.sendDebug("");
			messenger.sendDebug("Cluster Constructor started.");
			payloadPath = payloadpath;
			credentials = c;
			naServer = c.naServer;
			// Identity must come first because it sets clusterUuid and clusterPath, and getNodes
			// passes clusterPath to every ClusterNode. Until it runs, clusterName is null, so the
			// earlier debug lines show an empty name.
			getClusterIdentityInfo ();
			getClusterOntapVersion ();
			getNodes ();
			messenger.sendDebug(string.Format("Cluster {0} Constructor ended.",clusterName));
		}
		public void getClusterIdentityInfo()
		{
			messenger.sendDebug(string.Format("Cluster {0} getClusterIdentityInfo() started.",clusterName));
			NaElement zapi = new NaElement ("cluster-identity-get");
			NaElement output = naServer.InvokeElem (zapi);
			NaElement attrs = output.GetChildByName ("attributes");
			NaElement info = attrs.GetChildByName ("cluster-identity-info");
			clusterContact = info.GetChildContent ("cluster-contact");
			clusterLocation = info.GetChildContent ("cluster-location");
			clusterName = info.GetChildContent ("cluster-name");
			clusterSerialNumber = info.GetChildContent ("cluster-serial-number");
			clusterUuid = info.GetChildContent ("cluster-uuid");
			clusterRdbUuid = info.GetChildContent ("rdb-uuid");
			// Each cluster's files go in a folder named by its UUID inside payloadPath;
			// Path.Combine throws if either part is null.
			clusterPath = Path.Combine(payloadPath,clusterUuid);
			// Debug
			messenger.sendDebug(string.Format("Cluster {0} getClusterIdentityInfo() returning.",clusterName));
			messenger.sendDebug(string.Format("... cluster contact is {0}",clusterContact));
			messenger.sendDebug(string.Format("... cluster location is {0}",clusterLocation));
			messenger.sendDebug(string.Format("... cluster name is {0}",clusterName));
			messenger.sendDebug(string.Format("... cluster serial number is {0}",clusterSerialNumber));
			messenger.sendDebug(string.Format("... cluster uuid is {0}",clusterUuid));
			messenger.sendDebug(string.Format("... cluster rdb uuid is {0}",clusterRdbUuid));
			messenger.sendDebug(string.Format("... cluster path is {0}",clusterPath));
		}
		public void getClusterOntapVersion()
		{
			messenger.sendDebug(string.Format("Cluster {0} getClusterOntapVersion() started.",clusterName));
			NaElement zapi = new NaElement ("system-get-version");
			NaElement output = naServer.InvokeElem (zapi);
			NaElement tuple = output.GetChildByName ("version-tuple");
			NaElement child = tuple.GetChildByName ("system-version-tuple");
			ontapGeneration = child.GetChildIntValue ("generation", 0);
			ontapMajor = child.GetChildIntValue ("major", 0);
			ontapMinor = child.GetChildIntValue ("minor", 0);
			// For generation 8, major 3 and minor 2 this gives "8.3" and "8.3.2"; a field missing
			// from the reply falls back to the default 0.
			ontapMajorVersion = string.Format ("{0}.{1}", ontapGeneration, ontapMajor);
			ontapFullVersion = string.Format ("{0}.{1}.{2}", ontapGeneration, ontapMajor, ontapMinor);
			messenger.sendDebug(string.Format("Cluster {0} getClusterOntapVersion() returning.",clusterName));
			messenger.sendDebug(string.Format("... cluster ontap generation is {0}",ontapGeneration));
			messenger.sendDebug(string.Format("... cluster ontap major is {0}",ontapMajor));
			messenger.sendDebug(string.Format("... cluster ontap minor is {0}",ontapMinor));
			messenger.sendDebug(string.Format("... cluster ontap Major version is {0}",ontapMajorVersion));
		}
		public void getNodes()
		{
			messenger.sendDebug(string.Format("Cluster {0} getNodes() started.",clusterName));
			// Rebuilt on every call, so a repeated call discards the nodes found earlier.
			nodeNamesToNodes = new Dictionary<string, ClusterNode>();
            // Assumes that home llifs are on their home nodes.
			NaElement zapi = new NaElement ("net-interface-get-iter");
			// A single request capped at 2000 interface records; the reply is read once.
			zapi.AddNewChild( "max-records", "2000");
			NaElement output = naServer.InvokeElem (zapi);
			NaElement attrs = output.GetChildByName ("attributes-list");
			List<NaElement> infoList = attrs.GetChildren();
            foreach (NaElement info in infoList) {
                string role = info.GetChildContent ("role");
                // Only node_mgmt and cluster_mgmt interfaces are used and every other role is
                // passed over. Each node_mgmt interface yields one ClusterNode for its home node,
                // per the assumption above.
                if (role.Equals ("node_mgmt")) {
                    string nodeMgmtIp = info.GetChildContent ("address");
                    string nodeOperationalStatus = info.GetChildContent ("operational-status");
                    string nodeHomeNode = info.GetChildContent ("home-node");
                    // The node is constructed before its management IP is assigned, so its
                    // constructor cannot see nodeMgmtIp.
                    ClusterNode cn = new ClusterNode (messenger, this, nodeHomeNode, credentials, clusterPath);
					 cn.nodeMgmtIp = nodeMgmtIp;
					 // Dictionary.Add throws ArgumentException when two node_mgmt interfaces give
					 // the same nodeName, which ends the scan and the constructor.
					 nodeNamesToNodes.Add(cn.nodeName,cn);
                }
                if (role.Equals ("cluster_mgmt")) {
                    string mgmtIp = info.GetChildContent ("address");
                    string mgmtOperationalStatus = info.GetChildContent ("operational-status");
                    string mgmtHomeNode = info.GetChildContent ("home-node");
					 clusterMgmtIp = mgmtIp;
					 clusterHomeNode = mgmtHomeNode;
                }
            }
			messenger.sendDebug(string.Format("Cluster {0} getNodes() returned.",clusterName));
			
		}
		/// <summary>
		/// The result starts as a success for one server. It is turned into a failure only for
		/// OdctClusterCounterCollectionFailedException, whose message becomes the description. Any
		/// other exception leaves the method before the cluster is registered below.
		/// </summary>
		public CollectionResults CollectConfig (Collector collector)
		{
			CollectionResults CollResult = new CollectionResults ();
			CollResult.count = 1;
			CollResult.servers.Add (credentials.Server);
			CollResult.collected = true;
			CollResult.configCollected = true;
			try
			{
				messenger.sendInfo(string.Format("Cluster {0} CollectConfig() started.",clusterName));
				CollectClusterConfiguration();
				SaveClusterConfig();
				// Nodes whose isNodeHealthy is false are skipped without changing the result.
				foreach (ClusterNode node in nodeNamesToNodes.Values)
				{
					if (node.isNodeHealthy)
						node.CollectAndSaveConfig();
				}
			} catch (OdctClusterCounterCollectionFailedException ex)
			{
				messenger.sendDebug("Cluster.CollectConfig() caught OdctClusterCounterCollectionFailedException during configuration collection.");
				CollResult.collected = false;
				CollResult.configCollected = false;
				CollResult.description = ex.Message;
			}
			messenger.sendInfo(string.Format("Cluster {0} CollectConfig() returned.",clusterName));
			//Add this cluster to the clusterByClusterUuid dictionary.
			collector.clusterByClusterUuid[this.clusterUuid] = this;
			return CollResult;
		}
		public void CollectClusterConfiguration()
		{
			messenger.sendDebug(string.Format("Cluster {0} CollectClusterConfiguration() started.",clusterName));
			// A fresh ClusterConfiguration replaces any earlier one on each call, and Build sends
			// its requests here.
			clusterConfig = new ClusterConfiguration (this);
			clusterConfig.Build (credentials, messenger);
			messenger.sendDebug(string.Format("Cluster {0} CollectClusterConfiguration() returned.",clusterName));
		}
		public void SaveClusterConfig()
		{
			messenger.sendDebug(string.Format("Cluster {0} SaveClusterConfig() started.",clusterName));
			// CreateDirectory does nothing when the folder already exists.
			clusterConfigPath = Path.Combine(clusterPath,"configuration");
			Directory.CreateDirectory(clusterConfigPath);
			foreach (odct.FilerConfig.Section section in clusterConfig.Sections)
			{
				NaElement el = section.GetNaElement();
				// A section whose request failed holds null and is skipped, so no file is written
				// for it.
				if (el != null)
				{
					// WriteFile
					string xmlStr = el.ToPrettyString("");
					// Debug, copy up to 500 characters of the xml string to the task log.
					int charsToCopyToLog = 500;
					messenger.sendDebug(string.Format("****** {0}.ToPrettyString first {1} characters ******", section.GetSectionTitle(), charsToCopyToLog));
					// Math.Min keeps Substring inside the string: a 320-character XML is logged
					// whole, and a 2000-character one is logged only to its first 500 characters.
					messenger.sendDebug(xmlStr.Substring(0, Math.Min(charsToCopyToLog,xmlStr.Length)));
					messenger.sendDebug(string.Format("------ end {0}.ToPrettyString sample ------", section.GetSectionTitle()));
					// Save file path
					string filePath = Path.Combine(clusterConfigPath,string.Format("{0}.xml",section.GetSectionTitle()));
					// The file is named by the section title, for example
					// net-interface-get-iter-node1.xml. WriteAllText overwrites an earlier file of
					// that name, so two sections with the same title would leave only the last
					// one.
					File.WriteAllText(filePath,xmlStr);
				}
			}
			messenger.sendDebug(string.Format("Cluster {0} SaveClusterConfig() returned.",clusterName));
		}


	} // end public class Cluster

} // end namespace odct.Clusters
