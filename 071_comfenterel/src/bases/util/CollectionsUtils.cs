/*
 * Copies every key and value of sourceHt into keyHt and returns keyHt, throwing System.Exception
 * with an empty message if either table is null.
 */
using System.Collections;
using HashTable = System.Collections.Hashtable;

namespace com.fenterel.bases.util
{
	public class CollectionsUtils
	{
		public static HashTable HashTableAddAll(HashTable keyHt, HashTable sourceHt)
		{
			if (keyHt != null && sourceHt != null)
			{
				IEnumerator itr = sourceHt.Keys.GetEnumerator();
				object key = null;
				while (itr.MoveNext())
				{
					key = itr.Current;
					object value = sourceHt[key];
					// Hashtable.Add throws ArgumentException for a key already in keyHt, leaving
					// the entries copied before it in place.
					keyHt.Add(key, value);
				}
				return keyHt;
			}
			else throw new System.Exception("");
		}
	}
}
