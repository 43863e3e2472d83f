/*
 * Drives the add-in end to end in one process. The static constructor starts the service on port
 * 8091 from accounts.json and builds one ribbon that every test shares. The instance constructor
 * resets the shared settings, session folders and report log before each test. Tests set the
 * explorer selection and click ribbon buttons, and WaitFor polls for results that may arrive after
 * a click returns. Private Ribbon1 members are found by reflection by name, so renaming them
 * breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace BrileVan.Tests
{
    // The jobs run through Ribbon1 as the host joins it, against the web service stand-in on loopback.
    public class JobTests
    {
        /// <summary>
        /// The service logs a report only if accounts.json lists this key among simulation_keys;
        /// otherwise Reported never becomes true.
        /// </summary>
        private const string LinkKey = "Zq8+Lw3/Hn5vT0cRk2YbX9mJ4sPa7eGd1uNf6hWi";
        private static readonly Microsoft.Office.Interop.Outlook.Application Outlook = new Microsoft.Office.Interop.Outlook.Application();
        private static readonly NameSpace Session = Outlook.Session;
        private static readonly Ribbon1 Ribbon;
        private static readonly string ApiAddress = ((ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/BrileVan.Properties.Settings")).Settings.Get("api_address").Value.ValueXml.InnerText;
        private readonly Properties.Settings settings = Properties.Settings.Default;

        static JobTests()
        {
            Server.Program.Start(8091, "accounts.json");
            new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory(), Outlook).CreateRibbonObjects();
            Ribbon = Globals.Ribbons.Ribbon1;
        }

        public JobTests()
        {
            // Reset returns every setting to its default, so values a test changed don't carry
            // into the next one.
            settings.Reset();
            // Mono's settings provider reads only an entry assembly's config, and a test run has none.
            settings["api_address"] = ApiAddress;
            Session.Accounts.Clear();
            Session.Accounts.Add(new Account { SmtpAddress = "jane@example.com" });
            Session.CurrentUser.AddressEntry.Type = "SMTP";
            Session.Inbox.Clear();
            Session.SentItems.Clear();
            Session.DeletedItems.Clear();
            // Locks the same list the service's handler locks, since requests are handled on
            // another thread.
            lock (Server.Program.Reports) Server.Program.Reports.Clear();
            settings.account_email = "jane@example.com";
            settings.reporter_email_address = "phishing@example.com";
            settings.reported_confirmation_msg = "Thanks";
        }

        private static MailItem Receive(string body)
        {
            var mail = new MailItem { Subject = "Urgent", Body = body, SenderEmailAddress = "bad@examp1e.net" };
            Session.Inbox.Add(mail);
            return mail;
        }

        private static void Select(params object[] items)
        {
            Outlook.ActiveExplorer().Selection = new Selection(items);
        }

        // Clicks a ribbon button and closes each message box it shows, returning their captions.
        private static List<string> Click(Microsoft.Office.Tools.Ribbon.RibbonButton button)
        {
            var captions = new List<string>();
            // This timer ticks through the message loop that a modal box runs, so it can close
            // boxes while PerformClick is still waiting on them.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        captions.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                button.PerformClick();
            }
            return captions;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Checks at most 200 times, 50 ms apart, which is about 10 seconds; the final assert
            // turns a timeout into a failure.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        private static bool Reported(string key)
        {
            // Entries begin with the key and a space, so a key that is only a prefix of a logged
            // one does not match.
            lock (Server.Program.Reports) return Server.Program.Reports.Any(r => r.StartsWith(key + " "));
        }

        /// <summary>
        /// Expects one Success box and one forward, FW: Urgent, sent from the account address to
        /// the reporter and then to each non-test address in list order, with the original
        /// attached; the original goes to Deleted Items only when autoDelete is true.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReportNowForwardsTheMessageAndLogsItsKey(bool autoDelete)
        {
            settings.automatic_email_delete = autoDelete;
            settings.inbox_addon_non_test_emails = "[\"security@example.com\",\"it@example.com\"]";
            // The key is followed by &x=1, and Reported needs the logged key to equal LinkKey, so
            // the text after the key must not be sent.
            var original = Receive("Reset it: https://examp1e.net/r?k=" + LinkKey + "&x=1");
            Select(original);

            Assert.Equal(new[] { "Success" }, Click(Ribbon.btnReportPhishing));

            WaitFor(() => Reported(LinkKey));
            var sent = Assert.Single(Session.SentItems);
            Assert.Equal("FW: Urgent", sent.Subject);
            Assert.Equal("jane@example.com", sent.SendUsingAccount.SmtpAddress);
            Assert.Equal(new[] { "phishing@example.com", "security@example.com", "it@example.com" }, sent.Recipients.Select(r => r.Address));
            Assert.Same(original, sent.Attachments[1].Source);
            Assert.Equal(!autoDelete, Session.Inbox.Contains(original));
            Assert.Equal(autoDelete, Session.DeletedItems.Contains(original));
        }

        /// <summary>
        /// Each image, frame or sound file name gives the text after its underscore, so
        /// phlogo_x7Kq2.png gives x7Kq2; in the last case the key runs straight into more text, and
        /// only LinkKey is expected.
        /// </summary>
        [Theory]
        [InlineData("<img src=\"https://examp1e.net/phlogo_x7Kq2.png\">", "x7Kq2")]
        [InlineData("<iframe src=\"https://examp1e.net/phiframe_x7Kq2.html\">", "x7Kq2")]
        [InlineData("<bgsound src=\"https://examp1e.net/phbgsound_x7Kq2.wav\">", "x7Kq2")]
        [InlineData("https://examp1e.net/r?k=" + LinkKey + "more", LinkKey)]
        public void ActionIdRulesGiveTheKeyTheServiceReceives(string body, string key)
        {
            Select(Receive(body));

            Assert.Equal(new[] { "Success" }, Click(Ribbon.btnReportPhishing));
            WaitFor(() => Reported(key));
        }

        [Fact]
        public void HarmlessMistakesShowAnErrorAndSendNothing()
        {
            // Each of the cases below must show one Error box: an empty reporter address, an empty
            // selection, a selection with no mail, and a current user whose address type is X400.
            var mail = Receive("Hello");
            Select(mail);
            settings.reporter_email_address = "";
            Assert.Equal(new[] { "Error" }, Click(Ribbon.btnReportPhishing));

            settings.reporter_email_address = "phishing@example.com";
            Select();
            Assert.Equal(new[] { "Error" }, Click(Ribbon.btnReportPhishing));
            Select("a calendar item");
            Assert.Equal(new[] { "Error" }, Click(Ribbon.btnReportPhishing));

            Session.CurrentUser.AddressEntry.Type = "X400";
            Select(mail);
            Assert.Equal(new[] { "Error" }, Click(Ribbon.btnReportPhishing));
            Assert.Empty(Session.SentItems);

            // With EX, the message in a mixed selection is still forwarded while the non-mail item
            // gives Error, so exactly one sent item appears.
            Session.CurrentUser.AddressEntry.Type = "EX";
            Select("a calendar item", mail);
            Assert.Equal(new[] { "Error" }, Click(Ribbon.btnReportPhishing));
            Assert.Single(Session.SentItems);
        }

        [Theory]
        [InlineData("jane@example.com", 17, "Thank you for reporting this message.", "2027-06-30", true)]
        [InlineData("sam@example.org", 23, "", "2100-01-01", false)]
        public void RibbonLoadStoresTheAccountOfTheOutlookAddresses(string address, int accountId, string confirmation, string paidThrough, bool autoDelete)
        {
            // The first account is expected to match no service account, so the lookup has to move
            // on to the second address.
            Session.Accounts.Clear();
            Session.Accounts.Add(new Account { SmtpAddress = "someone@elsewhere.test" });
            Session.Accounts.Add(new Account { SmtpAddress = address });
            settings.account_email = "";
            settings.reporter_email_address = "";
            // The flag starts at the opposite of the expected value, so WaitFor succeeds only
            // after the refresh that Load starts has written it.
            settings.automatic_email_delete = !autoDelete;

            Ribbon.PerformLoad();

            WaitFor(() => settings.automatic_email_delete == autoDelete);
            var timer = (System.Timers.Timer)typeof(Ribbon1).GetField("aTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(timer.Enabled);
            Assert.Equal(accountId, settings.account_id);
            Assert.Equal(address, settings.account_email);
            Assert.EndsWith("@" + address.Split('@')[1], settings.reporter_email_address);
            Assert.Equal(confirmation, settings.reported_confirmation_msg);
            Assert.Contains(autoDelete ? "security@example.com" : "[]", settings.inbox_addon_non_test_emails);
            // The second row expects 2100-01-01, the value stored when the service's paid_through
            // is empty.
            Assert.Equal(DateTime.Parse(paidThrough), settings.paid_through);
        }

        [Fact]
        public void TenMinuteRefreshStoresSettingsChangedOnTheService()
        {
            // Edits the service's data in place; the handler reads the same object, so the next
            // request sees the change.
            var account = Server.Program.Data["accounts"][0];
            account["company"] = "Renamed Ltd";
            account["inbox_addon_confirmation"] = "Reported, thanks.";
            settings.account_id = 17;
            var onTimedEvent = typeof(Ribbon1).GetMethod("OnTimedEvent", BindingFlags.NonPublic | BindingFlags.Static);

            // With sync off only the confirmation is taken, so company keeps its reset default,
            // the empty string.
            settings.sync_settings_with_account = false;
            onTimedEvent.Invoke(null, new object[] { null, null });
            Assert.Equal("Reported, thanks.", settings.reported_confirmation_msg);
            Assert.Equal("", settings.company);

            settings.sync_settings_with_account = true;
            onTimedEvent.Invoke(null, new object[] { null, null });
            // The service data is restored before the asserts, so a failed assert can't leave
            // later tests seeing the renamed company.
            account["company"] = "Example Ltd";
            account["inbox_addon_confirmation"] = "Thank you for reporting this message.";
            Assert.Equal("Renamed Ltd", settings.company);
            Assert.True(settings.automatic_email_delete);
        }

        [Fact]
        public void SettingsSavesTheChangedFields()
        {
            // The form must open without a modal box, or the timer in Click would close it before
            // its fields are set.
            Click(Ribbon.btnSettings);
            Ribbon._settingsForm.txtReporterEmail.Text = "soc@example.com";
            Ribbon._settingsForm.chkAutoDelete.Checked = true;
            Ribbon._settingsForm.btnSave.PerformClick();

            Assert.Null(Ribbon._settingsForm);
            // Reload discards in-memory values and reads the stored ones, so these asserts prove
            // that Save wrote to storage.
            settings.Reload();
            Assert.Equal("soc@example.com", settings.reporter_email_address);
            Assert.True(settings.automatic_email_delete);
        }

        [Theory]
        [InlineData("btnNeedHelp", "_helpForm")]
        [InlineData("bntAbout", "_aboutForm")]
        public void WindowOpensAndANewOneOpensAfterItIsClosed(string button, string window)
        {
            // The buttons are private instance fields and the windows are public fields, both
            // looked up by the names in the data.
            var ribbonButton = (Microsoft.Office.Tools.Ribbon.RibbonButton)typeof(Ribbon1).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ribbon);
            var field = typeof(Ribbon1).GetField(window);

            Click(ribbonButton);
            var first = (Form)field.GetValue(Ribbon);
            Assert.True(first.Visible);
            first.Close();
            Assert.Null(field.GetValue(Ribbon));

            Click(ribbonButton);
            // A second click must build a new window rather than reuse the closed one.
            Assert.NotSame(first, field.GetValue(Ribbon));
            ((Form)field.GetValue(Ribbon)).Close();
        }
    }
}
