using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace odct.Settings
{
    /// <summary>
    /// Data structure that defines the parameters of the data collection processes.
    /// </summary>
    public class CollectorOptions : ICollectorOptions
    {
        /// <summary>
        /// When true, collects the peer nodes (ie, not just the specified controllers).
        /// </summary>
        public bool AutoCollectHaPartner { get; set; }
        
        /// <summary>
        /// A dictionary of names for performance counters. The keys are the names of the
        /// performance counters. The values are specific frequencies to be used for
        /// collecting the values of the corresponding counters.
        /// </summary>
        public Dictionary<String, int> Counters { get; set; }

        /// <summary>
        /// Method form of the property, required by ICollectorOptions.
        /// </summary>
        public bool GetAutoCollectHaPartners() { return AutoCollectHaPartner; }

        public string AppCountersRequested { get; set; }

        /// <summary>
        /// Never returns null; an unset Counters yields a new empty dictionary, so writes to that
        /// result are not kept.
        /// </summary>
        public Dictionary<String, int> GetCounterDefinitions()
        {
            if (Counters == null)
            {
                return new Dictionary<string, int>();
            }
            else
            {
                return Counters;
            }
        }

        public string getAppCountersRequested()
        {
            return AppCountersRequested;
        }
    }
}
