/*
 * Combines every device-facing operation into one contract. This covers discovering a device on a
 * port, connecting and disconnecting, reading, storing and resetting configuration, firmware
 * updates, reading records, rebooting, transferring files, lock commands and dynamic commands.
 * Every member is asynchronous, accepts a CancellationToken and reports its outcome through Result
 * or FirmwareUpdateResult.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Firmware;
using Teltonika.Functional;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Communication;
using UI.Core.Communication.Models;
using UI.Core.Helpers.Enums;
using SerialPortWrapper;
using AdvancedCommand = UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core
{
    /// <summary>
    /// IDeviceInfo already extends the other five listed interfaces, so naming them again here adds
    /// no members.
    /// </summary>
    public interface ICommunication : IDeviceInfo, ISecurity, IInternalStatus, IBluetoothDiscoverable, ICapture, IToggle
    {
        Task<Result<DeviceInfo>> OnGetDeviceInfoFromPort(string port, ConnectionType connectionType, CancellationToken cancellationToken);
        /// <summary>
        /// By default the connection runs its initialization; passing true for ignoreInitialization
        /// requests that the initialization be skipped.
        /// </summary>
        Task<Result> OnConnectAsyncCommand(CancellationToken cancellationToken, bool ignoreInitialization = false);
        Task<Result> OnDisconnectAsyncCommand(CancellationToken cancellationToken);
        Task<Result<List<ResponseValue>>> OnReadConfigurationAsyncCommand(CancellationToken cancellationToken);
        Task<Result> OnStoreConfigurationAsyncCommand(Dictionary<int, object> trackItems, CancellationToken cancellationToken);
        /// <summary>
        /// The type is named in full from global:: because the bare name Configuration would bind
        /// to the top-level namespace of that name rather than to the imported XmlModels type. The
        /// configuration arrives still wrapped in its Result.
        /// </summary>
        Task<Result> OnStoreConfigurationToFileAsyncCommand(Result<global::Configuration.Generator.Shared.XmlModels.Configuration> configurationResult, string filePath, CancellationToken cancellationToken);
        Task<Result> OnResetToDefaultAsyncCommand(CancellationToken token);
        Task<FirmwareUpdateResult> UpdateFirmware(FirmwareConfiguration configuration, CancellationToken cancellationToken);
        /// <summary>
        /// The canDeleteRecords flag comes after the token, so it has no default and every caller
        /// must pass it.
        /// </summary>
        Task<Result> OnReadRecordsAsyncCommand(FileInfo fileInfo, CancellationToken cancellationToken, bool canDeleteRecords);
        Task<Result> OnRebootAsyncCommand(CancellationToken cancellationToken);
        Task<Result<ICollection<ulong>>> GetLoginIds(CancellationToken cancellationToken);
        Task<Result> DownloadFileFromDevice(string fileToSavePath, string fileInDevicePath, CancellationToken cancellationToken);
        Task<Result> UploadFileToDevice(string fileToUploadPath, string fileInDevicePath, CancellationToken cancellationToken);
        Task<Result<DeviceFileInfo>> RequestFileInfo(string fileInDevicePath, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the lock target together with the specific lock command id to send for it.
        /// </summary>
        Task<Result> ExecuteLockCommand(TstLock tstLock, AdvancedCommand.CommandId commandId, CancellationToken cancellationToken);
        Task<Result<string>> OnExecuteDynamicCommand(CancellationToken cancellationToken, StatusTransferArgs args);
        Task<Result> OnEscapeTranspMode(CancellationToken cancellationToken);
    }
}
