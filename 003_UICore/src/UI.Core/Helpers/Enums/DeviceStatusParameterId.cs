namespace UI.Core.Helpers.Enums
{
    /// <summary>
    /// Underlying type is short, so values above 0x7FFF do not fit.
    /// </summary>
    public enum DeviceStatusParameterId : short
    {
        // Sent status transfer protocol features.
        StatusTransferProtocolFeatures = 0x0310,
    }
}
