/*
 * Declares reading device information and unlocking the SIM card with a code, and inherits the
 * same five interfaces that ICommunication lists.
 */
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.Communication;

namespace UI.Core
{
    public interface IDeviceInfo : ISecurity, IInternalStatus, IBluetoothDiscoverable, ICapture, IToggle
    {

        Task<Result<DeviceInfo>> OnGetDeviceInfo(CancellationToken cancellationToken);
        Task<Result> UnlockSimCardCommand(string lockCode, CancellationToken cancellation);
    }
}
