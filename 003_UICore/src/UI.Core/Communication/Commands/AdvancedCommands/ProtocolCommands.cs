/*
 * Maps each known command id to the response id that answers it, along with a minimum protocol
 * version and a set of feature flags that gate the command. The table is filled once in the
 * constructor. Response is the only lookup: it returns the response id when the device qualifies
 * for the command, and null otherwise. A caller can treat null as "unknown or unsupported
 * command".
 */
using System;
using System.Collections.Generic;
using UI.Core.Conventions;
using UI.Core.Helpers.Enums;
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Commands.AdvancedCommands
{
    /// <summary>
    /// This is a readonly dictionary that represent a packet_id command to packet_id response relation.
    /// Also has minimal required firmware version.
    /// </summary>
    internal sealed class ProtocolCommands
    {
        /// <summary>
        /// Holds one table entry: the expected response, the minimum version, and the feature flags
        /// under which the command is allowed.
        /// </summary>
        private readonly struct Command
        {
            public readonly ResponseId Response;
            public readonly Version Version;
            public readonly StatusProtocolFeatures Features;

            /// <summary>
            /// Tuple deconstruction assigns all three readonly fields in one statement.
            /// </summary>
            public Command(ResponseId response, Version version, StatusProtocolFeatures features) => (Response, Version, Features) = (response, version, features);
        }

        /// <summary>
        /// Keyed by CommandId, so each command has exactly one entry. Several commands share a
        /// response id, such as Ack or FileDataAckNack, so the table cannot be read backwards from
        /// a response to a single command.
        /// </summary>
        private readonly Dictionary<CommandId, Command> _commands;
        /// <summary>
        /// Entries with version (0,0) pass the version check for any non-null device version,
        /// because System.Version components are never negative. Entries with version (0,1) need at
        /// least 0.1 or one of their feature flags. When a combined mask such as Maintenance | Mqtt
        /// is used, either flag alone is enough.
        /// </summary>
        public ProtocolCommands() => _commands = new()
        {
            { CommandId.GetStatusData, new(ResponseId.StatusData, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.ResetSentData, new(ResponseId.ResetSentDataAck, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.ResetReceivedData, new (ResponseId.ResetReceivedDataAck, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.ResetSentSms, new (ResponseId.ResetSentSmsAck, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.ResetReceivedSms, new (ResponseId.ResetReceivedSmsAck, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.FormatSdCard, new (ResponseId.FormatSdAck, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.ConnectToBtOrBle, new (ResponseId.Ack, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.PairWithBtBleDevice, new (ResponseId.Ack, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.ConnectToBtBleDeviceWithoutPairing, new (ResponseId.Ack, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.RequestLlsFuelIds, new (ResponseId.LlsFuelIds, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.CheckTsmConnection, new(ResponseId.CheckTsmConnectionAck, new(0, 0), StatusProtocolFeatures.CheckTsmConnectionEnabled) },
            { CommandId.RequestDeviceInfo, new (ResponseId.DeviceInfoResponse, new(0, 1), StatusProtocolFeatures.StatusProtocol10Commands) },
            { CommandId.RequestGnssInfo, new (ResponseId.GnssInfoResponse, new(0, 1), StatusProtocolFeatures.StatusProtocol10Commands) },
            { CommandId.RequestGsmInfo, new (ResponseId.GsmInfoResponse, new(0, 1), StatusProtocolFeatures.StatusProtocol10Commands) },
            { CommandId.RequestIoInfo, new (ResponseId.IoInfoResponse, new(0, 1), StatusProtocolFeatures.StatusProtocol10Commands) },
            { CommandId.RequestObdInfo, new (ResponseId.ObdInfo, new(0, 1), StatusProtocolFeatures.StatusProtocol10Commands) },
            { CommandId.RequestLvcanInfo, new (ResponseId.LvcanInfo, new(0, 1), StatusProtocolFeatures.StatusProtocol10Commands) },
            { CommandId.ScanBtBleDevices, new (ResponseId.ScanBtBleDevicesResponse, new(0, 1), StatusProtocolFeatures.BleScanEnabled) },
            { CommandId.ConnectToBtBleDevice, new (ResponseId.ConnectToBtBleDevice, new(0, 1), StatusProtocolFeatures.BleScanEnabled) },
            { CommandId.StartReadAcc, new(ResponseId.StartReadAcc, new(0, 1), StatusProtocolFeatures.Maintenance) },
            { CommandId.StopReadAcc, new(ResponseId.StopReadAcc, new(0, 1), StatusProtocolFeatures.Maintenance) },
            { CommandId.GetAccResult, new(ResponseId.GetAccResult, new(0, 1), StatusProtocolFeatures.Maintenance) },
            { CommandId.ToggleDout, new(ResponseId.ToggleDout, new(0, 1), StatusProtocolFeatures.Maintenance) },
            { CommandId.FileManagementRequest, new(ResponseId.FileManagementRequestResponse, new(0, 1), StatusProtocolFeatures.Maintenance | StatusProtocolFeatures.Mqtt) },
            { CommandId.FileFolderDataAckNack, new(ResponseId.FileDataAckNack, new(0, 1), StatusProtocolFeatures.Maintenance | StatusProtocolFeatures.Mqtt) },
            { CommandId.FileDataPacket, new(ResponseId.FileDataAckNack, new(0, 1), StatusProtocolFeatures.Maintenance | StatusProtocolFeatures.Mqtt) },
            { CommandId.RequestDallasTemperatureIds, new(ResponseId.DallasTemperatureIds, new(0, 1), StatusProtocolFeatures.DallasTemperatureSensors) },
            { CommandId.RequestLoginListIds, new(ResponseId.LoginListIds, new(0, 1), StatusProtocolFeatures.LogInList) },
            { CommandId.RequestFmsInfo, new(ResponseId.FmsInfo, new(0, 1), StatusProtocolFeatures.FmsCommands) },
            { CommandId.RequestManualCanInfo, new(ResponseId.ManualCanInfo, new(0, 1), StatusProtocolFeatures.FmsCommands) },
            { CommandId.RequestTachographInfo, new(ResponseId.TachographInfo, new(0, 1), StatusProtocolFeatures.FmsCommands) },
            { CommandId.GetExtendedStatusData, new(ResponseId.ExtendedStatusData, new(0, 1), StatusProtocolFeatures.ExtendedStatusData) },
            { CommandId.RequestLvCanProgramNumbers, new (ResponseId.LvCanProgramNumbers, new(0, 1), StatusProtocolFeatures.CanAutoScanEnabled) },
            { CommandId.ConnectToLock, new(ResponseId.ConnectToLock, new(0, 1), StatusProtocolFeatures.Tst100LockFunctionality) },
            { CommandId.UpdateLockStatus, new(ResponseId.UpdateLockStatus, new(0, 1), StatusProtocolFeatures.Tst100LockFunctionality) },
            { CommandId.UnlockLock, new(ResponseId.UnlockLock, new(0, 1), StatusProtocolFeatures.Tst100LockFunctionality) },
            { CommandId.LockPasswordChange, new(ResponseId.LockPasswordChange, new(0, 1), StatusProtocolFeatures.Tst100LockFunctionality) },
            { CommandId.ResetSpecId, new(ResponseId.ResetSpecId, new(0, 1), StatusProtocolFeatures.ResetSpecId) },
            { CommandId.GetIccidBindStatus, new(ResponseId.GetIccidBindStatus, new(0, 0), StatusProtocolFeatures.IccidBindingSupported) },
            { CommandId.BindIccid, new(ResponseId.BindIccid, new(0, 0), StatusProtocolFeatures.IccidBindingSupported) },
            { CommandId.UnlockIccid, new(ResponseId.UnlockIccid, new(0, 0), StatusProtocolFeatures.IccidBindingSupported) },
            { CommandId.GetSingleParameterData, new(ResponseId.GetSingleParameterDataAck, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.GetTotalRecordsCount, new(ResponseId.Ack, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.GetRecords, new(ResponseId.Ack, new(0, 0), StatusProtocolFeatures.None) },
            { CommandId.RemoveReadRecords, new(ResponseId.Ack, new(0, 0), StatusProtocolFeatures.None) },
        };

        /// <summary>
        /// Resolves the response id for a command, given the device's version and its reported
        /// feature flags. It returns null for an id not in the table and for a command the device
        /// does not qualify for.
        /// </summary>
        public ResponseId? Response(CommandId id, Version version, StatusProtocolFeatures features)
        {
            if (_commands.TryGetValue(id, out var command))
            {
                // The version is checked first, and the feature flags are consulted only when the
                // version is too low. For example, RequestDeviceInfo needs 0.1: a 0.1 device gets
                // DeviceInfoResponse whatever its flags, while a 0.0 device gets it only if
                // StatusProtocol10Commands is set.
                if (command.Version <= version)
                {
                    return command.Response;
                }
                else if ((command.Features & features) != 0)
                {
                    // Any overlap between the entry's flags and the device's flags is enough. An
                    // entry whose flags are None can never pass here, so those entries depend on
                    // the version check alone.
                    return command.Response;
                }
            }
            // This return covers both an unknown id and a known command that fails both checks.
            return null;
        }
    }
}
