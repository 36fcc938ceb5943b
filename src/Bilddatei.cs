namespace PersonalOfficeMailer
{
    /// <summary>
    /// A picture of the mail text that is sent as an inline attachment: its file and the content
    /// id that the HTML body refers to as "cid:".
    /// </summary>
    public class Bilddatei
    {
        public string Dateiname;
        public string ContentID;
    }
}
