/*
 * Notification kinds numbered 0 to 18; Hide is 0, so a default value is Hide, and the rest cover
 * results, prompts, captures and file transfers.
 */
namespace UI.Core.Helpers.Enums
{
    public enum NotificationType
    {
        Hide = 0,
        Success = 1,
        Failure = 2,
        Info = 3,
        YesNo = 4,
        KeywordInput = 5,
        Unlock = 6,
        Disconnect = 7,
        Coordinates = 8,
        PinInput = 9,
        LogCapture = 10,
        DumpCapture = 11,
        AccCapture = 12,
        FilesUploading = 13,
        FilesDownloading = 14,
        FilesDeleting = 15,
        Processing = 16,
        IccidActivationCodeInput = 17,
        SaveConfiguration = 18,
    }
}
