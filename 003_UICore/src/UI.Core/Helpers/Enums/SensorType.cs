/*
 * Sensor kinds; LlsFuel is 0 and DallasTemperature is 1.
 */
namespace UI.Core.Helpers.Enums
{
    public enum SensorType
    {
        LlsFuel = 0,
        DallasTemperature = 1
    }
}
