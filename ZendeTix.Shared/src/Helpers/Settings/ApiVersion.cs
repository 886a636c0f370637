/*
 * Names the two API release channels, Beta and Stable, in that order.
 */
namespace ZendeTix.Shared.Helpers.Settings
{
    public enum ApiVersion
    {
        Beta,
        Stable
    }
}
