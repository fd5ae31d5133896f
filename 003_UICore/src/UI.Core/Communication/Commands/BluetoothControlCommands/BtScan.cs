/*
 * Bluetooth scan operation codes; StopScan is 0, so it is the default.
 */
namespace UI.Core.Communication.Commands.BluetoothControlCommands
{
    public enum BtScan
    {
        StopScan = 0,
        StartScan = 1,
        GetScanState = 2,
        EnableDiscoverable = 3
    }
}
