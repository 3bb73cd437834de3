// Stand-in for the Android local-notifications plugin (Agasper's LocalNotification class), as this game calls it: nothing is shown or cancelled.
// bgColor is taken as object (the game passes a UnityEngine.Color32) so this project needs no engine reference.
using System;

public class LocalNotification
{
    /// <summary>
    /// Does nothing here; the plugin schedules an Android notification after the delay.
    /// </summary>
    public static void SendNotification(int id, TimeSpan delay, string title, string message, object bgColor, bool sound = true, bool vibrate = true,
        bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
    }

    public static void SendNotification(int id, long delayMs, string title, string message, object bgColor, bool sound = true, bool vibrate = true,
        bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
    }

    public static void CancelNotification(int id) { }
}
