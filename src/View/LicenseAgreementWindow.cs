/*
 * Shows the license text and keeps Continue, whose click returns DialogResult.OK, disabled until
 * the agree box is checked.
 */
using odct.Properties;
using System;
using System.Windows.Forms;

namespace odct.View
{
    public partial class LicenseAgreementWindow : Form
    {
        public LicenseAgreementWindow()
        {
            InitializeComponent();
        }

        private void LicenseAgreementWindow_Load(object sender, EventArgs e)
        {
            AgreeCheckBox.Checked = false;
            // Set directly because unchecking an already unchecked box raises no CheckedChanged
            // event.
            ContinueButton.Enabled = false;
            LicenseAgreementTextBox.Rtf = Resources.EULA_RTF;
        }

        private void AgreeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ContinueButton.Enabled = AgreeCheckBox.Checked;
        }
    }

}
