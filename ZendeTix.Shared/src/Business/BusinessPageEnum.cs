namespace ZendeTix.Shared.Business
{
    /// <summary>
    /// Request names of the start-up address discovery.
    /// </summary>
    public enum BusinessPageEnum
    {
        GetIpUrl,
        GetUrl,
    }
}
