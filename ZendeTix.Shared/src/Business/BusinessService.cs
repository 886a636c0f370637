/*
 * Resolves a transaction type to a service contract from ServiceContractList and returns a
 * ServiceResponse. When Constants.EmulateBackendService is set, the response is built from an
 * embedded sample message for that contract. Otherwise the request goes to the host named by the
 * contract, carrying the access token stored in ApiTokenSettings. An unknown type is reported
 * inside the response instead of being thrown. ConstantManager.Setup must have filled Constants
 * first.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Helpers.Settings;

namespace ZendeTix.Shared.Business
{
    public class BusinessService
    {
        public static async Task<ServiceResponse> Request(string txType)
        {
            return await Request(txType, null);
        }

        public static async Task<ServiceResponse> Request(string txType, object requestObject)
        {
            var serviceContract = ServiceContractList.GetContract(txType);
            // Callers must check the response for this exception. Its message says the type was
            // not found in ServiceContractDef.json.
            if (serviceContract == null)
                return new ServiceResponse(null, new Exception(String.Format("[{0}]在ServiceContractDef.json中无法找到.", txType)));
            if (Constants.EmulateBackendService)
            {
                // Fills the sample-file pattern with the contract's directory, the txType and the
                // file type, e.g. ZendeTix.Shared.Business.Message.{dir}.Login{type}.
                var sampleMessages = await ServiceContractList.GetMockMessage(String.Format(Constants.ServiceMessageSampleFile, serviceContract.SampleMessageDirectory, txType, serviceContract.SampleMessageFileType));
                return ServiceClient.GetResponse(serviceContract, sampleMessages);
            }
            else
            {
                var client = new ServiceClient();
                // The host address is looked up in Constants.ServiceHost by the contract's Host
                // key. No binary data is sent.
                return await client.Request(serviceContract, Constants.ServiceHost[serviceContract.Host], requestObject, null, ".jpg", ApiTokenSettings.Current.AccessToken);
            }
        }

        /// <summary>
        /// This overload uploads a stream along with the request, and fileType defaults to ".jpg".
        /// </summary>
        public static async Task<ServiceResponse> Request(string txType, object requestObject, Stream binaryData, string fileType = ".jpg")
        {
            var serviceContract = ServiceContractList.GetContract(txType);
            if (serviceContract == null)
                return new ServiceResponse(null, new Exception(String.Format("[{0}]在ServiceContractDef.json中无法找到.", txType)));
            // UploadUserAvatar is still sent to the real service while emulation is on. Every
            // other type is answered from its sample file.
            if (Constants.EmulateBackendService && (!txType.Equals("UploadUserAvatar")))
            {
                var sampleMessages = await ServiceContractList.GetMockMessage(String.Format(Constants.ServiceMessageSampleFile, serviceContract.SampleMessageDirectory, txType, serviceContract.SampleMessageFileType));
                return ServiceClient.GetResponse(serviceContract, sampleMessages);
            }
            else
            {
                var client = new ServiceClient();
                return await client.Request(serviceContract, Constants.ServiceHost[serviceContract.Host], requestObject, binaryData, fileType, ApiTokenSettings.Current.AccessToken);
            }
        }
    }
}
