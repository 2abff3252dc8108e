using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;

// this file contain a collection of classes.
// ArchiveParser is an abstract class - an attempt to vaguely have some idea of what it will look like
// ArchiveParserFactory is a simple factory that will build an ArchiveParser class from an archive file input.
// ArchiveParser_7_3 is a class that will transform a 7.3 archive file into CSV files.
// ArchiveParser_8_2 is a class that will transform a 8.2 archive file into CSV files.

namespace odct.Counters
{
	/// <summary>
	/// The constructor reads the whole archive and builds all lookups up front. processRecords then
	/// makes a single pass over the binary records after the XML header.
	/// </summary>
	public abstract class ArchiveParser
	{
		protected string SystemSerialNo;
		protected Messenger messenger;
		public ArchiveFileSource source;
		public string outputPath;

		public byte[] allBytes;	// allBytes - the entire contents of the file.
		public int xmlEnd;					// record the xmlEnd to avoid recalculation. 

		protected CounterDefinitions counterDefinitions;
		protected List<int> neededOids;			            // a list of OIDs that you need to create a csv file for.
		protected Dictionary<long, CounterDefinitionLookup> counterDefinitionLookupByOid;                     // Lookup for the counterlist to build the headers and the row values.
		protected Dictionary<long, List<CounterDefinition>> counterDefinitionListByOid;	                      // Counter list in counter ID order for the row values.
		protected Dictionary<long, StreamWriter> writer;			    // Dictionary of StreamWriter objects to write the content into
		protected Dictionary<int, int> rowsWrittenByOid;		    // Number of rows written by CSV - used to decide whether to delete empty csvs.

		protected Dictionary<string, int> requestedFrequencyByDottedId;
		protected Dictionary<string, long> collectedFrequencyByDottedId; // Counter (flag) for how often a counter, "volume.vol1.read_blocks", will be collected.
		protected Dictionary<int, long> neededFrequencyByOid;    // Counter (flag) for how often a counter in a section (and therefore in a record) will need to be collected. 
		protected Dictionary<int, bool> countersAreRequestedByOid ;  // Tells whether any counters are derived from that object/section. if not, the subsequent csv file will not be opened
		private bool writeXmlToPayload;


		#region Methods that have the potential to be overridden by inheriting classes

		protected abstract void writeHeaderRows();
		protected abstract void writeDataRow(int thisRecordStart);

		#endregion

		/// <summary>
		/// If any requested dotted id is absent from the archive's definitions, the frequency and
		/// requested-by-oid calculations fail in the constructor.
		/// </summary>
		public ArchiveParser(string serial, Messenger m, ArchiveFileSource s, string p, Dictionary<string, int> requestedFrequencyByDottedId, bool writeXmlToPayload)		//CSTR
		{
            SystemSerialNo = serial;
            messenger = m;
            messenger.sendInfo(String.Format("<{0}> ArchiveParser constructor started with output path: {1}.", SystemSerialNo, p));
			source = s;
			outputPath = p;
			this.requestedFrequencyByDottedId = requestedFrequencyByDottedId;

		
			this.writeXmlToPayload = writeXmlToPayload;

            messenger.sendDebug(String.Format("<{0}> ArchiveParser constructor now reading: {1}", SystemSerialNo, source.Filename));

			allBytes = source.ReadAsBytes();
			// xmlEnd is the index of the '>' of "</archive>". Slices taking xmlEnd+1 bytes
			// therefore end with the closing tag.
			xmlEnd = findXmlEnd();

            messenger.sendDebug(String.Format("<{0}> ArchiveParser constructor now creating counterDefinitions.", SystemSerialNo));
			counterDefinitions = new CounterDefinitions(getArchiveXmlAsString(), requestedFrequencyByDottedId);
			neededOids = counterDefinitions.GetOidsToCollect();

			// the three lookup dictionaries basically rehash the same information to make it available at different points in the processing.
			counterDefinitionLookupByOid = new Dictionary<long, CounterDefinitionLookup>();
			counterDefinitionListByOid = new Dictionary<long, List<CounterDefinition>>();

            messenger.sendDebug(String.Format("<{0}> ArchiveParser constructor now creating counterDefinition lookups.", SystemSerialNo));
			foreach (int oid in neededOids)
			{
				counterDefinitionLookupByOid[oid] = new CounterDefinitionLookup(getArchiveXmlAsString(), counterDefinitions.GetObjectNameByOid(oid));
				counterDefinitionListByOid[oid] = counterDefinitionLookupByOid[oid].GetCounterDefinitionListSortedByCounterId();
			}

			// this dictionary maps the the frequency value that would be requested if a counter apply simple datatype rules.
			// in other words, given 2,1,2 is the set of values input to a counter, it's probably phrased as 
			//      if counter is a histogram, looking for x, then require the lowest
            messenger.sendDebug(String.Format("<{0}> ArchiveParser constructor now calculating collectedFrequencyByDottedId.", SystemSerialNo));
			collectedFrequencyByDottedId = calcCollectedFrequencyByDottedItem(requestedFrequencyByDottedId);

			// the minimum frequency is calculated by oid by getting the flag value that represents the lowest value of any counter in this section.
            messenger.sendDebug(String.Format("<{0}> ArchiveParser constructor now calculating neededFrequencyByDottedId.", SystemSerialNo));
			neededFrequencyByOid = calcNeededFrequencyByOid(collectedFrequencyByDottedId);
            messenger.sendDebug(String.Format("<{0}> ArchiveParser constructor now calculating countersAreRequestedByOid.", SystemSerialNo));
			countersAreRequestedByOid = calcCountersAreRequestedByOid(collectedFrequencyByDottedId);

			writer = new Dictionary<long, StreamWriter>();

			rowsWrittenByOid = new Dictionary<int, int>();

		}



