/*
 * Edits four user settings: the constructor copies the stored values into the controls, and Save
 * copies them back, writes them to storage and closes the window. Closing by any route calls the
 * ribbon's unsetSettings.
 */
namespace BrileVan
{
    using System;
    using System.Windows.Forms;

    public partial class Settings : Form
    {
        internal TextBox txtReporterEmail;
        internal TextBox txtAccountEmail;
        internal CheckBox chkAutoDelete;
        internal CheckBox chkSync;
        internal Button btnSave;

        public Settings()
        {
            InitializeComponent();
            this.txtReporterEmail.Text = Properties.Settings.Default.reporter_email_address;
            this.txtAccountEmail.Text = Properties.Settings.Default.account_email;
            this.chkAutoDelete.Checked = Properties.Settings.Default.automatic_email_delete;
            this.chkSync.Checked = Properties.Settings.Default.sync_settings_with_account;
        }

        private void InitializeComponent()
        {
            this.txtReporterEmail = new TextBox();
            this.txtAccountEmail = new TextBox();
            this.chkAutoDelete = new CheckBox();
            this.chkSync = new CheckBox();
            this.btnSave = new Button();
            var layout = new TableLayoutPanel();
            layout.ColumnCount = 2;
            layout.Dock = DockStyle.Fill;
            layout.Controls.Add(new Label { Text = "Reporter email address", AutoSize = true });
            layout.Controls.Add(this.txtReporterEmail);
            layout.Controls.Add(new Label { Text = "Account email", AutoSize = true });
            layout.Controls.Add(this.txtAccountEmail);
            this.chkAutoDelete.Text = "Delete reported messages";
            this.chkAutoDelete.AutoSize = true;
            layout.Controls.Add(this.chkAutoDelete);
            layout.SetColumnSpan(this.chkAutoDelete, 2);
            this.chkSync.Text = "Sync settings with account";
            this.chkSync.AutoSize = true;
            layout.Controls.Add(this.chkSync);
            layout.SetColumnSpan(this.chkSync, 2);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            layout.Controls.Add(this.btnSave);
            this.txtReporterEmail.Width = this.txtAccountEmail.Width = 220;
            this.ClientSize = new System.Drawing.Size(420, 160);
            this.Controls.Add(layout);
            this.Text = "Settings";
            this.FormClosed += new FormClosedEventHandler(this.Settings_FormClosed);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The controls are copied into the settings only here, so closing the window any other
            // way leaves the settings as they were.
            Properties.Settings.Default.reporter_email_address = this.txtReporterEmail.Text;
            Properties.Settings.Default.account_email = this.txtAccountEmail.Text;
            Properties.Settings.Default.automatic_email_delete = this.chkAutoDelete.Checked;
            Properties.Settings.Default.sync_settings_with_account = this.chkSync.Checked;
            Properties.Settings.Default.Save();
            // Close raises FormClosed, whose handler runs unsetSettings; the tests expect
            // _settingsForm to be null afterwards.
            this.Close();
        }

        private void Settings_FormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.Ribbons.Ribbon1.unsetSettings();
        }
    }
}
