// Stand-in of the ZendeTix backend and of the display devices it commands (not the real server):
// the WebSocket at /api/WSChat in the app's binary frame format (ZendeTix.Shared Model/wsMessage.cs) and the
// devices behind it. Each device keeps its state (power, brightness, playing file, online, memory
// full) and answers a control frame (46) with a state frame (26), a Wi-Fi frame (47) with a
// feedback frame (28), and a file-modify frame (49) with a feedback frame; it reports fetching
// new playlist files with upload-progress frames (27).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace ZendeTix.Server
{
    /// <summary>
    /// The app's eControl values (wsMessage_Control.Value), kept in this one place.
    /// </summary>
    internal static class Control
    {
        public const byte End = 0, Play = 1, Pause = 2, Off = 3, On = 4, Restart = 5, PlayFile = 6, Brightness = 7, AngleConform = 8, MergePosition = 9;
        public static string Name(byte v) => v switch
        {
            End => "End", Play => "Play", Pause => "Pause", Off => "Off", On => "On", Restart => "Restart",
            PlayFile => "PlayFile", Brightness => "Brightness", AngleConform => "AngleConform", MergePosition => "MergePosition", _ => "control " + v,
        };
    }

    internal sealed class Hub
    {
        public const byte HeartBeat = 0, DevStats = 26, UploadProgress = 27, Feedback = 28, DevControl = 46, Wifi = 47, FileModify = 49;

        sealed class Conn
        {
            public WebSocket Ws; public int Uid;
            public readonly Channel<byte[]> Out = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
        }

        readonly Store S;
        readonly ServerHost H;
        readonly List<Conn> _conns = new();

        public Hub(Store store, ServerHost host) { S = store; H = host; }

        public int Connections { get { lock (_conns) return _conns.Count; } }

        // ---------------------------------------------------------------- frames
        /// <summary>0xFA 0xF0, UInt16 length of the whole frame, cmd, Int32 source, Int32 dest, body, XOR, 0xFE.</summary>
        public static byte[] Frame(byte cmd, int source, int dest, byte[] body)
        {
            var b = new byte[13 + body.Length + 2];
            b[0] = 0xFA; b[1] = 0xF0;
            BinaryPrimitives.WriteUInt16LittleEndian(b.AsSpan(2), (ushort)b.Length);
            b[4] = cmd;
            BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(5), source);
            BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(9), dest);
            body.CopyTo(b, 13);
            byte sum = 0;
            for (int i = 0; i < b.Length - 2; i++) sum ^= b[i];
            b[^2] = sum; b[^1] = 0xFE;
            return b;
        }

        /// <summary>wsMessage_DevStats: 41 bytes.</summary>
        static byte[] StateFrame(Device d, byte controlIndex, int dest)
        {
            var body = new byte[26];
            body[0] = 0; // Type: a single device
            BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(1), d.Id);
            body[5] = (byte)((d.Open ? 1 : 0) | ((d.PlayStats & 0x03) << 1) | ((d.Brightness & 0x0F) << 4));
            body[6] = d.Brightness;                 // S
            body[7] = !d.Online ? (byte)0xFF : d.MemoryFull ? (byte)0xFE : (byte)0x00; // Parameter: 0xFF offline, 0xFE memory full
            body[8] = controlIndex;
            BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(9), d.FileId);
            BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(13), d.Open && d.Online ? 720 : 0);  // Speed
            BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(17), d.Online ? 80 : 0);             // WifiSignal
            body[21] = d.Open ? (byte)0 : (byte)1;  // Standby
            BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(22), 0); // BadLight
            return Frame(DevStats, d.Id, dest, body);
        }

        static byte[] FeedbackFrame(int source, int dest, byte cmd, bool ok, byte index) => Frame(Feedback, source, dest, new[] { cmd, ok ? (byte)1 : (byte)0, index });

        // ---------------------------------------------------------------- sending
        void Enqueue(Conn c, byte[] frame) => c.Out.Writer.TryWrite(frame);

        /// <summary>Sends a device's state to every open socket of its owner and sharers (a silent device sends none).</summary>
        public void PushState(Device d, byte controlIndex)
        {
            HashSet<int> viewers;
            lock (S.Sync) viewers = d.Silent ? new HashSet<int>() : S.ViewersOf(d);
            List<Conn> targets;
            lock (_conns) targets = _conns.Where(c => viewers.Contains(c.Uid)).ToList();
            foreach (var c in targets) Enqueue(c, StateFrame(d, controlIndex, c.Uid));
        }

        /// <summary>
        /// An online device fetches the files of its playlists (its own, its walls', its group's)
        /// that it has not fetched yet and reports each as done (wsMessage_UploadProgress: 100%).
        /// </summary>
        public void Download(Device d)
        {
            List<PlayItem> items;
            lock (S.Sync)
            {
                if (!d.Online || d.OwnerId == 0) return;
                var walls = S.Links.Where(l => l.DevId == d.Id).Select(l => l.MergeId).ToHashSet();
                items = S.Items.Where(i => !i.FetchedBy.Contains(d.Id) && (i.DevId == d.Id || walls.Contains(i.MergeId) || (d.HouseId != 0 && i.HouseId == d.HouseId))).ToList();
                foreach (var i in items)
                {
                    i.FetchedBy.Add(d.Id);
                    var all = S.Targets(i.Target.Kind, i.Target.Id);
                    i.Percentage = 100 * all.Count(t => i.FetchedBy.Contains(t.Id)) / Math.Max(1, all.Count);
                }
            }
            HashSet<int> viewers;
            lock (S.Sync) viewers = S.ViewersOf(d);
            List<Conn> targets;
            lock (_conns) targets = _conns.Where(c => viewers.Contains(c.Uid)).ToList();
            foreach (var i in items)
            {
                H.Log($"device {d.Udid} fetched file {i.FileId}");
                var body = new byte[6];
                body[0] = 100; // Percentage; body[1] PercentageType 0
                BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(2), i.FileId);
                foreach (var c in targets) Enqueue(c, Frame(UploadProgress, d.Id, c.Uid, body));
            }
        }

        /// <summary>Devices report their state now and then; the app marks a device offline after 5 silent minutes.</summary>
        public void PushAll()
        {
            List<Device> devs;
            lock (S.Sync) devs = S.Devices.Where(d => d.OwnerId != 0).ToList();
            foreach (var d in devs) PushState(d, 0);
        }

        // ---------------------------------------------------------------- the socket
        public async Task RunAsync(HttpContext ctx)
        {
            if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
            int.TryParse(ctx.Request.Query["uid"], out int uid);
            bool known;
            lock (S.Sync) known = S.UserById(uid) != null;
            if (!known) { ctx.Response.StatusCode = 401; H.Log($"socket refused for unknown uid '{ctx.Request.Query["uid"]}'"); return; }

            using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
            var c = new Conn { Ws = ws, Uid = uid };
            lock (_conns) _conns.Add(c);
            var writer = WriteLoop(c);
            H.Log($"socket opened for user {uid}");
            lock (S.Sync) foreach (var d in S.DevicesOf(uid).Where(d => !d.Silent)) Enqueue(c, StateFrame(d, 0, uid));
            try
            {
                var buf = new byte[64 * 1024];
                using var msg = new MemoryStream();
                while (ws.State == WebSocketState.Open)
                {
                    var r = await ws.ReceiveAsync(buf, ctx.RequestAborted);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    msg.Write(buf, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    if (r.MessageType == WebSocketMessageType.Binary && msg.Length > 0) Handle(c, msg.ToArray());
                    msg.SetLength(0);
                }
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is IOException) { }
            finally
            {
                lock (_conns) _conns.Remove(c);
                c.Out.Writer.TryComplete();
                await writer;
                try
                {
                    if (ws.State == WebSocketState.CloseReceived || ws.State == WebSocketState.Open)
                        await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
                catch (Exception) { }
                H.Log($"socket closed for user {uid}");
            }
        }

        static async Task WriteLoop(Conn c)
        {
            try
            {
                await foreach (var f in c.Out.Reader.ReadAllAsync())
                    if (c.Ws.State == WebSocketState.Open) await c.Ws.SendAsync(f, WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            catch (Exception) { }
        }

        void Handle(Conn c, byte[] f)
        {
            byte sum = 0;
            for (int i = 0; i < f.Length - 2; i++) sum ^= f[i];
            if (f.Length < 15 || f[0] != 0xFA || f[1] != 0xF0 || f[^1] != 0xFE || f[^2] != sum
                || BinaryPrimitives.ReadUInt16LittleEndian(f.AsSpan(2)) != f.Length)
            {
                H.Log($"user {c.Uid}: malformed frame of {f.Length} bytes ignored");
                return;
            }
            byte cmd = f[4];
            int dest = BinaryPrimitives.ReadInt32LittleEndian(f.AsSpan(9));
            switch (cmd)
            {
                case HeartBeat: break;
                case DevControl: OnControl(c, f); break;
                case Wifi: OnWifi(c, f); break;
                case FileModify:
                    H.Log($"user {c.Uid}: file {BinaryPrimitives.ReadInt32LittleEndian(f.AsSpan(14))} modified (type {f[13]}, id {dest}, operation {(f.Length > 20 ? f[18] : 0xFF)})");
                    Enqueue(c, FeedbackFrame(dest, c.Uid, FileModify, true, 0));
                    break;
                default: H.Log($"user {c.Uid}: frame cmd {cmd} ignored"); break;
            }
        }

        /// <summary>wsMessage_Control: Type, id, Value, Para (Int32; for MergePosition Column and Row as Int16), [Alt], Index.</summary>
        void OnControl(Conn c, byte[] f)
        {
            byte type = f[13], value = f[18], index = f[^3];
            int id = BinaryPrimitives.ReadInt32LittleEndian(f.AsSpan(14));
            int para = BinaryPrimitives.ReadInt32LittleEndian(f.AsSpan(19));
            List<Device> devs;
            lock (S.Sync)
            {
                devs = S.Targets(type, id).Where(d => S.CanSee(c.Uid, d) && d.Online).ToList();
                foreach (var d in devs)
                {
                    switch (value)
                    {
                        case Control.On: d.Open = true; break;
                        case Control.Off: d.Open = false; break;
                        case Control.Restart: d.Open = true; d.PlayStats = 0; break;
                        case Control.Play: d.PlayStats = 1; break;
                        case Control.Pause: d.PlayStats = 2; break;
                        case Control.End: d.PlayStats = 0; break;
                        case Control.PlayFile: d.FileId = para; d.PlayStats = 1; break;
                        case Control.Brightness: if (para >= 0 && para <= 15) d.Brightness = (byte)para; break;
                    }
                }
            }
            string what = value == Control.MergePosition
                ? $"MergePosition column {BinaryPrimitives.ReadInt16LittleEndian(f.AsSpan(19))} row {BinaryPrimitives.ReadInt16LittleEndian(f.AsSpan(21))}"
                : value == Control.PlayFile || value == Control.Brightness || value == Control.AngleConform ? $"{Control.Name(value)} {para}" : Control.Name(value);
            string target = type == 0 ? "device" : type == 1 ? "wall" : "group";
            if (devs.Count == 0) { H.Log($"user {c.Uid}: {what} for {target} {id} reached no online device"); return; }
            H.Log($"user {c.Uid}: {what} -> {target} {id}: " + string.Join(", ", devs.Select(d => $"{d.Udid}(open={d.Open}, brightness={d.Brightness}, file={d.FileId})")));
            foreach (var d in devs) PushState(d, index);
        }

        /// <summary>wsMessage_Wifi: Count, Count x Int32 device ids, UTF-8 "ssid/password".</summary>
        void OnWifi(Conn c, byte[] f)
        {
            int count = f[13];
            var ids = Enumerable.Range(0, count).Select(i => BinaryPrimitives.ReadInt32LittleEndian(f.AsSpan(14 + 4 * i))).ToList();
            int start = 14 + 4 * count;
            string text = start <= f.Length - 2 ? Encoding.UTF8.GetString(f, start, f.Length - 2 - start) : "";
            int slash = text.IndexOf('/');
            string ssid = slash < 0 ? text : text.Substring(0, slash);
            foreach (int id in ids)
            {
                bool ok;
                lock (S.Sync)
                {
                    var d = S.Devices.FirstOrDefault(x => x.Id == id);
                    ok = d != null && S.CanSee(c.Uid, d) && d.Online && ssid != "";
                    if (ok) d.Ssid = ssid;
                }
                H.Log($"user {c.Uid}: Wi-Fi '{ssid}' for device {id}: {(ok ? "set" : "failed")}");
                Enqueue(c, FeedbackFrame(id, c.Uid, Wifi, ok, 0));
            }
        }
    }
}
