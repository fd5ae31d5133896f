/*
 * Holds the observable state of a device, shared by devices found while scanning and by the device
 * currently being configured. Every property stores into its backing field through the Model base
 * class's SetProperty, so bound views can follow changes. The constructor makes FwHwFeatures start
 * non-null with all features enabled and HardwareInfo start as a new instance. Assigning NotSet to
 * ConfigurationType re-enables every feature on the current FwHwFeatures object.
 */
using System;

using Configuration.Generator;
using Configuration.Generator.Spec;

using UI.Core.Communication.DeviceExceptionalFeatures;
using UI.Core.Conventions;
using UI.Core.Helpers;

using SerialPortWrapper;

using WPF.Base;
using FwHwFeatures = Configuration.Generator.FwHwFeatures;

namespace UI.Core.Device
{
    public abstract class DeviceBase : Model
    {
        /// <summary>
        /// ConnectedDevice.Create gives each found device a new Guid. CurrentDevice copies that
        /// Guid when going online and uses the configuration's Identity when going offline.
        /// </summary>
        private Guid _identity;
        public Guid Identity
        {
            get => _identity;
            set => SetProperty(ref _identity, value);
        }

        /// <summary>
        /// Identity of the matched configuration version, or Guid.Empty when none matched.
        /// </summary>
        private Guid _configurationIdentity;
        public Guid ConfigurationIdentity
        {
            get => _configurationIdentity;
            set => SetProperty(ref _configurationIdentity, value);
        }

        /// <summary>
        /// Set to the port name for scanned devices and to an empty string for the offline device.
        /// </summary>
        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        private string _port;
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        private HardwareVersion _hardwareVersion;
        public HardwareVersion HardwareVersion
        {
            get => _hardwareVersion;
            set => SetProperty(ref _hardwareVersion, value);
        }

        private string _fmType;
        public string FmType
        {
            get => _fmType;
            set => SetProperty(ref _fmType, value);
        }

        private string _imei;
        public string Imei
        {
            get => _imei;
            set => SetProperty(ref _imei, value);
        }

        /// <summary>
        /// Reported by the device when online. In offline mode it is parsed from the
        /// configuration's SoftwareVersion.
        /// </summary>
        private Version _configurationVersion;
        public Version ConfigurationVersion
        {
            get => _configurationVersion;
            set => SetProperty(ref _configurationVersion, value);
        }

        private string _firmwareRevision;
        public string FirmwareRevision
        {
            get => _firmwareRevision;
            set => SetProperty(ref _firmwareRevision, value);
        }

        private Version _firmwareVersion;
        public Version FirmwareVersion
        {
            get => _firmwareVersion;
            set => SetProperty(ref _firmwareVersion, value);
        }

        private string _blueFirmwareVersion;
        public string BlueFirmwareVersion
        {
            get => _blueFirmwareVersion;
            set => SetProperty(ref _blueFirmwareVersion, value);
        }

        private int _activeSim;
        public int ActiveSim
        {
            get => _activeSim;
            set => SetProperty(ref _activeSim, value);
        }

        /// <summary>
        /// Null for the offline device. Online it is cast from the status the device reported.
        /// </summary>
        private SimStatus _sim1Status;
        public SimStatus Sim1Status
        {
            get => _sim1Status;
            set => SetProperty(ref _sim1Status, value);
        }

        private SimStatus _sim2Status;
        public SimStatus Sim2Status
        {
            get => _sim2Status;
            set => SetProperty(ref _sim2Status, value);
        }

        private int _activeSimRetryLeft;
        public int ActiveSimRetryLeft
        {
            get => _activeSimRetryLeft;
            set => SetProperty(ref _activeSimRetryLeft, value);
        }

        /// <summary>
        /// True when a configuration version was matched, and always true in offline mode.
        /// SupportedVersion and FmType are empty strings when it is false.
        /// </summary>
        private bool _supported;
        public bool Supported
        {
            get => _supported;
            set => SetProperty(ref _supported, value);
        }

        private bool _infoAvailable;
        public bool InfoAvailable
        {
            get => _infoAvailable;
            set => SetProperty(ref _infoAvailable, value);
        }

        private string _supportedVersion;
        public string SupportedVersion
        {
            get => _supportedVersion;
            set => SetProperty(ref _supportedVersion, value);
        }

        private ConnectionType _connectionType;
        public ConnectionType ConnectionType
        {
            get => _connectionType;
            set => SetProperty(ref _connectionType, value);
        }

        private ConfigurationType _configurationType;

