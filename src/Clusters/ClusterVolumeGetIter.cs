/*
 * Lists cluster volumes with volume-get-iter and reduces the reply to volume and owning-vserver
 * pairs for ClusterVolumeOptionsListInfo. Process requests up to 9999 records in a single call.
 * The constructor parses naElement only after FinishConstructor returns.
 */
using System;
using System.Collections.Generic;
using NetApp.Manage;

namespace odct.Clusters
{
    public class ClusterVolumeGetIter : FilerConfig.Section
    {
        public IEnumerable<VolumeVServerPair> volumeVServerPairs;

        public ClusterVolumeGetIter(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();

            NaElement attributesListEl = naElement.GetChildByName("attributes-list");
            List<NaElement> uuidAttributeLists = attributesListEl.GetChildren();

            List<VolumeVServerPair> vvpair = new List<VolumeVServerPair>();

            foreach (NaElement uuidAttributeList in uuidAttributeLists)
            {
                NaElement volumeIdAttributesEl = uuidAttributeList.GetChildByName("volume-id-attributes");
                string volumeName = volumeIdAttributesEl.GetChildContent("name");
                string vserverName = volumeIdAttributesEl.GetChildContent("owning-vserver-name");
                // Only a volume named exactly "vol0" is dropped, using a case-sensitive
                // comparison. A null name is kept, because Equals on the literal returns false for
                // null.
                if (!"vol0".Equals(volumeName))
                {
                    vvpair.Add(new VolumeVServerPair(volumeName, vserverName));
                }
            }

            volumeVServerPairs = vvpair;
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement volumeGetIter = new NaElement(GetZapiCommandString());
            volumeGetIter.AddNewChild("max-records", "9999");

            return SafeInvokeElement(volumeGetIter);
        }

        public override string GetZapiCommandString()
        {
            return "volume-get-iter";
        }
    }
}
