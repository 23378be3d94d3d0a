// Stand-in for the small native bridges the game calls: taptic feedback (TapticPlugin.IOSTaptic),
// the device locale (PreciseLocale), local notifications (NotificationManager), and the iOS ARKit and
// installed-app checks. Plain: nothing happens on a device, calls return defaults (no taptic engine,
// no locale, no ARKit unless a test sets it, no app installed); scheduled notifications are recorded.
using System.Collections.Generic;

namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Midium, Heavy }

    public enum NotificationFeedback { Success, Warning, Error }

    public static class IOSTaptic
    {
        public static bool IsSupport() { return false; }
        public static void Impact(ImpactFeedback feedback) { }
        public static void Notification(NotificationFeedback feedback) { }
    }
}

public static class PreciseLocale
{
    public static string GetLanguageID() { return null; }
}

public static class NotificationManager
{
    /// <summary>The notifications scheduled and not cancelled (the game's NotificationParams objects).</summary>
    public static readonly List<object> Scheduled = new List<object>();

    public static void SendCustom(object notificationParams) { Scheduled.Add(notificationParams); }

    public static void CancelAll() { Scheduled.Clear(); }
}

public static class IOSARKitChecker
{
    /// <summary>Set by a test: the device supports ARKit (false by default).</summary>
    public static bool Supported;

    public static bool IsARKitSupported() { return Supported; }
}

public static class IOSAppChecker
{
    public static bool IsAppInstalled(string urlScheme) { return false; }
}
