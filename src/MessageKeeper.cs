/*
 * Keeps every recorded message in memory, one per line, so that a caller can read the whole log
 * back as a single string at any time.
 */
using System.Text;

namespace odct
{
    /// <summary>
    /// Message recorder that keeps all messages in memory.
    /// </summary>
    public class MessageKeeper : MessageRecorder
    {
        private StringBuilder messages;

        public MessageKeeper()
        {
            messages = new StringBuilder();
        }

        public string GetMessages()
        {
            return messages.ToString();
        }

        protected override void RecordMessage(string formattedMessage)
        {
            // AppendLine ends each message with Environment.NewLine, so GetMessages returns the
            // messages in the order they were recorded.
            messages.AppendLine(formattedMessage);
        }
    }
}
