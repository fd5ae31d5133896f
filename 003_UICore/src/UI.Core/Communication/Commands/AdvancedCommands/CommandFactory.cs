using System;


using SerialPortWrapper;

using Teltonika.Functional;

using UI.Core.Conventions;
using UI.Core.Helpers.Extensions;

using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Commands.AdvancedCommands
{
    /// <summary>
    /// Advanced command factory
    /// </summary>
    internal sealed class CommandFactory
    {
        /// <summary>
        /// _requestId is static, so one request numbering is shared by every factory instance.
        /// </summary>
        private static readonly ProtocolCommands ProtocolCommands = new ProtocolCommands();
        private static int _requestId;

        /// <summary>
        /// _protocolVersion stays null until UpdateProtocolVersion is called. Both it and the
        /// feature status feed the expected-response lookup.
        /// </summary>
        private Version _protocolVersion;

        private StatusProtocolFeatures _statusProtocolFeatures;

        /// <summary>
        /// Updates protocol version
        /// </summary>
        /// <param name="protocolVersion">Protocol version</param>
        public void UpdateProtocolVersion(Version protocolVersion)
        {
            _protocolVersion = protocolVersion;
        }

        /// <summary>
        /// Update extension protocol features
        /// </summary>
        /// <param name="statusProtocolFeatures">Feature status</param>
        public void UpdateStatusProtocolFeatures(StatusProtocolFeatures statusProtocolFeatures)
        {
            _statusProtocolFeatures = statusProtocolFeatures;
        }

        /// <summary>
        /// Creates command
        /// </summary>
        /// <param name="protocolId">Protocol ID</param>
        /// <param name="commandId">Command ID</param>
        /// <param name="timeoutOverride">Timeout for a command</param>
        /// <returns>Created command</returns>
        public Maybe<AdvancedCommand> CreateCommand(ProtocolId protocolId, CommandId commandId, int timeoutOverride = 0)
        {
            // Sends an empty payload, giving a payload length of zero.
            return CreateCommand(protocolId, commandId, new byte[0], timeoutOverride);
        }

        /// <summary>
        /// Creates command
        /// </summary>
        /// <param name="commandId">Command ID</param>
        /// <param name="timeoutOverride">Timeout for a command</param>
        /// <param name="responseId">Expected response</param>
        /// <returns>Created command</returns>
        public Maybe<AdvancedCommand> CreateCommand(
            CommandId commandId,
            int timeoutOverride = 0,
            ResponseId? responseId = default)
        {
            // Uses FMBX as the protocol id and an empty payload.
            return CreateCommand(ProtocolId.FMBX, commandId, new byte[0], timeoutOverride, responseId);
        }

        /// <summary>
        /// Creates command
        /// </summary>
        /// <param name="commandId">Command ID</param>
        /// <param name="payloadBytes">Payload bytes</param>
        /// <param name="timeoutOverride">Timeout for a command</param>
        /// <param name="responseId">Expected response</param>
        /// <returns>Created command</returns>
        public Maybe<AdvancedCommand> CreateCommand(
            CommandId commandId,
            byte[] payloadBytes,
            int timeoutOverride = 0,
            ResponseId? responseId = default)
        {
            return CreateCommand(ProtocolId.FMBX, commandId, payloadBytes, timeoutOverride, responseId);
        }

        /// <summary>
        /// Creates command
        /// </summary>
        /// <param name="protocolId">Protocol ID</param>
        /// <param name="commandId">Command ID</param>
        /// <param name="payloadBytes">Payload bytes</param>
        /// <param name="timeoutOverride">Timeout for a command</param>
        /// <param name="responseId">Expected response</param>
        /// <returns>Created command</returns>
        public Maybe<AdvancedCommand> CreateCommand(
            ProtocolId protocolId,
            CommandId commandId,
            byte[] payloadBytes,
            int timeoutOverride = 0,
            ResponseId? responseId = default)
        {
            // Payload length is byte lenth from uint16 size
            if (payloadBytes.Length > UInt16.MaxValue)
            {
                // A payload of exactly 65535 bytes still fits. A null payloadBytes throws when
                // Length is read.
                return null;
            }

            // An explicit responseId wins. Otherwise it is looked up from the command, version and
            // features, and with no match no command is built.
            ResponseId? expectedResponseId =
                responseId ?? ProtocolCommands.Response(commandId, _protocolVersion, _statusProtocolFeatures);
            if (!expectedResponseId.HasValue)
            {
                return null;
            }

            // The id is incremented only after both checks pass, so rejected requests use no id.
            // The first command built gets 1.
            _requestId++;
            byte[] protocolIdBytes = protocolId.Value();
            byte[] requestIdBytes = EndianBitConverter.GetBytes(_requestId);
            byte[] commandIdBytes = commandId.Value();
            // This cast cannot truncate, because longer payloads returned earlier.
            byte[] payloadLength = EndianBitConverter.GetBytes((ushort)payloadBytes.Length);

            // The CRC covers request id, command id, length and payload, but not the protocol id.
            // This order must match the frame order used by AdvancedCommand.
            var payloadWithoutCrcBytes = new byte[requestIdBytes.Length + commandIdBytes.Length + payloadLength.Length + payloadBytes.Length];
            int currentIndex = 0;
            Array.Copy(requestIdBytes, 0, payloadWithoutCrcBytes, currentIndex, requestIdBytes.Length);
            currentIndex += requestIdBytes.Length;
            Array.Copy(commandIdBytes, 0, payloadWithoutCrcBytes, currentIndex, commandIdBytes.Length);
            currentIndex += commandIdBytes.Length;
            Array.Copy(payloadLength, 0, payloadWithoutCrcBytes, currentIndex, payloadLength.Length);
            currentIndex += payloadLength.Length;
            Array.Copy(payloadBytes, 0, payloadWithoutCrcBytes, currentIndex, payloadBytes.Length);
            // These CRC bytes are placed last in the frame.
            byte[] crcBytes = EndianBitConverter.GetBytes(Crc16.ComputeChecksum(payloadWithoutCrcBytes));

            return new AdvancedCommand(
                protocolIdBytes,
                requestIdBytes,
                commandIdBytes,
                payloadLength,
                payloadBytes,
                crcBytes,
                expectedResponseId.Value,
                timeoutOverride);
        }
    }
}
