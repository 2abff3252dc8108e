namespace odct.View
{
    partial class LicenseAgreementWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseAgreementWindow));
            this.LicenseWindowLayout = new System.Windows.Forms.TableLayoutPanel();
            this.AgreeCheckBox = new System.Windows.Forms.CheckBox();
            this.ContinueButton = new System.Windows.Forms.Button();
            this.SeparatorGroupBox = new System.Windows.Forms.GroupBox();
            this.LicenseAgreementTextBox = new System.Windows.Forms.RichTextBox();
            this.LicenseWindowLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // LicenseWindowLayout
            // 
            this.LicenseWindowLayout.BackColor = System.Drawing.SystemColors.Window;
            this.LicenseWindowLayout.ColumnCount = 2;
            this.LicenseWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.LicenseWindowLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.LicenseWindowLayout.Controls.Add(this.AgreeCheckBox, 0, 2);
            this.LicenseWindowLayout.Controls.Add(this.ContinueButton, 1, 2);
            this.LicenseWindowLayout.Controls.Add(this.SeparatorGroupBox, 0, 1);
            this.LicenseWindowLayout.Controls.Add(this.LicenseAgreementTextBox, 0, 0);
            this.LicenseWindowLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LicenseWindowLayout.Location = new System.Drawing.Point(0, 1);
            this.LicenseWindowLayout.Name = "LicenseWindowLayout";
            this.LicenseWindowLayout.RowCount = 3;
            this.LicenseWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.LicenseWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LicenseWindowLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LicenseWindowLayout.Size = new System.Drawing.Size(882, 652);
            this.LicenseWindowLayout.TabIndex = 0;
            // 
            // AgreeCheckBox
            // 
            this.AgreeCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.AgreeCheckBox.AutoSize = true;
            this.AgreeCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AgreeCheckBox.Location = new System.Drawing.Point(13, 625);
            this.AgreeCheckBox.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
            this.AgreeCheckBox.Name = "AgreeCheckBox";
            this.AgreeCheckBox.Size = new System.Drawing.Size(346, 21);
            this.AgreeCheckBox.TabIndex = 2;
            this.AgreeCheckBox.Text = "I &agree to the End User License Agreement above.";
            this.AgreeCheckBox.UseVisualStyleBackColor = true;
            this.AgreeCheckBox.CheckedChanged += new System.EventHandler(this.AgreeCheckBox_CheckedChanged);
            // 
            // ContinueButton
            // 
            this.ContinueButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ContinueButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ContinueButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ContinueButton.Location = new System.Drawing.Point(784, 622);
            this.ContinueButton.Margin = new System.Windows.Forms.Padding(3, 3, 13, 3);
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.Size = new System.Drawing.Size(85, 27);
            this.ContinueButton.TabIndex = 3;
            this.ContinueButton.Text = "&Continue";
            this.ContinueButton.UseVisualStyleBackColor = true;
            // 
            // SeparatorGroupBox
            // 
            this.SeparatorGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.LicenseWindowLayout.SetColumnSpan(this.SeparatorGroupBox, 2);
            this.SeparatorGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SeparatorGroupBox.Location = new System.Drawing.Point(13, 604);
            this.SeparatorGroupBox.Margin = new System.Windows.Forms.Padding(13);
            this.SeparatorGroupBox.Name = "SeparatorGroupBox";
            this.SeparatorGroupBox.Size = new System.Drawing.Size(856, 2);
            this.SeparatorGroupBox.TabIndex = 1;
            this.SeparatorGroupBox.TabStop = false;
            this.SeparatorGroupBox.Text = "groupBox1";
            // 
            // LicenseAgreementTextBox
            // 
            this.LicenseAgreementTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.LicenseAgreementTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.LicenseWindowLayout.SetColumnSpan(this.LicenseAgreementTextBox, 2);
            this.LicenseAgreementTextBox.Location = new System.Drawing.Point(3, 3);
            this.LicenseAgreementTextBox.Name = "LicenseAgreementTextBox";
            this.LicenseAgreementTextBox.ReadOnly = true;
            this.LicenseAgreementTextBox.Size = new System.Drawing.Size(876, 585);
            this.LicenseAgreementTextBox.TabIndex = 0;
            this.LicenseAgreementTextBox.Text = "";
            // 
            // LicenseAgreementWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ClientSize = new System.Drawing.Size(882, 653);
            this.Controls.Add(this.LicenseWindowLayout);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LicenseAgreementWindow";
            this.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.Text = "GaldaLor Onsite Data Collector";
            this.Load += new System.EventHandler(this.LicenseAgreementWindow_Load);
            this.LicenseWindowLayout.ResumeLayout(false);
            this.LicenseWindowLayout.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel LicenseWindowLayout;
        private System.Windows.Forms.CheckBox AgreeCheckBox;
        private System.Windows.Forms.Button ContinueButton;
        private System.Windows.Forms.GroupBox SeparatorGroupBox;
        private System.Windows.Forms.RichTextBox LicenseAgreementTextBox;
    }
}
