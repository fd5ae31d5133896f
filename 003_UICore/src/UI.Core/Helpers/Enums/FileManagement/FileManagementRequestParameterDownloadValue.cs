/*
 * One-byte values naming which certificate or key a download asks for.
 */
namespace UI.Core.Helpers.Enums.FileManagement
{
    public enum FileManagementRequestParameterDownloadValue : byte
    {
        RootCertificate = 0x02,
        DeviceCertificate = 0x03,
        DevicePrivateKey = 0x04
    }
}
