/*
 * Keeps one global, ever-growing list of text messages tagged with a type, and returns the newest
 * three texts for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace PoniesVsDragons
{
    static class Logger
    {
        private static List<Message> messages = new List<Message>();

        public static List<Message> Messages
        {
            get { return Logger.messages; }
            set { Logger.messages = value; }
        }

        public static void AddMessage(string message, MessageType messageType)
        {
            messages.Add(new Message(message, messageType));
        }

        public static List<string> GetLastThreeMessages()
        {
            // With fewer than three messages Skip gets a count of zero or below and returns the
            // whole list, so two stored messages give two strings, oldest first.
            return messages.Skip(messages.Count - 3).Select(m => m.Content).ToList();
        }
    }

    struct Message
    {
        private string content;
        private MessageType type;

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public MessageType Type
        {
            get { return type; }
            set { type = value; }
        }

        public Message(string content, MessageType type)
        {
            this.content = content;
            this.type = type;
        }
    }
}
