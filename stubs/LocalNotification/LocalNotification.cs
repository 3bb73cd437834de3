// Stand-in for the Android local-notifications plugin (Agasper's LocalNotification class), as this game calls it: it only records what it is asked to show or cancel.
// bgColor is taken as object (the game passes a UnityEngine.Color32) so this project needs no engine reference.
using System;
using System.Collections.Generic;

public class LocalNotification
{
    public sealed record Notification(int Id, TimeSpan Delay, string Title, string Message, object BgColor, bool Sound, bool Vibrate, bool Lights, string BigIcon, string SoundName, string Channel);

    static readonly List<Notification> sent = new List<Notification>();
    static readonly List<int> cancelled = new List<int>();

    public static IReadOnlyList<Notification> Sent { get { lock (sent) return sent.ToArray(); } }
    public static IReadOnlyList<int> Cancelled { get { lock (sent) return cancelled.ToArray(); } }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, object bgColor, bool sound = true, bool vibrate = true,
        bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        lock (sent) sent.Add(new Notification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel));
    }

    public static void SendNotification(int id, long delayMs, string title, string message, object bgColor, bool sound = true, bool vibrate = true,
        bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        SendNotification(id, TimeSpan.FromMilliseconds(delayMs), title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
    }

    public static void CancelNotification(int id) { lock (sent) cancelled.Add(id); }

    public static void ClearRecorded() { lock (sent) { sent.Clear(); cancelled.Clear(); } }
}
