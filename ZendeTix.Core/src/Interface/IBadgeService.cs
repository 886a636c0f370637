/*
 * Platform hook that sets or clears the app icon badge number.
 */
namespace ZendeTix.Core.Interface
{
    public interface IBadgeService
    {
        void ClearBadge();

        void SetBadge(int badgeNumber);

    }
}
