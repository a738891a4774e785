// Stand-in for the LRUCache library: a least-recently-used list; Add makes an item the newest, Oldest is the least recently added.
using System.Collections.Generic;

namespace LRUCache
{
	public class LRUCache<T>
	{
		readonly LinkedList<T> _items = new LinkedList<T>();

		public int Count => _items.Count;
		public T Oldest => _items.Count == 0 ? default : _items.First.Value;

		public void Add(T item)
		{
			_items.Remove(item);
			_items.AddLast(item);
		}

		public bool Remove(T item) => _items.Remove(item);
	}
}
