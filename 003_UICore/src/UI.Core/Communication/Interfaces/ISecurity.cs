/*
 * Security operations on a connected device: keyword set, enter, change, remove and status, unlock
 * codes, SIM PIN actions, certificate listing, upload, download and deletion, and ICCID binding.
 * Each returns a Task of Result, some carrying KeywordInfo, SimOperationInfo or an
 * AdvancedResponse.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.Communication;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;
using UI.Core.Conventions;

namespace UI.Core
{
    public interface ISecurity
    {
        Task<Result<KeywordInfo>> GetKeywordStatus(CancellationToken cancellationToken);

        /// <summary>
        /// Overload taking the port and a flag that turns logging off for this query.
        /// </summary>
        Task<Result<KeywordInfo>> GetKeywordStatus(string port, bool disableLog, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> EnterKeyword(string keyword, CancellationToken cancellationToken);

        Task<Result<string>> OnGetUnlockCode(string port, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> UnlockDevice(string code, CancellationToken token);

        Task<Result<KeywordInfo>> ChangeKeyword(string changeOldKeyword, string changeNewKeyword, CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> RemoveKeyword(CancellationToken cancellationToken);

        Task<Result<KeywordInfo>> SetKeyword(string setKeywordText, string setKeywordTextRepeat, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike IConnectionManager.SimPinOperation, no port is passed here.
        /// </summary>
        Task<Result<SimOperationInfo>> OnSimPinOperationAsyncCommand(
            SimPinOperationCode operationCode,
            string currentPin,
            string newPin,
            CancellationToken cancellationToken);

        Task<Result<List<CertificateInDeviceInfo>>> ListExistingCertificateFiles(CancellationToken cancellationToken);

        Task<Result> UploadCertificateFilesToDevice(string[] paths, CancellationToken cancellationToken);

        /// <summary>
        /// Takes many device paths but a single local save path.
        /// </summary>
        Task<Result> DownloadCertificateFilesFromDevice(List<string> certificateFilesPaths, string fileSavePath, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes several paths in one call, whereas the connection manager deletes one path per
        /// call.
        /// </summary>
        Task<Result> DeleteFilesFromDevice(IEnumerable<string> paths, CancellationToken cancellationToken);

        Task<Result<AdvancedResponse>> GetIccidBindStatus(CancellationToken cancellationToken);

        /// <summary>
        /// No timeout override here, unlike the connection manager's BindIccid and UnlockIccid.
        /// </summary>
        Task<Result<AdvancedResponse>> BindIccid(string activationCode, CancellationToken cancellationToken);

        Task<Result<AdvancedResponse>> UnlockIccid(string activationCode, CancellationToken cancellationToken);
    }
}
