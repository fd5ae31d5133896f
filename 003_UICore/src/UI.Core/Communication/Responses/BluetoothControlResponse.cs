/*
 * Parses a "<BTCMDRES>" reply line into the BluetoothControlInfo subtype that matches its cmd and
 * subcmd fields. Each rejected line returns a null BluetoothControlInfo, which is converted
 * implicitly to the Maybe return type.
 */
using System;
using System.Linq;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses
{
    public static class BluetoothControlResponse
    {
        public static Maybe<BluetoothControlInfo> GetResponseValues(Response responseBase)
        {
            if (!responseBase.Text.StartsWith("<BTCMDRES>"))
                return (BluetoothControlInfo)null;

            // Removes the tag and carriage returns, then splits on commas while keeping empty
            // fields, so every field stays at a fixed position.
            var values = responseBase.Text.Replace("<BTCMDRES>", "").Replace("\r", "").Split(new[] { "," }, StringSplitOptions.None);
            if (values.Length < 3)
                return (BluetoothControlInfo)null;
            if (!int.TryParse(values[0], out int cmd))
                return (BluetoothControlInfo)null;

            if (!int.TryParse(values[1], out int subcmd))
                return (BluetoothControlInfo)null;

            if (cmd == 0 && subcmd == 2) // scan state
                return new BluetoothControlInfoScanState(cmd, subcmd, string.Equals(values[2], "1", StringComparison.Ordinal));
            else if (cmd == 2 && subcmd == 0)
            {
                if (!int.TryParse(values[2], out int state))
                    return (BluetoothControlInfo)null;
                return new BluetoothControlInfoPairingState(cmd, subcmd, state);
            }
            else if (cmd == 1 && (subcmd == 0 || subcmd == 1)) // list
                if (values.Length > 3)
                {
                    var item = new BluetoothControlInfoDevList(cmd, subcmd);
                    // Reads address/name pairs starting at fields 3 and 4, taking at most ten
                    // pairs. The check i*2 < Length keeps the name index in range. For example,
                    // "1,0,2,A1,Phone,000000000000,X" adds A1 as Phone, skips the all-zero address
                    // and stops.
                    for (int i = 2; i < 12 && i * 2 < values.Length; ++i)
                    {
                        var addr = values[i * 2 - 1];
                        if (addr.All(x => x == '0')) //BTAddr == 000000000000
                            continue;
                        var name = string.IsNullOrEmpty(values[i * 2]) ? addr : values[i * 2];
                        item.List.Add(addr, name);
                    }
                    return item;
                }

            // Reached for every other cmd/subcmd pair, and for a list reply with only three
            // fields. Success is true only when field 2 is exactly "1".
            return new BluetoothControlInfoDefault(cmd, subcmd, string.Equals(values[2], "1", StringComparison.Ordinal));
        }
    }
}
