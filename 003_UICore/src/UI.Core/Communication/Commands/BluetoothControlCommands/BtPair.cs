/*
 * Operation codes for Bluetooth pairing status, pairing by address and PIN entry.
 */
namespace UI.Core.Communication.Commands.BluetoothControlCommands
{
    public enum BtPair
    {
        GetPairingStatus = 0,
        StartPairingByAddress = 1,
        EnterPin = 2
    }
}
