namespace odct.View
{
    partial class MainWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.MainWindowLayout = new System.Windows.Forms.TableLayoutPanel();
            this.Step6Label = new System.Windows.Forms.Label();
            this.LoginIdLabel = new System.Windows.Forms.Label();
            this.LoginIdTextBox = new System.Windows.Forms.TextBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.ControllerDataGrid = new System.Windows.Forms.DataGridView();
            this.HostnameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LoginIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PasswordColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ResultColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TrashColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.ImportPerformanceCountersCheckBox = new System.Windows.Forms.CheckBox();
            this.SaveFileLabel = new System.Windows.Forms.Label();
            this.SaveFileTextBox = new System.Windows.Forms.TextBox();
            this.SaveFileButton = new System.Windows.Forms.Button();
            this.chkShowPassword = new System.Windows.Forms.CheckBox();
            this.AutoFindControllersCheckBox = new System.Windows.Forms.CheckBox();
            this.StepOneLabel = new System.Windows.Forms.Label();
            this.StepTwoLabel = new System.Windows.Forms.Label();
            this.StepThreeLabel = new System.Windows.Forms.Label();
            this.TestButton = new System.Windows.Forms.Button();
            this.StepFourLabel = new System.Windows.Forms.Label();
            this.StepFiveLabel = new System.Windows.Forms.Label();
            this.StartButton = new System.Windows.Forms.Button();
            this.ImportOptionsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.ImportOptionsLabel = new System.Windows.Forms.Label();
            this.PasteFromClipboardButton = new System.Windows.Forms.Button();
            this.ImportFromFileButton = new System.Windows.Forms.Button();
            this.CounterWarningLabel = new System.Windows.Forms.Label();
            this.UploadDataButton = new System.Windows.Forms.Button();
            this.UploadDataDescriptionLayout = new System.Windows.Forms.TableLayoutPanel();
            this.UploadDescriptionLabel = new System.Windows.Forms.Label();
            this.UploadHyperlink = new System.Windows.Forms.LinkLabel();
            this.GlobalCredentialsLabel = new System.Windows.Forms.Label();
            this.MainWindowLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ControllerDataGrid)).BeginInit();
            this.ImportOptionsLayout.SuspendLayout();
            this.UploadDataDescriptionLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainWindowLayout
            // 
            this.MainWindowLayout.BackColor = System.Drawing.SystemColors.Window;
            this.MainWindowLayout.ColumnCount = 5;
            this.MainWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.MainWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.MainWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.MainWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.MainWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.MainWindowLayout.Controls.Add(this.Step6Label, 0, 13);
            this.MainWindowLayout.Controls.Add(this.LoginIdLabel, 0, 2);
            this.MainWindowLayout.Controls.Add(this.LoginIdTextBox, 1, 2);
            this.MainWindowLayout.Controls.Add(this.PasswordLabel, 2, 2);
            this.MainWindowLayout.Controls.Add(this.PasswordTextBox, 3, 2);
            this.MainWindowLayout.Controls.Add(this.ControllerDataGrid, 0, 5);
            this.MainWindowLayout.Controls.Add(this.ImportPerformanceCountersCheckBox, 0, 7);
            this.MainWindowLayout.Controls.Add(this.SaveFileLabel, 0, 11);
            this.MainWindowLayout.Controls.Add(this.SaveFileTextBox, 1, 11);
            this.MainWindowLayout.Controls.Add(this.SaveFileButton, 4, 11);
            this.MainWindowLayout.Controls.Add(this.chkShowPassword, 4, 2);
            this.MainWindowLayout.Controls.Add(this.AutoFindControllersCheckBox, 0, 6);
            this.MainWindowLayout.Controls.Add(this.StepOneLabel, 0, 0);
            this.MainWindowLayout.Controls.Add(this.StepTwoLabel, 0, 3);
            this.MainWindowLayout.Controls.Add(this.StepThreeLabel, 0, 9);
            this.MainWindowLayout.Controls.Add(this.TestButton, 4, 9);
            this.MainWindowLayout.Controls.Add(this.StepFourLabel, 0, 10);
            this.MainWindowLayout.Controls.Add(this.StepFiveLabel, 0, 12);
            this.MainWindowLayout.Controls.Add(this.StartButton, 4, 12);
            this.MainWindowLayout.Controls.Add(this.ImportOptionsLayout, 0, 4);
            this.MainWindowLayout.Controls.Add(this.CounterWarningLabel, 0, 8);
            this.MainWindowLayout.Controls.Add(this.UploadDataButton, 4, 13);
            this.MainWindowLayout.Controls.Add(this.UploadDataDescriptionLayout, 0, 14);
            this.MainWindowLayout.Controls.Add(this.GlobalCredentialsLabel, 0, 1);
            this.MainWindowLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainWindowLayout.Location = new System.Drawing.Point(0, 1);
            this.MainWindowLayout.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MainWindowLayout.Name = "MainWindowLayout";
            this.MainWindowLayout.RowCount = 15;
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.MainWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.MainWindowLayout.Size = new System.Drawing.Size(662, 570);
            this.MainWindowLayout.TabIndex = 0;
            // 
            // Step6Label
            // 
            this.Step6Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.Step6Label.AutoSize = true;
            this.Step6Label.BackColor = System.Drawing.Color.DarkRed;
            this.MainWindowLayout.SetColumnSpan(this.Step6Label, 3);
            this.Step6Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Step6Label.ForeColor = System.Drawing.Color.RoyalBlue;
            this.Step6Label.Location = new System.Drawing.Point(2, 529);
            this.Step6Label.Margin = new System.Windows.Forms.Padding(2, 16, 2, 2);
            this.Step6Label.Name = "Step6Label";
            this.Step6Label.Size = new System.Drawing.Size(140, 15);
            this.Step6Label.TabIndex = 21;
            this.Step6Label.Text = "Step 6:  Upload Data";
            this.Step6Label.Visible = false;
            // 
            // LoginIdLabel
            // 
            this.LoginIdLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.LoginIdLabel.AutoSize = true;
            this.LoginIdLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.LoginIdLabel.Location = new System.Drawing.Point(25, 41);
            this.LoginIdLabel.Margin = new System.Windows.Forms.Padding(25, 2, 2, 2);
            this.LoginIdLabel.Name = "LoginIdLabel";
            this.LoginIdLabel.Size = new System.Drawing.Size(50, 13);
            this.LoginIdLabel.TabIndex = 2;
            this.LoginIdLabel.Text = "&Login ID:";
            // 
            // LoginIdTextBox
            // 
            this.LoginIdTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.LoginIdTextBox.Location = new System.Drawing.Point(79, 38);
            this.LoginIdTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.LoginIdTextBox.Name = "LoginIdTextBox";
            this.LoginIdTextBox.Size = new System.Drawing.Size(195, 20);
            this.LoginIdTextBox.TabIndex = 3;
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PasswordLabel.Location = new System.Drawing.Point(301, 41);
            this.PasswordLabel.Margin = new System.Windows.Forms.Padding(25, 2, 2, 2);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.PasswordLabel.TabIndex = 4;
            this.PasswordLabel.Text = "&Password:";
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.PasswordTextBox.Location = new System.Drawing.Point(361, 38);
            this.PasswordTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.PasswordChar = '*';
            this.PasswordTextBox.Size = new System.Drawing.Size(195, 20);
            this.PasswordTextBox.TabIndex = 5;
            this.PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // ControllerDataGrid
            // 
            this.ControllerDataGrid.AllowUserToDeleteRows = false;
            this.ControllerDataGrid.AllowUserToResizeRows = false;
            this.ControllerDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ControllerDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.ControllerDataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.ControllerDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ControllerDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.HostnameColumn,
            this.LoginIdColumn,
            this.PasswordColumn,
            this.ResultColumn,
            this.TrashColumn});
            this.MainWindowLayout.SetColumnSpan(this.ControllerDataGrid, 5);
            this.ControllerDataGrid.Location = new System.Drawing.Point(2, 122);
            this.ControllerDataGrid.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.ControllerDataGrid.MultiSelect = false;
            this.ControllerDataGrid.Name = "ControllerDataGrid";
            this.ControllerDataGrid.RowTemplate.Height = 24;
            this.ControllerDataGrid.Size = new System.Drawing.Size(658, 194);
            this.ControllerDataGrid.TabIndex = 9;
            this.ControllerDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ControllerDataGrid_CellClick);
            this.ControllerDataGrid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.ControllerDataGrid_CellEnter);
            this.ControllerDataGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.ControllerDataGrid_CellFormatting);
            this.ControllerDataGrid.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.ControllerDataGrid_CellLeave);
            this.ControllerDataGrid.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.ControllerDataGrid_CellMouseEnter);
            this.ControllerDataGrid.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.ControllerDataGrid_CellMouseLeave);
            this.ControllerDataGrid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.ControllerDataGrid_EditingControlShowing);
            this.ControllerDataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ControllerDataGrid_KeyDown);
            // 
            // HostnameColumn
            // 
            this.HostnameColumn.DataPropertyName = "Server";
            this.HostnameColumn.FillWeight = 125F;
            this.HostnameColumn.HeaderText = "Hostname / IP Address";
            this.HostnameColumn.Name = "HostnameColumn";
            // 
            // LoginIdColumn
            // 
            this.LoginIdColumn.DataPropertyName = "Username";
            this.LoginIdColumn.HeaderText = "Login ID";
            this.LoginIdColumn.Name = "LoginIdColumn";
            // 
            // PasswordColumn
            // 
            this.PasswordColumn.DataPropertyName = "Password";
            this.PasswordColumn.HeaderText = "Password";
            this.PasswordColumn.Name = "PasswordColumn";
            // 
            // ResultColumn
            // 
            this.ResultColumn.HeaderText = "Result";
            this.ResultColumn.Name = "ResultColumn";
            this.ResultColumn.ReadOnly = true;
            // 
            // TrashColumn
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = resources.GetObject("dataGridViewCellStyle1.NullValue");
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(4, 1, 4, 1);
            this.TrashColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.TrashColumn.FillWeight = 25F;
            this.TrashColumn.HeaderText = "";
            this.TrashColumn.Image = global::odct.Properties.Resources.Trashcan_Deselected;
            this.TrashColumn.Name = "TrashColumn";
            this.TrashColumn.ReadOnly = true;
            this.TrashColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.TrashColumn.ToolTipText = "Delete this row";
            // 
            // ImportPerformanceCountersCheckBox
            // 
            this.ImportPerformanceCountersCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ImportPerformanceCountersCheckBox.AutoSize = true;
            this.ImportPerformanceCountersCheckBox.BackColor = System.Drawing.Color.DarkRed;
            this.ImportPerformanceCountersCheckBox.Checked = true;
            this.ImportPerformanceCountersCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.MainWindowLayout.SetColumnSpan(this.ImportPerformanceCountersCheckBox, 5);
            this.ImportPerformanceCountersCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ImportPerformanceCountersCheckBox.Location = new System.Drawing.Point(2, 341);
            this.ImportPerformanceCountersCheckBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.ImportPerformanceCountersCheckBox.Name = "ImportPerformanceCountersCheckBox";
            this.ImportPerformanceCountersCheckBox.Size = new System.Drawing.Size(543, 17);
            this.ImportPerformanceCountersCheckBox.TabIndex = 11;
            this.ImportPerformanceCountersCheckBox.Text = "Collect performance counter &data for each controller (required for Tech Refresh Tool, not required for Synergy).";
            this.ImportPerformanceCountersCheckBox.UseVisualStyleBackColor = false;
            this.ImportPerformanceCountersCheckBox.Visible = false;
            // 
            // SaveFileLabel
            // 
            this.SaveFileLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.SaveFileLabel.AutoSize = true;
            this.SaveFileLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveFileLabel.Location = new System.Drawing.Point(6, 450);
            this.SaveFileLabel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.SaveFileLabel.Name = "SaveFileLabel";
            this.SaveFileLabel.Size = new System.Drawing.Size(69, 13);
            this.SaveFileLabel.TabIndex = 16;
            this.SaveFileLabel.Text = "Save &File As:";
            // 
            // SaveFileTextBox
            // 
            this.SaveFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.MainWindowLayout.SetColumnSpan(this.SaveFileTextBox, 3);
            this.SaveFileTextBox.Location = new System.Drawing.Point(79, 447);
            this.SaveFileTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.SaveFileTextBox.Name = "SaveFileTextBox";
            this.SaveFileTextBox.ReadOnly = true;
            this.SaveFileTextBox.Size = new System.Drawing.Size(477, 20);
            this.SaveFileTextBox.TabIndex = 17;
            // 
            // SaveFileButton
            // 
            this.SaveFileButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.SaveFileButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveFileButton.Location = new System.Drawing.Point(578, 446);
            this.SaveFileButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.SaveFileButton.Name = "SaveFileButton";
            this.SaveFileButton.Size = new System.Drawing.Size(64, 22);
            this.SaveFileButton.TabIndex = 18;
            this.SaveFileButton.Text = "&Browse...";
            this.SaveFileButton.UseVisualStyleBackColor = true;
            this.SaveFileButton.Click += new System.EventHandler(this.SaveFileButton_Click);
            // 
            // chkShowPassword
            // 
            this.chkShowPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkShowPassword.AutoSize = true;
            this.chkShowPassword.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkShowPassword.Location = new System.Drawing.Point(560, 39);
            this.chkShowPassword.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.chkShowPassword.Name = "chkShowPassword";
            this.chkShowPassword.Size = new System.Drawing.Size(99, 17);
            this.chkShowPassword.TabIndex = 6;
            this.chkShowPassword.Text = "Show Password";
            this.chkShowPassword.UseVisualStyleBackColor = true;
            this.chkShowPassword.CheckedChanged += new System.EventHandler(this.chkShowPassword_CheckedChanged);
            // 
            // AutoFindControllersCheckBox
            // 
            this.AutoFindControllersCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.AutoFindControllersCheckBox.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.AutoFindControllersCheckBox, 5);
            this.AutoFindControllersCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AutoFindControllersCheckBox.Location = new System.Drawing.Point(2, 320);
            this.AutoFindControllersCheckBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.AutoFindControllersCheckBox.Name = "AutoFindControllersCheckBox";
            this.AutoFindControllersCheckBox.Size = new System.Drawing.Size(464, 17);
            this.AutoFindControllersCheckBox.TabIndex = 10;
            this.AutoFindControllersCheckBox.Text = "&Automatically find/import partner controllers for 7-mode HA pairs";
            this.AutoFindControllersCheckBox.UseVisualStyleBackColor = true;
            // 
            // StepOneLabel
            // 
            this.StepOneLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.StepOneLabel.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.StepOneLabel, 5);
            this.StepOneLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepOneLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.StepOneLabel.Location = new System.Drawing.Point(2, 4);
            this.StepOneLabel.Margin = new System.Windows.Forms.Padding(2, 4, 2, 0);
            this.StepOneLabel.Name = "StepOneLabel";
            this.StepOneLabel.Size = new System.Drawing.Size(297, 15);
            this.StepOneLabel.TabIndex = 0;
            this.StepOneLabel.Text = "Step 1:  Provide Global Credentials (optional)";
            // 
            // StepTwoLabel
            // 
            this.StepTwoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.StepTwoLabel.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.StepTwoLabel, 5);
            this.StepTwoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepTwoLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.StepTwoLabel.Location = new System.Drawing.Point(2, 76);
            this.StepTwoLabel.Margin = new System.Windows.Forms.Padding(2, 16, 2, 0);
            this.StepTwoLabel.Name = "StepTwoLabel";
            this.StepTwoLabel.Size = new System.Drawing.Size(252, 15);
            this.StepTwoLabel.TabIndex = 7;
            this.StepTwoLabel.Text = "Step 2:  Provide Controller Information";
            // 
            // StepThreeLabel
            // 
            this.StepThreeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.StepThreeLabel.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.StepThreeLabel, 3);
            this.StepThreeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepThreeLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.StepThreeLabel.Location = new System.Drawing.Point(2, 392);
            this.StepThreeLabel.Margin = new System.Windows.Forms.Padding(2, 16, 2, 2);
            this.StepThreeLabel.Name = "StepThreeLabel";
            this.StepThreeLabel.Size = new System.Drawing.Size(272, 15);
            this.StepThreeLabel.TabIndex = 13;
            this.StepThreeLabel.Text = "Step 3:  Test Connectivity and Credentials";
            // 
            // TestButton
            // 
            this.TestButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.TestButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TestButton.Location = new System.Drawing.Point(578, 389);
            this.TestButton.Margin = new System.Windows.Forms.Padding(2, 16, 2, 2);
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new System.Drawing.Size(64, 22);
            this.TestButton.TabIndex = 14;
            this.TestButton.Text = "&Test";
            this.TestButton.UseVisualStyleBackColor = true;
            this.TestButton.Click += new System.EventHandler(this.TestButton_Click);
            // 
            // StepFourLabel
            // 
            this.StepFourLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.StepFourLabel.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.StepFourLabel, 5);
            this.StepFourLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepFourLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.StepFourLabel.Location = new System.Drawing.Point(2, 429);
            this.StepFourLabel.Margin = new System.Windows.Forms.Padding(2, 16, 2, 0);
            this.StepFourLabel.Name = "StepFourLabel";
            this.StepFourLabel.Size = new System.Drawing.Size(216, 15);
            this.StepFourLabel.TabIndex = 15;
            this.StepFourLabel.Text = "Step 4:  Specify Output Filename";
            // 
            // StepFiveLabel
            // 
            this.StepFiveLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.StepFiveLabel.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.StepFiveLabel, 3);
            this.StepFiveLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepFiveLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.StepFiveLabel.Location = new System.Drawing.Point(2, 489);
            this.StepFiveLabel.Margin = new System.Windows.Forms.Padding(2, 16, 2, 2);
            this.StepFiveLabel.Name = "StepFiveLabel";
            this.StepFiveLabel.Size = new System.Drawing.Size(192, 15);
            this.StepFiveLabel.TabIndex = 19;
            this.StepFiveLabel.Text = "Step 5:  Start Collecting Data";
            // 
            // StartButton
            // 
            this.StartButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.StartButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.StartButton.Enabled = false;
            this.StartButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.StartButton.Location = new System.Drawing.Point(578, 486);
            this.StartButton.Margin = new System.Windows.Forms.Padding(2, 16, 2, 2);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(64, 22);
            this.StartButton.TabIndex = 20;
            this.StartButton.Text = "&Start";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // ImportOptionsLayout
            // 
            this.ImportOptionsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ImportOptionsLayout.AutoSize = true;
            this.ImportOptionsLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ImportOptionsLayout.ColumnCount = 3;
            this.MainWindowLayout.SetColumnSpan(this.ImportOptionsLayout, 5);
            this.ImportOptionsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ImportOptionsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ImportOptionsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.ImportOptionsLayout.Controls.Add(this.ImportOptionsLabel, 0, 0);
            this.ImportOptionsLayout.Controls.Add(this.PasteFromClipboardButton, 1, 0);
            this.ImportOptionsLayout.Controls.Add(this.ImportFromFileButton, 2, 0);
            this.ImportOptionsLayout.Location = new System.Drawing.Point(0, 91);
            this.ImportOptionsLayout.Margin = new System.Windows.Forms.Padding(0);
            this.ImportOptionsLayout.Name = "ImportOptionsLayout";
            this.ImportOptionsLayout.RowCount = 1;
            this.ImportOptionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.ImportOptionsLayout.Size = new System.Drawing.Size(662, 29);
            this.ImportOptionsLayout.TabIndex = 8;
            // 
            // ImportOptionsLabel
            // 
            this.ImportOptionsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ImportOptionsLabel.AutoSize = true;
            this.ImportOptionsLabel.Location = new System.Drawing.Point(2, 8);
            this.ImportOptionsLabel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.ImportOptionsLabel.Name = "ImportOptionsLabel";
            this.ImportOptionsLabel.Size = new System.Drawing.Size(124, 13);
            this.ImportOptionsLabel.TabIndex = 0;
            this.ImportOptionsLabel.Text = "Import Options (optional):";
            // 
            // PasteFromClipboardButton
            // 
            this.PasteFromClipboardButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.PasteFromClipboardButton.AutoSize = true;
            this.PasteFromClipboardButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PasteFromClipboardButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PasteFromClipboardButton.Location = new System.Drawing.Point(130, 2);
            this.PasteFromClipboardButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.PasteFromClipboardButton.Name = "PasteFromClipboardButton";
            this.PasteFromClipboardButton.Size = new System.Drawing.Size(119, 25);
            this.PasteFromClipboardButton.TabIndex = 1;
            this.PasteFromClipboardButton.Text = "Paste From &Clipboard";
            this.PasteFromClipboardButton.UseVisualStyleBackColor = true;
            this.PasteFromClipboardButton.Click += new System.EventHandler(this.PasteFromClipboardButton_Click);
            // 
            // ImportFromFileButton
            // 
            this.ImportFromFileButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ImportFromFileButton.AutoSize = true;
            this.ImportFromFileButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ImportFromFileButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ImportFromFileButton.Location = new System.Drawing.Point(253, 2);
            this.ImportFromFileButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.ImportFromFileButton.Name = "ImportFromFileButton";
            this.ImportFromFileButton.Size = new System.Drawing.Size(102, 25);
            this.ImportFromFileButton.TabIndex = 2;
            this.ImportFromFileButton.Text = "&Import From File...";
            this.ImportFromFileButton.UseVisualStyleBackColor = true;
            this.ImportFromFileButton.Click += new System.EventHandler(this.ImportFromFileButton_Click);
            // 
            // CounterWarningLabel
            // 
            this.CounterWarningLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.CounterWarningLabel.AutoSize = true;
            this.CounterWarningLabel.BackColor = System.Drawing.Color.DarkRed;
            this.MainWindowLayout.SetColumnSpan(this.CounterWarningLabel, 5);
            this.CounterWarningLabel.Location = new System.Drawing.Point(25, 360);
            this.CounterWarningLabel.Margin = new System.Windows.Forms.Padding(25, 0, 2, 0);
            this.CounterWarningLabel.Name = "CounterWarningLabel";
            this.CounterWarningLabel.Size = new System.Drawing.Size(411, 13);
            this.CounterWarningLabel.TabIndex = 12;
            this.CounterWarningLabel.Text = "Collecting performance data will result in longer processing times and larger result sets.";
            this.CounterWarningLabel.Visible = false;
            // 
            // UploadDataButton
            // 
            this.UploadDataButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.UploadDataButton.BackColor = System.Drawing.Color.DarkRed;
            this.UploadDataButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.UploadDataButton.Enabled = false;
            this.UploadDataButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.UploadDataButton.Location = new System.Drawing.Point(578, 526);
            this.UploadDataButton.Margin = new System.Windows.Forms.Padding(2, 16, 2, 2);
            this.UploadDataButton.Name = "UploadDataButton";
            this.UploadDataButton.Size = new System.Drawing.Size(64, 22);
            this.UploadDataButton.TabIndex = 22;
            this.UploadDataButton.Text = "&Upload";
            this.UploadDataButton.UseVisualStyleBackColor = false;
            this.UploadDataButton.Visible = false;
            this.UploadDataButton.Click += new System.EventHandler(this.UploadDataButton_Click);
            // 
            // UploadDataDescriptionLayout
            // 
            this.UploadDataDescriptionLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UploadDataDescriptionLayout.BackColor = System.Drawing.Color.DarkRed;
            this.UploadDataDescriptionLayout.ColumnCount = 3;
            this.MainWindowLayout.SetColumnSpan(this.UploadDataDescriptionLayout, 5);
            this.UploadDataDescriptionLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.UploadDataDescriptionLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.UploadDataDescriptionLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.UploadDataDescriptionLayout.Controls.Add(this.UploadDescriptionLabel, 0, 0);
            this.UploadDataDescriptionLayout.Controls.Add(this.UploadHyperlink, 1, 0);
            this.UploadDataDescriptionLayout.Location = new System.Drawing.Point(25, 550);
            this.UploadDataDescriptionLayout.Margin = new System.Windows.Forms.Padding(25, 0, 2, 4);
            this.UploadDataDescriptionLayout.Name = "UploadDataDescriptionLayout";
            this.UploadDataDescriptionLayout.RowCount = 1;
            this.UploadDataDescriptionLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.UploadDataDescriptionLayout.Size = new System.Drawing.Size(635, 16);
            this.UploadDataDescriptionLayout.TabIndex = 23;
            this.UploadDataDescriptionLayout.Visible = false;
            // 
            // UploadDescriptionLabel
            // 
            this.UploadDescriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.UploadDescriptionLabel.AutoSize = true;
            this.UploadDescriptionLabel.Location = new System.Drawing.Point(0, 0);
            this.UploadDescriptionLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.UploadDescriptionLabel.Name = "UploadDescriptionLabel";
            this.UploadDescriptionLabel.Size = new System.Drawing.Size(211, 13);
            this.UploadDescriptionLabel.TabIndex = 0;
            this.UploadDescriptionLabel.Text = "You may upload your data later by going to:";
            // 
            // UploadHyperlink
            // 
            this.UploadHyperlink.AutoSize = true;
            this.UploadHyperlink.Location = new System.Drawing.Point(213, 0);
            this.UploadHyperlink.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.UploadHyperlink.Name = "UploadHyperlink";
            this.UploadHyperlink.Size = new System.Drawing.Size(201, 13);
            this.UploadHyperlink.TabIndex = 1;
            this.UploadHyperlink.TabStop = true;
            this.UploadHyperlink.Text = "https://setools.example/odct-upload/";
            this.UploadHyperlink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UploadHyperlink_LinkClicked);
            // 
            // GlobalCredentialsLabel
            // 
            this.GlobalCredentialsLabel.AutoSize = true;
            this.MainWindowLayout.SetColumnSpan(this.GlobalCredentialsLabel, 5);
            this.GlobalCredentialsLabel.Location = new System.Drawing.Point(2, 21);
            this.GlobalCredentialsLabel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.GlobalCredentialsLabel.Name = "GlobalCredentialsLabel";
            this.GlobalCredentialsLabel.Size = new System.Drawing.Size(418, 13);
            this.GlobalCredentialsLabel.TabIndex = 24;
            this.GlobalCredentialsLabel.Text = "If login id or password is not provided for a controller in Step 2, use the following values:";
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ClientSize = new System.Drawing.Size(662, 571);
            this.Controls.Add(this.MainWindowLayout);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "MainWindow";
            this.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.Text = "GaldaLor Onsite Data Collector";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainWindow_FormClosed);
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.MainWindowLayout.ResumeLayout(false);
            this.MainWindowLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ControllerDataGrid)).EndInit();
            this.ImportOptionsLayout.ResumeLayout(false);
            this.ImportOptionsLayout.PerformLayout();
            this.UploadDataDescriptionLayout.ResumeLayout(false);
            this.UploadDataDescriptionLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel MainWindowLayout;
        private System.Windows.Forms.Label LoginIdLabel;
        private System.Windows.Forms.TextBox LoginIdTextBox;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.TextBox PasswordTextBox;
        private System.Windows.Forms.DataGridView ControllerDataGrid;
        private System.Windows.Forms.Button TestButton;
        private System.Windows.Forms.Button PasteFromClipboardButton;
        private System.Windows.Forms.Button ImportFromFileButton;
        private System.Windows.Forms.CheckBox AutoFindControllersCheckBox;
        private System.Windows.Forms.CheckBox ImportPerformanceCountersCheckBox;
        private System.Windows.Forms.Label SaveFileLabel;
        private System.Windows.Forms.TextBox SaveFileTextBox;
        private System.Windows.Forms.Button SaveFileButton;
        private System.Windows.Forms.Button StartButton;
        private System.Windows.Forms.CheckBox chkShowPassword;
        private System.Windows.Forms.Label StepOneLabel;
        private System.Windows.Forms.Label StepTwoLabel;
        private System.Windows.Forms.Label ImportOptionsLabel;
        private System.Windows.Forms.Label StepThreeLabel;
        private System.Windows.Forms.Label StepFourLabel;
        private System.Windows.Forms.Label StepFiveLabel;
        private System.Windows.Forms.TableLayoutPanel ImportOptionsLayout;
        private System.Windows.Forms.Label CounterWarningLabel;
        private System.Windows.Forms.Label Step6Label;
        private System.Windows.Forms.Button UploadDataButton;
        private System.Windows.Forms.TableLayoutPanel UploadDataDescriptionLayout;
        private System.Windows.Forms.Label UploadDescriptionLabel;
        private System.Windows.Forms.LinkLabel UploadHyperlink;
        private System.Windows.Forms.Label GlobalCredentialsLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn HostnameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn LoginIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PasswordColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResultColumn;
        private System.Windows.Forms.DataGridViewImageColumn TrashColumn;
    }
}
