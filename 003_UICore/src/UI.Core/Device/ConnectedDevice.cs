/*
 * Builds and refreshes the record of a device found while scanning a port, using the DeviceInfo it
 * reported and the configuration version matched to it, if there is one. Create fills a new
 * instance in one step. UpdateDeviceInfo later overwrites the device-reported fields,
 * UpdateConfiguration swaps the matched configuration, and ResetSpecId drops the spec link. A null
 * configuration maps to Supported false, empty version and type strings, a null Key and
 * Guid.Empty, in both Create and UpdateConfiguration.
 */
using System;

using Configuration.Generator;
using Configuration.Generator.Spec;

using UI.Core.Communication;
using UI.Core.Communication.DeviceExceptionalFeatures;
using UI.Core.Conventions;
using UI.Core.Helpers;

using SerialPortWrapper;

using Teltonika.Functional;

namespace UI.Core.Device
{
    /// <summary>
    /// Данное устройство используется при поиске устройств на текущем ServicePort.
    /// Содержит основную информацию о найденном устройстве
    /// </summary>
    public class ConnectedDevice : DeviceBase
    {
        /// <summary>
        /// The port name stands in as DeviceName. ConfigurationSecured and Authorized both come
        /// from deviceInfo.Authorized. Identity is a new Guid on every call, so two scans of the
        /// same port give two different identities. DeviceFeatures is built by
        /// DeviceFeaturesFactory from the same DeviceInfo.
        /// </summary>
        public static ConnectedDevice Create(string portName, ConnectionType connectionType, DeviceInfo deviceInfo, ExistingConfigurationVersion supportedConfiguration)
        {
            return new ConnectedDevice
            {
                Port = portName,
                DeviceName = portName, // portName is used as name because name is unknown
                HardwareVersion = new HardwareVersion(deviceInfo.HwVersion),
                FirmwareVersion = deviceInfo.FirmwareVersion,
                FirmwareRevision = deviceInfo.FirmwareRevision,
                ConfigurationVersion = deviceInfo.ConfigurationVersion,
                Imei = deviceInfo.Imei,
                ActiveSim = deviceInfo.ActiveSim,
                Sim1Status = (SimStatus)deviceInfo.Sim1Status,
                Sim2Status = (SimStatus)deviceInfo.Sim2Status,
                ActiveSimRetryLeft = deviceInfo.ActiveSimRetryLeft,
                InfoAvailable = deviceInfo.InfoAvailable,
                Supported = supportedConfiguration != null,
                SupportedVersion = supportedConfiguration != null ? supportedConfiguration.SoftwareVersion : string.Empty,
                FmType = supportedConfiguration != null ? supportedConfiguration.FmType : string.Empty,
                ConfigurationSecured = deviceInfo.Authorized,
                ConnectionType = connectionType,
                KeywordSupported = deviceInfo.KeywordSupported,
                ActiveSimLockEnabled = deviceInfo.ActiveSimLockEnabled,
                ReadRecordsEnabled = deviceInfo.ReadRecordsEnabled,
                FwHwFeatures = deviceInfo.FwHwFeatures,
                HardwareInfo = deviceInfo.HardwareInformation,
                Authorized = deviceInfo.Authorized,
                Key = supportedConfiguration?.Key,
                ConfigurationIdentity = supportedConfiguration?.Identity ?? Guid.Empty,
                Identity = Guid.NewGuid(),
                SpecId = deviceInfo.SpecId,
                SupportXimMinification = deviceInfo.SupportXimMinification,
                DeviceFeatures = DeviceFeaturesFactory.Create(deviceInfo),
                BlueFirmwareVersion = deviceInfo.BlueFirmwareVersion
            };
        }

        public Result UpdateDeviceInfo(DeviceInfo newDeviceInfo)
        {
            // When the device reported no info, nothing is changed and a failed Result is
            // returned, so the previous values survive a bad read.
            if (!newDeviceInfo.InfoAvailable)
            {
                return Result.Fail("No info");
            }

            // Port, DeviceName, Identity, ConnectionType, Supported, InfoAvailable and
            // ConfigurationSecured are not touched here. Only the device-reported fields and
            // DeviceFeatures are refreshed, and DeviceFeatures is rebuilt from the new info.
            HardwareVersion = new HardwareVersion(newDeviceInfo.HwVersion);
            Imei = newDeviceInfo.Imei;
            ConfigurationVersion = newDeviceInfo.ConfigurationVersion;
            FirmwareVersion = newDeviceInfo.FirmwareVersion;
            FirmwareRevision = newDeviceInfo.FirmwareRevision;
            ActiveSim = newDeviceInfo.ActiveSim;
            Sim1Status = (SimStatus)newDeviceInfo.Sim1Status;
            Sim2Status = (SimStatus)newDeviceInfo.Sim2Status;
            ActiveSimRetryLeft = newDeviceInfo.ActiveSimRetryLeft;
            KeywordSupported = newDeviceInfo.KeywordSupported;
            Authorized = newDeviceInfo.Authorized;
            ActiveSimLockEnabled = newDeviceInfo.ActiveSimLockEnabled;
            ReadRecordsEnabled = newDeviceInfo.ReadRecordsEnabled;
            FwHwFeatures = newDeviceInfo.FwHwFeatures;
            HardwareInfo = newDeviceInfo.HardwareInformation;
            SpecId = newDeviceInfo.SpecId;
            SupportXimMinification = newDeviceInfo.SupportXimMinification;
            DeviceFeatures = DeviceFeaturesFactory.Create(newDeviceInfo);
            BlueFirmwareVersion = newDeviceInfo.BlueFirmwareVersion;

            return Result.Ok();
        }

        public Result UpdateConfiguration(ExistingConfigurationVersion supportedConfiguration)
        {
            if (supportedConfiguration != null)
            {
                Supported = true;
                SupportedVersion = supportedConfiguration.SoftwareVersion;
                FmType = supportedConfiguration.FmType;
                ConfigurationIdentity = supportedConfiguration.Identity;
                Key = supportedConfiguration.Key;
            }
            else
            {
                Supported = false;
                SupportedVersion = string.Empty;
                FmType = string.Empty;
                ConfigurationIdentity = Guid.Empty;
                Key = null;
            }
            // Both branches end here, so this method never reports failure.
            return Result.Ok();
        }

        public void ResetSpecId()
        {
            // SpecId has a protected setter in DeviceBase, so this method is the public way to
            // clear it. Key is cleared together with it.
            Key = null;
            SpecId = 0;
        }
    }
}
