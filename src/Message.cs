/*
 * Routes log messages of four severities to derived classes and builds progress updates. Messenger
 * turns an updateObject into a call to one of the abstract send methods. Its static helpers keep
 * one stopwatch and two counters that every instance shares, so StartTimer must run before
 * ProgressIncrement reports timings. MessageRecorder is a base for sinks that only need to store a
 * line: it stamps each message with the local time and a severity word, then hands the result to
 * RecordMessage.
 */
using System;

namespace odct {
  public abstract class Messenger {
    public abstract void sendDebug(string message);
    public abstract void sendInfo(string message);
    public abstract void sendWarning(string message);
    public abstract void sendError(string message);
    /// <summary>
    /// Writes the exception as five separate error lines in a fixed order: a heading, the message,
    /// the source, a stack trace heading, then the trace itself.
    /// </summary>
    public void sendException(Exception e) {
      sendError("Exception encountered:");
      sendError(string.Format("   e.Message: {0}", e.Message));
      sendError(string.Format("    e.Source: {0}", e.Source));
      sendError("e.StackTrace:");
      sendError(e.StackTrace);
    }
    virtual public void update(updateObject o) {
      if (o.message != null) {
        // Level names are matched exactly and case-sensitively; any other text, including null,
        // falls to sendDebug. A null message sends nothing at all.
        switch (o.level) {
          case "DEBUG":
            this.sendDebug(o.message);
            break;
          case "INFO":
            this.sendInfo(o.message);
            break;
          case "WARNING":
            this.sendWarning(o.message);
            break;
          case "ERROR":
            this.sendError(o.message);
            break;
          default:
            this.sendDebug(o.message);
            break;
        }
      }
    }

    public struct updateObject {
      public string message;
      public string level;
      public int? resetTo; // if present as non-null, set to this value
      public int? progress { get; set; }
      public int? adjustMaxBy;
    }

    /// <summary>
    /// Static, so shared by every Messenger and MessageRecorder. ProgressReset sets only the
    /// expected total, while the processed count keeps adding up across resets.
    /// </summary>
    private static System.Diagnostics.Stopwatch watch;
    private static int filesToProcess;
    private static int filesProcessed;

    public static updateObject ProgressReset(int newMaxWork) {
      filesToProcess = newMaxWork;
      string message = string.Format("ProgressReset, expected files to process set to: {0} .", newMaxWork);
      return new updateObject { message = message, level = "INFO", resetTo = newMaxWork };
    }

    public static updateObject ProgressIncrement(int additionalWorkDone, string nodename = null) {
      filesProcessed += additionalWorkDone;

      // The count is added before this check. The empty, non-null message returned here still
      // passes update's null check and, having no level, reaches sendDebug as an empty line.
      if (additionalWorkDone == 0) {
        return new updateObject { message = string.Empty };
      }

      long elapsedTime = watch.ElapsedMilliseconds;
      double seconds = elapsedTime / 1000.0;
      // Averages over the whole run so far: 3 files after 7500 ms reports 7.50 seconds and 2.50
      // seconds per file.
      double secondsPerFile = seconds / filesProcessed;

      string text = "";
      string subject = "Have";
      if (!string.IsNullOrEmpty(nodename)) {
        subject = nodename;
      }
      if (filesProcessed == 1) {
        text = string.Format("{0} processed file {1} of {2} files in {3:F2} seconds.",
                                subject, filesProcessed, filesToProcess, seconds);
      } else {
        text = string.Format("{0} processed file {1} of {2} files in {3:F2} seconds.  Averaging {4:F2} seconds per file.",
                             subject, filesProcessed, filesToProcess, seconds, secondsPerFile);
      }

      return new updateObject { message = text, level = "INFO", progress = additionalWorkDone };
    }

    public static updateObject ProgressAdjustMaximum(int adjustment) {
      int oldMax = filesToProcess;
      // The adjustment may be negative; a total of 10 adjusted by -2 reports a change from 10 to
      // 8.
      filesToProcess += adjustment;
      string text = string.Format("Adjusting expected files to process from {0} to {1}", oldMax, filesToProcess);
      return new updateObject { message = text, level = "INFO", adjustMaxBy = adjustment };
    }

    virtual public void closeMessenger() { }

    public static void StartTimer() {
      watch = System.Diagnostics.Stopwatch.StartNew();
    }

    public static string timeNow() {
      DateTime dt = DateTime.Now;
      // A fixed en-US culture keeps the timestamp layout the same whatever the machine's regional
      // settings.
      System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
      return dt.ToString(ci);
    }

    // guarantee non-instantiaototoun by non-derived classes
    protected Messenger() { }
  } // Messenger

  public abstract class MessageRecorder : Messenger {
    abstract protected void RecordMessage(string formattedMessage);
    void sendMessage(string message, string prefix) {
      // Produces lines like "time - Info - message", with the prefix being the fixed word chosen
      // by each override below.
      this.RecordMessage(string.Format("{0} - {1} - {2}", Messenger.timeNow(), prefix, message));
    }
    public override void sendDebug(string message) {
      sendMessage(message, "Debug");
    }

    public override void sendInfo(string message) {
      sendMessage(message, "Info");
    }

    public override void sendWarning(string message) {
      sendMessage(message, "Warning");
    }
    public override void sendError(string message) {
      sendMessage(message, "Error");
    }

    protected MessageRecorder() { }
  }
} // odct
