namespace BrileVan
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Windows.Forms;
    using Microsoft.Office.Tools.Ribbon;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Runtime.CompilerServices;
    using System.IO;
    using System.Timers;

    public partial class Ribbon1 : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnReportPhishing;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnNeedHelp;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton bntAbout;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSettings;

        public Ribbon1()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ribbon1));
            this.group1 = this.Factory.CreateRibbonGroup();
            this.tab1 = this.Factory.CreateRibbonTab();
            this.btnReportPhishing = this.Factory.CreateRibbonButton();
            this.btnNeedHelp = this.Factory.CreateRibbonButton();
            this.bntAbout = this.Factory.CreateRibbonButton();
            this.btnSettings = this.Factory.CreateRibbonButton();
            this.group1.SuspendLayout();
            this.tab1.SuspendLayout();
            this.SuspendLayout();
            // 
            // group1
            // 
            this.group1.Items.Add(this.btnReportPhishing);
            this.group1.Items.Add(this.btnNeedHelp);
            this.group1.Items.Add(this.bntAbout);
            this.group1.Items.Add(this.btnSettings);
            this.group1.Label = "Report Phishing";
            this.group1.Name = "group1";
            // 
            // tab1
            // 
            this.tab1.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tab1.ControlId.OfficeId = "TabMail";
            this.tab1.Groups.Add(this.group1);
            this.tab1.Label = "TabMail";
            this.tab1.Name = "tab1";
            this.tab1.Position = this.Factory.RibbonPosition.AfterOfficeId("TabReadMessage");
            // 
            // btnReportPhishing
            // 
            this.btnReportPhishing.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnReportPhishing.Image = ((System.Drawing.Image)(resources.GetObject("btnReportPhishing.Image")));
            this.btnReportPhishing.Label = "Report Now";
            this.btnReportPhishing.Name = "btnReportPhishing";
            this.btnReportPhishing.ShowImage = true;
            this.btnReportPhishing.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnReportPhishing_Click);
            // 
            // btnNeedHelp
            // 
            this.btnNeedHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnNeedHelp.Image")));
            this.btnNeedHelp.Label = "Need Help?";
            this.btnNeedHelp.Name = "btnNeedHelp";
            this.btnNeedHelp.ShowImage = true;
            this.btnNeedHelp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnNeedHelp_Click);
            // 
            // bntAbout
            // 
            this.bntAbout.Image = ((System.Drawing.Image)(resources.GetObject("bntAbout.Image")));
            this.bntAbout.Label = "About";
            this.bntAbout.Name = "bntAbout";
            this.bntAbout.ShowImage = true;
            this.bntAbout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.bntAbout_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnSettings.Image")));
            this.btnSettings.Label = "Settings";
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.ShowImage = true;
            this.btnSettings.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSettings_Click);
            // 
            // Ribbon1
            // 
            this.Name = "Ribbon1";
            this.RibbonType = "Microsoft.Outlook.Explorer";
            this.Tabs.Add(this.tab1);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.Ribbon1_Load);
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.ResumeLayout(false);
        }

        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {
            int accountID = 0;
            SetSettingsTimer();

            try
            {
                accountID = Properties.Settings.Default.account_id;
                var reporter_email_address = Properties.Settings.Default.reporter_email_address;
            }
            catch (Exception r)
            {
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.Save();
            }
            if (accountID == 0 || Properties.Settings.Default.sync_settings_with_account )
            {
                try
                {
                    List<String> ToEmails = new List<String>();
                    var sourceApplication = new Microsoft.Office.Interop.Outlook.Application();
                    var olNameSpace = sourceApplication.Session;
                    var olAccounts = olNameSpace.Accounts;
                    foreach (Microsoft.Office.Interop.Outlook.Account item in olAccounts)
                    {
                        ToEmails.Add(item.SmtpAddress);
                    }

                    CyvaZaApi.getAccountIDFromEmails(ToEmails).ContinueWith(r =>
                    {
                        var accountIDResponse = r.Result;

                        string inboxaddon_nontest_emails = accountIDResponse?["inbox_addon_non_test_emails"]?.ToString() ?? "";
                        Properties.Settings.Default.inbox_addon_non_test_emails = inboxaddon_nontest_emails;

                        if (!String.IsNullOrEmpty(accountIDResponse?["account_id"]?.ToString()))
                        {
                            Properties.Settings.Default.account_id = int.Parse(accountIDResponse["account_id"].ToString());
                        }
                        else
                        {
                            Properties.Settings.Default.account_id = 0;
                        }
                        if (String.IsNullOrEmpty(Properties.Settings.Default.account_email))
                        {
                            Properties.Settings.Default.account_email = accountIDResponse?["email"]?.ToString() ?? "";
                        }

                        Properties.Settings.Default.Save();
                        accountID = Properties.Settings.Default.account_id;

                        try
                        {
                            if(accountIDResponse == null)
                            {
                                accountIDResponse = new JObject();
                                accountIDResponse.Add("company", "");
                                accountIDResponse.Add("paid_through", "");
                                accountIDResponse.Add("reporter_email_address", "");
                                accountIDResponse.Add("inbox_addon_delete", "1");
                                accountIDResponse.Add("inbox_addon_confirmation", "Thank You");
                            }

                            String company = accountIDResponse["company"].ToString();
                            String paid_through = accountIDResponse["paid_through"].ToString();
                            Properties.Settings.Default.reported_confirmation_msg = accountIDResponse["inbox_addon_confirmation"].ToString();
                            DateTime date;
                            if (paid_through.Equals(""))
                            {
                                //No plan, no paid through date, set date really high.
                                date = new DateTime(2100, 1, 1);
                            }
                            else
                            {
                                date = DateTime.Parse(paid_through);
                            }

                            if (Properties.Settings.Default.sync_settings_with_account)
                            {
                                Properties.Settings.Default.paid_through = date;
                                Properties.Settings.Default.company = company;

                                var reporter_email_address = accountIDResponse["reporter_email_address"].ToString();
                                Properties.Settings.Default.reporter_email_address = reporter_email_address;

                                var auto_delete = accountIDResponse["inbox_addon_delete"].ToString();
                                if (!String.IsNullOrEmpty(auto_delete))
                                {
                                    if (auto_delete == "1")
                                    {
                                        Properties.Settings.Default.automatic_email_delete = true;
                                    }
                                    else if (auto_delete == "0")
                                    {
                                        Properties.Settings.Default.automatic_email_delete = false;
                                    }
                                }
                            }
                        }
                        catch (Exception t)
                        {
                        }
                    });
                }
                catch (Exception q)
                {
                }
            }
        }


        static private System.Timers.Timer aTimer;
        static private void SetSettingsTimer()
        {
            // Create a timer with a ten minute interval.
            aTimer = new System.Timers.Timer(600000);

            // Hook up the Elapsed event for the timer.
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            try
            {
                var accountID = Properties.Settings.Default.account_id;
                var reporter_email_address = Properties.Settings.Default.reporter_email_address;
                SettingsUtils.UpdateSettings(accountID);
            }
            catch (Exception x)
            {
            }
        }

        private void btnReportPhishing_Click(object sender, RibbonControlEventArgs e)
        {
            reportEmail();
        }

        public Settings _settingsForm;
        public Help _helpForm;
        public About _aboutForm;

        protected Microsoft.Office.Interop.Outlook.Application App;

        private void reportEmail()
        {
            string confirmationMessage = Properties.Settings.Default.reported_confirmation_msg;
            string bodyMessage = "";
            string successOrError = "success";
            if (Properties.Settings.Default.reporter_email_address != "")
            {  
                var selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                Microsoft.Office.Interop.Outlook.MailItem objRawMail = null;
                bool selectionMade = false;
                foreach (var item in selection)
                {
                    if (item is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        selectionMade = true;
                        objRawMail = (Microsoft.Office.Interop.Outlook.MailItem)item;

                        string mailBody = objRawMail.Body;
                        string strActionID = "";
                        
                        Microsoft.Office.Interop.Outlook.MailItem mail;
                        Microsoft.Office.Interop.Outlook.AddressEntry sender;

                        
                        if (mailBody.Contains("?k=") || mailBody.Contains("phlogo_") || mailBody.Contains("phiframe_") || mailBody.Contains("phbgsound_"))
                        {
                            try
                            {
                                string strTemp = "";
                                if (strActionID.Equals("") && mailBody.Contains("phlogo_"))
                                {
                                    strTemp = mailBody.Substring(mailBody.IndexOf("phlogo_") + 7);
                                    strActionID = strTemp.Split('.')[0];
                                }
                                if (strActionID.Equals("") && mailBody.Contains("phiframe_"))
                                {
                                    strTemp = mailBody.Substring(mailBody.IndexOf("phiframe_") + 9);
                                    strActionID = strTemp.Split('.')[0];
                                }
                                if (strActionID.Equals("") && mailBody.Contains("phbgsound_"))
                                {
                                    strTemp = mailBody.Substring(mailBody.IndexOf("phbgsound_") + 10);
                                    strActionID = strTemp.Split('.')[0];
                                }
                                if (strActionID.Equals("") && mailBody.Contains("?k="))
                                {
                                    strTemp = mailBody.Substring(mailBody.IndexOf("?k=") + 3);
                                    strActionID = strTemp.Substring(0, Math.Min(40, strTemp.Length));
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Exception (line 209) has been caught: " + ex.Message, "TEST", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            //action id has been obtained
                            if (!strActionID.Equals(""))
                            {
                                string localIP = GetLocalIPAddress();
                                if (localIP == null) localIP = "";

                                CyvaZaApi.logReportAction(strActionID, localIP).ContinueWith(r =>
                                {
                                    var logReportActionResult = r.Result;
                                    try
                                    {
                                        if (String.IsNullOrEmpty(logReportActionResult["success"].ToString()) ||
                                            !logReportActionResult["success"].ToString().Equals("true"))
                                        {
                                            MessageBox.Show("There was a problem reporting the message: " + logReportActionResult["error_message"]?.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                    catch (Exception t)
                                    {
                                        MessageBox.Show("There was an error: " + t.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                });
                            }
                        }
                        mail = Globals.ThisAddIn.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;
                        mail.Subject = "FW: " + objRawMail.Subject;
                        sender = Globals.ThisAddIn.Application.Session.CurrentUser.AddressEntry;
                        if (sender.Type == "SMTP" || sender.Type == "EX")
                        {
                            mail.Recipients.Add(Properties.Settings.Default.reporter_email_address);

                            if (Properties.Settings.Default.inbox_addon_non_test_emails.Length > 0 && Properties.Settings.Default.inbox_addon_non_test_emails.Contains('@'))
                            {
                                string[] clean = Properties.Settings.Default.inbox_addon_non_test_emails.Replace("[", "").Replace("]", "").Replace("\\", "").Replace("\"", "").Split(',');
                                foreach (string nonTestEmail in clean)
                                {
                                    if (nonTestEmail.Contains('@'))
                                    {
                                        mail.Recipients.Add(nonTestEmail);
                                    }
                                }
                            }

                            mail.Recipients.ResolveAll();

                            mail.Attachments.Add(objRawMail,
                Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, Type.Missing, Type.Missing);
                            mail.Body = objRawMail.Body;
                            Microsoft.Office.Interop.Outlook.Account account = GetAccountForEmailAddress((new Microsoft.Office.Interop.Outlook.Application()), Properties.Settings.Default.account_email);
                            mail.SendUsingAccount = account;
                            mail.Send();
                            if (Properties.Settings.Default.automatic_email_delete)
                            {
                                bodyMessage += "Success: " + objRawMail.SenderEmailAddress + " - " + objRawMail.Subject + "\n";
                                objRawMail.Delete();
                            }
                            else
                            {
                                bodyMessage += "Success: " + objRawMail.SenderEmailAddress + " - " + objRawMail.Subject + "\n";
                            }
                        }
                        else
                        {
                            successOrError = "error";
                            bodyMessage += "Error: An issue occured while forwarding suspected phishing email " + objRawMail.SenderEmailAddress + " - " + objRawMail.Subject + "\n";
                        }
                    }
                    else
                    {
                        successOrError = "error";
                        bodyMessage += "Error: The selected message is not reportable. \n";
                    }
                }
                if (!selectionMade)
                {
                    MessageBox.Show("Please select a message to report.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (!confirmationMessage.Trim().Equals("") && successOrError.Equals("error"))
                {
                    MessageBox.Show(confirmationMessage +"\n" + bodyMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if(confirmationMessage.Trim().Equals("") && successOrError.Equals("error"))
                {
                    MessageBox.Show("An error occurred with one or more of the reported emails: \n" + bodyMessage, "Error",
                                      MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (!confirmationMessage.Trim().Equals("") && !successOrError.Equals("error"))
                {
                    MessageBox.Show(confirmationMessage + "\n" + bodyMessage, "Success",
                                      MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (confirmationMessage.Trim().Equals("") && !successOrError.Equals("error"))
                {
                    MessageBox.Show("The following emails were reported: \n" + bodyMessage, "Success",
                                      MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("Please enter a reporter email address.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public static Microsoft.Office.Interop.Outlook.Account GetAccountForEmailAddress(Microsoft.Office.Interop.Outlook.Application application, string smtpAddress)
        {

            // Loop over the Accounts collection of the current Outlook session.
            Microsoft.Office.Interop.Outlook.Accounts accounts = application.Session.Accounts;
            Microsoft.Office.Interop.Outlook.Account lastAccount = null;
            foreach (Microsoft.Office.Interop.Outlook.Account account in accounts)
            {
                // When the email address matches, return the account.
                if (account.SmtpAddress.ToLower() == smtpAddress.ToLower())
                {
                    return account;
                }
                lastAccount = account;
            }

            // If no match is found, return the last account. 
            return lastAccount;
        }

        public static string GetLocalIPAddress()
        {
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private void ForwardSelectedMessage()
        {
            try
            {


                Microsoft.Office.Interop.Outlook.MailItem newMail = (Microsoft.Office.Interop.Outlook.MailItem)Globals.ThisAddIn.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                Microsoft.Office.Interop.Outlook.MailItem olMail = (Microsoft.Office.Interop.Outlook.MailItem)(Globals.ThisAddIn.Application.ActiveExplorer().Selection[1]);

                if (olMail != null && newMail != null)
                {
                    newMail.Subject = "FW: " + olMail.Subject;

                    // create the attachments
                    int lngBefore = olMail.Attachments.Count;

                    if (lngBefore > 0)
                    {
                        for (int iCtr = 1; iCtr <= lngBefore; iCtr++)
                        {
                            string strTempDir = System.IO.Path.GetTempPath();

                            if (!System.IO.Directory.Exists(strTempDir + "~test"))
                                System.IO.Directory.CreateDirectory(strTempDir + "~test");

                            string strAttachDir = System.IO.Path.GetFullPath(strTempDir + "~test");
                            string strFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(strAttachDir, System.IO.Path.GetFileName(olMail.Attachments[iCtr].FileName)));
                            if (!strFile.StartsWith(strAttachDir.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                                continue;

                            olMail.Attachments[iCtr].SaveAsFile(strFile);

                            string strDisplayName = "Attachment";
                            int intPosition = 1;
                            int intAttachType = 5;
                            newMail.Attachments.Add(strFile, intAttachType, intPosition, strDisplayName);
                        }
                    }

                    string strBody = "<p><br><br>-----Original Message-----<br>";
                    strBody += "From: " + olMail.SenderName + "<br>";
                    strBody += "Sent: " + olMail.SentOn + "<br>";
                    strBody += "To: " + olMail.To + "<br>";
                    strBody += "Subject: " + olMail.Subject + "<br><br>";

                    newMail.HTMLBody = strBody + GetTrimmedBodyText(olMail.HTMLBody);

                    newMail.Display(false);
                }                
            }
            catch (Exception ex)
            {
                if(ex.Message.ToLower().StartsWith("unable to cast com object"))
                {
                    MessageBox.Show("This is not a valid message and it can not be sent." , "RenleVia - Error" , MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("ForwardSelectedMessage - " + ex.Message , "RenleVia - Error" , MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private string GetTrimmedBodyText(string strHTMLBody)
        {
            string strNewRawHTMLBody = strHTMLBody;

            int pLocation = 0;
            int pImgLocation = 0;

            pLocation = strHTMLBody.IndexOf("<img", pLocation);
            while ((pLocation > 0))
            {
                string strImgTag = strHTMLBody.Substring(pLocation);
                string strCompleteImgTag = strImgTag.Substring(0, strImgTag.IndexOf(">") + 1);
                string newImgTag = strCompleteImgTag.Replace("cid:" , "");

                pImgLocation = 0;
                pImgLocation = newImgTag.IndexOf("@");
                while (pImgLocation > 0)
                {
                    string badImgCode = newImgTag.Substring(newImgTag.IndexOf("@"),18);
                    newImgTag = newImgTag.Replace(badImgCode , "");
                    pImgLocation = newImgTag.IndexOf("@");
                }
                strNewRawHTMLBody = strNewRawHTMLBody.Replace(strCompleteImgTag , newImgTag);
                pLocation = strHTMLBody.IndexOf("<img", pLocation + 1);
            }

            return strNewRawHTMLBody;
        }

        public void unsetSettings()
        {
            _settingsForm = null;
        }

        private void btnSettings_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (_settingsForm == null) _settingsForm = new Settings();
                _settingsForm.Show();
            }
            catch
            {
            }
        }
        public void unsetHelp()
        {
            _helpForm = null;
        }

        private void btnNeedHelp_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (_helpForm == null) _helpForm = new Help();
                _helpForm.Show();
            }
            catch { }
        }

        public void unsetAbout()
        {
            _aboutForm = null;
        }

        private void bntAbout_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (_aboutForm == null) _aboutForm = new About();
                _aboutForm.Show();
            }
            catch { }
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
        {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector); }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
        {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer); }
        }

        internal Ribbon1 Ribbon1
        {
            get { return this.GetRibbon<Ribbon1>(); }
        }
    }
}
