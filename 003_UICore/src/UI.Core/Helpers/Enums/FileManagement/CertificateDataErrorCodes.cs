/*
 * One-byte result codes of certificate data transfers in file management.
 */
namespace UI.Core.Helpers.Enums.FileManagement
{
    public enum CertificateDataErrorCodes : byte
    {
        Ok = 0x00,
        Ack = 0x01,
        Nack = 0x02,
        DataError = 0x03
    }
}
