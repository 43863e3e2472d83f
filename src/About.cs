/*
 * Shows the assembly version, the stored company and the paid-through date as short-date text;
 * closing the window calls the ribbon's unsetAbout.
 */
namespace BrileVan
{
    using System.Reflection;
    using System.Windows.Forms;

    public partial class About : Form
    {
        internal Label lblAbout;

        public About()
        {
            InitializeComponent();
            // The text is set only here, so a settings refresh while the window is open is not
            // shown until a new one opens.
            this.lblAbout.Text = "BrileVan " + Assembly.GetExecutingAssembly().GetName().Version + "\n\n" +
                "Company: " + Properties.Settings.Default.company + "\n" +
                "Paid through: " + Properties.Settings.Default.paid_through.ToShortDateString();
        }

        private void InitializeComponent()
        {
            this.lblAbout = new Label();
            this.lblAbout.Dock = DockStyle.Fill;
            this.lblAbout.Padding = new Padding(10);
            this.ClientSize = new System.Drawing.Size(300, 110);
            this.Controls.Add(this.lblAbout);
            this.Text = "About";
            this.FormClosed += new FormClosedEventHandler(this.About_FormClosed);
        }

        private void About_FormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.Ribbons.Ribbon1.unsetAbout();
        }
    }
}
