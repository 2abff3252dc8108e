/*
 * Represents one cluster node and collects its configuration and performance counters into an
 * output folder named after the node's serial number. The constructor queries the node through
 * NaServer for health, identity and partner, and sets up output paths only when the node reports
 * itself healthy. Configuration collection builds a ClusterNodeConfiguration and writes each
 * section as XML. Performance collection either walks 8.1 archive sources through an
 * ArchiveParser, or lists archives on the node's spi web path, downloads each .meta/.gz pair to a
 * per-node temp folder and turns it into CSV files through CmaplWrapper. Two static locks shared
 * by all instances serialise directory creation and progress updates, and failures are either
 * counted in processingErrorCount or recorded in the failure flags.
 */
namespace odct.Clusters
{
    using NetApp.Manage;
    using odct.FilerConfig;
    using odct.Settings;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;

    public class ClusterNode
    {
        /// <summary>
        /// Static, so one lock serves every ClusterNode instance. It serialises the
        /// exists-then-create directory checks in getLocalArchiveDirectory and
        /// parseArchiveAndSaveResult, so concurrent nodes do not race on the same folder.
        /// </summary>
        static private readonly object objLock = new object();
        /// <summary>
        /// Also shared by all instances. It is held only around each progress increment, so updates
        /// from different nodes reach the messenger one at a time.
        /// </summary>
        static private readonly object progressLock = new object();
        /// <summary>
        /// Counts archives that failed in parseArchiveFiles and the single failure in
        /// parse81ArchiveFiles. The count itself never stops collection.
        /// </summary>
        public int processingErrorCount = 0;
        /// <summary>
        /// Set by getNodeInfo when the node does not report itself healthy, and never cleared in
        /// this class.
        /// </summary>
        public Boolean collectionFailed = false;
        /// <summary>
        /// Set only by CollectPerformanceCounters when a wrapped counter-collection failure reaches
        /// it.
        /// </summary>
        public Boolean performanceCollectionFailed = false;
        /// <summary>
        /// Baseline for the progress maximum. getArchiveBaseList shifts the maximum by the
        /// difference between the files it will process and this value, so this must be set before
        /// archives are listed.
        /// </summary>
        public int expectedArchiveFilesToProcess;
        public Credentials credentials { get; set; }
        /// <summary>
        /// Copied from the credentials at construction. The first query in getNodeInfo goes through
        /// this field, while its later queries use credentials.naServer.
        /// </summary>
        private NaServer naServer;
        public Cluster cluster;
        private string clusterPath;
        /// <summary>
        /// Serial-number folder under clusterPath. It stays null for an unhealthy node, so
        /// counters, diagnostics and configuration output all require a healthy node.
        /// </summary>
        private string nodePath;
        private string nodeConfigPath;
        private string nodeCountersPath;
        /// <summary>
        /// Created by CollectConfiguration and read by SaveConfig.
        /// </summary>
        private ClusterNodeConfiguration clusterNodeConfig;
        /// <summary>
        /// Makes sure archive metadata is put into the diagnostics folder only once per node. It is
        /// set by copyCcmaMetaToPayload and after the first 8.1 archive.
        /// </summary>
        private Boolean haveCopiedCcmaMetaToPayload = false;
        public string nodeName { get; set; }
        /// <summary>
        /// Used in every spi URL, but the constructor does not set it.
        /// </summary>
        public string nodeMgmtIp { get; set; }
        public Boolean isNodeHealthy { get; set; }
        public string FilerSystemId { get; private set; }
        public string FilerSerialNumber { get; private set; }
        public string PartnerName { get; private set; }
        public string systemModel { get; private set; }
        public Messenger messenger { get; private set; }
        /// <summary>
        /// The spi web path is reached over the transport the XML API was verified on, so the
        /// credentials go over plain HTTP only where HTTPS failed and settings allow HTTP.
        /// </summary>
        public string spiScheme
        {
            // Any transport other than HTTPS yields "http".
            get { return credentials.naServer.TransportType == NaServer.TRANSPORT_TYPE.HTTPS ? "https" : "http"; }
        }

        /// <summary>
        /// Leaves every field at its default, so messenger, credentials and paths are null and
        /// nothing is queried.
        /// </summary>
        public ClusterNode()
        {
        }

        public ClusterNode(Messenger messenger, Cluster containingCluster, string nodeName, Credentials c, string clusterpath)
        {
            this.messenger = messenger;
            this.messenger.sendDebug("");
            this.messenger.sendDebug(string.Format("ClusterNode {0} Constructor() started.", nodeName));

            this.cluster = containingCluster;
            this.clusterPath = clusterpath;
            this.credentials = c;
            this.nodeName = nodeName;
            this.naServer = c.naServer;
            this.processingErrorCount = 0;
            this.isNodeHealthy = true;

            // The node lookup must run before the paths are built, because nodePath is named after
            // the FilerSerialNumber it supplies.
            getNodeInfo();
            // For an unhealthy node, nodePath and nodeCountersPath stay null.
            if (this.isNodeHealthy)
            {
                this.nodePath = Path.Combine(this.clusterPath, this.FilerSerialNumber);
                this.nodeCountersPath = Path.Combine(this.nodePath, "counters");
            }

            this.messenger.sendDebug(string.Format("ClusterNode {0} Constructor() ending.", this.nodeName));
            this.messenger.sendDebug(string.Format("ClusterNode {0} ...containingCluster name is {1}", this.nodeName, cluster.clusterName));
            this.messenger.sendDebug(string.Format("ClusterNode {0} ...clusterPath is {1}", this.nodeName, clusterPath));
            this.messenger.sendDebug(string.Format("ClusterNode {0} ...nodePath is {1}", this.nodeName, nodePath));
        }

