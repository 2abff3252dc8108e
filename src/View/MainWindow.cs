/*
 * Runs the data-collection window. The user enters global credentials, fills the host grid by
 * typing, pasting or importing delimited text, tests each host, picks an output zip and starts
 * collection. Grid rows are bound through a BindingSource to the Credentials list, and pasting
 * builds a new list and rebinds it instead of editing the bound one. Editing or pasting disables
 * Start, while a test run or choosing an output file re-evaluates it. Collection works on a copy
 * of the list whose blank login fields are filled from the global boxes, and runs a Collector
 * under a progress dialog whose cancel callback stops it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using odct.Clusters;
using odct.Settings;
using odct.Properties;

namespace odct.View
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Created inside the progress dialog's work callback and read by its cancel callback. It
        /// is reset to null at each Start, so cancelling only reaches the collector of the current
        /// run.
        /// </summary>
        private Collector collector;
        private Messenger messenger;
        /// <summary>
        /// Both images are loaded once and reused. CellFormatting tells them apart by reference, so
        /// SetTrashcanImage must assign these same instances.
        /// </summary>
        private readonly Image trashcanSelectedImage = Resources
            .Trashcan_Selected;

        private readonly Image trashcanDeselectedImage = Resources
            .Trashcan_Deselected;

        private string hostsFilepath;
        private string outputFilepath;

        /// <summary>
        /// The grid's data source. Load wraps it in a BindingSource, and PasteRecordsInDataGrid
        /// replaces it with a new list and points that BindingSource at it.
        /// </summary>
        public BindingList<Credentials> Credentials { get; private set; }

        public MainWindow(string hostsFilepath, string outputFilepath)
        {
            InitializeComponent();

            // The checkbox starts from the stored setting. startCollection reads it again when
            // collection begins.
            AutoFindControllersCheckBox.Checked = OdctSettings.Instance
                .GetAutoCollectHaPartners();

            // Without this, binding would add a column per Credentials property. The designer
            // columns already map Server, Username and Password through DataPropertyName.
            ControllerDataGrid.AutoGenerateColumns = false;

            this.hostsFilepath = hostsFilepath;
            this.outputFilepath = outputFilepath;

            messenger = new MessageKeeper();

            this.Credentials = new BindingList<Credentials>();

            bool hasHostFile = !string.IsNullOrEmpty(this.hostsFilepath);
            bool hasOutputFile = !string.IsNullOrEmpty(this.outputFilepath);

            if (hasHostFile)
            {
                // ImportHostsFromDelimitedTextFile disposes the reader it wraps around this stream
                // and closes the stream. At this point the grid has no DataSource yet, so the
                // paste only swaps the Credentials list, and Load binds to that list.
                StreamReader sr = new StreamReader(this.hostsFilepath);
                ImportHostsFromDelimitedTextFile(sr.BaseStream);
            }

            if (hasOutputFile)
            {
                SaveFileTextBox.Text = this.outputFilepath;
            }

            //  Enable collect button if both host file and output file are specified

            StartButton.Enabled =
                hasHostFile && hasOutputFile != false && 
                AreAnySpecifiedHostsValid() && 
                IsPayloadOutputFileSpecified;
        }

        /// <summary>
        /// ResultColumn has no DataPropertyName, so its cells never come from Credentials. Only
        /// TestCredentials writes "SUCCESS" there, which means this stays false until a test has
        /// passed for at least one row.
        /// </summary>
        private bool AreAnySpecifiedHostsValid()
        {
            foreach (DataGridViewRow row in ControllerDataGrid.Rows)
            {
                if (row.Cells["ResultColumn"].Value != null 
                    && !string.IsNullOrEmpty(row.Cells["ResultColumn"].Value.ToString()) 
                    && row.Cells["ResultColumn"].Value.ToString().Equals("SUCCESS")) return true;
            }
            return false;
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            // Binding happens here rather than in the constructor, so a host file imported by the
            // constructor is already in Credentials when the grid first shows rows.
            ControllerDataGrid.DataSource = new BindingSource(Credentials, null);
            ControllerDataGrid.RowHeadersWidthSizeMode
                = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            InitializeDeleteImageColumn();
        }

        private void InitializeDeleteImageColumn()
        {
            // The style object is changed in place, so the column's default cell style is updated
            // directly. NullValue gives the new-row placeholder a deselected trashcan. Matching
            // the selection colour to the normal background keeps a selected trash cell from being
            // highlighted.
            DataGridViewCellStyle style = TrashColumn.DefaultCellStyle;

            TrashColumn.Image = trashcanDeselectedImage;
            style.NullValue = trashcanDeselectedImage;
            style.SelectionBackColor = ControllerDataGrid.DefaultCellStyle
                .BackColor;
        }

        private void SaveFileButton_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "Select payload output zip file";
                saveFileDialog.Filter = "Zip (*.zip)|*.zip|All files (*.*)|*.*";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;

                // The chosen path is only stored as text and is not checked for existence. Start
                // also requires a row whose test reported SUCCESS.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    SaveFileTextBox.Text = saveFileDialog.FileName;
                    StartButton.Enabled = AreAnySpecifiedHostsValid() && 
                        IsPayloadOutputFileSpecified;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }            
        }

        private void TestButton_Click(object sender, EventArgs e)
        {
            // version check
            ProgramVersionValidator validator = new ProgramVersionValidator(false);
            // When the version check fails, the test is skipped and the button stays enabled.
            if (!validator.CheckEverything())
                return;

            // The test runs on the UI thread, so the button is disabled and a wait cursor is shown
            // until every row has been verified.
            TestButton.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;
            TestCredentials(messenger);
            Cursor.Current = Cursors.Default;
            TestButton.Enabled = true;
        }

        private void TestCredentials(Messenger testMessenger)
        {
            int endpointCount = 0;
            int connectionFailureCount = 0;

            foreach (DataGridViewRow row in ControllerDataGrid.Rows)
            {
                // Skips rows with no bound item, such as the empty new-row placeholder at the
                // bottom of the grid.
                if (row.DataBoundItem == null) continue;

                Credentials creds = new Credentials(
                    row.DataBoundItem as Credentials);

                if (creds != null)
                {
                    // Counts every bound row. The final comparison with connectionFailureCount
                    // decides between the "all failed" and "some failed" messages.
                    endpointCount++;

                    //  If the row doesn't provide either credential, use the global values
                    //  specified in Step 1

                    if (creds.Username.Trim().Length == 0)
                        creds.Username = LoginIdTextBox.Text;

                    // A value made only of whitespace counts as missing, so a password of "  " is
                    // replaced by the global password.
                    if (creds.Password.Trim().Length == 0)
                        creds.Password = PasswordTextBox.Text;

                    row.Cells["ResultColumn"].Value = "Testing...";
                    // The loop blocks the message pump, so Refresh forces the grid to repaint now
                    // and the user sees "Testing..." for each row in turn.
                    ControllerDataGrid.Refresh();

                    VerifyResults results = creds.Verify(messenger);

                    // The checks run in a fixed order. The first match picks the message and the
                    // rest are not consulted: cluster mode is reported before v8.0, both before
                    // host-not-found, and all of them before rejected credentials.
                    if (results.IsVerified)
                    {
                        row.Cells["ResultColumn"].Value = "SUCCESS";
                        ControllerDataGrid.Refresh();
                    }
                    else if (results.IsClusterMode)
                    {
                        row.Cells["ResultColumn"].Value = "cDOT not supported";
                        ControllerDataGrid.Refresh();
                        connectionFailureCount++;
                    }
                    else if (results.IsVersion8_0)
                    {
                        row.Cells["ResultColumn"].Value = "v8.0 not supported";
                        ControllerDataGrid.Refresh();
                        connectionFailureCount++;
                    }
                    else if (!results.IsFound)
                    {
                        row.Cells["ResultColumn"].Value = "Host not found";
                        ControllerDataGrid.Refresh();
                        connectionFailureCount++;
                    }
                    else if (!results.IsAuthenticated)
                    {
                        row.Cells["ResultColumn"].Value = "Credentials rejected";
                        ControllerDataGrid.Refresh();
                        connectionFailureCount++;
                    }
                    else
                    {
                        row.Cells["ResultColumn"].Value = "Unknown error";
                        ControllerDataGrid.Refresh();
                        connectionFailureCount++;
                    }
                }
                else
                {
                    row.Cells["ResultColumn"].Value = string.Empty;
                }
            }

            // With no bound rows, both counts stay 0, so no message is shown and Start depends
            // only on the output file.
            bool isTestSuccessful = (connectionFailureCount < 1);
            if (SaveFileTextBox.InvokeRequired)
                StartButton.Invoke((MethodInvoker)(() =>
                {
                    // After any test, Start follows only the output-file text, even when some rows
                    // failed. The all-failed branch below then turns it off again.
                    StartButton.Enabled = IsPayloadOutputFileSpecified;
                }));
            else
                StartButton.Enabled = IsPayloadOutputFileSpecified;
            if (!isTestSuccessful)
            {
                string title = string.Empty;
                string msg = string.Empty;
                // Example: 3 rows with 3 failures shows the ALL message and disables Start. 3 rows
                // with 1 failure formats the SOME message with (1, 3) and leaves Start as set
                // above.
                if (connectionFailureCount >= endpointCount)
                {
                    // failed all
                    title = Resources.ALL_HOST_CONNECTIONS_FAILED_TITLE;
                    msg = Resources.ALL_HOST_CONNECTIONS_FAILED_MSG;

                    MessageBox.Show(
                        msg,
                        title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);

                    StartButton.Enabled = false;

                    return;
                }

                // else
                title = Resources.SOME_HOST_CONNECTIONS_FAILED_TITLE;
                msg = string.Format(
                    Resources.SOME_HOST_CONNECTIONS_FAILED_MSG,
                    connectionFailureCount,
                    endpointCount);

                MessageBox.Show(
                    msg,
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
        }

        private bool IsPayloadOutputFileSpecified
        {
            // Only checks that the text is not empty. The path itself is not validated here.
            get { return string.IsNullOrEmpty(SaveFileTextBox.Text) == false; }
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            // version check
            ProgramVersionValidator validator = new ProgramVersionValidator(false);
            if (!validator.CheckEverything())
                return;

            string target = SaveFileTextBox.Text;
            // The temporary folder is derived from the target path, and the log file is written
            // there.
            string temp = Collector.GetTempPath(target);
            // The collector of an earlier run is not cancelled again.
            collector = null;

            // setup a progressbar for our collection process
            MessageProgress progressBar = new MessageProgress();

            // setup a logger that will write collection messages to a log
            PayloadLogger logFile = new PayloadLogger(temp);

            // setup a callback handler so we can decide where we want to send
            // collection messages while busy
            MessageRepeater collectionMessenger = new MessageRepeater(
                new Messenger[] { progressBar, logFile });

            //  If user hasn't provided credentials at time of run,
            //  use global values
            BindingList<Credentials> creds = CopyCredentialsAndFillInDefaultValues(
                this.Credentials, LoginIdTextBox.Text, PasswordTextBox.Text);

            // The credential copy is taken before the work is handed to the dialog, so grid edits
            // made during collection do not reach the collector.
            progressBar.SetWork((param) =>
            {
                startCollection(
                    creds,
                    collectionMessenger,
                    target, 
                    temp);
            });

            int counterLimit = OdctSettings.Instance
                .GetPerformanceFilesCollectionLimit();
            // Sets the progress total. Example: 4 hosts, a setting of 10 and an expected 6 files
            // per filer give 4 * min(10, 6) = 24 steps.
            int effectiveLimit = Math.Min(counterLimit, Collector.ExpectedArchiveFilesPer7ModeFiler);
            progressBar.InitAndShow(this.Credentials.Count * effectiveLimit, (param) =>
            {
                // On cancel the log is flushed before the collector is told to stop. A null
                // collector means the work never reached startCollection.
                messenger.sendWarning("Collection Cancelled");

                // flush our log
                logFile.closeMessenger();

                // inform the collector that we wish to stop collection immediately; the work was
                // stopped before it made one if there is none
                if (collector != null)
                    collector.Cancel();
            });
        }

        private void startCollection(
            BindingList<Credentials> creds,
            Messenger collectionMessenger,
            string target, string temp
            )
        {
            // Only the HA-partner checkbox comes from the window. The application counters always
            // use the predefined default from OdctSettings.
            CollectorOptions options = new CollectorOptions()
            {
                AutoCollectHaPartner = AutoFindControllersCheckBox.Checked,
                AppCountersRequested = OdctSettings.DefaultPredefinedApplication
            };
            collector = new Collector(collectionMessenger, options);
            collector.Collect(creds, target, temp);
        }        

        private void ControllerDataGrid_CellClick(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // A negative ColumnIndex means the row header was clicked, so there is no column to
            // look up.
            if (e.ColumnIndex >= 0) {
                DataGridViewColumn clickedColumn = ControllerDataGrid.Columns[e.ColumnIndex];

                // delete button was clicked
                if (e.RowIndex >= 0 && e.RowIndex != ControllerDataGrid.NewRowIndex
                    && clickedColumn.Index == TrashColumn.Index)
                {
                    ControllerDataGrid.Rows.RemoveAt(e.RowIndex);
                }
            }
        }

        /// <summary>
        /// AllowUserToDeleteRows is off in the designer, so the Delete key is handled here instead
        /// of by the grid.
        /// </summary>
        private void TryDeleteSelectedRow()
        {
            int selectedRows = ControllerDataGrid.Rows
                .GetRowCount(DataGridViewElementStates.Selected);

            if (selectedRows == 0)
                return;

            // Rows are gathered first because removing them while enumerating SelectedRows would
            // change that collection mid-loop.
            List<DataGridViewRow> rowsToDelete = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in ControllerDataGrid.SelectedRows)
            {
                if (!row.IsNewRow)
                    rowsToDelete.Add(row);
            }

            foreach (DataGridViewRow row in rowsToDelete)
            {
                ControllerDataGrid.Rows.RemoveAt(row.Index);
            }
        }

        private void ControllerDataGrid_KeyDown(
            object sender,
            KeyEventArgs e)
        {
            // key paste special handling
            if (e.KeyCode == Keys.Delete)
            {
                TryDeleteSelectedRow();
            }

            try
            {
                // Marking the event handled stops the grid's own copy from running after this one.
                // Ctrl+V is not marked and goes through PasteRecordsInDataGrid.
                if (e.Control && e.KeyCode == Keys.C)
                {
                    DataObject d = ControllerDataGrid.GetClipboardContent();
                    Clipboard.SetDataObject(d);
                    e.Handled = true;
                }
                else if (e.Control && e.KeyCode == Keys.V)
                {
                    PasteRecordsInDataGrid(Clipboard.GetText(TextDataFormat.Text));
                }
            }
            catch (Exception copyErr)
            {
                messenger.sendError(
                    "Error while trying to copy/paste: " + copyErr.Message);
                messenger.sendDebug("Copy/paste returned error.");
                messenger.sendException(copyErr);
            }
        }

        private void PasteRecordsInDataGrid(String credentialsData)
        {
            try
            {
                // Since we can't actually update the data sources, 
                // we'll have to work with a copy instead
                StartButton.Enabled = false;
                // The new list starts with the current non-blank records and the pasted rows are
                // appended after them. Only when every line parses does it replace Credentials.
                BindingList<Credentials> newCredentials =
                    new BindingList<Credentials>(PeformDeepCopy(Credentials));

                // Splitting on "\r\n" before "\n" keeps a stray '\r' out of the last field.
                // Example: "a,b,c\r\n" gives "a,b,c" and a trailing "", and that trailing "" is
                // skipped below.
                var pastedLines = credentialsData.Split(new String[] { "\r\n", "\n" },
                                                        StringSplitOptions.None);
                for (int i = 0; i < pastedLines.Length; i++) {
                    // Only a trailing empty line is skipped, which text ending in a line break produces.
                    // An empty line in the middle of the text still goes to delimiter detection,
                    // and that aborts the paste.
                    if (i == pastedLines.Length - 1 && string.IsNullOrEmpty(pastedLines[i]))
                        break;  // Avoid blank lines that can occur since we're appending \r\n
                    // The delimiter is chosen per line, so a single paste can mix tab-, space- and
                    // comma-separated lines.
                    var splitDelim = DetermineSplitDelimiter(pastedLines[i]);
                    if (splitDelim == null) {
                        // Returning here drops every line already parsed in this paste and leaves
                        // Credentials unchanged.
                        messenger.sendError("Unable to determine pasted contents format delimiter.");
                        return;
                    }
                    var splitColumns = pastedLines[i].Split(new String[]{splitDelim}, StringSplitOptions.None);
                    if (splitColumns != null) {
                        Credentials credentials = new Credentials();
                        // DetermineSplitDelimiter only returns a delimiter when the line holds at
                        // least two of them, so the split yields at least three fields. Fields
                        // after the third are ignored.
                        credentials.Server = (splitColumns.Length >= 0) ? splitColumns[0] : String.Empty;
                        credentials.Username = (splitColumns.Length >= 1) ? splitColumns[1] : String.Empty;
                        credentials.Password = (splitColumns.Length >= 2) ? splitColumns[2] : String.Empty;
                        newCredentials.Add(credentials);
                    }
                }
                Credentials = newCredentials;
                BindingSource bindingSource = ControllerDataGrid.DataSource as BindingSource;
                if (bindingSource != null) {
                    // The same BindingSource is kept and only its inner list is swapped, so the
                    // grid's binding stays in place. ResetBindings(false) makes the grid rebuild
                    // its rows from the new list.
                    bindingSource.DataSource = Credentials; // Set new binding data source
                    bindingSource.ResetBindings(false);
                    ControllerDataGrid.Refresh();
                }
            }
            catch (Exception pasteErr)
            {
                messenger.sendError(
                    "Error while trying to paste to Grid: " + pasteErr.Message);
                messenger.sendDebug("Paste to grid returned error.");
                messenger.sendException(pasteErr);
            }
        }

        public static String DetermineSplitDelimiter(String sample)
        {
            // Tab is tried first, then space, then comma, and each needs two occurrences. Example:
            // "h\tu\tp w" splits on tabs, while "h, u, p" has two spaces and so splits on spaces
            // into "h,", "u," and "p".
            if (Regex.Match(sample, @"^.*" + "\t" + ".*" + "\t" + ".*$").Success)
                return "\t";
            if (Regex.Match(sample, @"^.* .* .*$").Success)
                return " ";
            if (Regex.Match(sample, @"^.*,.*,.*$").Success)
                return ",";
            return null;
        }

        private void PasteFromClipboardButton_Click(object sender, EventArgs e)
        {
            PasteRecordsInDataGrid(Clipboard.GetText(TextDataFormat.Text));
        }

        private void ImportFromFileButton_Click(object sender, EventArgs e)
        {
            // Start is re-evaluated before the dialog opens. The import itself then disables it
            // through PasteRecordsInDataGrid.
            StartButton.Enabled = IsPayloadOutputFileSpecified && AreAnySpecifiedHostsValid();
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select host credentials import file.";
            openFileDialog.Filter = "Delimited text (*.csv;*.tsv;*.ssv)|*.csv;*.tsv;*.ssv|" +
                "All files (*.*)|*.*";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // OpenFile opens the chosen file for reading. The import closes that stream once
                // the text has been read.
                Stream filestream = openFileDialog.OpenFile();
                ImportHostsFromDelimitedTextFile(filestream);
            }
        }

        private void ImportHostsFromDelimitedTextFile(Stream fileStream)
        {
            using (StreamReader sr = new StreamReader(fileStream))
            {
                PasteRecordsInDataGrid(sr.ReadToEnd());
            }
            fileStream.Close();
        }

        private BindingList<Credentials> PeformDeepCopy(BindingList<Credentials> oldCopy)
        {
            BindingList<Credentials> newCopy = new BindingList<Credentials>();
            foreach (Credentials hostCredentials in oldCopy)
            {
                // A record with all three fields empty is dropped, such as a row started and left
                // blank. The returned list holds the same Credentials objects as the old one.
                if (string.IsNullOrEmpty(hostCredentials.Server) && string.IsNullOrEmpty(hostCredentials.Username) && string.IsNullOrEmpty(hostCredentials.Password))
                    continue;  // Skip blank records
                newCopy.Add(hostCredentials);
            }

            return newCopy;
        }

        private void ControllerDataGrid_CellFormatting(
            object sender,
            DataGridViewCellFormattingEventArgs e) {
            // masking password text
            if (e.ColumnIndex == PasswordColumn.Index && e.Value != null) {
                // The unmasked value is kept in the row's Tag, so EditingControlShowing can put
                // the real password into the editor instead of the asterisks shown here.
                ControllerDataGrid.Rows[e.RowIndex].Tag = e.Value;
                // The mask has the same length as the value. Example: "secret" is displayed as
                // "******".
                e.Value = chkShowPassword.Checked ? e.Value :
                    new string('*', e.Value.ToString().Length);
            }
            // this chunk is to prevent blank rows from throwing an error when loading the form
            if (e.ColumnIndex == TrashColumn.Index && e.Value != trashcanDeselectedImage && e.Value != trashcanSelectedImage) {
                // Any trash-column value that is not one of the two shared images, for example
                // null on a fresh row, is shown as the deselected trashcan.
                e.Value = trashcanDeselectedImage;
            }
        }

        private void ControllerDataGrid_EditingControlShowing(
            object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is TextBox)
            {
                TextBox textbox = e.Control as TextBox;
                // Any text edit could change a host or credential, so a new test is needed before
                // Start can be used.
                StartButton.Enabled = false;  // Disable start immediately 
                if (ControllerDataGrid.CurrentRow.Tag != null &&
                    ControllerDataGrid.CurrentCell.ColumnIndex == PasswordColumn.Index)
                {
                    // The editor is masked or unmasked to match the checkbox, and its text is
                    // taken from the Tag saved by CellFormatting.
                    FormatPasswordText(textbox, chkShowPassword.Checked);
                    e.Control.Text = ControllerDataGrid.CurrentRow.Tag.ToString();
                }
                else if (ControllerDataGrid.CurrentCell.ColumnIndex != PasswordColumn.Index)
                {
                    // The grid reuses one editing TextBox across columns, so masking left over
                    // from a password edit is removed for the other columns.
                    FormatPasswordText(textbox, true);
                }
            }
        }

        private void FormatPasswordText(TextBox textbox, bool checkboxChecked)
        {
            textbox.UseSystemPasswordChar = !checkboxChecked;
            // '\0' turns off the custom mask character. Together with UseSystemPasswordChar =
            // false, this shows the text in plain form.
            textbox.PasswordChar = checkboxChecked ? '\0' : '*';
        }

        private void chkShowPassword_CheckedChanged(object sender, EventArgs e)
        {
            // The same checkbox controls both the global password box and the grid's password
            // column.
            FormatPasswordText(PasswordTextBox, chkShowPassword.Checked);
            ShowHideGridPassword();
        }

        private void ShowHideGridPassword()
        {
            // Repaints each row, so that CellFormatting masks or shows its password again.
            foreach (DataGridViewRow dgr in ControllerDataGrid.Rows)
            {
                ControllerDataGrid.InvalidateRow(dgr.Index);
            }
        }

        private void UploadDataButton_Click(object sender, EventArgs e)
        {

        }

        private void UploadHyperlink_LinkClicked(
            object sender,
            LinkLabelLinkClickedEventArgs e)
        {

        }

        private void ControllerDataGrid_CellEnter(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // Entering a trash cell by keyboard or by mouse shows the selected image, and leaving
            // it restores the deselected one.
            SetTrashcanImage(
                e.RowIndex,
                e.ColumnIndex,
                trashcanSelectedImage);
        }

        private void ControllerDataGrid_CellMouseEnter(
            object sender,
            DataGridViewCellEventArgs e)
        {
            SetTrashcanImage(
                e.RowIndex,
                e.ColumnIndex,
                trashcanSelectedImage);
        }

        private void ControllerDataGrid_CellLeave(
            object sender,
            DataGridViewCellEventArgs e)
        {
            SetTrashcanImage(
                e.RowIndex,
                e.ColumnIndex,
                trashcanDeselectedImage);
        }

        private void ControllerDataGrid_CellMouseLeave(
            object sender,
            DataGridViewCellEventArgs e)
        {
            SetTrashcanImage(
                e.RowIndex,
                e.ColumnIndex,
                trashcanDeselectedImage);
        }

        private void SetTrashcanImage(
            int rowIndex,
            int columnIndex,
            Image image)
        {
            // Only body cells of the trash column change, so header events (row -1) and other
            // columns are ignored.
            if (rowIndex >= 0 && columnIndex == TrashColumn.Index)
            {
                DataGridViewCell cell = ControllerDataGrid
                    .Rows[rowIndex]
                    .Cells[columnIndex];

                // The trash column has no DataPropertyName, so its value is set directly on the
                // cell. InvalidateCell then repaints just that cell.
                cell.Value = image;
                ControllerDataGrid.InvalidateCell(cell);
            }
        }

        private BindingList<Credentials> CopyCredentialsAndFillInDefaultValues(BindingList<Credentials> sourceList, String defaultUserId, String defaultPassword)
        {
            BindingList<Credentials> copyList = new BindingList<Credentials>();
            foreach(Credentials creds in sourceList)
            {
                // Defaults are written to the new Credentials built from each entry, not to the
                // entries of sourceList, so the grid keeps showing empty fields. A field made only
                // of whitespace is treated as empty.
                Credentials copyCreds = new Credentials(creds);
                if (copyCreds.Username.Trim().Length == 0)
                    copyCreds.Username = defaultUserId;
                if (copyCreds.Password.Trim().Length == 0)
                    copyCreds.Password = defaultPassword;
                copyList.Add(copyCreds);
            }
            return copyList;
        }

        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e) {
            // clear out the COM objects from the file system
            CmaplWrapper.CleanupDlls();

            // clean up the temporary cmapl folder
            new TempFolder().Cleanup();
        }
    }
}
