/*
 * Declares asynchronous capture operations: collecting a log into a StringBuilder within a
 * timeout, writing a dump into a directory, and starting, stopping and uploading Acc capture data,
 * which comes back as a list of AccResult.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.Communication.Models;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;

namespace UI.Core
{
    public interface ICapture
    {
        Task<Result<System.Text.StringBuilder>> CaptureLog(TimeSpan logCaptureTimeout, CancellationToken cancellationToken);
        Task<Result> CaptureDump(string directoryPath, CancellationToken cancellationToken);
        Task<Result> StartCaptureAcc(int accCaptureTime, CancellationToken cancellationToken);
        Task<Result> StopCaptureAcc(CancellationToken cancellationToken);
        Task<Result<List<AccResult>>> UploadAccData(string logDir, CancellationToken cancellationToken);
    }
}
