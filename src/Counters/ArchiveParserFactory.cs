/*
 * Picks the ArchiveParser subclass for an archive version string and turns the requested
 * application counters into per-counter frequency requests for that version before building the
 * parser. The constructor only stores its settings. Each Build call recomputes
 * requestedFrequencyByDottedId, and the chosen parser's constructor then reads and indexes the
 * whole archive.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using odct.Settings;

namespace odct.Counters
{
	public class ArchiveParserFactory
	{
        private string SystemSerialNo;
        private Messenger messenger;
		private ArchiveFileSource source;
		private string outputPath;
		private Dictionary<string, int> requestedFrequencyByDottedId; // dotted id
		private bool writeXmlToPayload;
        private bool isClusterMode;
        private string appCountersRequested;

        public ArchiveParserFactory(string serial, Messenger m, ArchiveFileSource src, string targetPath, string appCountersRequested, bool writeXmlToPayload, bool isClusterMode)
		{
            SystemSerialNo = serial;
            messenger = m;
			source = src;
			outputPath = targetPath;
            this.appCountersRequested = appCountersRequested;
			this.writeXmlToPayload = writeXmlToPayload;
			this.isClusterMode = isClusterMode;
        }



		/// <summary>
		/// The tests run in order against the start of version. 8.1 is split by isClusterMode:
		/// cluster mode gets the 7.3 row layout but the 8.1 counter mapping, called with its third
		/// argument true. Any other version returns null, so callers must check the result before
		/// using it.
		/// </summary>
		public ArchiveParser Build(string version)
		{
			// 7.3 return a 7_3 top performer
			if (Regex.Match(version, @"^7.3").Success)
			{
				requestedFrequencyByDottedId = OdctSettings.AppToPerfCounters(appCountersRequested, "7.3", false);
				return new ArchiveParser_7_3(SystemSerialNo, messenger, source, outputPath, requestedFrequencyByDottedId, writeXmlToPayload);
			}

			// cluster mode 8.1 return a 7_3 top performer
			if (Regex.Match(version, @"^8.1").Success && isClusterMode)
			{
				requestedFrequencyByDottedId = OdctSettings.AppToPerfCounters(appCountersRequested, "8.1", true);
				return new ArchiveParser_7_3(SystemSerialNo, messenger, source, outputPath, requestedFrequencyByDottedId, writeXmlToPayload);
			}

			// 7Mode and non-cluster mode:
			if (Regex.Match(version, @"^8.1").Success && !isClusterMode)
			{
				requestedFrequencyByDottedId = OdctSettings.AppToPerfCounters(appCountersRequested, "8.1", false);
				return new ArchiveParser_8_1(SystemSerialNo, messenger, source, outputPath, requestedFrequencyByDottedId, writeXmlToPayload);
			}

			// 8.2
			if (Regex.Match(version, @"^8.2").Success)
			{
				requestedFrequencyByDottedId = OdctSettings.AppToPerfCounters(appCountersRequested, "8.2", false);
				return new ArchiveParser_8_2(SystemSerialNo, messenger, source, outputPath, requestedFrequencyByDottedId, writeXmlToPayload);
			}

			return null;
		}
    }
}
