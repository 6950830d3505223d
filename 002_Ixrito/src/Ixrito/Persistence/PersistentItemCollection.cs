using System.Collections.Generic;
using System.IO;

namespace Ixrito.Persistence
{
	/// <summary>
	/// Saved list of items found by their ID; the items handed out are the stored ones.
	/// </summary>
	public class PersistentItemCollection<T> where T : IPersistentItem<T>, new()
	{
		private List<T> _items = new List<T> ();

		public void AddItem (T item)
		{
			_items.Add (item);
		}

		public bool GetItem (string id, out T item)
		{
			int index = _items.FindIndex (i => i.GetID () == id);
			item = index >= 0 ? _items [index] : default (T);
			return index >= 0;
		}

		public T GetItem (int index)
		{
			return _items [index];
		}

		/// <summary>
		/// Replaces the item with the same ID, or adds it.
		/// </summary>
		public void SetItem (T item)
		{
			int index = _items.FindIndex (i => i.GetID () == item.GetID ());
			if (index >= 0)
			{
				_items [index] = item;
			}
			else
			{
				_items.Add (item);
			}
		}

		public int TotalItems ()
		{
			return _items.Count;
		}

		public void Save (BinaryWriter bw)
		{
			bw.Write (_items.Count);
			foreach (T item in _items)
			{
				item.Save (bw);
			}
		}

		public void Load (BinaryReader br)
		{
			int count = br.ReadInt32 ();
			_items = new List<T> ();
			for (int i = 0; i < count; i++)
			{
				T item = new T ();
				item.Load (br);
				_items.Add (item);
			}
		}

		/// <summary>
		/// Equal when both hold equal items under the same IDs, in any order.
		/// </summary>
		public bool IsEqual (PersistentItemCollection<T> other)
		{
			if (other._items.Count != _items.Count)
			{
				return false;
			}
			foreach (T item in _items)
			{
				T otherItem;
				if (!other.GetItem (item.GetID (), out otherItem) || !item.IsEqual (otherItem))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies the items, so later changes to the other collection do not show here.
		/// </summary>
		public void Replace (PersistentItemCollection<T> other)
		{
			_items = new List<T> ();
			foreach (T item in other._items)
			{
				T copy = new T ();
				copy.Replace (item);
				_items.Add (copy);
			}
		}
	}
}
