/*
 * Android IWebSocketService, registered with the Xamarin.Forms DependencyService, built on
 * WebSocket4Net. Connect creates the socket through CreateSocket and opens it. The handlers
 * CreateSocket attaches post "WebSocketState" on every event so listeners can call
 * GetWebSocketState again, and they pass non-empty binary frames to OnDataReceived. The hasClose
 * flag is shared by Close, Send and the Closed handler: once Close has run, neither Send nor an
 * unexpected close starts the reconnect timer until the next Opened event clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using WebSocket4Net;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.WebSocket4NetService_Droid))]

namespace ZendeTix.Droid.Service
{
    /// <summary>
    /// Keeps one WebSocket4Net socket for the last URL passed to Connect. After a close that Close
    /// did not request, it retries every 10 seconds until the socket reports Open or Close is
    /// called.
    /// </summary>
    public class WebSocket4NetService_Droid : IWebSocketService
    {
        /// <summary>
        /// Raised only for binary frames with at least one byte. Text messages are only written to
        /// the console.
        /// </summary>
        public event EventHandler<byte[]> OnDataReceived;
        public WebSocket4Net.WebSocket socket;
        /// <summary>
        /// A one-element list reused by Send. It is cleared before each send and when the socket
        /// opens, so an unsent message is never resent.
        /// </summary>
        List<ArraySegment<byte>> segmnetList;
        ZendeTix.Core.Util.Timer timerReconnection;
        /// <summary>
        /// The last URL passed to Connect. A different URL replaces the socket, and the same URL
        /// reuses it.
        /// </summary>
        private string connectUrl;
        /// <summary>
        /// Set by Close before it closes the socket and cleared by the Opened handler. While it is
        /// true, the Closed handler and Send do not start reconnection.
        /// </summary>
        private bool hasClose = false;
        public WebSocket4NetService_Droid()
        {
            segmnetList = new List<ArraySegment<byte>>();
        }

        /// <summary>
        /// The work runs on the thread pool. The result only says whether an exception escaped, not
        /// whether the socket is open, so callers check GetWebSocketState.
        /// </summary>
        public async Task<bool> Connect(string Url)
        {
            try
            {
                await Task.Run(async () =>
                {
                    if (connectUrl != Url)
                    {
                        if (socket != null)
                        {
                            // Close sets hasClose before it awaits, so the old socket's Closed
                            // handler stops the timer instead of reconnecting. Close returns
                            // before the close finishes, and the 200 ms delay gives that close
                            // time to proceed.
                            Close();
                            await Task.Delay(200);
                        }
                        connectUrl = Url;
                        CreateSocket(Url);
                        socket.Open();
                    }
                    else
                    {
                        // The field is null after a completed Close, so a new socket is built for
                        // the same URL.
                        if (socket == null)
                        {
                            CreateSocket(Url);
                        }
                        // For the same URL, only a new, closed or closing socket is opened. A
                        // connecting or open one is left alone, and open failures are swallowed.
                        if (socket.State == WebSocket4Net.WebSocketState.None || socket.State == WebSocket4Net.WebSocketState.Closed || socket.State == WebSocket4Net.WebSocketState.Closing)
                        {
                            try
                            {
                                socket.Open();
                            }
                            catch (Exception) { }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception from the background work, such as an invalid URL, ends up here and
                // gives false.
                System.Console.WriteLine($"Websocket error= {ex}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the socket and attaches its handlers, but does not open it. Every handler posts
        /// "WebSocketState", and pings are sent automatically at an interval of 5.
        /// </summary>
        private void CreateSocket(string Url)
        {
            socket = new WebSocket4Net.WebSocket(Url);
            //心跳
            socket.EnableAutoSendPing = true;
            socket.AutoSendPingInterval = 5;
            //成功连接时
            socket.Opened += (sender, e) =>
            {
                FormsToolkit.MessagingService.Current.SendMessage("WebSocketState");
                System.Console.WriteLine($"WebSocket4Net Opened .");
                // Clearing the flag makes later unrequested closes reconnect again.
                hasClose = false;
                if (segmnetList != null && segmnetList.Count > 0)
                {
                    segmnetList.Clear();
                }
            };
            //连接出错时
            socket.Error += (sender, e) =>
            {
                FormsToolkit.MessagingService.Current.SendMessage("WebSocketState");
                System.Console.WriteLine($"WebSocket4Net Error , message= {e?.Exception?.Message}");
            };
            //关闭连接时
            socket.Closed += (sender, e) =>
            {
                FormsToolkit.MessagingService.Current.SendMessage("WebSocketState");
                System.Console.WriteLine($"WebSocket4Net Closed .");
                // An unrequested close starts or restarts the 10-second retry timer. A requested
                // close stops any timer that is running.
                if (!hasClose)
                {
                    Reconnection();
                }
                else
                {
                    timerReconnection?.Stop();
                }
            };
            //收到消息
            socket.MessageReceived += (sender, e) =>
            {
                FormsToolkit.MessagingService.Current.SendMessage("WebSocketState");
                System.Console.WriteLine($"WebSocket4Net MessageReceived , message= {e.Message}");
            };
            //收到消息
            socket.DataReceived += (sender, e) =>
            {
                FormsToolkit.MessagingService.Current.SendMessage("WebSocketState");
                if (e.Data != null && e.Data.Length > 0)
                {
                    // The socket is passed as sender, and the received byte array is passed
                    // unchanged.
                    OnDataReceived.Invoke(sender, e.Data);
                }
            };
        }

        /// <summary>
        /// The timer is created once and reused, and every call restarts it. Each tick stops it
        /// when Open, reopens the socket when it is closed or closing, and otherwise waits for
        /// the next tick.
        /// </summary>
        private void Reconnection()
        {
            // The tick closure reads the socket field each time, so it follows a socket that
            // Connect has replaced.
            if (timerReconnection == null)
            {
                timerReconnection = new ZendeTix.Core.Util.Timer(TimeSpan.FromSeconds(10), () =>
                {
                    // After Close has cleared the field, ticks do nothing but keep running.
                    if (socket != null)
                    {
                        if (socket.State == WebSocket4Net.WebSocketState.Open)
                        {
                            timerReconnection.Stop();
                            return;
                        }
                        if (socket.State == WebSocket4Net.WebSocketState.Closed || socket.State == WebSocket4Net.WebSocketState.Closing)
                        {
                            try
                            {
                                socket.Open();
                            }
                            catch (Exception) { }
                        }
                    }
                });
            }
            timerReconnection.Start();
        }

        public int GetWebSocketState()
        {
            // -1 means no socket exists. Otherwise the numeric value of the WebSocket4Net state is
            // returned.
            if (socket == null)
            {
                return -1;
            }
            return (int)socket.State;
        }
        //发送消息
        public bool Send(byte[] message)
        {
            try
            {
                if (segmnetList == null)
                {
                    segmnetList = new List<ArraySegment<byte>>();
                }
                // Only the current message is ever in the list.
                if (segmnetList.Count > 0)
                {
                    segmnetList.Clear();
                }
                segmnetList.Add(new ArraySegment<byte>(message));
                // The message is sent only while the socket is Open, and then the result is true.
                if (socket.State == WebSocket4Net.WebSocketState.Open)
                {
                    socket.Send(segmnetList);
                    return true;
                }
                // When the socket is not open, the message is dropped and false is returned.
                // Reconnection starts first, unless Close was requested.
                if (!hasClose)
                {
                    Reconnection();
                }
                return false;
            }
            catch
            {
                // Any exception returns false, for example when no socket has been created yet.
                return false;
            }
        }

        /// <summary>
        /// async void, so the caller resumes at the first await and cannot wait for the close. All
        /// exceptions are swallowed.
        /// </summary>
        public async void Close()
        {
            try
            {
                // A socket in state None is left in place. Otherwise the socket is disposed after
                // the close completes, and the field cleared if it still holds that socket.
                if (socket != null && socket.State != WebSocket4Net.WebSocketState.None)
                {
                    // The flag is set before the close starts, so the Closed handler stops the
                    // timer instead of reconnecting.
                    hasClose = true;
                    var closingSocket = socket;
                    // ContinueWith runs whether CloseAsync succeeds or fails, so the socket is
                    // disposed either way.
                    await closingSocket.CloseAsync().ContinueWith(closeTask =>
                    {
                        closingSocket.Dispose();
                        if (socket == closingSocket)
                        {
                            socket = null;
                        }
                    });
                }
            }
            catch (Exception ex) { }
        }
    }
}
