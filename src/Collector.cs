/*
 * Runs one collection pass over a set of credentials and packs the results into a zip archive.
 * Each credential is verified and sent down one of two paths: clusters are recorded by cluster
 * UUID, and 7-Mode filers by server address, with a bookmark per system serial number. After
 * configuration collection, the expected archive file counts reset the progress total. Performance
 * counters are then collected on background threads, one per cluster node not marked failed and,
 * when app counters are requested, one per bookmarked 7-Mode serial. Last, manifest.json is
 * written into the temp folder, summaries are sent, and the temp folder is zipped to the archive
 * path and deleted. Collect fixes this order, and counter collection depends on the bookmarks and
 * configCollected flags set during configuration collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using NetApp.Manage;

using odct.FilerConfig;
using odct.Counters;
using odct.Json;
using odct.Settings;
using odct.Clusters;

namespace odct
{
    public class Collector
    {
        /// <summary>
        /// Per-filer upper bounds on archive files, each capped by the performance files collection
        /// limit in calculateExpectedFilesToProcess; a limit of 1000 gives 744 for 7-Mode and 1000
        /// for cluster mode.
        /// </summary>
        public const int ExpectedArchiveFilesPer7ModeFiler = 744;
        public const int ExpectedArchiveFilesPerCModeFiler = 2880;
        /// <summary>
        /// Supplies the HA-partner auto-collect switch and the requested app counters string, which
        /// also decides whether 7-Mode counters are collected at all.
        /// </summary>
        private ICollectorOptions Options;
        private Messenger messenger;
        /// <summary>
        /// Keyed by system serial number, so one filer reached under two addresses is written and
        /// counter-collected once; read again by the 7-Mode counter threads and by the manifest's
        /// success entries.
        /// </summary>
        private Dictionary<String, CollectedFilerBookmark> serialsCollected; // collected serial numbers for partner/self collection duplication check
        /// <summary>
        /// Keyed by the address string exactly as given, or by the partner address for
        /// auto-collected partners; holds failures as well as successes, and a count above 1 marks
        /// duplicate requests.
        /// </summary>
        private Dictionary<String, CollectionResults> collectionResultsByServer; // half-baked 7-mode host info collected
        /// <summary>
        /// WriteClusterProcessingSummary and calculateExpectedFilesToProcess index this by every
        /// key of collectionResultsByClusterUuid, and Collect indexes the other way, so both
        /// dictionaries must hold the same UUIDs or a KeyNotFoundException ends the run.
        /// </summary>
        public Dictionary<String, Cluster> clusterByClusterUuid; // half-baked cluster info collected
        public Dictionary<String, CollectionResults> collectionResultsByClusterUuid; // half-baked cluster info collected
        /// <summary>
        /// Replaced with a new list by each counter-collection pass, so Cancel only reaches the
        /// threads of the most recent pass; null until the first pass.
        /// </summary>
        private List<Thread> threads;

        /// <summary>
        /// Static, so it is shared by every Collector instance; it serializes progress updates sent
        /// from concurrent counter threads.
        /// </summary>
        private static readonly Object objLock = new Object();

        /// <summary>
        /// A struct, so reading it out of serialsCollected gives each counter thread its own copy
        /// of the config, output path and credentials needed to reconnect later.
        /// </summary>
        private struct CollectedFilerBookmark
        {
            public FilerConfiguration config;
            public string filerTargetPath;
            public Credentials credentials;
        }


        /// <summary>
        /// Only the dictionaries are created here; threads stays null until a counter pass runs,
        /// which Cancel checks for.
        /// </summary>
        public Collector(Messenger m, ICollectorOptions opts)
        {
            messenger = m;
            Options = opts;
            serialsCollected = new Dictionary<String, CollectedFilerBookmark>();
            collectionResultsByServer = new Dictionary<String, CollectionResults>();
            collectionResultsByClusterUuid = new Dictionary<String, CollectionResults>();
            clusterByClusterUuid = new Dictionary<String, Cluster>();

            // load the dynamic link libs if we need them
            CmaplWrapper.LoadDllsIfNecessary();
        }

        /// <summary>
        /// Results are kept in the collector's dictionaries rather than returned; an empty
        /// credential collection only reports an error and closes the messenger, with no manifest
        /// or zip.
        /// </summary>
        public void Collect(ICollection<Credentials> creds, string targetArchiveFilePath, string targetTempPath)
        {
            messenger.sendInfo(" ");
            messenger.sendInfo("Collector.Collect() started.");
            try
            {
                // transportType starts at HTTPS and can only be lowered to HTTP by
                // Process7ModeCredentials through ref, and one lowered value then applies to every
                // 7-Mode counter thread.
                if (creds.Count > 0)
                {
                    // unless we get POSITIVE indication that we can use http, use https.
                    NaServer.TRANSPORT_TYPE transportType = NaServer.TRANSPORT_TYPE.HTTPS;

                    // for each set of credentials, build a server and collect all the configuration data from it and stuff that in a map
                    // of serial number to filer config . . .
                    Cluster cluster = null;
                    foreach (Credentials c in creds)
                    {
                        // Credentials are verified here only when no earlier verification result
                        // exists, because the mode check below needs verifyResults.
                        if (c.verifyResults == null)
                        {
                            c.Verify(messenger);
                        }

                        if (c.verifyResults.IsClusterMode == true)
                        {
                            messenger.sendInfo(string.Format("Collector.Collect() processing cluster credentials {0}.", c.Server));
                            cluster = new Cluster(c, messenger, targetTempPath);

                            messenger.sendInfo(String.Format("Collector.Collect() processing cluster {0}, credentials {1}.", cluster.clusterName, c.Server));
                            // Duplicates are detected by cluster UUID, so two different management
                            // addresses of the same cluster count as one cluster plus a duplicate
                            // request.
                            if (collectionResultsByClusterUuid.ContainsKey(cluster.clusterUuid))
                            {
                                // handle duplicate cluster collection requests
                                messenger.sendDebug(String.Format("Collector.Collect() processing duplicate credentials for cluster {0}.", cluster.clusterName));
                                // No second collection happens for a duplicate; the existing entry
                                // is extended and stored again.
                                collectionResultsByClusterUuid[cluster.clusterUuid] = ProcessClusterModeDuplicateCredentials(cluster);
                            }
                            else
                            {
                                messenger.sendDebug(String.Format("Collector.Collect() processing non-duplicate credentials for cluster {0}.", cluster.clusterName));
                                // otherwise handle collection normally
                                collectionResultsByClusterUuid[cluster.clusterUuid] = cluster.CollectConfig(this);
                            }
                        }
                        else // 7-Mode (or pre 7-Mode)
                        {
                            // 7-Mode duplicates are matched by address string only; the same filer
                            // listed under two addresses passes here and is caught later by serial
                            // number in CollectFilerConfiguration.
                            if (collectionResultsByServer.ContainsKey(c.Server))
                            {
                                ProcessDuplicate7ModeCredentials(c);
                            }
                            else
                            {
                                // The full credential collection is passed along so partner
                                // auto-collection can defer to partners that are listed
                                // explicitly.
                                Process7ModeCredentials(creds, c, targetTempPath, ref transportType);
                            }
                        }
                    }

                    // Set expected files to process
                    calculateExpectedFilesToProcess();
                    // Started after the progress total has been reset by
                    // calculateExpectedFilesToProcess, immediately before any counter thread
                    // exists.
                    Messenger.StartTimer();

                    // Collect cluster performance counters.
                    CollectionResults cr;
                    // Clusters whose configuration collection failed skip the counter pass and
                    // keep whatever collected value their results already had.
                    foreach (Cluster cl in clusterByClusterUuid.Values)
                    {
                        cr = collectionResultsByClusterUuid[cl.clusterUuid];
                        if (cr.configCollected)
                        {
                            CollectPerformanceCountersForCluster(cl, ref cr);
                        }
                        // Writing cr back stores the collected flag and description set by the ref
                        // call.
                        collectionResultsByClusterUuid[cl.clusterUuid] = cr;
                    }

                    // Cluster counters run regardless of this setting; 7-Mode counters run only
                    // when some app counters are requested.
                    if (!String.IsNullOrEmpty(Options.getAppCountersRequested()))
                    {
                        // Collect 7-Mode host performance counters
                        CollectPerformanceCountersForAll7ModeFilers(transportType);
                    }

                    // Written into the temp folder before zipping so the manifest ends up inside
                    // the archive.
                    WriteManifest(targetTempPath);

                    //Write manifest to inform how many filers got processed and how many did not.
                    Write7ModeProcessingSummary();
                    WriteClusterProcessingSummary();

                    // Must come last: it closes the messenger and deletes the temp folder.
                    CloseMessengerAndZipPayload(targetTempPath, targetArchiveFilePath);
                }
                else
                {
                    messenger.sendError("No host credentials configured");
                    messenger.closeMessenger();
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled lower down ends the whole run here; the messenger is
                // closed, and the temp folder stays on disk because only
                // CloseMessengerAndZipPayload deletes it.
                messenger.sendException(ex);
                messenger.closeMessenger();
                ConsoleUI.WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Starts one thread per node not marked collectionFailed and blocks until every one has
        /// signaled; cr.collected is then true even if single nodes failed, as each node's failure
        /// is kept in its own performanceCollectionFailed flag for the manifest.
        /// </summary>
        public void CollectPerformanceCountersForCluster(Cluster cluster, ref CollectionResults cr)
        {
            try
            {
                List<EventWaitHandle> runEvents = new List<EventWaitHandle>();
                threads = new List<Thread>();
                foreach (var cn in cluster.nodeNamesToNodes.Values)
                {
                    if (!cn.collectionFailed)
                    {
                        EventWaitHandle waiter = new ManualResetEvent(false);
                        runEvents.Add(waiter);
                        // Each iteration's cn and waiter are captured per iteration, so every
                        // thread works on its own node and signals its own handle.
                        Thread thread = new Thread(() =>
                        {
                            // Whatever CollectPerformanceCounters throws marks this node's counters
                            // as failed, and Set always runs, so WaitAll below returns.
                            try
                            {
                                cn.CollectPerformanceCounters();
                            }
                            catch (Exception e)
                            {
                                cn.performanceCollectionFailed = true;
                                messenger.sendException(e);
                            }
                            finally
                            {
                                waiter.Set();
                            }
                        });
                        // Background threads do not keep the process alive once the foreground
                        // work has ended.
                        thread.IsBackground = true;
                        threads.Add(thread);
                        messenger.sendDebug(string.Format("Collector.Collect() starting thread for ClusterNode {0}.", cn.nodeName));
                        thread.Start();
                    }
                }
                // The guard is needed because WaitAll throws ArgumentException for an empty array,
                // which happens when every node is marked collectionFailed.
                if (runEvents.Count > 0)
                {
                    WaitHandle.WaitAll(runEvents.ToArray());
                }
                messenger.sendDebug(String.Format("Collector.Collect() done with Mutex.WaitAll during collection of cluster {0}.", cluster.clusterName));
                
                cr.collected = true;
            }
            catch (OdctClusterCounterCollectionFailedException e)
            {
                // Only this exception type is handled here; any other propagates to Collect's
                // handler and ends the run.
                messenger.sendDebug("Collector.Collect() caught OdctClusterCounterCollectionFailedException during cluster collection.");
                cr.collected = false;
                cr.description = e.Message;
            }
        }

        /// <summary>
        /// Adds the repeated address and one to the count of the cluster's existing entry and
        /// replaces its description, which later appears in the manifest if the cluster's counters
        /// were not collected.
        /// </summary>
        public CollectionResults ProcessClusterModeDuplicateCredentials(Cluster cluster)
        {
            messenger.sendError(String.Format("Collector.Collect() encountered duplicate credentials for cluster {0}.", cluster.credentials.Server));
            messenger.sendError("...Further processing of this duplicate halted.");
            messenger.sendError("...Processing of other servers continuing.");
            CollectionResults results = collectionResultsByClusterUuid[cluster.clusterUuid];
            // Address and count grow together; WriteClusterProcessingSummary relies on this when
            // it prints servers[i] for i from 1 to count-1.
            results.servers.Add(cluster.credentials.Server);
            ++results.count;
            results.description = "Duplicate cluster credentials encountered.";
            return results;
        }

        /// <summary>
        /// Collects the filer and, when allowed, its HA partner with the same username and
        /// password; a FilerConfigException is recorded under whichever address was being
        /// collected, while any other exception type propagates and ends the run.
        /// </summary>
        public void Process7ModeCredentials(ICollection<Credentials> creds, Credentials c, string targetTempPath, ref NaServer.TRANSPORT_TYPE transportType)
        {
            // The server whose collection is under way, so that a failure is recorded under it.
            string server = c.Server;
            try
            {
                // Update client 
                Messenger.updateObject u = Messenger.ProgressIncrement(0);
                messenger.update(u);

                // collect our filer info, for now do everything here
                VerifyResults verifyResults;
                messenger.sendInfo(" Collector.Collect() calling CollectFilerConfigurationAndGetPartnerAddress() for self.");
                // Returns null when verification fails; the failure is already recorded under the
                // address in that case.
                string partner = CollectFilerConfigurationAndGetPartnerAddress(c, targetTempPath, out verifyResults);

                // Check whether HA-Partner Collection logic should execute.
                if (ShouldCollectPartner(creds, partner))
                {
                    messenger.sendInfo(" Collector.Collect() calling CollectFilerConfigurationAndGetPartnerAddress() for partner.");
                    // Switched before the partner call so a FilerConfigException thrown during
                    // partner collection is recorded under the partner's address, not the original
                    // one.
                    server = partner;
                    CollectFilerConfigurationAndGetPartnerAddress(new Credentials(partner, c.Username, c.Password), targetTempPath, out verifyResults);
                }

                // if IsHttps is false for any of our c7-mode filers, collect from all over http
                if ((verifyResults.IsHttps == false) && (Settings.OdctSettings.Instance.DenyHttp() == false))
                {
                    // When a partner was collected, verifyResults now holds the partner's result,
                    // so the partner's transport decides the downgrade; the setting DenyHttp can
                    // block it.
                    transportType = NaServer.TRANSPORT_TYPE.HTTP;
                }
            }
            catch (FilerConfigException ex)
            {
                // CollectFilerConfigurationAndGetPartnerAddress records its server only as its
                // final step or on an early return, so an exception thrown inside it leaves no
                // entry and this Add is the only one for that address.
                CollectionResults results = new CollectionResults();
                results.collected = false;
                results.description = ex.Message;
                results.count = 1;
                collectionResultsByServer.Add(server, results);
            }
        }

        /// <summary>
        /// Marks a repeated address by bumping the count of its existing entry; an address listed
        /// three times ends with count 3, and the summary prints two duplicate lines for it.
        /// </summary>
        public void ProcessDuplicate7ModeCredentials(Credentials c)
        {
            messenger.sendError(String.Format("Duplicate Hostname / IP Address {0} encountered.", c.Server));
            messenger.sendError("...Further processing of this duplicate halted.");
            messenger.sendError("...Processing of other servers continuing.");
            CollectionResults results = collectionResultsByServer[c.Server];
            results.servers.Add(c.Server);
            // The write-back stores the raised count.
            ++results.count;
            collectionResultsByServer[c.Server] = results;

        }

        /// <summary>
        /// One background thread per collected serial number, all sharing the transport type
        /// decided during configuration collection.
        /// </summary>
        public void CollectPerformanceCountersForAll7ModeFilers(NaServer.TRANSPORT_TYPE transportType)
        {
            // CollectPerformanceCounters for all filers
            List<EventWaitHandle> runEvents = new List<EventWaitHandle>();
            threads = new List<Thread>();
            foreach (KeyValuePair<string, CollectedFilerBookmark> kvp in serialsCollected)
            {
                // Copying the bookmark into a local per iteration gives each lambda its own
                // values.
                var bookmark = kvp.Value;
                EventWaitHandle waiter = new ManualResetEvent(false);
                runEvents.Add(waiter);
                // Waiter.Set is reached because CollectPerformanceCounters catches exceptions
                // thrown while processing archives.
                Thread thread = new Thread(() =>
                {
                    CollectPerformanceCounters(bookmark.config, bookmark.filerTargetPath, bookmark.credentials, transportType);
                    waiter.Set();
                });
                thread.IsBackground = true;
                threads.Add(thread);
                thread.Start();
            }
            if (runEvents.Count > 0)
            {
                // Waits until every filer thread signals, one handle at a time, since WaitAll
                // takes no more than 64 handles.
                foreach (EventWaitHandle runEvent in runEvents)
                {
                    runEvent.WaitOne();
                }
            }    
        }

        /// <summary>
        /// Builds the zip next to the temp folder, then moves it to the requested path if a probe
        /// write there succeeds; for temp "C:\T\case-odct-temp" and archive "D:\out\case.zip" the
        /// zip is built as "C:\T\case.zip" and then moved to "D:\out\case.zip".
        /// </summary>
        public void CloseMessengerAndZipPayload(string targetTempPath, string targetArchiveFilePath)
        {
            messenger.sendInfo(String.Format("\nCollection done outputting to {0}.", targetTempPath));

            // Check if requested output location is available for payload creation
            string toBeZippedPath = Directory.GetParent(targetTempPath).ToString();
            string fileName = Path.GetFileName(targetArchiveFilePath);
            string alternateZipDestination = Path.Combine(toBeZippedPath, fileName);

            // Check if requested output path is currently writable. Writing and deleting a test file.
            bool requestedPathWritable = true;
            try
            {
                // The probe writes and deletes a file at the exact archive path; deleting it
                // leaves the destination free for File.Move, which does not overwrite.
                File.WriteAllText(targetArchiveFilePath, "test");
                File.Delete(targetArchiveFilePath);
                messenger.sendInfo(string.Format("Payload will be zipped to requested location: {0}", targetArchiveFilePath));
            }
            catch (System.Exception e)
            {
                requestedPathWritable = false;
                TempFolder.setFolderLockTrue (toBeZippedPath, "Payload zipped here because requested path was not available.");
                messenger.sendError(string.Format("WARNING!: Requested Payload destination \"{0}\" is not available.", targetArchiveFilePath));
                messenger.sendError(string.Format("WARNING!: Error encountered was {0}", e.Message));
                messenger.sendError(string.Format("WARNING!: Payload can be found at \"{0}\".", alternateZipDestination));
            }

            // Close messenger stream
            messenger.sendInfo("Closing Messenger");
            // Closed before the zip is built; nothing after this sends messages.
            messenger.closeMessenger();

            // zip up case output
            Payload.Zip(targetTempPath, alternateZipDestination);
            if (requestedPathWritable)
            {
                File.Move(alternateZipDestination, targetArchiveFilePath);
            }
            // Recursive delete of the temp folder; if Zip or Move throws first, the folder remains
            // and the exception reaches Collect's handler.
            Directory.Delete(targetTempPath, true);
        }

        /// <summary>
        /// One line per address with its recorded description, followed by count-1 duplicate lines
        /// under the same address.
        /// </summary>
        public void Write7ModeProcessingSummary()
        {
            messenger.sendInfo("");
            messenger.sendInfo("Summary of Filers Processed:");
            messenger.sendInfo("----------------------------");
            foreach (KeyValuePair<string, CollectionResults> kvp in collectionResultsByServer)
            {
                CollectionResults cr = kvp.Value;
                messenger.sendInfo(string.Format("{0} : {1}", kvp.Key, cr.description));
                //Report all duplicate collection requests.
                for (int i = 1; i < cr.count; i++)
                {
                    messenger.sendInfo(string.Format("{0} : {1}", kvp.Key, "Duplicate filer collection request identified, duplicate not processed."));
                }
            }
        }

        /// <summary>
        /// Uses the cluster credentials' verification description rather than the results
        /// description, and names each duplicate by its own address from servers.
        /// </summary>
        public void WriteClusterProcessingSummary()
        {
            messenger.sendInfo("");
            messenger.sendInfo("Summary of Clusters Processed:");
            messenger.sendInfo("------------------------------");
            foreach (KeyValuePair<string, CollectionResults> kvp in collectionResultsByClusterUuid)
            {
                CollectionResults cr = kvp.Value;
                Cluster cl = clusterByClusterUuid[kvp.Key];
                messenger.sendInfo(string.Format("{0} : {1} ({2}: {3})", cl.credentials.Server, cl.credentials.verifyResults.resultDescription, cl.clusterName, cl.clusterUuid));
                string[] servers = cr.servers.ToArray();
                //Report all duplicate collection requests.
                for (int i = 1; i < cr.count; i++)
                {
                    messenger.sendInfo(string.Format("{0} : {1} ({2}: {3})", servers[i], "Duplicate cluster collection request, not processed.", cl.clusterName, cl.clusterUuid));
                }
            }
        }

        /// <summary>
        /// Sets the per-item expected file counts and the progress total; with a limit of 1000, one
        /// cluster with two healthy collected nodes and one 7-Mode filer gives 2 × 1000 + 744 =
        /// 2744.
        /// </summary>
        private int calculateExpectedFilesToProcess()
        {
            int sevenModeArchiveCountToProcess = Math.Min(ExpectedArchiveFilesPer7ModeFiler,
                OdctSettings.Instance.GetPerformanceFilesCollectionLimit());
            int cModeArchiveCountToProcess = Math.Min(ExpectedArchiveFilesPerCModeFiler,
                OdctSettings.Instance.GetPerformanceFilesCollectionLimit());
            int sevenModeArchiveCountTotal = 0;
            int cModeArchiveCountTotal = 0;
            foreach (KeyValuePair<string, CollectionResults> kvp in collectionResultsByClusterUuid)
            {
                string clusterUuid = kvp.Key;
                Cluster cl = clusterByClusterUuid[clusterUuid];
                CollectionResults cr = kvp.Value;
                if (cr.configCollected)
                {
                    foreach (ClusterNode cn in cl.nodeNamesToNodes.Values)
                    {
                        // Only nodes that are healthy and not marked collectionFailed count, in
                        // clusters whose configuration was collected; unhealthy nodes that are not
                        // marked failed still get counter threads but add nothing here.
                        if (cn.isNodeHealthy && !cn.collectionFailed)
                        {
                            cModeArchiveCountTotal += cModeArchiveCountToProcess;
                            cn.expectedArchiveFilesToProcess = cModeArchiveCountToProcess;
                            messenger.sendInfo(String.Format("ClusterNode {0}: Expect to process {1} files", cn.nodeName, cModeArchiveCountToProcess));
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, CollectionResults> kvp in collectionResultsByServer)
            {
                string server = kvp.Key;
                CollectionResults cr = kvp.Value;
                // Counted per address entry with collected configuration, while counter threads
                // run per serial number.
                if (cr.configCollected)
                {
                    sevenModeArchiveCountTotal += sevenModeArchiveCountToProcess;
                    cr.expectedArchiveFilesToProcess = sevenModeArchiveCountToProcess;
                    messenger.sendInfo(String.Format("Server {0}: Expect to process {1} files", server, sevenModeArchiveCountToProcess));
                }
            }

            // Resets the progress bar to the grand total; each processed archive file later
            // advances it by one.
            Messenger.updateObject u = Messenger.ProgressReset(sevenModeArchiveCountTotal + cModeArchiveCountTotal);
            messenger.update(u);
            return sevenModeArchiveCountTotal + cModeArchiveCountTotal;
        }

        /// <summary>
        /// Interrupt only acts when a thread blocks, by raising ThreadInterruptedException; in a
        /// cluster-node thread running CollectPerformanceCounters this lands in its catch block,
        /// which marks the node failed and still signals the handle.
        /// </summary>
        public void Cancel()
        {
            if (threads != null)
            {
                foreach (Thread t in threads)
                {
                    if (t.IsAlive)
                    {
                        t.Interrupt();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one JSON object keyed by serial number for collected filers and nodes, and by
        /// address or cluster UUID for failures, in the order 7-Mode successes, 7-Mode failures,
        /// cluster nodes, cluster failures.
        /// </summary>
        private void WriteManifest(string targetTempPath)
        {
            JsonObject manifest = new JsonObject();
            //Report all 7-mode filers collected.
            foreach (KeyValuePair<string, CollectedFilerBookmark> kvp in serialsCollected)
            {
                FilerConfiguration f = kvp.Value.config;
                manifest.Add(getFilerSuccessManifestEntry(f));
            }
            //Report all 7-mode collection failures.
            foreach (KeyValuePair<string, CollectionResults> kvp in collectionResultsByServer)
            {
                foreach (KeyValuePair<JsonString, JsonValue> entry in getFilerFailureManifestEntries(kvp))
                {
                    manifest.Add(entry);
                }
            }
            //Report all clusters collected.
            foreach (Cluster c in clusterByClusterUuid.Values)
            {
                // Node entries are written only for clusters whose counter pass completed; the
                // other clusters appear only through their failure entries.
                if (collectionResultsByClusterUuid[c.clusterUuid].collected)
                {
                    foreach (KeyValuePair<JsonString, JsonValue> entry in getClusterSuccessManifestEntries(c))
                    {
                        manifest.Add(entry);
                    }
                }
            }
            //Report all cluster collection failures.
            foreach (KeyValuePair<string, CollectionResults> kvp in collectionResultsByClusterUuid)
            {
                foreach (KeyValuePair<JsonString, JsonValue> entry in getClusterFailureManifestEntries(kvp))
                {
                    manifest.Add(entry);
                }
            }
            // Lands inside the temp folder, so it is included in the zip.
            StreamWriter sw = new StreamWriter(Path.Combine(targetTempPath, "manifest.json"));
            sw.Write(manifest.toString());
            sw.Close();
        }

        /// <summary>
        /// A collected address yields one entry per duplicate request (count 3 gives two), all
        /// under the same key; a failed address yields one entry with its description, and its
        /// duplicates add nothing.
        /// </summary>
        private List<KeyValuePair<JsonString, JsonValue>> getFilerFailureManifestEntries(KeyValuePair<string, CollectionResults> kvp)
        {
            List<KeyValuePair<JsonString, JsonValue>> entries = new List<KeyValuePair<JsonString, JsonValue>>();
            string node = kvp.Key;
            CollectionResults cr = kvp.Value;
            if (cr.configCollected)
            {
                //Report all duplicate collection requests.
                for (int i = 1; i < cr.count; i++)
                {
                    JsonObject NodeObject = new JsonObject();
                    NodeObject.Add("collected", new JsonFalse());
                    NodeObject.Add("failure-description", new JsonString("duplicate filer collection request identified, duplicate not processed."));
                    entries.Add(new KeyValuePair<JsonString, JsonValue>(new JsonString(node), NodeObject));
                }
            }
            else
            {
                JsonObject NodeObject = new JsonObject();
                NodeObject.Add("collected", new JsonFalse());
                NodeObject.Add("failure-description", new JsonString(cr.description));
                entries.Add(new KeyValuePair<JsonString, JsonValue>(new JsonString(node), NodeObject));
            }
            return entries;
        }

        /// <summary>
        /// The branch is chosen by collected, set by the counter pass, not by configCollected; with
        /// configuration collected but the counter pass failed, the entry shows collected false,
        /// collected-config true and the exception message.
        /// </summary>
        private List<KeyValuePair<JsonString, JsonValue>> getClusterFailureManifestEntries(KeyValuePair<string, CollectionResults> kvp)
        {
            List<KeyValuePair<JsonString, JsonValue>> entries = new List<KeyValuePair<JsonString, JsonValue>>();
            string node = kvp.Key;
            CollectionResults cr = kvp.Value;
            if (cr.collected)
            {
                //Report all duplicate collection requests.
                for (int i = 1; i < cr.count; i++)
                {
                    JsonObject NodeObject = new JsonObject();
                    NodeObject.Add("collected", new JsonFalse());
                    NodeObject.Add("collected-config", new JsonFalse());
                    NodeObject.Add("failure-description", new JsonString("duplicate cluster collection request identified, duplicate not processed."));
                    entries.Add(new KeyValuePair<JsonString, JsonValue>(new JsonString(node), NodeObject));
                }
            }
            else
            {
                JsonObject NodeObject = new JsonObject();
                NodeObject.Add("collected", new JsonFalse());
                JsonValue jv = JsonBool.getJsonBool(cr.configCollected);
                NodeObject.Add("collected-config", jv);
                NodeObject.Add("failure-description", new JsonString(cr.description));
                entries.Add(new KeyValuePair<JsonString, JsonValue>(new JsonString(node), NodeObject));
            }
            return entries;
        }

        /// <summary>
        /// Keyed by serial number; version "8.2.1" from a 7-Mode filer becomes "8.2.1 7-Mode".
        /// </summary>
        private KeyValuePair<JsonString, JsonValue> getFilerSuccessManifestEntry(FilerConfiguration f)
        {
            JsonObject NodeObject = new JsonObject();
            NodeObject.Add("collected", new JsonTrue());
            NodeObject.Add("system-id", new JsonString(f.SystemId));
            NodeObject.Add("system-name", new JsonString(f.SystemName));
            NodeObject.Add("system-model", new JsonString(f.SystemModel));
            string mode7 = f.Is7Mode ? " 7-Mode" : "";
            string systemVersion = string.Format("{0}{1}", f.SystemVersion, mode7);
            NodeObject.Add("system-version", new JsonString(systemVersion));
            NodeObject.Add("address", new JsonString(f.Address));
            NodeObject.Add("partner-name", new JsonString(f.PartnerName));
            NodeObject.Add("partner-system-id", new JsonString(f.PartnerSystemId));
            NodeObject.Add("partner-address", new JsonString(f.PartnerNetworkAddress));
            return new KeyValuePair<JsonString, JsonValue>(new JsonString(f.SystemSerialNumber), NodeObject);
        }

        /// <summary>
        /// Every node of the cluster gets an entry, including failed nodes, whose flags
        /// getNodeSuccessEntry sets to false.
        /// </summary>
        private List<KeyValuePair<JsonString, JsonValue>> getClusterSuccessManifestEntries(Cluster c)
        {
            List<KeyValuePair<JsonString, JsonValue>> entries = new List<KeyValuePair<JsonString, JsonValue>>();
            foreach (ClusterNode cn in c.nodeNamesToNodes.Values)
            {
                entries.Add(getNodeSuccessEntry(cn));
            }
            return entries;
        }

        /// <summary>
        /// The version text depends on the generation: "9.1" with generation 9 becomes "ONTAP 9.1",
        /// generation 8 gives "&lt;version&gt; clustered Data ONTAP", and any other generation
        /// keeps the raw version.
        /// </summary>
        private JsonObject getClusterObject(Cluster c)
        {
            JsonObject clusterObject = new JsonObject();
            clusterObject.Add("id", new JsonString(c.clusterUuid));
            clusterObject.Add("cluster-location", new JsonString(c.clusterLocation));
            clusterObject.Add("cluster-name", new JsonString(c.clusterName));
            clusterObject.Add("cluster-serial-number", new JsonString(c.clusterSerialNumber));
            string ontapVersion = c.ontapFullVersion;
            if (c.ontapGeneration == 8)
            {
                ontapVersion = String.Format("{0} clustered Data ONTAP", c.ontapFullVersion);
            }
            if (c.ontapGeneration == 9)
            {
                ontapVersion = String.Format("ONTAP {0}", c.ontapFullVersion);
            }
            clusterObject.Add("cluster-version", new JsonString(ontapVersion));
            return clusterObject;
        }

        /// <summary>
        /// A failed counter collection clears only collected, while a failed node collection clears
        /// both flags, since configuration was then not gathered either.
        /// </summary>
        private KeyValuePair<JsonString, JsonValue> getNodeSuccessEntry(ClusterNode cn)
        {
            JsonObject NodeObject = new JsonObject();
            bool collected = true;
            bool collectedConfig = true;
            if (cn.performanceCollectionFailed)
            {
                //This should "technically" mean that we actually had a problem during counter collection.
                //We COULD have messed something up collecting the config, so I will not change that.
                //Since we have bad data, say of course that we did not say the collection was successful.
                collected = false;
            }
            if (cn.collectionFailed)
            {
                //If we already know we failed to collect, then neither config nor performance counters were collected.
                collected = false;
                collectedConfig = false;
            }
            NodeObject.Add("collected", JsonBool.getJsonBool(collected));
            NodeObject.Add("collected-config", JsonBool.getJsonBool(collectedConfig));
            NodeObject.Add("system-id", new JsonString(cn.FilerSystemId));
            NodeObject.Add("cluster", getClusterObject(cn.cluster));
            NodeObject.Add("system-name", new JsonString(cn.nodeName));
            NodeObject.Add("system-model", new JsonString(cn.systemModel));
            NodeObject.Add("address", new JsonString(cn.nodeMgmtIp));
            NodeObject.Add("partner-name", new JsonString(cn.PartnerName));
            // A node without a partner in the same cluster, such as the node of a single-node
            // cluster, gets empty partner values.
            ClusterNode partner;
            // PartnerName is replaced by an empty string when null because Dictionary.TryGetValue
            // throws on a null key.
            cn.cluster.nodeNamesToNodes.TryGetValue(cn.PartnerName ?? "", out partner);
            NodeObject.Add("partner-system-id", new JsonString(partner == null ? null : partner.FilerSystemId));
            NodeObject.Add("partner-address", new JsonString(partner == null ? null : partner.nodeMgmtIp));
            return new KeyValuePair<JsonString, JsonValue>(new JsonString(cn.FilerSerialNumber), NodeObject);
        }

        /// <summary>
        /// Returns true only when auto-collection is on, the partner address is non-empty, not yet
        /// recorded and not listed among the credentials.
        /// </summary>
        private bool ShouldCollectPartner(ICollection<Credentials> creds, string partner)
        {
            // A null partner is returned when verification or collection failed, so a failed filer
            // never triggers partner collection.
            // A partner already processed, e.g. for its HA peer listed under another address, is
            // not collected again.
            if ((!Options.GetAutoCollectHaPartners()) || (String.IsNullOrEmpty(partner)) || collectionResultsByServer.ContainsKey(partner))
            {
                return false;
            }

            // The comparison is an exact, case-sensitive string match, so a partner listed under
            // another address form is not recognised here and is caught only later by serial
            // number.
            foreach (var c in creds)
            {
                if (partner.Equals(c.Server))
                {
                    messenger.sendDebug(String.Format("Ha-Partner {0} already defined explicitly. Prefer explicit credentials.", partner));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks unsupported version 8.0, reachability, authentication and verification in that
        /// order; the first failure records its description under the address, marks the result
        /// unverified and returns null. The caller must make sure the address is not yet recorded,
        /// since Dictionary.Add throws on a repeated key.
        /// </summary>
        public string CollectFilerConfigurationAndGetPartnerAddress(Credentials credentials, string targetTempPath, out VerifyResults verifyResults)
        {
            CollectionResults results = new CollectionResults();
            results.servers.Add(credentials.Server);
            verifyResults = credentials.Verify(messenger);
            // Verify is called again even when Collect already verified these credentials, and the
            // out parameter is set to its fresh result.
            if (verifyResults.IsVersion8_0)
            {
                results.description = "Version 8.0 system identified, this version is not supported by Onsite Data Collection Tool.";
                collectionResultsByServer.Add(credentials.Server, results);
                verifyResults.IsVerified = false;
                return null;
            }

            if (!verifyResults.IsFound)
            {
                results.description = "Failed to connect to filer at address provided.";
                collectionResultsByServer.Add(credentials.Server, results);
                verifyResults.IsVerified = false;
                return null;
            }

            if (!verifyResults.IsAuthenticated)
            {
                results.description = "Filer refused access with the credentials provided.";
                collectionResultsByServer.Add(credentials.Server, results);
                verifyResults.IsVerified = false;
                return null;
            }

            if (!verifyResults.IsVerified)
            {
                results.description = "Failed to verify credentials with credentials provided.";
                collectionResultsByServer.Add(credentials.Server, results);
                verifyResults.IsVerified = false;
                return null;
            }

            // If configuration collection throws, nothing is recorded for this address before the
            // exception leaves the method.
            FilerConfiguration config = CollectFilerConfiguration(credentials, targetTempPath);
            results.configCollected = true;
            //Forgetting what we had recorded as our results when we failed to connect to the filer.
            results.description = "Configuration collected successfully with credentials provided.";
            collectionResultsByServer.Add(credentials.Server, results);
            verifyResults.IsVerified = true;
            // On success the partner's network address is returned for possible HA-partner
            // collection.
            return config.PartnerNetworkAddress;
        }

        /// <summary>
        /// Verifies and logs results for one set of credentials without touching any of the
        /// collector's dictionaries.
        /// </summary>
        public VerifyResults VerifyConnection(Credentials credentials)
        {
            messenger.sendInfo("Collector.VerifyConnection() started.");

            VerifyResults verifyResults = credentials.Verify(messenger);

            verifyResults.logResults(messenger, "Collector", credentials.Server);

            return verifyResults;
        }

        /// <summary>
        /// Always fetches the configuration from the filer, but bookmarks and saves it only the
        /// first time a serial number appears; later calls return the new config without replacing
        /// the bookmark, so counters use the first credentials seen.
        /// </summary>
        public FilerConfiguration CollectFilerConfiguration(Credentials credentials, string targetTempPath)
        {
            messenger.sendInfo("Collector.CollectFilerConfiguration() started.");
            FilerConfiguration config = GetFilerConfig(credentials, targetTempPath);

            if (serialsCollected.ContainsKey(config.SystemSerialNumber) == true)
            {
                messenger.sendDebug(String.Format("Already collected serial number {0} skipping recollection...", config.SystemSerialNumber));
            }
            else
            {
                // save for later performance counter collection
                string filerTargetPath = Path.Combine(targetTempPath, config.SystemSerialNumber);
                // Output for each filer goes under targetTempPath in a folder named by its serial
                // number.
                CollectedFilerBookmark mark = new CollectedFilerBookmark();

                mark.config = config;
                mark.credentials = credentials;
                mark.filerTargetPath = filerTargetPath;
                serialsCollected.Add(config.SystemSerialNumber, mark);

                //
                // write data for filer config to file
                //
                SaveFilerConfig(config, filerTargetPath);
            }

            messenger.sendInfo("Collector.CollectFilerConfiguration() returned.");

            return config;
        }

        /// <summary>
        /// A new factory is built and run on every call; nothing is cached between calls.
        /// </summary>
        public FilerConfiguration GetFilerConfig(Credentials cred, string targetPath)
        {
            messenger.sendInfo("Collector.GetFilerConfig() started.");

            FilerConfigurationFactory fcf = new FilerConfigurationFactory(cred, messenger);
            FilerConfiguration fc = fcf.Build();

            messenger.sendInfo("Collector.GetFilerConfig() returned.");

            return fc;
        }

        /// <summary>
        /// Writes each section's XML to configuration/&lt;section title&gt;.xml under the filer's
        /// folder; sections without an element are skipped, and a repeated title overwrites the
        /// earlier file.
        /// </summary>
        public void SaveFilerConfig(FilerConfiguration conf, string filerTargetPath)
        {
            messenger.sendInfo("Collector.SaveFilerConfig() started.");
            String configPath = Path.Combine(filerTargetPath, "configuration");
            Directory.CreateDirectory(configPath);
            foreach (Section section in conf.Sections)
            {
                NaElement sectionElement = section.GetNaElement();

                if (sectionElement != null)
                {
                    String xmlout = sectionElement.ToPrettyString("");

                    // Limits only the debug sample; the full XML is still written to disk.
                    int maxLength = 500;
                    messenger.sendDebug(String.Format("****** {0}.ToPrettyString first {1} characters ******", section.GetSectionTitle(), maxLength));
                    // For 1200 characters of XML, Math.Min picks 500, so the first 500 are logged.
                    messenger.sendDebug(xmlout.Substring(0, Math.Min(maxLength, xmlout.Length - 1)));
                    messenger.sendDebug(String.Format("------ end {0}.ToPrettyString sample ------", section.GetSectionTitle()));

                    string xmlFilenameAndPath = Path.Combine(configPath, String.Format("{0}.xml", section.GetSectionTitle()));
                    File.WriteAllText(xmlFilenameAndPath, xmlout);
                }
            }
            messenger.sendInfo("Collector.SaveFilerConfig() returned.");
        }

        /// <summary>
        /// Reads archive sources over a ZAPI connection with the given transport and parses each
        /// into targetPath until the collection limit is reached; any exception stops this filer's
        /// loop and is logged rather than thrown, so the calling thread still signals.
        /// </summary>
        public void CollectPerformanceCounters(FilerConfiguration config, string targetPath, Credentials credentials, NaServer.TRANSPORT_TYPE transportType)
        {
            messenger.sendInfo("Collector.CollectPerformanceCounters() started.");
            // The generator is built outside the try, so an exception from its constructor is not
            // caught here.
            ZapiSourceGenerator gen = new ZapiSourceGenerator("", new ZapiContext(credentials, messenger, transportType));

            try
            {
                // check for source count being less than one, we need at least one source to get a serial number to name
                // the output.  This check cannot be in any other productive code path because this is the only place we can catch it.
                if (gen.Count() < 1)
                {
                    messenger.sendError(String.Format("<{0}> CollectPerformanceCounters() ArchiveSourceGenerator failed!",
                        config.SystemSerialNumber));
                    messenger.sendError(String.Format("<{0}> gen.Count() is: {1}", config.SystemSerialNumber, gen.Count()));
                }

                int fileCount = 0;

                foreach (ArchiveFileSource src in gen.GetSources())
                {
                    // Only the first archive file passes true, so the archive XML is written to the
                    // payload once per filer.
                    bool writeXmlToPayload = fileCount == 0;
                    // The parser is chosen by the filer's system version.
                    ArchiveParser ar = new ArchiveParserFactory(config.SystemSerialNumber, messenger, src, targetPath,
                        Options.getAppCountersRequested(), writeXmlToPayload, false).Build(config.SystemVersion);
                    ar.processRecords();
                    fileCount += 1;

                    // Several filer threads report progress at once; the lock keeps their updates
                    // from interleaving.
                    lock (objLock)
                    {
                        Messenger.updateObject u = Messenger.ProgressIncrement(1);
                        messenger.update(u);
                    }                    

                    // The check runs after a file is processed, so with a limit of 100 at most 100
                    // files are parsed, and a limit of 0 still parses one.
                    if (fileCount >= OdctSettings.Instance.GetPerformanceFilesCollectionLimit()) {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The serial number prefix identifies which filer's thread failed among concurrent
                // ones.
                messenger.sendError(String.Format("<{0}> Collector.CollectPerformanceCounters() encountered unexpected error {1}.",
                    config.SystemSerialNumber, ex.Message));
                messenger.sendException(ex);
            }

            // tell everyone we're done
            messenger.sendInfo(String.Format("<{0}> ", config.SystemSerialNumber));
            messenger.sendInfo(String.Format("<{0}>  Collector.CollectPerformanceCounters() returned.", config.SystemSerialNumber));
            messenger.sendInfo(String.Format("<{0}> ", config.SystemSerialNumber));
            messenger.sendInfo(String.Format("<{0}> ", config.SystemSerialNumber));
        }

        /// <summary>
        /// Static helper that derives the temp folder path from the archive file name.
        /// </summary>
        public static string GetTempPath(string targetFilePath)
        {
            string file = Path.GetFileNameWithoutExtension(targetFilePath);
            TempFolder tmp = new TempFolder();
            // For "D:\out\case.zip" this gives a folder named "case-odct-temp" under TempFolder's
            // PathName.
            string tempPath = Path.Combine(tmp.PathName, string.Format("{0}-{1}", file, "odct-temp"));
            return tempPath;
        }

    }
}
