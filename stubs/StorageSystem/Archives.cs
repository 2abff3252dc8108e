// Part of the stand-in storage systems (StandIn.cs): the statistics archives a system writes, from
// the counters of counters.xml. Binary archives follow the layout written down at the top of odct's
// src/Counters/CounterDefinitions.cs (7.3 layout: with instance names); ccma archives the layout at
// the top of stubs/cmapl/cmapl_api.c.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace StorageSystem
{
    public static class Archives
    {
        public const long ConfigFlag = 1 << 17;
        public const long DefaultFlag = (1 << 19) | (1 << 20) | (1 << 21);
        private const long BootMsecsAtStart = 3 * 86400000L;

        /// <summary>The records of an archive: instance flag and milliseconds after its start.</summary>
        private static readonly long[][] Samples =
        {
            new long[] { ConfigFlag, 0 },
            new long[] { 1 << 19, 60000 },
            new long[] { 1 << 19, 120000 },
            new long[] { 1 << 20, 300000 },
            new long[] { 1 << 21, 3600000 },
        };

        /// <summary>
        /// A binary archive of the counters, starting at start. A numeric value reads
        /// ((sample * 100 + instance) * 100 + counter id) * 10 + bucket, all counted from 1 but the bucket.
        /// </summary>
        public static byte[] Binary(XmlElement counters, Func<string, string> fact, DateTime start, bool instanceNames)
        {
            MemoryStream archive = new MemoryStream();
            byte[] header = Encoding.ASCII.GetBytes(Header(counters, start) + "\n");
            archive.Write(header, 0, header.Length);
            for (int sample = 1; sample <= Samples.Length; sample++)
            {
                long flag = Samples[sample - 1][0];
                foreach (XmlElement obj in counters.SelectNodes("object"))
                {
                    string[] instances = Instances(obj, fact);
                    MemoryStream values = new MemoryStream();
                    for (int instance = 1; instance <= instances.Length; instance++)
                    {
                        if (instanceNames) values.Write(Text(instances[instance - 1], 96), 0, 96);
                        int id = 0;
                        foreach (XmlElement counter in obj.SelectNodes("counter"))
                        {
                            id++;
                            if ((Flag(counter) & flag) == 0) continue;
                            byte[] value = Value(counter, fact, instances[instance - 1], sample, instance, id);
                            values.Write(value, 0, value.Length);
                        }
                    }
                    byte[] record = new byte[40 + values.Length];
                    Put(record, 0, long.Parse(obj.GetAttribute("oid")), 4);
                    Put(record, 4, flag, 4);
                    Put(record, 8, record.Length, 4);
                    Put(record, 12, instances.Length, 4);
                    Put(record, 16, BootMsecsAtStart + Samples[sample - 1][1], 8);
                    values.ToArray().CopyTo(record, 40);
                    archive.Write(record, 0, record.Length);
                }
            }
            return archive.ToArray();
        }

        /// <summary>The XML header of an archive, also the meta file of a ccma archive.</summary>
        public static string Header(XmlElement counters, DateTime start)
        {
            StringBuilder xml = new StringBuilder();
            xml.AppendFormat("<archive unix_timestamp=\"{0}\" msecs_since_boot=\"{1}\">\n", Unix(start), BootMsecsAtStart);
            foreach (XmlElement obj in counters.SelectNodes("object"))
            {
                xml.AppendFormat("  <object name=\"{0}\" oid=\"{1}\">\n", obj.GetAttribute("name"), obj.GetAttribute("oid"));
                int id = 0;
                foreach (XmlElement counter in obj.SelectNodes("counter"))
                {
                    xml.AppendFormat("    <counter name=\"{0}\" id=\"{1}\" flag=\"{2}\" type=\"{3}\" size=\"{4}\"",
                        counter.GetAttribute("name"), ++id, Flag(counter), Type(counter), Size(counter));
                    if (counter.HasAttribute("x_name"))
                        xml.AppendFormat(" x_name=\"{0}\"", System.Security.SecurityElement.Escape(counter.GetAttribute("x_name")));
                    xml.Append("/>\n");
                }
                xml.Append("  </object>\n");
            }
            return xml.Append("</archive>").ToString();
        }

        /// <summary>The text of a ccma archive: the counters with their periods, then the samples.</summary>
        public static string Ccma(XmlElement counters, Func<string, string> fact, DateTime start)
        {
            StringBuilder text = new StringBuilder();
            foreach (XmlElement obj in counters.SelectNodes("object"))
            {
                foreach (XmlElement counter in obj.SelectNodes("counter"))
                {
                    text.AppendFormat("counter {0} {1} {2}\n", obj.GetAttribute("name"), counter.GetAttribute("name"),
                        string.Join(",", Periods(Flag(counter))));
                }
            }
            for (int sample = 2; sample <= Samples.Length; sample++)
            {
                long period = Periods(Samples[sample - 1][0])[0];
                foreach (XmlElement obj in counters.SelectNodes("object"))
                {
                    string[] instances = Instances(obj, fact);
                    for (int instance = 1; instance <= instances.Length; instance++)
                    {
                        text.AppendFormat("sample {0} {1} {2} {3}", obj.GetAttribute("name"), period,
                            Unix(start) * 1000 + Samples[sample - 1][1], instances[instance - 1]);
                        int id = 0;
                        foreach (XmlElement counter in obj.SelectNodes("counter"))
                        {
                            id++;
                            if (!Periods(Flag(counter)).Contains(period)) continue;
                            text.AppendFormat(" {0}={1}", counter.GetAttribute("name"), Type(counter) == 3
                                ? Fill(counter.GetAttribute("value"), fact, instances[instance - 1]).Replace(' ', '_')
                                : string.Join("|", Buckets(counter).Select(b => Number(sample, instance, id, b).ToString())));
                        }
                        text.Append('\n');
                    }
                }
            }
            return text.ToString();
        }

        public static byte[] Gzip(byte[] bytes)
        {
            MemoryStream compressed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return compressed.ToArray();
        }

        public static long Unix(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>The ccma periods of a counter's timer bits; text is sampled with the hourly values.</summary>
        private static long[] Periods(long flag)
        {
            long[] periodOfBit = { 3600000, 5000, 60000, 300000, 3600000 };
            return Enumerable.Range(0, 5).Where(bit => (flag & (1L << (17 + bit))) != 0)
                .Select(bit => periodOfBit[bit]).Distinct().ToArray();
        }

        private static string[] Instances(XmlElement obj, Func<string, string> fact)
        {
            return Fill(obj.GetAttribute("instances"), fact, "").Split(',');
        }

        private static byte[] Value(XmlElement counter, Func<string, string> fact, string instance, int sample, int instanceNumber, int id)
        {
            if (Type(counter) == 3) return Text(Fill(counter.GetAttribute("value"), fact, instance), Size(counter));
            int width = Type(counter) == 1 ? 4 : 8;
            byte[] value = new byte[Size(counter)];
            foreach (int bucket in Buckets(counter))
                Put(value, bucket * width, Number(sample, instanceNumber, id, bucket), width);
            return value;
        }

        private static long Number(int sample, int instance, int id, int bucket)
        {
            return ((sample * 100L + instance) * 100 + id) * 10 + bucket;
        }

        private static int[] Buckets(XmlElement counter)
        {
            return Enumerable.Range(0, counter.HasAttribute("x_name") ? counter.GetAttribute("x_name").Split(',').Length : 1).ToArray();
        }

        private static string Fill(string template, Func<string, string> fact, string instance)
        {
            return Regex.Replace(template.Replace("{instance}", instance), @"\{([a-z-]+)\}", m => fact(m.Groups[1].Value));
        }

        private static byte[] Text(string text, int size)
        {
            byte[] bytes = new byte[size];
            byte[] ascii = Encoding.ASCII.GetBytes(text);
            Array.Copy(ascii, bytes, Math.Min(ascii.Length, size - 1));
            return bytes;
        }

        private static void Put(byte[] bytes, int offset, long value, int width)
        {
            for (int i = 0; i < width; i++) bytes[offset + i] = (byte)(value >> (8 * i));
        }

        private static long Flag(XmlElement counter)
        {
            return counter.HasAttribute("flag") ? long.Parse(counter.GetAttribute("flag")) : DefaultFlag;
        }

        private static int Type(XmlElement counter)
        {
            return counter.HasAttribute("type") ? int.Parse(counter.GetAttribute("type")) : 2;
        }

        private static int Size(XmlElement counter)
        {
            return counter.HasAttribute("size") ? int.Parse(counter.GetAttribute("size"))
                : (Type(counter) == 1 ? 4 : 8) * Buckets(counter).Length;
        }
    }
}
