/*
 * Three video item choices, numbered 0 to 2 in declared order.
 */
namespace ZendeTix.Shared.Page
{
    public enum SelectVideoItemType
    {
        Video = 0,
        Take = 1,
        Pick = 2,
    }
}
