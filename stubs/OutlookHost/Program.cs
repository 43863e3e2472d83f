// Stand-in for Outlook as the program that loads the add-in: it fills the Outlook session from a
// mailbox file, loads the add-in's ribbon and shows one window with the ribbon, the Inbox and
// Sent Items.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrileVan;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;

namespace OutlookHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var mailbox = JObject.Parse(File.ReadAllText(args[0]));
            var application = new Microsoft.Office.Interop.Outlook.Application();
            var session = application.Session;
            foreach (string address in mailbox["accounts"]) session.Accounts.Add(new Account { SmtpAddress = address });
            session.CurrentUser.AddressEntry.Type = (string)mailbox["address_type"];
            foreach (JObject message in mailbox["inbox"])
            {
                // Each message gets the load time as SentOn and the first account as To; Outlook
                // keeps the sent time and recipients a message arrived with.
                session.Inbox.Add(new MailItem { SenderEmailAddress = (string)message["sender"], SenderName = (string)message["sender_name"], Subject = (string)message["subject"], Body = (string)message["body"], HTMLBody = (string)message["body"], SentOn = DateTime.Now, To = (string)mailbox["accounts"][0] });
            }
            session.SentItems.ListChanged += (s, e) => Print(e, session.SentItems, "Sent");
            session.DeletedItems.ListChanged += (s, e) => Print(e, session.DeletedItems, "Deleted");

            new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory(), application).CreateRibbonObjects();
            var ribbon = Globals.Ribbons.Ribbon1;
            ribbon.PerformLoad();

            var window = new Form { Text = "Outlook (stand-in)", ClientSize = new Size(720, 480) };
            var ribbonBar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 80 };
            foreach (var tab in ribbon.Tabs)
            {
                foreach (var group in tab.Groups)
                {
                    ribbonBar.Controls.Add(new Label { Text = tab.Label + "\n" + group.Label, AutoSize = true });
                    foreach (var button in group.Items)
                    {
                        var control = new Button { Text = button.Label, Image = button.ShowImage ? button.Image : null, TextImageRelation = TextImageRelation.ImageAboveText, Size = new Size(90, 70) };
                        control.Click += (s, e) => button.PerformClick();
                        ribbonBar.Controls.Add(control);
                    }
                }
            }
            var inbox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, DataSource = session.Inbox, DisplayMember = "Subject" };
            inbox.SelectedIndexChanged += (s, e) => application.ActiveExplorer().Selection = new Selection(inbox.SelectedItems);
            var sent = new ListBox { Dock = DockStyle.Bottom, Height = 140, DataSource = session.SentItems, DisplayMember = "Subject" };
            window.Controls.Add(inbox);
            window.Controls.Add(new Label { Text = "Sent Items", Dock = DockStyle.Bottom });
            window.Controls.Add(sent);
            window.Controls.Add(new Label { Text = "Inbox", Dock = DockStyle.Top });
            window.Controls.Add(ribbonBar);
            System.Windows.Forms.Application.Run(window);
        }

        private static void Print(ListChangedEventArgs e, BindingList<MailItem> folder, string what)
        {
            if (e.ListChangedType != ListChangedType.ItemAdded) return;
            var mail = folder[e.NewIndex];
            Console.WriteLine(what + ": " + mail.Subject + " | from account: " + mail.SendUsingAccount?.SmtpAddress +
                " | to: " + string.Join(", ", mail.Recipients.Select(r => r.Address)) +
                " | attachments: " + string.Join(", ", mail.Attachments.Cast<Attachment>().Select(a => a.FileName)));
        }
    }
}
