/*
 * Builds ASCII Bluetooth control requests of the form ":cfg_btcmd:group,subcommand[,parameter]"
 * ended by a carriage return, where the overload chosen by the enum fixes the group: 0 for BtScan,
 * 1 for BtCtrl, 2 for BtPair. An empty parameter is treated like null and left out, and
 * sub-commands that need a value throw ArgumentNullException when it is missing.
 */
using System;
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.BluetoothControlCommands
{
    public sealed class BluetoothControlCommand : ICommand
    {
        private readonly byte[] _bytes;

        public byte[] Bytes => _bytes;

        private BluetoothControlCommand(byte[] bytes)
        {
            _bytes = bytes;
        }

        /// <summary>
        /// EnableDiscoverable is the only scan sub-command that requires a parameter; a sub-command
        /// with value 3 and parameter "60" yields ":cfg_btcmd:0,3,60\r".
        /// </summary>
        public static BluetoothControlCommand Create(BtScan subcmd, string parameter = null)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                if (subcmd == BtScan.EnableDiscoverable)
                {
                    throw new ArgumentNullException(nameof(parameter), "Value can't be null");
                }
                return new BluetoothControlCommand(Encoding.ASCII.GetBytes($":cfg_btcmd:0,{(int)subcmd}\r"));
            }

            return new BluetoothControlCommand(Encoding.ASCII.GetBytes($":cfg_btcmd:0,{(int)subcmd},{parameter}\r"));
        }

        /// <summary>
        /// A non-empty parameter is appended for any sub-command; only ClearPairedByAddress is
        /// rejected when the parameter is null or empty.
        /// </summary>
        public static BluetoothControlCommand Create(BtCtrl subcmd, string parameter = null)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                return new BluetoothControlCommand(Encoding.ASCII.GetBytes($":cfg_btcmd:1,{(int)subcmd},{parameter}\r"));
            }

            if (subcmd == BtCtrl.ClearPairedByAddress)
            {
                throw new ArgumentNullException(nameof(parameter), "Value can't be null");
            }

            return new BluetoothControlCommand(Encoding.ASCII.GetBytes($":cfg_btcmd:1,{(int)subcmd}\r"));
        }

        /// <summary>
        /// StartPairingByAddress and EnterPin both throw when the parameter is null or empty; other
        /// pairing sub-commands are sent with only group 2 and their numeric value.
        /// </summary>
        public static BluetoothControlCommand Create(BtPair subcmd, string parameter = null)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                return new BluetoothControlCommand(Encoding.ASCII.GetBytes($":cfg_btcmd:2,{(int)subcmd},{parameter}\r"));
            }

            if (subcmd == BtPair.StartPairingByAddress)
            {
                throw new ArgumentNullException(nameof(parameter), "Value can't be null");
            }

            if (subcmd == BtPair.EnterPin)
            {
                throw new ArgumentNullException(nameof(parameter), "Value can't be null");
            }

            return new BluetoothControlCommand(Encoding.ASCII.GetBytes($":cfg_btcmd:2,{(int)subcmd}\r"));
        }
    }
}
