/*
 * A ViewCell subclass that declares no members of its own.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Cells
{
    public class ListViewCell : ViewCell
    {
    }
}
