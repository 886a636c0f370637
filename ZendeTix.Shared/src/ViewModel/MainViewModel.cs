using ZendeTix.Core.Foundation;

namespace ZendeTix.Shared.ViewModel
{
	/// <summary>
	/// View model for the main page; it only holds the label menu flag, which defaults to on.
	/// </summary>
	public class MainViewModel : ViewModelBase
	{
		public MainViewModel ()
		{
		}




		/// <summary>
		/// Gets/sets the IsLabelMenuEnabled property.
		/// </summary>
		/// <value><c>true</c> if is label menu enabled; otherwise, <c>false</c>.</value>
		public bool IsLabelMenuEnabled {
			get;
			set;
		} = true;
	}
}
