/*
 * Platform contract that starts a payment from a token string.
 */
namespace ZendeTix.Core.Interface
{
    public interface IPayService
    {
        void Pay(string token);
    }
}
