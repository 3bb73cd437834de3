// Stand-in for the Kochava Unity SDK (Kochava), as this game calls it: the events it is sent go nowhere.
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
        /// <summary>
        /// Both constructors drop their argument, so an Event here carries no type or name, unlike
        /// Kochava's event, which keeps it.
        /// </summary>
        public Event(EventType type) { }
        public Event(string name) { }
        public string userName { get; set; }
        public string userId { get; set; }
        public string description { get; set; }
        public string registrationMethod { get; set; }
    }

    public static class Tracker
    {
        public static void SendEvent(Event evt) { }
        public static void SendEvent(string eventName, string eventInfo) { }
        public static void SetIdentityLink(Dictionary<string, string> identityLink) { }
    }
}
