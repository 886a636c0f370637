/*
 * Sends a request, named by its transaction type, to the backend. The type is looked up in
 * ServiceContractList, and an unknown type throws an Exception with the message "Bad Request".
 * When Constants.EmulateBackendService is set, a sample message file is loaded and parsed by
 * ServiceClient.GetResponse, and no network call is made. Otherwise a new ServiceClient sends the
 * request to the host that Constants.ServiceHost maps from the contract's Host.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Service;

namespace ZendeTix.Core
{
    public class ServiceCore
    {
        /// <summary>
        /// Shorthand for a request with no body object.
        /// </summary>
        public async static Task<ServiceResponse> Request(string txType)
        {
            return await Request(txType, null);
        }

        public async static Task<ServiceResponse> Request(string txType, object requestObject)
        {
            ServiceContract contract = ServiceContractList.GetContract(txType);

            if (contract == null)
            {
                throw new Exception("Bad Request");
            }

            if (Constants.EmulateBackendService)
            {
                // The sample file path is built from the contract's sample directory, the txType
                // and the contract's sample file type.
                string sampleMessage = await ServiceContractList.GetMockMessage(string.Format(Constants.ServiceMessageSampleFile, contract.SampleMessageDirectory, txType, contract.SampleMessageFileType));
                return ServiceClient.GetResponse(contract, sampleMessage);
            }

            ServiceClient client = new ServiceClient();

            return await client.Request(contract, Constants.ServiceHost[contract.Host], requestObject, null, ".jpg", Constants.ApiToken); 

        }

        public async static Task<ServiceResponse> Request(string txType, object requestObject, Stream binaryData)
        {
            ServiceContract contract = ServiceContractList.GetContract(txType);

            if (contract == null)
            {
                throw new Exception("Bad Request");
            }

            // UploadUserAvatar is excluded from emulation, so it reaches the real service even
            // when emulation is switched on.
            if (Constants.EmulateBackendService && !txType.Equals("UploadUserAvatar"))
            {
                string sampleMessage = await ServiceContractList.GetMockMessage(string.Format(Constants.ServiceMessageSampleFile, contract.SampleMessageDirectory, txType, contract.SampleMessageFileType));
				return ServiceClient.GetResponse(contract, sampleMessage);
            }

            ServiceClient client = new ServiceClient();

            return await client.Request(contract, Constants.ServiceHost[contract.Host], requestObject, binaryData, Constants.ApiToken, "");
        }
    }
} 
