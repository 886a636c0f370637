/*
 * Platform contract that returns the device IP address as a string.
 */
namespace ZendeTix.Core.Interface
{
    public interface IIPAddressManager
    {
        string GetIPAddress();

    }
}
