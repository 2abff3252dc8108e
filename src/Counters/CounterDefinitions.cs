// The statistics archive, as ArchiveParser reads it and the stand-in storage system of stubs/
// writes it. A gzip file whose text starts with an XML header:
//
//   <archive unix_timestamp="<seconds since 1970 UTC>" msecs_since_boot="<milliseconds>">
//     <object name="system" oid="1">
//       <counter name="nfs_ops" id="2" flag="3670016" type="2" size="8"/>
//       <counter name="sys_latency_hist" id="3" flag="3670016" type="2" size="24" x_name="&lt;1ms,&lt;10ms,&gt;10ms"/>
//     </object>
//   </archive>
//
// One byte (a newline) follows "</archive>"; the binary records follow it, one after the other, to
// the end of the file. A record is a 40-byte instance header, little-endian:
//   offset 0: oid (4 bytes)              offset 12: number of instances (4 bytes)
//   offset 4: instance flag (4 bytes)    offset 16: msecs_since_boot (8 bytes)
//   offset 8: record length, header included (4 bytes); offsets 24 to 39 are zero
// and then the instances. Each instance is, in the 7.3 layout only, a 96-byte null-terminated
// instance name, then the values of the object's counters in id order: a counter takes its size
// in bytes only where counter flag & instance flag is non-zero.
// Flags: the timer bits 1<<17 (configuration, sampled once) and 1<<18 to 1<<21 (from the most to
// the least frequent samples), mask 0x3E0000; a record's instance flag is one timer bit.
// Types: 1 an unsigned integer of 4 bytes, 2 an unsigned integer of 8 bytes, each value of a
// histogram (size / element size values, named by x_name) too; 3 text, null-terminated in size bytes.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace odct.Counters
{
	/// <summary>
	/// All counters the archive defines, by object, and the objects the requested counters need.
	/// </summary>
	public class CounterDefinitions
	{
		private Dictionary<string, CounterDefinition> counterByDottedName = new Dictionary<string, CounterDefinition>();
		private Dictionary<int, string> objectNameByOid = new Dictionary<int, string>();
		private Dictionary<string, long> oidByObjectName = new Dictionary<string, long>();
		private List<int> oidsToCollect = new List<int>();

		/// <summary>
		/// Throws KeyNotFoundException when a requested counter is not in the archive.
		/// </summary>
		public CounterDefinitions(string archiveXml, Dictionary<string, int> requestedFrequencyByDottedId)
		{
			foreach (XmlElement objectElement in LoadObjects(archiveXml))
			{
				string objectName = objectElement.GetAttribute("name");
				int oid = int.Parse(objectElement.GetAttribute("oid"));
				objectNameByOid[oid] = objectName;
				oidByObjectName[objectName] = oid;
				foreach (XmlElement counterElement in objectElement.GetElementsByTagName("counter"))
				{
					CounterDefinition counter = new CounterDefinition(oid, counterElement);
					counterByDottedName[String.Format("{0}.{1}", objectName, counter.counterName)] = counter;
				}
			}
			foreach (string dottedName in requestedFrequencyByDottedId.Keys)
			{
				int oid = GetCounterDefinitionByDottedName(dottedName).oid;
				if (!oidsToCollect.Contains(oid))
					oidsToCollect.Add(oid);
			}
		}

		internal static XmlNodeList LoadObjects(string archiveXml)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(archiveXml);
			return document.SelectNodes("/archive/object");
		}

		public List<int> GetOidsToCollect()
		{
			return oidsToCollect;
		}

		public string GetObjectNameByOid(int oid)
		{
			return objectNameByOid[oid];
		}

		public long GetOidByObjectName(string objectName)
		{
			return oidByObjectName[objectName];
		}

		public CounterDefinition GetCounterDefinitionByDottedName(string dottedName)
		{
			CounterDefinition counter;
			if (!counterByDottedName.TryGetValue(dottedName, out counter))
				throw new KeyNotFoundException(String.Format("Counter {0} is not defined in the archive.", dottedName));
			return counter;
		}
	}

	/// <summary>
	/// The counters of one object.
	/// </summary>
	public class CounterDefinitionLookup
	{
		private List<CounterDefinition> counters = new List<CounterDefinition>();

		public CounterDefinitionLookup(string archiveXml, string objectName)
		{
			foreach (XmlElement objectElement in CounterDefinitions.LoadObjects(archiveXml))
			{
				if (!objectName.Equals(objectElement.GetAttribute("name")))
					continue;
				int oid = int.Parse(objectElement.GetAttribute("oid"));
				foreach (XmlElement counterElement in objectElement.GetElementsByTagName("counter"))
					counters.Add(new CounterDefinition(oid, counterElement));
			}
		}

		/// <summary>
		/// In id order, the order of the values in a record.
		/// </summary>
		public List<CounterDefinition> GetCounterDefinitionListSortedByCounterId()
		{
			List<CounterDefinition> sorted = new List<CounterDefinition>(counters);
			sorted.Sort((a, b) => a.id.CompareTo(b.id));
			return sorted;
		}
	}

	public class CounterDefinition
	{
		public const int TypeUInt32 = 1;
		public const int TypeUInt64 = 2;
		public const int TypeText = 3;

		public int oid { get; private set; }
		public int id { get; private set; }
		public string counterName { get; private set; }
		public long flag { get; private set; }
		public int ctype { get; private set; }
		public int size { get; private set; }
		public string[] x_name { get; private set; }

		public CounterDefinition(int oid, XmlElement counter)
		{
			this.oid = oid;
			counterName = counter.GetAttribute("name");
			id = int.Parse(counter.GetAttribute("id"));
			flag = long.Parse(counter.GetAttribute("flag"));
			ctype = int.Parse(counter.GetAttribute("type"));
			size = int.Parse(counter.GetAttribute("size"));
			string buckets = counter.GetAttribute("x_name");
			x_name = buckets.Length == 0 ? new string[0] : buckets.Split(',');
		}

		/// <summary>
		/// The size of one value: of the counter, or of one histogram bucket.
		/// </summary>
		public int cTypeSize
		{
			get { return ctype == TypeUInt32 ? 4 : ctype == TypeUInt64 ? 8 : size; }
		}

		public bool isHistogram()
		{
			return x_name.Length > 0;
		}
	}

	public class Flag
	{
		public long flagValue { get; private set; }

		public Flag(long value)
		{
			flagValue = value;
		}
	}

	public class InstanceHeader
	{
		public long oid { get; private set; }
		public Flag instanceFlag { get; private set; }
		public int num_instances { get; private set; }
		public long msecs_since_boot { get; private set; }

		public InstanceHeader(ref byte[] bytes, int recordStart)
		{
			oid = (long)bytes.getBytesAsUInt64(recordStart, 4);
			instanceFlag = new Flag((long)bytes.getBytesAsUInt64(recordStart + 4, 4));
			num_instances = (int)bytes.getBytesAsUInt64(recordStart + 12, 4);
			msecs_since_boot = (long)bytes.getBytesAsUInt64(recordStart + 16, 8);
		}
	}

	/// <summary>
	/// One counter value of one instance, as text.
	/// </summary>
	public class CounterInstance
	{
		public string CounterAsString { get; private set; }

		public CounterInstance(ref byte[] bytes, int ctype, int start, int size)
		{
			if (ctype == CounterDefinition.TypeText)
				CounterAsString = nullTerminatedBytesAsString(bytes.getSubArray(start, size));
			else
				CounterAsString = bytes.getBytesAsUInt64(start, size).ToString();
		}

		public static string nullTerminatedBytesAsString(byte[] bytes)
		{
			int length = Array.IndexOf(bytes, (byte)0);
			return Encoding.ASCII.GetString(bytes, 0, length < 0 ? bytes.Length : length);
		}
	}
}