		/// <summary>
		/// Only oids with at least one requested counter get a true entry. Other needed oids have
		/// no key, so indexing them throws KeyNotFoundException.
		/// </summary>
		protected Dictionary<int, bool> calcCountersAreRequestedByOid(Dictionary<string, long> collectedFrequencyByDottedId)
		{
			Dictionary<int, bool> d = new Dictionary<int, bool>();
			CounterDefinition counterDef;
			foreach (KeyValuePair<string, long> req in collectedFrequencyByDottedId)
			{
				counterDef = counterDefinitions.GetCounterDefinitionByDottedName(req.Key);
				d[counterDef.oid] = true;
			}
			return d;
		}

		/// <summary>
		/// The flags of all counters in an object are OR-ed together, so a record passes if it
		/// matches any counter's frequency bit.
		/// </summary>
		public Dictionary<int, long> calcNeededFrequencyByOid(Dictionary<string, long> collected)
		{
			Dictionary<int, long> d = new Dictionary<int, long>();
			foreach (KeyValuePair<string, long> req in collected)
			{
				string dottedId = req.Key;
				string[] dottedIds = dottedId.Split('.');
				string objectName = dottedIds[0];
				// The object name is the text before the first dot, so an object name containing a
				// dot would resolve to the wrong oid.
				int oid = (int)counterDefinitions.GetOidByObjectName(objectName);

				if (d.ContainsKey(oid))
				{
					d[oid] = d[oid] | collected[dottedId];
				}
				else
				{
					d[oid] = collected[dottedId];
				}
			}
			return d;
		}

		public Dictionary<string, long> calcCollectedFrequencyByDottedItem(Dictionary<string, int> requestedFrequencyByDottedItem)
		{
			Dictionary<string, long> d = new Dictionary<string, long>();
			foreach (KeyValuePair<string, int> req in requestedFrequencyByDottedItem)
			{ 
				string dottedName = req.Key;
				CounterDefinition counterDef = counterDefinitions.GetCounterDefinitionByDottedName(dottedName);
				// Bits 17 to 21 of the counter flag (mask 0x3E0000) hold its timer bit.
				long timer = counterDef.flag & 0x3E0000;
				long flagValue;
				switch(req.Value)
				{
					case 0:
						flagValue = 1 << 17;
						break;
					case 1:
						if(timer == 1 << 17 || timer > 1 << 18) 
							flagValue = timer;
						else
							flagValue = 1 << 18;
						break;
					case 2:
						if(timer == 1 << 17 || timer > 1 << 19) 
							flagValue = timer;
						else
							flagValue = 1 << 19;
						break;
					case 3:
						if(timer == 1 << 17 || timer > 1 << 20) 
							flagValue = timer;
						else
							flagValue = 1 << 20;
						break;
					case 4:
						if(timer == 1 << 17)
							flagValue = timer;
						else
							flagValue = 1 << 21;
						break;
					default:
						flagValue = 1 << 17;
						break;

				}
				// Add throws on a duplicate key, but the keys come from a dictionary so they are
				// unique.
				d.Add(dottedName, flagValue);

			}
			return d;
		}

		public string getArchiveXmlAsString()
		{
			byte[] xmlBytes = allBytes.getSubArray(0, xmlEnd + 1);
			return Encoding.UTF8.GetString(xmlBytes);
		}

