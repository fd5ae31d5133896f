/*
 * Turns UI actions on the current device into calls on a connection manager, and keeps the shared
 * CurrentDevice state in step with the results. Two managers, one serial and one Bluetooth, are
 * created once. ConnectionManager picks one for each call by connection type and first refreshes
 * its protocol version and status features from the device. Most methods check the device through
 * ConnectionManager(true), then forward through OnSuccess with a token from LinkCancellationToken,
 * so a disconnect that cancels the shared source stops those calls. Firmware update locks the link
 * and closes it, loads and checks the image, flashes it through the updater library while sending
 * progress on the messenger, and reopens the link at the end. File transfers that set _isBusy wait
 * for one another through WaitWhileBusy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Configuration.Generator.Shared.XmlModels;
using FMB.Portation;
using NLog;
using SerialPortWrapper;
using Teltonika.FirmwareUpdater;
using Teltonika.FirmwareUpdater.Events;
using Teltonika.Firmware;
using Teltonika.Firmware.BlueNrg;
using Teltonika.Firmware.Reader;
using Teltonika.Functional;
using Teltonika.Wpf.Localization;
using UI.Core.Communication;
using UI.Core.Communication.ConnectionManagers;
using UI.Core.Communication.Events;
using UI.Core.Communication.Events.CertificateUpload;
using UI.Core.Communication.Events.FileDownload;
using UI.Core.Communication.Events.Notification;
using UI.Core.Communication.Interfaces;
using UI.Core.Communication.Models;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Communication.Responses;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;
using UI.Core.Conventions;
using UI.Core.Device;
using UI.Core.DeviceDataExport;
using UI.Core.EventMessenger;
using UI.Core.Factory;
using UI.Core.Helpers.Enums;
using UI.Core.Helpers.Types;
using UI.Core.Helpers.Writers;
using WPF.Base;
using FileInfo = System.IO.FileInfo;
using Task = System.Threading.Tasks.Task;
using AdvancedCommand = UI.Core.Helpers.Enums.AdvancedCommand;
using AdvancedResponses = UI.Core.Communication.Responses.AdvancedResponses;
using CommandId = UI.Core.Helpers.Enums.AdvancedCommand.CommandId;
using Messenger = UI.Core.EventMessenger.Messenger;
using ConfigurationPortation = FMB.Portation.ConfigurationPortation;
using ConfigurationPortationItem = FMB.Portation.ConfigurationPortationItem;
using DownloadItem = UI.Core.Communication.Responses.AdvancedResponses.Parsers.DownloadItem;
using ResponseKeywordInfo = UI.Core.Communication.KeywordInfo;
using TaskEx = System.Threading.Tasks.TaskEx;

namespace UI.Core
{
  /// <summary>
  /// Implements the device-facing interfaces by passing each operation to one of the two connection
  /// managers it holds. Its only own state is the shared cancellation source and the busy flag.
  /// </summary>
  public sealed class CommandExecutor : ViewModel,
                                        ICommunication, IDeviceInfo, ISecurity, IInternalStatus,
                                        IBluetoothDiscoverable, ICapture, IToggle
  {
    /// <summary>
    /// One logger for the whole class, named after the class by NLog's GetCurrentClassLogger.
    /// </summary>
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Device state shared with the rest of the UI. It is read for port, connection type, protocol
    /// settings, features and IMEI, and written by connect, disconnect and the keyword methods.
    /// </summary>
    private readonly CurrentDevice _currentDevice;
    /// <summary>
    /// Created once with the executor and reused for every serial operation. ConnectionManager
    /// pushes the device's current protocol settings into it before each use.
    /// </summary>
    private readonly IConnectionManager _serialPortManager = Communication.ConnectionManagers.ConnectionManager.CreateSerial();
    /// <summary>
    /// Bluetooth counterpart of the serial manager, created and refreshed the same way.
    /// </summary>
    private readonly IConnectionManager _blueToothManager = Communication.ConnectionManagers.ConnectionManager.CreateBlueTooth();

    /// <summary>
    /// Parent of every linked token handed out by LinkCancellationToken. OnDisconnectInternal
    /// cancels it, and it is replaced lazily on the next request after cancellation.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Set by CaptureDump, the certificate and single-file downloads, and DeleteFilesFromDevice
    /// after their WaitWhileBusy returns. Each resets it in finally. WaitWhileBusy polls it.
    /// </summary>
    private bool _isBusy;

    /// <summary>
    /// Raised from OnTransmissionStateChanged, and only while OnReadRecordsAsyncCommand holds its
    /// messenger subscription.
    /// </summary>
    public event ReadRecordsEventHandler ReadRecords;

    /// <summary>
    /// Wraps OnDisconnectAsyncCommand so a view can bind the logout action.
    /// </summary>
    public AsyncCommand DisconnectAsyncCommand { get; }

    public CommandExecutor(CurrentDevice currentDevice)
    {
      // Stored as given; every operation reads it without a null check, so the caller must supply
      // a device.
      _currentDevice = currentDevice;

      // Only the disconnect action is exposed as a command object; every other operation is a
      // plain async method.
      DisconnectAsyncCommand = new AsyncCommand(OnDisconnectAsyncCommand);
    }

    /// <summary>
    /// Returns a new source whose token cancels when either the caller's token or the shared source
    /// is cancelled. A disconnect therefore stops every operation that used a linked token. Callers
    /// use only the Token of the result.
    /// </summary>
    private CancellationTokenSource LinkCancellationToken(CancellationToken cancellationToken)
    {
      // Covers the first call (null) and the call after a disconnect (already cancelled). Linking
      // to a cancelled source would produce tokens that start cancelled, so every later operation
      // would fail at once.
      if (_cancellationTokenSource == null || _cancellationTokenSource.IsCancellationRequested)
      {
        _cancellationTokenSource = new CancellationTokenSource();
      }

      // The caller's token stays independent. Cancelling it ends only this operation and leaves
      // the shared source alive.
      return CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token,
                                                             cancellationToken);
    }

    /// <summary>
    /// Selects the manager for a call. With initialized true, the device must be initialized and
    /// the chosen type must equal the device's connection type. With initialized false, neither is
    /// checked, which connect, disconnect and port probing rely on. Returns a failed Result rather
    /// than null.
    /// </summary>
    private Result<IConnectionManager> ConnectionManager(bool initialized, ConnectionType? connectionType = null)
    {
      var device = _currentDevice;

      // An explicit type wins; otherwise the device's own type is used. With initialized true and
      // no explicit type, the result equals device.ConnectionType, so the mismatch check can only
      // fail when a type is passed in.
      ConnectionType Type(ConnectionType? type) => type ?? device.ConnectionType;

      // Refreshes protocol version and status features on the shared manager before returning it.
      // Values learned since the last call, for example after reading device info, then take
      // effect. Any type other than serial or Bluetooth yields null.
      IConnectionManager Get(ConnectionType type)
      {
        switch (type)
        {
          case ConnectionType.SerialPort:
            _serialPortManager.UpdateProtocolVersion(device.ProtocolVersion);
            _serialPortManager.UpdateStatusProtocolFeatures(device.StatusProtocolFeatures);
            return _serialPortManager;
          case ConnectionType.Bluetooth:
            _blueToothManager.UpdateProtocolVersion(device.ProtocolVersion);
            _blueToothManager.UpdateStatusProtocolFeatures(device.StatusProtocolFeatures);
            return _blueToothManager;
          default:
            return null;
        }
      }

      var type = Type(connectionType);

      if (initialized)
      {
        // Checked before the type comparison, so an uninitialized device always reports "Device
        // not connected".
        if (device.Initialized == false)
        {
          return Result.Fail<IConnectionManager>("Device not connected");
        }

        // Reached only when an explicit connectionType differs from the device's type, for example
        // asking for Bluetooth while the device is on a serial port.
        if (device.ConnectionType != type)
        {
          return Result.Fail<IConnectionManager>("Invalid connection");
        }
      }

      // The refresh of protocol settings happens here, after the checks, so a rejected call leaves
      // the managers untouched.
      var manager = Get(type);
      // Only an unhandled ConnectionType value gives null here. It is reported with the same
      // "Invalid connection" message as a type mismatch.
      if (manager == null)
      {
        return Result.Fail<IConnectionManager>("Invalid connection");
      }

      return Result.Ok(manager);
    }

    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public async Task<Result<List<ResponseValue>>> OnGetInternalStatus(CancellationToken cancellationToken)
    {
      // Waits with CancellationToken.None, so the delay can never be cancelled. The wait result is
      // ignored because it can only be Ok, and it arrives once no transfer holds _isBusy.
      await WaitWhileBusy("Error", CancellationToken.None)
        .ConfigureAwait(false);
      
      // The device check and manager choice happen only after the wait, so they see state as it is
      // after any running transfer finished.
      return await ConnectionManager(true)
                   .OnSuccess(x => x.GetInternalDeviceStatus(LinkCancellationToken(cancellationToken).Token))
                   .ConfigureAwait(false);
    }
    
    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public async Task<Result<List<ResponseValue>>> OnGetExtendedStatusGroup(ExtendedStatusDataGroups extendedStatusDataGroup, CancellationToken cancellationToken)
    {
      // Same busy wait as the internal status query, so extended status is not requested in the
      // middle of a file transfer.
      await WaitWhileBusy("Error", CancellationToken.None)
        .ConfigureAwait(false);

      return await ConnectionManager(true)
                   .OnSuccess(x => x.GetExtendedDeviceStatus(extendedStatusDataGroup, LinkCancellationToken(cancellationToken).Token))
                   .ConfigureAwait(false);
    }

    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public Task<Result<List<ResponseValue>>> OnGetIoStatus(CancellationToken cancellationToken)
    {
      // Unlike internal and extended status, this query and the other status queries below do not
      // wait for _isBusy.
      return ConnectionManager(true)
             .OnSuccess(x => x.GetIoDeviceStatus(LinkCancellationToken(cancellationToken)
                                                   .Token));
    }

    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public Task<Result<List<ResponseValue>>> OnGetObdStatus(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetObdDeviceStatus(LinkCancellationToken(cancellationToken)
                                                    .Token));
    }

    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public Task<Result<List<ResponseValue>>> OnGetLvcanStatus(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetLvcanDeviceStatus(LinkCancellationToken(cancellationToken)
                                                      .Token));
    }
    
    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public Task<Result<List<ushort>>> OnGetLvCanProgramNumbers(CancellationToken cancellationToken)
    {
      // Returns the program numbers as a list of ushort values from the manager; nothing is cached
      // here.
      return ConnectionManager(true)
             .OnSuccess(x => x.GetLvCanProgramNumbers(LinkCancellationToken(cancellationToken)
                                                        .Token));
    }

    /// <summary>
    /// Lists all existing certificate files and their sizes.
    /// </summary>
    public Task<Result<List<CertificateInDeviceInfo>>> ListExistingCertificateFiles(CancellationToken cancellationToken)
    {
      // Passes the caller's token directly, not a linked one, so cancelling the shared source on
      // disconnect does not reach this call.
      return ConnectionManager(true)
             .OnSuccess(x => x.ListExistingCertificateFiles(cancellationToken));
    }

    public Task<Result> OnFormatMicroSd(CancellationToken cancellationToken)
    {
      // Passes the device feature set so the manager can choose how to format; uses the caller's
      // token unlinked.
      return ConnectionManager(true)
             .OnSuccess(x => x.FormatMicroSd(_currentDevice.DeviceFeatures, cancellationToken));
    }

    public Task<Result<DeviceInfo>> OnGetDeviceInfoFromPort(
      string port,
      ConnectionType connectionType,
      CancellationToken cancellationToken)
    {
      // Uses ConnectionManager(false, connectionType), so no initialization is required. The given
      // type picks the manager, letting a port be probed before any device is set up.
      return ConnectionManager(false, connectionType)
             .OnSuccess(x => x.GetDeviceInfoFromPort(port, LinkCancellationToken(cancellationToken)
                                                         .Token));
    }

    public Task<Result> OnEscapeTranspMode(CancellationToken cancellationToken)
    {
      // Caller's token only; a disconnect does not cancel leaving transparent mode.
      return ConnectionManager(true)
             .OnSuccess(x => x.ExitBlueNrgTranspMode(cancellationToken));
    }

    /// <summary>
    /// Triggers when user clicks LOGIN button
    /// </summary>
    public async Task<Result> OnConnectAsyncCommand(CancellationToken cancellationToken,
      bool ignoreInitialization = false)
    {
      // Requires an initialized device unless ignoreInitialization is set, which lets a caller
      // connect straight after probing a port.
      if (_currentDevice.Initialized == false && ignoreInitialization == false)
      {
        return Result.Fail<DeviceInfo>("Device not connected");
      }

      // An open connection is closed first and its result ignored. That disconnect cancels the
      // shared source and, on success, clears Initialized.
      if (_currentDevice.Connected)
      {
        await OnDisconnectInternal(cancellationToken).ConfigureAwait(false);
      }

      // Uses ConnectionManager(false) because the disconnect above may have just cleared
      // Initialized. The linked token is built on a fresh shared source, since the old one was
      // cancelled.
      return await ConnectionManager(false, _currentDevice.ConnectionType)
                   .OnSuccess(connectionManager => connectionManager.Connect(_currentDevice.Port,
                                                                             LinkCancellationToken(cancellationToken).Token))
                   .OnSuccess(() =>
                   {
                     // Both flags are set only when Connect succeeds. Later calls through
                     // ConnectionManager(true) are allowed again from here on.
                     _currentDevice.Initialized = true;
                     _currentDevice.Connected = true;
                   })
                   .OnFailure(() =>
                   {
                     // Any failure, including a failed manager choice, clears Initialized so
                     // guarded operations stop. Connected is left as it was.
                     _currentDevice.Initialized = false;
                   })
                   .ConfigureAwait(false);
    }

    /// <summary>
    /// Triggers when user clicks LOGOUT button
    /// </summary>
    public Task<Result> OnDisconnectAsyncCommand(CancellationToken cancellationToken)
    {
      // Logout on a device that was never initialized fails at once with a completed task and does
      // not touch the managers.
      if (_currentDevice.Initialized == false)
      {
        return TaskEx.FromResult(Result.Fail("Device not connected"));
      }

      return OnDisconnectInternal(cancellationToken);
    }

    /// <summary>
    /// Shared disconnect path for logout and for reconnecting. It cancels every operation holding a
    /// linked token first, then closes the port with the caller's own token.
    /// </summary>
    private Task<Result> OnDisconnectInternal(CancellationToken cancellationToken)
    {
      // Cancels before disconnecting, so in-flight reads and writes stop instead of racing the
      // close. Null is skipped when no linked token has been made yet.
      _cancellationTokenSource?.Cancel();

      // Uses no initialization check and the device's current connection type, because it also
      // runs inside OnConnectAsyncCommand.
      return ConnectionManager(false)
             .OnSuccess(x => x.Disconnect(_currentDevice.Port, cancellationToken))
             .OnSuccess(() =>
             {
               _currentDevice.Connected = false;
               _currentDevice.Initialized = false;
               // Clears hardware option values along with the flags, so the next connection starts
               // without the previous device's options. Done only when the disconnect succeeds.
               _currentDevice.HardwareInfo.HardwareOptionValues.Clear();
             });
    }

    /// <summary>
    /// Triggers when user clicks READ button
    /// </summary>
    public Task<Result<List<ResponseValue>>> OnReadConfigurationAsyncCommand(CancellationToken cancellationToken)
    {
      // Reads the whole configuration as ResponseValue items with a linked token, so it stops on
      // disconnect.
      return ConnectionManager(true)
             .OnSuccess(x => x.ReadConfiguration(LinkCancellationToken(cancellationToken)
                                                   .Token));
    }

    /// <summary>
    /// Triggers when user clicks SAVE button
    /// </summary>
    public Task<Result> OnStoreConfigurationAsyncCommand(Dictionary<int, object> trackItems,
      CancellationToken cancellationToken)
    {
      // Sends the id-to-value map with the device feature set. The manager decides how to encode
      // each value.
      return ConnectionManager(true)
             .OnSuccess(x =>
                          x.StoreConfiguration(trackItems, _currentDevice.DeviceFeatures, LinkCancellationToken(cancellationToken)
                                                                                      .Token));
    }

    /// <summary>
    /// Triggers when user clicks SAVE button
    /// </summary>
    public Task<Result> OnStoreConfigurationToFileAsyncCommand(Result<Configuration.Generator.Shared.XmlModels.Configuration> configurationResult, string filePath, CancellationToken cancellationToken)
    {
      // Exports to a file without any device I/O. It combines the configuration header with every
      // current value in PropertyVault, adjusts the keyword item, and writes the file
      // synchronously before returning a completed task.
      if (configurationResult.IsFailure)
      {
        return TaskEx.FromResult(Result.Fail(configurationResult.Error));
      }

      var configuration = configurationResult.Value;

      // Without FmType the file cannot be produced, so saving is refused before any values are
      // read.
      if (string.IsNullOrEmpty(configuration.FmType))
      {
        return TaskEx.FromResult(Result.Fail("Can't save configuration"));
      }

      // Snapshot of the current parameter values keyed by id. Later edits do not change a file
      // already being built.
      var store = PropertyVault.Default.GetCurrentValues();

      ConfigurationPortation portation = new ConfigurationPortation
      {
        Version = configuration.Version,
        HwVersion = configuration.HwVersion,
        Title = configuration.Title,
        FmType = configuration.FmType,
        SpecId = configuration.SpecId
      };

      // Written in ascending id order. For example, vault ids 7, 2, 5 come out as 2, 5, 7 whatever
      // order the store holds them in.
      foreach (var storeItem in store.Value.OrderBy(x => x.Key))
      {
        // Each value goes through TypeConverterToString, so the file holds only strings whatever
        // the stored type.
        var portationItem = new ConfigurationPortationItem
        {
          Id = storeItem.Key,
          Value = TypeConverterToString.ConvertValue(storeItem.Value)
        };
        
        portation.ConfigurationPortationItems.Add(portationItem);
      }

      // Keyword handling applies only when the configuration names a keyword parameter.
      if (configuration.Keyword != null)
      {
        // Looks up the keyword parameter among items already copied from the vault; null if the
        // vault had no such id.
        var keyword = portation.ConfigurationPortationItems.FirstOrDefault(x => x.Id == configuration.Keyword.ParameterId);
 
        // With a live device that supports keywords, the device's current keyword replaces any
        // vault value or is appended as a new item.
        if (_currentDevice.Initialized && _currentDevice.KeywordSupported)
        {
          if (keyword != null)
          {
            keyword.Value = _currentDevice.Keyword;
          }
          else
          {
            keyword = new ConfigurationPortationItem
            {
              Id = configuration.Keyword.ParameterId,
              Value = _currentDevice.Keyword
            };
          
            portation.ConfigurationPortationItems.Add(keyword);
          }
        }
      
        // Runs in every branch. An item left with an empty value is dropped, so a device with no
        // keyword, or a vault with an empty keyword, produces a file without that parameter.
        if (keyword != null && string.IsNullOrEmpty(keyword.Value))
        {
          portation.ConfigurationPortationItems.Remove(keyword);
        }
      }

      // The file write happens synchronously here; the returned task is already complete.
      return TaskEx.FromResult(FileStore.Instance.SemiColonSeparated(portation, filePath, true));
    }

    /// <summary>
    /// Triggers when user clicks RESET TO DEFAULT button
    /// </summary>
    public Task<Result> OnResetToDefaultAsyncCommand(CancellationToken token)
    {
      // Reset-to-default is forwarded with a linked token, so a disconnect cancels it too.
      return ConnectionManager(true)
             .OnSuccess(x => x.ResetToDefault(LinkCancellationToken(token)
                                                .Token));
    }

    /// <summary>
    /// Triggers when user clicks <see cref="FirmwareTabView.UploadFirmwareCommand"/>
    /// </summary>
    public async Task<FirmwareUpdateResult> UpdateFirmware(FirmwareConfiguration configuration,
                                                                  CancellationToken cancellationToken)
    {
      // Firmware flashing runs through these steps in order: check the connection, check UART boot
      // status, lock and close the link, load and shape the image, read the device over a fresh
      // port, compare the IMEI, validate the version, flash with progress events, then reopen the
      // link. Each early exit returns a specific FirmwareUpdateResult instead of throwing.
      var connectionResult = ConnectionManager(true);
      
      if (connectionResult.IsFailure)
      {
        return FirmwareUpdateResult.UpdateFailed();
      }

      var connectionManager = connectionResult.Value;

      // Only devices with UART boot mode support are asked. Any status other than the four listed
      // ones lets the update continue.
      if (_currentDevice.DeviceFeatures.UartBootModeSupported())
      {
        var uartBootModeResult = await connectionManager.GetUartBootModeStatus(cancellationToken);

        if (uartBootModeResult.IsFailure)
        {
          return FirmwareUpdateResult.UpdateFailed();
        }

        switch (uartBootModeResult.Value)
        {
          case UartBootModeStatusType.FotaRunning:
            return FirmwareUpdateResult.FotaRunning();
          case UartBootModeStatusType.NoSdCard:
            return FirmwareUpdateResult.NoSdCard();
          case UartBootModeStatusType.AnotherPortRunning:
            return FirmwareUpdateResult.AnotherPortRunning();
          case UartBootModeStatusType.NoFreeSpace:
            return FirmwareUpdateResult.NoFreeSpace();
        }
      }
      
      // The guard is taken before the try, so if locking fails nothing needs reopening. From here
      // on the finally always reopens the link and releases the guard.
      var linkGuard = await connectionManager.LockAsync(cancellationToken);
      // Saved before closing. It is needed to reopen the link afterwards, to create the updater
      // port, and to label every progress event.
      var address = linkGuard.Link.Address;

      var updateFwResult = FirmwareUpdateResult.Ok();

      try
      {
        // The updater opens its own port on the same address below, so the manager's link is
        // closed first if it is open.
        if (linkGuard.Link.Connected)
        {
          linkGuard.Link.Close();
        }

        // First progress event, sent before the image loads so the UI can show the update has
        // started.
        EventMessenger.Messenger.Instance.Send(
          new FirmwareUpdatedEventArgs(address,
                                       FirmwareUpdateState.Initializing,
                                       0));

        var imageFilePath = configuration.FilePath;
        FrameContainer container;

        try
        {
          // Any exception while loading, checking or shrinking the image becomes InvalidFw.
          // Nothing has been sent to the device at that point.
          container = ContainerLoader.FromFile(imageFilePath);

          // BlueNRG images are checked on their raw bytes and replaced by the extracted inner
          // container. Images of neither kind are flashed as loaded.
          if (configuration.BlueNrg)
          {
            var validator = new BlueNrgValidator(container.Image.Array);
            if (!validator.ValidateFile())
            {
              Log.Error("Invalid file");
              return FirmwareUpdateResult.InvalidFw();
            }

            container = validator.ExtractBlueNrgContainer(container);
          }
          else if (configuration.SupportXimMinification)
          {
            FrameContainer mContainer;
            // Picks the build of the minifier that matches the bitness of the running process.
            if (Environment.Is64BitProcess)
            {
              mContainer = XimMinificator64.ExtractMinifiedContainer(container);
            }
            else
            {
              mContainer = XimMinificator32.ExtractMinifiedContainer(container);
            }

            container = mContainer;
          }
        }
        catch (Exception e)
        {
          Log.Error(e, "Unable to load firmware image.");
          return FirmwareUpdateResult.InvalidFw();
        }

        // The port is always created as a USB device type for the saved address, regardless of the
        // connection type.
        var port = PortFactory.Default.Create(address, DeviceType.Usb);

        Teltonika.FirmwareUpdater.Device device;

        try
        {
          // Reads device identity over the new port; only DeviceNotConnectedException is mapped to
          // UpdateFailed. Other exceptions leave the method after the finally reopens the link.
          device = await DeviceInfoAsyncOperator.DeviceInfoAsync(port,
                                                                 ct: cancellationToken)
                                                .ConfigureAwait(false);
        }
        catch (DeviceNotConnectedException)
        {
          return FirmwareUpdateResult.UpdateFailed();
        }

        // Flashing stops before any write when the connected device's IMEI differs from the one in
        // the configuration.
        if (device.IMEI != configuration.IMEI)
        {
          return FirmwareUpdateResult.InvalidImei();
        }

        try
        {
          // BlueNRG images skip the library's version check and only ask the user when the version
          // is unchanged. Declining throws the same ValidateVersionException that the catch below
          // maps.
          if (configuration.BlueNrg)
          {
            await CheckIfSameBlueNrgVersion(container.Version.ToString());
          }
          else
          {
            await ValidateVersionOperator.ValidateVersionAsync(port,
                                                               device,
                                                               container,
                                                               ct: cancellationToken)
                                         .ConfigureAwait(false);
          }
        }
        catch (ValidateVersionException exception)
        {
          // Each validation error maps to its own result; any value not listed falls to
          // NotAcceptedUnknown. The result is returned at once, and the link is still reopened by
          // the finally.
          updateFwResult = exception.Error switch
          {
            ValidateVersionError.Cancelled => FirmwareUpdateResult.Cancelled(),
            ValidateVersionError.InvalidIMEI => FirmwareUpdateResult.InvalidImei(),
            ValidateVersionError.FWVersionNotMatch => FirmwareUpdateResult.FwNotMatch(),
            ValidateVersionError.FWVersionUpdateNotAllowed => FirmwareUpdateResult.FwUpdateNotAllowed(),
            ValidateVersionError.FWVersionMustBeExtended => FirmwareUpdateResult.FwUpdateMustBeExtended(),
            ValidateVersionError.NotAcceptedFWVersion => FirmwareUpdateResult.NotAcceptedVersion(),
            ValidateVersionError.NotAcceptedDeviceId => FirmwareUpdateResult.NotAcceptedDeviceId(),
            ValidateVersionError.NotAcceptedSpecId => FirmwareUpdateResult.NotAcceptedSpecId(),
            ValidateVersionError.NotAcceptedUnknown => FirmwareUpdateResult.NotAcceptedUnknown(),
            _ => FirmwareUpdateResult.NotAcceptedUnknown(),
          };

          return updateFwResult;
        }

        // Turns updater callbacks into FirmwareUpdatedEventArgs for the messenger. Each state
        // emits an event only for one specific argument subtype, so other notifications for that
        // state are dropped.
        var events = new FlashOperationEvents();
        events.Notification += (o, e) =>
        {
          switch (e.State)
          {
            case FlashOperationState.Started:
            {
              // A Started state sends UartMode only when its arguments are the completed kind.
              if (e is FlashOperationCompletedEventArgs)
              {
                EventMessenger.Messenger.Instance.Send(
                  new FirmwareUpdatedEventArgs(address,
                                               FirmwareUpdateState.UartMode,
                                               0));
              }
              
              break;
            }
            case FlashOperationState.Negotiated:
            {
              if (e is FlashOperationStartEventArgs)
              {
                EventMessenger.Messenger.Instance.Send(
                  new FirmwareUpdatedEventArgs(address,
                                               FirmwareUpdateState.TransmittionStart,
                                               0));
              }
              
              break;
            }
            case FlashOperationState.Flashing:
            {
              // Percentage is computed multiply-first in integers. For example, Index 37 of Count
              // 200 gives 3700 / 200 = 18. Dividing first would give 0 until the last frame.
              if (e is FlashOperationProgressEventArgs progress)
              {
                EventMessenger.Messenger.Instance.Send(
                  new FirmwareUpdatedEventArgs(address,
                                               FirmwareUpdateState.Transmiting,
                                               100 * progress.Index / progress.Count));
              }
              
              break;
            }
            case FlashOperationState.Completed:
            {
              if (e is FlashOperationCompletedEventArgs)
              {
                EventMessenger.Messenger.Instance.Send(
                  new FirmwareUpdatedEventArgs(address,
                                               FirmwareUpdateState.TransmittionEnd,
                                               0));
              }

              break;
            }
            case FlashOperationState.Rebooting:
              // Devices that work from battery only get no Rebooting or Reconnected events. The
              // start and completed arguments of this state map to those two events respectively.
              if (_currentDevice.WorksFromBatteryOnly == false)
              {
                if (e is FlashOperationStartEventArgs)
                {
                  EventMessenger.Messenger.Instance.Send(
                    new FirmwareUpdatedEventArgs(address,
                                                 FirmwareUpdateState.Rebooting,
                                                 0));
                }
                else if (e is FlashOperationCompletedEventArgs)
                {
                  EventMessenger.Messenger.Instance.Send(
                    new FirmwareUpdatedEventArgs(address,
                                                 FirmwareUpdateState.Reconnected,
                                                 0));
                }
              }

              break;
            default:
              // Returning ends the handler the same way a break would; any other state produces no
              // event.
              return;
          }
        };

        try
        {
          // The image path is passed along with the container already prepared above. The flash
          // type follows the BlueNrg flag.
          await FlashAsyncOperator.FlashAsync(port,
                                              imageFilePath,
                                              container,
                                              events,
                                              ct: cancellationToken,
                                              flashType: configuration.BlueNrg
                                                           ? FlashType.BlueNRG
                                                           : FlashType.RidNRg)
                                  .ConfigureAwait(false);

          // Reached only when flashing returns normally; the result set before flashing is
          // reassigned to Ok here.
          updateFwResult = FirmwareUpdateResult.Ok();
        }
        catch (FlashOperationFailedException)
        {
          // Only this exception becomes UpdateFailed. Others, such as cancellation, propagate
          // after the finally runs.
          updateFwResult = FirmwareUpdateResult.UpdateFailed();
        }
      }
      finally
      {
        try
        {
          // Reopens with CancellationToken.None so the link returns even when the update itself
          // was cancelled.
          await linkGuard.Link.OpenAsync(address,
                                         CancellationToken.None);
        }
        catch (Exception exception)
        {
          // A failed reconnect is only logged. The returned result still reflects the flash
          // outcome.
          Log.Error(exception, "Reconnect after flashing failed.");
        }

        // Released last, after the reopen attempt, so other callers of LockAsync wait until the
        // link is back.
        linkGuard.Dispose();
      }

      return updateFwResult;
    }

    /// <summary>
    /// Asks the user only when the stored BLE firmware version string equals the image version
    /// exactly. Different versions return at once. There is no token or timeout: the await finishes
    /// only when one of the two callbacks runs.
    /// </summary>
    private async Task CheckIfSameBlueNrgVersion(string versionToUpdate)
    {
      if (_currentDevice.BlueFirmwareVersion == versionToUpdate)
      {
        var confirmUpdateTaskCompletionSource = new TaskCompletionSource<Result>();

        var confirmMessage = LanguageDictionary.Current.Translate("messages.blue_nrg_confirm_update", defaultValue: "You selected the save firmware version. Do you really want to update firmware?");
        var confirmHeader = LanguageDictionary.Current.Translate("headers.blue_nrg_confirm_update", defaultValue: "Firmware update");

        // Each dialog callback completes the task source, Yes with Ok and No with a failure.
        Messenger.Instance.Send(CallbackNotificationEventArgs.YesNo(
                                  confirmMessage,
                                  confirmHeader,
                                  null,
                                  yesCallback: (s) => { confirmUpdateTaskCompletionSource.SetResult(Result.Ok()); },
                                  noCallback: () => { confirmUpdateTaskCompletionSource.SetResult(Result.Fail("Failed")); }));

        if ((await confirmUpdateTaskCompletionSource.Task).IsFailure)
        {
          // Declining becomes the FWVersionUpdateNotAllowed error, which UpdateFirmware maps to
          // FwUpdateNotAllowed.
          throw new ValidateVersionException(ValidateVersionError.FWVersionUpdateNotAllowed);
        }
      }
    }

    /// <summary>
    /// Triggers when user clicks READ button
    /// </summary>
    public async Task<Result> OnReadRecordsAsyncCommand(FileInfo fileInfo,
                                                        CancellationToken cancellationToken,
                                                        bool canDeleteRecords)
    {
      // A failed manager choice is returned before subscribing, so no subscription is left behind.
      var connectionManagerResult = ConnectionManager(true);
      if (connectionManagerResult.IsFailure)
      {
        return connectionManagerResult;
      }

      var connectionManager = connectionManagerResult.Value;
      try
      {
        // Subscribed only for the duration of the read so transmission events reach ReadRecords.
        // The subscription is keyed by this class's type, not by the instance.
        Messenger.Instance.Subscribe<TransmissionEventArgs>(GetType(), OnTransmissionStateChanged);

        // The device IMEI is passed with the target file. canDeleteRecords is forwarded unchanged.
        return await connectionManager.ReadRecords(_currentDevice.Imei,
                                                   fileInfo,
                                                   LinkCancellationToken(cancellationToken).Token,
                                                   canDeleteRecords)
                                      .ConfigureAwait(false);
      }
      finally
      {
        // Runs on success, failure or exception, so no stale handler stays subscribed after the
        // read.
        Messenger.Instance.UnSubscribe<TransmissionEventArgs>(GetType());
      }
    }

    /// <summary>
    /// Triggers when user clicks REBOOT button
    /// </summary>
    public Task<Result> OnRebootAsyncCommand(CancellationToken cancellationToken)
    {
      // Reboot uses the caller's token only; cancelling the shared source does not stop it.
      return ConnectionManager(true)
             .OnSuccess(x => x.Reboot(cancellationToken));
    }

    /// <summary>
    /// Maps messenger transmission states to ReadRecordsEventArgs. Count states carry args.Progress
    /// as the number; start and end carry none. Any other state raises nothing.
    /// </summary>
    private void OnTransmissionStateChanged(TransmissionEventArgs args)
    {
      switch (args.State)
      {
        case TransmissionState.Start:
          ReadRecords?.Invoke(this,
            new ReadRecordsEventArgs(ReadRecordsState.Initializing));
          break;
        case TransmissionState.TotalRecordsCount:
          ReadRecords?.Invoke(this,
            new ReadRecordsEventArgs(ReadRecordsState.TotalRecordsCount, args.Progress));
          break;
        case TransmissionState.CorruptedRecordsCount:
          ReadRecords?.Invoke(this,
            new ReadRecordsEventArgs(ReadRecordsState.CorruptedRecordsCount, args.Progress));
          break;
        case TransmissionState.ValidRecords:
          ReadRecords?.Invoke(this,
            new ReadRecordsEventArgs(ReadRecordsState.ValidRecordsCount, args.Progress));
          break;
        case TransmissionState.End:
          ReadRecords?.Invoke(this,
            new ReadRecordsEventArgs(ReadRecordsState.TransmittionEnd));
          break;
      }
    }

    public Task<Result<DeviceInfo>> OnGetDeviceInfo(CancellationToken cancellationToken)
    {
      // Reads device information from an initialized device; the port-probing variant above works
      // without initialization.
      return ConnectionManager(true)
             .OnSuccess(x => x.GetDeviceInfo(LinkCancellationToken(cancellationToken)
                                               .Token));
    }

    /// <summary>
    /// Triggers when user clicks SIM/PIN button
    /// </summary>
    public Task<Result<SimOperationInfo>> OnSimPinOperationAsyncCommand(SimPinOperationCode operationCode,
                                                                        string currentPin,
                                                                        string newPin,
                                                                        CancellationToken cancellationToken)
    {
      // The device's own port is passed along with the operation code and both PIN strings. This
      // method does no checking of its own on them.
      return ConnectionManager(true)
             .OnSuccess(x =>
                          x.SimPinOperation(_currentDevice.Port, operationCode, currentPin, newPin,
                                            LinkCancellationToken(cancellationToken)
                                              .Token));
    }

    /// <summary>
    /// Resets the sent-data counter on the device with a linked token.
    /// </summary>
    public Task<Result> OnResetSentData(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.ResetSentData(LinkCancellationToken(cancellationToken)
                                               .Token));
    }

    /// <summary>
    /// Resets the received-data counter on the device with a linked token.
    /// </summary>
    public Task<Result> OnResetReceivedData(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.ResetReceivedData(LinkCancellationToken(cancellationToken)
                                                   .Token));
    }

    /// <summary>
    /// Resets the received-SMS counter on the device with a linked token.
    /// </summary>
    public Task<Result> OnResetReceivedSms(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.ResetReceivedSms(LinkCancellationToken(cancellationToken)
                                                  .Token));
    }

    /// <summary>
    /// Triggers when user clicks RESET SENT SMS button
    /// </summary>
    public Task<Result> OnResetSentSms(CancellationToken cancellationToken)
    {
      // Resets the sent-SMS counter on the device with a linked token.
      return ConnectionManager(true)
             .OnSuccess(x => x.ResetSentSms(LinkCancellationToken(cancellationToken)
                                              .Token));
    }

    /// <summary>
    /// Triggers when user clicks SET KEYWORD button
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> SetKeyword(string setKeywordText,
                                                        string setKeywordTextRepeat,
                                                        CancellationToken cancellationToken)
    {
      // Both entries go to the device unchanged; the second OnSuccess runs only if the device
      // accepts them.
      return ConnectionManager(true)
             .OnSuccess(x => x.SetKeyword(setKeywordText, setKeywordTextRepeat, LinkCancellationToken(cancellationToken)
                                                                                  .Token))
             .OnSuccess(x =>
             {
               // The local copy is what OnStoreConfigurationToFileAsyncCommand later writes as the
               // keyword parameter.
               _currentDevice.Keyword = setKeywordText;
             });
    }

    /// <summary>
    /// Triggers when user clicks ENTER button
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> EnterKeyword(string keyword,
                                                          CancellationToken cancellationToken)
    {
      // Sends the keyword the user entered; unlike set, change and remove, a success here does not
      // store it in device state.
      return ConnectionManager(true)
             .OnSuccess(x => x.EnterKeyword(keyword, LinkCancellationToken(cancellationToken)
                                               .Token));
    }

    /// <summary>
    /// Triggers when user clicks GET STATUS button
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> GetKeywordStatus(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetKeywordStatus(LinkCancellationToken(cancellationToken)
                                                  .Token));
    }

    /// <summary>
    /// Overload with an explicit port and a disableLog flag. It still requires an initialized
    /// device with a matching connection type.
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> GetKeywordStatus(string port, bool disableLog, CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetKeywordStatus(port, disableLog, LinkCancellationToken(cancellationToken)
                                                                    .Token));
    }

    /// <summary>
    /// Triggers when user clicks REMOVE button
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> RemoveKeyword(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.RemoveKeyword(LinkCancellationToken(cancellationToken)
                                               .Token))
             .OnSuccess(x =>
             {
               // Cleared to null, so a later file export drops the keyword item as empty.
               _currentDevice.Keyword = null;
             });
    }

    /// <summary>
    /// Triggers when user clicks CHANGE button
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> ChangeKeyword(string changeOldKeyword,
                                                           string changeNewKeyword,
                                                           CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.ChangeKeyword(changeOldKeyword, changeNewKeyword, LinkCancellationToken(cancellationToken)
                                                                                   .Token))
             .OnSuccess(x =>
             {
               // Only the new keyword is stored, and only after the device accepts the change.
               _currentDevice.Keyword = changeNewKeyword;
             });
    }

    /// <summary>
    /// Triggers when user clicks <see cref="ManageDeviceView.GetUnlockCodeCommand"/>
    /// </summary>
    public Task<Result<string>> OnGetUnlockCode(string port, CancellationToken cancellationToken)
    {
      // The port is passed explicitly rather than taken from the device.
      return ConnectionManager(true)
             .OnSuccess(x => x.GetUnlockCode(port, LinkCancellationToken(cancellationToken)
                                                              .Token));
    }

    /// <summary>
    /// Triggers when user clicks <see cref="ManageDeviceView.UnlockCommand"/>
    /// </summary>
    public Task<Result<ResponseKeywordInfo>> UnlockDevice(string code, CancellationToken token)
    {
      // The code is sent as given; the result is the device's keyword information.
      return ConnectionManager(true)
             .OnSuccess(x => x.UnlockDevice(code, LinkCancellationToken(token)
                                                  .Token));
    }

    /// <summary>
    /// Triggers when user clicks <see cref="FirmwareTabView.SearchCommand"/>
    /// </summary>
    public Task<Result<byte[]>> GetSenorsIds(SensorType sensorType, CancellationToken cancellationToken)
    {
      // Sensor type picks which ids are requested; the result is the raw byte array from the
      // manager.
      return ConnectionManager(true)
             .OnSuccess(x => x.GetSenorsIds(sensorType, LinkCancellationToken(cancellationToken)
                                                          .Token));
    }
    
    /// <summary>
    /// Method <see cref="ConfigurationsTabViewModel.CheckTsmConnection"/>
    /// </summary>
    public Task<Result> OnCheckTsmConnection(CancellationToken cancellationToken)
    {
      // Uses the caller's token directly, so a disconnect does not cancel this check.
      return ConnectionManager(true).OnSuccess(x => x.CheckTsmConnection(cancellationToken));
    }

    /// <summary>
    /// Method <see cref="ActionsTabViewModel.GetScSensorSettings"/>
    /// </summary>
    public Task<Result<AdvancedResponses.AdvancedResponse>> GetSingleParameterData(
      DeviceStatusParameterId parameterId,
      CancellationToken cancellationToken)
    {
      // Unlinked token as well. The response comes back as a generic AdvancedResponse for the
      // caller to interpret.
      return ConnectionManager(true)
        .OnSuccess(x => x.GetSingleParameterData(parameterId, cancellationToken));
    }

    public Task<Result<BluetoothControlInfo>> EnableDiscoverable(CancellationToken cancellationToken)
    {
      // This and the other Bluetooth control calls below share one shape. Each requires an
      // initialized device, runs on the active manager with a linked token, and returns
      // BluetoothControlInfo.
      return ConnectionManager(true)
             .OnSuccess(x => x.EnableDiscoverable(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Scanning for near devices to pair
    /// </summary>
    public Task<Result<BluetoothControlInfo>> StartScan(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.StartScan(LinkCancellationToken(cancellationToken).Token));
    }

    public Task<Result<BluetoothControlInfo>> StopScan(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.StopScan(LinkCancellationToken(cancellationToken).Token));
    }

    public Task<Result<BluetoothControlInfo>> GetScanState(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetScanState(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Discovered devices list
    /// </summary>
    public Task<Result<BluetoothControlInfo>> GetDiscoveredList(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetDiscoveredList(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Paired devices list
    /// </summary>
    public Task<Result<BluetoothControlInfo>> GetPairedList(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetPairedList(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Starts pairing
    /// </summary>
    public Task<Result<BluetoothControlInfo>> StartPairing(string address,
                                                           CancellationToken cancellationToken)
    {
      // The address string is forwarded as given, without any format check.
      return ConnectionManager(true)
             .OnSuccess(x => x.StartPairing(address, LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Gets pairing status
    /// </summary>
    public Task<Result<BluetoothControlInfo>> GetPairingStatus(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.GetPairingStatus(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Enters a pin code for pairing
    /// </summary>
    public Task<Result<BluetoothControlInfo>> EnterPin(string pin, CancellationToken cancellationToken)
    {
      // The PIN is forwarded as given to answer a pending pairing request.
      return ConnectionManager(true)
             .OnSuccess(x => x.EnterPin(pin, LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Clears paired list
    /// </summary>
    public Task<Result<BluetoothControlInfo>> ClearAllPairedList(CancellationToken cancellationToken)
    {
      return ConnectionManager(true)
             .OnSuccess(x => x.ClearAllPairedList(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Clears paired list by address
    /// </summary>
    public Task<Result<BluetoothControlInfo>> ClearPairedByAddress(string address,
                                                                   CancellationToken cancellationToken)
    {
      // Clears one paired entry by address; ClearAllPairedList above clears every entry.
      return ConnectionManager(true)
             .OnSuccess(x => x.ClearPairedByAddress(address, LinkCancellationToken(cancellationToken).Token));
    }
    
    /// <summary>
    /// Discover ble devices
    /// </summary>
    public Task<Result<List<ResponseValue>>> DiscoverBleDevices(CancellationToken cancellationToken)
    {
      // Returns the discovered BLE devices as ResponseValue items.
      return ConnectionManager(true)
             .OnSuccess(x => x.DiscoverBleDevices(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Get ble device services
    /// </summary>
    public Task<Result<List<ResponseValue>>> GetBleServices(
        byte[] address,
        CancellationToken cancellationToken)
    {
        // Takes the device address as raw bytes, unlike the string addresses used by pairing.
        return ConnectionManager(true)
            .OnSuccess(x => x.GetBleServices(address, LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Trigger when user click 'CAPTURE' button
    /// </summary>
    public Task<Result<StringBuilder>> CaptureLog(TimeSpan logCaptureTimeout, CancellationToken cancellationToken)
    {
      // The manager collects log text for logCaptureTimeout. A disconnect can end the capture
      // early through the linked token.
      return ConnectionManager(true)
             .OnSuccess(x => x.CaptureLog(logCaptureTimeout,
                                          LinkCancellationToken(cancellationToken)
                                            .Token));
    }

    /// <summary>
    /// Trigger when user click 'CAPTURE DUMP' button
    /// </summary>
    public async Task<Result> CaptureDump(string directoryPath, CancellationToken cancellationToken)
    {
      // Waits for other transfers, then holds _isBusy while downloading every dump file. Names
      // that would leave directoryPath and files that fail to download are skipped. An invalid
      // download aborts everything. The result is Ok if at least one file was saved; for example,
      // three files with one failed download give Ok with two files.
      var waitResult = await WaitWhileBusy("Capture dump cancelled", cancellationToken);
      
      if (waitResult.IsFailure)
      {
        return waitResult;
      }
      
      _isBusy = true;

      try
      {
        var filesDumpStructureResult = await ConnectionManager(true)
          .OnSuccess(x => x.GetDumpFilesStructure(LinkCancellationToken(cancellationToken).Token))
          .ConfigureAwait(false);
        
        if (filesDumpStructureResult.IsFailure)
        {
          return filesDumpStructureResult;
        }

        var totalDownloaded = 0;
        var fileNames = filesDumpStructureResult.Value.FileNames;

        // An empty listing is reported with a translated message instead of the generic "Failed to
        // download dump".
        if (fileNames.Count == 0)
        {
          Log.Error("There are no dump files to download.");
          return Result.Fail(LanguageDictionary.Current.Translate("messages.no_dump_files", defaultValue: "There are no dump files to download"));
        }
        
        for (var fileIndex = 0; fileIndex < fileNames.Count; fileIndex++)
        {
          var fileName = fileNames[fileIndex];
          // The device path is built by plain concatenation, so RootDirectory must already end
          // with a separator.
          var path = filesDumpStructureResult.Value.RootDirectory + fileName;
          var fileToSavePath = Path.Combine(directoryPath, fileName);

          // A name such as "..\\x" resolves outside directoryPath and is logged and skipped,
          // without stopping the other files.
          if (IsInsideDirectory(directoryPath, fileToSavePath) == false)
          {
            Log.Warn($"Skipping dump file with invalid name: {fileName}");
            continue;
          }

          // Progress is 1-based, for example 1 of 3 for the first file. Skipped files still use
          // their index.
          Messenger.Instance.Send(new DownloadFileEventArgs(fileIndex + 1, fileNames.Count));
          
          Result<DownloadItem> downloadItemResult = await ConnectionManager(true)
                                                  .OnSuccess(x => x.DownloadFileFromPath(path,
                                                                                         LinkCancellationToken(cancellationToken)
                                                                                           .Token))
                                                  .ConfigureAwait(false);
          
          if (downloadItemResult.IsFailure)
          {
            Log.Warn($"Failed to download dump file : {fileName}. Reason: {downloadItemResult.Error}");
            // A failed download is skipped, unlike the invalid-item case below, which ends the
            // whole capture.
            continue;
          }

          var downloadItem = downloadItemResult.Value;

          // Stops with a failure; files saved before this one stay on disk.
          if (downloadItem.IsValid == false)
          {
            Log.Error("Invalid file");
            return Result.Fail("Invalid file");
          }

          FileStore.Instance.Save(fileToSavePath, downloadItem.FileBytes);

          // The acknowledgement result is ignored; the file already counts as saved.
          await ConnectionManager(true)
                .OnSuccess(x => x.SendDownloadCompletedAck(isSuccess: true,
                                                           LinkCancellationToken(cancellationToken).Token))
                .ConfigureAwait(false);

          totalDownloaded++;
        }

        if (totalDownloaded > 0)
        {
          return Result.Ok();
        }
        
        Log.Error("Failed to download dump");
        return Result.Fail("Failed to download dump");
      }
      finally
      {
        // Cleared on every exit path so waiting transfers and status queries can proceed.
        _isBusy = false;
      }
    }

    /// <summary>
    /// Trigger when user click 'START' button in Accelerometer tab
    /// </summary>
    public Task<Result> StartCaptureAcc(int accCaptureTime, CancellationToken cancellationToken)
    {
      // The capture time is forwarded as given; this method sets no units or limits of its own.
      return ConnectionManager(true)
             .OnSuccess(x => x.StartCaptureAcc(accCaptureTime, LinkCancellationToken(cancellationToken).Token));
    }

    public Task<Result> StopCaptureAcc(CancellationToken cancellationToken)
    {
      // Stops a running accelerometer capture on the device with a linked token.
      return ConnectionManager(true)
             .OnSuccess(x => x.StopCaptureAcc(LinkCancellationToken(cancellationToken).Token));
    }

    /// <summary>
    /// Trigger when user click 'GET' button in Accelerometer tab
    /// </summary>
    public async Task<Result<List<AccResult>>> UploadAccData(string logDir, CancellationToken cancellationToken)
    {
      // Fetches accelerometer logs, then writes them to a text file with one line per sample. A
      // failed fetch returns before any file is created.
      var result = await ConnectionManager(true)
                         .OnSuccess(x => x.UploadAccData(_currentDevice.Imei, logDir,
                                                          LinkCancellationToken(cancellationToken).Token))
                         .ConfigureAwait(false);
      if (result.IsFailure)
      {
        return result;
      }
      
      // The output path comes from AccelerometerExport, built from the device type, IMEI and the
      // chosen directory.
      var writer = new TextFileWriter(new FileInfo(new AccelerometerExport(_currentDevice.FmType,
                                                                          _currentDevice.Imei,
                                                                          logDir)
                                                     .LogPath));

      foreach (var log in result.Value)
      {
        var date = log.DateTime;
        // Millisecond offset within the entry's second; it restarts at 0 for every log entry.
        var accCoordinateTime = 0;
        foreach (var accCoordinate in log.AccCoordinates)
        {
          // Each line has the form "2000-01-01 12:00:00:0040;x;y;z". The time is the entry time
          // plus the four-digit millisecond offset.
          writer.Write(
            $"{date:yyyy-MM-dd HH:mm:ss}:{accCoordinateTime:0000};{accCoordinate.X};{accCoordinate.Y};{accCoordinate.Z}");
          writer.Write(Environment.NewLine);

          // Samples are 40 ms apart, so 25 fit in a second. Offsets run 0, 40 … 960; then 1000
          // becomes 0 and the date moves on one second.
          accCoordinateTime += 40;
          if (accCoordinateTime >= 1000)
          {
            date = date.AddSeconds(1);
            accCoordinateTime -= 1000;
          }
        }
      }

      // All lines are buffered and written in one save after every log is processed.
      writer.Save();
      
      // The parsed logs are returned unchanged, whether or not the caller needs the file.
      return result;
    }

    /// <summary>
    /// Triggers when user clicks ON DOUT button
    /// </summary>
    public Task<Result> ToggleOnDout(int id, CancellationToken cancellationToken)
    {
      // The output id is forwarded as given, together with a linked token.
      return ConnectionManager(true)
             .OnSuccess(x => x.ToggleOnDout(id, LinkCancellationToken(cancellationToken)
                                                  .Token));
    }

    public Task<Result> ToggleOffDout(int id, CancellationToken cancellationToken)
    {
      // Turns the output with this id off, the counterpart of ToggleOnDout.
      return ConnectionManager(true)
             .OnSuccess(x => x.ToggleOffDout(id, LinkCancellationToken(cancellationToken)
                                                   .Token));
    }

    /// <summary>
    /// Uploads files one after another, without the busy flag. Each file gets a cancellation check,
    /// a progress message, an upload notice to the device, then its bytes. The first failure ends
    /// the loop, and files already uploaded stay on the device.
    /// </summary>
    public async Task<Result> UploadCertificateFilesToDevice(string[] paths, CancellationToken cancellationToken)
    {
      var currentFile = 1;

      foreach (var filePath in paths)
      {
        // Cancellation is checked only between files; a file already being sent relies on the
        // token passed to the manager.
        if (cancellationToken.IsCancellationRequested)
        {
          return Result.Fail("Certificates uploading cancelled");
        }
        
        // Progress is 1-based against the total, for example 2 of 3 for the second path.
        Messenger.Instance.Send(new CertificateUploadingFileEventArgs(currentFile, paths.Length));

        Log.Info($"Notifying device that certificate file will be uploaded. File: '{filePath}'");

        // The notice result carries the value that tells HandleFileDataSending how to send this
        // file.
        var notificationResult = await ConnectionManager(true)
              .OnSuccess(x => x.NotifyDeviceWithUploading(filePath, cancellationToken))
              .ConfigureAwait(false);

        if (notificationResult.IsFailure)
        {
          return notificationResult;
        }
          
        Log.Info($"Uploading certificate file '{filePath}'");

        // The file is read whole into memory here, only after the device accepted the notice.
        var result = await ConnectionManager(true)
          .OnSuccess(x => x.HandleFileDataSending(File.ReadAllBytes(filePath), notificationResult.Value, cancellationToken))
          .ConfigureAwait(false);

        if (result.IsFailure)
        {
          return result;
        }
          
        Log.Info($"File '{filePath}' was successfully uploaded");
          
        currentFile++;
      }
      
      return Result.Ok();
    }
    
    /// <summary>
    /// Waits for other transfers, then downloads each certificate path in order into fileSavePath.
    /// The first failure ends the method, and its message says earlier files were kept.
    /// </summary>
    public async Task<Result> DownloadCertificateFilesFromDevice(
      List<string> certificateFilesPaths,
      string fileSavePath,
      CancellationToken cancellationToken)
    {
      var waitResult = await WaitWhileBusy("Certificate files downloading was canceled.", cancellationToken)
                         .ConfigureAwait(false);
      
      // The wait fails only if cancellationToken is cancelled while another transfer holds
      // _isBusy.
      if (waitResult.IsSuccess == false)
      {
        return waitResult;
      }
      
      _isBusy = true;

      try
      {
        var currentFile = 1;

        foreach (var certFilePath in certificateFilesPaths)
        {
          Log.Info($"Downloading certificate file '{certFilePath}'");
          
          Messenger.Instance.Send(new DownloadFileEventArgs(currentFile, certificateFilesPaths.Count));

          Result<DownloadItem> downloadFileResult = await ConnectionManager(true)
                                                          .OnSuccess(x =>
                                                                       x.DownloadFileFromPath(certFilePath,
                                                                         cancellationToken))
                                                          .ConfigureAwait(false);
          if (downloadFileResult.IsFailure)
          {
            return Result.Fail(
              $"Error occured while downloading file '{Path.GetFileName(certFilePath)}': {downloadFileResult.Error} (all files prior to this one were saved). ");
          }

          var downloadItem = downloadFileResult.Value;

          if (downloadItem.IsValid == false)
          {
            return Result.Fail($"Downloaded file '{Path.GetFileName(certFilePath)}' is invalid. Files prior to this one were saved.");
          }

          // Only the file name is kept from the device path. Two device paths with the same name
          // would overwrite each other in fileSavePath.
          FileStore.Instance.Save(Path.Combine(fileSavePath, Path.GetFileName(certFilePath)), downloadItem.FileBytes);

          // Sent after saving; its result is not checked.
          await ConnectionManager(true)
                .OnSuccess(x => x.SendDownloadCompletedAck(isSuccess: true,
                                                           cancellationToken))
                .ConfigureAwait(false);

          Log.Info($"Certificate file '{certFilePath}' was successfully downloaded.");

          currentFile++;
        }

        return Result.Ok();
      }
      finally
      {
        _isBusy = false;
      }
    }

    /// <summary>
    /// Method <see cref="ConfigurationsTabViewModel.OnFmuUpdate"/>
    /// </summary>
    public async Task<Result> DownloadFileFromDevice(string fileToSavePath,
                                                     string fileInDevicePath,
                                                     CancellationToken cancellationToken)
    {
      // Waits for other transfers, then downloads a single device file to an exact local path
      // while holding _isBusy.
      var waitResult = await WaitWhileBusy("File downloading was canceled.", cancellationToken)
                             .ConfigureAwait(false);
      
      if (waitResult.IsSuccess == false)
      {
        return waitResult;
      }
      
      _isBusy = true;

      try
      {
        Result<DownloadItem> downloadFileResult = await ConnectionManager(true)
                                                        .OnSuccess(x =>
                                                                     x.DownloadFileFromPath(fileInDevicePath,
                                                                       cancellationToken))
                                                        .ConfigureAwait(false);
        
        if (downloadFileResult.IsFailure)
        {
          return Result.Fail($"Error occured while downloading file '{Path.GetFileName(fileInDevicePath)}': {downloadFileResult.Error}. ");
        }

        var downloadItem = downloadFileResult.Value;

        if (downloadItem.IsValid == false)
        {
          return Result.Fail($"Downloaded file {fileInDevicePath} is invalid.");
        }
        
        // The caller gives the full local path, unlike the certificate download, which builds it
        // from the device file name.
        FileStore.Instance.Save(fileToSavePath, downloadItem.FileBytes);

        // Acknowledges the download after the file is saved; a failed acknowledgement does not
        // change the returned Ok.
        await ConnectionManager(true)
          .OnSuccess(x => x.SendDownloadCompletedAck(isSuccess: true, cancellationToken))
          .ConfigureAwait(false);

        Log.Info($"File '{fileInDevicePath}' was successfully downloaded.");

        return Result.Ok();
      }
      finally
      {
        _isBusy = false;
      }
    }

    /// <summary>
    /// Method <see cref="ConfigurationsTabViewModel.OnUpload"/>
    /// </summary>
    public async Task<Result> UploadFileToDevice(string fileToUploadPath,
                                                 string fileInDevicePath,
                                                 CancellationToken cancellationToken)
    {
      // Checked once before any device traffic. Later cancellation is left to the manager calls.
      if (cancellationToken.IsCancellationRequested)
      {
        return Result.Fail("File uploading cancelled");
      }
      
      Log.Info($"Notifying device that file will be uploaded. File: '{fileToUploadPath}'");

      // Tells the device the local file and its target path. The result carries what
      // HandleFileDataSending needs next.
      var notificationResult = await ConnectionManager(true)
                                     .OnSuccess(x => x.NotifyDeviceWithUploadingFile(fileToUploadPath, fileInDevicePath, cancellationToken))
                                     .ConfigureAwait(false);

      if (notificationResult.IsFailure)
      {
        return notificationResult;
      }

      Log.Info($"Uploading file '{fileToUploadPath}'");

      // The file is read whole into memory and sent; this path does not take _isBusy.
      Result result = await ConnectionManager(true)
                            .OnSuccess(x => x.HandleFileDataSending(File.ReadAllBytes(fileToUploadPath),
                                                                      notificationResult.Value,
                                                                      cancellationToken))
                            .ConfigureAwait(false);            
      if (result.IsFailure)
      {
        return result;
      }
      
      Log.Info($"File '{fileToUploadPath}' was successfully uploaded");

      return Result.Ok();
    }

    /// <summary>
    /// Method <see cref="ConfigurationsTabViewModel.BrowseExpectedFirmwareFile"/>
    /// </summary>
    public async Task<Result<DeviceFileInfo>> RequestFileInfo(string fileInDevicePath,
                                                              CancellationToken cancellationToken)
    {
      // An already-cancelled token fails without querying the device.
      if (cancellationToken.IsCancellationRequested)
      {
        return Result.Fail<DeviceFileInfo>("Requesting file info been cancelled");
      }

      return await ConnectionManager(true)
             .OnSuccess(x => x.RequestFileInfo(fileInDevicePath, cancellationToken))
             .ConfigureAwait(false);
    }

    /// <summary>
    /// Method <see cref="SimLockViewModel.ExecuteLockCommandWithConfirmation"/>
    /// </summary>
    public async Task<Result> ExecuteLockCommand(TstLock tstLock, CommandId commandId,
                                                 CancellationToken cancellationToken)
    {
      // Awaited without ConfigureAwait(false), unlike its neighbours, so it resumes on the
      // caller's context.
      return await ConnectionManager(true)
                   .OnSuccess(x => x.ExecuteLockCommand(tstLock, commandId, cancellationToken));
    }

    /// <summary>
    /// Method <see cref="SimLockViewModel.ExecuteLockCommandWithConfirmation"/>
    /// </summary>
    public async Task<Result> UnlockSimCardCommand(string lockCode, CancellationToken cancellation)
    {
      // Sends the lock code as given to lift the SIM lock.
      return await ConnectionManager(true)
                   .OnSuccess(x => x.UnlockSimCard(lockCode, cancellation))
                   .ConfigureAwait(false);
    }

    /// <summary>
    /// Method <see cref="DownloadFilesViewModel.DeleteFilesFromDevice"/>
    /// </summary>
    public async Task<Result> DeleteFilesFromDevice(IEnumerable<string> paths,
                                                    CancellationToken cancellationToken)
    {
      // Waits for other transfers, then deletes paths one by one under _isBusy. The first failure
      // stops it, and earlier deletions are not undone.
      var waitResult = await WaitWhileBusy("Deleting was canceled.", cancellationToken)
                             .ConfigureAwait(false);
      
      if (waitResult.IsSuccess == false)
      {
        return waitResult;
      }
      
      _isBusy = true;

      try
      {
        foreach (var path in paths)
        {
          Log.Info($"Deleting file '{path}'.");

          // Sends a message naming each path before the delete request, so progress can be shown
          // per file.
          Messenger.Instance.Send(new DeleteFileEventArgs(path));

          Result deleteFilesResult = await ConnectionManager(true)
                                           .OnSuccess(x =>
                                                        x.DeleteFilesFromDevice(path, cancellationToken))
                                           .ConfigureAwait(false);
        
          if (deleteFilesResult.IsFailure)
          {
            return Result.Fail($"Failed to delete file '{path}'. {deleteFilesResult.Error}");
          }

          Log.Info($"File '{path}' was successfully deleted.");
        }
        
        return Result.Ok();
      }
      finally
      {
        _isBusy = false;
      }
    }

    /// <summary>
    /// Method <see cref="GsmCommandsView"/>
    /// </summary>
    public Task<Result<AdvancedResponses.AdvancedResponse>> GetIccidBindStatus(
      CancellationToken cancellationToken)
    {
      // Returns the raw AdvancedResponse with the ICCID bind status; the caller reads the fields.
      return
        ConnectionManager(true)
          .OnSuccess(x => x.GetIccidBindStatus(cancellationToken));
    }

    /// <summary>
    /// Method <see cref="GsmCommandsView"/>
    /// </summary>
    public Task<Result<AdvancedResponses.AdvancedResponse>> BindIccid(string activationCode,
                                                                      CancellationToken cancellationToken)
    {
      // The activation code is forwarded as given, with a fixed timeout argument.
      return
        ConnectionManager(true)
          .OnSuccess(x => x.BindIccid(activationCode, 60000, cancellationToken));
    }

    /// <summary>
    /// Method <see cref="GsmCommandsView"/>
    /// </summary>
    public Task<Result<AdvancedResponses.AdvancedResponse>> UnlockIccid(string activationCode,
                                                                        CancellationToken cancellationToken)
    {
      // Same shape as BindIccid with the same fixed timeout argument, for the unlock request.
      return
        ConnectionManager(true)
          .OnSuccess(x => x.UnlockIccid(activationCode, 60000, cancellationToken));
    }

    /// <summary>
    /// Tells whether filePath resolves to a location under directoryPath. Both are made absolute,
    /// and the base gets exactly one trailing separator, so "C:\\out" does not match "C:\\out2\\a".
    /// The comparison ignores case. For example, "C:\\out\\..\\x" resolves to "C:\\x" and returns
    /// false.
    /// </summary>
    private static bool IsInsideDirectory(string directoryPath, string filePath)
    {
      // An empty or null directory means the current directory. Trailing separators are trimmed
      // before one is added back, so "dir\\" and "dir" give the same base.
      var basePath = Path.GetFullPath(string.IsNullOrEmpty(directoryPath) ? "." : directoryPath)
                         .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      var fullPath = Path.GetFullPath(filePath);

      return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Polls _isBusy every 100 ms and returns Ok when it is clear; if it is already clear, it
    /// returns Ok at once. Cancellation during a delay returns the given error text. With
    /// CancellationToken.None it can only return Ok.
    /// </summary>
    private async Task<Result> WaitWhileBusy(string error, CancellationToken cancellationToken)
    {
      try
      {
        while (_isBusy)
        {
          await TaskEx.Delay(100, cancellationToken).ConfigureAwait(false);
        }

        return Result.Ok();
      }
      catch (OperationCanceledException)
      {
        return Result.Fail(error);
      }
    }

    /// <summary>
    /// A failed manager choice is wrapped with an explanatory prefix; otherwise the manager's
    /// result is returned as is.
    /// </summary>
    public async Task<Result<ICollection<ulong>>> GetLoginIds(CancellationToken cancellationToken)
    {
      var connectionResult = ConnectionManager(true);
      if(connectionResult.IsFailure)
      {
        return Result.Fail<ICollection<ulong>>("Error creating connection manager. " + connectionResult.Error + ".");
      }
      
      // Uses the caller's token directly, so a disconnect does not cancel this request.
      return await connectionResult.Value.GetLogInIds(cancellationToken);
    }

    /// <summary>
    /// Triggers user-manual command
    /// </summary>
    public Task<Result<string>> OnExecuteDynamicCommand(CancellationToken cancellationToken, StatusTransferArgs args)
    {
        // Sends the caller's StatusTransferArgs with the caller's token, unlinked, and returns the
        // response as a string.
        return ConnectionManager(true)
            .OnSuccess(x => x.ExecuteDynamicCommand(cancellationToken, args));
    }
  }
}
