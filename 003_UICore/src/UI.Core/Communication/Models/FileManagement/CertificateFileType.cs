/*
 * Internal description of one certificate file kind: header and footer strings, a file extension
 * and the upload parameter value it maps to. Only Extension can be changed after construction.
 */
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    internal class CertificateFileType
    {
        public string Header { get; private set; }

        public string Footer { get; private set; }

        public string Extension { get; set; }

        public FileManagementRequestParameterUploadValue Type { get; private set; }

        public CertificateFileType(string header, string footer, string extension, FileManagementRequestParameterUploadValue type)
        {
            Header = header;
            Footer = footer;
            Extension = extension;
            Type = type;
        }
    }
}
