/*
 * Offers two servers, ID 0 and ID 1, preselecting the one stored in UserSession.Server. Confirming
 * saves the choice, maps 0 to the Production and 1 to the Debug host group, closes App._ws only
 * when the group actually changes, shows the chosen ID and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Enums;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Model;

namespace ZendeTix.Shared.ViewModel
{
    public class SelectServerViewModel : ViewModelBase
    {
        public SelectServerViewModel()
        {
            DayAndNight = new List<RadioItem> { new RadioItem { ID = 0, Name = "正式服务器" }, new RadioItem { ID = 1, Name = "测试服务器" } };
            // DayNight is null when UserSession.Server matches neither ID.
            DayNight = DayNight = DayAndNight.FirstOrDefault(x => x.ID == UserSession.Server);
        }

        private RadioItem _dayNight;
        public RadioItem DayNight
        {
            get { return _dayNight; }
            set
            {
                Set(ref _dayNight, value);
            }
        }

        /// <summary>
        /// Fixed two-item list built in the constructor; the property has no setter.
        /// </summary>
        public IEnumerable<RadioItem> DayAndNight { get; }

        public class RadioItem
        {
            public string Name { get; set; }
            public int ID { get; set; }
        }

        private RelayCommand _DetermineCommand;

        public RelayCommand DetermineCommand
        {
            get => _DetermineCommand ?? (_DetermineCommand = new RelayCommand(async () =>
            {
                UserSession.Server = DayNight.ID;
                if (UserSession.Server == 1)
                {
                    // Choosing the group already in use leaves the socket open.
                    if (Constants.ServiceHostGroupName != EnvironmentEnum.Debug)
                    {
                        Constants.ServiceHostGroupName = EnvironmentEnum.Debug;
                        App._ws.Close();
                    }
                }
                else if (UserSession.Server == 0)
                {
                    if (Constants.ServiceHostGroupName != EnvironmentEnum.Production)
                    {
                        Constants.ServiceHostGroupName = EnvironmentEnum.Production;
                        App._ws.Close();
                    }
                }

                // Shows the raw ID, for example "1" for the second item.
                base.Toast(DayNight.ID.ToString());
                await App.Navigation.PopAsync();
            }));
        }
    }
}
