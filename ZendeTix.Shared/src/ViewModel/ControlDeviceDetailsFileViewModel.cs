/*
 * Holds one file entry that belongs to a device or a merged group, uploads a video stream for it
 * and then saves its metadata to the server through BusinessService. The upload methods write the
 * server's paths into the shared fileModel and swap Pictrue to the returned thumbnail. The merge
 * upload also stores the grid size in mergeiwCount and mergeihCount, which the save methods read
 * later, so on one instance it must run before a merge save. Every method reports problems with a
 * toast and/or Crashes.TrackError and then returns null or false instead of throwing.
 */
using AsNum.XFControls;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using FFImageLoading;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Sockets.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sockets.Plugin.Abstractions;
using System.IO;
using Microsoft.AppCenter.Distribute;
using ZendeTix.Core;
using ZendeTix.Core.Service;
using Acr.UserDialogs;
using System.Net.Http;
using System.Net.Http.Headers;
using ZXing;
using Rg.Plugins.Popup.Pages;

namespace ZendeTix.Shared.ViewModel
{
    public class ControlDeviceDetailsFileViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared state for all commands: the constructor reads its id, the uploads fill in or
        /// replace its file, and the saves read it back into the request.
        /// </summary>
        reFileAndDevsApiModel fileModel;
        /// <summary>
        /// Local placeholder image, shown until an upload succeeds and replaces it with the server
        /// thumbnail URI.
        /// </summary>
        ImageSource _pictrue = ImageSource.FromFile("Button11.png");
        /// <summary>
        /// Column and row counts of the merge grid, set only by UpLoadSyncUpCommand; until then
        /// both are 0, so the save loops make one 1x1 tile.
        /// </summary>
        int mergeiwCount ;
        int mergeihCount ;

        public ControlDeviceDetailsFileViewModel(reFileAndDevsApiModel model)
        {
            fileModel = model;
            // A positive id means the entry already exists on the server, and it gets the taller
            // height value; 0 or a negative id means a new entry.
            if (fileModel.id > 0)
            {
                height = "300";
            }
            else
            {
                height = "170";
            }
        }
        public ImageSource Pictrue
        {
            get { return _pictrue; }
            set { Set(ref _pictrue, value); }
        }

        string _height;

        public string height
        {
            get { return _height; }
            set { Set(ref _height, value); }
        }

        #region 文件上传
        /// <summary>
        /// Sends the stream as ".mp4" to "UpLoadFile" and copies the returned paths into
        /// fileModel.file; returns the parsed result, or null after showing a failure toast.
        /// </summary>
        public async Task<reUpFileApiModel> UploadCommand(Stream stream)
        {
            var properties = new Dictionary<string, string>
            {
                    { "Class", "ControlDeviceDetailsFileViewModel" },
                    { "Command", "UploadCommand" }
            };
            try
            {
                var resp = await BusinessService.Request("UpLoadFile", null, stream, ".mp4");
                if (resp.Exception == null)
                {
                    // resp.Message.ToString() throws if Message is null, and the catch below turns
                    // that into the generic failure toast.
                    properties.Add("UpLoadFile", resp.Message.ToString());
                    // A message that is an ApiResult is the server's error form; anything else is
                    // treated as JSON for the upload result.
                    var resultapi = resp.Message as ApiResult;
                    if (resultapi == null)
                    {
                        var uploaded = JsonHelper.Deserialize<reUpFileApiModel>(ConvertHelper.ObjToStr(resp.Message));
                        if (uploaded.IsNotNullOrEmpty())
                        {
                            properties.Add("Deserialize", "ok");
                            fileModel.file.tempfileurl = uploaded.url + uploaded.thumbnailpath;
                            fileModel.file.fileurl = uploaded.url;
                            // The upload path always marks the file as type 2, whatever type it
                            // had before.
                            fileModel.file.filetype = 2;
                            fileModel.file.filepath = uploaded.path;
                            fileModel.file.cuttingpath = uploaded.cuttingpath;
                            fileModel.file.fsppath = uploaded.fsppath;
                            fileModel.file.thumbnailpath = uploaded.thumbnailpath;
                            fileModel.file.zippath = uploaded.zippath;
                            fileModel.file.FrameCount = uploaded.FrameCount;
                            Pictrue = ImageSource.FromUri(new Uri(uploaded.url + uploaded.thumbnailpath));
                            Toast(AppResources.Language_SaveIfSuccessful);
                            return uploaded;
                        }
                        else
                        {
                            Toast(AppResources.Language_AddFailed);
                        }
                    }
                    else
                    {
                        Toast(AppResources.Language_ScanAddDeviceFailed + resultapi.errmsg);
                    }
                }
                else
                {
                    Toast(AppResources.Language_AddFailed);
                    properties.Add("UpLoadFileException", "Exception");
                    // Unlike UpLoadSyncUpCommand, a transport failure here also shows a toast
                    // before it is logged.
                    Crashes.TrackError(resp.Exception, properties);
                }
            }
            catch (Exception err)
            {
                Toast(AppResources.Language_AddFailed);
                Crashes.TrackError(err, properties);
            }
            return null;
        }

