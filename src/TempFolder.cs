/*
 * Provides one scratch folder under the system temp directory for the whole process, shared
 * through a static path. The first instance picks a free name and creates the folder. When
 * settings say copies are kept, it also writes a lock file so cleanup leaves the folder alone.
 * Cleanup deletes the current folder if it is unlocked and forgets the name, so the next instance
 * picks again. It then tries to remove leftover folders from earlier runs.
 */
using System;

namespace odct {
  public class TempFolder {
    private static string folderPath = string.Empty;
    public string PathName {
      get {
        return folderPath;
      }
      private set {
        folderPath = value;
      }
    }

    private delegate bool IterateAction(string folderName);

    public TempFolder() {
      // Later instances reuse the path already chosen instead of creating another folder.
      if (PathName.Length <= 0) {
        PathName = FindSuitableTempFolderName();
        System.IO.Directory.CreateDirectory(PathName);
        if (!odct.Settings.OdctSettings.Instance.GetDeleteCcmaCopiesAfterProcessing()) {
          setFolderLockTrue(PathName, "Do not delete due to user option.");
        }
      }
    }

    public void Cleanup() {
      DeleteFolderIfItExistsAndIsUnlocked(PathName);
      PathName = string.Empty;
      DeleteOldTempFolders();
    }

    private string FindSuitableTempFolderName() {
      return IterateThroughTempFolderNames(CheckFolderNameAndDeleteIfItExists);
    }

    private void DeleteOldTempFolders() {
      // Iteration stops at the first true result, so each call removes at most one leftover
      // folder.
      IterateThroughTempFolderNames(DeleteFolderIfItExistsAndIsUnlocked);
    }

    /// <summary>
    /// Tries the base name, then base.0 through base.99, stopping at the first name for which
    /// action returns true. If none does, the base name is returned anyway.
    /// </summary>
    private string IterateThroughTempFolderNames(IterateAction action) {
      string folderName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Collector.ODCT");

      if (action(folderName)) {
        return folderName;
      }
      for (int i = 0; i <= 99; i++) {
        string numberedFolderName = string.Format("{0}.{1}", folderName, i);

        if (action(numberedFolderName)) {
          return numberedFolderName;
        }
      }

      return folderName;
    }

    public static bool DeleteFolderIfItExistsAndIsUnlocked(string folderName) {
      if (System.IO.Directory.Exists(folderName) && !isFolderLocked(folderName)) {
        try {
          System.IO.Directory.Delete(folderName, true);
          return true;
        } catch (Exception) {
          // ignore the failure for now, try again later.
        }
      }
      return false;
    }

    private static bool CheckFolderNameAndDeleteIfItExists(string folderName) {
      DeleteFolderIfItExistsAndIsUnlocked(folderName);

      if (System.IO.Directory.Exists(folderName)) {
        // Someone else is using this, move on to next attempt.
        return false;
      } else if (System.IO.File.Exists(folderName)) {
        // somehow this is actually a file instead of a folderName
        return false;
      }

      return true;
    }

    private static bool isFolderLocked(string folderPath) {
      // A folder counts as locked while lockfile.txt exists in it, whatever the file contains.
      string lockFileName = System.IO.Path.Combine(folderPath, "lockfile.txt");
      return System.IO.File.Exists(lockFileName);
    }

    public static void setFolderLockTrue(string folderPath, string reason) {
      string lockFileName = System.IO.Path.Combine(folderPath, "lockfile.txt");
      string theReason = string.Format("{0}\n", reason);
      // Each call adds one reason line, so several reasons can build up in one file.
      if (System.IO.File.Exists(lockFileName)) {
        System.IO.File.AppendAllText(lockFileName, theReason);
      } else {
        System.IO.File.WriteAllText(lockFileName, theReason);
      }
    }
  }
}
