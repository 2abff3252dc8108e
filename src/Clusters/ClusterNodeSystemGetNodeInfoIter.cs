/*
 * Fetches the system information record of one node, matched by its system name, as a
 * configuration section.
 */
using System;
// ODCT
using odct.FilerConfig;

namespace odct.Clusters
{
    public class ClusterNodeSystemGetNodeInfoIter : Section
	{
	    public const string ZapiCommand = "system-get-node-info-iter";
	    private ClusterNode cn;

		public ClusterNodeSystemGetNodeInfoIter(Credentials c, Messenger m, ClusterNode clusterNode) : base(c, m)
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
            messenger.sendDebug(String.Format("...GetNaElement(\"{0}\") started. Node={1}", ZapiCommand, cn.nodeName));
            NetApp.Manage.NaElement naQuery = new NetApp.Manage.NaElement("query");
            NetApp.Manage.NaElement naInfo = new NetApp.Manage.NaElement("system-info");
            // Putting the node name in system-name limits the query to the record with that name;
            // max-records of 1000 bounds the reply.
            NetApp.Manage.NaElement naSystemName = new NetApp.Manage.NaElement("system-name", cn.nodeName);
            naInfo.AddChildElement(naSystemName);
            naQuery.AddChildElement(naInfo);
            NetApp.Manage.NaElement api = new NetApp.Manage.NaElement(ZapiCommand);
			api.AddChildElement(naQuery);
            api.AddNewChild("max-records", "1000");
            return SafeInvokeElement(api);
        }
	}
}
