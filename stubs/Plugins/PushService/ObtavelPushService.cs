// Stand-in for the push-notification plug-in ObtavelPushService (global namespace). A stand-in written from the game's call in
// src/ (WorldTime.ShowPushChest: a local notification due when a chest opens, scheduled as the application quits), not a copy
// of the plug-in. A device service: it keeps the scheduled notifications in memory and logs them; none is ever shown.
using System.Collections.Generic;
using UnityEngine;

public class ObtavelPushService
{
    /// <summary>A notification as scheduled. The two flags and the extra text are kept as given: their meaning is not
    /// known from the caller (WorldTime passes false, true and "").</summary>
    public sealed class Notification
    {
        internal Notification(long delaySeconds, string title, string message, bool flag1, bool flag2, string extra, string iconName)
        {
            DelaySeconds = delaySeconds; Title = title; Message = message;
            Flag1 = flag1; Flag2 = flag2; Extra = extra; IconName = iconName;
        }
        public long DelaySeconds { get; }
        public string Title { get; }
        public string Message { get; }
        public bool Flag1 { get; }
        public bool Flag2 { get; }
        public string Extra { get; }
        public string IconName { get; }
    }

    readonly List<Notification> scheduled = new List<Notification>();

    ObtavelPushService() { }

    public static ObtavelPushService Instance { get; } = new ObtavelPushService();

    /// <summary>Every notification scheduled so far, oldest first.</summary>
    public IReadOnlyList<Notification> Scheduled => scheduled;

    /// <summary>Schedules a notification to show delaySeconds from now.</summary>
    public void PSShowNotif(long delaySeconds, string title, string message, bool flag1, bool flag2, string extra, string iconName)
    {
        scheduled.Add(new Notification(delaySeconds, title, message, flag1, flag2, extra, iconName));
        Debug.Log($"Push notification scheduled in {delaySeconds} s: \"{title}\" - \"{message}\" (icon {iconName})");
    }
}
