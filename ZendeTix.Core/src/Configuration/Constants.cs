using Xamarin.Forms;
using System.Reflection;
using System.Collections.Generic;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Enums;

namespace ZendeTix.Core.Configuration
{
    /// <summary>
    /// Note: This Constants file is the default constants file for entire application , the constants in Configuration.Constants can be covered
    ///       by the Constants file from sub project , such as : MyCarAPP.Configuration.Constants or MyTravel.Admin.Configuration.Constants
    /// </summary>
    public class Constants
    {
        public const string PLEASE_WAIT_WHILE_LOADING = "loading...";

        #region Singleton
        static string _language; 
        /// <summary>
        /// Falls back to DefaultLanguage when no value is set or the value is an empty string.
        /// </summary>
        public static string Language
        {
            get
            {

                if (!string.IsNullOrEmpty(_language))
                {
                    return _language;
                }

                return DefaultLanguage;
            }
            set { _language = value; }
        }
        #endregion

        /// <summary>
        /// Name used for Azure Preferences and AccountStore
        /// </summary>
		public static string AppName = "ZendeTix";

        /// <summary>
        /// Localized language
        /// 
        /// </summary> 
        public static string DefaultLanguage = "en";

        /// <summary>
        /// Configuration file contains all the service contracts can be used into the application
        /// </summary>
        public static string ServiceContractFile = "MyTravel.Client.Lib;MyTravel.Client.Lib.Business.Service.Configuration.ServiceContractDef.json";

        /// <summary>
        /// Test file contains sample files for test service , the sample file should be placed : &lt;Lib&gt;\Business\Service\&lt;ServcieName&gt;\ServiceMessage.{method}.{statusCode}.json
        /// </summary>
        public static string ServiceMessageSampleFile = "MyTravel.Client.Lib;MyTravel.Client.Lib.Business.Service.ServiceMessage.{0}.{1}{2}";

        /// <summary>
        /// Model Assembly string can be used to resolve business model based on type string
        /// </summary>
        public static string ModelAssembly = "MyTravel.Client.Lib";

        /// <summary>
        /// Service host url configured in ServiceHostDef.json
        /// </summary>
        public static string ServiceHostConfigurationFile = "MyTravel.Client.Lib;MyTravel.Client.Lib.Configuration.ServiceHostDef.json";

        /// <summary>
        /// resource file contains the localization resx data
        /// </summary>
        public static string ResourceFile = "MyTravel.Client.Lib.Configuration.Resx.AppResources";

        /// <summary>
        /// Resource assembly can locate resource file 
        /// </summary>
        public static Assembly ResourceAssembly = null;

        /// <summary>
        /// Same value as ColorConfig.LoginColor. Change both together.
        /// </summary>
        public static Color LOGIN_COLOR = Color.FromHex("#02c158");

        /// <summary>
        /// Colour of the "waiting for a prescription" status, as StatusConverter shows it.
        /// </summary>
        public static Color CHAR_VIDEO_CHANGEBACKGROUDCOLOR = Color.FromHex("#fda426");

        public static int HttpConnectionTimeout = 120000;

        public static bool ShowExceptionMessage = true;

        /// <summary>
        /// Service host name can be used to configure to use which api server host , like : Test/UAT/Production
        /// </summary> 
        public static EnvironmentEnum ServiceHostGroupName = EnvironmentEnum.UAT;

        /// <summary>
        /// Set this to true will use emulate service , emulate service will locate 
        /// after ServiceMessage.{method}.{statusCode}.json to simulate
        /// the server API response
        /// </summary>
        public static bool EmulateBackendService = false;

        public static string ApiToken = string.Empty;

        /// <summary>
        /// Null until filled, so reads before assignment fail.
        /// </summary>
        public static Dictionary<string, string> ServiceHost;
    }
}
