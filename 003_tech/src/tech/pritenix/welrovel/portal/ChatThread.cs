/*
 * Groups a chat thread's id, display name, participants and messages, all starting empty rather
 * than null.
 */
using System.Collections.Generic;

namespace tech.pritenix.welrovel.portal
{
    public class ChatThread
    {
        public string ThreadId { get; set; } = "";
        public string ThreadName { get; set; } = "";
        public List<string> Participants { get; set; } = new();
        public List<APP_ChatMessage> Messages { get; set; } = new();
    }
}
