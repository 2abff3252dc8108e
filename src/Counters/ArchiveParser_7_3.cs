/*
 * Writes 7.3-layout archives as CSV: one header line per requested object, then one line per
 * instance, where each instance carries a 96-byte name ahead of its counter values. The factory
 * also uses this parser for 8.1 cluster-mode archives.
 */
using System.Collections.Generic;

namespace odct.Counters
{
	public class ArchiveParser_7_3 : ArchiveParser
	{
        public ArchiveParser_7_3(string serial, Messenger m, ArchiveFileSource s, string p, Dictionary<string, int> requestedFrequencyByDottedId, bool writeXmlToPayload)
            : base(serial, m, s, p, requestedFrequencyByDottedId, writeXmlToPayload)
        { }

        protected override void writeHeaderRows()
        {

            // write out the header...
            foreach (int oid in neededOids)
            {
                if (countersAreRequestedByOid[oid])
                {
                    string objectName = counterDefinitions.GetObjectNameByOid(oid);
                    List<string> counterNames = getCounterNames(counterDefinitionListByOid[oid]);

                    // A format string with no placeholder writes only the literal column name. The
                    // five fixed columns come before one objectName:counterName column per
                    // counter, and getCounterNames expands each histogram into one column per
                    // bucket.
                    writer[oid].Write("instanceFlag", objectName);
                    writer[oid].Write(",TIMESTAMP");
                    writer[oid].Write(",msecs_since_boot", objectName);
                    writer[oid].Write(",instance_num", objectName);
                    writer[oid].Write(",instance_name", objectName);
                    foreach (string counterName in counterNames)
                    {
                        writer[oid].Write(",{0}:{1}", objectName, counterName);
                    }
                    writer[oid].WriteLine("");
                }
            }

        }

        protected override void writeDataRow(int thisRecordStart)
        {

            InstanceHeader ih = new InstanceHeader(ref allBytes, thisRecordStart);

            // Instance data begins 40 bytes past the record start. Each instance is a 96-byte
            // null-terminated name followed by its counters, and vaBase walks across all of them
            // as getCounterValues advances it by reference.
            int vaBase = thisRecordStart + 40;	// The instanceStart when looking at the base address to enable readingof multiple instances

            // The whole record is skipped unless at least one requested counter is collected at
            // this record's flag.
            if (countersAreRequestedByOid[(int)ih.oid]
                && hasCounterValues(ref allBytes, counterDefinitionListByOid[ih.oid], ih.instanceFlag, vaBase, thisRecordStart))
            {

                for (int i = 1; i <= ih.num_instances; i++)
                {
                    writer[ih.oid].Write("{0}", ih.instanceFlag.flagValue);
                    // Example: a unix_timestamp of 1000 and an archive msecs_since_boot of 50000,
                    // with an instance msecs_since_boot of 60000, give 1000000 + 60000 - 50000 =
                    // 1010000 ms.
                    writer[ih.oid].Write(",{0}", getTimestampFromMsecsSinceBoot(ih.msecs_since_boot));
                    writer[ih.oid].Write(",{0}", ih.msecs_since_boot);
                    writer[ih.oid].Write(",{0}", i);
                    string instanceName = CounterInstance.nullTerminatedBytesAsString(allBytes.getSubArray(vaBase, 96));
                    vaBase += 96;
                    writer[ih.oid].Write(",{0}", instanceName);

                    List<string> listOfCounterValues = getCounterValues(ref allBytes, counterDefinitionListByOid[ih.oid], ih.instanceFlag, ref vaBase, thisRecordStart);
                    writer[ih.oid].Write(",{0}", ArchiveParser.getStringListAsCsv(listOfCounterValues));
                    writer[ih.oid].WriteLine("");

                }
                rowsWrittenByOid[(int)ih.oid]++;
            }

        }

	}
}
