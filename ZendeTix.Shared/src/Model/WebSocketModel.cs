/*
 * Holds the WebSocket key and server URL statically, and resolves an IWebSocketService from the
 * XLabs Resolver for each new instance.
 */
using ZendeTix.Core.Interface;
using XLabs.Ioc;

namespace ZendeTix.Shared.Model
{
    public class WebSocketModel
    {
        public static readonly string Key = "YOUR_WEBSOCKET_KEY";

        public static string wsURL = "ws://chatserver.example:8001/api/WSChat";

        /// <summary>
        /// Resolved at construction, so IWebSocketService must already be resolvable before
        /// creating an instance.
        /// </summary>
        public IWebSocketService _ws = Resolver.Resolve<IWebSocketService>();
    }
}
