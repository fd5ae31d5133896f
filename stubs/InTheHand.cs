// Stand-in for the library 32feet.NET (InTheHand.Net, not served here). This machine has no Bluetooth radio:
// BluetoothRadio reports that Bluetooth is not supported, and a discovery runs for the usual inquiry time and
// finds nothing.
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly ulong _address;

        public BluetoothAddress(ulong address)
        {
            _address = address;
        }

        public override string ToString() => _address.ToString("X12");
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothRadio
    {
        public static bool IsSupported => false;
    }

    public enum ServiceClass
    {
        None = 0
    }

    public sealed class ClassOfDevice
    {
        public ServiceClass Service { get; set; }
    }
}

namespace InTheHand.Net.Sockets
{
    using InTheHand.Net.Bluetooth;

    public sealed class BluetoothDeviceInfo
    {
        public bool Authenticated { get; set; }

        public ClassOfDevice ClassOfDevice { get; set; } = new ClassOfDevice();

        public BluetoothAddress DeviceAddress { get; set; }

        public DateTime LastSeen { get; set; }
    }

    public sealed class DiscoverDevicesEventArgs : AsyncCompletedEventArgs
    {
        public DiscoverDevicesEventArgs(BluetoothDeviceInfo[] devices, object userState)
            : base(null, false, userState)
        {
            Devices = devices;
        }

        public BluetoothDeviceInfo[] Devices { get; }
    }

    public class BluetoothComponent : Component
    {
        private static readonly TimeSpan InquiryLength = TimeSpan.FromSeconds(10.24);

        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesProgress;

        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesComplete;

        // Without a radio the inquiry hears no device: it ends after the inquiry time with an empty list.
        public void DiscoverDevicesAsync(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly, object state)
        {
            Task.Delay(InquiryLength).ContinueWith(_ =>
                DiscoverDevicesComplete?.Invoke(this, new DiscoverDevicesEventArgs(new BluetoothDeviceInfo[0], state)));
        }
    }
}
