// Stand-in of the ZendeTix backend and of the display devices it commands (not the real server):
// the in-memory data the stand-in keeps (accounts, devices, groups, walls, files, playlists,
// schedules, shares, shortcuts, verification codes, tokens and uploaded media).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZendeTix.Server
{
    /// <summary>An SMS or e-mail the stand-in "sent": what a phone or mailbox would receive.</summary>
    public sealed record OutboxMessage(string Address, string Code, string Text, DateTime Time);

    /// <summary>Error reply: {"errcode": Code, "errmsg": Message, "data": null}.</summary>
    public sealed class ApiError : Exception
    {
        public string Code { get; }
        public ApiError(string code, string message) : base(message) { Code = code; }
    }

    internal sealed class User
    {
        public int Id; public string Phone = "", Email = "", Password = "", Nickname = "", Udid = "", Lang = "";
        public bool Confirmed; public DateTime Created = DateTime.Now;
        public string LoginName => Phone != "" ? Phone : Email;
    }

    internal sealed class Device
    {
        public int Id, OwnerId, HouseId, Type; public string Udid, Mac, Name;
        public DateTime Created = DateTime.Now; public DateTime? Added;
        // What the device itself reports over the socket.
        public bool Open = true, Online = true, MemoryFull, Silent; public byte Brightness = 9, PlayStats; public int FileId; public string Ssid = "";
    }

    internal sealed class House { public int Id, OwnerId; public string Name = "", Local = ""; }
    internal sealed class Merge { public int Id, OwnerId; public string Name = ""; public double Width, Height; public int Remarks; }
    internal sealed class MergeLink { public int Id, MergeId, DevId, Row, Column; public double X, Y; public bool Main; }

    internal sealed class MediaFile
    {
        public int Id, OwnerId, FileType, FrameCount; public string Name = "", Path = "", Thumb = "", Cutting = "", Fsp = "", Zip = "";
        public DateTime Created = DateTime.Now;
    }

    /// <summary>Percentage: how many of the target's devices have fetched the file (FetchedBy; they report it over the socket).</summary>
    internal sealed class PlayItem
    {
        public int Id, DevId, MergeId, HouseId, FileId, PlayOrder, PlayCount = 1, Percentage; public string Residence = "";
        public readonly HashSet<int> FetchedBy = new();
        public (int Kind, int Id) Target => DevId != 0 ? (0, DevId) : MergeId != 0 ? (1, MergeId) : (2, HouseId);
    }
    internal sealed class Schedule { public int Id, DevId, MergeId, HouseId; public DateTime Start, End; public List<(int Id, byte Week)> Weeks = new(); }
    /// <summary>UserId shares with ShareUserId: the whole account when DevId is 0, else that one device.</summary>
    internal sealed class Share { public int Id, UserId, ShareUserId, DevId; public DateTime Created = DateTime.Now, Expire = DateTime.Now.AddYears(10); }
    internal sealed class Shortcut { public int Id, UserId, Type, OriginalId; public string Name = ""; public DateTime Created = DateTime.Now; }

    internal sealed class Store
    {
        public readonly object Sync = new();
        int _nextId = 1;
        public int NewId() => _nextId++;

        public readonly List<User> Users = new();
        public readonly List<Device> Devices = new();
        public readonly List<House> Houses = new();
        public readonly List<Merge> Merges = new();
        public readonly List<MergeLink> Links = new();
        public readonly List<MediaFile> Files = new();
        public readonly List<PlayItem> Items = new();
        public readonly List<Schedule> Schedules = new();
        public readonly List<Share> Shares = new();
        public readonly List<Shortcut> Shortcuts = new();
        public readonly Dictionary<string, int> Tokens = new();
        /// <summary>Pending codes by "purpose|address" (purpose: register, reset, bind).</summary>
        public readonly Dictionary<string, (string Code, int UserId)> Codes = new();
        /// <summary>Uploaded media by relative path ("media/3.mp4").</summary>
        public readonly Dictionary<string, (byte[] Bytes, string ContentType)> Blobs = new(StringComparer.OrdinalIgnoreCase);
        readonly Random _rnd = new();

        public Store(int unownedDevices)
        {
            for (int i = 1; i <= unownedDevices; i++)
            {
                int id = NewId();
                Devices.Add(new Device { Id = id, Udid = $"ZTD-{1000 + i}", Mac = Mac(id), Name = $"Display {1000 + i}" });
            }
        }

        static string Mac(int id) => "5A:54:" + string.Join(":", BitConverter.GetBytes(id).Reverse().Select(b => b.ToString("X2")));

        public string RandomDigits(int n) { lock (_rnd) return string.Concat(Enumerable.Range(0, n).Select(_ => _rnd.Next(10))); }

        public User UserById(int id) => Users.FirstOrDefault(u => u.Id == id);
        public Device DeviceByUdid(string udid) => Devices.FirstOrDefault(d => string.Equals(d.Udid, udid, StringComparison.OrdinalIgnoreCase));
        public User UserByPhone(string phone) => string.IsNullOrEmpty(phone) ? null :
            Users.FirstOrDefault(u => u.Phone == phone) ?? (phone.Contains('_') ? null : Users.FirstOrDefault(u => u.Phone.EndsWith("_" + phone)));
        public User UserByEmail(string email) => string.IsNullOrEmpty(email) ? null : Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        public User UserByLogin(string name) => name.Contains('@') ? UserByEmail(name) : UserByPhone(name);

        // ---- who sees what: an owner, the accounts it shares with, and device-level sharees ----
        public HashSet<int> OwnersVisibleTo(int uid)
        {
            var s = new HashSet<int> { uid };
            foreach (var sh in Shares) if (sh.ShareUserId == uid && sh.DevId == 0) s.Add(sh.UserId);
            return s;
        }
        public List<Device> DevicesOf(int uid)
        {
            var owners = OwnersVisibleTo(uid);
            var shared = Shares.Where(s => s.ShareUserId == uid && s.DevId != 0).Select(s => s.DevId).ToHashSet();
            return Devices.Where(d => d.OwnerId != 0 && (owners.Contains(d.OwnerId) || shared.Contains(d.Id))).OrderBy(d => d.Id).ToList();
        }
        public bool CanSee(int uid, Device d) => d != null && d.OwnerId != 0 && DevicesOf(uid).Contains(d);
        public HashSet<int> ViewersOf(Device d)
        {
            var s = new HashSet<int>();
            if (d.OwnerId == 0) return s;
            s.Add(d.OwnerId);
            foreach (var sh in Shares) if (sh.UserId == d.OwnerId && (sh.DevId == 0 || sh.DevId == d.Id)) s.Add(sh.ShareUserId);
            return s;
        }
        public List<House> HousesOf(int uid) { var o = OwnersVisibleTo(uid); return Houses.Where(h => o.Contains(h.OwnerId)).ToList(); }
        public List<Merge> MergesOf(int uid) { var o = OwnersVisibleTo(uid); return Merges.Where(m => o.Contains(m.OwnerId)).ToList(); }

        /// <summary>The devices a control for (type 0 device, 1 wall, 2 group, id) reaches.</summary>
        public List<Device> Targets(int type, int id) => type switch
        {
            0 => Devices.Where(d => d.Id == id).ToList(),
            1 => Links.Where(l => l.MergeId == id).Select(l => Devices.FirstOrDefault(d => d.Id == l.DevId)).Where(d => d != null).Distinct().ToList(),
            2 => Devices.Where(d => d.HouseId == id && id != 0).ToList(),
            _ => new List<Device>(),
        };

        /// <summary>Drops a device from its owner: groups, walls, playlists, schedules, shares, shortcuts.</summary>
        public void Unbind(Device d)
        {
            d.OwnerId = 0; d.HouseId = 0; d.Added = null; d.Name = $"Display {d.Udid.Replace("ZTD-", "")}";
            Links.RemoveAll(l => l.DevId == d.Id);
            Items.RemoveAll(i => i.DevId == d.Id);
            Schedules.RemoveAll(s => s.DevId == d.Id);
            Shares.RemoveAll(s => s.DevId == d.Id);
            Shortcuts.RemoveAll(s => s.Type == 0 && s.OriginalId == d.Id);
        }
    }
}
