/*
 * Wraps System.Net.WebSockets.ClientWebSocket. Connect opens a new client and starts a
 * long-running receive loop that passes each received chunk to OnDataReceived. Send writes one
 * binary message, and Close starts closing and disposes the client. The client and token source
 * are static, so every instance shares the ones most recently created.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using ZendeTix.Core.Interface;

namespace ZendeTix.Droid.Service
{
    public class WebSocketService_Droid
    {
        /// <summary>
        /// The receive buffer size. A longer message arrives in several reads, each raised as its
        /// own event. For example, a 10,000-byte message gives events of 4096, 4096 and 1808 bytes.
        /// </summary>
        static readonly int MAX_LEN = 4096;
        /// <summary>
        /// Static and replaced by both the constructor and Connect, so the last call wins for every
        /// instance.
        /// </summary>
        public static ClientWebSocket client;
        public static CancellationTokenSource cts;
        public event EventHandler<byte[]> OnDataReceived;
        public WebSocketService_Droid()
        {
            client = new ClientWebSocket();
            cts = new CancellationTokenSource();
        }

        public async Task<bool> Connect(string Url)
        {
            try
            {
                // A ClientWebSocket can connect only once, so each Connect builds a new client and
                // token source.
                client = new ClientWebSocket();
                cts = new CancellationTokenSource();
                await client.ConnectAsync(new Uri(Url), cts.Token);
                var sender = new Object();
                // StartNew with an async lambda is not awaited. Connect returns true once the
                // handshake has finished, while the loop keeps running in the background.
                var task = Task.Factory.StartNew(async () =>
                {
                    var buffer = new ArraySegment<byte>(new byte[MAX_LEN]);
                    // The outer loop runs while the socket is Open. The inner loop reads frames
                    // until the end of the current message.
                    while (client.State == WebSocketState.Open)
                    {
                        System.Console.WriteLine($"Websocket state {client.State}");
                        WebSocketReceiveResult result = null;
                        do
                        {
                            buffer = new ArraySegment<byte>(new byte[MAX_LEN]);
                            result = await client.ReceiveAsync(buffer, cts.Token);
                            if (result != null && result.Count > 0)
                            {
                                // Only the bytes actually filled are copied and passed on.
                                // Zero-byte reads raise nothing.
                                OnDataReceived.Invoke(sender, buffer.Take(result.Count).ToArray());
                            }
                        }
                        while (!result.EndOfMessage);
                    }
                }, cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Websocket error= {ex}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the bytes as one complete binary message. The result is false when the socket is
        /// not Open or when sending throws.
        /// </summary>
        public async Task<bool> Send(byte[] message)
        {
            try
            {
                var bufferSend = new ArraySegment<byte>(message);
                if (client.State == WebSocketState.Open)
                {
                    await client.SendAsync(bufferSend, WebSocketMessageType.Binary, true, cts.Token);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public int GetWebSocketState()
        {
            // With no client, the numeric value of WebSocketState.None is returned.
            if (client == null)
            {
                return (int)WebSocketState.None;
            }
            return (int)client.State;
        }

        /// <summary>
        /// CloseAsync is started without being awaited, and the client is disposed right away. A
        /// client in state None is left alone.
        /// </summary>
        public void Close()
        {
            try
            {
                if (client != null && client.State != WebSocketState.None)
                {
                    client.CloseAsync(WebSocketCloseStatus.Empty, string.Empty, cts.Token);
                    client.Dispose();
                }
            }
            catch (Exception ex) { }
        }
    }
}
