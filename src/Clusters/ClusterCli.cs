/*
 * Sends one cluster shell command as the single arg of a system-cli ZAPI request through
 * SafeInvokeElement. GetZapiCommandString turns the command text into a hyphenated name for the
 * output.
 */
using System;
using NetApp.Manage;

namespace odct.Clusters
{
    public class ClusterCli : FilerConfig.Section
    {
        public const string ZapiCommand = "system-cli";

        private string cliCommand;

        public ClusterCli(string cmd, Credentials c, Messenger m): base(c,m)
        {
            cliCommand = cmd;
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            messenger.sendDebug(string.Format("...GetNaElement(\"{0}\") {1} started.", ZapiCommand, this.cliCommand));

            NaElement api = new NaElement(ZapiCommand);
            NaElement args = new NaElement("args");
            args.AddNewChild("arg", cliCommand);
            api.AddChildElement(args);

            return SafeInvokeElement(api);
        }

        public override string GetZapiCommandString()
        {
            // Example: "node show -fields *" becomes "node show-fields *", then
            // "node-show-fields-*", then "system-cli-node-show-fields-all". The " -" step runs
            // first so that option dashes are not doubled.
            return string.Format("{0}-{1}", ZapiCommand, cliCommand.Replace(" -", "-").Replace(" ", "-").Replace("*", "all"));
        }
    }
}
