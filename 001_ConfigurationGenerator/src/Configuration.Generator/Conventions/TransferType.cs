/*
 * Direction of a file transfer. None, which is zero, is the unset default.
 */
namespace Configuration.Generator.Conventions
{
    public enum TransferType
    {
        None = 0,
        Upload,
        Download
    }
}
