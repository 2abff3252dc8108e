/*
 * Reads the option list of one volume by sending volume-options-list-info tunnelled to its owning
 * vserver. Both names come from a VolumeVServerPair and are stored before FinishConstructor.
 * GetSectionTitle joins them so each volume gets a separate title.
 */
using System;
using NetApp.Manage;

namespace odct.Clusters
{
    public class ClusterVolumeOptionsListInfo : FilerConfig.Section
    {
        public string VolumeName;
        public string VServerName;

        public ClusterVolumeOptionsListInfo(Credentials c, Messenger m, VolumeVServerPair vv)
            : base(c, m)
        {
            VolumeName = vv.volumeName;
            VServerName = vv.vserverName;

            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement volumeopts = new NaElement(GetZapiCommandString());
            // Tunneling is set on the shared credentials just before the call and reset right
            // after it, so later sections using those credentials are not left pointed at this
            // vserver.
            credentials.naServer.SetVfilerTunneling(VServerName);
            volumeopts.AddNewChild("volume", VolumeName);
            messenger.sendDebug(String.Format("Trying volume {0}", VolumeName));
            NaElement returnValue = SafeInvokeElement(volumeopts);
            credentials.resetVfilerTunneling();

            return returnValue;
        }

        public override string GetZapiCommandString()
        {
            return "volume-options-list-info";
        }

        public override string GetSectionTitle()
        {
            return string.Format("{0}-{1}-{2}", GetZapiCommandString(), VServerName, VolumeName);
        }
    }
}
