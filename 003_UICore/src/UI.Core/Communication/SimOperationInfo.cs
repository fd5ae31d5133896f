/*
 * Maps a SIM operation's result code, "0" through "5", to a readable message. Any other code,
 * including null, " 0" or "00", becomes "Unknown error". The operation code is stored as given.
 */
namespace UI.Core.Communication
{
    public class SimOperationInfo
    {
        public string OperationCode { get; private set; }

        public string Result { get; private set; }

        public bool Success { get; private set; }

        public SimOperationInfo(string operationCode, string resultCode)
        {
            OperationCode = operationCode;
            // Stays false for every code except "0".
            Success = false;

            switch (resultCode)
            {
                case "0":
                    Result = "Success";
                    Success = true;
                    break;
                case "1":
                    Result = "Bad arguments";
                    break;
                case "2":
                    Result = "Modem not ready can’t do requested operation";
                    break;
                case "3":
                    Result = "Operation error";
                    break;
                case "4":
                    Result = "Operation timeout";
                    break;
                case "5":
                    Result = "File System error";
                    break;
                default:
                    Result = "Unknown error";
                    break;
            }
        }
    }
}
