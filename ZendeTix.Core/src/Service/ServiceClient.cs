/*
 * Builds HTTP requests from a ServiceContract (method, content type, endpoint pieces, envelope
 * names, target type name) and turns the reply text into a ServiceResponse. Request chooses a body
 * or query string, sends it, and hands the successful body to GetResponse. Failures raised while
 * sending are returned as a ServiceResponse carrying the exception rather than thrown. GetResponse
 * tells apart the errcode/errmsg wrapper modelled by ApiResult, a login page, and a bare body,
 * strips envelope keys with UnEnvelopeMessage and deserializes into the type named by the
 * contract. EnvelopeMessage and UnEnvelopeMessage apply and remove the same kind of
 * comma-separated key nesting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Extension;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Util;
using Newtonsoft.Json.Linq;
using FormsToolkit;
using ZendeTix.Core.Resx;
using Acr.UserDialogs;

namespace ZendeTix.Core.Service
{
    /// <summary>
    /// One HttpClient is shared by every call made through this instance, so default headers set
    /// by one request are seen by the next.
    /// </summary>
    public class ServiceClient
    {
        private readonly HttpClient _httpClient;
        public ServiceClient()
        {
            // The timeout comes from Constants.HttpConnectionTimeout in milliseconds; when it
            // elapses HttpClient raises TaskCanceledException, which Request turns into the
            // localized network message.
            _httpClient = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(Constants.HttpConnectionTimeout)
            };
        }

        /// <summary>
        /// 用于传递报文和获取结果
        /// </summary>
        /// <param name="contract">服务契约</param>
        /// <param name="hostServer">服务host</param>
        /// <param name="requestObject">请求对象</param>
        /// <param name="binaryData">二进制流（用于图片、视频等的）</param>
        /// <param name="fileType">文件类型（用于图片、视频等的）</param>
        /// <returns></returns>
        public async Task<ServiceResponse> Request(ServiceContract contract, string hostServer, object requestObject, Stream binaryData = null, string fileType = ".jpg", string authToken = "")
        {

            // paramString is appended to the URL, and content stays null unless a body or the
            // form-encoded query path below is chosen.
            string paramString = string.Empty;
            HttpContent content = null;

            // The header is only replaced, never cleared, so a call made without a token still
            // sends the bearer token of an earlier call.
            if (!string.IsNullOrEmpty(authToken))
            {
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", authToken);
            }

            // Upper-casing lets the contract use any casing; any method other than POST, PUT or
            // DELETE is sent as GET.
            string method = contract.MethodType.ToUpper();
            if (requestObject != null)
            {
                if (method.Equals("POST") || method.Equals("PUT"))
                {
                    if (binaryData == null)
                    {
                        // Only a "JSON" content type (any casing) gets a JSON body; every other
                        // value is sent as form-urlencoded fields.
                        if (contract.RequestContentType.ToUpper().Equals("JSON"))
                        {
                            content = new StringContent(EnvelopeMessage(contract, JsonHelper.Serialize(requestObject)));
                            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                        else
                        {
                            // Field names come from GetPropDataMemberAttrName and null values
                            // become empty strings; two properties resolving to the same name make
                            // ToDictionary throw, and this happens outside the try below, so the
                            // exception leaves Request.
                            content = new FormUrlEncodedContent(requestObject.GetType().GetRuntimeProperties().Select(x => x)
                                .ToDictionary(
                                    GetPropDataMemberAttrName,
                                    x => x.GetValue(requestObject) == null ? string.Empty : x.GetValue(requestObject).ToString()));
                        }
                    }
                    else
                    {
                        // With a stream, the fields and the file go together as multipart, using
                        // the overload that takes fileType.
                        content = GetMultipartFormData(contract, requestObject, binaryData, fileType);
                    }
                }
                else if (requestObject.ToString().IndexOf("/") <= 0 && requestObject.ToString().IndexOf("=") > 0)
                {
                    // For GET and DELETE, a request whose ToString contains "=" after the first
                    // character and no "/" past the first character is turned into a query string;
                    // for example an anonymous new { id = 5 } prints "{ id = 5 }" and becomes
                    // "id=5".
                    content = new FormUrlEncodedContent(requestObject.GetType().GetRuntimeProperties().Select(x => x)
                             .ToDictionary(
                        GetPropDataMemberAttrName,
                        x => x.GetValue(requestObject) == null ? string.Empty : x.GetValue(requestObject).ToString()));
                    // The query starts with "?" unless the contract's RequestParamerter is set, in
                    // which case it already holds the "?" part and the pairs are joined with "&".
                    paramString = string.IsNullOrEmpty(contract.RequestParamerter) ? "?" + content.ReadAsStringAsync().Result : "&" + content.ReadAsStringAsync().Result;
                }
                else
                {
                    // Any other request text is appended to the URL verbatim, e.g. "/123" becomes
                    // an extra path segment.
                    paramString = requestObject.ToString().Trim();
                }
            }
            else if (method.Equals("POST") || method.Equals("PUT"))
            {
                // Without a request object, POST or PUT only carries a body when a stream is
                // given; otherwise null content is sent.
                if (binaryData != null)
                {
                    content = GetMultipartFormData(contract, requestObject, binaryData, fileType);
                }
            }

            Uri url = new Uri(new Uri(hostServer), contract.EndPointUrl + contract.EndPointService +
                contract.RequestParamerter + paramString);
            HttpResponseMessage respMsg;
            try
            {
                if (method.Equals("POST"))
                {
                    respMsg = await _httpClient.PostAsync(url, content);
                }
                else if (method.Equals("PUT"))
                {
                    respMsg = await _httpClient.PutAsync(url, content);
                }
                else if (method.Equals("DELETE"))
                {
                    respMsg = await _httpClient.DeleteAsync(url);
                }
                else
                {
                    respMsg = await _httpClient.GetAsync(url);
                }

                await respMsg.EnsureSuccessStatusCodeAsync();
                // A non-success status reaching this point is thrown with the URL and status code
                // in the message, and the catch below converts it into a ServiceResponse.
                if (!respMsg.IsSuccessStatusCode)
                {
                    string errMsg = string.Format("调用服务 [{0}] 异常，状态码:[{1}]", url, respMsg.StatusCode);
                    if (respMsg.Content != null)//try to get the exact error detail
                    {
                        var bodyMsg = await respMsg.Content.ReadAsStringAsync();
                        try
                        {
                            errMsg += "，返回信息：错误";
                        }
                        catch
                        {
                            errMsg += "，返回信息: " + bodyMsg;
                        }

                    }
                    throw new Exception(errMsg);
                }
            }
            catch (TaskCanceledException)
            {
                // Timeouts and cancellations report the localized network message instead of the
                // raw cancellation text.
                return new ServiceResponse(null, new Exception(AppResources.Language_NetworkExceptionPleaseTryAgainLater));
            }
            catch (Exception ex)
            {
                // Any other failure while sending is returned with a null Message so callers check
                // Exception.
                return new ServiceResponse(null, ex);
            }

            // The body is read only after a successful status and parsed by GetResponse with the
            // same contract.
            var jsonResponse = await respMsg.Content.ReadAsStringAsync();
            return GetResponse(contract, jsonResponse);
        }

        /// <summary>
        /// Sends the whole serialized, enveloped request object as one part named "imgform",
        /// followed by the stream as an attachment always called "Image.jpg".
        /// </summary>
        private static HttpContent GetMultipartFormData(ServiceContract contract, object requestObject, Stream binaryData)
        {
            MultipartFormDataContent multipartContent = new MultipartFormDataContent();
            if (requestObject != null)
            {
                // Replaces the empty content created above, so the request part is added before
                // the file part.
                multipartContent = new MultipartFormDataContent()
                {
                    { new StringContent(EnvelopeMessage(contract, JsonHelper.Serialize(requestObject))), "imgform"},
                };
            }

            if (binaryData != null)
            {
                // The buffer is sized to the stream's full Length, so the stream must be seekable;
                // it is rewound afterwards so the caller can read it again.
                Byte[] bytes = new Byte[binaryData.Length];
                binaryData.Read(bytes, 0, bytes.Length);
                binaryData.Seek(0, System.IO.SeekOrigin.Begin);
                var byteArrayContent = new ByteArrayContent(bytes);

                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = "Image.jpg"
                };
                multipartContent.Add(byteArrayContent);
            }
            return multipartContent;
        }

        /// <summary>
        /// Unlike the overload above, each top-level property of the serialized request becomes its
        /// own part named after the property, and each value is serialized and enveloped
        /// separately. If the serialized request is not a JSON object, JObject.Parse throws.
        /// </summary>
        private static HttpContent GetMultipartFormData(ServiceContract contract, object requestObject, Stream binaryData, string fileType = ".jpg")
        {
            MultipartFormDataContent multipartContent = new MultipartFormDataContent();
            if (requestObject != null)
            {
                var txt = JsonHelper.Serialize(requestObject);
                JObject jTar = JObject.Parse(txt);
                foreach (JToken jToken in jTar.Children())
                {
                    // The children of a JObject are JProperty tokens, so the cast yields each
                    // name/value pair.
                    var jProTemp = jToken as JProperty;

                    multipartContent.Add(new StringContent(
                        EnvelopeMessage(contract, JsonHelper.Serialize(jProTemp.Value))), jProTemp.Name);
                }
            }

            if (binaryData != null)
            {
                Byte[] bytes = new Byte[binaryData.Length];
                binaryData.Read(bytes, 0, bytes.Length);
                binaryData.Seek(0, System.IO.SeekOrigin.Begin);
                var byteArrayContent = new ByteArrayContent(bytes);

                // Only ".jpg" and ".mp4" (exact casing) map to a file name; any other fileType
                // leaves the name ".jpg".
                string fileStr = ".jpg";
                switch (fileType)
                {
                    case ".jpg": fileStr = "Image.jpg"; break;
                    case ".mp4": fileStr = "Video.mp4"; break;
                }

                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = fileStr
                };
                multipartContent.Add(byteArrayContent);
            }
            return multipartContent;
        }

        /// <summary>
        /// Turns each dictionary entry into a UTF-8 part whose Content-Disposition name is the key;
        /// a null value makes Encoding.GetBytes throw.
        /// </summary>
        private static List<ByteArrayContent> GetFormDataByteArrayContent(Dictionary<string, string> collection)
        {
            List<ByteArrayContent> ret = new List<ByteArrayContent>();
            foreach (var item in collection)
            {
                var temp = new ByteArrayContent(Encoding.UTF8.GetBytes(item.Value));
                temp.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    Name = item.Key
                };
                ret.Add(temp);
            }
            return ret;
        }

        public static ServiceResponse GetResponse(ServiceContract contract, string jsonResponse)
        {
            try
            {
                // A DeserializeType without a comma is qualified with Constants.ModelAssembly,
                // e.g. "Foo.Bar" becomes "Foo.Bar,<ModelAssembly>"; Type.GetType returns null when
                // the name does not resolve.
                string modelAssembly = contract.DeserializeType;
                if (contract.DeserializeType.IndexOf(",", StringComparison.Ordinal) < 0)
                    modelAssembly = contract.DeserializeType + "," + Constants.ModelAssembly;

                Type t = Type.GetType(modelAssembly);

                // The wrapper is detected by substring, so any body containing both words anywhere
                // takes this branch.
                if (jsonResponse.Contains("errcode") && jsonResponse.Contains("errmsg"))
                {
                    var result = JsonHelper.Deserialize<ApiResult>(jsonResponse);
                    if (StringHelper.IsNotNullOrEmpty(result) && !result.iserr)
                    {
                        //t代表未知，总是返回字符串：responseType为responseType.None或者responseType为responseType.TrackSession
                        if (StringHelper.IsNullOrEmpty(t))
                            t = typeof(string);

                        //创建对象
                        dynamic obj;
                        //解析子对象
                        if (contract.DeserializeToList)
                        {
                            // A list contract needs data to be a JSON array; any other shape fails
                            // the cast and falls to the catch at the end.
                            obj = ((JArray)result.data).ToObject(typeof(List<>).MakeGenericType(t));
                        }
                        else
                        {
                            obj = result.data;
                            try
                            {
                                // data is turned back into text, unwrapped and deserialized into
                                // t; if that fails, the raw data object is returned unchanged.
                                obj = JsonHelper.Deserialize(t, UnEnvelopeMessage(contract, ConvertHelper.ObjToStr(result.data)));
                            }
                            catch (Exception)
                            {
                                obj = result.data;
                            }

                        }
                        return new ServiceResponse(obj, null, false);
                    }

                    // errcode "1001" broadcasts "AuthenticationLimitation" and returns a "Login
                    // invalid" exception; any other error code returns the ApiResult as Message
                    // with no Exception, so callers must inspect iserr.
                    var errorResult = JsonHelper.Deserialize<ApiResult>(jsonResponse);
                    if (StringHelper.IsNotNullOrEmpty(errorResult) && errorResult.errcode == "1001")
                    {
                        MessagingService.Current.SendMessage("AuthenticationLimitation");
                        return new ServiceResponse(null, new Exception("Login invalid"));
                    }
                    return new ServiceResponse(errorResult, null, false);
                }
                else if (jsonResponse.Contains("<form action=\"/Account/Login?"))
                {
                    // A body holding the login form is handled like errcode "1001".
                    MessagingService.Current.SendMessage("AuthenticationLimitation");
                    return new ServiceResponse(null, new Exception("Login invalid"));
                }
                else
                {
                    // Bodies without the wrapper are unwrapped as a whole and deserialized into t,
                    // or List<t> for list contracts.
                    dynamic content;
                    if (contract.DeserializeToList)
                    {
                        content = JsonHelper.Deserialize(typeof(List<>).MakeGenericType(t), UnEnvelopeMessage(contract, jsonResponse));
                    }
                    else
                    {
                        content = JsonHelper.Deserialize(t, UnEnvelopeMessage(contract, jsonResponse));
                    }

                    // When the target type is an ApiResult, its errcode is checked for "1001" as
                    // well.
                    var res = content as ApiResult;
                    if (StringHelper.IsNotNullOrEmpty(res) && res.errcode == "1001")
                    {
                        MessagingService.Current.SendMessage("AuthenticationLimitation");
                        return new ServiceResponse(null, new Exception("Login invalid"));
                    }
                    return new ServiceResponse(content, null, false);
                }
            }
            catch (Exception ex)
            {
                // Parser errors of this kind, such as an HTML body, are reported as the localized
                // network message.
                if (ex.Message.ToLower().Contains("Unexpected character encountered while parsing value".ToLower()))
                    return new ServiceResponse(null, new Exception(AppResources.Language_NetworkExceptionPleaseTryAgainLater));

                // For other failures the body is read as an ApiResult, a five-second toast is
                // shown, and both the parsed body and the exception are returned.
                dynamic content = JsonHelper.Deserialize(typeof(ApiResult), UnEnvelopeMessage(contract, jsonResponse));
                UserDialogs.Instance.Toast(AppResources.Language_ASystemException, TimeSpan.FromMilliseconds(5000));
                return new ServiceResponse(content, ex, false);
            }
        }

        /// <summary>
        /// Returns a non-empty DataMember Name, else the property name; [DataMember(Name =
        /// "user_id")] on UserId gives "user_id", and a bare [DataMember] gives "UserId".
        /// </summary>
        public static string GetPropDataMemberAttrName(System.Reflection.PropertyInfo prop)
        {
            string propName = string.Empty;
            var attr = prop.GetCustomAttributes(true).FirstOrDefault(p => p is System.Runtime.Serialization.DataMemberAttribute)
                as System.Runtime.Serialization.DataMemberAttribute;
            if (attr != null)
            {
                propName = attr.Name;
            }
            if (!string.IsNullOrEmpty(propName))
            {
                return propName;
            }
            return prop.Name;
        }

        /// <summary>
        /// Nests the body under each non-empty comma-separated name, the first name outermost. With
        /// RequestHeader "a,b" and body {"x":1}, the loop builds {{"a":{{"b":{0}}}}} and Format
        /// yields {"a":{"b":{"x":1}}}. Names are only trimmed for the emptiness test, so "a, b"
        /// produces the key " b".
        /// </summary>
        private static string EnvelopeMessage(ServiceContract contractSpec, string body)
        {
            if (!string.IsNullOrEmpty(contractSpec.RequestHeader))
            {
                string temp = "{0}";

                string[] headerNames = contractSpec.RequestHeader.Split(',');
                for (int i = headerNames.Length - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(headerNames[i].Trim()))
                    {
                        temp = "{{\"" + headerNames[i] + "\":" + temp + "}}";
                    }
                }
                return string.Format(temp, body);
            }

            return body;
        }

        /// <summary>
        /// Removes one key per non-empty name, in order: each match keeps the text after {"name":
        /// up to the final } of the string. With "a,b", {"a":{"b":{"x":1}}} becomes {"b":{"x":1}}
        /// and then {"x":1}.
        /// </summary>
        public static string UnEnvelopeMessage(ServiceContract contract, string jsonStr)
        {
            if (!string.IsNullOrEmpty(contract.ResponseHeader))
            {
                string[] headerNames = contract.ResponseHeader.Split(',');
                string content = jsonStr;
                foreach (var item in headerNames)
                {
                    if (item.Trim().Length > 0)
                    {
                        var reg = Regex.Match(content, "(?<=\\s*{\\s*\"" + item.Trim() + "\"\\s*:)" + @".*" + @"(?=\}\s*\z)");
                        if (reg.Groups.Count == 1)
                        {
                            content = reg.Groups[0].ToString();
                        }
                        else
                        {
                            throw new Exception("JSON string format is not correct.");
                        }
                    }
                }
                return content;
            }
            return jsonStr;
        }

        public void CancelPendingRequests()
        {
            // Cancels every in-flight request sent through the shared client, not only the latest
            // one.
            _httpClient.CancelPendingRequests();
        }
    }
    /// <summary>
    /// 调用成功返回类似以下结构的json：（不同接口data不相同）
    /// {
    ///     "errcode": "0",
    ///     "errmsg": "success",
    ///     "data": {}
    /// }
    /// </summary>
    public class ApiResult
    {
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public bool iserr
        {
            // errcode null, empty or "0" counts as success; for example "1001" gives true and "0"
            // gives false.
            get { return errcode?.Length > 0 && errcode != "0"; }
        }
        public object data { get; set; }
    }


    public class ApiResult2
    {
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public bool iserr
        {
            get { return errcode?.Length > 0 && errcode != "0"; }
        }
        /// <summary>
        /// Same error rules as ApiResult, but data is bound as an integer.
        /// </summary>
        public int data { get; set; }
    }

    public class ApiResult3
    {
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string SendCodeStr { get; set; }
        public string Stats { get; set; }
        public string UserId { get; set; }
        public string sendcode { get; set; }
    }

    public class ServiceMockResponse
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }
}
