// Stand-in for Outlook: the application and its session, read from a mailbox folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Opens the mailbox folder named by OUTLOOK_STANDIN_DIR (default
    /// LocalApplicationData/OutlookStandIn). Its mailbox.xml lists accounts, contacts and
    /// distribution lists; without the file the mailbox is empty.
    /// </summary>
    public class Application
    {
        public Application()
        {
            string dir = Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OutlookStandIn");
            }
            Session = new NameSpace(dir);
        }

        public NameSpace Session { get; }

        /// <summary>Only "MAPI" exists, as in Outlook.</summary>
        public NameSpace GetNamespace(string Type)
        {
            if (Type != "MAPI")
            {
                throw new ArgumentException("Unknown namespace: " + Type);
            }
            return Session;
        }
    }

    /// <summary>The MAPI session: accounts and the two default folders.</summary>
    public class NameSpace
    {
        private readonly MAPIFolder contacts;
        private readonly MAPIFolder outbox;

        internal NameSpace(string dir)
        {
            Directory = dir;
            contacts = new MAPIFolder(this);
            outbox = new MAPIFolder(this);
            var accounts = new List<Account>();
            string file = Path.Combine(dir, "mailbox.xml");
            if (File.Exists(file))
            {
                foreach (XElement e in XDocument.Load(file).Root.Elements())
                {
                    switch (e.Name.LocalName)
                    {
                        case "Account":
                            accounts.Add(new Account(Attr(e, "SmtpAddress")));
                            break;
                        case "Contact":
                            contacts.Items.List.Add(new ContactItem(e));
                            break;
                        case "DistList":
                            contacts.Items.List.Add(new DistListItem(e));
                            break;
                    }
                }
            }
            Accounts = new Accounts(accounts);
        }

        /// <summary>The mailbox folder; sent mails go to its Outbox subfolder.</summary>
        internal string Directory { get; }

        public Accounts Accounts { get; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return FolderType == OlDefaultFolders.olFolderContacts ? contacts : outbox;
        }

        /// <summary>An attribute's value, or "" when it is missing (Outlook's empty field).</summary>
        internal static string Attr(XElement e, string name)
        {
            return (string)e.Attribute(name) ?? "";
        }
    }

    public class Accounts : IEnumerable
    {
        private readonly List<Account> list;

        internal Accounts(List<Account> list)
        {
            this.list = list;
        }

        public int Count => list.Count;

        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Account
    {
        internal Account(string smtpAddress)
        {
            SmtpAddress = smtpAddress;
        }

        public string SmtpAddress { get; }
    }
}
