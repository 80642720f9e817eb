// Stand-in for the push-notification plug-in ObtavelPushService (global namespace). A stand-in written from the game's call in
// src/ (WorldTime.ShowPushChest: a local notification due when a chest opens, scheduled as the application quits), not a copy
// of the plug-in. A device service: it logs the scheduled notifications; none is ever shown.
using UnityEngine;

public class ObtavelPushService
{
    ObtavelPushService() { }

    public static ObtavelPushService Instance { get; } = new ObtavelPushService();

    /// <summary>Schedules a notification to show delaySeconds from now.</summary>
    public void PSShowNotif(long delaySeconds, string title, string message, bool flag1, bool flag2, string extra, string iconName)
    {
        Debug.Log($"Push notification scheduled in {delaySeconds} s: \"{title}\" - \"{message}\" (icon {iconName})");
    }
}