		public static string getArchiveXmlAsString(string filepath)
		{
			byte[] allBytes = File.ReadAllBytes(filepath);
			int xmlEnd = 0;
			byte[] marker = Encoding.ASCII.GetBytes("</archive>");
			// If the marker is missing, xmlEnd stays as set by Contains and the slice may be empty
			// or wrong.
			allBytes.Contains(ref marker, out xmlEnd);
			byte[] xmlBytes = allBytes.getSubArray(0, xmlEnd + 1);
			return Encoding.UTF8.GetString(xmlBytes);

		}

		public int writeXMLAsFile()		// writeXMLAsFile - finds the end of the xml section and writes it out as an XML file..
		{
			string filename = source.Filename + ".xml";

			byte[] xmlBytes = allBytes.getSubArray(0,xmlEnd + 1);
			File.WriteAllBytes(filename, xmlBytes);

			return 1;
		}

		public int findXmlEnd()
		{
			int xmlEnd = 0;
			byte[] end = Encoding.ASCII.GetBytes("</archive>");
			if (allBytes.Contains(ref end, out xmlEnd))
			{
				this.xmlEnd = xmlEnd;
				return xmlEnd;
			}
			// On failure this returns -1 and leaves the field unchanged. The constructor then
			// stores -1, and the slices become empty.
			return -1;
		}

		public int processRecords()
		{
            //Processing a record consists of writing the header row if it's the first time through,
            //writing a CSV row if it's needed, (otherwise skipping the record),
            //then preparing for the next record to be read

			if (writeXmlToPayload)
            {
				writeXmlMetadataToPayload();
			}

			// Records start two bytes past the '>' of "</archive>", after one newline. This assumes
			// the binary area starts at that fixed offset.
			int thisRecordStart = xmlEnd + 2;

			// The output files and headers must exist before any writeDataRow call, because rows
			// index writer by oid.
			PrepareOutputFiles();

			try
			{
				while (thisRecordStart < allBytes.Length)
				{
					// getRecordEnd throws on a zero or overrunning length, which aborts the whole
					// archive; the writers are closed all the same.
					int thisRecordEnd = getRecordEnd(thisRecordStart);

					InstanceHeader ih = new InstanceHeader(ref allBytes, thisRecordStart);
					if (recordIsNeeded(ih))
					{
						writeDataRow(thisRecordStart);
					}
					thisRecordStart = thisRecordEnd + 1;
				}
			}
			finally
			{
				CloseOutputFiles();
			}

			return 1;
		}

		private void writeXmlMetadataToPayload()
		{
			string diagnosticsFolder = Path.Combine(outputPath, "diagnostics");
			string xmlFilename = String.Format("{0}.xml", Path.GetFileNameWithoutExtension(source.Filename));
			string destinationPath = Path.Combine(diagnosticsFolder, xmlFilename);

			if (!Directory.Exists(diagnosticsFolder)) 
			{
				Directory.CreateDirectory(diagnosticsFolder);
			}
			File.WriteAllText(destinationPath, getArchiveXmlAsString());
		}


		protected bool recordIsNeeded(InstanceHeader ih)
		{
			// flag comparison:
			//	allow if the sections/record requested in the user's requested/collected flags

			long oid = ih.oid;

			// check the oid requested
			if (!neededOids.Contains((int)oid))
				return false;

			// check the flag requested
			if ((neededFrequencyByOid[(int)oid] & ih.instanceFlag.flagValue) == 0)
				return false;

			return true;
		}

		protected void CloseOutputFiles()		//CloseOutputFiles - Run through the dictionary of all stream writers and close the
		{										// streams.
			foreach (long oid in writer.Keys)
			{
				// Writers are closed but not deleted, so csv files with no rows remain.
				// rowsWrittenByOid is only counted here.
				writer[oid].Close();
			}
		}

