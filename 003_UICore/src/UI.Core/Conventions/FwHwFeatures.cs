/*
 * Feature indexes rather than flags: values 0 to 10 run consecutively, then BlueNrgSupported jumps
 * to 14, leaving 11 to 13 unnamed.
 */
namespace UI.Core.Conventions
{
    public enum FwHwFeatures
    {
        BleFunctionality = 0,
        OneWireTemperatureSensorsIds = 1,
        PassengerListSupported = 2,
        LoginListSupported = 3,
        TlsSupported = 4,
        BatterySupportedDevice = 5,
        CallFunctionalitySupported = 6,
        Accelerometer8GSupported = 7,
        Accelerometer16GSupported = 8,
        AutoApnSupport = 9,
        SerialFwUpdateDisabled = 10,
        BlueNrgSupported = 14
    }
}
