/*
 * Loads the "GetBeShareUser" result through BusinessService and shows either the listPeriodTime
 * list or grid2, depending on whether any reUserShares records came back.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Shared.Util;
using ZendeTix.Core.Util;
using System.Collections.Generic;
using ZendeTix.Core.Model;
using ZendeTix.Shared.Business;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Model;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace ZendeTix.Shared.Page
{
    /// <summary>
    /// 共享账号
    /// </summary>
    public partial class SharedAccountPage : ContentPage
    {
        public SharedAccountPage()
        {
            // This must run first because InitViewsAsync uses listPeriodTime and grid2, which the
            // XAML creates.
            this.InitializeComponent();

            // The task is not awaited, so the constructor returns before the request ends and the
            // visibility switch happens later.
            InitViewsAsync();
        }

   

        #region 初始化界面
        async Task InitViewsAsync()
        {
            var response = await BusinessService.Request("GetBeShareUser");
            //检查异常请求
            if (response.Exception == null)
            {
                // An ApiResult message leaves both views as the XAML set them.
                if (response.Message is ApiResult)
                {

                }
                else
                {
                    List<reUserShares> listinfos = response.Message as List<reUserShares>;
                    // A message of any other type casts to null, which also leaves visibility
                    // unchanged.
                    if (listinfos != null)
                    {
                        // For example, a count of 0 shows grid2, while a count of 3 shows the
                        // list.
                        if (listinfos.Count== 0)
                        {
                            listPeriodTime.IsVisible = false;
                            grid2.IsVisible = true;
                        }
                        else
                        {
                            listPeriodTime.IsVisible = true;
                            grid2.IsVisible = false;
                        }
                    }
                }
            }

        }

        #endregion

        #region 右滑删除按钮
        public void OnDelete(object sender, EventArgs e)
        {
            
        }
        #endregion
    }
}
