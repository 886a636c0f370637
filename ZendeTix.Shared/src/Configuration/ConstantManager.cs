/*
 * Setup writes the app name, resource locations, embedded-resource paths and service host map into
 * the Core Constants. BusinessService reads ServiceMessageSampleFile and ServiceHost, so Setup
 * must run before any request. Most resource strings pair an assembly name with a resource name,
 * separated by a semicolon.
 */
using System.Reflection;
using ZendeTix.Core.Configuration;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Helpers.Settings;

namespace ZendeTix.Shared.Configuration
{
    public class ConstantManager
    {
        public static async void Setup()
        {
            // For Core
            Constants.AppName = AppResources.Language_AppName;
            Constants.ResourceFile = "ZendeTix.Shared.Resx.AppResources";
            Constants.ResourceAssembly = typeof(ConstantManager).GetTypeInfo().Assembly;
            
            Constants.ServiceContractFile = "ZendeTix.Shared;ZendeTix.Shared.Business.Contract.ServiceContractDef.json";
            Constants.ServiceMessageSampleFile = "ZendeTix.Shared;ZendeTix.Shared.Business.Message.{0}.{1}{2}";
            Constants.ModelAssembly = "ZendeTix.Shared";
            Constants.ServiceHostConfigurationFile = "ZendeTix.Shared;ZendeTix.Shared.Configuration.ServiceHostDef.json";

            // The host map comes from ApiSettings rather than being hard-coded here.
            Constants.ServiceHost = ApiSettings.Current.ServiceHostConfigurationFile;
        }
    }
}
