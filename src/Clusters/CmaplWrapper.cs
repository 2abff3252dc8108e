/*
 * Wraps two native entry points, get_counters and get_csv, in cmapl_api.dll, and manages the
 * unmanaged DLLs behind them. LoadDllsIfNecessary must run first: it hands five embedded DLL
 * images to EmbeddedUnmanagedDll and records them in a static list. GetCounterNames and GetCsv
 * then call into the library, with GetCsv retrying access violations. CleanupDlls is left for the
 * end of the run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using NetApp.Manage;

namespace odct.Clusters
{
    public class CmaplWrapper
    {
        /// <summary>
        /// These names are matched against the end of each recorded PathName. cmaplFileName is also
        /// the library name in both DllImport declarations.
        /// </summary>
        private const string cmaplFileName = "cmapl_api.dll";
        private const string iconvFileName = "iconv.dll";
        private const string libxml2FileName = "libxml2.dll";
        private const string pocrtFileName = "pocrt.dll";
        private const string zlibFileName = "zlib1.dll";
        
        //List of all dlls we have loaded
        private static List<EmbeddedUnmanagedDll> dlls = new List<EmbeddedUnmanagedDll>();

        /// <summary>
        /// num_frequencies must equal the length of frequency. GetCounterNames ensures this by
        /// passing frequency.Length.
        /// </summary>
        [DllImport(cmaplFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "get_counters")]
        [return:MarshalAs(UnmanagedType.LPStr)]
        private static extern string get_counters(
            [MarshalAs(UnmanagedType.LPStr)]
            string in_file_path, 
            [MarshalAs(UnmanagedType.LPStr)]
            string objectname,
            [MarshalAs(UnmanagedType.I4)] 
            int num_frequencies,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)]
            int[] frequency);


        /// <summary>
        /// num_counters is passed as an ANSI string, while num_objects and frequency are passed as
        /// 32-bit ints.
        /// </summary>
        [DllImport(cmaplFileName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "get_csv")]
        private static extern void get_csv(
            [MarshalAs(UnmanagedType.LPStr)]
                string in_file_path,
            [MarshalAs(UnmanagedType.LPStr)]
                string out_file_path,
            [MarshalAs(UnmanagedType.LPStr)]
                string objectname,
            [MarshalAs(UnmanagedType.I4)]
                int num_objects,
            [MarshalAs(UnmanagedType.LPStr)]
                string counters_str,
            [MarshalAs(UnmanagedType.LPStr)]
                string num_counters,
            [MarshalAs(UnmanagedType.I4)]
                int frequency);

        /// <summary>
        /// Example: four access violations in a row give counts 1, 2, 3 and 4. The first three pass
        /// the count &lt;= 3 test, sleep 50 ms and retry; the fourth exception is rethrown wrapped
        /// in OdctCmaplFailureException. That makes at most four calls in total.
        /// </summary>
        public static void GetCsv(string inFilePath, string outFilePath, string objectName, int numObjects, string countersString, string numCounters, int frequency, Messenger messenger, String caller)
        {
            int count = 0;

            while(true)
            {
                try
                {
                    get_csv(inFilePath, outFilePath, objectName, numObjects, countersString, numCounters, frequency);

                }
                catch (Exception e)
                {
                    messenger.sendError(string.Format("ClusterNode {0} retry {1} encountered error {2}", caller, count, e.ToString()));

                    count++;
                    if (count <= 3 && isTransient(e))
                    {
                        Thread.Sleep(50);
                        continue;
                    }
                    else
                    if(e is System.AccessViolationException)
                    {
                        // Reaching this branch means a fourth consecutive access violation,
                        // because isTransient accepts nothing else.
                        messenger.sendError("System.AccessViolationException encountered during call to GetCsv");
                        messenger.sendError("with the following parameters:");
                        // Each line puts the value first and the caller last, as in "<value>
                        // inFilePath <caller>".
                        messenger.sendError(string.Format("{0}      inFilePath {1}", inFilePath, caller));
                        messenger.sendError(string.Format("{0}     outFilePath {1}", outFilePath, caller));
                        messenger.sendError(string.Format("{0}      objectName {1}", objectName, caller));
                        messenger.sendError(string.Format("{0}      numObjects {1}", numObjects, caller));
                        messenger.sendError(string.Format("{0}  countersString {1}", countersString, caller));
                        messenger.sendError(string.Format("{0}     numCounters {1}", numCounters, caller));
                        messenger.sendError(string.Format("{0}       frequency {1}", frequency, caller));
                        messenger.sendError(string.Format("{0}   e.Message is: {1}", e.Message, caller));
                        messenger.sendError(e.ToString());

                        throw new OdctCmaplFailureException("Encountered error during CmaplWrapper.GetCsv", e);
                      }
                      else
                      {
                        // Any exception other than an access violation fails on the first attempt,
                        // with no retry.
                        messenger.sendError("Other Exception encountered during call to GetCsv");
                        messenger.sendError("with the following parameters:");
                        messenger.sendError(string.Format("{0}      inFilePath {1}", inFilePath, caller));
                        messenger.sendError(string.Format("{0}     outFilePath {1}", outFilePath, caller));
                        messenger.sendError(string.Format("{0}      objectName {1}", objectName, caller));
                        messenger.sendError(string.Format("{0}      numObjects {1}", numObjects, caller));
                        messenger.sendError(string.Format("{0}  countersString {1}", countersString, caller));
                        messenger.sendError(string.Format("{0}     numCounters {1}", numCounters, caller));
                        messenger.sendError(string.Format("{0}       frequency {1}", frequency, caller));
                        messenger.sendError(string.Format("{0}   e.Message is: {1}", e.Message, caller));
                        messenger.sendError(e.ToString());

                        throw new OdctCmaplFailureException("Encountered error during CmaplWrapper.GetCsv", e);
                      }
                }
                // Reached only when get_csv returns without throwing, since both failure paths
                // throw.
                break;
            }

        }

        /// <summary>
        /// Only AccessViolationException counts as transient, so it is the only failure GetCsv
        /// retries.
        /// </summary>
        public static bool isTransient(System.Exception e)
        {
            if(e is System.AccessViolationException)
            {
                return true; // AccessViolations appear to go away after waiting for them and remaking the 
                // exact same call. It seems like a Race Condition of some sort.
            }

            return false;
        }

        public static string GetCounterNames(string inFilePath, string objectName, int[] frequency, Messenger messenger, String caller)
        {
            // A null frequency throws NullReferenceException here, before any native call is made.
            string countersString = get_counters(inFilePath, objectName, frequency.Length, frequency);
            
            return countersString;
        }

        /// <summary>
        /// This function needs to be called before using this class, to extract the required DLLs.
        /// </summary>
        public static void LoadDllsIfNecessary()
        {
                        //Load the DLLs if they aren't already loaded
            LoadDllIfNecessary(Properties.Resources.ZLIB1_DLL, zlibFileName);
            // cmapl_api.dll, the library named by DllImport, is loaded last, after zlib1, iconv,
            // libxml2 and pocrt. Each call skips a DLL already recorded.
            LoadDllIfNecessary(Properties.Resources.ICONV_DLL, iconvFileName);
            LoadDllIfNecessary(Properties.Resources.LIBXML2_DLL, libxml2FileName);
            LoadDllIfNecessary(Properties.Resources.POCRT_DLL, pocrtFileName);
            LoadDllIfNecessary(Properties.Resources.CMAPL_DLL, cmaplFileName);

        }

        /// <summary>
        /// This function should be called at the very end of the programs execution
        /// Extracted DLLs cannot be deleted while running, and can take several seconds
        /// to be completely free.
        /// </summary>
        public static void CleanupDlls()
        {
            // Makes up to 20 passes with a 10 ms pause after each attempt. A DLL whose Cleanup
            // returns true is removed from the list. Five DLLs that never free up cost about 20 ×
            // 5 × 10 ms, or one second.
            for (byte i = 0; i < 20; i++) //Limit iterations to a reasonable number
            {
                // Walking the list backwards lets RemoveAt(j) drop an entry without shifting the
                // entries not yet visited.
                for (int j = dlls.Count - 1; j >= 0; j--)//Iterate over dlls backwards
                {
                    EmbeddedUnmanagedDll dll = dlls[j];

                    if (dll.Cleanup())
                    {
                        dlls.RemoveAt(j);
                    }

                    Thread.Sleep(10);
                }
            }
        }

        private static bool IsDllLoaded(string fileName)
        {
            foreach (EmbeddedUnmanagedDll dll in dlls)
            {
                // Matching by suffix lets a PathName that carries a directory still match the bare
                // file name.
                if (dll.PathName.EndsWith(fileName))
                    return true;
            }


            return false;
        }

        /// <returns>Returns true if successfully loaded the dll</returns>
        private static bool LoadDllIfNecessary(byte[] dllBytes, string fileName)
        {
            if (IsDllLoaded(fileName))
            {
                return true;
            }

            // The new DLL joins the list only if its PathName ends with the expected name.
            // LoadDllsIfNecessary ignores the false result.
            EmbeddedUnmanagedDll dll = new EmbeddedUnmanagedDll(dllBytes, fileName);

            if (dll != null && dll.PathName.EndsWith(fileName))
            {
                dlls.Add(dll);
                return true;
            }

            return false;
        }
    }
}
