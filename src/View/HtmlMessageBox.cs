/*
 * A modal dialog that shows a message as HTML in an embedded browser control. Show builds the
 * form, which converts plain text to HTML up front. On Load, the message is written into a blank
 * page, the page background is matched to the layout and the window grows to fit the text. Once
 * the message is in place, any navigation, such as clicking a link, is cancelled and the address
 * is opened by the system's default handler instead.
 */
using System;

namespace odct.View {
  public class HtmlMessageBox : System.Windows.Forms.Form {
    private const string blankMessage = "about:blank";
    private const string bodyStyle = "font-family: arial";

    private string htmlMessage = blankMessage;
    private string windowTitle = string.Empty;

    private bool messageIsSet = false;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel MessageBoxLayout;
    private System.Windows.Forms.WebBrowser Browser;
    private System.Windows.Forms.Button OkButton;

    private HtmlMessageBox(string title, string message) {
      InitializeComponent();
      windowTitle = title;
      htmlMessage = ConvertMessageToHtmlIfNecessary(message);
    }

    public static System.Windows.Forms.DialogResult Show(System.Windows.Forms.Form parent, string title, string message) {
      using (HtmlMessageBox msgBox = new HtmlMessageBox(title, message)) {
        return msgBox.ShowDialog(parent);
      }
    }

    private void HtmlMessageBox_Load(object sender, EventArgs e) {
      ApplyTitleAndMessage();
      Browser.Document.BackColor = MessageBoxLayout.BackColor;
      AdjustWindowHeightToAccommodateMessage();
    }

    private string ConvertMessageToHtmlIfNecessary(string message) {
      // The check is case-insensitive. Text without an html tag gets its newlines turned into br
      // tags and its URLs into links, and is then wrapped in a single paragraph.
      if (!message.ToLower().Contains("<html>")) {
        string convertedMessage = ConvertMessageNewlinesToBreakTags(message);
        return string.Format("<html><body><p>{0}</p></body></html>", ConvertMessageUrlsToAnchorTags(convertedMessage));
      }
      return message;
    }

    private string ConvertMessageNewlinesToBreakTags(string message) {
      string convertedMessage = message;
      int searchIndex = 0;
      int newlineIndex = convertedMessage.IndexOf(Environment.NewLine, searchIndex);
      while (newlineIndex >= 0) {
        string head = convertedMessage.Substring(0, newlineIndex);
        string tail = convertedMessage.Substring(newlineIndex);
        convertedMessage = string.Format("{0}<br>{1}", head, tail);

        // Skips the newline plus the four characters of the inserted br tag. In "a\r\nb" the
        // newline is at index 1, the text becomes "a<br>\r\nb", and the next search starts at
        // index 7, on the b.
        searchIndex = newlineIndex + Environment.NewLine.Length + 4;
        newlineIndex = convertedMessage.IndexOf(Environment.NewLine, searchIndex);
      }
      return convertedMessage;
    }

    private string ConvertMessageUrlsToAnchorTags(string message) {
      string convertedMessage = message;
      int searchIndex = 0;

      System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(@"(http|ftp|https)://([\w_-]+(?:(?:\.[\w_-]+)+))([\w.,@?^=%&:/~+#-]*[\w@?^=%&/~+#-])?");
      System.Text.RegularExpressions.Match match = regEx.Match(convertedMessage, searchIndex);
      while (match.Success) {
        string head = convertedMessage.Substring(0, match.Index);
        string tail = convertedMessage.Substring(match.Index + match.Length);
        string tag = string.Format("<a href=\"{0}\">{0}</a>", convertedMessage.Substring(match.Index, match.Length));
        convertedMessage = head + tag + tail;

        // Resumes after the inserted tag so the address copied into href is not matched again.
        searchIndex = match.Index + tag.Length;
        match = regEx.Match(convertedMessage, searchIndex);
      }

      return convertedMessage;
    }

    private void ApplyTitleAndMessage() {
      Text = windowTitle;
      Browser.Navigate(blankMessage);
      Browser.Document.Write(htmlMessage);
      // This is set only after the blank page has been navigated to, so Browser_Navigating lets
      // that first navigation through.
      messageIsSet = true;
    }

    private void AdjustWindowHeightToAccommodateMessage() {
      if (Browser.Document.Body != null) {
        Browser.Document.Body.Style = bodyStyle;
        int scrollHeight, clientHeight;

        System.Drawing.Rectangle bodyRectangle;
        bodyRectangle = Browser.Document.Body.ScrollRectangle;
        scrollHeight = bodyRectangle.Height;

        bodyRectangle = Browser.Document.Body.ClientRectangle;
        clientHeight = bodyRectangle.Height;

        // Grows the window by the height the content overflows. A scroll height of 400 against a
        // client height of 259 adds 141 pixels.
        Height = Height + (scrollHeight - clientHeight);
      }
    }

    private void Browser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e) {
      if (messageIsSet) {
        e.Cancel = true;
        LaunchExternalBrowser(e.Url.AbsoluteUri);
      }
    }

    private void LaunchExternalBrowser(string url) {
      System.Diagnostics.Process.Start(url);
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.MessageBoxLayout = new System.Windows.Forms.TableLayoutPanel();
      this.Browser = new System.Windows.Forms.WebBrowser();
      this.OkButton = new System.Windows.Forms.Button();
      this.MessageBoxLayout.SuspendLayout();
      this.SuspendLayout();
      //
      // MessageBoxLayout
      //
      this.MessageBoxLayout.BackColor = System.Drawing.SystemColors.Window;
      this.MessageBoxLayout.ColumnCount = 1;
      this.MessageBoxLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.MessageBoxLayout.Controls.Add(this.Browser, 0, 0);
      this.MessageBoxLayout.Controls.Add(this.OkButton, 0, 1);
      this.MessageBoxLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.MessageBoxLayout.Location = new System.Drawing.Point(0, 1);
      this.MessageBoxLayout.Margin = new System.Windows.Forms.Padding(0);
      this.MessageBoxLayout.Name = "MessageBoxLayout";
      this.MessageBoxLayout.RowCount = 2;
      this.MessageBoxLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.MessageBoxLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.MessageBoxLayout.Size = new System.Drawing.Size(630, 300);
      this.MessageBoxLayout.TabIndex = 0;
      //
      // Browser
      //
      this.Browser.AllowWebBrowserDrop = false;
      this.Browser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                          | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.Browser.Location = new System.Drawing.Point(3, 3);
      this.Browser.MinimumSize = new System.Drawing.Size(20, 20);
      this.Browser.Name = "Browser";
      this.Browser.ScriptErrorsSuppressed = true;
      this.Browser.ScrollBarsEnabled = false;
      this.Browser.Size = new System.Drawing.Size(624, 259);
      this.Browser.TabIndex = 0;
      this.Browser.WebBrowserShortcutsEnabled = false;
      this.Browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.Browser_Navigating);
      //
      // OkButton
      //
      this.OkButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.OkButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.OkButton.Location = new System.Drawing.Point(277, 268);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(75, 29);
      this.OkButton.TabIndex = 1;
      this.OkButton.Text = "&OK";
      this.OkButton.UseVisualStyleBackColor = true;
      //
      // HtmlMessageBox
      //
      this.AcceptButton = this.OkButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.WindowFrame;
      this.ClientSize = new System.Drawing.Size(630, 301);
      this.Controls.Add(this.MessageBoxLayout);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "HtmlMessageBox";
      this.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
      this.Load += new System.EventHandler(this.HtmlMessageBox_Load);
      this.MessageBoxLayout.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
