/*
 * Display-side chat model whose sender and receiver carry ImageSource avatars. MessageRead is a
 * separate field-only record holding a user ID, an optional order Guid and a time.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core
{
    public class MessageRead
    {
        public string UserID;
        public Guid? OrderID;
        public DateTime DateTime;
    }

    public class InstantMessage
    {
        public string Id { get; set; }
        public string ThreadId { get; set; }

        public string SenderId { get; set; }
        public string SenderName{ get; set; }
        public ImageSource SenderAvatar{ get; set; }

        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public ImageSource ReceiverAvatar { get; set; }

        public string Body { get; set; }
        public InstantMessageType Type { get; set; }
        public DateTime SendDateTime { get; set; }
        public string SendDateTimeText { get; set; }

        /// <summary>
        /// True whenever SendDateTimeText is non-empty, so setting that text to null or empty hides
        /// the timestamp; SendDateTime itself is never consulted.
        /// </summary>
        public bool IsShowSendDateTime
        {
            get{ return !string.IsNullOrEmpty (SendDateTimeText); }
        }

        public InstantMessageDirection Direction { get; set; }
        public string RawUrl { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
