/*
 * Holds the parts of one binary advanced-command frame and, at construction, joins them into one
 * byte array in a fixed order: protocol ID, request ID, command ID, payload length, payload, CRC.
 * The constructor keeps the caller's arrays by reference in the part fields and passes them to
 * CreateArray, which throws ArgumentNullException for any null part. Bytes is a separate array
 * built once, so it does not follow later changes to the input arrays, while the part properties
 * return the very arrays passed in.
 */
using System;

using SerialPortWrapper;

using ResponseId = UI.Core.Helpers.Enums.AdvancedCommand.ResponseId;

namespace UI.Core.Communication.Commands.AdvancedCommands
{
    /// <summary>
    /// Advanced command representation
    /// </summary>
    public sealed class AdvancedCommand : ICommand
    {
        /// <summary>
        /// Concatenated frame returned by Bytes; it is built from copies of the parts, so it is
        /// independent of the arrays held in the other fields.
        /// </summary>
        private readonly byte[] _bytes;
        private readonly byte[] _protocolId;
        private readonly byte[] _requestId;
        private readonly byte[] _commandId;
        private readonly byte[] _payloadLength;
        private readonly byte[] _payloadBytes;
        private readonly byte[] _crc;
        private readonly int _timeoutOverride;
        private readonly ResponseId _expectedResponseId;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedCommand"/> class
        /// </summary>
        /// <param name="protocolId">Protocol identification</param>
        /// <param name="requestId">Request identification</param>
        /// <param name="commandId">Command identification</param>
        /// <param name="payloadLength">Payload length</param>
        /// <param name="payloadBytes">Payload bytes</param>
        /// <param name="crc">Checksum</param>
        /// <param name="expectedResponseId">Expected responseId</param>
        /// <param name="timeoutOverride">Timeout value for this particular command, if omitted (0 or negative), default value is used.</param>
        public AdvancedCommand(
            byte[] protocolId,
            byte[] requestId,
            byte[] commandId,
            byte[] payloadLength,
            byte[] payloadBytes,
            byte[] crc,
            ResponseId expectedResponseId,
            int timeoutOverride = default)
        {
            // Fields are assigned before CreateArray validates the parts; if any part is null the
            // constructor throws and no instance is produced.
            _protocolId = protocolId;
            _requestId = requestId;
            _commandId = commandId;
            _payloadLength = payloadLength;
            _payloadBytes = payloadBytes;
            _crc = crc;
            _expectedResponseId = expectedResponseId;
            _timeoutOverride = timeoutOverride;
            _bytes = CreateArray(protocolId, requestId, commandId, payloadLength, payloadBytes, crc);
        }

        /// <summary>
        /// Returns the same array the caller passed, not a copy, so changing its contents changes
        /// this property but not Bytes.
        /// </summary>
        public byte[] ProtocolId => _protocolId;

        public byte[] RequestId => _requestId;

        public byte[] CommandId => _commandId;

        public byte[] PayloadLength => _payloadLength;

        public byte[] PayloadBytes => _payloadBytes;

        public byte[] Crc => _crc;

        public int TimeoutOverride => _timeoutOverride;

        public ResponseId ExpectedResponseId => _expectedResponseId;

        public byte[] Bytes => _bytes;

        /// <summary>
        /// Checks that every part is non-null, then copies the parts back to back into one array
        /// sized to the sum of their lengths; empty parts are allowed and add nothing.
        /// </summary>
        private static byte[] CreateArray(
            byte[] protocolId, byte[] requestId, byte[] commandId, byte[] payloadLength, byte[] payloadBytes, byte[] crc)
        {
            if (protocolId == null)
            {
                throw new ArgumentNullException(nameof(protocolId));
            }

            if (requestId == null)
            {
                throw new ArgumentNullException(nameof(requestId));
            }

            if (commandId == null)
            {
                throw new ArgumentNullException(nameof(commandId));
            }

            if (payloadLength == null)
            {
                throw new ArgumentNullException(nameof(payloadLength));
            }

            if (payloadBytes == null)
            {
                throw new ArgumentNullException(nameof(payloadBytes));
            }

            if (crc == null)
            {
                throw new ArgumentNullException(nameof(crc));
            }

            // Example: part lengths 1, 4, 2, 2, 3 and 2 give a 14-byte array with protocol ID at
            // index 0, request ID at 1–4, command ID at 5–6, length at 7–8, payload at 9–11 and
            // CRC at 12–13.
            var bytes = new byte[protocolId.Length + requestId.Length + commandId.Length + payloadLength.Length + payloadBytes.Length + crc.Length];
            var currentIndex = 0;
            Array.Copy(protocolId, 0, bytes, currentIndex, protocolId.Length);
            // currentIndex advances by each part's length so the next part starts right after the
            // previous one; reordering these copies would change the frame layout.
            currentIndex += protocolId.Length;
            Array.Copy(requestId, 0, bytes, currentIndex, requestId.Length);
            currentIndex += requestId.Length;
            Array.Copy(commandId, 0, bytes, currentIndex, commandId.Length);
            currentIndex += commandId.Length;
            Array.Copy(payloadLength, 0, bytes, currentIndex, payloadLength.Length);
            currentIndex += payloadLength.Length;
            Array.Copy(payloadBytes, 0, bytes, currentIndex, payloadBytes.Length);
            currentIndex += payloadBytes.Length;
            Array.Copy(crc, 0, bytes, currentIndex, crc.Length);

            return bytes;
        }
    }
}
