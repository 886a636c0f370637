/*
 * Lists that carry a key, or a key and a sub-key, alongside their items. The constructor is the
 * only place the keys are set and the list is filled through AddRange. Items hides the base member
 * with new so that it becomes public.
 */
using System.Collections.Generic;

namespace ZendeTix.Core.Foundation
{
    public class ObservableRangeGroupCollection<TKey, TItem>
            : ObservableRangeCollection<TItem>
    {
        public TKey Key { get; private set; }

		public new IList<TItem> Items { get { return base.Items; } }

        public ObservableRangeGroupCollection(TKey key, IEnumerable<TItem> items)
        {
            Key = key;
            AddRange(items);
        }
    }

	public class ObservableRangeGroupCollection<TKey, TSubKey, TItem>
		: ObservableRangeCollection<TItem>
	{
		public TKey Key { get; private set; }
		public TSubKey SubKey { get; private set; }
		public new IList<TItem> Items { get { return base.Items; } }
		public ObservableRangeGroupCollection(TKey key, TSubKey subkey, IEnumerable<TItem> items)
		{
			Key = key;
			SubKey = subkey;
			AddRange(items);
		}
	}

}