        /// <summary>
        /// Uploads the stream for a merged group together with grid dimensions worked out from the
        /// merge's size. It stores the grid counts for the later save and replaces fileModel.file
        /// with the server's copy.
        /// </summary>
        public async Task<reMergeFileAndDevsApiModel> UpLoadSyncUpCommand(Stream stream)
        {
            var properties = new Dictionary<string, string>
            {
                    { "Class", "ControlDeviceDetailsFileViewModel" },
                    { "Command", "UpLoadSyncUpCommand" }
            };
            try
            {
                // The merge is looked up in the in-memory BaseDB.mergeList; if no entry has this
                // mergeid, the method returns null without a toast or a log.
                var merge = BaseDB.mergeList.FirstOrDefault(m => m.id == fileModel.mergeid);
                if (merge.IsNotNullOrEmpty())
                {
                    double baseW = 512;
                    double baseH = 362;
                    // Merge width and height are scaled by 1000 before the tile arithmetic.
                    double yw = merge.width * 1000;
                    double yh = merge.height * 1000;
                    double centerL = Math.Sqrt(baseW * baseW / 2);//屏蔽矩形斜边
                    double textL = (baseW - centerL) / 2;//上下左右的文字的高度和宽度
                    // Worked example: width 1.2 gives yw 1200; centerL is sqrt(512*512/2) ≈ 362.04
                    // and textL ≈ 74.98, so zw = (1200 - 149.96) / 362.04 ≈ 2.90.
                    double zw = (yw - textL * 2) / centerL;//计算除屏蔽矩形有多少个完整矩形
                    double zh = (yh - textL * 2) / centerL;//计算除屏蔽矩形有多少个完整矩形
                    int columnCount = (int)zw;
                    int rowCount = (int)zh;
                    // A fractional part above 0.1 adds one more column or row, so 2.90 becomes 3
                    // columns, while a value such as 2.05 stays 2.
                    if ((zw % 1) > 0.1)
                    {
                        columnCount += 1;//添加余数
                    }
                    if ((zh % 1) > 0.1)
                    {
                        rowCount += 1;//添加余数
                    }
                    // The assignments inside the argument list store rowCount and columnCount in
                    // the fields as a side effect. The sent width is columnCount*362 + 150, so 3
                    // columns give 1236; 2 rows give 874.
                    TemObject<int?, int, int, int, double, double, int> req = new TemObject<int?, int, int, int, double, double, int>(fileModel.mergeid, 256, mergeihCount = rowCount, mergeiwCount = columnCount, columnCount * baseH + baseW - baseH, rowCount * baseH + baseW - baseH, 1);

                    var resp = await BusinessService.Request("UpLoadSyncUpFile", req, stream, ".mp4");
                    if (resp.Exception == null)
                    {
                        properties.Add("UpLoadSyncUpFile", resp.Message.ToString());
                        var resultapi = resp.Message as ApiResult;
                        if (resultapi == null)
                        {
                            var savedFile = JsonHelper.Deserialize<reMergeFileAndDevsApiModel>(ConvertHelper.ObjToStr(resp.Message));
                            if (savedFile.IsNotNullOrEmpty())
                            {
                                properties.Add("Deserialize", "ok");
                                // The whole file object is replaced by the server's, so fields set
                                // earlier on fileModel.file are lost.
                                fileModel.file = savedFile.file;
                                Pictrue = ImageSource.FromUri(new Uri(savedFile.file.fileurl + savedFile.file.thumbnailpath));
                                Toast(AppResources.Language_SaveIfSuccessful);
                                return savedFile;
                            }
                            else
                            {
                                Toast(AppResources.Language_AddFailed);
                            }
                        }
                        else
                        {
                            Toast(AppResources.Language_ScanAddDeviceFailed + resultapi.errmsg);
                        }
                    }
                    else
                    {
                        // Transport failures here are only logged, with no toast, so the caller
                        // sees just the null return.
                        Crashes.TrackError(resp.Exception, properties);
                    }
                }
            }
            catch (Exception err)
            {
                Crashes.TrackError(err, properties);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Saves fileModel in one of three ways. A positive id updates it. Otherwise a positive
        /// mergeid adds a merge file with a tile list, and anything else adds a plain file. Returns
        /// true only when the server echoes a record with a non-zero id.
        /// </summary>
        public async Task<bool> SaveCommand()
        {
            var properties = new Dictionary<string, string>
            {
                    { "Class", "ControlDeviceDetailsFileViewModel" },
                    { "Command", "SaveCommand" }
            };
            try
            {
                // Each branch gets the same request: the six ids, the file metadata and the
                // session username, plus an empty tile list that only the merge branch fills.
                TemObject<int?, int?, int?, int?, int?, int?, reFileApiModel, List<filesplicingitem>> req = new TemObject<int?, int?, int?, int?, int?, int?, reFileApiModel, List<filesplicingitem>>(fileModel?.devid, fileModel?.mergeid, fileModel?.houseid, fileModel?.fileid, fileModel?.playorder, fileModel.playcount, new reFileApiModel()
                {
                    filetype = fileModel?.file?.filetype,
                    filename = fileModel?.file?.filename,
                    username = UserSession.username,
                    endable = true,
                    filepath = fileModel?.file?.filepath,
                    cuttingpath = fileModel?.file?.cuttingpath,
                    fileurl = fileModel?.file?.fileurl,
                    zippath = fileModel?.file?.zippath,
                    thumbnailpath = fileModel?.file?.thumbnailpath,
                    fsppath = fileModel?.file?.fsppath,
                    FrameCount = fileModel.file.FrameCount,
                    CreateDateTime = DateTime.Now
                }, new List<filesplicingitem>());
                properties.Add("req", "ok");
                // Each key goes into the properties dictionary at most once per path, because
                // Dictionary.Add throws on a repeated key.
                properties.Add("fileModel.id ", fileModel.id.ToString());
                if (fileModel.id > 0)
                {
                    properties.Add("Request", "UpdateFileParameter");
                    var resp = await BusinessService.Request("UpdateFileParameter", req);
                    if (resp.Exception == null)
                    {
                        properties.Add("UpdateFileParameter", resp.Message.ToString());
                        var resultapi = resp.Message as ApiResult;
                        if (resultapi == null)
                        {
                            var savedFile = JsonHelper.Deserialize<reFileAndDevsApiModel>(ConvertHelper.ObjToStr(resp.Message));
                            // A non-null object is not enough; the returned id must be non-zero to
                            // count as saved.
                            if (savedFile.IsNotNullOrEmpty() && savedFile.id != 0)
                            {
                                properties.Add("Deserialize", "ok");
                                Toast(AppResources.Language_FileModifiedSuccessfully);
                                return true;
                            }
                            else
                            {
                                Toast(AppResources.Language_FileModificationFailed);
                            }
                        }
                        else
                        {
                            // In this branch the server's own error text is shown; the add
                            // branches below show a fixed message instead.
                            Toast(resultapi.errmsg);
                        }
                    }
                    else
                    {
                        Crashes.TrackError(resp.Exception, properties);
                    }
                }
                else
                {
                    properties.Add("fileModel.mergeid ", fileModel.mergeid.ToString());
                    // A null mergeid fails this comparison, so such an entry takes the plain
                    // AddFile branch.
                    if (fileModel.mergeid > 0)
                    {
                        // The loops run one past each stored count, so 3 columns and 2 rows give 4
                        // x 3 = 12 tiles. Without a prior UpLoadSyncUpCommand on this instance
                        // they give a single 1-1 tile.
                        for (int n = 1; n <= mergeiwCount + 1; n++)
                        {
                            for (int n2 = 1; n2 <= mergeihCount + 1; n2++)
                            {
                                req.filesplicingitem.Add(new filesplicingitem
                                {
                                    column = n,
                                    createdatetime = null,
                                    devid = 0,
                                    fileid = 0,
                                    filestatus = null,
                                    fileurl = fileModel.file.fileurl,
                                    framecount = null,
                                    id = null,
                                    path = fileModel.file.filepath.Substring(0, fileModel.file.filepath.Length - 4)+"_"+ n2+"-"+ n+".mp4",
                                    row = n2,
                                });
                            }
                        }
                        properties.Add("Request", "AddMergeFile");
                        var resp = await BusinessService.Request("AddMergeFile", req);
                        if (resp.Exception == null)
                        {
                            // Only null versus not null is recorded, so a null Message does not
                            // throw here the way ToString would.
                            properties.Add("AddMergeFile", resp.Message == null ? "null" : "ok");
                            var resultapi = resp.Message as ApiResult;
                            if (resultapi == null)
                            {
                                var savedFile = JsonHelper.Deserialize<reFileAndDevsApiModel>(ConvertHelper.ObjToStr(resp.Message));
                                if (savedFile.IsNotNullOrEmpty() && savedFile.id != 0)
                                {
                                    properties.Add("Deserialize", "ok");
                                    Toast(AppResources.Language_FileAddedSuccessfully);
                                    return true;
                                }
                                else
                                {
                                    Toast(AppResources.Language_FileAddFailed);
                                }
                            }
                            else
                            {
                                // An ApiResult error here is shown as the fixed "please select
                                // file" message, not the server's errmsg.
                                Toast(AppResources.Language_PleaseSelectFile);
                            }
                        }
                        else
                        {
                            Crashes.TrackError(resp.Exception, properties);
                        }
                    }
                    else
                    {
                        properties.Add("Request", "AddFile");
                        var resp = await BusinessService.Request("AddFile", req);
                        if (resp.Exception == null)
                        {
                            // As in the upload, ToString on a null Message throws and lands in the
                            // catch, which returns false without a toast.
                            properties.Add("AddFile", resp.Message.ToString());
                            var resultapi = resp.Message as ApiResult;
                            if (resultapi == null)
                            {
                                var savedFile = JsonHelper.Deserialize<reFileAndDevsApiModel>(ConvertHelper.ObjToStr(resp.Message));
                                if (savedFile.IsNotNullOrEmpty() && savedFile.id != 0)
                                {
                                    properties.Add("Deserialize", "ok");
                                    Toast(AppResources.Language_FileAddedSuccessfully);
                                    return true;
                                }
                                else
                                {
                                    Toast(AppResources.Language_FileAddFailed);
                                }
                            }
                            else
                            {
                                Toast(AppResources.Language_PleaseSelectFile);
                            }
                        }
                        else
                        {
                            Crashes.TrackError(resp.Exception, properties);
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // Any exception, including a null fileModel.file from the non-conditional
                // FrameCount access, is only logged, and the method returns false.
                Crashes.TrackError(err, properties);
            }
            return false;
        }

        /// <summary>
        /// Always posts to "AddMergeFile" regardless of id or mergeid, using the same request and
        /// tile list as the merge branch of SaveCommand. It relies on the grid counts left by
        /// UpLoadSyncUpCommand.
        /// </summary>
        public async Task<bool> SaveSyncUpCommand()
        {
            var properties = new Dictionary<string, string>
            {
                    { "Class", "ControlDeviceDetailsFileViewModel" },
                    { "Command", "SaveSyncUpCommand" }
            };
            try
            {


                TemObject<int?, int?, int?, int?, int?, int?, reFileApiModel, List<filesplicingitem>> req = new TemObject<int?, int?, int?, int?, int?, int?, reFileApiModel, List<filesplicingitem>>(fileModel?.devid, fileModel?.mergeid, fileModel?.houseid, fileModel?.fileid, fileModel?.playorder, fileModel.playcount, new reFileApiModel()
                {
                    filetype = fileModel?.file?.filetype,
                    filename = fileModel?.file?.filename,
                    username = UserSession.username,
                    endable = true,
                    filepath = fileModel?.file?.filepath,
                    cuttingpath = fileModel?.file?.cuttingpath,
                    fileurl = fileModel?.file?.fileurl,
                    zippath = fileModel?.file?.zippath,
                    thumbnailpath = fileModel?.file?.thumbnailpath,
                    fsppath = fileModel?.file?.fsppath,
                    FrameCount = fileModel.file.FrameCount,
                    CreateDateTime = DateTime.Now
                }, new List<filesplicingitem>());
                properties.Add("req", "ok");
                // Same tiling as SaveCommand: columns 1..mergeiwCount+1 and rows
                // 1..mergeihCount+1, each named _row-column.mp4 after filepath minus its last four
                // characters.
                for (int n = 1; n <= mergeiwCount + 1; n++)
                {
                    for (int n2 = 1; n2 <= mergeihCount + 1; n2++)
                    {
                        req.filesplicingitem.Add(new filesplicingitem
                        {
                            column = n,
                            createdatetime = null,
                            devid = 0,
                            fileid = 0,
                            filestatus = null,
                            fileurl = fileModel.file.fileurl,
                            framecount = null,
                            id = null,
                            path = fileModel.file.filepath.Substring(0, fileModel.file.filepath.Length - 4) + "_" + n2 + "-" + n + ".mp4",
                            row = n2,
                        });
                    }
                }
                properties.Add("Request", "AddMergeFile");
                var resp = await BusinessService.Request("AddMergeFile", req);
                if (resp.Exception == null)
                {
                    properties.Add("AddMergeFile", resp.Message == null ? "null" : "ok");
                    var resultapi = resp.Message as ApiResult;
                    if (resultapi == null)
                    {
                        var savedFile = JsonHelper.Deserialize<reFileAndDevsApiModel>(ConvertHelper.ObjToStr(resp.Message));
                        // Success again needs a deserialized record with a non-zero id; any other
                        // outcome shows a toast or is logged and falls through to false.
                        if (savedFile.IsNotNullOrEmpty() && savedFile.id != 0)
                        {
                            properties.Add("Deserialize", "ok");
                            Toast(AppResources.Language_FileAddedSuccessfully);
                            return true;
                        }
                        else
                        {
                            Toast(AppResources.Language_FileAddFailed);
                        }
                    }
                    else
                    {
                        Toast(AppResources.Language_PleaseSelectFile);
                    }
                }
                else
                {
                    // Transport failures are logged without a toast, so the caller only gets
                    // false.
                    Crashes.TrackError(resp.Exception, properties);
                }
            }
            catch (Exception err)
            {
                Crashes.TrackError(err, properties);
            }
            return false;
        }
    }
}
