namespace ZendeTix.Core.Service
{
    /// <summary>
    /// One server call as described in ServiceContractDef.json: the URL is
    /// EndPointUrl + EndPointService + RequestParamerter + query, against the host named by Host.
    /// </summary>
    public class ServiceContract
    {
        public string Name { get; set; }
        public string Host { get; set; }
        public string MethodType { get; set; }
        public string RequestContentType { get; set; }
        public string EndPointUrl { get; set; }
        public string EndPointService { get; set; }
        public string RequestParamerter { get; set; }
        public string RequestHeader { get; set; }
        public string ResponseHeader { get; set; }
        public string DeserializeType { get; set; }
        public bool DeserializeToList { get; set; }
        public string SampleMessageDirectory { get; set; }
        public string SampleMessageFileType { get; set; }
    }

    public enum ServiceExceptionCode { Unknown, NetworkError, ServerError, ContractNotFound }
}
