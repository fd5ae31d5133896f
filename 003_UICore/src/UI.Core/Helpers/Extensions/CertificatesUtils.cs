using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Helpers
{
    public static class CertificatesUtils
    {
        private static readonly CertificateFileType[] CertificateFileTypes =
        {
            new CertificateFileType("-----BEGIN CERTIFICATE-----", "-----END CERTIFICATE-----", ".pem", FileManagementRequestParameterUploadValue.RootCertificate),
            new CertificateFileType("-----BEGIN CERTIFICATE-----", "-----END CERTIFICATE-----", ".pem", FileManagementRequestParameterUploadValue.DeviceCertificate),
            new CertificateFileType("-----BEGIN RSA PRIVATE KEY-----", "-----END RSA PRIVATE KEY-----", ".key", FileManagementRequestParameterUploadValue.DevicePrivateKey),
            new CertificateFileType("-----BEGIN PRIVATE KEY-----", "-----END PRIVATE KEY-----", ".key", FileManagementRequestParameterUploadValue.DevicePrivateKey)
        };

        /// <summary>
        /// Request for the device's certificate file of the type: its path comes back, empty when the device has none
        /// </summary>
        public static Task<FileManagement> GenerateDownloadRequestParameters(FileManagementRequestParameterDownloadValue certificateType)
        {
            return Task.FromResult(new FileManagement(
                FileManagementCommand.DownloadFile,
                new FileManagementParameter(FileManagementRequestParameter.Download, FileManagementParameterValue<byte>.Create((byte)certificateType))));
        }

        /// <summary>
        /// Upload request for a PEM file, stored by the device as its root certificate (a self-signed certificate),
        /// device certificate or device private key
        /// </summary>
        public static async Task<Result<CommandParametersInfo>> GenerateUploadNotificationParameters(string filePath, CancellationToken cancellationToken)
        {
            var text = File.ReadAllText(filePath);
            var fileType = CertificateFileTypes.FirstOrDefault(x => text.Contains(x.Header) && text.Contains(x.Footer)
                                                                    && (x.Type == FileManagementRequestParameterUploadValue.DevicePrivateKey
                                                                        || IsSelfSigned(text, x) == (x.Type == FileManagementRequestParameterUploadValue.RootCertificate)));
            if (fileType == null)
            {
                return Result.Fail<CommandParametersInfo>($"'{Path.GetFileName(filePath)}' is not a certificate or private key file");
            }

            // The device keeps each kind of certificate file in its own place: the kind is sent instead of a path.
            var parametersInfo = await UploadFileUtils.GenerateUploadNotificationParameters(filePath, string.Empty, cancellationToken).ConfigureAwait(false);
            if (parametersInfo.IsFailure)
            {
                return parametersInfo;
            }

            var parameters = parametersInfo.Value.CommandParameters.FileManagementParameters;
            parameters.RemoveAll(x => x.FileManagementRequestParameter == FileManagementRequestParameter.RequestingPath);
            parameters.Add(new FileManagementParameter(FileManagementRequestParameter.Upload, FileManagementParameterValue<byte>.Create((byte)fileType.Type)));

            return parametersInfo;
        }

        private static bool? IsSelfSigned(string text, CertificateFileType fileType)
        {
            var start = text.IndexOf(fileType.Header, StringComparison.Ordinal) + fileType.Header.Length;
            var end = text.IndexOf(fileType.Footer, start, StringComparison.Ordinal);
            try
            {
                var certificate = new X509Certificate2(Convert.FromBase64String(text.Substring(start, end - start)));
                return certificate.Subject == certificate.Issuer;
            }
            catch (Exception e) when (e is FormatException || e is System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }
    }
}
