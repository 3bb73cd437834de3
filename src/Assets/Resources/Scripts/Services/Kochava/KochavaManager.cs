/*
 * Turns game-side analytics requests into calls on the Kochava tracker. Callers pass an event type
 * plus loosely typed arguments to SendEvent, which picks a private helper by type and casts the
 * arguments it expects. Most helpers build a Kochava.Event and fill the user name and ID from
 * MM_Client.DataManager's current data, so player data must be loaded before those event types are
 * sent. Types with no dedicated case fall through to SendCustomEvent, which is also public for
 * sending events by plain name.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace CockFighter.Client
{
	internal class KochavaManager : IKochavaManager, IService {
		
		public KochavaManager()
		{
		}

        public void Init()
        {
            if(Main.IsServer) {
                return;
            }

        }

        /// <summary>
        /// The positional arguments are unchecked: too few throw IndexOutOfRangeException and wrong
        /// types throw InvalidCastException, before anything is sent. Types such as deviceLink or
        /// challengeEvent ignore whatever arguments are passed.
        /// </summary>
        public void SendEvent(Kochava.EventType eventType, params object[] param) {
            switch(eventType)
            {
                case Kochava.EventType.login:
                    // Expects the user name then the user ID, both strings.
                    SendAutorizeEvent((string)param[0], (string)param[1]);
                    break;
                case Kochava.EventType.bossWasDefeted:
                    BossWasDefeatedEvent((int)param[0]);
                    break;
                case Kochava.EventType.customEvent:
                    // customEvent expects one int and is reported through the tournament helper,
                    // not through SendCustomEvent.
                    TournamentWasDefendedEvent((int)param[0]);
                    break;
                case Kochava.EventType.retrieveData:
                    // Expects the user name then the user ID, in the same order as login.
                    RetrieveDataEvent((string)param[0], (string)param[1]);
                    break;
                case Kochava.EventType.VkIntegrated:
                    // All three platform types share one helper that uses the type's name as both
                    // the event name and the registration method.
                    PlatformIntegrated(eventType);
                    break;
                case Kochava.EventType.FbIntegration:
                    PlatformIntegrated(eventType);
                    break;
                case Kochava.EventType.GoogleIntegration:
                    PlatformIntegrated( eventType);
                    break;
                case Kochava.EventType.deviceLink:
                    // Takes no arguments; the user fields are read from the stored player data
                    // instead.
                    LinkDeviceEvent();
                    break;
                case Kochava.EventType.challengeEvent:
                    // Each of these six types is forwarded to AddMessage with the same value it
                    // arrived with.
                    AddMessage(Kochava.EventType.challengeEvent);
                    break;
                case Kochava.EventType.rateMatchEvent:
                    AddMessage(Kochava.EventType.rateMatchEvent);
                    break;
                case Kochava.EventType.shareEvent:
                    AddMessage(Kochava.EventType.shareEvent);
                    break;
                case Kochava.EventType.rateAppEvent:
                    AddMessage(Kochava.EventType.rateAppEvent);
                    break;
                case Kochava.EventType.fortuneEvent:
                    AddMessage(Kochava.EventType.fortuneEvent);
                    break;
                case Kochava.EventType.inviteEvent:
                    AddMessage(Kochava.EventType.inviteEvent);
                    break;
                default:
                    // Any other type is sent under its enum name, for example a member named X
                    // becomes an event named "X".
                    SendCustomEvent(eventType.ToString());
                    break;

            }
        }

        /// <summary>
        /// Registers the identity link first, then sends a registrationComplete event carrying the
        /// same name and ID.
        /// </summary>
        private void SendAutorizeEvent(string name, string uid) {
            Dictionary<string, string> identityLink = new Dictionary<string, string>();
            identityLink.Add("User Name", name);
            identityLink.Add("User ID", uid);
            Kochava.Tracker.SetIdentityLink(identityLink);
            Kochava.Tracker.SendEvent(new Kochava.Event(Kochava.EventType.registrationComplete) { userName = name, userId = uid});
        }

        private void RetrieveDataEvent(string name, string uid) {
            // The event name is the string form of dataRestored rather than the enum value itself.
            Kochava.Tracker.SendEvent(new Kochava.Event(Kochava.EventType.dataRestored.ToString()) { userName = name, userId = uid});
        }

        private void LinkDeviceEvent() {
            // Reads DataManager.GetData twice; if the data is not loaded this throws, unlike
            // SendCustomEvent, which tolerates it.
            Kochava.Tracker.SendEvent(new Kochava.Event(Kochava.EventType.deviceLink) { userName = MM_Client.DataManager.GetData.playerName, userId = MM_Client.DataManager.GetData.uniqID});
        }

        private void AddMessage(Kochava.EventType type) {

            // Starts at challengeEvent so that challengeEvent, and any type not listed below, is
            // sent as a challengeEvent.
            Kochava.EventType message = Kochava.EventType.challengeEvent;
            switch(type) {
                case Kochava.EventType.rateMatchEvent:
                    message = Kochava.EventType.rateMatchEvent;
                    break;
                case Kochava.EventType.shareEvent:
                    message = Kochava.EventType.shareEvent;
                    break;
                case Kochava.EventType.rateAppEvent:
                    message = Kochava.EventType.rateAppEvent;
                    break;
                case Kochava.EventType.fortuneEvent:
                    message = Kochava.EventType.fortuneEvent;
                    break;
                case Kochava.EventType.inviteEvent:
                    message = Kochava.EventType.inviteEvent;
                    break;
            }

            // The event name and description are the same string, the enum member's name, e.g.
            // shareEvent gives name and description "shareEvent".
            Kochava.Tracker.SendEvent(new Kochava.Event(message.ToString()) { userName = MM_Client.DataManager.GetData.playerName,
                                                                            userId = MM_Client.DataManager.GetData.uniqID,
                                                                            description = message.ToString()
            });
        }

        private void PlatformIntegrated(Kochava.EventType type) {
            // For FbIntegration the event name and registrationMethod are both "FbIntegration".
            Kochava.Tracker.SendEvent(new Kochava.Event(type.ToString()) { userName = MM_Client.DataManager.GetData.playerName, userId = MM_Client.DataManager.GetData.uniqID, registrationMethod = type.ToString()});
        }

		private void BossWasDefeatedEvent(int id) {
            int blockId = id;
            // Serializing a bare int yields a JSON number, so id 3 gives the value string "3".
            string eventValuesJson = JsonWriter.Serialize(blockId);
            // With id 3 the event name is "Boss3" followed by the suffix, with no space between
            // the word and the number.
            Kochava.Tracker.SendEvent("Boss" + id + " deafeated", eventValuesJson);
        }

		private void TournamentWasDefendedEvent(int id) {
            int blockId = id;
            string eventValuesJson = JsonWriter.Serialize(blockId);
            // With id 5 this sends the name "Tournament 5 defended" and the value "5".
            Kochava.Tracker.SendEvent("Tournament " + id + " defended", eventValuesJson);
        }

		public void SendCustomEvent(string evntName) {
			Kochava.Event evnt = new Kochava.Event(evntName);
			// Any exception while reading player data is swallowed, so the event is still sent,
			// just without user name or ID.
			try {
				evnt.userName = MM_Client.DataManager.GetData.playerName;
				evnt.userId = MM_Client.DataManager.GetData.uniqID;
			}
			catch {
			}
			// Sent whether or not the user fields were filled in above.
			Kochava.Tracker.SendEvent(evnt);
		}

		public void MyAttributionHandler( string attributionData )
		{
			// Only logs the received string through the debug manager; the attribution data is not
			// stored or parsed.
			MM_Client.DebugManager.Log("Received attribution data: " + attributionData);
		}

        public void Update()
        {
        }

        public void FixedUpdate()
        {
        }
    }

}
