/*
 * Builds a view-model control that lets the user upload, download, inspect and delete one fixed
 * file on the connected device. The file's path on the device comes from a UI description. Each of
 * the four commands checks whether the device is offline and which protocol features it supports.
 * It then hands the work to the shared CommandExecutor and reports the outcome through messenger
 * notifications. A successful upload or delete re-runs the file-info request, so DeviceFileInfo
 * matches what is now on the device.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using Microsoft.Win32;
using NLog;
using UI.Core.Communication;
using UI.Core.Conventions;
using UI.Core.Device;
using UI.Core.Localization;
using WPF.Base;
using WPF.Base.Extras;

namespace UI.Core.Factory.Controls
{
    /// <summary>
    /// A control is built only through Create, which copies the transfer type and delete permission
    /// from the description after construction.
    /// </summary>
    public class FileTransferControl : ControlBase, ILocalizable
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly CommandExecutor _commandExecutor;
        /// <summary>
        /// Resolved once per instance, but ConfigurationType and StatusProtocolFeatures are read at
        /// the start of each command, so checks reflect the device state at the moment the user
        /// acts.
        /// </summary>
        private readonly CurrentDevice _currentDevice = ResourceLocator.GetInstance<CurrentDevice>();
        /// <summary>
        /// Taken from the device path and used in both file dialog filters, so the user can only
        /// pick local files of the same type.
        /// </summary>
        private readonly string _extension;
        private readonly string _fileInDevicePath;
        private readonly string _label;
        private bool _deleteAllowed;
        private DeviceFileInfo _deviceFileInfo;
        private TransferType _fileTransferType;
        /// <summary>
        /// Static, so it is shared by every instance rather than held per control.
        /// </summary>
        private static Func<ShowDialogArgs, string>? _showDialog;

        private FileTransferControl(string label, string path)
        {
            UploadCommand = new AsyncCommand(OnFileUpload);
            DownloadCommand = new AsyncCommand(OnFileDownload);
            FileInfoCommand = new AsyncCommand(OnGetFileInfo);
            DeleteCommand = new AsyncCommand(OnFileDelete);
            _commandExecutor = ResourceLocator.GetInstance<CommandExecutor>();
            _label = label;
            _fileInDevicePath = path;
            // Path.GetExtension keeps the leading dot, so "data.bin" gives ".bin" and the filter
            // becomes "Files (*.bin)|*.bin"; a path with no extension gives an empty string and
            // the filter "Files (*)|*".
            _extension = Path.GetExtension(_fileInDevicePath);
        }

        public TransferType FileTransferType
        {
            get => _fileTransferType;
            set => SetProperty(ref _fileTransferType, value);
        }

        public bool DeleteAllowed
        {
            get => _deleteAllowed;
            set => SetProperty(ref _deleteAllowed, value);
        }

        public DeviceFileInfo DeviceFileInfo
        {
            get => _deviceFileInfo;
            set => SetProperty(ref _deviceFileInfo, value);
        }

        public override ControlType ControlType => ControlType.FileTransfer;
        public AsyncCommand UploadCommand { get; }
        public AsyncCommand DownloadCommand { get; }

        public AsyncCommand FileInfoCommand { get; }

        public AsyncCommand DeleteCommand { get; }
        public string PropertyId { get; }
        /// <summary>
        /// The key is built from the label by lowercasing it and turning slashes and spaces into
        /// underscores; for example "Log File/Data" becomes "fileTransfer.log_file_data".
        /// </summary>
        public string LocalizationKey => $@"fileTransfer.{_label.ToLowerInvariant().Replace("/", "_").Replace(" ", "_")}";
        public string TooltipLocalizationKey => $@"{LocalizationKey}.tooltip";
        public string UnlocalizedValue { get; }
        public object[] Params { get; }
        public string ParameterGroupName { get; set; }

        /// <summary>
        /// Checks run in a fixed order: offline first, then the firmware feature, then the file
        /// picker. A failed check sends a failure notification and stops before any dialog opens.
        /// </summary>
        private async Task OnFileUpload(CancellationToken cancellationToken)
        {
            if (_currentDevice.ConfigurationType == ConfigurationType.Offline)
            {
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(localizationId: "connect_for_upload", defaultMessage: "Connect to device in order to perform file upload"));
                return;
            }

            if (!_currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.FileUploadByPathSupported))
            {
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(localizationId: "firmware_not_support_upload", defaultMessage: "Firmware does not support file upload"));
                return;
            }

            Log.Info("Will be uploading file to device");
            var openFileDialog = OpenFileDialogAdapter.Create(
                initialDirectory: Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                filter: $"Files (*{_extension})|*{_extension}",
                title: "Select file that will be uploaded to device");

            // When the user cancels the picker, the method returns without a notification.
            if (openFileDialog.ShowDialog() == false)
            {
                return;
            }

            // The cancellation token from the command is passed on so the transfer can be stopped
            // partway.
            var operationResult = await _commandExecutor.UploadFileToDevice(
                    fileToUploadPath: openFileDialog.FileName,
                    fileInDevicePath: _fileInDevicePath,
                    cancellationToken: cancellationToken);

            // On failure the executor's error text is both logged and shown to the user as is.
            if (operationResult.IsFailure)
            {
                Log.Error("Failed to upload file. " + operationResult.Error);
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(operationResult.Error));
            }
            else
            {
                Log.Info("Finished uploading file");
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Success(localizationId: "file_uploaded", defaultMessage: "File was successfully uploaded to the device"));
                // The stored file info is refreshed after a successful upload, so the timestamp
                // and size match the new file.
                await OnGetFileInfo(cancellationToken);
            }
        }

        /// <summary>
        /// Mirrors the upload flow, but with a save dialog; a successful download does not refresh
        /// file info, because the device file is unchanged.
        /// </summary>
        private async Task OnFileDownload(CancellationToken cancellationToken)
        {
            if (_currentDevice.ConfigurationType == ConfigurationType.Offline)
            {
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(localizationId: "connect_for_download", defaultMessage: "Connect to device in order to perform file download"));
                return;
            }

            // Download is gated by the same FileUploadByPathSupported flag that gates upload and
            // delete.
            if (!_currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.FileUploadByPathSupported))
            {
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(localizationId: "firmware_not_support_download", defaultMessage: "Firmware does not support file download"));
                return;
            }

            Log.Info("Will be downloading file from device");
            var dialog = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Filter = $"Files (*{_extension})|*{_extension}"
            };

            var result = dialog.ShowDialog();
            // A null dialog result counts as a cancel, the same as false, so only an explicit true
            // goes on to the download.
            if (!(result ?? false))
            {
                return;
            }

            var downloadResult = await _commandExecutor.DownloadFileFromDevice(
                fileToSavePath: dialog.FileName,
                fileInDevicePath: _fileInDevicePath,
                cancellationToken: cancellationToken);

            if (downloadResult.IsFailure)
            {
                Log.Error("Failed to download file. " + downloadResult.Error);
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(downloadResult.Error));
            }
            else
            {
                Log.Info("Finished downloading file");
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Success(localizationId: "file_downloaded", defaultMessage: "File was successfully downloaded"));
            }
        }

        /// <summary>
        /// Resets DeviceFileInfo to zero timestamp and size before any check. When offline,
        /// unsupported or failed, the control therefore shows zeros rather than the previous file's
        /// values. Problems here are only logged and never shown as notifications.
        /// </summary>
        private async Task OnGetFileInfo(CancellationToken cancellationToken)
        {
            DeviceFileInfo = new DeviceFileInfo(0, 0);
            if (_currentDevice.ConfigurationType == ConfigurationType.Offline)
            {
                return;
            }

            // Uses its own feature flag, FileInfoRequestSupported, separate from the upload flag
            // used by the other commands.
            if (!_currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.FileInfoRequestSupported))
            {
                Log.Error("Firmware does not support sending file info request by path.");
                return;
            }

            Log.Info($"Will be requesting file info of file: {_fileInDevicePath}");
            var infoResult = await _commandExecutor.RequestFileInfo(
                fileInDevicePath: _fileInDevicePath,
                cancellationToken: cancellationToken);

            if (infoResult.IsFailure)
            {
                Log.Error($"Failed to get file info of file: {_fileInDevicePath}. Reason: {infoResult.Error}");
            }
            else
            {
                // The value is set only on success; the setter goes through SetProperty, so bound
                // views update.
                DeviceFileInfo = infoResult.Value;
                Log.Info($"Received file info: TimeStamp[{DeviceFileInfo.TimeStamp}], FileSize[{DeviceFileInfo.FileSize}].");
            }
        }

        /// <summary>
        /// Deletes only this control's single device path, passed as a one-element array to the
        /// executor's multi-path delete.
        /// </summary>
        private async Task OnFileDelete(CancellationToken cancellationToken)
        {
            if (_currentDevice.ConfigurationType == ConfigurationType.Offline)
            {
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(localizationId: "connect_for_delete", defaultMessage: "Connect to device in order to delete a file"));
                return;
            }

            if (!_currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.FileUploadByPathSupported))
            {
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(localizationId: "firmware_not_support_delete", defaultMessage: "Firmware does not support deleting a file"));
                return;
            }

            Log.Info($"Will be requesting to delete a file: {_fileInDevicePath}");
            var deleteResult = await _commandExecutor.DeleteFilesFromDevice(
                paths: new string[] { _fileInDevicePath },
                cancellationToken: cancellationToken);

            if (deleteResult.IsFailure)
            {
                Log.Error($"Failed to delete file: {_fileInDevicePath}. Reason: {deleteResult.Error}");
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Failure(deleteResult.Error));
            }
            else
            {
                Log.Info($"Finished deleting file");
                UI.Core.EventMessenger.Messenger.Instance.Send(Core.Communication.Events.Notification.MessageNotificationEventArgs.Success(localizationId: "file_deleted", defaultMessage: "File was successfully deleted"));
                // Re-reads file info after deleting, so the displayed size and timestamp reflect
                // the removal.
                await OnGetFileInfo(cancellationToken);
            }
        }

        /// <summary>
        /// Stores the dialog callback in the static field before building the instance. Each call
        /// therefore replaces the callback for all existing file transfer controls.
        /// </summary>
        public static FileTransferControl Create(UiControl uiControl, Func<ShowDialogArgs, string>? showDialog)
        {
            _showDialog = showDialog;
            return new FileTransferControl(uiControl.Label, uiControl.Path)
            {
                FileTransferType = uiControl.TransferType,
                DeleteAllowed = uiControl.AllowDelete
            };
        }
    }
}
