/*
 * Declares the asynchronous operations a device connection offers: connecting, configuration read
 * and store, status queries, keyword and SIM PIN security, Bluetooth and BLE control, log,
 * accelerometer and dump capture, and file transfer. Every task-returning call takes a
 * CancellationToken and reports success or failure through a Result, many also carrying a value.
 * Calls without a target string act on no named port, while Connect, Disconnect,
 * GetDeviceInfoFromPort, SimPinOperation, the second GetKeywordStatus and GetUnlockCode name it.
 * Uploading is two-step: the FileUploadInfo returned by a notify call is what
 * HandleFileDataSending then needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SerialPortWrapper;
using Teltonika.Firmware;
using Teltonika.Functional;
using UI.Core.Communication.ConnectionManagers;
using UI.Core.Communication.DeviceExceptionalFeatures;
using UI.Core.Communication.Models;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;
using UI.Core.Conventions;
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Interfaces
{
    public interface IConnectionManager
    {
        /// <summary>
        /// Awaits a LinkGuard; the token can cancel the wait.
        /// </summary>
        Task<LinkGuard> LockAsync(CancellationToken cancellationToken);

        Task<Result> Connect(string target, CancellationToken cancellationToken);

        Task<Result<DeviceInfo>> GetDeviceInfo(CancellationToken cancellationToken);

        /// <summary>
        /// Same result type as GetDeviceInfo, but the target to query is passed explicitly.
        /// </summary>
        Task<Result<DeviceInfo>> GetDeviceInfoFromPort(string target, CancellationToken cancellationToken);

        Task<Result> Disconnect(string target, CancellationToken cancellationToken);

        Task<Result<List<ResponseValue>>> ReadConfiguration(CancellationToken cancellationToken);

        /// <summary>
        /// Entries are keyed by integer id with untyped values; deviceFeatures exposes
        /// per-link-type timeout tables, one of them named for storing configuration.
        /// </summary>
        Task<Result> StoreConfiguration(Dictionary<int, object> propertyEntries, IDeviceFeatures deviceFeatures, CancellationToken cancellationToken);

        Task<Result> ResetToDefault(CancellationToken token);

        Task<Result<List<ResponseValue>>> GetInternalDeviceStatus(CancellationToken cancellationToken);

        /// <summary>
        /// The group argument is a flag set, so groups combine: DeviceInfo | GsmInfo is 1 | 4 = 5,
        /// and All covers the low 16 bits.
        /// </summary>
        Task<Result<List<ResponseValue>>> GetExtendedDeviceStatus(ExtendedStatusDataGroups extendedStatusDataGroup, CancellationToken cancellationToken);

        Task<Result<List<ResponseValue>>> GetIoDeviceStatus(CancellationToken cancellationToken);

        Task<Result<List<ResponseValue>>> GetObdDeviceStatus(CancellationToken cancellationToken);

        Task<Result<List<ResponseValue>>> GetLvcanDeviceStatus(CancellationToken cancellationToken);

        Task<Result> ResetSentData(CancellationToken cancellationToken);

        Task<Result> ResetReceivedData(CancellationToken token);

        Task<Result> ResetSentSms(CancellationToken token);

        Task<Result> ResetReceivedSms(CancellationToken token);

        /// <summary>
        /// operationCode selects one of the five SimPinOperationCode actions, from disabling PIN
        /// protection to toggling the active SIM.
        /// </summary>
        Task<Result<SimOperationInfo>> SimPinOperation(
            string port,
            SimPinOperationCode operationCode,
            string currentPin,
            string newPin,
            CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> SetKeyword(string keyword, string keywordRepeat, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> EnterKeyword(string keyword, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> GetKeywordStatus(CancellationToken cancellationToken);

        /// <summary>
        /// Overload naming the target and adding a disableLog switch that the parameterless form
        /// lacks.
        /// </summary>
        Task<Result<KeywordInfo>> GetKeywordStatus(string target, bool disableLog, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> RemoveKeyword(CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> ChangeKeyword(string oldKeyword, string newKeyword, CancellationToken cancellationToken);

        Task<Result<string>> GetUnlockCode(string target, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> UnlockDevice(string code, CancellationToken cancellationToken);

        /// <summary>
        /// The cancellation token precedes the CanDeleteRecords flag here, so positional callers
        /// must keep that order.
        /// </summary>
        Task<Result> ReadRecords(string imei, FileInfo fileInfo, CancellationToken token, bool CanDeleteRecords);

        Task<Result> FormatMicroSd(IDeviceFeatures deviceFeatures, CancellationToken cancellationToken);

        Task<Result<List<CertificateInDeviceInfo>>> ListExistingCertificateFiles(CancellationToken cancellationToken);

        /// <summary>
        /// SensorType is fully qualified and chooses between fuel and temperature sensors; the ids
        /// come back as raw bytes.
        /// </summary>
        Task<Result<byte[]>> GetSenorsIds(Helpers.Enums.SensorType sensorType, CancellationToken cancellationToken);

        /// <summary>
        /// The Bluetooth calls through ClearPairedByAddress all return BluetoothControlInfo; their
        /// names match the BtScan, BtPair and BtCtrl operation codes.
        /// </summary>
        Task<Result<BluetoothControlInfo>> EnableDiscoverable(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> StartScan(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> StopScan(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> GetScanState(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> GetDiscoveredList(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> GetPairedList(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> StartPairing(string address, CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> GetPairingStatus(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> EnterPin(string pin, CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> ClearAllPairedList(CancellationToken cancellationToken);

        Task<Result<BluetoothControlInfo>> ClearPairedByAddress(string address, CancellationToken cancellationToken);

        /// <summary>
        /// The two Update methods return nothing and take no token; one receives a Version, the
        /// other a StatusProtocolFeatures flag set.
        /// </summary>
        void UpdateProtocolVersion(Version protocolVersion);

        void UpdateStatusProtocolFeatures(StatusProtocolFeatures statusProtocolFeatures);

        Task<Result<List<ResponseValue>>> DiscoverBleDevices(CancellationToken cancellationToken);

        /// <summary>
        /// The BLE address is passed as raw bytes, unlike the string addresses of the Bluetooth
        /// pairing calls.
        /// </summary>
        Task<Result<List<ResponseValue>>> GetBleServices(byte[] address, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a capture timeout and returns the collected text in a StringBuilder.
        /// </summary>
        Task<Result<StringBuilder>> CaptureLog(TimeSpan logCaptureTimeout, CancellationToken cancellationToken);

        /// <summary>
        /// The capture time is a plain int; UploadAccData later takes an IMEI and a log directory
        /// and returns a list of AccResult.
        /// </summary>
        Task<Result> StartCaptureAcc(int accCaptureTime, CancellationToken cancellationToken);

        Task<Result> StopCaptureAcc(CancellationToken cancellationToken);

        Task<Result<List<AccResult>>> UploadAccData(string imei, string logDir, CancellationToken cancellationToken);

        Task<Result> ToggleOnDout(int id, CancellationToken cancellationToken);

        Task<Result> ToggleOffDout(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the FileUploadInfo that HandleFileDataSending needs with the file bytes;
        /// NotifyDeviceWithUploadingFile additionally names the path inside the device.
        /// </summary>
        Task<Result<FileUploadInfo>> NotifyDeviceWithUploading(string filePath, CancellationToken cancellationToken);

        Task<Result> HandleFileDataSending(byte[] fileBytes, FileUploadInfo uploadInfo, CancellationToken cancellationToken);

        Task<Result<DownloadItem>> DownloadFileFromPath(
            string filePath,
            CancellationToken cancellationToken,
            bool shouldReceiveAdditionalResponses = false);

        Task<Result> DeleteFilesFromDevice(string path, CancellationToken cancellationToken);

        /// <summary>
        /// The dump calls: GetDumpFilesStructure, CaptureDump for a given chunk index, and
        /// SendDownloadCompletedAck carrying a success flag.
        /// </summary>
        Task<Result<FileDumpStructure>> GetDumpFilesStructure(CancellationToken cancellationToken);

        Task<Result<DownloadChunk>> CaptureDump(int missingChunk, CancellationToken cancellationToken);

        Task<Result> SendDownloadCompletedAck(bool isSuccess, CancellationToken cancellationToken);

        Task<Result> Reboot(CancellationToken cancellationToken);

        Task<Result<ICollection<ulong>>> GetLogInIds(CancellationToken cancellationToken);

        Task<Result<UartBootModeStatusType>> GetUartBootModeStatus(CancellationToken cancellationToken);

        Task<Result<FileUploadInfo>> NotifyDeviceWithUploadingFile(string filePath, string filePathInDevice, CancellationToken cancellationToken);

        Task<Result<DeviceFileInfo>> RequestFileInfo(string filePath, CancellationToken cancellationToken);

        Task<Result<List<ushort>>> GetLvCanProgramNumbers(CancellationToken token);

        /// <summary>
        /// Executes <see cref="AdvancedCommand"/> command for a <see cref="TstLock"/>
        /// with a dynamic <see cref="AdvancedCommand.CommandId"/>
        /// </summary>
        Task<Result> ExecuteLockCommand(TstLock tstLock, CommandId commandId, CancellationToken cancellationToken);

        Task<Result> CheckTsmConnection(CancellationToken cancellationToken);

        Task<Result> UnlockSimCard(string lockCode, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a DeviceStatusParameterId, whose only member is StatusTransferProtocolFeatures.
        /// </summary>
        Task<Result<AdvancedResponse>> GetSingleParameterData(Helpers.Enums.DeviceStatusParameterId parameterId, CancellationToken cancellationToken);

        Task<Result<AdvancedResponse>> GetIccidBindStatus(CancellationToken cancellationToken);

        /// <summary>
        /// BindIccid and UnlockIccid here take a timeoutOverride int, which the ISecurity versions
        /// do not.
        /// </summary>
        Task<Result<AdvancedResponse>> BindIccid(string activationCode, int timeoutOverride, CancellationToken cancellationToken);

        Task<Result<AdvancedResponse>> UnlockIccid(string activationCode, int timeoutOverride, CancellationToken cancellationToken);
        /// <summary>
        /// The token comes first and StatusTransferArgs second, the reverse of the order used
        /// elsewhere in this interface.
        /// </summary>
        Task<Result<string>> ExecuteDynamicCommand(CancellationToken cancellationToken, StatusTransferArgs args);
        Task<Result> ExitBlueNrgTranspMode(CancellationToken cancellationToken);
    }
}
