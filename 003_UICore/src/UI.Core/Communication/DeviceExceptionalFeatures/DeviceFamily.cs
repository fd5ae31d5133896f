/*
 * Device family codes; Undefined is 0, so it is the enum's default value.
 */
namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public enum DeviceFamily
    {
        Undefined = 0,
        FMB = 1,
        FMX64 = 2,
        TAT = 3,
    }
}
