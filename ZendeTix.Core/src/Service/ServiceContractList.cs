/*
 * Loads the service contract list from the resource named by Constants.ServiceContractFile on the
 * first lookup and keeps it in a static field for later calls. GetContract looks contracts up by
 * Name and GetContractByModelName by DeserializeType. GetMockMessage reads a mock resource as
 * text.
 */
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZendeTix.Core.Service
{
    public class ServiceContractList
    {
        private static List<ServiceContract> _appContract;

        private static void LoadContract()
        {
            using (var reader = new System.IO.StreamReader(ResHelper.ReadResourceStream(Constants.ServiceContractFile)))
                _appContract = JsonHelper.Deserialize<List<ServiceContract>>(reader.ReadToEnd());
        }

        public static ServiceContract GetContract(string contractType)
        {
            if (_appContract == null)
            {
                LoadContract();
            }

            // Returns the first contract with a matching name, so later duplicates are ignored;
            // returns null when none matches.
            return _appContract.FirstOrDefault(c => c.Name == contractType);
        }

        public static ServiceContract GetContractByModelName(string modelFullName)
        {
            if (_appContract == null)
            {
                LoadContract();
            }

            return _appContract.FirstOrDefault(c => c.DeserializeType == modelFullName);
        }

        #region Mock
        public static async Task<string> GetMockMessage(string mockFile)
        {
            try
            {
                // Any failure reading the resource yields an empty string instead of an exception.
                return await ResHelper.ReadResourceAsync(mockFile);
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion Mock
    }
}
