/*
 * Chat payload carrying sender, receiver, order Guid, body, message type, send time, status and
 * error text, plus raw and thumbnail URLs.
 */
using System;

namespace ZendeTix.Core
{
    public class ChatMessage
    {
        /// <summary>
        /// AvatarUtility.GetChatAvatar compares this with the order's FarmerID to choose which
        /// avatar to show.
        /// </summary>
        public string SenderId { get; set; }
        public string SenderName { get; set; }
        public Guid ServiceOrderId { get; set; }
        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public string Body { get; set; }
        public InstantMessageType Type { get; set; }
        public DateTime SendDateTime { get; set; }
        public string Status { get; set; }
        public string ErrorMessage { get; set; }

        public string RawUrl { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
