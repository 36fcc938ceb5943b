// Stand-in for Outlook: folders, their items, contacts and distribution lists.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public class MAPIFolder
    {
        internal MAPIFolder(NameSpace session)
        {
            Items = new Items(session);
        }

        public Items Items { get; }
    }

    /// <summary>The items of a folder; Add creates a new mail, which is not kept in the folder.</summary>
    public class Items : IEnumerable
    {
        private readonly NameSpace session;

        internal Items(NameSpace session)
        {
            this.session = session;
        }

        internal List<object> List { get; } = new List<object>();

        public object Add(object Type)
        {
            return new MailItem(session);
        }

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>
    /// A contact; each property comes from the attribute of the same name. A whole address that
    /// is not given is made from its parts: the street, then postal code and city.
    /// </summary>
    public class ContactItem
    {
        internal ContactItem(XElement e)
        {
            foreach (PropertyInfo p in typeof(ContactItem).GetProperties())
            {
                p.SetValue(this, NameSpace.Attr(e, p.Name));
            }
            if (HomeAddress == "")
            {
                HomeAddress = Lines(HomeAddressStreet, HomeAddressPostalCode + " " + HomeAddressCity);
            }
            if (BusinessAddress == "")
            {
                BusinessAddress = Lines(BusinessAddressStreet, BusinessAddressPostalCode + " " + BusinessAddressCity);
            }
        }

        private static string Lines(params string[] lines)
        {
            return string.Join("\r\n", lines.Select(l => l.Trim()).Where(l => l != ""));
        }

        public string Title { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddress { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddress { get; set; }
    }

    /// <summary>A distribution list: a name and member addresses.</summary>
    public class DistListItem
    {
        private readonly List<Recipient> members;

        internal DistListItem(XElement e)
        {
            DLName = NameSpace.Attr(e, "DLName");
            members = e.Elements("Member").Select(m => new Recipient(NameSpace.Attr(m, "Address"))).ToList();
        }

        public string DLName { get; }

        public int MemberCount => members.Count;

        /// <summary>Members are numbered from 1.</summary>
        public Recipient GetMember(int Index) => members[Index - 1];
    }

    public class Recipient
    {
        internal Recipient(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }
}
