/*
 * Wraps single NetApp ZAPI calls to a storage system as Section subclasses, each naming its
 * command through GetZapiCommandString. Classes tied to one volume, aggregate, adapter or host
 * name override Process to build a request carrying that one parameter, send it through
 * credentials.naServer, and title themselves command-dash-name. List and info classes call
 * FinishConstructor first and then copy fields out of the reply held in naElement into public
 * properties. FilerConfigurationFactory holds the credentials and messenger and builds one
 * FilerConfiguration per factory, reused on later calls.
 */
#region using
using NetApp.Manage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Ionic.Zip;
using System.Diagnostics;
#endregion


namespace odct.FilerConfig
{
    /// <summary>
    /// Asks for the container of the one volume named at construction. VolumeName is assigned
    /// before FinishConstructor because Process reads it to build the request.
    /// </summary>
    public class VolumeGetContainer : Section
    {
        public string VolumeName;
        public VolumeGetContainer(Credentials c, Messenger m, string name)
            : base(c, m)
        {
            VolumeName = name;
            FinishConstructor();
        }

        /// <summary>
        /// Builds the request itself instead of calling base.Process, so the volume child can be
        /// added, and returns the unparsed reply.
        /// </summary>
        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement input = new NaElement(GetZapiCommandString());
            input.AddNewChild("volume", VolumeName);
            NaElement output = credentials.naServer.InvokeElem(input);
            return output;
        }
        public override string GetZapiCommandString()
        {
            return "volume-container";
        }
        /// <summary>
        /// With VolumeName vol1 the title is volume-container-vol1, which keeps the sections for
        /// different volumes apart.
        /// </summary>
        public override string GetSectionTitle()
        {
            return string.Format("{0}-{1}", GetZapiCommandString(),
                VolumeName);
        }
    }

    /// <summary>
    /// Same pattern as VolumeGetContainer, but asks for the option list of one volume.
    /// </summary>
    public class VolumeGetOptions : Section
    {
        public string VolumeName;
        public VolumeGetOptions(Credentials c, Messenger m, string name)
            : base(c, m)
        {
            VolumeName = name;
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement input = new NaElement(GetZapiCommandString());
            input.AddNewChild("volume", VolumeName);
            NaElement output = credentials.naServer.InvokeElem(input);
            return output;
        }
        public override string GetZapiCommandString()
        {
            return "volume-options-list-info";
        }
        /// <summary>
        /// For VolumeName vol1 this yields volume-options-list-info-vol1.
        /// </summary>
        public override string GetSectionTitle()
        {
            return string.Format("{0}-{1}", GetZapiCommandString(),
                VolumeName);
        }
    }


    /// <summary>
    /// Fetches details for one adapter; the name is sent as the adapter-name child, so it must be
    /// set before FinishConstructor.
    /// </summary>
    public class StorageAdapterGetAdapterInfo : Section
    {
        public string AdapterName;
        public StorageAdapterGetAdapterInfo(Credentials c, Messenger m, string name)
            : base(c, m)
        {
            AdapterName = name;
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement input = new NaElement(GetZapiCommandString());
            input.AddNewChild("adapter-name", AdapterName);
            NaElement output = credentials.naServer.InvokeElem(input);
            return output;
        }

        public override string GetZapiCommandString()
        {
            return "storage-adapter-get-adapter-info";
        }
        public override string GetSectionTitle()
        {
            return string.Format("{0}-{1}", GetZapiCommandString(), 
                AdapterName);
        }
    }

    /// <summary>
    /// Turns the aggr-list-info reply into a plain list of aggregate names, one per child of
    /// aggregates, kept in reply order.
    /// </summary>
    public class AggregatesGetAggregateList : Section
    {
        public IEnumerable<string> AggregateNames;
        public AggregatesGetAggregateList(Credentials c, Messenger m)
            : base(c, m)
        {
            // Must run before naElement is read below, since the reply is only available after it.
            FinishConstructor();
            NaElement aggregatesElem = naElement.GetChildByName("aggregates");
            List<NaElement> aggregateListInfo = aggregatesElem.GetChildren();
            List<string> aggrNames = new List<string>();
            foreach (NaElement aggrInfo in aggregateListInfo)
            {
                aggrNames.Add(aggrInfo.GetChildContent("name"));
            }
            AggregateNames = aggrNames;
        }
        public override string GetZapiCommandString()
        {
            return "aggr-list-info";
        }
    }

    /// <summary>
    /// Same shape as AggregatesGetAggregateList, but walks the volumes element and collects each
    /// volume's name child.
    /// </summary>
    public class VolumeGetList : Section
    {
        public IEnumerable<string> VolumeNames;
        public VolumeGetList(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
            NaElement volumesElem = naElement.GetChildByName("volumes");
            List<NaElement> volumeListInfo = volumesElem.GetChildren();
            List<string> volumeNames = new List<string>();
            foreach (NaElement volumeInfo in volumeListInfo)
            {
                volumeNames.Add(volumeInfo.GetChildContent("name"));
            }
            VolumeNames = volumeNames;
        }
        public override string GetZapiCommandString()
        {
            return "volume-list-info";
        }
    }

    /// <summary>
    /// Collects adapter names from the adapter-list element, reading the adapter-name child of each
    /// entry rather than a name child.
    /// </summary>
    public class StorageAdapterGetAdapterList : Section
    {
        public IEnumerable<string> AdapterNames;
        public StorageAdapterGetAdapterList(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
            NaElement adaptersElem = naElement.GetChildByName("adapter-list");
            List<NaElement> adapterListInfo = adaptersElem.GetChildren();
            List<string> adapterNames = new List<string>();
            foreach (NaElement adapterListElem in adapterListInfo)
            {
                adapterNames.Add(adapterListElem.GetChildContent("adapter-name"));
            }
            AdapterNames = adapterNames;
        }
        public override string GetZapiCommandString()
        {
            return "storage-adapter-get-adapter-list";
        }
    }

    /// <summary>
    /// Looks up the HA partner; Name is filled as a side effect of Process, not by the constructor.
    /// </summary>
    public class Partner : Section
    {
        public string Name { get; private set; }
        public Partner(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
        }
        public override string GetZapiCommandString()
        {
            return "cf-get-partner";
        }
        protected override NaElement Process(string specificZapiCommand = null)
        {
            // Uses the base request unchanged and only reads the partner child from the reply.
            NaElement e = base.Process();
            Name = e.GetChildContent("partner");
            return e;
        }
    }

    /// <summary>
    /// Reads the release string and decides the operating mode from the reply.
    /// </summary>
    public class SystemGetVersion : Section
    {
        public string SystemVersion { get; private set; }
        public bool Is7Mode { get; private set; }
        public SystemGetVersion(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
        }
        public override string GetZapiCommandString()
        {
            return "system-get-version";
        }
        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement result = base.Process(specificZapiCommand);
            string systemVersion = result.GetChildContent("version");

            // Takes the first run of three dot-separated numbers; for a version text containing
            // 8.2.1 this gives 8.2.1. With no such run the match fails and Groups[0].Value is the
            // empty string.
            Match m = Regex.Match(systemVersion, @"(\d+\.\d+\.\d+)");
            SystemVersion = m.Groups[0].Value;

            // determine 7 or cDot
            Is7Mode = Regex.IsMatch(systemVersion, "7-Mode");
            // Searches the whole serialized reply, lowercased, for an is-clustered element whose
            // text starts with true, so the check works whatever the case in the reply.
            bool isCDot = result.ToString().ToLower().Contains("<is-clustered>true");
            if (isCDot)
            {
                // Clustered systems stop here with an exception, so callers only get past this
                // section on 7-Mode style systems.
                throw new FilerConfigException("cDOT not implemented");
            }

            return result;
        }
    }

    /// <summary>
    /// Copies five identity fields out of the system-info element after FinishConstructor has
    /// fetched the reply.
    /// </summary>
    public class SystemInfo : Section
    {
        public string SystemName { get; private set; }
        public string SystemSerialNumber { get; private set; }
        public string SystemModel { get; private set; }
        public string SystemId { get; private set; }
        public string PartnerSystemId { get; private set; }

        public SystemInfo(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
            NaElement infoElem = naElement.GetChildByName("system-info");
            SystemName = infoElem.GetChildContent("system-name");
            SystemId = infoElem.GetChildContent("system-id");
            SystemSerialNumber = infoElem.GetChildContent("system-serial-number");
            SystemModel = infoElem.GetChildContent("system-model");
            PartnerSystemId = infoElem.GetChildContent("partner-system-id");
        }
        public override string GetZapiCommandString()
        {
            return "system-get-info";
        }
    }

    /// <summary>
    /// A CLI command through system-cli, titled by ClusterCli's rule, e.g. system-cli-sysconfig-a.
    /// </summary>
    public class SystemCli : odct.Clusters.ClusterCli
    {
        public SystemCli(string cmd, Credentials c, Messenger m)
            : base(cmd, c, m)
        { }
    }

    /// <summary>
    /// GetZapiCommandString returns the caller's string unchanged and no request children are added
    /// here, so one class can stand for any command name passed in.
    /// </summary>
    public class SimpleZapiCommand : Section
    {
        public string Command;
        public SimpleZapiCommand(string command, Credentials c, Messenger m)
            : base(c, m)
        {
            Command = command;
            FinishConstructor();
        }
        public override string GetZapiCommandString()
        {
            return Command;
        }
    }

    public class Clock : Section
    {
        /// <summary>
        /// A missing local-time falls back to 0, which yields the epoch itself; a value of 86400
        /// yields 1970-01-02 00:00 UTC.
        /// </summary>
        public DateTime FilerCurrentDateTime { get; private set; }
        public Clock(Credentials c, Messenger m)
            : base(c, m)
        {
            FinishConstructor();
            // local-time counts the seconds since 1970-01-01 UTC.
            FilerCurrentDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                .AddSeconds(naElement.GetChildLongValue("local-time", 0L));
        }
        public override string GetZapiCommandString()
        {
            return "clock-get-clock";
        }
    }

    public class Status : Section
    {
        public bool isHaPartner { get; private set; }
        public Status(Credentials c, Messenger m)
            : base(c, m)
        {
            // A failed call leaves naElement null, which means no partner.
            FinishConstructor();
            // Only the exact lowercase text true counts; TRUE, an empty value or a missing
            // is-enabled child all give false.
            isHaPartner = naElement != null && "true".Equals(naElement.GetChildContent("is-enabled"));
        }
        public override string GetZapiCommandString()
        {
            return "cf-status";
        }
    }

    /// <summary>
    /// Resolves a host name to an address; PartnerName must be set before FinishConstructor because
    /// Process sends it as host-name.
    /// </summary>
    public class PartnerNetResolve : Section
    {
        public string PartnerName;
        public string Address { get; private set; }
        public PartnerNetResolve(Credentials c, Messenger m, string partnerName)
            : base(c, m)
        {
            PartnerName = partnerName;
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement input = new NaElement(GetZapiCommandString());
            input.AddNewChild("host-name", PartnerName);
            NaElement output = credentials.naServer.InvokeElem(input);
            // Address takes the ip-address content inside the ip-addresses element, so the reply
            // is expected to contain that element.
            Address = output.GetChildByName("ip-addresses").GetChildContent("ip-address");
            return output;
        }
        public override string GetZapiCommandString()
        {
            return "net-resolve";
        }
        /// <summary>
        /// For PartnerName filer2 the title is net-resolve-filer2.
        /// </summary>
        public override string GetSectionTitle()
        {
            return string.Format("{0}-{1}", GetZapiCommandString(),
                PartnerName);
        }
    }

    /// <summary>
    /// Same pattern as VolumeGetOptions, sending the name as the aggregate child of
    /// aggr-options-list-info.
    /// </summary>
    public class AggregatesGetAggregateOptions : Section
    {
        public string AggregateName;
        public AggregatesGetAggregateOptions(Credentials c, Messenger m, string name)
            : base(c, m)
        {
            AggregateName = name;
            FinishConstructor();
        }

        protected override NaElement Process(string specificZapiCommand = null)
        {
            NaElement input = new NaElement(GetZapiCommandString());
            input.AddNewChild("aggregate", AggregateName);
            NaElement output = credentials.naServer.InvokeElem(input);
            return output;
        }
        public override string GetZapiCommandString()
        {
            return "aggr-options-list-info";
        }
        public override string GetSectionTitle()
        {
            return string.Format("{0}-{1}", GetZapiCommandString(),
                AggregateName);
        }
    }

    /// <summary>
    /// Keeps the connection details so FilerConfiguration can be built on demand.
    /// </summary>
    public class FilerConfigurationFactory
    {
        Credentials credentials;
        Messenger messenger;

        /// <summary>
        /// Cached result of Build; null until a build has completed.
        /// </summary>
        FilerConfiguration configuration;
        public FilerConfigurationFactory(Credentials c, Messenger m)
        {
            credentials = c; messenger = m;
            configuration = null;
        }
        public FilerConfiguration Build()
        {
            // The configuration is built only on the first call that succeeds, and later calls
            // return the same instance. If Build throws, the field stays null, so the next call
            // builds it again.
            if (configuration == null)
            {
                FilerConfiguration built = new FilerConfiguration();
                built.Build(credentials, messenger);
                configuration = built;
            }
            return configuration;
        }
    }

}
