/*
 * Declares the asynchronous internal-status operations. These reset the sent and received SMS and
 * data counters, read general, extended, IO, OBD and LVCAN status as ResponseValue lists, and read
 * LvCan program numbers. They also format the micro SD card, fetch sensor ids as raw bytes by
 * SensorType, check the TSM connection, and read one status parameter by id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;
using UI.Core.Conventions;
using UI.Core.Helpers.Enums;
using SerialPortWrapper;

namespace UI.Core
{
    public interface IInternalStatus
    {
        Task<Result> OnResetReceivedSms(CancellationToken cancellationToken);
        Task<Result> OnResetSentSms(CancellationToken cancellationToken);
        Task<Result> OnResetReceivedData(CancellationToken cancellationToken);
        Task<Result> OnResetSentData(CancellationToken cancellationToken);
        Task<Result<List<ResponseValue>>> OnGetInternalStatus(CancellationToken cancellationToken);
        /// <summary>
        /// Reads only the one extended status group chosen by the caller.
        /// </summary>
        Task<Result<List<ResponseValue>>> OnGetExtendedStatusGroup(ExtendedStatusDataGroups extendedStatusDataGroup, CancellationToken cancellationToken);
        Task<Result<List<ResponseValue>>> OnGetIoStatus(CancellationToken cancellationToken);
        Task<Result<List<ResponseValue>>> OnGetObdStatus(CancellationToken cancellationToken);
        Task<Result<List<ResponseValue>>> OnGetLvcanStatus(CancellationToken cancellationToken);
        Task<Result<List<ushort>>> OnGetLvCanProgramNumbers(CancellationToken cancellationToken);
        Task<Result> OnFormatMicroSd(CancellationToken cancellationToken);
        /// <summary>
        /// The ids come back as a raw byte array, so splitting it into individual ids is left to
        /// the caller.
        /// </summary>
        Task<Result<byte[]>> GetSenorsIds(SensorType sensorType, CancellationToken cancellationToken);
        Task<Result> OnCheckTsmConnection(CancellationToken cancellationToken);
        Task<Result<AdvancedResponse>> GetSingleParameterData(DeviceStatusParameterId parameterId, CancellationToken cancellationToken);
    }
}
