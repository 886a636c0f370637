/*
 * Declares SetPacket as a class with no members or behaviour.
 */
namespace ZendeTix.Shared.Services
{
    public class SetPacket
    { 
    }
}
