/*
 * Decides at startup whether the program may keep running by checking the installed version
 * against published limits and the build against a fixed expiration date. CheckEverything runs the
 * version check first and checks expiration only if that passes, returning false when either one
 * blocks. Blocking results are reported as errors and advisory results as warnings. Each goes to
 * the Messenger when one was given, and otherwise appears in an HtmlMessageBox.
 */
using System;

namespace odct {
  internal class ProgramVersionValidator {
    private Messenger Messenger;
    /// <summary>
    /// Only the bool constructors set this. The Messenger constructor leaves it false, so with that
    /// constructor warnings are not shown, while errors still are.
    /// </summary>
    private bool ShowWarningMessagess { get; set; }
    private static DateTime ExpirationDate = new DateTime(2016, 12, 31);
    /// <summary>
    /// The warning window starts 60 days before the expiration date.
    /// </summary>
    private static DateTime ExpireationWarningDate = ExpirationDate.AddDays(-60);

    public const int NOT_EXPIRED = 0;
    public const int EXPIRING_SOON = 1;
    public const int EXPIRED = 2;

    public ProgramVersionValidator()
      : this(true) {
    }

    public ProgramVersionValidator(bool showWarnings) {
      this.ShowWarningMessagess = showWarnings;
    }

    public ProgramVersionValidator(Messenger messenger) {
      this.Messenger = messenger;
    }

    public bool CheckEverything() {
      bool stillLoggingInOrProcessing = CheckVersion();

      if (stillLoggingInOrProcessing) {
        stillLoggingInOrProcessing = CheckExpirationDate();
      }

      return stillLoggingInOrProcessing;
    }

    public bool CheckVersion() {
      odct.Settings.OdctVersion odctv = new odct.Settings.OdctVersion();
      int version = odctv.GetVersionStatus();

      // 2 and 1 match OdctVersion's BELOW_MIN_VERSION and NEW_VERSION_AVAILABLE. Being below the
      // minimum stops processing, while a newer release only warns and still returns true.
      if (version == 2) {
        string messageText = string.Format(odct.Properties.Resources.BELOW_MIN_VERSION_MESSAGE_TXT,
                                           odct.Properties.Resources.ODCT_APP_NAME,
                                           odctv.Minimum,
                                           odct.Properties.Resources.ODCT_DOWNLOAD_URL);
        ShowError(odct.Properties.Resources.BELOW_MIN_VERSION_TITLE, messageText);
        return false;
      } else if (version == 1) {
        string messageText = string.Format(odct.Properties.Resources.NEW_VERSION_AVAILABLE_MESSAGE_TXT,
                                           odctv.Latest,
                                           odct.Properties.Resources.ODCT_APP_NAME,
                                           odct.Properties.Resources.ODCT_DOWNLOAD_URL,
                                           odctv.GetVersion());
        ShowWarning(odct.Properties.Resources.NEW_VERSION_AVAILABLE_TITLE, messageText);
      }

      return true;
    }

    public bool CheckExpirationDate() {
      int version = GetExpirationStatus();

      if (version == EXPIRED) {
        string titleText = string.Format(odct.Properties.Resources.ODCT_EXPIRED_TITLE, odct.Properties.Resources.ODCT_APP_NAME);
        string messageText = string.Format(odct.Properties.Resources.ODCT_EXPIRED_MESSAGE_TXT,
                                           odct.Properties.Resources.ODCT_APP_NAME,
                                           ExpirationDate.ToLongDateString(),
                                           odct.Properties.Resources.ODCT_DOWNLOAD_URL);
        ShowError(titleText, messageText);
        return false;
      } else if (version == EXPIRING_SOON) {
        string titleText = string.Format(odct.Properties.Resources.ODCT_EXPIRING_SOON_TITLE, odct.Properties.Resources.ODCT_APP_NAME);
        string messageText = string.Format(odct.Properties.Resources.ODCT_EXPIRING_SOON_MESSAGE_TXT,
                                           odct.Properties.Resources.ODCT_APP_NAME,
                                           ExpirationDate.ToLongDateString(),
                                           odct.Properties.Resources.ODCT_DOWNLOAD_URL);
        ShowWarning(titleText, messageText);
      }

      return true;
    }

    private int GetExpirationStatus() {
      DateTime now = DateTime.UtcNow;
      int result = NOT_EXPIRED;
      // DateTime comparison ignores Kind, so the boundary is midnight of the expiration date in
      // UTC terms. A time exactly on that date counts as expired, and any time in the 60 days
      // before it counts as expiring soon.
      if (now >= ExpirationDate) {
        result = EXPIRED;
      } else if (now >= ExpireationWarningDate) {
        result = EXPIRING_SOON;
      }
      return result;
    }

    private void ShowWarning(string title, string message) {
      if (ShowWarningMessagess) {
        if (Messenger != null) {
          Messenger.sendWarning(message);
        } else {
          // With no Messenger, the text appears in a modal dialog with no owner window, which
          // blocks until the user closes it.
          View.HtmlMessageBox.Show(null, title, message);
        }
      }
    }

    private void ShowError(string title, string message) {
      if (Messenger != null) {
        Messenger.sendError(message);
      } else {
        View.HtmlMessageBox.Show(null, title, message);
      }
    }
  }
}
