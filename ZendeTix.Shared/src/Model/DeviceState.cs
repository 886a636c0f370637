/*
 * Holds two integer counts, OnLine and OffLine, with no other logic.
 */
namespace ZendeTix.Shared.Model
{
    public class DeviceState
    {
        public DeviceState()
        {

        }

        public int OnLine { get; set; }

        public int OffLine { get; set; }
    }
}
