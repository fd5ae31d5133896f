// Stand-in for the maker's libraries Teltonika.Firmware (.Reader, .BlueNrg) and Teltonika.FirmwareUpdater (.Events)
// (not to be had here): the firmware image reader and the flasher that speaks the device's boot loader protocol.
// The image is read as it lies in its file; the boot loader protocol is not rebuilt, so asking the device for its
// boot loader information finds no device and flashing fails: a firmware update reports UpdateFailed.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Firmware.Reader;
using Teltonika.FirmwareUpdater.Events;

namespace Teltonika.Firmware
{
    public enum UartBootModeStatusType
    {
        Ok = 0,
        FotaRunning = 1,
        NoSdCard = 2,
        AnotherPortRunning = 3,
        NoFreeSpace = 4
    }

    public sealed class FirmwareConfiguration
    {
        public string FilePath { get; set; }

        public bool BlueNrg { get; set; }

        public bool SupportXimMinification { get; set; }

        public string IMEI { get; set; }
    }

    public sealed class FirmwareUpdateResult
    {
        public static FirmwareUpdateResult Ok() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult UpdateFailed() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult FotaRunning() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult NoSdCard() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult AnotherPortRunning() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult NoFreeSpace() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult InvalidFw() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult InvalidImei() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult Cancelled() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult FwNotMatch() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult FwUpdateNotAllowed() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult FwUpdateMustBeExtended() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult NotAcceptedVersion() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult NotAcceptedDeviceId() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult NotAcceptedSpecId() => new FirmwareUpdateResult();
        public static FirmwareUpdateResult NotAcceptedUnknown() => new FirmwareUpdateResult();
    }
}

namespace Teltonika.Firmware.Reader
{
    public sealed class FrameContainer
    {
        public FrameContainer(ArraySegment<byte> image, Version version)
        {
            Image = image;
            Version = version;
        }

        public ArraySegment<byte> Image { get; }

        public Version Version { get; }
    }

    public static class ContainerLoader
    {
        // The version is the one the image's file name carries ("FMB.Ver.03.27.07.Rev.00.xim"), if any.
        public static FrameContainer FromFile(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var match = Regex.Match(Path.GetFileName(path), @"\d+(\.\d+){1,3}");
            return new FrameContainer(new ArraySegment<byte>(bytes), match.Success ? new Version(match.Value) : new Version());
        }
    }

    public static class XimMinificator64
    {
        public static FrameContainer ExtractMinifiedContainer(FrameContainer container) => container;
    }

    public static class XimMinificator32
    {
        public static FrameContainer ExtractMinifiedContainer(FrameContainer container) => container;
    }
}

namespace Teltonika.Firmware.BlueNrg
{
    public sealed class BlueNrgValidator
    {
        private readonly byte[] _image;

        public BlueNrgValidator(byte[] image)
        {
            _image = image;
        }

        public bool ValidateFile() => _image != null && _image.Length > 0;

        public FrameContainer ExtractBlueNrgContainer(FrameContainer container) => container;
    }
}

namespace Teltonika.FirmwareUpdater
{
    public enum DeviceType
    {
        Usb
    }

    public sealed class Port
    {
        public Port(string address, DeviceType deviceType)
        {
            Address = address;
        }

        public string Address { get; }
    }

    public sealed class PortFactory
    {
        public static readonly PortFactory Default = new PortFactory();

        public Port Create(string address, DeviceType deviceType) => new Port(address, deviceType);
    }

    public sealed class Device
    {
        public string IMEI { get; set; }
    }

    public class DeviceNotConnectedException : Exception
    {
        public DeviceNotConnectedException(string message) : base(message)
        {
        }
    }

    public enum ValidateVersionError
    {
        Cancelled,
        InvalidIMEI,
        FWVersionNotMatch,
        FWVersionUpdateNotAllowed,
        FWVersionMustBeExtended,
        NotAcceptedFWVersion,
        NotAcceptedDeviceId,
        NotAcceptedSpecId,
        NotAcceptedUnknown
    }

    public class ValidateVersionException : Exception
    {
        public ValidateVersionException(ValidateVersionError error) : base(error.ToString())
        {
            Error = error;
        }

        public ValidateVersionError Error { get; }
    }

    public class FlashOperationFailedException : Exception
    {
        public FlashOperationFailedException(string message) : base(message)
        {
        }
    }

    public enum FlashType
    {
        RidNRg,
        BlueNRG
    }

    // The boot loader protocol is not rebuilt here: no device answers it.
    public static class DeviceInfoAsyncOperator
    {
        public static Task<Device> DeviceInfoAsync(Port port, CancellationToken ct = default(CancellationToken)) =>
            Task.FromException<Device>(new DeviceNotConnectedException($"No boot loader answers on {port.Address}"));
    }

    public static class ValidateVersionOperator
    {
        public static Task ValidateVersionAsync(Port port, Device device, FrameContainer container, CancellationToken ct = default(CancellationToken)) =>
            Task.CompletedTask;
    }

    public static class FlashAsyncOperator
    {
        public static Task FlashAsync(Port port, string path, FrameContainer container, FlashOperationEvents events, CancellationToken ct = default(CancellationToken), FlashType flashType = FlashType.RidNRg) =>
            Task.FromException(new FlashOperationFailedException($"No boot loader answers on {port.Address}"));
    }
}

namespace Teltonika.FirmwareUpdater.Events
{
    public enum FlashOperationState
    {
        Started,
        Negotiated,
        Flashing,
        Completed,
        Rebooting
    }

    public abstract class FlashOperationEventArgs : EventArgs
    {
        protected FlashOperationEventArgs(FlashOperationState state)
        {
            State = state;
        }

        public FlashOperationState State { get; }
    }

    public sealed class FlashOperationStartEventArgs : FlashOperationEventArgs
    {
        public FlashOperationStartEventArgs(FlashOperationState state) : base(state)
        {
        }
    }

    public sealed class FlashOperationCompletedEventArgs : FlashOperationEventArgs
    {
        public FlashOperationCompletedEventArgs(FlashOperationState state) : base(state)
        {
        }
    }

    public sealed class FlashOperationProgressEventArgs : FlashOperationEventArgs
    {
        public FlashOperationProgressEventArgs(int index, int count) : base(FlashOperationState.Flashing)
        {
            Index = index;
            Count = count;
        }

        public int Index { get; }

        public int Count { get; }
    }

    public sealed class FlashOperationEvents
    {
        public event EventHandler<FlashOperationEventArgs> Notification;
    }
}
