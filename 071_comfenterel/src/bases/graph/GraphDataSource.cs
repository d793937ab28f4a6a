/*
 * Stores an ordered list of key/value pairs as two parallel ArrayLists that stay index-aligned.
 * Every method that adds, inserts, replaces or removes touches both lists at the same position, so
 * getKey(i) and getValue(i) always describe one pair. Keys may repeat, and lookups by key scan
 * from index 0 and act on the first match.
 */
namespace com.fenterel.bases.graph
{
	using System;

	public class GraphDataSource
	{
		private System.Collections.ArrayList keys = null;
		private System.Collections.ArrayList values = null;

		public GraphDataSource()
		{
			keys = new System.Collections.ArrayList();
			values = new System.Collections.ArrayList();

		}
		public GraphDataSource(int initCapacity)
		{
			keys = new System.Collections.ArrayList(initCapacity);
			values = new System.Collections.ArrayList(initCapacity);

		}
		/// <summary>
		/// keyList and valueList return the live lists, so the new instance shares storage with
		/// gds, and later changes through either one show up in both.
		/// </summary>
		public GraphDataSource(GraphDataSource gds)
		{
			keys = gds.keyList();
			values = gds.valueList();

		}
		public virtual void  add(int index, System.Object key, System.Object value_Renamed)
		{
			keys.Insert(index, key);
			values.Insert(index, value_Renamed);
		}
		/// <summary>
		/// ArrayList.Add returns the new index, which is never negative, so this returns true
		/// whenever neither Add throws.
		/// </summary>
		public virtual bool add(System.Object key, System.Object value_Renamed)
		{
			return keys.Add(key) >= 0 && !(values.Add(value_Renamed) < 0);
		}
		public virtual void  addAll(GraphDataSource gds)
		{
			keys.AddRange(gds.keyList());
			values.AddRange(gds.valueList());

		}
		public virtual void  addAll(int index, GraphDataSource gds)
		{
			keys.InsertRange(index, gds.keyList());
			values.InsertRange(index, gds.valueList());

		}
		public virtual void  clear()
		{
			keys.Clear();
			values.Clear();
		}
		public virtual bool containsKey(System.Object key)
		{
			return keys.Contains(key);
		}
		public virtual bool containsValue(System.Object value_Renamed)
		{
			return values.Contains(value_Renamed);
		}
		public virtual void  ensureCapacity(int minCapacity)
		{
			SupportClass.IListSupport.EnsureCapacity(keys, minCapacity);
			SupportClass.IListSupport.EnsureCapacity(values, minCapacity);
		}
		public virtual System.Object getKey(int index)
		{
			return keys[index];
		}
		public virtual System.Object getValue(int index)
		{
			return values[index];
		}
		/// <summary>
		/// A linear scan that calls Equals on each stored key, so stored keys must be non-null. It
		/// returns the value at the first equal key, or null when none matches, which cannot be
		/// told apart from a stored null value.
		/// </summary>
		public virtual System.Object get_Renamed(System.Object key)
		{
			for (int i = 0; i < keys.Count; i++)
			{
				if (keys[i].Equals(key))
				{
					return values[i];
				}
			}
			return null;
		}
		public virtual void  remove(int index)
		{
			keys.RemoveAt(index);
			values.RemoveAt(index);

		}
		/// <summary>
		/// Removes only the first pair whose key matches; a missing key leaves both lists
		/// unchanged.
		/// </summary>
		public virtual void  remove(System.Object key)
		{
			for (int i = 0; i < keys.Count; i++)
			{
				if (keys[i].Equals(key))
				{
					keys.RemoveAt(i);
					values.RemoveAt(i);
					return ;
				}
			}
		}
		public virtual int indexOf(System.Object key)
		{
			return keys.IndexOf(key);
		}
		public virtual void  set_Renamed(int index, System.Object key, System.Object value_Renamed)
		{
			keys[index] = key;
			values[index] = value_Renamed;
		}
		public virtual int size()
		{
			return keys.Count;
		}
		public virtual void  trimToSize()
		{
			keys.TrimToSize();
			values.TrimToSize();
		}
		/// <summary>
		/// Returns the internal list, not a copy, so adding to it alone breaks the alignment with
		/// the value list.
		/// </summary>
		public virtual System.Collections.ArrayList keyList()
		{
			return keys;
		}
		public virtual System.Collections.ArrayList valueList()
		{
			return values;
		}
		public virtual System.Object[] keyArray()
		{
			return (System.Object[]) keys.ToArray();
		}
		public virtual System.Object[] valueArray()
		{
			return (System.Object[]) values.ToArray();
		}
		public virtual bool Empty
		{
			get
			{
				return keys.Count == 0;
			}
		}
	}
}
