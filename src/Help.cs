/*
 * Shows fixed help text in a window; closing it calls the ribbon's unsetHelp.
 */
namespace BrileVan
{
    using System.Windows.Forms;

    public partial class Help : Form
    {
        public Help()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var label = new Label();
            label.Dock = DockStyle.Fill;
            label.Padding = new Padding(10);
            label.Text = "To report a suspected phishing message, select it in your Inbox and click Report Now " +
                "on the ribbon. The message is forwarded to your security team, and you are told when it is done.\n\n" +
                "Use Settings to change the reporter email address and whether reported messages are deleted.";
            this.ClientSize = new System.Drawing.Size(400, 140);
            this.Controls.Add(label);
            this.Text = "Need Help?";
            this.FormClosed += new FormClosedEventHandler(this.Help_FormClosed);
        }

        private void Help_FormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.Ribbons.Ribbon1.unsetHelp();
        }
    }
}
