/*
 * Event arguments that bundle a detected device's port name, its DeviceInfo and the ConnectionType
 * it was found on. The constructor sets all three and none can be changed afterwards.
 */
using System;
using SerialPortWrapper;

namespace UI.Core.Communication.Events
{
    public class DeviceDetectedEventArgs : EventArgs
    {
        public string Port { get; private set; }

        public DeviceInfo DeviceInfo { get; private set; }
        
        public ConnectionType ConnectionType { get; private set; }

        public DeviceDetectedEventArgs(string port,DeviceInfo deviceInfo, ConnectionType connectionType)
        {
            Port = port;
            DeviceInfo = deviceInfo;
            ConnectionType = connectionType;
        }
    }
}
