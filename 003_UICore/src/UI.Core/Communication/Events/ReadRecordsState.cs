/*
 * Record-reading stages and count kinds; Error is 0, so it is the default value.
 */
namespace UI.Core.Communication.Events
{
    public enum ReadRecordsState
    {
        Error = 0,
        Initializing = 1,
        Transmiting = 2,
        TransmittionEnd = 3,
        TotalRecordsCount = 4,
        CorruptedRecordsCount = 5,
        ValidRecordsCount = 6
    }
}
