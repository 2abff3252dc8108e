using System;
using System.IO;
using System.Linq;

namespace odct
{
    /// <summary>
    /// Message recorder that writes messages to a local log file.
    /// </summary>
    public class PayloadLogger : MessageRecorder
    {
        /// <summary>
        /// Provides locking to protect class object from concurrent accesses.
        /// </summary>
        private static readonly object objLock = new object();
        // Static fields are guarded by static lock
        /// <summary>
        /// File handle for the log file.
        /// </summary>
        private StreamWriter logfile;

        /// <summary>
        /// Initialize the logger using an explicitly specified log file directory.
        /// </summary>
        /// <param name="path">Absolute or relative directory path for the log file.</param>
        public PayloadLogger(string path)
        {
            // The lock is static, so every PayloadLogger instance shares it, along with its log
            // file name.
            string temp;
            
            lock (objLock)
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }

            lock (objLock)
            {
                // Construct and open a file for output
                temp = Path.Combine(path, "odct-log.txt");
                // Always true in a constructor; a second logger on the same directory opens the
                // same file again and fails or overwrites it.
                if (logfile == null)
                    logfile = new StreamWriter(temp);
            }
        }
        /// <summary>
        /// Implements base class logging method. Outputs message to file.
        /// </summary>
        /// <param name="formattedMessage"></param>
        protected override void RecordMessage(String formattedMessage)
        {
            // Flushing after every line keeps the file current if the process dies, at the cost of
            // one write per message.
            lock (objLock)
            {
                logfile.WriteLine(formattedMessage);
                logfile.Flush();
            }
        }
        /// <summary>
        /// Implements base class resource release functionality. Closes the log file.
        /// </summary>
        public override void closeMessenger()
        {
            // RecordMessage after this call writes to a closed writer and throws.
            lock (objLock)
            {
                logfile.Close();
            }
        }
    }
}
