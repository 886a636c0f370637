/*
 * Exposes a connectivity flag and a method to check the network.
 */
namespace ZendeTix.Core.Interface
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }

        void CheckNetworkConnection();

    }
}