        /// <summary>
        /// Makes three API calls in order. system-node-get reads health and identity;
        /// system-node-get-iter runs only to fill identity fields the first call left null;
        /// cf-get-partner reads the partner name.
        /// </summary>
        public void getNodeInfo()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} getNodeInfo() started.", nodeName));

            NaElement naInput = new NaElement("system-node-get");
            naInput.AddNewChild("node", this.nodeName);
            NaElement response = this.naServer.InvokeElem(naInput);

            NaElement parentNode = response.GetChildByName("attributes");
            NaElement node = parentNode.GetChildByName("node-details-info");

            // Only the exact string "true" counts as healthy. A missing element or any other value
            // marks the node unhealthy.
            this.isNodeHealthy = "true".Equals(node.GetChildContent("is-node-healthy"));
            if (!this.isNodeHealthy)
            {
                this.collectionFailed = true;
            }

            // These are read even for an unhealthy node, but the fallback lookup below runs only
            // for a healthy one.
            this.FilerSystemId = node.GetChildContent("node-system-id");
            this.FilerSerialNumber = node.GetChildContent("node-serial-number");
            this.systemModel = node.GetChildContent("node-model");

            if (this.isNodeHealthy)
            {
                // The fallback fires when any one of the three values is missing.
                if (this.FilerSystemId == null || this.FilerSerialNumber == null || this.systemModel == null)
                {
                    // Queries by a system-name equal to the node name, allowing up to 999 records,
                    // but reads only the first system-info in the attributes list.
                    naInput = new NaElement("system-node-get-iter");
                    naInput.AddNewChild("max-records", "999");
                    NaElement query = new NaElement("query");
                    naInput.AddChildElement(query);
                    NaElement systemInfo = new NaElement("system-info");
                    query.AddChildElement(systemInfo);
                    systemInfo.AddNewChild("system-name", this.nodeName);
                    response = credentials.naServer.InvokeElem(naInput);

                    parentNode = response.GetChildByName("attributes-list");
                    node = parentNode.GetChildByName("system-info");
                    
                    string ClusterNodeFilerSystemId = node.GetChildContent("system-id");
                    string ClusterNodeFilerSerialNumber = node.GetChildContent("system-serial-number");
                    string ClusterNodeSystemModel = node.GetChildContent("system-model");

                    // Only missing values are replaced, so values from system-node-get take
                    // precedence over the iterator's.
                    if (this.FilerSystemId == null)
                    {
                        this.FilerSystemId = ClusterNodeFilerSystemId;
                    }
                    if (this.FilerSerialNumber == null)
                    {
                        this.FilerSerialNumber = ClusterNodeFilerSerialNumber;
                    }
                    if (this.systemModel == null)
                    {
                        this.systemModel = ClusterNodeSystemModel;
                    }
                }
            }

            // Asked for every node, healthy or not.
            naInput = new NaElement("cf-get-partner");
            naInput.AddNewChild("node", nodeName);
            response = credentials.naServer.InvokeElem(naInput);
            this.PartnerName = response.GetChildContent("partner");

