/*
 * Keeps a list of global messages. Adds through AddGlobalMessage leave at most one entry per
 * gmMessageId, and the class offers lookup, existence checks and removal.
 */
using CockFighter.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CockFighter
{
    [Serializable]
    public class GlobalMessagePack
    {
        public List<GlobalMessage> packOfGlobalMessages;

        public GlobalMessagePack()
        {
            packOfGlobalMessages = new List<GlobalMessage>();
        }

        /// <summary>
        /// Replaces any message with the same id and moves it to the end of the list. A challenge
        /// invite dated more than one day before server time is not stored; a delete request for it
        /// goes to the server instead. Any earlier copy with that id has already been removed by
        /// then.
        /// </summary>
        public void AddGlobalMessage(GlobalMessage message, bool isNewMessage = false)
        {
            var messageF = packOfGlobalMessages.FirstOrDefault(x => x.gmMessageId == message.gmMessageId);

            if (messageF != null)
                packOfGlobalMessages.Remove(messageF);

            if (message.gmType == Enumerators.GlobalMessageType.CHALENGE_INVITE
                && message.messageDate < MM_Client.TimerManager.ServerTime - new TimeSpan(1, 0, 0, 0))
            {
                MM_Client.NetworkManager.Request_DeleteMessages(new List<string>() { message.gmMessageId });
                return;
            }

            packOfGlobalMessages.Add(message);

            if(isNewMessage)
                Send();
        }

        private void Send()
        {
        }

        /// <summary>
        /// Matches by the list's equality check rather than by id, so a different object carrying
        /// the same id stays in the list.
        /// </summary>
        public void RemoveMessage(GlobalMessage message)
        {
            if (packOfGlobalMessages.Contains(message))
            {
                packOfGlobalMessages.Remove(message);
            }
        }
        /// <summary>
        /// Returns the first message with that id, or null when none matches; CheckExist relies on
        /// that null.
        /// </summary>
        public GlobalMessage GetMessageById(string id)
        {
            var message = packOfGlobalMessages.FirstOrDefault(x => x.gmMessageId == id);

            return message;
        }

        public bool CheckExist(string id)
        {
            var message = GetMessageById(id);

            if (message == null)
                return false;

            return true;
        }


    }
}
