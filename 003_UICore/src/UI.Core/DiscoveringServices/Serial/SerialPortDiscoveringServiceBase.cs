/*
 * Finds serial port names for the discovery loop by asking WMI for Plug and Play entities of one
 * device class whose DeviceID starts with one of a fixed list of USB hardware prefixes. Each port
 * name is read from the entity's caption. The work runs through TaskEx.Run. If any WMI step
 * throws, the names gathered so far are merged with the names SerialPort.GetPortNames returns.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using SerialPortWrapper;
using UI.Core.DiscoveringServices.Events;
using UI.Core.EventMessenger;

namespace UI.Core.DiscoveringServices.Serial
{
    public sealed class SerialPortDiscoveringServiceBase : DiscoveringServiceBase
    {
        private const string DefaultClassGuid = "{4d36e978-e325-11ce-bfc1-08002be10318}";

        private readonly List<string> _searchPatterns = new()
        {
            @"USB\\VID_0E8D&PID_0023&MI_00",
            @"USB\\VID_0483&PID_5740",
            @"USB\\VID_1FC9&PID_0094",
            @"USB\\VID_0483&PID_5702&MI_00",
            @"USB\\VID_1D12&PID_0200",
        };

        public SerialPortDiscoveringServiceBase()
            : base(ConnectionType.SerialPort)
        {
        }

        protected override Task<HashSet<string>> DiscoverDeviceListCore(CancellationToken cancellationToken)
        {
            return TaskEx.Run(DiscoverSerialPorts, cancellationToken);
        }

        private HashSet<string> DiscoverSerialPorts()
        {
            // Case-insensitive, so a port reported as both COM7 and com7 is counted once.
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // query all serial ports
                foreach (string pattern in _searchPatterns)
                {
                    // One query per prefix; the trailing % in LIKE matches any DeviceID that
                    // begins with the pattern.
                    string hardwareQuery = $"SELECT * FROM Win32_PnPEntity WHERE ClassGuid='{DefaultClassGuid}' AND DeviceID LIKE '{pattern}%'";
                    using (var query = new ManagementObjectSearcher(scope: "root\\CIMV2", queryString: hardwareQuery))
                    {
                        foreach (ManagementObject entity in query.Get().Cast<ManagementObject>())
                        {
                            string caption = entity["Caption"].ToString();

                            // Takes the text inside the last pair of brackets. For the caption
                            // 'Port (COM7)', '(' is at 5 and ')' at 10, so Substring(6, 4) gives
                            // COM7. A caption without both brackets, or with ')' before '(', adds
                            // nothing.
                            int startIndex = caption.LastIndexOf('(');
                            int endIndex = caption.LastIndexOf(')');
                            if (startIndex >= 0 && endIndex >= 0 && endIndex >= startIndex)
                            {
                                string portName = caption.Substring(startIndex + 1, endIndex - startIndex - 1);
                                result.Add(portName);
                            }
                        }
                    }
                }
                // On success the GetPortNames step below is skipped, so only ports that match the
                // listed prefixes are reported.
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to get OS ports", ex);
            }

            try
            {
                result.UnionWith(SerialPort.GetPortNames());
            }
            catch (Exception ex)
            {
                Log.Error("Failed to get Serial ports", ex);
            }

            return result;
        }
    }
}
