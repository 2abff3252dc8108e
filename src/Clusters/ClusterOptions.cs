using NetApp.Manage;

namespace odct.Clusters
{
    /// <summary>
    /// Reads the cluster-wide options in one iterator call.
    /// </summary>
    public class ClusterOptions : FilerConfig.Section
    {
        public string Name { get; private set; }

        public ClusterOptions(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
        }

        public override string GetZapiCommandString()
        {
            return ("options-get-iter");
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {

            // Make our object and pass the command name to it
            NaElement options = new NaElement(GetZapiCommandString());
            // Requests up to 9999 option records in a single call.
            options.AddNewChild("max-records", "9999");

            // Pass the object to the API for execution. The SafeInvokeElement is a function 
            // that preforms the InvokeElem( ) function within a try-catch block to handle exceptions.
            return SafeInvokeElement(options);
        }
    }
}
