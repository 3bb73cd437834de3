/*
 * Defines serializable message records. GlobalMessage carries an id, title, body text, type,
 * status and date. GlobalDirectMessage adds a sender name and can call SendMessage from its
 * constructor when isToSend is true.
 */
using CockFighter.Client;
using System;

namespace CockFighter
{
    [Serializable]
    public class GlobalMessage
    {
        public string gmMessageId;
        public string messageTitle;
        public string messageData;
        public Enumerators.GlobalMessageType gmType;
        public Enumerators.GlobalMessageStatus status;
        public DateTime messageDate;

        public GlobalMessage() { }

        public GlobalMessage(string messageId,
            Enumerators.GlobalMessageType type,
            Enumerators.GlobalMessageStatus status,
            DateTime messageDate,
            string messageTitle, string messageData)
        {
            gmMessageId = messageId;
            gmType = type;
            this.status = status;
            this.messageDate = messageDate;
            this.messageData = messageData;
            this.messageTitle = messageTitle;
        }

        /// <summary>
        /// Virtual hook with an empty body here; GlobalDirectMessage's constructor calls it when
        /// isToSend is true.
        /// </summary>
        public virtual void SendMessage() { }

    }

    [Serializable]
    public class GlobalDirectMessage : GlobalMessage
    {
        public string sender;
        public string senderId;

        public GlobalDirectMessage() : base() { }

        public GlobalDirectMessage(string messageId,
            Enumerators.GlobalMessageType type,
            Enumerators.GlobalMessageStatus status,
            DateTime messageDate,
            string messageTitle, string messageData, string sender, bool isToSend = false) :
                base(messageId, type, status, messageDate, messageTitle, messageData)
        {
            this.sender = sender;

            // SendMessage is virtual, so a subclass override runs here, before that subclass's own
            // constructor body has executed.
            if(isToSend)
            SendMessage();
        }
    }
}
