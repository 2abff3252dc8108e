/*
 * Holds one counter description: the object and counter names, whether it is a key, and a period
 * array. The constructor stores each value as given, and the array is kept by reference rather
 * than copied.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

//ODCT
using NetApp.Manage;
// Global using statement
using odct.Clusters;

namespace odct.Clusters
{
	// objectName, counterName, isKey, period
	public class ClusterCounter
	{
		// objectName, counterName, isKey, period
		public string objectName { get; private set; }
		public string counterName { get; private set; }
		public bool isKey { get; private set; }
		public int[] period { get; private set; }
		
		public ClusterCounter(string objectName, string counterName, bool isKey, int[] period)
		{
			this.objectName = objectName;
			this.counterName = counterName;
			this.isKey = isKey;
			this.period = period;
		}
	}
}
