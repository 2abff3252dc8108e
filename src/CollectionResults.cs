/*
 * Carries the outcome of one collection step: a description, collection flags, the servers
 * involved and the expected count of archive files.
 */
using System;
using System.Collections.Generic;

namespace odct
{
    public class CollectionResults
    {
        public string description { get; set; }
        public bool collected { get; set; }
        public bool configCollected { get; set; }
        /// <summary>
        /// count is a byte, so it holds 0 to 255, and it starts at 1.
        /// </summary>
        public byte count { get; set; }
        public List<String> servers { get; set; }
        public int expectedArchiveFilesToProcess { get; set; }

        public CollectionResults()
        {
            description = "initial value should be replaced.";
            collected = false;
            configCollected = false;
            count = 1;
            servers = new List<string>();
            expectedArchiveFilesToProcess = 0;
        }
    }
}
