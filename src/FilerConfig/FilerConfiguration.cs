using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace odct.FilerConfig
{
    /// <summary>
    /// defines all the information required to create the FilerConfig/Summary payload for
    /// a single filer.
    /// </summary>
    public class FilerConfiguration
    {
        /// <summary>
        /// Tolerance for drift between the appliance's time and the local system time (usually
        /// the machine odct is running from).
        /// </summary>
        static TimeSpan ALLOWED_SLEW = TimeSpan.FromDays(7);

        /// <summary>
        /// The two lists differ only in the license command: license-list-info here and
        /// license-v2-list-info in the 8.2 list.
        /// </summary>
        public static readonly string[] SimpleZapiCommands_7_3 =
        {
            "system-get-ontapi-version"
            , "aggr-space-list-info"
            , "snapshot-reserve-list-info"
            , "options-list-info"
            , "storage-shelf-environment-list-info"
            , "net-ifconfig-get"
            , "fcp-adapter-list-info"
            , "iscsi-adapter-list-info"
            , "license-list-info"    
            , "disk-list-info"
        };

        public static readonly string[] SimpleZapiCommands_8_2 =
        {
            "system-get-ontapi-version"
            , "aggr-space-list-info"
            , "snapshot-reserve-list-info"
            , "options-list-info"
            , "storage-shelf-environment-list-info"
            , "net-ifconfig-get"
            , "fcp-adapter-list-info"
            , "iscsi-adapter-list-info"
            , "license-v2-list-info"
            , "disk-list-info"
        };

        public string SystemSerialNumber { get; private set; }
        public string SystemId { get; private set; }
        public string SystemName { get; private set; }
        public string SystemModel { get; private set; }
        public string SystemVersion { get; private set; }
        public bool Is7Mode { get; private set; }
        public string Address { get; private set; }
        public string PartnerSystemId { get; private set; }
        public string PartnerNetworkAddress { get; private set; }
        public string PartnerName { get; private set; }

        /// <summary>
        /// All the payload sections to be collected are enumreated here.
        /// </summary>
        public IEnumerable<Section> Sections;

        /// <summary>
        /// Simple attempts to potentially collect everything, then test and discard remaining.
        /// </summary>
        public string[] SimpleZapiCommands;

        /// <summary>
        /// Interrogates the filer and builds an object that represents the payload to be
        /// returned as FilerConfig/Summary.  This is also simultaneously used to populate the
        /// rearly version of the Telemetry ASUP that containes the key decoder ring for the
        /// payload configuration collected here.
        /// 
        /// The reason that these are enumerated and not reflected directory from the XML
        /// (other than the obvious hard-coding) is that the XML is intended to be "Final"
        /// form (not modifiable).
        /// </summary>
        /// <param name="credentials">Host and login identity for the controller.</param>
        /// <param name="messenger">Output stream for invocation and state messages intended
        /// to characterize the operation as well as for debugging or tracing, it's own
        /// exceptions, and sometimes the exceptions emmitted from the controller.</param>
        public void Build(Credentials credentials, Messenger messenger)
        {
            // Sections are appended in this order and kept in that order. Sections is assigned
            // only at the end, so an exception partway through leaves its previous value
            // untouched.
            messenger.sendDebug("FilerConfiguration.Build() started.");
            Address = credentials.Server;
            
            List<Section> sections = new List<Section>();

            SystemGetVersion systemGetVersion = new SystemGetVersion(credentials, messenger);
            SystemVersion = systemGetVersion.SystemVersion;
            Is7Mode = systemGetVersion.Is7Mode;
            sections.Add(systemGetVersion);

            sections.Add(new SystemCli("sysconfig -a", credentials, messenger)); // sysconfig -a
            sections.Add(new SystemCli("sysconfig -ac", credentials, messenger)); // sysconfig -ac

            Clock clock = new Clock(credentials, messenger);
            // The filer clock is compared against UTC now. Drift beyond seven days throws before
            // the clock section is added.
            if (!odct.Settings.TimeUtil.TimeSlewWithinRange(clock.FilerCurrentDateTime, DateTime.UtcNow, ALLOWED_SLEW))
            {
                // FYI OperationCanceledException is catch'ed in the logic for offline-file mode
                // which is to capture the configuration in the events the device is
                // completely un-reachable, after which we intend to create an empty payload
                // that simply enumerates the collections that /would have/ otherwise been
                // attempted.
                throw new OperationCanceledException("Local system time is too far out of range.");
            }
            sections.Add(clock);

            Status status = new Status(credentials, messenger);
            // The status section and both partner sections are added only for an HA pair. Without
            // a partner, PartnerName and PartnerNetworkAddress stay unset.
            if (status.isHaPartner)
            {
                sections.Add(status);
                Partner partner = new Partner(credentials, messenger);
                sections.Add(partner);
                PartnerName = partner.Name;
                PartnerNetResolve partnerNetResolve = new PartnerNetResolve(credentials, messenger, partner.Name);
                PartnerNetworkAddress = partnerNetResolve.Address;
                sections.Add(partnerNetResolve);
            }

            SystemInfo systemInfo = new SystemInfo(credentials, messenger);
            SystemSerialNumber = systemInfo.SystemSerialNumber;
            SystemId = systemInfo.SystemId;
            SystemName = systemInfo.SystemName;
            SystemModel = systemInfo.SystemModel;
            PartnerSystemId = systemInfo.PartnerSystemId;
            sections.Add(systemInfo);

            StorageAdapterGetAdapterList storageAdapterGetAdapterList = new StorageAdapterGetAdapterList(credentials, messenger);
            sections.Add(storageAdapterGetAdapterList);
            // Each adapter named in the list gets its own info section after the list section.
            foreach (string adapterName in storageAdapterGetAdapterList.AdapterNames)
            {
                sections.Add(new StorageAdapterGetAdapterInfo(credentials, messenger, adapterName));
            }

            AggregatesGetAggregateList aggregatesGetAggregateList = new AggregatesGetAggregateList(credentials, messenger);
            sections.Add(aggregatesGetAggregateList);
            foreach (string aggregateName in aggregatesGetAggregateList.AggregateNames)
            {
                sections.Add(new AggregatesGetAggregateOptions(credentials, messenger, aggregateName));
            }

            VolumeGetList volumeGetList = new VolumeGetList(credentials, messenger);
            sections.Add(volumeGetList);
            foreach (string volumeName in volumeGetList.VolumeNames)
            {
                sections.Add(new VolumeGetOptions(credentials, messenger, volumeName));
            }
            // Options sections for every volume come first, then all container sections, rather
            // than alternating per volume.
            foreach (string volumeName in volumeGetList.VolumeNames)
            {
                sections.Add(new VolumeGetContainer(credentials, messenger, volumeName));
            }

            // Patterns are anchored at the start and the dot matches any character. A version
            // beginning "8.1" selects the 7.3 list, a version beginning "8.2" selects the 8.2
            // list, and a null version makes Regex.Match throw.
            if (Regex.Match(SystemVersion, "^7.3").Success || Regex.Match(SystemVersion, "^8.1").Success)
            {
                SimpleZapiCommands = SimpleZapiCommands_7_3;
            }
            else
            {
                SimpleZapiCommands = SimpleZapiCommands_8_2;
            }
            foreach (string command in SimpleZapiCommands)
            {
                sections.Add(new SimpleZapiCommand(command, credentials, messenger));
            }

            Sections = sections;
        }
    }
}
