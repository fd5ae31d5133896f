using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Reply to a certificate download request: the certificate's path in the device, empty when it has none
    /// </summary>
    internal sealed class CertificateExistanceInDeviceParser
    {
        private readonly AdvancedResponse _response;

        public CertificateExistanceInDeviceParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result<string> GetValue()
        {
            var parameters = FileManagementResponse.GetParameters(_response);

            // Fails on a nonzero return code or when the Path parameter is missing or not a
            // string.
            return parameters.IsFailure
                ? Result.Fail<string>(parameters.Error)
                : parameters.Value.Get<string>(FileManagementResponse.Path);
        }
    }
}
