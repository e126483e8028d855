using System;

/// <summary>
/// What one popup shows, and what its two buttons do.
/// </summary>
public class PopupConfig
{
    public string title;
    public string message;
    public string confirmLabel;
    public string cancelLabel;
    public Action onConfirm;
    public Action onCancel;

    /// <summary>
    /// The analytics consent popup. The message lists what AnalyticsManager sends.
    /// </summary>
    public static PopupConfig AnalyticsConsent(Action onAllow, Action onDecline)
    {
        return new PopupConfig
        {
            title = "Help improve the player",
            message = "Allow anonymous usage analytics? It collects app opens, video file types, " +
                      "re-encode results and UI interactions. It never collects file names, paths " +
                      "or anything you type.",
            confirmLabel = "Allow",
            cancelLabel = "Decline",
            onConfirm = onAllow,
            onCancel = onDecline
        };
    }
}
