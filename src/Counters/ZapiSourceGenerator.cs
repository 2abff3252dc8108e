using System;
using System.Collections.Generic;

using NetApp.Manage;
using odct.Settings;

namespace odct.Counters
{
    //In order to consolidate the various sources used by the base application,
    //this class will basically create an IEnumerable list of ArchiveFileSource objects.
    public class ZapiSourceGenerator : ArchiveSourceGenerator
    {
        /// <summary>
        /// Both fields are set once by the constructor and then only read.
        /// </summary>
        private string sourcePath;
        private ZapiContext zapiContext;
        private string[] filenamesBackingStore;
        /// <summary>
        /// This is filled on first access, so the filer is queried at most once per generator even
        /// when Count and GetSources are both used.
        /// </summary>
        private string[] filenames
        {
            get
            {
                if (filenamesBackingStore == null)
                {
                    filenamesBackingStore = GetFilenames();
                }
                return filenamesBackingStore;
            }
        }

        public ZapiSourceGenerator(string sourcePath, ZapiContext zapiContext)
        {
            this.sourcePath = sourcePath;
            this.zapiContext = zapiContext;
        }

        /// <summary>
        /// This is public and also queries the filer directly, so calling it outside the filenames
        /// property repeats the ZAPI calls and the progress adjustment.
        /// </summary>
        public string[] GetFilenames()
        {
            NaServer server = zapiContext.GetServer();

            //Get the current clock time on the filer - used later to make sure that recently created (1 hour) files are not processed
            NaElement clockGetClock = new NaElement("clock-get-clock");
            NaElement clockGetClockOutput = server.InvokeElem(clockGetClock);
            // If the filer returns no local-time, this falls back to 0, so every file's age is
            // negative and all files are removed as too recent.
            long currentFilerTimestamp = clockGetClockOutput.GetChildLongValue("local-time", 0L);

            //First get an iter tag
            NaElement fileListStart = new NaElement("file-list-directory-iter-start");
            fileListStart.AddNewChild("path", ArchiveFileSource.GetFilerArchivePathZapi(zapiContext));
            NaElement fileListOutputStart = server.InvokeElem(fileListStart);
            string tag = fileListOutputStart.GetChildContent("tag");
            string records = fileListOutputStart.GetChildContent("records");

            //Then get all files
            NaElement fileListNext = new NaElement("file-list-directory-iter-next");
            fileListNext.AddNewChild("tag", tag);
            // The record count from the start call is passed as the maximum, so the single next
            // call is expected to return the whole listing.
            fileListNext.AddNewChild("maximum", records);
            NaElement fileListOutputNext = server.InvokeElem(fileListNext);
            fileListOutputNext.GetChildIntValue("records", 0); // discarded
            NaElement fileListOutputFiles = fileListOutputNext.GetChildByName("files");
            List<NaElement> availableFilesList = fileListOutputFiles.GetChildren();

            //Then release the iter tag on the filer
            NaElement fileListEnd = new NaElement("file-list-directory-iter-end");
            fileListEnd.AddNewChild("tag", tag);
            server.InvokeElem(fileListEnd);

            //Now take out any that aren't files and any that are within an hour of latest archive
            for (int i = availableFilesList.Count - 1; i >= 0; i--)
            {
                if ("directory".Equals(availableFilesList[i].GetChildContent("file-type")))
                {
                    availableFilesList.RemoveAt(i);
                }
                else if (currentFilerTimestamp - availableFilesList[i].GetChildLongValue("creation-timestamp", 0L) < 3600)
                {
                    availableFilesList.RemoveAt(i);
                }
            }

            //Now populate the string array inside this object
            string[] paths = new string[availableFilesList.Count];
            string archivePath = ArchiveFileSource.GetFilerArchivePathZapi(zapiContext);
            for (int i = 0; i < availableFilesList.Count; i++)
            {
                paths[i] = String.Format("{0}/{1}", archivePath, availableFilesList[i].GetChildContent("name"));
            }

            //Sort them (because ZAPI might return them sorted, but might not, so ensure they are sorted)
            Array.Sort(paths);

            //Apply the file limit and modify the progress bar if required
            int adjustment = Math.Min(paths.Length, OdctSettings.Instance.GetPerformanceFilesCollectionLimit()) - Collector.ExpectedArchiveFilesPer7ModeFiler;
            if (adjustment != 0)
            {
                Messenger.updateObject uo = Messenger.ProgressAdjustMaximum(adjustment);
                zapiContext.messenger.update(uo);
            }

            return paths;
        }

        public int Count()
        {
            return filenames.Length;
        }

        /// <summary>
        /// Each source is created lazily as the caller iterates, and the full filer path is kept in
        /// Filename while Path stays empty.
        /// </summary>
        public IEnumerable<ArchiveFileSource> GetSources()
        {
            foreach (string filename in filenames)
            {
                ZapiArchiveFileSource source = new ZapiArchiveFileSource(zapiContext);
                source.Filename = filename;
                source.Path = "";
                yield return source;
            }
        }
    }
}
