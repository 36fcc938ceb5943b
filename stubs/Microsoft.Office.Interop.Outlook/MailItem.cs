// Stand-in for Outlook: a mail, its attachments, and Send, which writes an .eml file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Net = System.Net.Mail;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A new mail. Send writes it as an .eml file (random name) into the Outbox subfolder of
    /// the mailbox folder; the body is always sent as UTF-8 HTML.
    /// </summary>
    public class MailItem
    {
        private readonly NameSpace session;

        internal MailItem(NameSpace session)
        {
            this.session = session;
        }

        public Account SendUsingAccount { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string HTMLBody { get; set; }
        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;
        public bool ReadReceiptRequested { get; set; }
        public OlImportance Importance { get; set; } = OlImportance.olImportanceNormal;
        public Attachments Attachments { get; } = new Attachments();

        /// <summary>Throws if there is no sending account or To holds no valid address.</summary>
        public void Send()
        {
            Account account = SendUsingAccount ?? session.Accounts.Cast<Account>().FirstOrDefault();
            if (account == null)
            {
                throw new InvalidOperationException("No account to send from.");
            }
            string outbox = Path.GetFullPath(Path.Combine(session.Directory, "Outbox"));
            Directory.CreateDirectory(outbox);

            using (var message = new Net.MailMessage())
            using (var client = new Net.SmtpClient())
            {
                message.From = new Net.MailAddress(account.SmtpAddress);
                // Outlook separates recipients with ";", System.Net.Mail with ",".
                message.To.Add((To ?? "").Replace(';', ','));
                message.Subject = Subject ?? "";
                message.SubjectEncoding = Encoding.UTF8;
                message.HeadersEncoding = Encoding.UTF8;
                message.Priority = Importance == OlImportance.olImportanceHigh ? Net.MailPriority.High
                    : Importance == OlImportance.olImportanceLow ? Net.MailPriority.Low : Net.MailPriority.Normal;
                if (ReadReceiptRequested)
                {
                    message.Headers.Add("Disposition-Notification-To", "<" + account.SmtpAddress + ">");
                }

                // Parts with a Content-ID go with the HTML (multipart/related), so cid: links show them.
                var html = Net.AlternateView.CreateAlternateViewFromString(HTMLBody ?? "", Encoding.UTF8, "text/html");
                message.AlternateViews.Add(html);
                foreach (Attachment a in Attachments.List)
                {
                    var stream = new MemoryStream(a.Content);
                    if (string.IsNullOrEmpty(a.ContentId))
                    {
                        var part = new Net.Attachment(stream, a.FileName, MediaType(a.FileName));
                        part.NameEncoding = Encoding.UTF8;
                        part.ContentDisposition.FileName = a.FileName;
                        message.Attachments.Add(part);
                    }
                    else
                    {
                        var part = new Net.LinkedResource(stream, MediaType(a.FileName)) { ContentId = a.ContentId };
                        part.ContentType.Name = a.FileName;
                        html.LinkedResources.Add(part);
                    }
                }

                client.DeliveryMethod = Net.SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = outbox;
                client.Send(message);
            }
        }

        private static string MediaType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                default: return "application/octet-stream";
            }
        }
    }

    public class Attachments
    {
        internal List<Attachment> List { get; } = new List<Attachment>();

        public int Count => List.Count;

        /// <summary>
        /// Adds a file. Like Outlook, the file is copied at once, so it may change or be deleted
        /// afterwards. Type, Position and DisplayName are ignored; the part is named after the file.
        /// </summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            string path = Source as string;
            if (path == null)
            {
                throw new ArgumentException("Source must be a file path.", nameof(Source));
            }
            var attachment = new Attachment(Path.GetFileName(path), File.ReadAllBytes(path));
            List.Add(attachment);
            return attachment;
        }
    }

    public class Attachment
    {
        internal Attachment(string fileName, byte[] content)
        {
            FileName = fileName;
            Content = content;
            PropertyAccessor = new PropertyAccessor(this);
        }

        public string FileName { get; }
        public PropertyAccessor PropertyAccessor { get; }
        internal byte[] Content { get; }
        internal string ContentId { get; set; }
    }

    /// <summary>Knows only the attachment content-ID property (PR_ATTACH_CONTENT_ID).</summary>
    public class PropertyAccessor
    {
        private const string ContentIdTag = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";
        private readonly Attachment attachment;

        internal PropertyAccessor(Attachment attachment)
        {
            this.attachment = attachment;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            if (!string.Equals(SchemaName, ContentIdTag, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Unknown property: " + SchemaName);
            }
            attachment.ContentId = Convert.ToString(Value);
        }
    }
}
