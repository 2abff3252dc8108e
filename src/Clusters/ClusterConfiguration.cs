/*
 * Builds the ordered list of sections collected for a cluster. The fixed sections come first. Then
 * come one volume-options section for each volume and vserver pair the volume listing reports, and
 * one adapter-info section for each node and adapter pair the adapter listing reports. The loops
 * read each listing's pairs right after constructing it. Build must run before Sections is read,
 * because the field stays null until then.
 */
using System.Collections.Generic;
using odct.FilerConfig;

namespace odct.Clusters
{
	public class ClusterConfiguration
	{
	    private Cluster thisCluster;
	    public IEnumerable<Section> Sections;

		public ClusterConfiguration (Cluster thisCluster)
		{
		    this.thisCluster = thisCluster;
		}
		/// <summary>
		/// The cluster-wide sections; the volume options and adapter details follow the lists
		/// that name them.
		/// </summary>
		public void Build(Credentials credentials, Messenger messenger)
		{
		    messenger.sendDebug("ClusterConfiguration.Build() started.");
		    List<Section> sections = new List<Section>();
		    sections.Add(new ClusterCli("node show -fields *", credentials, messenger));
		    sections.Add(new ClusterOptions(credentials, messenger));
		    ClusterVolumeGetIter volumeGetIter = new ClusterVolumeGetIter(credentials, messenger);
		    sections.Add(volumeGetIter);
		    // Each listing is added ahead of the sections derived from it, so the volume details
		    // follow the volume list and the adapter details follow the adapter list.
		    foreach (VolumeVServerPair volumeVServerPair in volumeGetIter.volumeVServerPairs)
		    {
		        sections.Add(new ClusterVolumeOptionsListInfo(credentials, messenger, volumeVServerPair));
		    }
		    ClusterStorageAdapterGetAdapterList adapterList = new ClusterStorageAdapterGetAdapterList(credentials, messenger);
		    sections.Add(adapterList);
		    foreach (NodeAdapterPair nodeAdapterPair in adapterList.NodeAdapterPairs)
		    {
		        sections.Add(new ClusterStorageAdapterGetAdapterInfo(credentials, messenger, nodeAdapterPair));
		    }
		    // Sections is assigned only after every section has been built, so an exception part
		    // way through leaves the earlier value in place.
		    Sections = sections;
		}
	}
}