		// make sure the directory is in place to populate
		// open up a counters <perfinst> file for each counter:
		// 
		protected void PrepareOutputFiles()
		{
			string countersFolder = Path.Combine(outputPath, "counters");
			// The folder and hour come from the archive's unix_timestamp in UTC, so a rerun of the
			// same hour overwrites hour_HH.csv.
			string folderDate = String.Format("{0:yyyy-MM-dd}", getArchiveDateTime());
			string folderDateTime = Path.Combine(countersFolder, folderDate);

			foreach (int oid in neededOids)
			{
				string folderObjectType = Path.Combine(folderDateTime, counterDefinitions.GetObjectNameByOid(oid));
				if (!Directory.Exists(folderObjectType))
					Directory.CreateDirectory(folderObjectType);

				// This throws for an oid with no requested counters, since such oids have no entry
				// in countersAreRequestedByOid.
				if (countersAreRequestedByOid[oid])
				{
					string fileOutputFull = Path.Combine(folderObjectType, String.Format("hour_{0:HH}.csv", getArchiveDateTime()));
                    messenger.sendDebug(String.Format("<{0}> ...writing payload {1}",SystemSerialNo, fileOutputFull));
					writer[oid] = new StreamWriter(fileOutputFull);
					rowsWrittenByOid[oid] = 0;
				}
			}
			writeHeaderRows();

		}

		// getCounterNames returns a string list of all the counter names items being processed.  
		// Histograms are enumerated with the format <counterName>:<histogramItem>
		public List<string> getCounterNames(List<CounterDefinition> counters)
		{
			List<string> r = new List<string>();
			foreach (CounterDefinition counter in counters)
			{
				if (!counter.isHistogram())
				{
					r.Add(counter.counterName);
				}
				else
				{
					for (int i = 0; i < counter.x_name.Length; i++)
					{
						r.Add(String.Format("{0}:{1}", counter.counterName, counter.x_name[i]));
					}
				}
			}
			return r;
		}

		// getCounterValues processes a spreadsheet-row's worth of counter data
		// in an ideal world the checking based on the collection frequency would happen here. */
		public List<string> getCounterValues(ref byte[] bytes, List<CounterDefinition> counterDefinitionList, Flag instanceFlag, ref int counterAreaStart, int recordStart)
		{
			// vaBase only advances past counters whose flag matches the record's instance flag.
			// Unmatched counters occupy no bytes in this record.
			int vaBase = counterAreaStart;		// Go through and remove the pointer stuff by just using vaBase to store the counterAreaStart for each instance.
			InstanceHeader ih = new InstanceHeader(ref allBytes, recordStart);
			string objectName = counterDefinitions.GetObjectNameByOid((int)ih.oid);


			List<string> listOfCounterValues = new List<string>();					// This will be the List of Csv values, for 
			foreach (CounterDefinition counterDef in counterDefinitionList)			// One mgwd_process in one archive instance.
			{

				string dottedId = String.Format("{0}.{1}", objectName, counterDef.counterName);
				bool dottedIdRequested = collectedFrequencyByDottedId.ContainsKey(dottedId) ;

                if (!counterDef.isHistogram())
                {
                    if (dottedIdRequested && (collectedFrequencyByDottedId[dottedId] & ih.instanceFlag.flagValue) > 0)
                    {
                        CounterInstance ci = new CounterInstance(ref bytes, counterDef.ctype, vaBase, counterDef.size);
                        listOfCounterValues.Add(ci.CounterAsString);
                    }
                    else
                    {
                        // An empty value keeps the column aligned with the header when a counter
                        // is not requested at this frequency.
                        listOfCounterValues.Add("");
                    }
                }
                else
                {
                    listOfCounterValues.AddRange(getHistogramValues(ref bytes, counterDef, instanceFlag, vaBase, dottedIdRequested));
                }

                // Regardless, update the instance pointer to move onto the next counter 
                if ((counterDef.flag & ih.instanceFlag.flagValue) > 0)
                    vaBase += counterDef.size;

			}

			// The advanced offset is returned through the ref parameter, so the next instance in
			// the same record starts after this one.
			counterAreaStart = vaBase;
			return listOfCounterValues;

		}

		public List<string> getHistogramValues(ref byte[] bytes, CounterDefinition counterDef, Flag instanceFlag, int histogramStart, bool valuesAreRequested)
		{
			int vaBase = histogramStart;
			CounterInstance ci = null;
			List<string> listOfCounterValues = new List<string>();
			
			// The item count is the total size divided by the element size. For example, size 80
			// with cTypeSize 8 gives 10 items.
			int noOfHistogramItems = counterDef.size / counterDef.cTypeSize;

			// Account for the instances that aren't relevant and/or where type is <= 37 
			if (valuesAreRequested && (instanceFlag.flagValue & counterDef.flag) > 0)
			{
				for (int j = 0; j < noOfHistogramItems; j++)
				{
					ci = new CounterInstance(ref bytes, counterDef.ctype, vaBase, counterDef.cTypeSize);
					listOfCounterValues.Add(ci.CounterAsString);
					vaBase += counterDef.cTypeSize;
				}
			}
			else
			{
				for (int j = 0; j < noOfHistogramItems; j++)
				{
					listOfCounterValues.Add("");
				}
			}

			return listOfCounterValues;

		}

