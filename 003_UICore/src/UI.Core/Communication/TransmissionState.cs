namespace UI.Core.Communication
{
    /// <summary>
    /// Records transmission state. The connection manager sends the first name of each pair, the command executor reads the second.
    /// Counting (records read so far, while the device reads them) has no reader; nothing counts corrupted records.
    /// </summary>
    public enum TransmissionState
    {
        Started,
        Start = Started,
        TotalCount,
        TotalRecordsCount = TotalCount,
        Counting,
        CorruptedRecordsCount,
        Transferred,
        ValidRecords = Transferred,
        Finished,
        End = Finished
    }
}
