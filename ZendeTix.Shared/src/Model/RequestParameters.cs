namespace ZendeTix.Shared.Model
{
    // Request bodies the app builds with their values in order; the property names are those the
    // same requests carry where the app builds them by name.

    /// <summary>ScanAddDev: the scanned device code.</summary>
    public class ad<T>
    {
        public ad(T udid) { this.udid = udid; }
        public T udid { get; set; }
    }

    /// <summary>DelDev, DelMerge, DelHouse: the id to delete.</summary>
    public class ae<T>
    {
        public ae(T id) { this.id = id; }
        public T id { get; set; }
    }

    /// <summary>GetHouse_DevList, GetHouseFileList: a group id and a page.</summary>
    public class ac<T1, T2, T3>
    {
        public ac(T1 id, T2 page, T3 pageSize) { this.id = id; this.page = page; this.pageSize = pageSize; }
        public T1 id { get; set; }
        public T2 page { get; set; }
        public T3 pageSize { get; set; }
    }

    /// <summary>GetMerge_DevList: a wall id and a page.</summary>
    public class z<T1, T2, T3>
    {
        public z(T1 id, T2 pageIndex, T3 pageSize) { this.id = id; this.pageIndex = pageIndex; this.pageSize = pageSize; }
        public T1 id { get; set; }
        public T2 pageIndex { get; set; }
        public T3 pageSize { get; set; }
    }

    /// <summary>AddUserShares by phone or e-mail.</summary>
    public class af<T1, T2>
    {
        public af(T1 userPhone, T2 userEmail) { this.userPhone = userPhone; this.userEmail = userEmail; }
        public T1 userPhone { get; set; }
        public T2 userEmail { get; set; }
    }

    /// <summary>Scan: the scanned share code.</summary>
    public class ScanParameter<T>
    {
        public ScanParameter(T shareCode) { ShareCode = shareCode; }
        public T ShareCode { get; set; }
    }

    /// <summary>DelShortcut: the shortcut id.</summary>
    public class ShortcutParameter<T>
    {
        public ShortcutParameter(T id) { this.id = id; }
        public T id { get; set; }
    }

    /// <summary>DelUserSharesToMe: the sharing user's id.</summary>
    public class ShareParameter<T>
    {
        public ShareParameter(T userid) { this.userid = userid; }
        public T userid { get; set; }
    }

    /// <summary>GetDevPeriodTimeList (a device and a page) and DelPeriodTime (a schedule id).</summary>
    public class GetDevPeriodTimeListParam
    {
        public GetDevPeriodTimeListParam(int? devid, int iPageIndex = 0, int iPageSize = 0)
        {
            this.devid = devid; this.iPageIndex = iPageIndex; this.iPageSize = iPageSize;
        }
        public int? devid { get; set; }
        public int iPageIndex { get; set; }
        public int iPageSize { get; set; }
    }

    /// <summary>SetUserLang: the two-letter language.</summary>
    public class UserLangRequest
    {
        public UserLangRequest(string lang) { Lang = lang; }
        public string Lang { get; set; }
    }

    /// <summary>
    /// GetUrl: version, app id, short-domain key, client address, encoding and token, sent as
    /// path segments in that order.
    /// </summary>
    public class FeedBack<T1, T2, T3, T4, T5, T6>
    {
        readonly object[] values;
        public FeedBack(T1 v1, T2 v2, T3 v3, T4 v4, T5 v5, T6 v6) { values = new object[] { v1, v2, v3, v4, v5, v6 }; }
        public override string ToString() => string.Join("/", values);
    }

    /// <summary>UpLoadSyncUpFile: the wall, file type, tile grid, pixel size and count.</summary>
    public class TemObject<T1, T2, T3, T4, T5, T6, T7>
    {
        public TemObject(T1 mergeid, T2 filetype, T3 rows, T4 columns, T5 width, T6 height, T7 count)
        {
            this.mergeid = mergeid; this.filetype = filetype; this.rows = rows; this.columns = columns;
            this.width = width; this.height = height; this.count = count;
        }
        public T1 mergeid { get; set; }
        public T2 filetype { get; set; }
        public T3 rows { get; set; }
        public T4 columns { get; set; }
        public T5 width { get; set; }
        public T6 height { get; set; }
        public T7 count { get; set; }
    }

    /// <summary>AddFile, AddMergeFile, UpdateFileParameter: a playlist entry and its wall tiles.</summary>
    public class TemObject<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        public TemObject(T1 devid, T2 mergeid, T3 houseid, T4 fileid, T5 playorder, T6 playcount, T7 file, T8 filesplicingitem)
        {
            this.devid = devid; this.mergeid = mergeid; this.houseid = houseid; this.fileid = fileid;
            this.playorder = playorder; this.playcount = playcount; this.file = file; this.filesplicingitem = filesplicingitem;
        }
        public T1 devid { get; set; }
        public T2 mergeid { get; set; }
        public T3 houseid { get; set; }
        public T4 fileid { get; set; }
        public T5 playorder { get; set; }
        public T6 playcount { get; set; }
        public T7 file { get; set; }
        public T8 filesplicingitem { get; set; }
    }
}