            messenger.sendDebug(string.Format("ClusterNode {0} getNodeInfo() returning.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ...FilerSystemId is {1}.", nodeName, FilerSystemId));
            messenger.sendDebug(string.Format("ClusterNode {0} ...FilerSerialNumber is {1}.", nodeName, FilerSerialNumber));
            messenger.sendDebug(string.Format("ClusterNode {0} ...PartnerName is {1}.", nodeName, PartnerName));
        }

        /// <summary>
        /// Lists the node's archives with retries. For each archive it downloads the .meta and .gz,
        /// copies the first archive's metadata into diagnostics, writes the CSV files, optionally
        /// removes the local copies and reports one progress step per success.
        /// </summary>
        public void parseArchiveFiles()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFiles() started.", nodeName));

            // A listing failure arrives as OdctClusterCounterCollectionFailedException outside the
            // per-file try, so it ends the whole method.
            List<String> filebases = getArchiveBaseListWithRetry();
            var filesProcessed = 0;

            if (filebases != null)
            {
                foreach (string filebase in filebases)
                {
                    // Only successful archives raise filesProcessed, so failures do not use up the
                    // limit. With a limit of 3 and the second archive failing, up to four archives
                    // are tried.
                    if (filesProcessed >= OdctSettings.Instance.GetPerformanceFilesCollectionLimit())
                    {
                        break;
                    }

                    try
                    {
                        string ccmaFilename = copyCcmaFilesToLocal(filebase);
                        // Only the first successfully downloaded archive's metadata goes to the
                        // payload; copyCcmaMetaToPayload sets the flag.
                        if (!haveCopiedCcmaMetaToPayload)
                        {
                            copyCcmaMetaToPayload(ccmaFilename);
                        }
                        // The archive directory is fetched again here, which recreates it if it is
                        // missing.
                        parseArchiveFile(ccmaFilename, getLocalArchiveDirectory());
                        if (OdctSettings.Instance.GetDeleteCcmaCopiesAfterProcessing())
                        {
                            deleteCcmaFilesFromLocal(ccmaFilename);
                        }
                        filesProcessed++;

                        messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFiles() waiting for progressLock for ProgressIncrement.", nodeName));
                        lock(progressLock) 
                        {
                        Messenger.updateObject updater = Messenger.ProgressIncrement(1, this.nodeName);
                        messenger.update(updater);
                    }
                        messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFiles() done with progressLock for ProgressIncrement.", nodeName));

                        // Removes the per-node temp folder after every archive, with whatever an
                        // earlier failed download left in it.
                        if (OdctSettings.Instance.GetDeleteCcmaCopiesAfterProcessing())
                        {
                            Directory.Delete(getLocalArchiveDirectory(), true);
                        }
                    }
                    catch (OdctCmaplFailureException)
                    {
                        // Parser and download failures are counted, and the loop moves on to the
                        // next archive.
                        processingErrorCount++;
                    }
                    catch (OdctSpiDownloadFailed)
                    {
                        processingErrorCount++;
                    }
                    catch (Exception exception)
                    {
                        // Any other exception is counted and logged with the filebase and both
                        // stack traces. It is then wrapped, which ends the loop and carries it to
                        // CollectPerformanceCounters.
                        processingErrorCount++;
                        messenger.sendError(string.Format("ClusterNode {0} parseArchiveFiles() encountered Exception.", nodeName));
                        messenger.sendError(string.Format("... on filebase: {0}", filebase));
                        messenger.sendError(exception.Message);
                        messenger.sendError(exception.StackTrace);
                        if (exception.InnerException != null)
                        {
                            messenger.sendError(exception.InnerException.StackTrace);
                        }
                        throw new OdctClusterCounterCollectionFailedException("Unexpected error during counter collection", exception);
                    }
                }
            }
            messenger.sendDebug(string.Format("ClusterNode {0} ...parseArchiveFiles() processed {1} files.", nodeName, filesProcessed));
        }

        /// <summary>
        /// 8.1 counterpart: Cluster81SourceGenerator supplies archive sources, and an 8.1
        /// ArchiveParser processes each one. Unlike parseArchiveFiles, any failure ends the whole
        /// run instead of being counted per file.
        /// </summary>
        public void parse81ArchiveFiles()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} parse81ArchiveFiles() started.", nodeName));

            var filesProcessed = 0;

            // Kept outside the loop so the catch can name the file being processed when the
            // failure happened.
            odct.Counters.ArchiveFileSource currentSource = null;
            var sourceGenerator = new odct.Counters.Cluster81SourceGenerator(this);
            try
            {
                foreach (odct.Counters.Cluster81ArchiveFileSource source in sourceGenerator.GetSources())
                {
                    currentSource = source;
                    if (filesProcessed >= OdctSettings.Instance.GetPerformanceFilesCollectionLimit())
                    {
                        break;
                    }
                    // The sixth argument is true only while no archive has been processed yet,
                    // since the flag is set right after processRecords. Only the first parser
                    // receives true.
                    odct.Counters.ArchiveParser ap = new odct.Counters.ArchiveParserFactory(
                        this.FilerSerialNumber, this.messenger, source,
                        this.nodePath, OdctSettings.DefaultPredefinedApplication, !this.haveCopiedCcmaMetaToPayload, true).Build("8.1");                    
                    ap.processRecords();
                    filesProcessed++;
                    this.haveCopiedCcmaMetaToPayload = true;

                    messenger.sendDebug(string.Format("ClusterNode {0} parse81ArchiveFiles() waiting for progressLock for ProgressIncrement.", nodeName));
                    lock(progressLock) 
                    {
                    Messenger.updateObject updater = Messenger.ProgressIncrement(1, this.nodeName);
                    messenger.update(updater);
                }
                    messenger.sendDebug(string.Format("ClusterNode {0} parse81ArchiveFiles() done with progressLock for ProgressIncrement.", nodeName));

                    if (OdctSettings.Instance.GetDeleteCcmaCopiesAfterProcessing())
                    {
                        // Removes only this source's local copy, and only when settings ask for
                        // it.
                        source.deleteLocalFile();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one from the source generator itself, is counted once,
                // logged and wrapped. If the generator fails while advancing, currentSource still
                // names the previous source.
                processingErrorCount++;
                messenger.sendError(string.Format("ClusterNode {0} parse81ArchiveFiles() encountered Exception.", nodeName));
                string sourceFilename = "currentSource is null or empty";
                if (currentSource != null && !string.IsNullOrEmpty(currentSource.Filename))
                {
                    sourceFilename = currentSource.Filename;
                }
                messenger.sendError(string.Format("... on filename: {0}", sourceFilename));
                messenger.sendError(exception.ToString());
                throw new OdctClusterCounterCollectionFailedException("Unexpected error during counter collection", exception);
            }
            messenger.sendDebug(string.Format("ClusterNode {0} ...parse81ArchiveFiles() processed {1} files.", nodeName, filesProcessed));
        }

        /// <summary>
        /// The cluster version decides what is removed. For 8.1 it is the single named file;
        /// otherwise it is the .meta and .gz files derived from the .ccma name, so "X.ccma" removes
        /// "X.ccma.meta" and "X.ccma.gz" from the per-node temp folder.
        /// </summary>
        private void deleteCcmaFilesFromLocal(String filepath)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} deleteCcmaFilesFromLocal() started.", nodeName));

            if ("8.1".Equals(this.cluster.ontapMajorVersion))
            {
                string ccmaPath = Path.Combine(getLocalArchiveDirectory(), filepath);
                File.Delete(ccmaPath);
            }
            else
            {
                string metaFilename = filepath + ".meta";
                string metaPath = Path.Combine(getLocalArchiveDirectory(), metaFilename);
                File.Delete(metaPath);

                string gzFilename = filepath + ".gz";
                var gzPath = Path.Combine(getLocalArchiveDirectory(), gzFilename);
                File.Delete(gzPath);
            }
            messenger.sendDebug(string.Format("ClusterNode {0} deleteCcmaFilesFromLocal() returned.", nodeName));
        }

        private void copyCcmaMetaToPayload(String ccmafilename)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} copyCcmaFilesToLocal() started.", nodeName));

            if ("8.1".Equals(this.cluster.ontapMajorVersion))
            {
                ClusterMetaFile ccmaFile = new ClusterMetaFile(ccmafilename, "8.1");
                string metaXml = ccmaFile.metaXml;
                // The output is named after the text before the first dot, so "abc.ccma" is
                // written as "abc" in diagnostics.
                string[] splitCcmaName = ccmafilename.Split('.');
                var ccmaMetaPath = Path.Combine(this.getDiagnosticsPath(), splitCcmaName[0]);
                System.IO.File.WriteAllText(ccmaMetaPath, metaXml);

                this.haveCopiedCcmaMetaToPayload = true;
            }
            else
            {
                string metaFilename = ccmafilename + ".meta";
                var localMetaPath = Path.Combine(getLocalArchiveDirectory(), metaFilename);
                var ccmaMetaPath = Path.Combine(this.getDiagnosticsPath(), metaFilename);
                // Overwrites an existing copy, and the file keeps its .ccma.meta name.
                System.IO.File.Copy(localMetaPath, ccmaMetaPath, true);

                this.haveCopiedCcmaMetaToPayload = true;
            }
            messenger.sendDebug(string.Format("ClusterNode {0} copyCcmaFilesToLocal() returned.", nodeName));
        }

        /// <summary>
        /// Produces up to five CSV files per archive: system and volume "hourly", system and volume
        /// "other", and cifs "hourly" on 8.2 and 8.3. Each pass reads counter names for one object
        /// at the listed frequencies, then writes them using the separate instanceFrequency.
        /// </summary>
        public void parseArchiveFile(string ccmafilename, string localpath)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFile() started.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... ccmafilename is {1}", nodeName, ccmafilename));
            messenger.sendDebug(string.Format("ClusterNode {0} ... localpath is {1}", nodeName, localpath));
            messenger.sendDebug(string.Format("ClusterNode {0} ... no frequency specified; all system and volume counters will be collected.", nodeName));

            string filepath = Path.Combine(localpath, ccmafilename);

            // The array selects which frequencies counter names are read for; the
            // instanceFrequency argument on the next line goes to the CSV step.
            var parseParameters = getAllCountersForOneObject(filepath, "system", new int[] { 3600000 });
            parseArchiveAndSaveResult(ccmafilename, localpath, 3600000, "system", "hourly", parseParameters);

            parseParameters = getAllCountersForOneObject(filepath, "volume", new int[] { 3600000 });
            parseArchiveAndSaveResult(ccmafilename, localpath, 3600000, "volume", "hourly", parseParameters);

            // The system "other" file takes names from four frequencies but is written with
            // 300000.
            parseParameters =  getAllCountersForOneObject(filepath, "system", new int[] { 1000, 5000, 60000, 300000 });
            parseArchiveAndSaveResult(ccmafilename, localpath, 300000, "system", "other", parseParameters);

            // The branches differ only in instanceFrequency: 60000 on 8.1 and 8.2, and 300000 on
            // any other version.
            if (this.cluster.ontapMajorVersion.Equals("8.1") || 
                this.cluster.ontapMajorVersion.Equals("8.2"))
            {
                parseParameters = getAllCountersForOneObject(filepath, "volume", new int[] { 5000, 60000, 300000 });
                parseArchiveAndSaveResult(ccmafilename, localpath, 60000, "volume", "other", parseParameters);
            }
            else
            {
                parseParameters = getAllCountersForOneObject(filepath, "volume", new int[] { 5000, 60000, 300000 });
                parseArchiveAndSaveResult(ccmafilename, localpath, 300000, "volume", "other", parseParameters);
            }

            // cifs counters come from the fixed list in getSpecificCounters, not from the archive.
            if ("8.2".Equals(this.cluster.ontapMajorVersion) ||
                "8.3".Equals(this.cluster.ontapMajorVersion))
            {
                parseParameters = getSpecificCounters(this.cluster.ontapMajorVersion, "cifs", 3600000);
                parseArchiveAndSaveResult(ccmafilename, localpath, 3600000, "cifs", "hourly", parseParameters);
            }
            
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFile() returned.", nodeName));
        }

        /// <summary>
        /// Builds the CSV path from the archive name, creates its folder under objLock, then hands
        /// off to the five-argument parseArchiveFile.
        /// </summary>
        public void parseArchiveAndSaveResult(
            string ccmafilename,
            string localpath,
            int instanceFrequency,
            string objName,
            string category, 
            ParseParameters parseParameters)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveAndSaveResult() started.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... ccmafilename is {1}", nodeName, ccmafilename));
            messenger.sendDebug(string.Format("ClusterNode {0} ... localpath is {1}", nodeName, localpath));
            messenger.sendDebug(string.Format("ClusterNode {0} ... instanceFrequency is {1}", nodeName, instanceFrequency));
            messenger.sendDebug(string.Format("ClusterNode {0} ... objName is {1}", nodeName, objName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... category is {1}", nodeName, category));

            // The path has the form counters/<date>/<objName>/hour_HH_mm_<category>.csv, so each
            // object and category gets its own file per archive timestamp.
            var csvFileName = getCounterFileName(ccmafilename, objName, category);
            string containingPath = Path.GetDirectoryName(csvFileName);
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveAndSaveResult() waiting for objLock.", nodeName));
            lock (objLock)
            {
                if (!Directory.Exists(containingPath))
                {
                    Directory.CreateDirectory(containingPath);
                }
            }
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveAndSaveResult() done with objLock.", nodeName));

            parseArchiveFile(ccmafilename,
                             csvFileName,
                             localpath,
                             instanceFrequency,
                             parseParameters);
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveAndSaveResult() started.", nodeName));
        }

        /// <summary>
        /// Carries one object's counter selection to CmaplWrapper.GetCsv. numCounters is kept as
        /// text and passed on as text.
        /// </summary>
        public struct ParseParameters
        {
            public string objectName;
            public int numObjects;
            public string countersString;
            public string numCounters;
        }
        /// <summary>
        /// Asks CmaplWrapper for the object's counter names in the archive and counts them, so a
        /// result of "a,b,c" gives numCounters "3".
        /// </summary>
        public ParseParameters getAllCountersForOneObject(string ccmafilepath, string objName, Int32[] counterFrequency)
        {
            var parseParameters = new ParseParameters();
            parseParameters.objectName = objName;
            parseParameters.numObjects = 1; // For node collection we limit numObjects to one, when we collect all counters for one object.
            string callerId = string.Format("{0}", nodeName);
            parseParameters.countersString = CmaplWrapper.GetCounterNames(ccmafilepath, objName, counterFrequency, messenger, callerId);
            string[] counterNames = parseParameters.countersString.Split(',');
            parseParameters.numCounters = string.Format("{0}", counterNames.Length);
            return parseParameters;
        }

        /// <summary>
        /// Fills counters only for cifs at 3600000 on 8.2 or 8.3. Any other combination leaves
        /// countersString and numCounters null.
        /// </summary>
        public ParseParameters getSpecificCounters(string ontapMajorVersion, string objName, Int32 frequency)
        {
            var parseParameters = new ParseParameters();
            parseParameters.objectName = objName;
            parseParameters.numObjects = 1; // For node collection we limit numObjects to one, when we collect all counters for one object.
           
            if (frequency == 3600000 && 
                "cifs".Equals(objName) && 
                ("8.2".Equals(ontapMajorVersion) || 
                 "8.3".Equals(ontapMajorVersion)))
            {
                parseParameters.countersString = "cifs_read_ops,cifs_write_ops,cifs_read_latency_hist,cifs_write_latency_hist";
                parseParameters.numCounters = "4";
            }

            return parseParameters;
        }

        /// <summary>
        /// Unpacks ParseParameters and calls CmaplWrapper.GetCsv on localpath joined with
        /// ccmafilename, tagging messages with the node name.
        /// </summary>
        public void parseArchiveFile(string ccmafilename,
                                     string targetfilename, 
                                     string localpath,
                                     int instanceFrequency,
                                     ParseParameters parseParameters)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFile() started.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... ccmafilename is {1}", nodeName, ccmafilename));
            messenger.sendDebug(string.Format("ClusterNode {0} ... localpath is {1}", nodeName, localpath));
            messenger.sendDebug(string.Format("ClusterNode {0} ... instanceFrequency is {1}", nodeName, instanceFrequency));
            messenger.sendDebug(string.Format("ClusterNode {0} ... parseParameters.objectName is {1}", nodeName, parseParameters.objectName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... parseParameters.numObjects is {1}", nodeName, parseParameters.numObjects));
            messenger.sendDebug(string.Format("ClusterNode {0} ... parseParameters.countersString is {1}", nodeName, parseParameters.countersString));
            messenger.sendDebug(string.Format("ClusterNode {0} ... parseParameters.numCounters is {1}", nodeName, parseParameters.numCounters));

            string sourcepath = Path.Combine(localpath, ccmafilename);
            string objName = parseParameters.objectName;
            int numObjects = parseParameters.numObjects;
            string countersString = parseParameters.countersString;
            string numCounters = parseParameters.numCounters;

            messenger.sendDebug(string.Format("ClusterNode {0}... calling CmaplWrapper.ParseFile()", nodeName));
            CmaplWrapper.GetCsv(sourcepath, targetfilename, objName, numObjects, countersString, numCounters, instanceFrequency, messenger, string.Format("ClusterNode {0}", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} parseArchiveFile() returned.", nodeName));
        }
        
        /// <summary>
        /// Derives the CSV path from the 13-digit group in the archive name, which the code treats
        /// as milliseconds. A group of 1400000123456 becomes 1400000123 seconds (integer division
        /// drops the last three digits), and that value sets both the date folder and the HH_mm in
        /// the file name.
        /// </summary>
        public string getCounterFileName(string filename, string objName, string periodsCollected)
        {
            messenger.sendDebug(string.Format("{0} getCounterFileName() started.", nodeName));

            Regex regex = new Regex(@"\d{6}_\d{6}_(?<unixDate>\d{13})_\d{6,7}.ccma");
            Match m = regex.Match(filename);
            // The name must match the pattern. Otherwise the group value is empty and long.Parse
            // throws.
            var unixMillis = long.Parse(m.Groups["unixDate"].Value);
            var unixSeconds = unixMillis / 1000;
            DateTime dt = TimeUtil.ConvertFromUnixTime((int)unixSeconds);
            // getCounterPath creates the counters folder if needed.
            string datepath = Path.Combine(getCounterPath(), string.Format("{0:yyyy-MM-dd}", dt));
            datepath = Path.Combine(datepath, objName);

            datepath = Path.Combine(datepath, string.Format("hour_{0:HH_mm}_{1}.csv", dt, periodsCollected));

            messenger.sendDebug(string.Format("ClusterNode {0} getCounterFileName returned {1}", nodeName, datepath));
            return datepath;
        }

        /// <summary>
        /// Retries the listing only for errors that isTransientExeption accepts, allowing four
        /// attempts in all, 50 ms apart. After failures one to three retryCount becomes 1, 2 and 3;
        /// the fourth makes it 4, which passes the &gt;3 test and is wrapped in
        /// OdctClusterCounterCollectionFailedException, as is any non-transient failure.
        /// </summary>
        public List<string> getArchiveBaseListWithRetry(string httpStringFormat = null, String regexStringFormat = null)
        {
            List<string> archiveBaseList = new List<string>();
            var retryCount = 0;
            while (true)
            {
                try
                {
                    archiveBaseList = getArchiveBaseList(httpStringFormat, regexStringFormat);
                    break;
                }
                catch (Exception exception)
                {
                    messenger.sendError(string.Format("ClusterNode {0} getArchiveBaseListWithRetry() encountered error {1} on retry {2}", nodeName, exception.Message, retryCount));
                    messenger.sendError(string.Format("ClusterNode{0} Exception.ToString(): {1}", nodeName, exception.ToString()));
                    retryCount++;
                    if (retryCount > 3 || !isTransientExeption(exception))
                    {
                        throw new OdctClusterCounterCollectionFailedException("getArchiveBaseList Failed.", exception);
                    } 
                }
                // Reached only after a failure that will be retried; success breaks out before the
                // pause.
                System.Threading.Thread.Sleep(50);
            }
            return archiveBaseList;
        }

        /// <summary>
        /// Sorts the exceptions getArchiveBaseList throws. OdctSpiWebException (a web error other
        /// than 404) and AccessViolationException are retried; the 404 type, the other-error type
        /// and any unlisted type are not.
        /// </summary>
        public Boolean isTransientExeption(Exception e) 
        {
            if (e is System.AccessViolationException) 
            {
                return true;
            } 
            if (e is OdctSpiProbablyNotConfiguredException) 
            {
                return false;
            }
            if (e is OdctSpiWebException) 
            {
                return true;
            }
            if (e is OdctSpiOtherException) 
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Downloads the spi listing of the node's ccma kernel directory and takes archive base
        /// names from its links. It drops zero-timestamp names, sorts the rest and corrects the
        /// progress maximum. Failures are rethrown as one of three types that isTransientExeption
        /// splits into retryable and final.
        /// </summary>
        public List<string> getArchiveBaseList(string httpStringFormat = null, String regexStringFormat = null)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} getArchiveBaseList() started.", nodeName));
            // Callers may replace either format; a null or empty argument keeps the default.
            var httpFormat = "{2}://{0}/spi/{1}/etc/log/stats/ccma/kernel/";
            if (!string.IsNullOrEmpty(httpStringFormat))
            {
                httpFormat = httpStringFormat;
            }
            // The filebase group captures the name without ".ccma.meta", so each archive is found
            // through its metadata link.
            var regexformat = "<A HREF=\"(?<filebase>\\d{6}_\\d{6}_\\d{13}_\\d{6,7}).ccma.meta\">";
            if (!string.IsNullOrEmpty(regexStringFormat))
            {
                regexformat = regexStringFormat;
            }

            using (var webClient = new WebClient())
            {
                webClient.Credentials = new NetworkCredential(credentials.Username, credentials.Password);
                try
                {                    
                    // {0} is the management IP, {1} is the node name and {2} the scheme. nodeMgmtIp
                    // must be set before this call, because the constructor does not set it.
                    var url = string.Format(httpFormat, nodeMgmtIp, nodeName, spiScheme);
                    var downloadString = webClient.DownloadString(url);
                    Regex regex = new Regex(regexformat);
                    var matches = regex.Matches(downloadString);
                    var arrayList = new List<string>();
                    foreach (Match match in matches)
                    {
                        var filename = match.Groups["filebase"].Value;
                        // Exclude archive files whose name holds zeros in place of the timestamp
                        if (!"00000000".Equals(filename.Substring(14, 8)))
                        {
                            arrayList.Add(filename);
                        }
                    }
                    // Sorted as strings. Because the fields are fixed width, this orders by the
                    // leading six-digit field first.
                    arrayList.Sort();
                    messenger.sendInfo(string.Format("ClusterNode {0} getArchiveBaseList() returned {1} filenames", nodeName, arrayList.Count));

                    // For example, with 10 archives found, a limit of 48 and an expected 24, 10
                    // files will be processed and the maximum is adjusted by -14.
                    var filesToProcess = Math.Min(arrayList.Count, OdctSettings.Instance.GetPerformanceFilesCollectionLimit());
                    var adjustBy = filesToProcess - this.expectedArchiveFilesToProcess;
                    if (adjustBy != 0)
                    {
                        Messenger.updateObject updater = Messenger.ProgressAdjustMaximum(adjustBy);
                        messenger.update(updater);
                    }
                    return arrayList;
                }
                catch (WebException webException)
                {
                    // Only a 404 with ProtocolError status is treated as spi not being configured,
                    // and that type is not retried.
                    if (webException.Response is HttpWebResponse)
                    {
                        var webResponse = (HttpWebResponse)webException.Response;
                        var webCode = (int)webResponse.StatusCode;
                        if (webException.Status == WebExceptionStatus.ProtocolError && webCode == 404)
                        {
                            string message = string.Format("{0} Encountered '404 Not Found' when attempting spi interface for node {0}.", nodeName);
                            messenger.sendError(message);
                            messenger.sendError(string.Format("{0} Filer may not be configured for spi web access.", nodeName));
                            messenger.sendError(string.Format("{0} Spi is required for odct", nodeName));
                            messenger.sendError(string.Format("{0} 'vserver services web' commands may be used to enable spi, if it is not now enabled.", nodeName));
                            messenger.sendError(string.Format("see https://library.netapp.com/ecmdocs/ECMP1196798/html/GUID-447FAEB0-CD24-4430-968E-6DC4B33DBE83.html", nodeName));
                            messenger.sendError(string.Format("ClusterNode {0} WebException.ToString(): {1}", nodeName, webException.ToString()));
                            throw new OdctSpiProbablyNotConfiguredException(message, webException);
                        }
                    }
                    // Any other WebException, including non-404 HTTP errors and connection
                    // failures, becomes OdctSpiWebException, which the caller retries.
                    string spiWebMessage = string.Format("{0} Unexpected WebException attempting spi connect to {0}.", nodeName);
                    messenger.sendError(spiWebMessage);
                    messenger.sendError(string.Format("{0} WebException.Status: {1}", nodeName, webException.Status));
                    throw new OdctSpiWebException(spiWebMessage);
                }
                catch (Exception e)
                {
                    // Exceptions thrown by the WebException handler above are not caught here,
                    // because an exception raised in one catch clause skips its sibling clauses.
                    // Only non-web failures arrive here.
                    string spiMessage = string.Format("{0} Unexpected Other Exception attempting spi connect to {0}.", nodeName);
                    messenger.sendError(spiMessage);
                    messenger.sendError(string.Format("{0} Exception.Message: {1}", nodeName, e.Message));
                    messenger.sendError(string.Format("ClusterNode {0} Exception.ToString(): {1}", nodeName, e.ToString()));
                    throw new OdctSpiOtherException(spiMessage, e);
                }

            } // using webclient
        }
        
        /// <summary>
        /// Downloads an archive's .meta and .gz into the per-node temp folder from the same spi
        /// path getArchiveBaseList lists. It returns the .ccma name from which the parser and
        /// cleanup methods build their paths.
        /// </summary>
        public string copyCcmaFilesToLocal(string filebase)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} copyCcmaFilesToLocal() started.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... filebase is {1}", nodeName, filebase));

            string localpath = getLocalArchiveDirectory();
            string sourcepath = string.Format("{2}://{0}/spi/{1}/etc/log/stats/ccma/kernel",
                                              nodeMgmtIp, nodeName, spiScheme);
            string ccmafilename = string.Format("{0}.ccma", filebase);
            string metaFilename = string.Format("{0}.ccma.meta", filebase);
            string gzFilename = string.Format("{0}.ccma.gz", filebase);

            // Skip copying ccma file; CMAP can operate on the gz file.
            copySpiFileToLocal(Path.Combine(sourcepath, metaFilename), Path.Combine(localpath, metaFilename));
            copySpiFileToLocal(Path.Combine(sourcepath, gzFilename), Path.Combine(localpath, gzFilename));

            messenger.sendDebug(string.Format("ClusterNode {0} copyCcmaFilesToLocal() returned filename {1}", nodeName, ccmafilename));
            return ccmafilename;
        }

        /// <summary>
        /// Each file gets its own WebClient with the node credentials; retrying happens in
        /// DownloadFileWithRetry.
        /// </summary>
        public void copySpiFileToLocal(string sourcepath, string localpath)
        {
            messenger.sendDebug(string.Format("ClusterNode {0} copySpiFileToLocal() started.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... sourcepath is {1}", nodeName, sourcepath));
            messenger.sendDebug(string.Format("ClusterNode {0} ... localpath is {1}", nodeName, localpath));

            using (var webClient = new WebClient())
            {
                webClient.Credentials = new NetworkCredential(credentials.Username, credentials.Password);
                DownloadFileWithRetry(webClient, sourcepath, localpath);
            }
            messenger.sendDebug(string.Format("ClusterNode {0} copySpiFileToLocal() returned.", nodeName));
        }

        /// <summary>
        /// Follows the same retry shape as getArchiveBaseListWithRetry: four attempts 50 ms apart,
        /// retrying only what isTransientDownloadException accepts. The last failure, or any
        /// non-transient one, becomes OdctSpiDownloadFailed, which parseArchiveFiles counts before
        /// skipping the archive.
        /// </summary>
        public void DownloadFileWithRetry(WebClient c, string sourcepath, string destinationpath)
        {
            var retryCount = 0;
            while (true)
            {
                try
                {
                    c.DownloadFile(sourcepath, destinationpath);
                    break;
                }
                catch (Exception exception)
                {
                    messenger.sendError(string.Format("ClusterNode {0} on retry {1} DownloadFilesWithRetry encountered error {2}", nodeName, retryCount, exception.ToString()));
                    retryCount++;
                    if (retryCount > 3 || !isTransientDownloadException(exception))
                    {
                        throw new OdctSpiDownloadFailed("Download Failed.", exception);
                    }
                }
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Only WebException counts as transient; any other exception type fails on the first
        /// attempt.
        /// </summary>
        public Boolean isTransientDownloadException(Exception e) {
            if (e is System.Net.WebException) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the temp folder path joined with the node name, creating it under objLock. It is
        /// called several times per archive, so a folder removed by the cleanup in
        /// parseArchiveFiles is recreated on the next call.
        /// </summary>
        public string getLocalArchiveDirectory()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} getLocalArchiveDirectory() started.", nodeName));

            TempFolder tempFolder = new TempFolder();
            string localpath = Path.Combine(tempFolder.PathName, nodeName);
            messenger.sendDebug(string.Format("ClusterNode {0} getLocalArchiveDirectory() waiting for objLock.", nodeName));
            lock (objLock)
            {
                if (!Directory.Exists(localpath))
                {
                    Directory.CreateDirectory(localpath);
                }
            }
            messenger.sendDebug(string.Format("ClusterNode {0} getLocalArchiveDirectory() done with objLock.", nodeName));
            messenger.sendDebug(string.Format("ClusterNode {0} ... returned localpath {1}", nodeName, localpath));
            return localpath;
        }

        /// <summary>
        /// Creates the counters folder on demand, without taking a lock. nodeCountersPath is null
        /// for an unhealthy node.
        /// </summary>
        public string getCounterPath()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} getCounterPath() started.", nodeName));

            if (!Directory.Exists(nodeCountersPath))
            {
                Directory.CreateDirectory(this.nodeCountersPath);
            }

            messenger.sendDebug(string.Format("ClusterNode {0} ... returned counterPath {1}", nodeName, nodeCountersPath));
            return nodeCountersPath;
        }

        /// <summary>
        /// Builds the diagnostics folder under nodePath on demand; copyCcmaMetaToPayload writes
        /// archive metadata here.
        /// </summary>
        public string getDiagnosticsPath()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} getDiagnosticsPath() started.", nodeName));
            string diagnosticsPath = Path.Combine(this.nodePath, "diagnostics");
            if (!Directory.Exists(diagnosticsPath))
            {
                Directory.CreateDirectory(diagnosticsPath);
            }
            messenger.sendDebug(string.Format("CLusterNode {0} ... returned diagnosticsPath {1}", nodeName, diagnosticsPath));
            return diagnosticsPath;
        }

        /// <summary>
        /// The order matters, because SaveConfig walks the clusterNodeConfig that
        /// CollectConfiguration creates.
        /// </summary>
        public void CollectAndSaveConfig()
        {
            messenger.sendDebug("");
            messenger.sendDebug(string.Format("CLusterNode {0} CollectAndSaveConfig() started.", nodeName));
            CollectConfiguration();
            SaveConfig();
        }

        public void CollectConfiguration()
        {
            messenger.sendInfo(string.Format("ClusterNode {0} CollectConfiguration() started.", nodeName));
            // Replaces any earlier configuration, so a second call starts fresh.
            clusterNodeConfig = new ClusterNodeConfiguration(this);
            clusterNodeConfig.Build(credentials, messenger);
        }

        public void SaveConfig()
        {
            messenger.sendInfo(string.Format("ClusterNode {0} SaveConfig() started.", nodeName));

            // Configuration file name is {configurationSectionTitle}.xml
            this.nodeConfigPath = Path.Combine(this.nodePath, "configuration");
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(this.nodeConfigPath);

            foreach (Section configSection in clusterNodeConfig.Sections)
            {
                NaElement element = configSection.GetNaElement();
                // A section without an element is skipped and writes no file.
                if (element != null)
                {
                    string contentString = element.ToPrettyString("");
                    int sampleLength = 500;
                    messenger.sendDebug(string.Format("{0} ****** {1}.ToPrettyString first {2} characters ******", nodeName, configSection.GetSectionTitle(), sampleLength));
                    // Logs the first 500 characters of a longer document; a 300-character document
                    // logs its first 299.
                    messenger.sendDebug(string.Format("{0}\n{1}", nodeName, contentString.Substring(0, Math.Min(sampleLength, contentString.Length - 1))));
                    messenger.sendDebug(string.Format("{0} ------ end {1}.ToPrettyString sample ------", nodeName, configSection.GetSectionTitle()));
                    string filename = Path.Combine(this.nodeConfigPath, String.Format("{0}.xml", configSection.GetSectionTitle()));
                    // WriteAllText overwrites any existing file with that name.
                    System.IO.File.WriteAllText(filename, contentString);
                }
            }
            messenger.sendDebug(string.Format("{0} SaveConfig() returned.", nodeName));
        }

        /// <summary>
        /// Routes on the cluster version: 8.1 goes through the source-generator path, and every
        /// other version through the spi listing path.
        /// </summary>
        public void CollectPerformanceCounters()
        {
            messenger.sendDebug(string.Format("ClusterNode {0} CollectPerformanceCounters() started.", nodeName));

            try
            {
                if ("8.1".Equals(this.cluster.ontapMajorVersion))
                {
                    parse81ArchiveFiles();
                }
                else
                {
                    parseArchiveFiles();
                }
            }
            catch (OdctClusterCounterCollectionFailedException)
            {
                // Wrapped failures from listing retries, 8.1 processing or unexpected per-file
                // errors end up here and set the flag; nothing is rethrown.
                performanceCollectionFailed = true;
            }
            catch (Exception ex)
            {
                // Unexpected failures inside parseArchiveFiles are wrapped in OdctClusterCounterCollectionFailedException
                // and mark the performance collection as failed; per-file download and parsing errors are only counted there.
                messenger.sendError(string.Format("ClusterNode {0} CollectPerformanceCounters() caught Exception with parseArchiveFiles().", nodeName));
                messenger.sendError(string.Format("e.Message: {0}", ex.Message));
                messenger.sendError(string.Format("e.StackTrace: {0}", ex.StackTrace));
            }

            messenger.sendDebug(string.Format("ClusterNode {0} CollectPerformanceCounters() returned.", nodeName));
        }
    }
}
