/*
 * Backs the home page: it counts online devices, fills the shortcut tiles, adds a device from a
 * scanned code and deletes shortcuts. A refresh first reloads the device list in BaseDB and
 * derives OnLine and DevSum from it. It then requests the shortcut list, rebuilds DeviceList on
 * the main thread, and finally awaits wsConnect.Instance.ConnectionWS(false). Adding goes through
 * AddCommand, which clears bScan and pushes a scanner page whose result event reaches
 * HandleScanResult; that handler sets bScan again, so only the first result it receives is acted
 * on. Server replies come back either as an ApiResult carrying an error or as the payload itself,
 * and each reply is checked for that before its data is used.
 */
using Acr.UserDialogs;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using FormsToolkit;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class HomePageViewModel : ViewModelBase
    {

        #region 字段

        private int _onLine;
        private int _devSum;
        private string _onLineColor = "Gray";
        private ObservableRangeCollection<reShortCut> _deviceList;

        /// <summary>
        /// 设备列表离最近刷新的时间范围，默认为15分钟
        /// </summary>
        public DateTime NextRefreshTime;

        #region 命令

        private ICommand refreshCommand;
        private RelayCommand<reDevsApiModel> _addCommand;
        private readonly ZXingScannerPage scanner;
        /// <summary>
        /// Starts true, so a scan result that arrives before AddCommand has run is ignored.
        /// AddCommand sets it false, and HandleScanResult sets it back to true on the first result
        /// it handles.
        /// </summary>
        public bool bScan = true;

        #endregion

        #endregion

        #region 属性

        /// <summary>
        /// 当前在线设备数量
        /// </summary>
        public int OnLine
        {
            get => _onLine;
            set => Set(ref _onLine, value);
        }

        /// <summary>
        /// 当前在线设备进度条颜色
        /// </summary>
        public string OnLineColor
        {
            get => _onLineColor;
            set => Set(ref _onLineColor, value);
        }

        /// <summary>
        /// 当前账户所有设备数量
        /// </summary>
        public int DevSum
        {
            get => _devSum;
            set => Set(ref _devSum, value);
        }


        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableRangeCollection<reShortCut> DeviceList
        {
            get => _deviceList;
            set => Set(ref _deviceList, value);
        }

        #endregion

        #region 域

        public HomePageViewModel()
        {
            // The collection is created once here and later changed in place with Clear, Add and
            // Remove, so a view bound to DeviceList keeps the same instance across refreshes.
            DeviceList = new ObservableRangeCollection<reShortCut>();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand =>
            refreshCommand ?? (refreshCommand = new Command(
                      async () =>
                      {
                          // These properties are attached to any error this command reports to App
                          // Center.
                          var properties = new Dictionary<string, string>
                                {
                                    {"Class","HomePageViewModel"},
                                    {"Command","RefreshCommand"}
                                };
                          try
                          {
                              IsBusy = true;
                              // The next refresh time is stamped before loading starts, fifteen
                              // minutes after now.
                              NextRefreshTime = DateTime.Now.AddMinutes(15);
                              await Task.Delay(25);//延迟一下，以显示加载提示
                              // IsBusy is cleared in the continuation, in the catch and in the
                              // finally, so the busy indicator goes off however the refresh ends.
                              await ExecuteRefreshCommandAsync(1, 999).ContinueWith((result) =>
                              {
                                  IsBusy = false;
                                  return;
                              });
                          }
                          catch (Exception ex)
                          {
                              Crashes.TrackError(ex, properties);
                              IsBusy = false;
                              return;
                          }
                          finally
                          {
                              IsBusy = false;
                          }
                      })
                 );

        /// <summary>
        /// 刷新设备列表
        /// </summary>
        public async Task ExecuteRefreshCommandAsync(int iPageIndex = 1, int iPageSize = 999)
        {
            {
                // The dictionary is sent with any error tracked in the catch below, and it gains a
                // GetShortcutList entry once that reply arrives.
                var properties = new Dictionary<string, string>
                        {
                            {"Class","HomePageViewModel"},
                            {"Command","ExecuteRefreshCommandAsync"}
                        };
                try
                {
                    // The continuation ignores its task's result and reads BaseDB.devList
                    // afterwards, so the counts reflect whatever list is there once GetDevList has
                    // completed.
                    await ZendeTix.Shared.DB.BaseDB.GetDevList(iPageIndex, iPageSize).ContinueWith((data) =>
                    {
                        // An empty device list gives 0 online of 0.
                        if (ZendeTix.Shared.DB.BaseDB.devList != null)
                        {
                            // A device counts as online only when its State passes
                            // StringHelper.IsNotNullOrEmpty and its IsOnline is true. For example,
                            // 5 devices of which 3 report online give OnLine 3 and DevSum 5.
                            int onLineCount = ZendeTix.Shared.DB.BaseDB.devList.Where(d => StringHelper.IsNotNullOrEmpty(d.State) && d.State.IsOnline == true).Count();

                            int devCount = ZendeTix.Shared.DB.BaseDB.devList.Count();

                            OnLine = onLineCount;
                            // DevSum takes the larger of the two counts, so the online figure
                            // shown is never above the total.
                            DevSum = devCount > onLineCount ? devCount : onLineCount;
                        }
                    });

                    // data.Result is read inside the continuation. If the request task faulted,
                    // that read throws, the continuation faults, and the await rethrows into the
                    // catch below, which skips the connection step.
                    await BusinessService.Request("GetShortcutList").ContinueWith((data) =>
                    {
                        var response = data.Result;
                        if (response.Exception == null)
                        {
                            properties.Add("GetShortcutList", response.Message.ToString());
                            ApiResult apiResult = response.Message as ApiResult;
                            // An ApiResult reply is an error whose errmsg is toasted. Otherwise
                            // only a List<reShortCut> changes the tiles; any other payload leaves
                            // them as they were.
                            if (apiResult == null)
                            {
                                var result = response.Message as List<reShortCut>;
                                if (result != null)
                                {
                                    // DeviceList is bound to the UI, so it is cleared and refilled
                                    // on the main thread. An empty result leaves no tiles.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DeviceList.Clear();
                                        foreach (var h in result)
                                        {
                                            // Background colour and image are chosen from type: 0
                                            // gets green11, 1 gets orange11, and any other value
                                            // gets blue11, each with its own background colour.
                                            if (h.type == 0)
                                            {
                                                h.bgcolor = Color.FromHex("#02c158");
                                                h.image11 = "green11";
                                            }
                                            else
                                            if (h.type == 1)
                                            {
                                                h.bgcolor = Color.FromHex("#f49664");
                                                h.image11 = "orange11";
                                            }
                                            else
                                            {
                                                h.bgcolor = Color.FromHex("#19cabb");
                                                h.image11 = "blue11";
                                            }
                                            DeviceList.Add(h);
                                        }
                                    });
                                    return;
                                }
                            }
                            else
                            {
                                Toast(apiResult.errmsg);
                            }
                        }
                    });

                    // Reached only when both steps above finished without an exception reaching
                    // this method.
                    await wsConnect.Instance.ConnectionWS(false);
                }
                catch (Exception ex)
                {
                    // Errors are tracked and swallowed here, so callers awaiting this method never
                    // see them.
                    Crashes.TrackError(ex, properties);
                }
            }
        }

        /// <summary>
        /// 添加命令
        /// </summary>
        public RelayCommand<reDevsApiModel> AddCommand =>
                  _addCommand ?? (_addCommand = new RelayCommand<reDevsApiModel>(
                      async (model) =>
                      {
                          var properties = new Dictionary<string, string>
                                {
                                    {"Class","HomePageViewModel"},
                                    {"Command","AddCommand"}
                                };
                          try
                          {
                              // The model argument is not used; the device to add comes from the
                              // scanned text. Clearing bScan arms HandleScanResult for one result.
                              bScan = false;
                              ScannerPage scanner = new ScannerPage();
                              scanner.OnScanResult += HandleScanResult;
                              await App.Navigation.PushAsync(scanner);
                          }
                          catch (Exception ex)
                          {
                              Crashes.TrackError(ex, properties);
                          }
                      }));

        public event EventHandler BindingEvent;

        /// <summary>
        /// 扫描完成后的回调事件
        /// </summary>
        /// <param name="result">扫描结果</param>
        void HandleScanResult(Result result)
        {
            var properties = new Dictionary<string, string>
                                {
                                    {"Class","HomePageViewModel"},
                                    {"Command","HandleScanResult"}
                                };
            // Results that arrive while bScan is true are dropped: that is, before AddCommand has
            // run, or after the first result has been handled.
            if (bScan)
            {
                return;
            }

            // bScan is set before the main-thread work is queued, so a second result raised in the
            // meantime already sees true and returns.
            bScan = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    //扫码成功后，退出相机页(不管成功与否)
                    await App.Navigation.PopAsync();
                    //扫码成功后，请求服务器添加设备(成功？失败?)
                    ScanParameter<string> scanParameter = new ScanParameter<string>(result.Text);
                    // The scanned text is sent as the parameter of the Scan request, and the shape
                    // of the reply decides what follows.
                    var response = await BusinessService.Request("Scan", scanParameter);
                    if (response.Exception == null)
                    {
                        properties.Add("Scan", response.Message == null ? "null" : "ok");
                        ApiResult apiResult = response.Message as ApiResult;
                        if (apiResult == null)
                        {
                            // The payload is turned into a string and deserialized as a
                            // reDevsApiModel, then checked with IsNotNullOrEmpty before use.
                            var dev = JsonHelper.Deserialize<reDevsApiModel>(ConvertHelper.ObjToStr(response.Message));
                            if (StringHelper.IsNotNullOrEmpty(dev))
                            {
                                // Only a reply of type 1 is stored in the local devList and
                                // announced; any other type just shows the success toast.
                                if (dev.type == 1)
                                {
                                    // A state pushed before this reply has already listed the
                                    // device under its id: that entry is replaced, its state kept.
                                    var pushed = ZendeTix.Shared.DB.BaseDB.devList.FirstOrDefault(x => x.id == dev.id);
                                    dev.State = pushed?.State;
                                    ZendeTix.Shared.DB.BaseDB.devList.Add(dev);//添加已分享设备到本地
                                    ZendeTix.Shared.DB.BaseDB.devList.Remove(pushed);
                                    // Subscribers to RefreshDevList can redraw from the updated
                                    // devList.
                                    MessagingService.Current.SendMessage("RefreshDevList");
                                }
                                Toast(AppResources.Language_AddSuccess);
                            }
                            else
                            {
                                Toast(AppResources.Language_AddFailed);
                            }
                        }
                        else
                        {
                            properties.Add("ApiResult", apiResult.errmsg);
                            // The error is reported with response.Exception, which is null on this
                            // branch; the ApiResult text is carried in the properties instead.
                            Crashes.TrackError(response.Exception, properties);

                            // The tests below run in turn. The two errmsg matches show the
                            // share-success toast and pop a page, then fall through to the later
                            // tests. Errcodes 1060 and 1048 each toast their own message, pop a
                            // page and return before the generic errmsg toast.
                            if (apiResult.errmsg == "对象无效")
                            {
                                Toast(AppResources.Language_ShareSuccess);
                                await App.Navigation.PopAsync();
                            }

                            if (apiResult.errmsg == "字符串不能为空")
                            {
                                Toast(AppResources.Language_ShareSuccess);
                                await App.Navigation.PopAsync();
                            }

                            if (apiResult.errcode == "1060")
                            {
                                Toast(AppResources.Language_UnableToShareMyself);
                                await App.Navigation.PopAsync();
                                return;
                            }

                            if (apiResult.errcode == "1048")
                            {
                                Toast(AppResources.Language_TheShareAlreadyExists);
                                await App.Navigation.PopAsync();
                                return;
                            }

                            Toast(apiResult.errmsg);
                        }
                        // End runs after any reply that arrived without an exception, unless
                        // errcode 1060 or 1048 returned first.
                        End();
                        return;
                    }
                    // Reached only when the request reported an exception: the error is tracked
                    // with a Request property and the user sees a network alert.
                    properties.Add("Request", "Scan");
                    Crashes.TrackError(response.Exception, properties);
                    Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                }
                catch (Exception ex)
                {
                    // Any thrown error, including one from PopAsync or the JSON step, is tracked
                    // and shown as a generic error toast.
                    Crashes.TrackError(ex, properties);

                    Toast(AppResources.Language_Error);
                }
            });
        }


        /// <summary>
        /// 删除快捷控图设备
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<bool> ExecuteDeviceDeleteCommandAsync(reShortCut model)
        {
            var properties = new Dictionary<string, string>
                            {
                                {"Class","HomePageViewModel"},
                                {"Command","ExecuteDeviceDeleteCommandAsync"}
                            };
            try
            {
                // The server identifies the shortcut by model.id.
                ShortcutParameter<int> request = new ShortcutParameter<int>(model.id);
                var Result = await BusinessService.Request("DelShortcut", request);

                if (Result.Exception == null)
                {
                    properties.Add("DelShortcut", Result.Message.ToString());
                    // Success needs a reply that is not an ApiResult and that ObjToBool reads as
                    // true; the tile with the same id is then removed from DeviceList. Every other
                    // outcome, including a thrown exception, returns false.
                    if (!(Result.Message is ApiResult) && ConvertHelper.ObjToBool(Result.Message))
                    {
                        DeviceList.Remove(DeviceList.FirstOrDefault(d => d.id == model.id));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
            return false;
        }
        #endregion
    }

}
