// Stand-in of the ZendeTix backend and of the display devices it commands (not the real server):
// one handler per contract name of ServiceContractDef.json, each computing its reply from the
// in-memory store, in the shapes of the app's model classes (ZendeTix.Shared Model/*.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ZendeTix.Server
{
    internal sealed class Api
    {
        public const int ShortcutLimit = 8;
        /// <summary>Calls that need no signed-in user.</summary>
        public static readonly HashSet<string> Anonymous = new() { "GetIpUrl", "GetUrl", "Register", "RegisterVerifyCode", "ForgetPass", "ForgetPassVerifyCode" };

        readonly Store S;
        readonly ServerHost H;
        readonly Dictionary<string, Func<Args, User, object>> _handlers;

        public Api(Store store, ServerHost host)
        {
            S = store; H = host;
            _handlers = new Dictionary<string, Func<Args, User, object>>
            {
                // ---- account ----
                ["GetUserInfo"] = (a, u) => UserInfo(u),
                ["SetUserLang"] = (a, u) => { u.Lang = a.Str("Lang"); return true; },
                ["SetNickName"] = (a, u) =>
                {
                    string n = a.Str("nickname");
                    if (n == "") throw new ApiError("1005", "The nickname must not be empty");
                    u.Nickname = n; return true;
                },
                ["ChangePassword"] = (a, u) =>
                {
                    if (a.Str("oldpwd") != u.Password) return false;
                    string p = a.Str("pwd");
                    if (p.Length < 6) throw new ApiError("1066", "The new password must have at least 6 characters");
                    if (p != a.Str("pwd2")) throw new ApiError("1067", "The two new passwords differ");
                    u.Password = p; return true;
                },
                ["Register"] = (a, u) => Register(a),
                ["RegisterVerifyCode"] = (a, u) => RegisterVerifyCode(a),
                ["ForgetPass"] = (a, u) => ForgetPass(a),
                ["ForgetPassVerifyCode"] = (a, u) => ForgetPassVerifyCode(a),
                ["UserBinding"] = (a, u) => UserBinding(a, u),
                ["UserBindingVerifyCode"] = (a, u) => UserBindingVerifyCode(a, u),
                ["GetExpertDetail"] = (a, u) => true,

                // ---- devices ----
                ["GetDevList"] = (a, u) => a.Page(S.DevicesOf(u.Id)).Select(d => Dev(d)).ToList(),
                ["ScanAddDev"] = (a, u) => ScanAddDev(a, u),
                ["UpdateDev1"] = (a, u) =>
                {
                    var d = OwnDevice(u, a.Int("id"));
                    string n = a.Str("name");
                    if (n == "") throw new ApiError("1005", "The device name must not be empty");
                    d.Name = n; return Dev(d);
                },
                ["DelDev"] = (a, u) =>
                {
                    var d = S.Devices.FirstOrDefault(x => x.Id == a.Int("id"));
                    if (d == null || !S.CanSee(u.Id, d)) return false;
                    if (d.OwnerId == u.Id) { S.Unbind(d); H.Log($"device {d.Udid} released by user {u.Id}"); }
                    else if (S.Shares.RemoveAll(s => s.ShareUserId == u.Id && s.DevId == d.Id) == 0)
                        throw new ApiError("1003", "The device comes with an account share; leave that share instead");
                    return true;
                },
                ["Scan"] = (a, u) => ScanShare(a, u),

                // ---- shortcuts ----
                ["GetShortcutList"] = (a, u) => S.Shortcuts.Where(s => s.UserId == u.Id).Select(ShortcutJson).ToList(),
                ["AddShortcut"] = (a, u) => AddShortcut(a, u),
                ["DelShortcut"] = (a, u) => S.Shortcuts.RemoveAll(s => s.UserId == u.Id && s.Id == a.Int("id")) > 0,

                // ---- groups (houses) ----
                ["GetHouseList"] = (a, u) => a.Page(S.HousesOf(u.Id)).Select(HouseBase).ToList(),
                ["GetHouse_DevList"] = (a, u) =>
                {
                    var h = VisibleHouse(u, a.Int("id", "houseid", "house_id"));
                    return new { id = h.Id, name = h.Name, local = h.Local, devs = S.Devices.Where(d => d.HouseId == h.Id).Select(DevBase).ToList() };
                },
                ["AddHouse"] = (a, u) =>
                {
                    string n = a.Str("name");
                    if (n == "") throw new ApiError("1005", "The group name must not be empty");
                    var h = new House { Id = S.NewId(), OwnerId = u.Id, Name = n, Local = a.Str("local") };
                    S.Houses.Add(h); return HouseBase(h);
                },
                ["UpdateHouses"] = (a, u) =>
                {
                    var h = OwnHouse(u, a.Int("id"));
                    if (a.Str("name") != "") h.Name = a.Str("name");
                    if (a.Has("local")) h.Local = a.Str("local");
                    return HouseBase(h);
                },
                ["DelHouse"] = (a, u) =>
                {
                    var h = S.Houses.FirstOrDefault(x => x.Id == a.Int("id") && x.OwnerId == u.Id);
                    if (h == null) return false;
                    S.Houses.Remove(h);
                    foreach (var d in S.Devices.Where(d => d.HouseId == h.Id)) d.HouseId = 0;
                    S.Items.RemoveAll(i => i.HouseId == h.Id); S.Schedules.RemoveAll(s => s.HouseId == h.Id);
                    S.Shortcuts.RemoveAll(s => s.Type == 2 && s.OriginalId == h.Id);
                    return true;
                },
                ["AddDevToHouse"] = (a, u) =>
                {
                    var h = OwnHouse(u, a.Int("house_id", "houseid", "HouseID"));
                    var d = DeviceByUdidOrId(a.Str("udid"), a.Int("id", "devid"));
                    if (d == null || d.OwnerId != u.Id) throw new ApiError("1003", "The device is not yours");
                    d.HouseId = h.Id; return Dev(d);
                },
                ["DelDevToHouse"] = (a, u) =>
                {
                    var h = OwnHouse(u, a.Int("house_id", "houseid", "HouseID"));
                    var d = S.Devices.FirstOrDefault(x => x.Id == a.Int("id", "devid") && x.HouseId == h.Id);
                    if (d == null) return false;
                    d.HouseId = 0; return true;
                },

                // ---- walls (merges) ----
                ["GetMergeList"] = (a, u) => a.Page(S.MergesOf(u.Id)).Select(MergeJson).ToList(),
                ["GetMerge_DevList"] = (a, u) => MergeJson(VisibleMerge(u, a.Int("id", "mergeid"))),
                ["AddMerge"] = (a, u) =>
                {
                    string n = a.Str("name");
                    if (n == "") throw new ApiError("1005", "The wall name must not be empty");
                    var m = new Merge { Id = S.NewId(), OwnerId = u.Id, Name = n, Width = a.Dbl("width"), Height = a.Dbl("height"), Remarks = a.Int("remarks") };
                    S.Merges.Add(m); return MergeBase(m);
                },
                ["UpdateMerge"] = (a, u) =>
                {
                    var m = OwnMerge(u, a.Int("id"));
                    if (a.Str("name") != "") m.Name = a.Str("name");
                    if (a.Has("width")) m.Width = a.Dbl("width");
                    if (a.Has("height")) m.Height = a.Dbl("height");
                    return MergeBase(m);
                },
                ["AddDevListToMerge"] = (a, u) =>
                {
                    var m = OwnMerge(u, a.Int("mergeId", "mergeid", "id"));
                    return a.Array("data").OfType<JsonObject>().Select(o => Dev(Link(u, m, new Args(o)))).ToList();
                },
                ["AddDevToMerge"] = (a, u) => Dev(Link(u, OwnMerge(u, a.Int("mergeid", "mergeId")), a)),
                ["DelDevToMerge"] = (a, u) =>
                {
                    var m = OwnMerge(u, a.Int("mergeid", "mergeId"));
                    return S.Links.RemoveAll(l => l.MergeId == m.Id && l.DevId == a.Int("deviceid", "devid", "id")) > 0;
                },
                ["DelMerge"] = (a, u) =>
                {
                    var m = S.Merges.FirstOrDefault(x => x.Id == a.Int("id") && x.OwnerId == u.Id);
                    if (m == null) return false;
                    S.Merges.Remove(m); S.Links.RemoveAll(l => l.MergeId == m.Id);
                    S.Items.RemoveAll(i => i.MergeId == m.Id); S.Schedules.RemoveAll(s => s.MergeId == m.Id);
                    S.Shortcuts.RemoveAll(s => s.Type == 1 && s.OriginalId == m.Id);
                    return true;
                },

                // ---- files and playlists ----
                ["GetDevFileList"] = (a, u) => PlayList(u, 0, a.Int("devid", "devsid", "deviceid", "id"), a),
                ["GetMergeFileList"] = (a, u) => PlayList(u, 1, a.Int("mergeid", "id"), a),
                ["GetHouseFileList"] = (a, u) => PlayList(u, 2, a.Int("houseid", "HouseID", "house_id", "id"), a),
                ["GetMyFileList"] = (a, u) => a.Page(S.Files.Where(f => f.OwnerId == u.Id)).Select(FileJson).ToList(),
                ["RemoveFile"] = (a, u) =>
                {
                    var (k, id) = Target(u, a);
                    int n = S.Items.RemoveAll(i => Of(i, k, id) && i.FileId == a.Int("fileid", "FileID"));
                    Renumber(k, id); return n > 0;
                },
                ["UpdateFileOrder"] = (a, u) =>
                {
                    var (k, id) = Target(u, a);
                    var list = S.Items.Where(i => Of(i, k, id)).OrderBy(i => i.PlayOrder).ToList();
                    int at = list.FindIndex(i => i.FileId == a.Int("fileid", "FileID"));
                    if (at < 0) throw new ApiError("1004", "The file is not in this playlist");
                    int to = Math.Clamp(at + Math.Sign(a.Int("order")), 0, list.Count - 1);
                    (list[at], list[to]) = (list[to], list[at]);
                    for (int i = 0; i < list.Count; i++) list[i].PlayOrder = i + 1;
                    return true;
                },
                ["UpLoadFile"] = (a, u) =>
                {
                    var f = Upload(a, u);
                    return new { url = H.MediaUrl, path = f.Path, cuttingpath = f.Cutting, thumbnailpath = f.Thumb, fsppath = f.Fsp, zippath = f.Zip, f.FrameCount, FileID = f.Id };
                },
                ["UpLoadSyncUpFile"] = (a, u) =>
                {
                    var m = OwnMerge(u, a.Int("mergeid"));
                    var f = Upload(a, u);
                    // The wall's video is cut into one tile per cell; the app names the tiles
                    // "<file>_<row>-<column>.mp4" over (rows + 1) x (columns + 1) cells.
                    var blob = S.Blobs[f.Path];
                    string stem = f.Path.Substring(0, f.Path.Length - 4);
                    for (int r = 1; r <= a.Int("rows") + 1; r++)
                        for (int c = 1; c <= a.Int("columns") + 1; c++) S.Blobs[$"{stem}_{r}-{c}.mp4"] = blob;
                    return new { id = 0, devid = 0, mergeid = m.Id, houseid = 0, fileid = f.Id, playorder = 0, playcount = 1, residencetime = "", file = FileJson(f) };
                },
                ["AddFile"] = (a, u) => AddToPlaylist(a, u),
                ["AddMergeFile"] = (a, u) => AddToPlaylist(a, u),
                ["UpdateFileParameter"] = (a, u) =>
                {
                    var (k, id) = Target(u, a);
                    var item = S.Items.FirstOrDefault(i => Of(i, k, id) && i.FileId == a.Int("fileid", "FileID"));
                    if (item == null) throw new ApiError("1004", "The file is not in this playlist");
                    if (a.Int("playcount") > 0) item.PlayCount = a.Int("playcount");
                    if (a.Str("residencetime") != "") item.Residence = a.Str("residencetime");
                    // A new upload named in "file" replaces the entry's video; the devices fetch it.
                    string path = Args.AsString(Args.Find(a.Obj("file"), "filepath")).Replace('\\', '/');
                    var upload = S.Files.FirstOrDefault(f => f.Path == path && f.Id != item.FileId);
                    if (upload != null)
                    {
                        item.FileId = upload.Id; item.Percentage = 0; item.FetchedBy.Clear();
                        foreach (var d in S.Targets(k, id)) H.Hub.Download(d);
                    }
                    string name = Args.AsString(Args.Find(a.Obj("file"), "filename"));
                    if (name != "") S.Files.First(f => f.Id == item.FileId).Name = name;
                    return ItemJson(item);
                },

                // ---- schedules ----
                ["GetDevPeriodTimeList"] = (a, u) =>
                {
                    var d = VisibleDevice(u, a.Int("devid", "devId"));
                    return a.Page(S.Schedules.Where(s => s.DevId == d.Id)).Select(ScheduleJson).ToList();
                },
                ["AddPeriodTime"] = (a, u) => SaveSchedule(a, u, new Schedule { Id = S.NewId() }, true),
                ["UpdatePeriodTime"] = (a, u) =>
                {
                    var s = S.Schedules.FirstOrDefault(x => x.Id == a.Int("id"));
                    if (s == null) throw new ApiError("1004", "No such schedule");
                    return SaveSchedule(a, u, s, false);
                },
                ["DelPeriodTime"] = (a, u) =>
                {
                    // The app sends the schedule id in the "devid" field (GetDevPeriodTimeListParam).
                    int sid = a.Int("devid", "id");
                    var s = S.Schedules.FirstOrDefault(x => x.Id == sid);
                    if (s == null || !CanReach(u, s.DevId, s.MergeId, s.HouseId)) return false;
                    S.Schedules.Remove(s); return true;
                },

                // ---- shares ----
                ["GetShareUser"] = (a, u) => S.Shares.Where(s => s.UserId == u.Id).Select(s => ShareJson(s, s.ShareUserId)).ToList(),
                ["GetBeShareUser"] = (a, u) => S.Shares.Where(s => s.ShareUserId == u.Id).Select(s => ShareJson(s, s.UserId)).ToList(),
                ["AddUserShares"] = (a, u) => AddUserShares(a, u),
                ["DelUserShares"] = (a, u) => S.Shares.RemoveAll(s => s.UserId == u.Id && s.ShareUserId == a.Int("shareuserid", "userid")) > 0,
                ["DelUserSharesToMe"] = (a, u) => S.Shares.RemoveAll(s => s.ShareUserId == u.Id && s.UserId == a.Int("userid", "shareuserid")) > 0,

                // ---- start-up address discovery ----
                ["GetIpUrl"] = (a, u) => throw new InvalidOperationException("answered by the host"),
                ["GetUrl"] = (a, u) => new { id = 1, api_url = H.ApiUrl, socket_url = H.SocketUrl, media_url = H.MediaUrl, message_url = H.ApiUrl, spare_url = H.ApiUrl, base_url = H.ApiUrl },
            };
        }

        public bool Knows(string name) => _handlers.ContainsKey(name);
        public object Invoke(string name, Args a, User u) => _handlers[name](a, u);

        // =============================== account ===============================
        static readonly Regex PhoneRx = new(@"^\d{1,4}_\d{5,15}$");

        string SendCode(string purpose, string address, int userId)
        {
            string code = S.RandomDigits(6);
            S.Codes[purpose + "|" + address.ToLowerInvariant()] = (code, userId);
            H.Deliver(address, code, $"your ZendeTix verification code is {code}");
            return code;
        }

        bool TakeCode(string purpose, string address, string code, int userId)
        {
            string key = purpose + "|" + address.ToLowerInvariant();
            if (!S.Codes.TryGetValue(key, out var c) || c.Code != code.Trim() || (userId != 0 && c.UserId != userId)) return false;
            S.Codes.Remove(key); return true;
        }

        object Register(Args a)
        {
            string phone = a.Str("Phone"), email = a.Str("Email"), pwd = a.Str("Password");
            if (pwd.Length < 6) throw new ApiError("1010", "The password must have at least 6 characters");
            if (pwd != a.Str("ConfirmPassword")) throw new ApiError("1011", "The two passwords differ");
            if (phone != "")
            {
                if (!PhoneRx.IsMatch(phone)) throw new ApiError("1024", "The verification code could not be sent to " + phone);
                var u = S.Users.FirstOrDefault(x => x.Phone == phone);
                if (u != null && u.Confirmed) throw new ApiError("1020", "The phone number is already registered");
                if (u == null) S.Users.Add(u = new User { Id = S.NewId(), Phone = phone, Udid = NewUdid() });
                u.Password = pwd;
                SendCode("register", phone, u.Id);
                return u.Id;
            }
            if (!email.Contains('@')) throw new ApiError("1024", "The verification code could not be sent");
            if (S.UserByEmail(email) != null) throw new ApiError("1016", "The e-mail address is already registered");
            var nu = new User { Id = S.NewId(), Email = email, Password = pwd, Confirmed = true, Udid = NewUdid() };
            S.Users.Add(nu);
            H.Log($"account {nu.Id} registered by e-mail {email}");
            return nu.Id;
        }

        string NewUdid() => "ZTU-" + S.RandomDigits(8);

        static object Reg(int sendcode, string text, User u, int stats, int userId = 0) =>
            new { sendcode, SendCodeStr = text, UserId = u?.Id ?? userId, PhoneNumber = u?.Phone ?? "", Email = u?.Email ?? "", Stats = stats };

        object RegisterVerifyCode(Args a)
        {
            string phone = a.Str("Phone"), email = a.Str("Email");
            var u = phone != "" ? S.UserByPhone(phone) : S.UserByEmail(email);
            if (u == null) return Reg(1062, "The user does not exist", null, 8, a.Int("UserId"));
            if (u.Confirmed && phone == "") return Reg(0, "", u, 0);
            if (!TakeCode("register", u.LoginName, a.Str("Code"), 0)) return Reg(1047, "The verification code is wrong", u, 1);
            u.Confirmed = true;
            H.Log($"account {u.Id} registered by phone {u.Phone}");
            return Reg(0, "", u, 0);
        }

        object ForgetPass(Args a)
        {
            string mobile = a.Str("Mobile"), email = a.Str("Email");
            var u = mobile != "" ? S.UserByPhone(mobile) : S.UserByEmail(email);
            if (u == null || !u.Confirmed) return Reg(1062, "The user does not exist", null, 8);
            SendCode("reset", mobile != "" ? u.Phone : u.Email, u.Id);
            return Reg(0, "", u, 0);
        }

        object ForgetPassVerifyCode(Args a)
        {
            string mobile = a.Str("Mobile"), email = a.Str("Email");
            var u = mobile != "" ? S.UserByPhone(mobile) : S.UserByEmail(email);
            if (u == null) return Reg(1062, "The user does not exist", null, 8);
            string address = mobile != "" ? u.Phone : u.Email;
            if (!TakeCode("reset", address, a.Str("SendCode", "Code"), 0)) return Reg(1047, "The verification code is wrong", u, 1);
            // The app never asks for a new password: the server sets one and sends it.
            u.Password = S.RandomDigits(6);
            H.Deliver(address, u.Password, $"your ZendeTix password has been reset; your new password is {u.Password}");
            return Reg(0, "", u, 0);
        }

        object UserBinding(Args a, User u)
        {
            string phone = a.Str("PhoneNumber", "inputPhoneNumber"), email = a.Str("Email");
            if (phone != "")
            {
                var other = S.UserByPhone(phone);
                if (other != null && other.Id != u.Id && other.Confirmed) throw new ApiError("1020", "The phone number is already registered");
                SendCode("bind", phone, u.Id);
                return true;
            }
            if (!email.Contains('@')) throw new ApiError("1024", "The verification code could not be sent");
            var o2 = S.UserByEmail(email);
            if (o2 != null && o2.Id != u.Id) throw new ApiError("1016", "The e-mail address is already registered");
            SendCode("bind", email, u.Id);
            return true;
        }

        object UserBindingVerifyCode(Args a, User u)
        {
            string phone = a.Str("inputPhoneNumber", "PhoneNumber"), email = a.Str("Email");
            string address = phone != "" ? phone : email;
            if (address == "" || !TakeCode("bind", address, a.Str("code"), u.Id)) throw new ApiError("1047", "The verification code is wrong");
            if (phone != "") u.Phone = phone; else u.Email = email;
            H.Log($"account {u.Id} bound to {address}");
            return true;
        }

        object UserInfo(User u) => new
        {
            qq = "", email = u.Email, emailconfirmed = u.Email != "", phonenumberconfirmed = u.Phone != "", gender = false,
            city = "", province = "", country = "", avatarurl = "", openid = "", hasregistered = true, loginprovider = "",
            phonenumber = u.Phone, username = u.LoginName, nickname = u.Nickname, id = u.Id, ismale = false, isadmin = false,
            isproxy = false, currenthouseid = 0, shareexptime = "", udid = u.Udid,
            devs = S.DevicesOf(u.Id).Select(d => Dev(d)).ToList(),
            house = S.HousesOf(u.Id).Select(HouseBase).ToList(),
            merge = S.MergesOf(u.Id).Select(MergeJson).ToList(),
            shareuser = S.Shares.Where(s => s.UserId == u.Id).Select(s => ShareJson(s, s.ShareUserId)).ToList(),
            beshareuser = S.Shares.Where(s => s.ShareUserId == u.Id).Select(s => ShareJson(s, s.UserId)).ToList(),
            hashedpsw = "",
        };

        // =============================== devices ===============================
        Device DeviceByUdidOrId(string udid, int id) =>
            udid != "" ? S.DeviceByUdid(udid)
                       : S.Devices.FirstOrDefault(d => d.Id == id && id != 0);

        Device VisibleDevice(User u, int id)
        {
            var d = S.Devices.FirstOrDefault(x => x.Id == id);
            if (d == null || !S.CanSee(u.Id, d)) throw new ApiError("1004", "No such device");
            return d;
        }

        Device OwnDevice(User u, int id)
        {
            var d = VisibleDevice(u, id);
            if (d.OwnerId != u.Id) throw new ApiError("1003", "The device is not yours");
            return d;
        }

        object ScanAddDev(Args a, User u)
        {
            var d = DeviceByUdidOrId(a.Str("udid", "ShareCode", "code"), 0);
            if (d == null) throw new ApiError("1064", "No device has this code");
            if (d.OwnerId == u.Id) throw new ApiError("1049", "The device is already yours");
            if (d.OwnerId != 0) throw new ApiError("1051", "The device belongs to another account");
            d.OwnerId = u.Id; d.Added = DateTime.Now;
            H.Log($"device {d.Udid} (id {d.Id}) bound to user {u.Id}");
            H.Hub.PushState(d, 0);
            return Dev(d);
        }

        object ScanShare(Args a, User u)
        {
            // The QR is a device's code (DeviceEditPage shows it); the scanner becomes a
            // sharer of that one device.
            var d = DeviceByUdidOrId(a.Str("ShareCode", "udid", "code"), 0);
            if (d == null || d.OwnerId == 0) throw new ApiError("1064", "No shared device has this code");
            if (d.OwnerId == u.Id) throw new ApiError("1060", "You cannot share with yourself");
            if (S.CanSee(u.Id, d)) throw new ApiError("1048", "The share already exists");
            S.Shares.Add(new Share { Id = S.NewId(), UserId = d.OwnerId, ShareUserId = u.Id, DevId = d.Id });
            H.Log($"device {d.Udid} shared by user {d.OwnerId} with user {u.Id}");
            H.Hub.PushState(d, 0);
            var j = Dev(d);
            j["type"] = 1; // the app keeps a scanned device only when type is 1 (a shared device)
            return j;
        }

        // =============================== shortcuts ===============================
        object AddShortcut(Args a, User u)
        {
            int type = a.Int("Type"), target = a.Int("DeviceId", "originalid");
            bool exists = type switch
            {
                0 => S.DevicesOf(u.Id).Any(d => d.Id == target),
                1 => S.MergesOf(u.Id).Any(m => m.Id == target),
                2 => S.HousesOf(u.Id).Any(h => h.Id == target),
                _ => false,
            };
            if (!exists) throw new ApiError("1004", "No such device, wall or group");
            var mine = S.Shortcuts.Where(s => s.UserId == u.Id).ToList();
            if (mine.Any(s => s.Type == type && s.OriginalId == target)) throw new ApiError("1052", "The shortcut already exists");
            if (mine.Count >= ShortcutLimit) throw new ApiError("1027", $"At most {ShortcutLimit} shortcuts");
            var sc = new Shortcut { Id = S.NewId(), UserId = u.Id, Type = type, OriginalId = target, Name = a.Str("Name") };
            S.Shortcuts.Add(sc);
            return ShortcutJson(sc);
        }

        // =============================== groups and walls ===============================
        House VisibleHouse(User u, int id) => S.HousesOf(u.Id).FirstOrDefault(h => h.Id == id) ?? throw new ApiError("1004", "No such group");
        House OwnHouse(User u, int id)
        {
            var h = VisibleHouse(u, id);
            return h.OwnerId == u.Id ? h : throw new ApiError("1003", "The group is not yours");
        }
        Merge VisibleMerge(User u, int id) => S.MergesOf(u.Id).FirstOrDefault(m => m.Id == id) ?? throw new ApiError("1004", "No such wall");
        Merge OwnMerge(User u, int id)
        {
            var m = VisibleMerge(u, id);
            return m.OwnerId == u.Id ? m : throw new ApiError("1003", "The wall is not yours");
        }

        Device Link(User u, Merge m, Args a)
        {
            var d = DeviceByUdidOrId(a.Str("devudid", "udid"), a.Int("devid", "deviceid", "id"));
            if (d == null || d.OwnerId != u.Id) throw new ApiError("1003", "The device is not yours");
            S.Links.RemoveAll(l => l.MergeId == m.Id && l.DevId == d.Id);
            S.Links.Add(new MergeLink { Id = S.NewId(), MergeId = m.Id, DevId = d.Id, X = a.Dbl("x"), Y = a.Dbl("y"), Row = a.Int("row"), Column = a.Int("column"), Main = a.Bool("main") });
            return d;
        }

        // =============================== playlists ===============================
        static bool Of(PlayItem i, int kind, int id) => kind switch { 0 => i.DevId == id, 1 => i.MergeId == id, _ => i.HouseId == id };

        bool CanReach(User u, int dev, int merge, int house) =>
            dev > 0 ? S.DevicesOf(u.Id).Any(d => d.Id == dev) : merge > 0 ? S.MergesOf(u.Id).Any(m => m.Id == merge) : house > 0 && S.HousesOf(u.Id).Any(h => h.Id == house);

        /// <summary>The playlist owner named in a request: a device, else a wall, else a group.</summary>
        (int Kind, int Id) Target(User u, Args a)
        {
            int dev = a.Int("devid", "devsid", "deviceid", "devId"), merge = a.Int("mergeid", "modeldevid", "mergeId"),
                house = a.Int("houseid", "HouseID", "roomid", "house_id", "houseId");
            var t = dev > 0 ? (0, dev) : merge > 0 ? (1, merge) : house > 0 ? (2, house) : (-1, 0);
            if (t.Item1 < 0 || !CanReach(u, dev, t.Item1 == 1 ? merge : 0, t.Item1 == 2 ? house : 0))
                throw new ApiError("1004", "No such device, wall or group");
            return t;
        }

        object PlayList(User u, int kind, int id, Args a)
        {
            if (!CanReach(u, kind == 0 ? id : 0, kind == 1 ? id : 0, kind == 2 ? id : 0)) throw new ApiError("1004", "No such device, wall or group");
            return a.Page(S.Items.Where(i => Of(i, kind, id)).OrderBy(i => i.PlayOrder)).Select(ItemJson).ToList();
        }

        void Renumber(int kind, int id)
        {
            int n = 1;
            foreach (var i in S.Items.Where(i => Of(i, kind, id)).OrderBy(i => i.PlayOrder)) i.PlayOrder = n++;
        }

        MediaFile Upload(Args a, User u)
        {
            if (a.FileBytes == null || a.FileBytes.Length == 0) throw new ApiError("1005", "No file was sent");
            bool video = !a.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) && !a.FileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
            var f = new MediaFile { Id = S.NewId(), OwnerId = u.Id, FileType = video ? 2 : 1, Name = a.FileName, FrameCount = video ? 0 : 1 };
            f.Path = $"media/{f.Id}{(video ? ".mp4" : ".jpg")}";
            f.Cutting = f.Path;
            S.Blobs[f.Path] = (a.FileBytes, video ? "video/mp4" : "image/jpeg");
            if (video)
            {
                // No video decoder here: the thumbnail is a 1x1 grey picture.
                f.Thumb = $"media/{f.Id}_thumb.png";
                S.Blobs[f.Thumb] = (Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgYAAAAAMAAWgmWQ0AAAAASUVORK5CYII="), "image/png");
            }
            else f.Thumb = f.Path;
            S.Files.Add(f);
            H.Log($"user {u.Id} uploaded {f.Path} ({a.FileBytes.Length} bytes)");
            return f;
        }

        object AddToPlaylist(Args a, User u)
        {
            var (k, id) = Target(u, a);
            var fo = a.Obj("file");
            int fid = a.Int("fileid", "FileID");
            string fpath = Args.AsString(Args.Find(fo, "filepath")).Replace('\\', '/');
            var f = fid > 0 ? S.Files.FirstOrDefault(x => x.Id == fid)
                            : fpath != "" ? S.Files.FirstOrDefault(x => x.Path == fpath) : null;
            if (f == null && fid > 0) throw new ApiError("1004", "No such file");
            if (f == null)
            {
                if (fpath == "") throw new ApiError("1005", "No file was given");
                f = new MediaFile { Id = S.NewId(), OwnerId = u.Id, FileType = Args.AsInt(Args.Find(fo, "filetype")), Path = fpath, Cutting = fpath, Thumb = Args.AsString(Args.Find(fo, "thumbnailpath")) };
                S.Files.Add(f);
            }
            string name = Args.AsString(Args.Find(fo, "filename"));
            if (name != "") f.Name = name;
            var item = S.Items.FirstOrDefault(i => Of(i, k, id) && i.FileId == f.Id);
            if (item == null)
            {
                item = new PlayItem { Id = S.NewId(), FileId = f.Id, PlayOrder = S.Items.Count(i => Of(i, k, id)) + 1 };
                if (k == 0) item.DevId = id; else if (k == 1) item.MergeId = id; else item.HouseId = id;
                S.Items.Add(item);
                foreach (var d in S.Targets(k, id)) H.Hub.Download(d);
            }
            item.PlayCount = Math.Max(1, a.Int("playcount"));
            if (a.Str("residencetime") != "") item.Residence = a.Str("residencetime");
            return ItemJson(item);
        }

        // =============================== schedules ===============================
        static DateTime ServerTime(string s)
        {
            // The app sends times already in the server's zone (UTC+8), without an offset.
            if (Regex.IsMatch(s, @"(Z|[+-]\d\d:?\d\d)$") && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var o))
                return o.ToOffset(TimeSpan.FromHours(8)).DateTime;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? DateTime.SpecifyKind(d, DateTimeKind.Unspecified)
                : throw new ApiError("1005", "The start and end times are required");
        }

        object SaveSchedule(Args a, User u, Schedule s, bool add)
        {
            var (k, id) = Target(u, a);
            s.DevId = k == 0 ? id : 0; s.MergeId = k == 1 ? id : 0; s.HouseId = k == 2 ? id : 0;
            s.Start = ServerTime(a.Str("beginTime", "StartTime", "starttime"));
            s.End = ServerTime(a.Str("endTime", "EndTime", "endtime"));
            s.Weeks = a.Array("listWeek", "DevTimeWeek", "devsandweek").Select(w => w is JsonObject o ? Args.AsInt(Args.Find(o, "week")) : Args.AsInt(w))
                .Where(w => w >= 1 && w <= 7).Distinct().OrderBy(w => w).Select(w => (S.NewId(), (byte)w)).ToList();
            if (add) S.Schedules.Add(s);
            return ScheduleJson(s);
        }

        // =============================== shares ===============================
        object AddUserShares(Args a, User u)
        {
            string code = a.Str("ShareCode"), phone = a.Str("userPhone"), email = a.Str("userEmail");
            var other = code != "" ? S.Users.FirstOrDefault(x => string.Equals(x.Udid, code, StringComparison.OrdinalIgnoreCase))
                      : phone != "" ? S.UserByPhone(phone) : S.UserByEmail(email);
            if (other == null || !other.Confirmed) throw new ApiError("1062", "The user is not registered");
            if (other.Id == u.Id) throw new ApiError("1060", "You cannot share with yourself");
            if (S.Shares.Any(s => s.UserId == u.Id && s.ShareUserId == other.Id && s.DevId == 0)) throw new ApiError("1048", "The share already exists");
            S.Shares.Add(new Share { Id = S.NewId(), UserId = u.Id, ShareUserId = other.Id });
            H.Log($"user {u.Id} shares the account with user {other.Id}");
            foreach (var d in S.Devices.Where(d => d.OwnerId == u.Id)) H.Hub.PushState(d, 0);
            return true;
        }

        // =============================== reply shapes (ZendeTix.Shared Model) ===================
        static string Num(double d) => d.ToString(CultureInfo.InvariantCulture);
        static readonly object Ops = new { id = 1, name = "default", lattice = "", occlusionimagepath = "" };

        object MergeBaseOf(int mergeId)
        {
            var m = S.Merges.FirstOrDefault(x => x.Id == mergeId);
            return m == null ? null : MergeBase(m);
        }

        Dictionary<string, object> DevBase(Device d) => new()
        {
            ["id"] = d.Id, ["mac"] = d.Mac, ["udid"] = d.Udid, ["userid"] = d.OwnerId, ["name"] = d.Name, ["enable"] = true,
            ["createtime"] = d.Created, ["addtime"] = d.Added, ["type"] = d.Type, ["houseid"] = d.HouseId,
            ["housename"] = S.Houses.FirstOrDefault(h => h.Id == d.HouseId)?.Name ?? "", ["ops"] = Ops,
        };

        /// <summary>reDevsApiModel.</summary>
        Dictionary<string, object> Dev(Device d)
        {
            var j = DevBase(d);
            j["radius"] = "0";
            j["mergeanddev"] = S.Links.Where(l => l.DevId == d.Id).Select(l => new
            {
                id = l.Id, x = Num(l.X), y = Num(l.Y), row = l.Row, column = l.Column.ToString(), main = l.Main,
                devid = d.Id, devudid = d.Udid, mergeid = l.MergeId, merge = MergeBaseOf(l.MergeId),
            }).ToList();
            j["fileanddevs"] = S.Items.Where(i => i.DevId == d.Id).OrderBy(i => i.PlayOrder).Select(ItemJson).ToList();
            return j;
        }

        object HouseBase(House h) => new { id = h.Id, name = h.Name, local = h.Local };
        object MergeBase(Merge m) => new { id = m.Id, name = m.Name, width = Num(m.Width), height = Num(m.Height), userid = m.OwnerId };

        /// <summary>reMergeApiModel with mergeanddev as reMergeAndDevApiModel (device fields plus the cell).</summary>
        object MergeJson(Merge m)
        {
            var links = S.Links.Where(l => l.MergeId == m.Id).OrderBy(l => l.Row).ThenBy(l => l.Column).ToList();
            return new
            {
                id = m.Id, name = m.Name, width = m.Width, height = m.Height,
                rowCount = links.Count == 0 ? 0 : links.Max(l => l.Row), columnCount = links.Count == 0 ? 0 : links.Max(l => l.Column),
                deviceRadius = 0, tangentialCircle = "", userid = m.OwnerId,
                mergeanddev = links.Select(l =>
                {
                    var d = S.Devices.First(x => x.Id == l.DevId);
                    var j = DevBase(d);
                    j["mergeanddevid"] = l.Id; j["x"] = l.X; j["y"] = l.Y; j["row"] = l.Row; j["column"] = l.Column; j["main"] = l.Main;
                    j["devid"] = d.Id; j["devudid"] = d.Udid; j["mergeid"] = m.Id; j["merge"] = MergeBase(m);
                    return j;
                }).ToList(),
            };
        }

        /// <summary>reFileApiModel: fileurl is the media base, the paths are relative to it.</summary>
        object FileJson(MediaFile f) => new
        {
            id = f.Id, filetype = f.FileType, fileplan = 0, filename = f.Name, username = S.UserById(f.OwnerId)?.LoginName ?? "",
            fileurl = H.MediaUrl, filepath = f.Path, cuttingpath = f.Cutting, thumbnailpath = f.Thumb, fsppath = f.Fsp, zippath = f.Zip,
            endable = true, CreateDateTime = f.Created, f.FrameCount,
        };

        /// <summary>reFileAndDevsApiModel.</summary>
        object ItemJson(PlayItem i) => new
        {
            id = i.Id, devid = i.DevId, mergeid = i.MergeId, houseid = i.HouseId, fileid = i.FileId, percentage = i.Percentage,
            playorder = i.PlayOrder, playcount = i.PlayCount, residencetime = i.Residence,
            file = FileJson(S.Files.First(f => f.Id == i.FileId)), state = true,
        };

        static object ShortcutJson(Shortcut s) => new { id = s.Id, userid = s.UserId, type = s.Type, originalid = s.OriginalId, createdatetime = s.Created, name = s.Name };

        static object ScheduleJson(Schedule s) => new
        {
            id = s.Id, starttime = s.Start.ToString("yyyy-MM-ddTHH:mm:ss"), endtime = s.End.ToString("yyyy-MM-ddTHH:mm:ss"),
            devid = s.DevId, mergeid = s.MergeId, houseid = s.HouseId,
            devsandweek = s.Weeks.Select(w => new { id = w.Id, devandtimeid = s.Id, week = w.Week }).ToList(),
            week = (string)null,
        };

        /// <summary>reUserShares; username, phonenumber (null when it has none) and email are those of the other party.</summary>
        object ShareJson(Share s, int otherId)
        {
            var o = S.UserById(otherId);
            return new
            {
                id = s.Id, userid = s.UserId, shareuserid = s.ShareUserId, createtime = s.Created, exprietime = s.Expire, enable = true,
                sharehousesid = 0, sharemergesid = 0, sharedevsid = s.DevId,
                username = o?.Nickname is { Length: > 0 } n ? n : o?.LoginName ?? "", phonenumber = o?.Phone is { Length: > 0 } p ? p : null, email = o?.Email ?? "",
            };
        }
    }
}