        public ConfigurationType ConfigurationType
        {
            get => _configurationType;
            // The NotSet check reads the field after SetProperty, so it runs on every assignment
            // of NotSet, even when the value was already NotSet. It calls EnableAll on whichever
            // FwHwFeatures object is current at that moment.
            set
            {
                SetProperty(ref _configurationType, value);

                if (_configurationType == ConfigurationType.NotSet)
                {
                    FwHwFeatures.EnableAll();
                }
            }
        }

        private bool _connected;
        public bool Connected
        {
            get => _connected;
            set => SetProperty(ref _connected, value);
        }

        private bool _configurationSecured;
        public bool ConfigurationSecured
        {
            get => _configurationSecured;
            set => SetProperty(ref _configurationSecured, value);
        }

        private bool _keywordSupported;
        public bool KeywordSupported
        {
            get => _keywordSupported;
            set => SetProperty(ref _keywordSupported, value);
        }

        private string _keyword;
        public string Keyword
        {
            get => _keyword;
            set => SetProperty(ref _keyword, value);
        }

        private bool _activeSimLockEnabled;
        public bool ActiveSimLockEnabled
        {
            get => _activeSimLockEnabled;
            set => SetProperty(ref _activeSimLockEnabled, value);
        }

        private bool _readRecordsEnabled;
        public bool ReadRecordsEnabled
        {
            get => _readRecordsEnabled;
            set => SetProperty(ref _readRecordsEnabled, value);
        }

        /// <summary>
        /// Starts with all features enabled by the constructor. ConnectedDevice replaces it with
        /// the set from DeviceInfo, and NotSet mode turns every feature back on.
        /// </summary>
        private FwHwFeatures _features;
        public FwHwFeatures FwHwFeatures
        {
            get => _features;
            set => SetProperty(ref _features, value);
        }

        private HardwareInformation _hardwareInfo;
        public HardwareInformation HardwareInfo
        {
            get => _hardwareInfo;
            set => SetProperty(ref _hardwareInfo, value);
        }

        private bool _authorized;
        public bool Authorized
        {
            get => _authorized;
            set => SetProperty(ref _authorized, value);
        }

        /// <summary>
        /// Key of the matched configuration, or null when none matched. ConnectedDevice.ResetSpecId
        /// clears it together with SpecId.
        /// </summary>
        private IKey _key;
        public IKey Key
        {
            get => _key;
            set => SetProperty(ref _key, value);
        }

        private bool _areParametersLoaded;
        public bool AreParametersLoaded
        {
            get => _areParametersLoaded;
            set => SetProperty(ref _areParametersLoaded, value);
        }

        /// <summary>
        /// Only derived classes can set this. ConnectedDevice.ResetSpecId sets it to 0, and offline
        /// it is taken from Key.SpecId, or 0 when there is no Key.
        /// </summary>
        private int _specId;
        public int SpecId
        {
            get => _specId;
            protected set => SetProperty(ref _specId, value);
        }

        private bool _supportXimMinification;
        public bool SupportXimMinification
        {
            get => _supportXimMinification;
            set => SetProperty(ref _supportXimMinification, value);
        }

        /// <summary>
        /// Built by DeviceFeaturesFactory from DeviceInfo for scanned devices, and set to an
        /// OfflineFeatures instance in offline mode.
        /// </summary>
        private IDeviceFeatures _deviceFeatures;
        public IDeviceFeatures DeviceFeatures
        {
            get => _deviceFeatures;
            set => SetProperty(ref _deviceFeatures, value);
        }

        private bool _worksFromBatteryOnly;
        public bool WorksFromBatteryOnly
        {
            get => _worksFromBatteryOnly;
            set => SetProperty(ref _worksFromBatteryOnly, value);
        }

        /// <summary>
        /// Reset to false each time CurrentDevice goes online.
        /// </summary>
        private bool _statusesReceived;
        public bool StatusesReceived
        {
            get => _statusesReceived;
            set => SetProperty(ref _statusesReceived, value);
        }

        private bool _isFirmwareUpdating;
        public bool IsRestarting
        {
            get => _isFirmwareUpdating;
            set => SetProperty(ref _isFirmwareUpdating, value);
        }

        /// <summary>
        /// Assigns the backing fields directly instead of the properties, so SetProperty is
        /// bypassed during construction.
        /// </summary>
        protected DeviceBase()
        {
            _features = new FwHwFeatures();
            _features.EnableAll();
            _hardwareInfo = new HardwareInformation();
        }
    }
}
