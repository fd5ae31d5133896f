/*
 * Maps Path, AllowDelete, TransferType and Label attributes; AllowDelete stays a string, so no
 * boolean parsing happens here.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class FileTransfer : MasterItem
    {
        [XmlAttribute]
        public string Path { get; set; }
        [XmlAttribute]
        public string AllowDelete { get; set; }
        [XmlAttribute]
        public string TransferType { get; set; }
        [XmlAttribute]
        public string Label { get; set; }
    }
}