		/// <summary>
		/// This only checks whether any counter in the object is requested at this record's
		/// frequency. It returns on the first match, and vaBase is never read.
		/// </summary>
		public bool hasCounterValues(ref byte[] bytes, List<CounterDefinition> counterDefinitionList, Flag instanceFlag, int counterAreaStart, int recordStart)
		{
			int vaBase = counterAreaStart;		// Go through and remove the pointer stuff by just using vaBase to store the counterAreaStart for each instance.
			InstanceHeader ih = new InstanceHeader(ref allBytes, recordStart);
			string objectName = counterDefinitions.GetObjectNameByOid((int)ih.oid);

			foreach (CounterDefinition counterDef in counterDefinitionList)			// One mgwd_process in one archive instance.
			{

				string dottedId = String.Format("{0}.{1}", objectName, counterDef.counterName);
				if (collectedFrequencyByDottedId.ContainsKey(dottedId) && (collectedFrequencyByDottedId[dottedId] & ih.instanceFlag.flagValue) > 0)
				{
					return true;
				}

				if ((counterDef.flag & ih.instanceFlag.flagValue) > 0)
					vaBase += counterDef.size;

			}

			return false;

		}

		// getStringListAsCsv - a function that takes a string list and adds a comma delimiter between items.
		// currently we manually add a delimiter between our leading 6 columns, and our collected datapoints
		// this could be converted into a lambda expression but doesn't see to yield any performace benefit in 
		// testing so far.

		public static string getStringListAsCsv(List<string> inputList)
		{
			string r = "";
			bool first = true;
			foreach (string item in inputList)
			{
				if (first)
				{
					r = item;
					first = false;
				}
				else
				{
					r = r + "," + item;
				}
			}
			return r;
		}




		// region 3 - misc functions

		public int getRecordEnd(int recordStart)			//getRecordEnd - uses the headerRecord to calculate the end.
		{
			// The length is the 4-byte field at offset 8 of the record header, and it includes the
			// header. For example, start 1000 with length 200 ends at 1199.
			int recordLength = (int)allBytes.getBytesAsUInt64(recordStart + 8, 4);
			if (recordLength <= 0 || recordLength > allBytes.Length - recordStart)
			{
				throw new InvalidDataException(String.Format("Invalid record length {0} at offset {1} in archive {2}.", recordLength, recordStart, source.Filename));
			}
			return recordStart + recordLength - 1;
		}

		public DateTime getDateTimeFomUnixTime(long unixTime)
		{
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return epoch.AddSeconds(unixTime);

		}

		public StringReader getArchiveFileXmlAsStringReader()
		{
			// ASCII decoding turns any non-ASCII byte into '?', unlike the UTF-8 decoding used
			// elsewhere.
			return new StringReader(Encoding.ASCII.GetString(allBytes, 0, xmlEnd + 1));
		}

		public string getArchiveAttribute(string attributeName)
		{
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTDs are ignored and no resolver is set, so the archive XML is parsed without
			// fetching external entities.
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			readerSettings.XmlResolver = null;
			XPathDocument xmlDoc = new XPathDocument(XmlReader.Create(getArchiveFileXmlAsStringReader(), readerSettings));
			XPathNavigator xmlNav = xmlDoc.CreateNavigator();
			XPathNavigator selected = xmlNav.SelectSingleNode("/archive/@" + attributeName);
			// A missing attribute gives a null selection, and this throws NullReferenceException.
			return selected.Value;
		}

		public DateTime getArchiveDateTime()
		{
			return getDateTimeFomUnixTime(getArchiveUnixTimestamp());
		}

		public long getArchiveUnixTimestamp()
		{
			return Convert.ToInt64(getArchiveAttribute("unix_timestamp"));
		}

		public long getArchiveMsecsSinceBoot()
		{
			return Convert.ToInt64(getArchiveAttribute("msecs_since_boot"));
		}

		/// <summary>
		/// The result is in Unix milliseconds. For example, timestamp 1000 s, boot 500000 ms and
		/// instance 500600 ms gives 1000100.
		/// </summary>
		public long getTimestampFromMsecsSinceBoot(long instance_msecs)
		{
			long epoch = getArchiveUnixTimestamp() * 1000;
			return epoch + instance_msecs - getArchiveMsecsSinceBoot();
		}

		// endregion 3

	}
}
