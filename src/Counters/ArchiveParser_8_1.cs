/*
 * Reuses the 8.2 header and row layout unchanged; the factory builds it for 8.1 archives outside
 * cluster mode.
 */
using System.Collections.Generic;

namespace odct.Counters
{
	public class ArchiveParser_8_1 : ArchiveParser_8_2
	{
        public ArchiveParser_8_1(string serial, Messenger m, ArchiveFileSource s, string p, Dictionary<string, int> requestedFrequencyByDottedId, bool writeXmlToPayload)
            : base(serial, m, s, p, requestedFrequencyByDottedId, writeXmlToPayload)
        { }
	}
}
