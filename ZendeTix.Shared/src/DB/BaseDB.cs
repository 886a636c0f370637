/*
 * Keeps static in-memory caches of devices, merged groups and houses. It refreshes each cache from
 * the server with paged requests and merges live state pushed over the websocket into them. Each
 * Get*List call sends a named request through BusinessService, copies the cached State of any
 * entry with the same id onto the fresh items, then replaces the cache contents. UpdataDevStats
 * chooses a cache by the state's Type and decides, from a packet index and an expiry time, whether
 * the incoming state replaces the stored one. SelectDevIndex, UpdateDevOverTime and the
 * Update*Index helpers adjust those index and expiry fields on cached entries.
 */
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZendeTix.Shared.DB
{
    public class BaseDB
    {
        /// <summary>
        /// 设备状态信息
        /// </summary>
        public static DeviceState deviceState;
        /// <summary>
        /// Device cache that the wsConnect1 timer walks to age online status. Like the other two
        /// lists, it stays null until one of the methods here creates it, and ClearData empties it
        /// without setting it back to null.
        /// </summary>
        public static List<reDevsApiModel> devList;
        /// <summary>
        /// 合并同步列表
        /// </summary>
        public static List<reMergeApiModel> mergeList;
        /// <summary>
        /// 房间/分组列表
        /// </summary>
        public static List<reHouseBaseApiModel> houseList;
        /// <summary>
        /// Fetches one page of devices and makes it the whole content of devList. Live State
        /// already held for a device id survives the refresh, so websocket updates received earlier
        /// are not lost.
        /// </summary>
        public static async Task<List<reDevsApiModel>> GetDevList(int iPageIndex = 1, int iPageSize = 5)
        {
            // Creates the cache on first use so the lookups below have a list to search, even when
            // the request fails.
            if (StringHelper.IsNullOrEmpty(devList))
            {
                devList = new List<reDevsApiModel>();
            }
            List<reDevsApiModel> models = new List<reDevsApiModel>();


            var param = new { iPageIndex, iPageSize };
            // A response with an Exception skips all parsing and falls through to the cache reset
            // below.
            ServiceResponse serviceResponse = await BusinessService.Request("GetDevList", param);
            if (serviceResponse.Exception == null)
            {
                // A Message that is an ApiResult is a server-side error: its errmsg is shown as a
                // toast and no items are taken.
                ApiResult devList1 = serviceResponse.Message as ApiResult;
                if (devList1 == null)
                {
                    List<reDevsApiModel> devList2 = serviceResponse.Message as List<reDevsApiModel>;
                    if (StringHelper.IsNotNullOrEmpty(devList2))
                    {
                        foreach (reDevsApiModel item in devList2)
                        {
                            // Entries with no cached match get a null State, because model is then
                            // null.
                            reDevsApiModel model = devList.FirstOrDefault(x => x.id == item.id);
                            item.State = model?.State;
                            // Only devices whose carried-over state says online get the dark text
                            // colour; the others keep whatever OnLineColor the model defaults to.
                            if (StringHelper.IsNotNullOrEmpty(item.State) && item.State.IsOnline)
                            {
                                item.OnLineColor = Xamarin.Forms.Color.FromHex("#333333");
                            }
                            models.Add(item);
                        }
                    }
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Toast(devList1.errmsg);
                }
            }
            // Runs on every outcome, so a failed request, an error result or an empty page leaves
            // devList empty. Clear plus AddRange keeps the same list instance that other code may
            // hold.
            devList.Clear();
            devList.AddRange(models);
            return models;
        }
        /// <summary>
        /// Same flow as GetDevList for the merge list, carrying over cached State by id but setting
        /// no colour.
        /// </summary>
        public static async Task<List<reMergeApiModel>> GetMergeList(int iPageIndex = 1, int iPageSize = 5)
        {
            if (StringHelper.IsNullOrEmpty(mergeList))
            {
                mergeList = new List<reMergeApiModel>();
            }
            List<reMergeApiModel> models = new List<reMergeApiModel>();


            var param = new { iPageIndex, iPageSize };
            ServiceResponse serviceResponse = await BusinessService.Request("GetMergeList", param);
            if (serviceResponse.Exception == null)
            {
                ApiResult mergeList1 = serviceResponse.Message as ApiResult;
                if (mergeList1 == null)
                {
                    List<reMergeApiModel> mergeList2 = serviceResponse.Message as List<reMergeApiModel>;
                    if (StringHelper.IsNotNullOrEmpty(mergeList2))
                    {
                        foreach (reMergeApiModel item in mergeList2)
                        {
                            reMergeApiModel model = mergeList.FirstOrDefault(x => x.id == item.id);
                            item.State = model?.State;
                            models.Add(item);
                        }
                    }
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Toast(mergeList1.errmsg);
                }
            }
            // As in GetDevList, any failure leaves mergeList empty rather than keeping the old
            // content.
            mergeList.Clear();
            mergeList.AddRange(models);
            return models;
        }
        /// <summary>
        /// Same flow for houses, except that the return value is the shared houseList itself rather
        /// than the fresh models list.
        /// </summary>
        public static async Task<List<reHouseBaseApiModel>> GetHouseList(int iPageIndex = 1, int iPageSize = 5)
        {
            if (StringHelper.IsNullOrEmpty(houseList))
            {
                houseList = new List<reHouseBaseApiModel>();
            }
            List<reHouseBaseApiModel> models = new List<reHouseBaseApiModel>();
            var param = new { iPageIndex, iPageSize };
            ServiceResponse serviceResponse = await BusinessService.Request("GetHouseList", param);
            if (serviceResponse.Exception == null)
            {
                ApiResult houseList1 = serviceResponse.Message as ApiResult;
                if (houseList1 == null)
                {
                    List<reHouseBaseApiModel> houseList2 = serviceResponse.Message as List<reHouseBaseApiModel>;
                    if (StringHelper.IsNotNullOrEmpty(houseList2))
                    {
                        foreach (reHouseBaseApiModel item in houseList2)
                        {
                            reHouseBaseApiModel model = houseList.FirstOrDefault(x => x.id == item.id);
                            item.State = model?.State;
                            models.Add(item);
                        }
                    }
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Toast(houseList1.errmsg);
                }
            }
            houseList.Clear();
            houseList.AddRange(models);
            // Callers get the live cache, so later refreshes or state merges change the list they
            // hold.
            return houseList;
        }
        /// <summary>
        /// Merges a pushed state into the cache picked by dDs.Type (0 devices, 1 merge list, 2
        /// houses) and returns the state the cache ends up holding. That may be the stored one when
        /// the incoming packet is judged stale.
        /// </summary>
        public static DevStateModel UpdataDevStats(DevStateModel dDs)
        {
            // All three lists are ensured here because the websocket handler can call this before
            // any Get*List has run.
            if (StringHelper.IsNullOrEmpty(devList))
            {
                devList = new List<reDevsApiModel>();
            }
            if (StringHelper.IsNullOrEmpty(mergeList))
            {
                mergeList = new List<reMergeApiModel>();
            }
            if (StringHelper.IsNullOrEmpty(houseList))
            {
                houseList = new List<reHouseBaseApiModel>();
            }



            switch (dDs.Type)
            {

                case 0:
                    reDevsApiModel model0 = devList.FirstOrDefault(x => x.id == dDs.id);
                    if (StringHelper.IsNotNullOrEmpty(model0))
                    {
                        // A missing stored state becomes an empty DevStateModel so the checks
                        // below can read it. The next test takes the incoming state outright when
                        // the stored one has Parameter 0 and its OverTime, which UpdateDevOverTime
                        // sets 5 seconds ahead, has passed.
                        model0.State = StringHelper.IsNullOrEmpty(model0.State) ? new DevStateModel() : model0.State;
                        //主页面核心状态以协议来判断
                        if (model0.State.Parameter == 0 && model0.State.OverTime < TimeHelper.GetCurrentDateTime())
                        {
                            if (model0.id == 6)
                            {
                                System.Diagnostics.Debug.WriteLine("重置肯定亏了  ====>>");
                            }
                            model0.IsReceive = true;
                            model0.State = dDs;
                            FormsToolkit.MessagingService.Current.SendMessage<DevStateModel>("DevStatsControl", model0.State);
                        }
                        // Accepts a packet whose Index is not older, or one more than 200 away,
                        // which covers the wrap of the 1..255 counter. Stored 250 and incoming 3
                        // gives |3-250| = 247, so it is accepted. Stored 10 and incoming 8 gives a
                        // gap of 2, so it is rejected.
                        if (model0.State.Index <= dDs.Index || Math.Abs(dDs.Index - model0.State.Index) > 200)
                        {


                            if (model0.id == 6)
                            {
                                System.Diagnostics.Debug.WriteLine("重置肯定亏了  ====>>>  XXXXX");
                            }
                            model0.IsReceive = true;
                            model0.State = dDs;
                            // Keeps the cached Index in step with the accepted packet;
                            // SelectDevIndex counts on from this value.
                            UpdateDevIndex(model0.id, dDs.Index);
                            FormsToolkit.MessagingService.Current.SendMessage<DevStateModel>("DevStatsControl", model0.State);

                        }

                        if (model0.id == 6)
                        {
                            System.Diagnostics.Debug.WriteLine("重置肯定亏了  ====>> 上面的都没用呀");
                        }

                        // When the packet is rejected this is the older stored state, and that is
                        // what the websocket handler goes on to broadcast.
                        return model0.State;
                    }
                    else
                    {
                        // An unknown id is added with the incoming state as its State; the method
                        // then returns dDs through the final return.
                        devList.Add(new reDevsApiModel()
                        {
                            id = dDs.id,
                            State = dDs


                        });
                    }
                    break;
                case 1:
                    // Merge entries follow the same expiry and index rules as devices, but send no
                    // message and update no index helper.
                    reMergeApiModel model1 = mergeList.FirstOrDefault(x => x.id == dDs.id);
                    if (StringHelper.IsNotNullOrEmpty(model1))
                    {
                        model1.State = StringHelper.IsNullOrEmpty(model1.State) ? new DevStateModel() : model1.State;


                        //主页面核心状态以协议来判断
                        if (model1.State.Parameter == 0 && model1.State.OverTime < TimeHelper.GetCurrentDateTime())
                        {
                            model1.State = dDs;
                        }

                        if (model1.State.Index <= dDs.Index || Math.Abs(dDs.Index - model1.State.Index) > 200)
                        {
                            model1.State = dDs;
                        }

                        return model1.State;
                    }
                    else
                    {
                        mergeList.Add(new reMergeApiModel()
                        {
                            id = dDs.id,
                            State = dDs
                        });
                    }
                    break;
                case 2:
                    // House entries use the same rules as merge entries.
                    reHouseBaseApiModel model2 = houseList.FirstOrDefault(x => x.id == dDs.id);
                    if (StringHelper.IsNotNullOrEmpty(model2))
                    {
                        model2.State = StringHelper.IsNullOrEmpty(model2.State) ? new DevStateModel() : model2.State;


                        //主页面核心状态以协议来判断
                        if (model2.State.Parameter == 0 && model2.State.OverTime < TimeHelper.GetCurrentDateTime())
                        {
                            model2.State = dDs;
                        }

                        if (model2.State.Index <= dDs.Index || Math.Abs(dDs.Index - model2.State.Index) > 200)
                        {
                            model2.State = dDs;
                        }

                        return model2.State;
                    }
                    else
                    {
                        houseList.Add(new reHouseBaseApiModel()
                        {
                            id = dDs.id,
                            State = dDs
                        });
                    }
                    break;
            }

            // Reached for newly added entries and for any Type other than 0, 1 or 2, which leaves
            // every cache unchanged.
            return dDs;
        }


        /// <summary>
        /// Returns the next packet index for a device and stores it back into the device's State.
        /// Example: Index 7 gives 8; Index 255 is first reset to 0 and gives 1.
        /// </summary>
        public static int SelectDevIndex(int id)
        {
            reDevsApiModel model = devList.FirstOrDefault(x => x.id == id);
            int index = 1;
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                if (StringHelper.IsNotNullOrEmpty(model.State))
                {
                    if (model.State.Index >= 255)
                    {
                        model.State.Index = 0;
                    }
                    index = model.State.Index + 1;
                }
                else
                {
                    // A device with no state gets a new one and the index stays 1.
                    model.State = new DevStateModel();
                }
            }
            else
            {
                // Unknown devices get 0 and no entry is created.
                return 0;
            }
            model.State.Index = index;
            return index;
        }


        /// <summary>
        /// Pushes the device's OverTime 5 seconds ahead. Until that moment passes, UpdataDevStats
        /// does not replace its state through the expiry branch.
        /// </summary>
        public static void UpdateDevOverTime(int id)
        {
            reDevsApiModel model = devList.FirstOrDefault(x => x.id == id);
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                if (StringHelper.IsNullOrEmpty(model.State))
                {
                    model.State = new DevStateModel();
                }
                model.State.OverTime = DateTime.Now.AddSeconds(5);
            }
        }
        /// <summary>
        /// Sets the cached Index of a device, creating its State if needed; an id that is not
        /// cached is ignored.
        /// </summary>
        public static void UpdateDevIndex(int id, int index)
        {
            reDevsApiModel model = devList.FirstOrDefault(x => x.id == id);
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                if (StringHelper.IsNullOrEmpty(model.State))
                {
                    model.State = new DevStateModel();
                }
                model.State.Index = index;
            }
        }


        /// <summary>
        /// Same as UpdateDevIndex for the merge list.
        /// </summary>
        public static void UpdateMergeIndex(int id, int index)
        {
            reMergeApiModel model = mergeList.FirstOrDefault(x => x.id == id);
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                if (StringHelper.IsNullOrEmpty(model.State))
                {
                    model.State = new DevStateModel();
                }
                model.State.Index = index;
            }
        }
        /// <summary>
        /// Same as UpdateDevIndex for the house list.
        /// </summary>
        public static void UpdateHouseIndex(int id, int index)
        {
            reHouseBaseApiModel model = houseList.FirstOrDefault(x => x.id == id);
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                if (StringHelper.IsNullOrEmpty(model.State))
                {
                    model.State = new DevStateModel();
                }
                model.State.Index = index;
            }
        }
        /// <summary>
        /// Empties all three caches but keeps the list instances; a list never created is skipped.
        /// </summary>
        public static void ClearData()
        {

            devList?.Clear();
            mergeList?.Clear();
            houseList?.Clear();
        }
    }
}
