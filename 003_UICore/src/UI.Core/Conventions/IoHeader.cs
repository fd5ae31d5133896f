/*
 * Column headers for I/O settings, each with a DescriptionAttribute caption from
 * System.ComponentModel; values 0 to 9 run in the listed order.
 */
using System.ComponentModel;

namespace UI.Core.Conventions
{
    public enum IoHeader
    {
        [Description("Input name")]
        InputName = 0,
        [Description("Units")]
        Units = 1,
        [Description("Priority")]
        Priority = 2,
        [Description("Low level")]
        LowLevel = 3,
        [Description("High level")]
        HighLevel = 4,
        [Description("Event only")]
        EventOnly = 5,
        [Description("Operand")]
        Operand = 6,
        [Description("Avg const")]
        AvgConst = 7,
        [Description("Send SMS to")]
        SendSmsTo = 8,
        [Description("SMS Text")]
        SmsText = 9
    }
}
