/*
 * Exposes a settable badge count and a read-only icon name string.
 */
namespace ZendeTix.Core.Interface
{
    public interface IIconChange
    {
        int RecordBadge { get; set;}

        string RecordIcon { get; }

    }
}
