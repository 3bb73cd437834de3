// Stand-in for the Kochava Unity SDK (Kochava), as this game calls it: it only records the events it is sent.
using System.Collections.Generic;

namespace Kochava
{
    public enum EventType
    {
        login, bossWasDefeted, customEvent, retrieveData, VkIntegrated, FbIntegration, GoogleIntegration, deviceLink,
        challengeEvent, rateMatchEvent, shareEvent, rateAppEvent, fortuneEvent, inviteEvent, registrationComplete,
        dataRestored, AccessRequested, AccessProvided, IOSLinked, AndroidLinked, FacebookLinked, MergeCompleted,
        ChallengeInstall, TitleFightInstall, TournamentoFinalWon, TournamentoRound, SharedProgram, FriendshipRequest,
        NewTournament, TutorialComplete
    }

    public class Event
    {
        public Event(EventType type) { eventName = type.ToString(); }
        public Event(string name) { eventName = name; }
        public string eventName { get; }
        public string userName { get; set; }
        public string userId { get; set; }
        public string description { get; set; }
        public string registrationMethod { get; set; }
    }

    public sealed record SentEvent(string Name, string Info, Event Event);

    public static class Tracker
    {
        static readonly List<SentEvent> sent = new List<SentEvent>();
        static readonly List<Dictionary<string, string>> identityLinks = new List<Dictionary<string, string>>();

        public static IReadOnlyList<SentEvent> Sent { get { lock (sent) return sent.ToArray(); } }
        public static IReadOnlyList<Dictionary<string, string>> IdentityLinks { get { lock (sent) return identityLinks.ToArray(); } }

        public static void SendEvent(Event evt) { lock (sent) sent.Add(new SentEvent(evt?.eventName, null, evt)); }
        public static void SendEvent(string eventName, string eventInfo) { lock (sent) sent.Add(new SentEvent(eventName, eventInfo, null)); }
        public static void SetIdentityLink(Dictionary<string, string> identityLink)
        {
            lock (sent) identityLinks.Add(identityLink == null ? null : new Dictionary<string, string>(identityLink));
        }
        public static void ClearRecorded() { lock (sent) { sent.Clear(); identityLinks.Clear(); } }
    }
}
