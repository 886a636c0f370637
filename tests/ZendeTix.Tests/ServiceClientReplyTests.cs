/*
 * Checks how ServiceClient.GetResponse turns raw JSON replies into a ServiceResponse, using a
 * contract that names Login as the data type. An errcode of "0" yields the typed data, as one
 * object or as a list. Code 1047 yields the ApiResult itself with no exception. Code 1001 yields
 * an exception and publishes one AuthenticationLimitation message.
 */
using System.Collections.Generic;
using FormsToolkit;
using Xunit;
using ZendeTix.Core.Model;
using ZendeTix.Core.Service;

namespace ZendeTix.Tests
{
    /// <summary>
    /// How the service client reads the server's replies: every server call goes through it.
    /// </summary>
    public class ServiceClientReplyTests
    {
        /// <summary>
        /// The data type is given by its assembly-qualified name, and DeserializeToList switches
        /// the result to a List of that type.
        /// </summary>
        static ServiceContract Contract(bool list = false) => new ServiceContract
        {
            Name = "Test", DeserializeType = "ZendeTix.Core.Model.Login, ZendeTix.Core", DeserializeToList = list,
        };

        [Fact]
        public void DataReplyIsTypedAsTheContractSays()
        {
            var one = ServiceClient.GetResponse(Contract(), "{\"errcode\":\"0\",\"errmsg\":\"success\",\"data\":{\"id\":7,\"nickname\":\"Ann\"}}");
            Assert.Null(one.Exception);
            Assert.Equal("Ann", Assert.IsType<Login>(one.Message).nickname);

            var many = ServiceClient.GetResponse(Contract(true), "{\"errcode\":\"0\",\"errmsg\":\"success\",\"data\":[{\"id\":1},{\"id\":2}]}");
            Assert.Equal(2, Assert.IsType<List<Login>>(many.Message).Count);
        }

        [Fact]
        public void ErrorCodeReplyComesBackAsApiResult()
        {
            var response = ServiceClient.GetResponse(Contract(), "{\"errcode\":\"1047\",\"errmsg\":\"wrong code\",\"data\":null}");
            Assert.Null(response.Exception);
            Assert.Equal("1047", Assert.IsType<ApiResult>(response.Message).errcode);
        }

        [Fact]
        public void ExpiredSessionReplySendsAuthenticationLimitation()
        {
            int sent = 0;
            // The subscription lasts only for the one call, so the count covers just the messages
            // this reply sent.
            MessagingService.Current.Subscribe("AuthenticationLimitation", _ => sent++);
            var response = ServiceClient.GetResponse(Contract(), "{\"errcode\":\"1001\",\"errmsg\":\"invalid\",\"data\":null}");
            MessagingService.Current.Unsubscribe("AuthenticationLimitation");
            Assert.NotNull(response.Exception);
            Assert.Equal(1, sent);
        }
    }
}
