/*
 * One-byte values naming which certificate or key an upload carries.
 */
namespace UI.Core.Helpers.Enums.FileManagement
{
    public enum FileManagementRequestParameterUploadValue : byte
    {
        RootCertificate = 0x02,
        DeviceCertificate = 0x03,
        DevicePrivateKey = 0x04
    }
}
