/*
 * Settable bag that describes one request: command id, the ack and nack response ids to expect,
 * the payload bytes and a response timeout.
 */
using AdvancedCommand = UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Models
{
    public class StatusTransferArgs
    {
        public AdvancedCommand.CommandId RequestId { get; set; }

        public AdvancedCommand.ResponseId ResponseAckId { get; set; }

        public AdvancedCommand.ResponseId ResponseNackId { get; set; }

        public byte[] PayloadBytes { get; set; }

        public int ResponseTimeout { get; set; }
    }
}
