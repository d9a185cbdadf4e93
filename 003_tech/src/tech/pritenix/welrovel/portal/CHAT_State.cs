/*
 * Holds the chat thread list and the selected thread id; the id starts equal to the single preset
 * thread's id, so a fresh state already points at an existing entry.
 */
using System.Collections.Generic;

namespace tech.pritenix.welrovel.portal
{
    public class CHAT_State
    {
        public List<ChatThread> Chats { get; set; } = new List<ChatThread>()
        {
            new ChatThread() { ThreadId = "00000000000000000000000000000000", ThreadName = " - volný - " }
        };
        public string CurrentChatId { get; set; } = "00000000000000000000000000000000";
    }
}
