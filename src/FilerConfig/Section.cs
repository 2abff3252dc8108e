/*
 * Base for configuration sections, each holding one ZAPI reply. The reply is fetched once when a
 * subclass calls FinishConstructor and is read later through GetNaElement. GetZapiCommandString
 * names each section and also gives its title.
 */
using System;
using NetApp.Manage;

namespace odct.FilerConfig
{
    public abstract class Section
    {
		protected Credentials credentials;
		protected Messenger messenger;
		protected NaElement naElement { get; private set; }

		public Section(Credentials c, Messenger m)
        {
			credentials = c;
            messenger = m;
        }
        public abstract string GetZapiCommandString();
        public virtual string GetSectionTitle()
        {
            return GetZapiCommandString();
        }
        /// <summary>
        /// Subclasses call this last in their constructors, after setting the fields that Process
        /// reads.
        /// </summary>
        protected void FinishConstructor()
        {
            naElement = Process();
        }
        protected virtual NaElement Process(string specificZapiCommand = null)
        {
            string zapiCommand = (specificZapiCommand != null ? specificZapiCommand : GetZapiCommandString());
            NaElement api = new NaElement(zapiCommand);
            return SafeInvokeElement(api);
        }
        /// <summary>
        /// Any exception from the call is logged as a warning and becomes a null result, so one
        /// failed request does not stop the sections that follow.
        /// </summary>
        protected NaElement SafeInvokeElement(NaElement api) {
            NaElement result = null;
            try
            {
                messenger.sendDebug(String.Format("Trying SafeInvokeElement for section {0}.", api.GetName()));
                result = credentials.naServer.InvokeElem(api);
            }
            catch (Exception ex)
            {
                messenger.sendWarning(String.Format("...Unexpected error in Section.Process(): {0}", ex.Message));
            }
            messenger.sendDebug(String.Format("...SafeInvokeElement for section {0} returning.", api.GetName()));
            return result;
        }
		public NaElement GetNaElement()
        {
            return naElement;
        }
    }
}
