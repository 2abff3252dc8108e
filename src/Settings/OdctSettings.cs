/*
 * Serves the single settings object that reads collector options, host lists, log level and output
 * path from an XML settings file through the inherited SettingsFile getters. Each getter falls
 * back to a constant default when its section or key is absent. The instance is created either by
 * InitializeInstance or lazily by the Instance getter, both under one static lock, so
 * InitializeInstance must run before any Instance access or it throws. Counter definitions come
 * from two steps: AppToPerfCounters picks a base name-to-frequency table for an application, and
 * GetCounterDefinitions merges a comma-separated override string into that table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace odct.Settings
{
    /// <summary>
    /// Implementation of an XML static properties database that stores application properties for ODCT.
    /// </summary>
    public class OdctSettings : SettingsFile, ICollectorOptions
    {
        /// <summary>
        /// Section and key that hold the semicolon-separated host list read by GetHostConnections;
        /// DenyHttp reads its key from the same section.
        /// </summary>
        public const String FilerSection = "ControllerConnection";
        public const String Hosts = "Hosts";

        /// <summary>
        /// Sentinel that GetPerformanceFilesCollectionLimit turns into int.MaxValue, so a missing
        /// or unparsable limit means no limit.
        /// </summary>
        public const int CollectAllPerformanceFiles = -1;
        public const String LocalMachineSection = "LocalMachine";
        public const String TargetPath = "OutputTargetPath";

        /// <summary>
        /// Relative paths, so they resolve against the current directory at the time they are used.
        /// </summary>
        public const String DefaultTargetPath = @".\odcttest\dircopytest\dir1";
        public const String ParseTargetPath = @".\odcttest\parsetest\dir1";

        /// <summary>
        /// The levels rise with verbosity, from errors only at 0 to debug at 3. GetLogLevel returns
        /// the stored integer without checking that it falls in this range.
        /// </summary>
        public const int LOGLEVEL_ERROR = 0;
        public const int LOGLEVEL_WARNING = 1;
        public const int LOGLEVEL_INFO = 2;
        public const int LOGLEVEL_DEBUG = 3;

        public const string LogLevelKey = "LogLevel";
        public const int DefaultLogLevel = LOGLEVEL_INFO;

        public const string DebugSection = "Debug";

        public const string CollectOptionsSection = "Collection";
        /// <summary>
        /// GetBooleanValue reads this key and accepts true/yes/1 and false/no/0 in any case; any
        /// other text falls back to the default.
        /// </summary>
        public const string AutoCollectHaPartners = "AutoCollectHaPartners";
        public const bool AutoCollectHaPartnersDefault = true;

        public const string DeleteCcmaCopies = "DeleteCcmaCopies";
        public const bool DeleteCcmaCopiesDefault = true;

        /// <summary>
        /// TargetApp chooses the base counter table, and Counters holds the comma-separated "name"
        /// or "name:freq" overrides.
        /// </summary>
        public const string PredefinedApplicationKey = "TargetApp";
        public const string DefaultPredefinedApplication = "trt";
        public const string ExplictCountersKey = "Counters";
        public const string PerformanceFilesCollectionLimitKey = "PerformanceFilesCollectionLimit";

        /// <summary>
        /// Only system.system_model gets this frequency. In the merge, the smaller value wins, so a
        /// positive override of a 0 entry leaves it at 0.
        /// </summary>
        public const int ConfigCounterFrequency = 0;
        /// <summary>
        /// Frequency for every other built-in counter and for any override token that omits
        /// ":freq".
        /// </summary>
        public const int DefaultCounterFrequency = 4;

        /// <summary>
        /// Singleton slot; it is assigned only inside lock(objLock), in InitializeInstance and in
        /// the Instance getter.
        /// </summary>
        private static OdctSettings instance = null;
        private static object objLock = new object();

        public const string DenyHttpKey = "DoNotAllowHTTP";

        public const bool DenyHttpDefault = false;

        public const string InterfaceSection = "Interface";

        /// <summary>
        /// Used when a null filename is given; SettingsFile combines it with the current directory
        /// at construction.
        /// </summary>
        private const string DefaultFilename = "odct-settings.xml";

        /// <summary>
        /// Every table starts from the common set below, with 35 names, and then appends names for
        /// the version. Dictionary.Add throws ArgumentException on a duplicate name, so any new
        /// entry must not repeat a common one.
        /// </summary>
        public static Dictionary<String, int> AppToPerfCounters(string app, string version="", bool isClusterMode=false)
        {
            Dictionary<String, int> counters = new Dictionary<string, int>
            {
                // COMMON (BEGIN)
                { "system.system_model",     ConfigCounterFrequency },
                { "system.ontap_version",    DefaultCounterFrequency },
                { "system.serial_no",        DefaultCounterFrequency },
                { "system.system_id",        DefaultCounterFrequency },
                { "system.hostname",         DefaultCounterFrequency },

                { "system.nfs_ops",          DefaultCounterFrequency },
                { "system.cifs_ops",         DefaultCounterFrequency },
                { "system.http_ops",         DefaultCounterFrequency },
                { "system.fcp_ops",          DefaultCounterFrequency },
                { "system.iscsi_ops",        DefaultCounterFrequency },
                { "system.sys_read_latency_hist",  DefaultCounterFrequency },
                { "system.sys_write_latency_hist", DefaultCounterFrequency },
                { "system.sys_latency_hist",        DefaultCounterFrequency },

                { "system.net_data_recv",    DefaultCounterFrequency },
                { "system.net_data_sent",    DefaultCounterFrequency },

                { "system.disk_data_read",   DefaultCounterFrequency },
                { "system.disk_data_written",   DefaultCounterFrequency },
                { "system.cpu_busy",         DefaultCounterFrequency },
                { "system.cpu_elapsed_time", DefaultCounterFrequency },

                { "system.avg_processor_busy", DefaultCounterFrequency },
                { "system.cpu_elapsed_time1", DefaultCounterFrequency },
                { "system.total_processor_busy", DefaultCounterFrequency },
                { "system.cpu_elapsed_time2", DefaultCounterFrequency },
                { "system.num_processors",     DefaultCounterFrequency },

                { "volume.parent_aggr",    DefaultCounterFrequency },
                { "volume.avg_latency",    DefaultCounterFrequency },
                { "volume.total_ops",      DefaultCounterFrequency },
                { "volume.read_data",      DefaultCounterFrequency },
                { "volume.read_latency",   DefaultCounterFrequency },
                { "volume.read_ops",       DefaultCounterFrequency },
                { "volume.write_data",     DefaultCounterFrequency },
                { "volume.write_latency",  DefaultCounterFrequency },
                { "volume.write_ops",      DefaultCounterFrequency },
                { "volume.other_latency",  DefaultCounterFrequency },
                { "volume.other_ops",      DefaultCounterFrequency },
                // COMMON (END)
            };

            // Only "trt" gets extra counters. For any other app every path below ends in an empty
            // dictionary, and "synergy" is tested only to return early.
            if (DefaultPredefinedApplication.Equals(app))
            {
                // A null or empty version is handled like 7.3: cifs histograms and fcp, iscsi,
                // nfsv3 and nfsv4 counters bring the total to 35 + 18 = 53.
                // GetCounterDefinitions(app, string) passes no version, so "trt" always lands here
                // from that path.
                if (String.IsNullOrEmpty(version) || "7.3".Equals(version))
                {
                    counters.Add("cifs.cifs_read_latency_hist",       DefaultCounterFrequency);
                    counters.Add("cifs.cifs_write_latency_hist",      DefaultCounterFrequency);
                    counters.Add("fcp.fcp_read_data",                 DefaultCounterFrequency);
                    counters.Add("fcp.fcp_read_latency",              DefaultCounterFrequency);
                    counters.Add("fcp.fcp_read_ops",                  DefaultCounterFrequency);
                    counters.Add("fcp.fcp_write_data",                DefaultCounterFrequency);
                    counters.Add("fcp.fcp_write_latency",             DefaultCounterFrequency);
                    counters.Add("fcp.fcp_write_ops",                 DefaultCounterFrequency);
                    counters.Add("iscsi.iscsi_read_data",             DefaultCounterFrequency);
                    counters.Add("iscsi.iscsi_read_latency",          DefaultCounterFrequency);
                    counters.Add("iscsi.iscsi_read_ops",              DefaultCounterFrequency);
                    counters.Add("iscsi.iscsi_write_data",            DefaultCounterFrequency);
                    counters.Add("iscsi.iscsi_write_latency",         DefaultCounterFrequency);
                    counters.Add("iscsi.iscsi_write_ops",             DefaultCounterFrequency);
                    counters.Add("nfsv3.nfsv3_read_ops",              DefaultCounterFrequency);
                    counters.Add("nfsv3.nfsv3_write_ops",             DefaultCounterFrequency);
                    counters.Add("nfsv4.nfsv4_read_ops",              DefaultCounterFrequency);
                    counters.Add("nfsv4.nfsv4_write_ops",             DefaultCounterFrequency);
                    return counters;
                }
            }

            if (DefaultPredefinedApplication.Equals(app) && "8.1".Equals(version))
            {
                // 8.1 in cluster mode returns only the common set.
                if (isClusterMode)
                {
                    return counters;
                }
            }

            // 8.1 outside cluster mode adds volume.instance_name and the cifs, fcp and iscsi
            // counters but no nfs ones, then fails the later checks and reaches the final return.
            if (DefaultPredefinedApplication.Equals(app) && "8.1".Equals(version) && (!isClusterMode))
            {
                counters.Add("volume.instance_name",              DefaultCounterFrequency);
                counters.Add("cifs.cifs_read_latency_hist",       DefaultCounterFrequency);
                counters.Add("cifs.cifs_write_latency_hist",      DefaultCounterFrequency);
                counters.Add("fcp.fcp_read_data",                 DefaultCounterFrequency);
                counters.Add("fcp.fcp_read_latency",              DefaultCounterFrequency);
                counters.Add("fcp.fcp_read_ops",                  DefaultCounterFrequency);
                counters.Add("fcp.fcp_write_data",                DefaultCounterFrequency);
                counters.Add("fcp.fcp_write_latency",             DefaultCounterFrequency);
                counters.Add("fcp.fcp_write_ops",                 DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_read_data",             DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_read_latency",          DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_read_ops",              DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_write_data",            DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_write_latency",         DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_write_ops",             DefaultCounterFrequency);
            }

            // 8.2 ignores isClusterMode.
            if (DefaultPredefinedApplication.Equals(app) && "8.2".Equals(version))
            {
                // 8.2 adds hdd traffic, volume and vserver identity, fcp and iscsi data and ops,
                // and per-protocol volume read and write latencies, giving 35 + 21 = 56 names.
                counters.Add("system.hdd_data_read",                        DefaultCounterFrequency);
                counters.Add("system.hdd_data_written",                     DefaultCounterFrequency);

                counters.Add("volume.instance_name",                        DefaultCounterFrequency);
                counters.Add("volume.vserver_name",                         DefaultCounterFrequency);
                counters.Add("volume.vserver_uuid",                         DefaultCounterFrequency);

                counters.Add("fcp.fcp_read_data",                           DefaultCounterFrequency);
                counters.Add("fcp.fcp_read_ops",                            DefaultCounterFrequency);
                counters.Add("fcp.fcp_write_data",                          DefaultCounterFrequency);
                counters.Add("fcp.fcp_write_ops",                           DefaultCounterFrequency);
                
                counters.Add("iscsi.iscsi_read_data",                       DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_read_ops",                        DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_write_data",                      DefaultCounterFrequency);
                counters.Add("iscsi.iscsi_write_ops",                       DefaultCounterFrequency);

                counters.Add("volume.cifs_protocol_read_latency",           DefaultCounterFrequency);
                counters.Add("volume.cifs_protocol_write_latency",          DefaultCounterFrequency);
                counters.Add("volume.fcp_protocol_read_latency",            DefaultCounterFrequency);
                counters.Add("volume.fcp_protocol_write_latency",           DefaultCounterFrequency);
                counters.Add("volume.iscsi_protocol_read_latency",          DefaultCounterFrequency);
                counters.Add("volume.iscsi_protocol_write_latency",         DefaultCounterFrequency);
                counters.Add("volume.nfs_protocol_read_latency",            DefaultCounterFrequency);
                counters.Add("volume.nfs_protocol_write_latency",           DefaultCounterFrequency);
                return counters;
            }

            if ("synergy".Equals(app))
            {
                return new Dictionary<string, int>();
            }

            // "trt" with any other version, and 8.1 outside cluster mode, keeps what was built.
            return DefaultPredefinedApplication.Equals(app) ? counters : new Dictionary<string, int>();
        }

        /// <summary>
        /// Configure and create the instance of the OdctSettings.
        /// </summary>
        /// <param name="filename"></param>
        public static void InitializeInstance(string filename)
        {
            // The check and the assignment share objLock with the Instance getter, so two racing
            // callers cannot both create an instance.
            lock (objLock)
            {
                // This also throws when the Instance getter has already created the default-file
                // instance, so this method must be called before any Instance access.
                if (instance != null)
                    throw new System.InvalidOperationException("OdctSettings already initialized");

                instance = new OdctSettings(filename);
            }
        }

        /// <summary>
        /// Returns true if the instance has been created.
        /// </summary>
        /// <returns>True if the instance has been created.</returns>
        public static bool IsInit()
        {
            // Reads the field without taking objLock.
            return instance != null;
        }

        /// <summary>
        /// Getter property method to lazily access the global <c>Instance</c> object.
        /// </summary>
        /// <value>The static settings object for ODCT.</value>
        public static OdctSettings Instance
        {
            get
            {
                lock (objLock)
                {
                    // Creates the instance from the default settings file when InitializeInstance
                    // was never called.
                    if (instance == null)
                        instance = new OdctSettings(null);

                    return instance;
                }
            }
        }

        /// <summary>
        /// Private constructor for odct settings.
        /// </summary>
        private OdctSettings(string configuredFilename)
            : base(configuredFilename ?? DefaultFilename, true)
        {
        }

        /// <summary>
        /// Returns the value of the auto-collect HA Partners settings.
        /// </summary>
        /// <returns>true if the partner nodes will be collected, or false otherwise.</returns>
        public bool GetAutoCollectHaPartners()
        {
            // A missing key or unrecognised text yields AutoCollectHaPartnersDefault, which is
            // true.
            bool autoCollectHaPartners = GetBooleanValue(CollectOptionsSection, AutoCollectHaPartners, AutoCollectHaPartnersDefault);
            return autoCollectHaPartners;
        }

        public bool GetDeleteCcmaCopiesAfterProcessing()
        {
            // Parsed the same way; a missing key or unrecognised text yields true.
            bool deleteCcmaCopies = GetBooleanValue(CollectOptionsSection, DeleteCcmaCopies, DeleteCcmaCopiesDefault);

            return deleteCcmaCopies;
        }

        /**
         * Reads current settings and constructs a dictionary of name/integer tuples.
         * @return A Dictionary of counter settings.
         */
        public Dictionary<string, int> GetCounterDefinitions()
        {
            // TargetApp defaults to "trt". A missing Counters key gives an empty string, which
            // adds no overrides because its single empty token is skipped.
            string app = GetValue(CollectOptionsSection, PredefinedApplicationKey, DefaultPredefinedApplication);
            string counters = GetValue(CollectOptionsSection, ExplictCountersKey, string.Empty);            

            Dictionary<string, int> counterBundle = GetCounterDefinitions(app, counters);
            return counterBundle;
        }

        public string getAppCountersRequested()
        {
            // Returns the constant "trt", not the TargetApp value that GetCounterDefinitions
            // reads.
            return DefaultPredefinedApplication;
        }

        /// <summary>
        /// Name and frequency pair that parseCounter produces from one override token.
        /// </summary>
        private struct counter
        {
            public string name;
            public int freq;

            public counter(string name, int freq)
            {
                this.name = name;
                this.freq = freq;
            }

        }

        /**
         * Converts a string into a collection of counter names and their overridden frequency settings.
         * @param app The predefined application name. May be empty.
         * @param explicitCountersString A string representing the counters desired.
         */
        public static Dictionary<string, int> GetCounterDefinitions(string app, string explicitCountersString)
        {
            // Each comma-separated token is one override. explicitCountersString must not be null,
            // because Split is called on it directly.
            String[] explicitCounters = explicitCountersString.Split(',');

            counter c;

            Dictionary<string, int> defaultCounters = AppToPerfCounters(app); 
            // The overrides are merged into a copy of the base table.
            Dictionary<string, int> mergedDefaultAndExplictCounters = new Dictionary<string,int>(defaultCounters);

            foreach (String counterToParse in explicitCounters)
            {
                c = parseCounter(counterToParse);

                // Empty tokens are skipped, such as those from an empty string, doubled commas or
                // a token like ":5".
                if (String.IsNullOrEmpty(c.name))
                {
                    continue;
                }

                if (mergedDefaultAndExplictCounters.ContainsKey(c.name))
                {
                    // For a name already present, an explicit 0 keeps the current value, and any
                    // other value keeps the smaller of the two. For "volume.read_ops:2,
                    // volume.total_ops:9, volume.read_latency:0", read_ops becomes min(4, 2) = 2,
                    // total_ops stays at 4 and read_latency stays at 4.
                    mergedDefaultAndExplictCounters[c.name] = (c.freq == 0) ? mergedDefaultAndExplictCounters[c.name] : Math.Min(mergedDefaultAndExplictCounters[c.name], c.freq);
                }
                else
                {
                    // A new name takes the explicit value as given, including 0, or 4 when the
                    // token had no ':'.
                    mergedDefaultAndExplictCounters[c.name] = c.freq;
                }
            }

            return mergedDefaultAndExplictCounters;
        }

        /**
         * Converts a string with format, "counter_name:freq" into a counter object comprising a name and frequency.
         * @param c The string to convert to a name/freq tuple.
         * @return A counter tuple - a names with the supplied or default frequency.
         */
        private static counter parseCounter(string c)
        {
            // Only the whole token is trimmed, so a space before the ':' stays in the name. A
            // non-numeric frequency makes int.Parse throw FormatException, and text after a second
            // ':' is ignored.
            String[] tuple = c.Trim().Split(':');
            String name = tuple[0];
            int freq = (tuple.Length > 1 ? int.Parse(tuple[1]) : DefaultCounterFrequency);

            counter newCounter = new counter(name, freq);
            return newCounter;
        }

        /**
         * Accessor method for collecting an aggregated collection of the entire set 
         * of names of servers connected to over which the user is managing.
         * @return A list of Connection objects - hostname and credentials.
         */
        public ICollection<Credentials> GetHostConnections()
        {

            // Reads Hosts from the singleton and splits on ';'. Whitespace-only entries are
            // dropped, so "a; ;b" yields two entries, and each kept entry goes to Credentials
            // untrimmed with ',' as the second argument.
            String[] hostsArray = OdctSettings.Instance.GetValue
                                             (OdctSettings.FilerSection, OdctSettings.Hosts, "").Split(';');

            List<Credentials> hostsList = new List<Credentials>();
            foreach (String hostCredential in hostsArray)
            {
                if (!String.IsNullOrEmpty(hostCredential.Trim()))
                    hostsList.Add(new Credentials(hostCredential, ','));
            }

            return hostsList;
        }

        public bool DenyHttp()
        {
            // A missing key or unrecognised text returns DenyHttpDefault, which is false.
            return GetBooleanValue(FilerSection, DenyHttpKey, DenyHttpDefault);
        }

        /// <summary>
        /// Gets the value from configuration file specifying the maximum number of 
        /// performance files to collect. When the setting does not exist in the
        /// configuration file, or the map is empty, returns the constant value 
        /// <c>CollectAllPerformanceFiles</c> to indicate to the performance 
        /// collector not to place any limit. Any other value read and parsed is
        /// typecast to the calling environment.
        /// </summary>
        /// <returns>Maximum number of files to collect</returns>
        public int GetPerformanceFilesCollectionLimit()
        {
            // GetIntValue returns -1 both when the key is absent and when its text is not an
            // integer, so both cases mean no limit.
            int performanceFilesCollectionLimit = GetIntValue(CollectOptionsSection, PerformanceFilesCollectionLimitKey, CollectAllPerformanceFiles);
            if (performanceFilesCollectionLimit == CollectAllPerformanceFiles)
            {
                performanceFilesCollectionLimit = int.MaxValue;
            }
            // Any other stored value is returned unchanged, including 0 or a negative other than
            // -1.
            return performanceFilesCollectionLimit;
        }

        /// <summary>
        /// Read the value of the configured log level.
        /// </summary>
        /// <returns>Configured log level.</returns>
        public int GetLogLevel()
        {
            // A missing or non-integer LogLevel gives LOGLEVEL_INFO, which is 2.
            return GetIntValue(LocalMachineSection, LogLevelKey, DefaultLogLevel);
        }

        private String GetSettingDefaultValue(String key)
        {
            String value = String.Empty;

            return value;
        }

        /// <summary>
        /// Determines the target path to be used in custom data collection path functions,
        /// such as TC Lite.
        /// </summary>
        /// <returns>Path to the user-specified output file.</returns>
        public String GetTargetPath()
        {
            // The stored text is returned as is. Only a missing key falls back to the relative
            // default path; an empty element yields an empty string.
            return GetValue(LocalMachineSection, TargetPath, DefaultTargetPath);
        }
    }
}
