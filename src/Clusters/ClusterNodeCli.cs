/*
 * Runs one CLI command through the system-cli ZAPI and keeps the reply as a configuration section
 * titled after the command.
 */
using System;
// ODCT
using odct.FilerConfig;

namespace odct.Clusters
{
    public class ClusterNodeCli : Section
    {
        public const string ZapiCommand = "system-cli";
        private string cliCommand;
        private ClusterNode thisClusterNode;

        public ClusterNodeCli(ClusterNode cn, string cmd, Credentials c, Messenger m) : base(c, m)
		{
            thisClusterNode = cn;
            cliCommand = cmd;
			// The fields are set first because FinishConstructor runs Process at once, and Process
			// reads cliCommand.
			FinishConstructor();
		}
        protected override NetApp.Manage.NaElement Process(string specificZapiCommand = null)
        {
            // Overrides Section.Process
            messenger.sendDebug(String.Format("...GetNaElement(\"{0}\") {1} started.", ZapiCommand,cliCommand));
            NetApp.Manage.NaElement api = new NetApp.Manage.NaElement(ZapiCommand);
            NetApp.Manage.NaElement cmdArgs = new NetApp.Manage.NaElement("args");
            cmdArgs.AddNewChild("arg", cliCommand);
            api.AddChildElement(cmdArgs);
            return SafeInvokeElement(api);
        }
        public override String GetZapiCommandString()
        {
			// Overrides FilerConfig.Section.GetZapiCommandString()
            String tempStr = cliCommand.Replace(thisClusterNode.nodeName, "")
                                       .Replace("  ", " ")
                                       .Replace(" -", "-")
                                       .Replace(" ", "-")
                                       .Replace("*", "all");
            // For node n1 and "system node run n1 sysconfig -a", the replacements give
            // "system-node-run-sysconfig-a", so the title is
            // "system-cli-system-node-run-sysconfig-a". Every occurrence of the node name is
            // removed.
            return String.Format("{0}-{1}", ZapiCommand, tempStr);
        }
    }
}
