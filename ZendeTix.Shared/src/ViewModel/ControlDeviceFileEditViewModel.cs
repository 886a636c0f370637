/*
 * Drives a page for adding or editing one file entry in a device's play list. The user picks a
 * photo or video through a popup, which is uploaded at once, and the returned server address
 * becomes the entry's file path and preview. SaveCommand then checks the entry and sends it,
 * together with the device, merge and room ids read from the shared parent view model, to the add
 * or the update request. On success it notifies other clients, refreshes the parent list and
 * leaves the page. The parent must be set through the two-argument constructor before saving,
 * since saving reads it and reloads it.
 */
using ZendeTix.Core;
using ZendeTix.Core.Control.PopupControl;
using ZendeTix.Core.Extension;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class ControlDeviceFileEditViewModel: ViewModelBase
    {
        #region "变量定义"
        /// <summary>
        ///     是否修改，false：增加；true：修改
        /// </summary>
        public bool isEdit = false;
        /// <summary>
        ///     类->修改列设备类的列表
        /// </summary>
        public static ControlDeviceEditViewModel parentVM;
        /// <summary>
        ///     图片类
        /// </summary>
        private ImageSource _pictrue ;
        /// <summary>
        ///     文件类
        /// </summary>;
        private reFileAndDevsApiModel _model = new reFileAndDevsApiModel();
        #endregion


        /// <summary>
        ///     无参构造
        /// </summary>
        public ControlDeviceFileEditViewModel()
        {
            Model = new reFileAndDevsApiModel();
            Model.file = new reFileApiModel();

        }

        /// <summary>
        ///     带参构造
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="model"></param>
        public ControlDeviceFileEditViewModel(ControlDeviceEditViewModel vm, reFileAndDevsApiModel model = null)
        {
            // The parent is static, so every instance shares it and the last two-argument
            // construction wins; the parameterless constructor leaves whatever was set before.
            ControlDeviceFileEditViewModel.parentVM = vm;

            // With no model the field initialiser's model is kept, whose file may be null until an
            // upload sets one, and isEdit stays false so saving takes the add path.
            if (model != null)
            {
                this.isEdit = true;
                Model = model;

                // A stored path is loaded as a remote preview; an empty path keeps the default
                // image that the Pictrue getter falls back to.
                if (StringHelper.IsNotNullOrEmpty(Model.file.filepath))
                {
                    var imageurl = new Uri(Model.file.filepath);
                    this.Pictrue = ImageSource.FromUri(imageurl);
                }
            }
        }



        #region "显示字段/属性的定义"
        /// <summary>
        /// 设备列表模型
        /// </summary>
        public reFileAndDevsApiModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                this.Set<reFileAndDevsApiModel>(ref this._model, value, "Model", null);
            }

        }
        /// <summary>
        ///     当前资源文件服务器路径地址模型
        /// </summary>
        public reUpFileApiModel CurrentFile { get; set; }
        /// <summary>
        ///     图片
        /// </summary>
        public ImageSource Pictrue
        {
            get
            {
                // Null means no preview has been chosen yet, so a bundled placeholder is returned
                // without being stored in the backing field.
                if (_pictrue == null)
                {
                    return ImageSource.FromFile("defaultimg.png");
                }
                return (this._pictrue);
            }
            set
            {
                this.Set<ImageSource>(ref this._pictrue, value, "Pictrue", null);
            }
        }
        #endregion

        #region 命令属性

        #region "保存命令"
        /// <summary>
        /// 保存命令
        /// </summary>
        private RelayCommand _saveCommand;
        /// <summary>
        /// 保存命令
        /// </summary>
        public RelayCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
            {

                // Both checks show the same file-name message, so an entry with no file object and
                // one with an empty name get the same toast.
                if (StringHelper.IsNullOrEmpty(this.Model.file))
                {
                    this.Toast(AppResources.Language_FileNameNotNull, 1500) ;
                    return;
                }

                if (StringHelper.IsNullOrEmpty(this.Model.file.filename))
                {
                    this.Toast(AppResources.Language_FileNameNotNull, 1500);
                    return;
                }

                // The save is rejected here only when residencetime is empty and its numeric
                // conversion is zero or less.
                if (StringHelper.IsNullOrEmpty(Model.residencetime) && ConvertHelper.ObjToDouble(Model.residencetime) <= 0)
                {
                    this.Toast(AppResources.Language_StopTimeNotNull, 1500);
                    return;
                }
                
                // The device, merge and room ids use null-conditional access, so a missing parent
                // model sends a null id rather than throwing; the file is rebuilt with the session
                // user name and endable set to true.
                var parameter = new
                {
                    #region "与后台保持一致"
                    //同fileModel文件，我们也可以继承
                    deviceid = ControlDeviceFileEditViewModel.parentVM.DataModel?.id,
                    modeldevid = ControlDeviceFileEditViewModel.parentVM.MergeModel?.id,
                    roomid = ControlDeviceFileEditViewModel.parentVM.HouseModel?.id,
                    fileid = this.Model.fileid,
                    playorder = this.Model.playorder,
                    playcount = this.Model.playcount,
                    residencetime = this.Model.residencetime,
                    file = new reFileApiModel
                    {
                        filetype = this.Model.file.filetype,
                        filename = this.Model.file.filename,
                        username = UserSession.username,
                        endable = true,
                        filepath = this.Model.file.filepath
                    }
                    #endregion
                };

                #region "增加"
                // The add and update branches differ only in the request name and the toast texts;
                // because the add branch always returns, exactly one branch runs.
                if (this.isEdit == false)
                {

                    //上传实时数据，有返回信息
                    ServiceResponse response = await BusinessService.Request("AddFile", parameter);
                    //有异常，或者错误的消息【直接返回错误】
                    if (response.Exception != null) return;
                    // An exception in the response ends the save without a toast, while an
                    // ApiResult message shows the server's error text and keeps the page open.
                    if (response.Message is ApiResult result) { Toast(result.errmsg, 1500); return; }

                    //返回正常的数据！
                    var savedFile = JsonHelper.Deserialize<reFileAndDevsApiModel>(ConvertHelper.ObjToStr(response.Message));
                    // Success needs a parsed object with an id other than 0; a null id also passes
                    // this test, and savedFile.id.Value would then throw.
                    if (StringHelper.IsNotNullOrEmpty(savedFile) && savedFile.id != 0)
                    {
                        //通讯：操作工作 ，增加完成当前文件通知
                        wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id), 1, savedFile.id.Value);
                        Toast(AppResources.Language_FileAddedSuccessfully, 1500);

                        //修改列表
                        ControlDeviceFileEditViewModel.parentVM.InitData();
                        // The parent list is reloaded before leaving the page, so the returning
                        // view already shows the saved entry.
                        await App.Navigation.PopAsync();
                    }
                    else
                    {
                        Toast(AppResources.Language_FileAddFailed, 1500);
                    }
                    return;                    
                }
                #endregion  

                #region "修改"
                // Same outcome handling as the add branch: a parsed result with a non-zero id
                // notifies, refreshes and pops, and anything else shows the modification-failed
                // toast.
                if (this.isEdit)
                {

                    //上传实时数据，有返回信息
                    ServiceResponse response = await BusinessService.Request("UpdateFileParameter", parameter);
                    //有异常，或者错误的消息【直接返回错误】
                    if (response.Exception != null) return;
                    if (response.Message is ApiResult result) { Toast(result.errmsg, 1500); return; }

                    //返回正常的数据！
                    var savedFile = JsonHelper.Deserialize<reFileAndDevsApiModel>(ConvertHelper.ObjToStr(response.Message));
                    if (StringHelper.IsNotNullOrEmpty(savedFile) && savedFile.id != 0)
                    {
                        //通讯：操作工作 ，修改完成当前文件通知
                        wsOperation.Ws_FileModify(ConvertHelper.ObjToInt(UserSession.id), 1, savedFile.id.Value);
                        Toast(AppResources.Language_FileModifiedSuccessfully, 1500);

                        //修改列表
                        ControlDeviceFileEditViewModel.parentVM.InitData();
                        await App.Navigation.PopAsync();
                    }
                    else
                    {
                        Toast(AppResources.Language_FileModificationFailed, 1500);
                    }
                    return;                    
                }
                #endregion

            })); }
        }
        #endregion

        #region "从视频文件上传"
        private async void InitMedia()
        {
            await CrossMedia.Current.Initialize();
        }
        /// <summary>
        /// 将字节流装换为文件流
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public Stream BytesToStream(byte[] bytes)
        {
            // The returned stream wraps the given array and is not disposed here, so the caller is
            // responsible for it.
            return new MemoryStream(bytes);
        }
        /// <summary>
        ///     选择视频并上传
        /// </summary>
        private async Task PickVideoAsync()
        {
            try
            {
                // When the platform cannot pick videos, only a toast is shown and the model is
                // left unchanged.
                if (CrossMedia.Current.IsPickVideoSupported)
                {

                    var xfile = await CrossMedia.Current.PickVideoAsync();
                    if (xfile != null)
                    {
                        // The picked file's stream is copied into memory and then wrapped again in
                        // a new stream, which is the one handed to the upload request with an mp4
                        // extension.
                        using (var stream = new MemoryStream())
                        {
                            //将表单接收的图片保存成字节
                            xfile.GetStream().CopyTo(stream);
                            byte[] videoBytes = stream.ToArray();

                            //  convert to stream  
                            Stream streamTemp = BytesToStream(videoBytes);

                            ServiceResponse response = await BusinessService.Request("UpLoadFile", null, streamTemp, ".mp4");
                            if (response.Exception == null)
                            {
                                // A response carrying an exception gives no toast here, and the
                                // model and preview stay as they were.
                                if (response.Message is ApiResult result) { Toast(AppResources.Language_ScanAddDeviceFailed + result.errmsg, 1500); }
                                else
                                {
                                    //返回正常的数据!
                                    var uploaded = JsonHelper.Deserialize<reUpFileApiModel>(ConvertHelper.ObjToStr(response.Message));
                                    if (StringHelper.IsNotNullOrEmpty(uploaded))
                                    {
                                        // A fresh file object replaces the old one, so a file name
                                        // already set on Model.file is not carried over and has to
                                        // be entered after the upload for the save check to pass.
                                        this.Model.file = new reFileApiModel();
                                        this.Model.file.filetype = 2;
                                        // Backslashes in the returned path become forward slashes
                                        // before it is joined to the base url; for example url "U"
                                        // and path "a\b.mp4" give "Ua/b.mp4".
                                        this.Model.file.filepath = uploaded.url + uploaded.path.Replace(@"\", @"/");

                                        var url = new Uri(Model.file.filepath);
                                        this.Pictrue = ImageSource.FromUri(url);
                                    }
                                    else { Toast(AppResources.Language_AddFailed, 1500); }
                                }
                            }
                            // The picked file is disposed only on this path; if an exception is
                            // thrown earlier, it is left for the using block and the caller to
                            // handle.
                            xfile.Dispose();
                        }
                    }

                }
                else
                {
                    Toast("Videos Not Supported:( Permission not granted to videos.", 1500);
                }

            }
            catch (Exception)
            {
                // The exception is rethrown to HideSheetPopup, which catches it and skips
                // dismissing the popup.
                throw;
            }
        }
        #endregion

        #region "从图片文件上传"
        private RelayCommand _uploadCommand;
        public RelayCommand UploadCommand
        {
            get { return _uploadCommand ?? (_uploadCommand = new RelayCommand(async () =>
            {
                // Ignores the tap while the view model reports busy, so no second popup is opened.
                if (IsBusy) return;

                // The first option is shown with the video label and the second with the photo
                // label; whichever the user picks is passed to HideSheetPopup along with the popup
                // page.
                var popup = new SharePopupPage("choose_camera", AppResources.Language_Video, "choose_photo", AppResources.Language_Photo, (type, arg2) =>
                {
                    HideSheetPopup(type, arg2);
                });
                await App.Navigation.PushPopupAsync(popup); 
            })); }
        }
        /// <summary>
        /// Runs as async void from the popup callback, so each case catches its own exceptions; a
        /// failure is swallowed and nothing reaches the command.
        /// </summary>
        private async void HideSheetPopup(ActionSheetViewRetunType type, SharePopupPage arg2)
        {
            switch (type)
            {
                // The camera choice starts the video pick; the popup is closed only after that
                // pick and its upload have finished without throwing.
                case ActionSheetViewRetunType.Camera:
                    {
                        try
                        {
                            await this.PickVideoAsync();
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        catch (Exception) { }
                        break;
                    }
                case ActionSheetViewRetunType.Photo:
                    {
                        try
                        {
                            await this.PickPhotoAsync();
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        catch (Exception) { }
                        break;
                    }
                default:
                    {
                        // Any other choice, such as cancelling, only closes the popup.
                        try { await PopupNavigation.Instance.PopAsync(true); } catch (Exception) { }
                        break;
                    }
            }
        }
        /// <summary>
        ///     选择图片并上传
        /// </summary>
        private async Task PickPhotoAsync()
        {
            var photo = await Xamarin.Forms.DependencyService.Get<IMediaPickerService>()
               .SelectPhotoAsync(false, 1000);

            if (StringHelper.IsNotNullOrEmpty(photo))
            {
                // The chosen photo is shown straight away as a local preview and is also the
                // source of the stream to upload.
                this.Pictrue = photo.Source;
                Stream streamTemp = this.Pictrue.ToStream();
                // With no stream the method returns early, leaving the local preview in place but
                // Model.file unchanged.
                if (StringHelper.IsNullOrEmpty(streamTemp)) return;

                // The upload sends no request parameters, only the stream and a jpg extension, the
                // same request used for videos.
                ServiceResponse response = await BusinessService.Request("UpLoadFile", null, streamTemp, ".jpg");
                if (response.Exception != null) return;
                if (response.Message is ApiResult result) { Toast(AppResources.Language_AddImageFailed + result.errmsg, 1500); return; }

                //返回正常的数据!
                var uploaded = JsonHelper.Deserialize<reUpFileApiModel>(ConvertHelper.ObjToStr(response.Message));
                if (StringHelper.IsNotNullOrEmpty(uploaded))
                {
                    // The photo type is 1 where the video path sets 2, and the same path joining
                    // and slash replacement is used as for videos.
                    this.Model.file = new reFileApiModel();
                    this.Model.file.filetype = 1;
                    this.Model.file.filepath = uploaded.url + uploaded.path.Replace(@"\", @"/");

                    var url = new Uri(Model.file.filepath);
                    // On success the local preview is replaced by the uploaded file's remote
                    // address, so what is shown matches what will be saved.
                    this.Pictrue = ImageSource.FromUri(url);
                }
                else { Toast(AppResources.Language_AddFailed, 1500); }
            }
        }
        #endregion
        #endregion
    }
}
