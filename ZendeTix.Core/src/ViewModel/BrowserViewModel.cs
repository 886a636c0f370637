/*
 * Holds a title and a source string for a browser page; the constructor writes the field directly,
 * while later changes go through Set.
 */
using ZendeTix.Core.Foundation;

using Xamarin.Forms;

namespace ZendeTix.Core.ViewModel
{
    public class BrowserViewModel : ViewModelBase
    {
        private string _source;

        public BrowserViewModel(string title, string source)
        {
            Title = title;
            _source = source;
        }

        public string Source
        {
            get
            {
                return _source;
            }
            set { Set(ref _source, value); }
        }
    }
}
