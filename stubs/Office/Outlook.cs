// Stand-in for Outlook's object model, which can't be had here: one session per process, kept in
// memory, with an Inbox, Sent Items and Deleted Items that the host fills and shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem }

    public enum OlAttachmentType { olByValue = 1 }

    public class Application
    {
        private static readonly NameSpace session = new NameSpace();
        private static readonly Explorer explorer = new Explorer();

        public NameSpace Session { get { return session; } }
        public Explorer ActiveExplorer() { return explorer; }
        public object CreateItem(OlItemType itemType) { return new MailItem(); }
    }

    public class NameSpace
    {
        public Accounts Accounts { get; } = new Accounts();
        public Recipient CurrentUser { get; } = new Recipient();
        public BindingList<MailItem> Inbox { get; } = new BindingList<MailItem>();
        public BindingList<MailItem> SentItems { get; } = new BindingList<MailItem>();
        public BindingList<MailItem> DeletedItems { get; } = new BindingList<MailItem>();
    }

    public class Accounts : List<Account> { }

    public class Account
    {
        public string SmtpAddress { get; set; }
    }

    public class AddressEntry
    {
        public string Type { get; set; } = "SMTP";
    }

    public class Recipient
    {
        public string Address { get; set; }
        public AddressEntry AddressEntry { get; } = new AddressEntry();
    }

    public class Recipients : List<Recipient>
    {
        public Recipient Add(string address)
        {
            var recipient = new Recipient { Address = address };
            Add(recipient);
            return recipient;
        }

        /// <summary>
        /// Here an address resolves when it contains "@"; Outlook instead looks each recipient up
        /// in its address books.
        /// </summary>
        public bool ResolveAll() { return this.All(r => r.Address.Contains("@")); }
    }

    public class Attachment
    {
        public object Source { get; set; }
        public string FileName { get; set; }

        public void SaveAsFile(string path)
        {
            if (Source is string file) File.Copy(file, path, true);
            else File.WriteAllText(path, ((MailItem)Source).Body);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> items = new List<Attachment>();

        public int Count { get { return items.Count; } }
        public Attachment this[int index] { get { return items[index - 1]; } }

        public Attachment Add(object source, object type, object position, object displayName)
        {
            var name = source is MailItem mail ? mail.Subject + ".msg" : Path.GetFileName((string)source);
            var attachment = new Attachment { Source = source, FileName = name };
            items.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class MailItem
    {
        public string Subject { get; set; } = "";
        public string Body { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        public string SenderEmailAddress { get; set; }
        public string SenderName { get; set; }
        public DateTime SentOn { get; set; }
        public string To { get; set; }
        public Recipients Recipients { get; } = new Recipients();
        public Attachments Attachments { get; } = new Attachments();
        public Account SendUsingAccount { get; set; }

        /// <summary>
        /// Here the item goes straight into Sent Items; Outlook queues it in the Outbox and moves
        /// it to Sent Items after sending.
        /// </summary>
        public void Send()
        {
            SentOn = DateTime.Now;
            To = string.Join("; ", Recipients.Select(r => r.Address));
            new Application().Session.SentItems.Add(this);
        }

        public void Delete()
        {
            var session = new Application().Session;
            session.Inbox.Remove(this);
            session.SentItems.Remove(this);
            session.DeletedItems.Add(this);
        }

        /// <summary>
        /// The body is empty here; Outlook opens the item in its own window.
        /// </summary>
        public void Display(object modal) { }
    }

    public class Explorer
    {
        /// <summary>
        /// Settable here, unlike in Outlook, where it is read-only and follows what the user
        /// selects.
        /// </summary>
        public Selection Selection { get; set; } = new Selection(new object[0]);
    }

    public class Inspector { }

    public class Selection : IEnumerable
    {
        private readonly List<object> items;

        public Selection(IEnumerable items) { this.items = items.Cast<object>().ToList(); }

        public object this[int index] { get { return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}
