/*
 * Holds the device the application works with for configuration or flashing. It is filled either
 * from a ConnectedDevice found on a port or from a stored configuration version when no device is
 * attached. Both InitializeOnline and InitializeOffline set Initialized to true and reset
 * ProtocolVersion to 0.0 and StatusProtocolFeatures to None. UpdateProtocolVersion later replaces
 * the version from raw bytes. The SetConfigurationType methods switch between online, offline and
 * not-set modes and raise a change notification for ConfigurationType even when the mode is
 * unchanged.
 */
using System;

using Configuration.Generator;
using Configuration.Generator.Spec;

using UI.Core.Communication.DeviceExceptionalFeatures;
using UI.Core.Conventions;
using UI.Core.Helpers;
using UI.Core.Helpers.Enums;

namespace UI.Core.Device
{
    /// <summary>
    /// Данное устройство используется при подключении к нему для конфигурирования или перешивки
    /// </summary>
    public class CurrentDevice : DeviceBase
    {
        private bool _initialized;
        public bool Initialized
        {
            get => _initialized;
            set => SetProperty(ref _initialized, value);
        }

        private Version _protocolVersion;
        public Version ProtocolVersion
        {
            get => _protocolVersion;
            set => SetProperty(ref _protocolVersion, value);
        }

        private StatusProtocolFeatures _statusProtocolFeatures;
        public StatusProtocolFeatures StatusProtocolFeatures
        {
            get => _statusProtocolFeatures;
            set => SetProperty(ref _statusProtocolFeatures, value);
        }

        private IccidBindStatus _iccidBindStatus;
        public IccidBindStatus IccidBindStatus
        {
            get => _iccidBindStatus;
            set => SetProperty(ref _iccidBindStatus, value);
        }

        /// <summary>
        /// When the mode is already Online, only the notification is raised so listeners react
        /// again. Otherwise the assignment goes through the DeviceBase setter.
        /// </summary>
        public void SetConfigurationTypeOnline()
        {
            if (ConfigurationType == ConfigurationType.Online)
            {
                OnPropertyChanged(nameof(ConfigurationType));
            }
            else
            {
                ConfigurationType = ConfigurationType.Online;
            }
        }

        public void SetConfigurationTypeOffline()
        {
            if (ConfigurationType == ConfigurationType.Offline)
            {
                OnPropertyChanged(nameof(ConfigurationType));
            }
            else
            {
                ConfigurationType = ConfigurationType.Offline;
            }
        }

        /// <summary>
        /// When the mode is already NotSet, this branch only notifies and does not run the setter,
        /// so FwHwFeatures.EnableAll is not called again.
        /// </summary>
        public void SetConfigurationTypeNotSet()
        {
            if (ConfigurationType == ConfigurationType.NotSet)
            {
                OnPropertyChanged(nameof(ConfigurationType));
            }
            else
            {
                ConfigurationType = ConfigurationType.NotSet;
            }
        }

        /// <summary>
        /// Copies the scanned device's values, including its Identity, and then resets the
        /// per-session state: protocol version 0.0, no status features, StatusesReceived false and
        /// IccidBindStatus Reading. ConfigurationType, Connected and AreParametersLoaded are not
        /// assigned and keep their earlier values.
        /// </summary>
        public void InitializeOnline(ConnectedDevice device)
        {
            Identity = device.Identity;
            DeviceName = device.DeviceName;
            Port = device.Port;
            HardwareVersion = device.HardwareVersion;
            FmType = device.FmType;
            Imei = device.Imei;
            ConfigurationVersion = device.ConfigurationVersion;
            FirmwareVersion = device.FirmwareVersion;
            FirmwareRevision = device.FirmwareRevision;
            ActiveSim = device.ActiveSim;
            Sim1Status = device.Sim1Status;
            Sim2Status = device.Sim2Status;
            ActiveSimRetryLeft = device.ActiveSimRetryLeft;
            Supported = device.Supported;
            InfoAvailable = device.InfoAvailable;
            SupportedVersion = device.SupportedVersion;
            ConnectionType = device.ConnectionType;
            ConfigurationSecured = device.ConfigurationSecured;
            KeywordSupported = device.KeywordSupported;
            Keyword = device.Keyword;
            ActiveSimLockEnabled = device.ActiveSimLockEnabled;
            ReadRecordsEnabled = device.ReadRecordsEnabled;
            FwHwFeatures = device.FwHwFeatures;
            Authorized = device.Authorized;
            Key = device.Key;
            ConfigurationIdentity = device.ConfigurationIdentity;
            ProtocolVersion = new Version(0, 0);
            StatusProtocolFeatures = StatusProtocolFeatures.None;
            HardwareInfo = device.HardwareInfo;
            Initialized = true;
            SupportXimMinification = device.SupportXimMinification;
            DeviceFeatures = device.DeviceFeatures;
            SpecId = device.SpecId;
            StatusesReceived = false;
            IccidBindStatus = IccidBindStatus.Reading;
            BlueFirmwareVersion = device.BlueFirmwareVersion;
        }

        public void InitializeOffline(ExistingConfigurationVersion configuration)
        {
            // Identity and ConfigurationIdentity both take configuration.Identity here, so in
            // offline mode the two are equal.
            Identity = configuration.Identity;
            DeviceName = string.Empty;
            Port = string.Empty;
            HardwareVersion = configuration.HardwareVersion;
            FmType = configuration.FmType;

            // This is a dummy device without real SIM, hardware or firmware, so defaults are set here
            Imei = string.Empty;
            // System.Version parses the text, for example "03.25.14" gives 3.25.14. A null or
            // malformed SoftwareVersion throws and leaves the earlier assignments in place.
            ConfigurationVersion = new Version(configuration.SoftwareVersion);
            ActiveSim = 1;
            Sim1Status = null;
            Sim2Status = null;
            ActiveSimRetryLeft = 0;
            Supported = true;
            InfoAvailable = true;
            SupportedVersion = configuration.SoftwareVersion;
            ConfigurationSecured = false;
            KeywordSupported = false;
            ActiveSimLockEnabled = false;
            ReadRecordsEnabled = false;
            Authorized = false;

            Key = configuration.Key;
            ConfigurationIdentity = configuration.Identity;
            ProtocolVersion = new Version(0, 0);
            StatusProtocolFeatures = StatusProtocolFeatures.None;
            Initialized = true;
            SupportXimMinification = false;
            DeviceFeatures = new OfflineFeatures();
            // FirmwareVersion, FirmwareRevision, FwHwFeatures, HardwareInfo, ConnectionType and
            // BlueFirmwareVersion are not assigned in offline mode and keep their previous values.
            // SpecId falls back to 0 when the configuration has no Key.
            SpecId = configuration.Key?.SpecId ?? 0;
        }

        public void UpdateProtocolVersion(byte[] bytes)
        {
            try
            {
                // The first byte is the major part and the second the minor part, so {2, 5} gives
                // 2.5, and any further bytes are ignored. A null or shorter array throws, and the
                // catch falls back to 0.0.
                ProtocolVersion = new Version(bytes[0], bytes[1]);
            }
            catch
            {
                ProtocolVersion = new Version(0, 0);
            }
        }
    }
}
