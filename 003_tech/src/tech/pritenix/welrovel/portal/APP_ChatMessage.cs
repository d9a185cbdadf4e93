/*
 * Holds one chat message as a mutable record: its thread, company and document links, sender, text
 * and creation time, delivery state with send attempt count and last attempt time, and who has
 * read it.
 */
using System;
using System.Collections.Generic;
using PRITENIX.HUB;

namespace tech.pritenix.welrovel.portal
{
    public class APP_ChatMessage
    {
        public string Id { get; set; } = "";
        public string ThreadId { get; set; } = "";
        public string ThreadNAme { get; set; } = "";
        public string CompanyId { get; set; } = "";
        public string DocumentId { get; set; } = "";

        public string SenderId { get; set; } = "";
        public string SenderName { get; set; } = "";

        public string Text { get; set; } = "";
        public DateTime CreatedAt { get; set; }
        public ChatDeliveryState Delivery { get; set; }
        public int SendAttempts { get; set; }
        public DateTime? LastAttemptAt { get; set; }

        public HashSet<string> ReadBy { get; set; } = new();
    }
}
