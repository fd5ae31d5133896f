/*
 * Pairs a path on the device with a download parameter value. Both are fixed at construction and
 * read-only afterwards.
 */
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    public class CertificateInDeviceInfo
    {
        public string Path { get; private set; }

        public FileManagementRequestParameterDownloadValue Type { get; private set; }

        public CertificateInDeviceInfo(string path, FileManagementRequestParameterDownloadValue type)
        {
            Path = path;
            Type = type;
        }
    }
}
