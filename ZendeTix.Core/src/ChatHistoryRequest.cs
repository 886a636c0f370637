/*
 * Data holder pairing a service order Guid with a LastDateTime value.
 */
using System;
namespace ZendeTix.Core
{
    public class ChatHistoryRequest
    {
        public Guid ServiceOrderId { get; set; }

        public DateTime LastDateTime { get; set; }
    }
}
