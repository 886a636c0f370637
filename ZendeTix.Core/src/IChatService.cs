/*
 * Chat connection contract covering setup from a URL and token, connecting, joining a room,
 * sending, read status and an incoming-message event.
 */
using System;
using System.Threading.Tasks;

namespace ZendeTix.Core
{
    public interface IChatService
    {
        Task Initialize(string url, string token);

        Task Connect();

        Task Send(ChatMessage message);

        Task JoinRoom(string userId);

        Task UpdateMessageStatus(MessageRead messageRead);

        event EventHandler<ChatMessage> OnMessageReceived;
    }
}
