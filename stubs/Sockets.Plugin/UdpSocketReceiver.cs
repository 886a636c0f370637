// Stand-in for the Sockets.Plugin package (not served here): a UDP receiver on System.Net.Sockets that
// raises MessageReceived for every datagram arriving on the port it listens on.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin.Abstractions
{
    public class UdpSocketMessageReceivedEventArgs : EventArgs
    {
        public UdpSocketMessageReceivedEventArgs(string remoteAddress, int remotePort, byte[] byteData)
        {
            RemoteAddress = remoteAddress;
            RemotePort = remotePort;
            ByteData = byteData;
        }

        public string RemoteAddress { get; }
        public int RemotePort { get; }
        public byte[] ByteData { get; }
    }
}

namespace Sockets.Plugin
{
    public class UdpSocketReceiver
    {
        UdpClient client;

        public event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Binds to the port on all addresses and starts receiving. The port is bound with
        /// address reuse, so a second receiver on the same port (the app makes a new one per run
        /// and never stops the old) does not fail.
        /// </summary>
        public Task StartListeningAsync(int port)
        {
            if (client != null)
                throw new InvalidOperationException("Already listening.");
            var udp = new UdpClient(AddressFamily.InterNetwork);
            try
            {
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.EnableBroadcast = true;
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            }
            catch
            {
                udp.Dispose();
                throw;
            }
            client = udp;
            Task.Run(() => ReceiveLoop(udp));
            return Task.CompletedTask;
        }

        public Task StopListeningAsync()
        {
            client?.Dispose();
            client = null;
            return Task.CompletedTask;
        }

        async Task ReceiveLoop(UdpClient udp)
        {
            while (true)
            {
                UdpReceiveResult received;
                try
                {
                    received = await udp.ReceiveAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (client != udp)
                        return;
                    continue;
                }
                MessageReceived?.Invoke(this, new UdpSocketMessageReceivedEventArgs(
                    received.RemoteEndPoint.Address.ToString(), received.RemoteEndPoint.Port, received.Buffer));
            }
        }
    }
}
