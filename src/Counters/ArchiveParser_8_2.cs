/*
 * Writes 8.2-layout archives as CSV in the same way as the 7.3 parser, but without an instance
 * name, so each instance's counter values follow the previous instance's directly.
 */
using System.Collections.Generic;

namespace odct.Counters
{
	public class ArchiveParser_8_2 : ArchiveParser
	{
        public ArchiveParser_8_2(string serial, Messenger m, ArchiveFileSource s, string p, Dictionary<string, int> requestedFrequencyByDottedId, bool writeXmlToPayload)
            : base(serial,m,s,p,requestedFrequencyByDottedId, writeXmlToPayload)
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

					// Four fixed columns come first, then one objectName:counterName column per
					// counter or histogram bucket. The objectName argument in these Write calls is
					// unused because the formats have no placeholder.
					writer[oid].Write("instanceFlag", objectName);
					writer[oid].Write(",TIMESTAMP");
					writer[oid].Write(",msecs_since_boot", objectName);
					writer[oid].Write(",instance_num", objectName);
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

			// getCounterValues advances vaBase by reference past each counter whose flag overlaps
			// the instance flag, so instance two starts where instance one's counters end.
			int vaBase = thisRecordStart + 40;	// The instanceStart when looking at the base address to enable readingof multiple instances
			if (countersAreRequestedByOid[(int)ih.oid] 
				&& hasCounterValues(ref allBytes, counterDefinitionListByOid[ih.oid], ih.instanceFlag, vaBase, thisRecordStart))
			{

				for (int i = 1; i <= ih.num_instances; i++)
				{
					writer[ih.oid].Write("{0}", ih.instanceFlag.flagValue);
					writer[ih.oid].Write(",{0}", getTimestampFromMsecsSinceBoot(ih.msecs_since_boot));
					writer[ih.oid].Write(",{0}", ih.msecs_since_boot);
					writer[ih.oid].Write(",{0}", i);

					List<string> listOfCounterValues = getCounterValues(ref allBytes, counterDefinitionListByOid[ih.oid], ih.instanceFlag, ref vaBase, thisRecordStart);
					writer[ih.oid].Write(",{0}", ArchiveParser.getStringListAsCsv(listOfCounterValues));
					writer[ih.oid].WriteLine("");

				}
				// This counts records, not lines: a record with three instances adds one.
				rowsWrittenByOid[(int)ih.oid]++;
			}


		}

	}
}
