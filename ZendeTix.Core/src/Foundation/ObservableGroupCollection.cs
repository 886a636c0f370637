using System.Collections.ObjectModel;

namespace ZendeTix.Core.Foundation
{
	/// <summary>
	/// 可观察到的分组集合
	/// </summary>
	/// <typeparam name="TS"></typeparam>
	/// <typeparam name="T"></typeparam>
	public class ObservableGroupCollection<TS, T>: ObservableCollection<T>
	{
		private readonly TS _key;

		/// <summary>
		/// Group key for grouped list binding; the items are the collection itself.
		/// </summary>
		public TS Key { get { return _key; } }
	}
}
