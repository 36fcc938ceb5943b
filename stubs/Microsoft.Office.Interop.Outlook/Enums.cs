// Stand-in for Outlook: the enumerations the program uses.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderContacts, olFolderOutbox }

    public enum OlItemType { olMailItem }

    public enum OlBodyFormat { olFormatHTML }

    public enum OlImportance { olImportanceLow, olImportanceNormal, olImportanceHigh }

    public enum OlAttachmentType { olByValue, olEmbeddeditem }
}
