using System;
using System.Text;
using com.fenterel.bases.util;
namespace com.fenterel.bases.util
{
	/// <summary>
	/// Summary description for ShortMap.
	/// </summary>
	[Serializable]
	public class ShortMap:ICloneable{
		virtual public bool Empty{
			get{
				return count==0;
			}
		}
		// keys of the key-value pairs
		private short[] keys;
		
		// values of the key-value pairs
		private Object[] objs;
		
		// number of actual key-value pairs
		private short count;	
		
		/// <summary> Creates a new ShortMap with the specified initial capacity and the specified
		/// load factor.
		/// 
		/// </summary>
		/// <param name="initialCapacity">the initial capacity of this ShortMap.</param>
		/// <param name="loadFactor">the fraction of the capacity at which the rehashing
		/// should take place.
		/// </param>
		public ShortMap(int initialCapacity, float loadFactor){
			if(initialCapacity<0) throw new ArgumentException();
			
			keys = new short[initialCapacity];
			objs = new Object[initialCapacity];
		}
		
		/// <summary> Creates a new ShortMap with the specified initial capacity and
		/// default load factor.
		/// 
		/// </summary>
		/// <param name="initialCapacity">the inital capacity.
		/// </param>
		public ShortMap(int initialCapacity) : this(initialCapacity, 0.75f){
		}
		
		/// <summary> Ensures that this <tt>ShortMap</tt> can hold the specified number
		/// of key-value pairs without resizing.
		/// 
		/// </summary>
		/// <param name="minCapacity">the requested minimum capacity.
		/// </param>
		public virtual void  ensureCapacity(int minCapacity){
			if(keys.Length<minCapacity){
				
				short[] oldKeys = keys;
				
				Object[] oldObjs = objs;
				
				keys = new short[minCapacity];
				objs = new Object[minCapacity];
				
				
				Array.Copy((Array)oldKeys, 0, (Array)keys, 0, count);
				Array.Copy((Array)oldObjs, 0, (Array)objs, 0, count);
			}
		}
		
		/// <summary> Creates a new ShortMap with a default capacity and load factor.
		/// 
		/// </summary>
		/// <seealso cref="com.fenterel.bases.util.ShortMap(int,float)">
		/// </seealso>
		/// <seealso cref="com.fenterel.bases.util.ShortMap(int)">
		/// </seealso>
		public ShortMap():this(7, 0.75f){
		}
		
		/// <summary> Gets the number of key-value pairs in this ShortMap.
		/// 
		/// </summary>
		/// <returns> the number of key-value pairs in this ShortMap.
		/// </returns>
		public virtual int size(){
			return count;
		}
		
		/// <summary> Returns true if this ShortMap contains the specified value.
		/// 
		/// </summary>
		/// <param name="value">a value to search for.
		/// 
		/// </param>
		/// <returns> true if and only if this ShortMap contains at
		/// least one key-value pair with the value <tt>value</tt>.
		/// </returns>
		public virtual bool contains(Object value){
			// Optimized implementation to search by value.
			Object[] objects = objs;
			
			if(value == null){
				for(int i = 0; i<count; i++){
					if(objects[i] == null)
						return true;
				}
			}else{
				for(int i = 0; i<count; i++){
					if(value.Equals(objects[i])){
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary> Returns true if this ShortMap contains the specified key.
		/// 
		/// </summary>
		/// <param name="key">a key to search for.
		/// 
		/// </param>
		/// <returns> true if and only if this ShortMap contains at
		/// least one key-value pair with the key <tt>key</tt>.
		/// </returns>
		public virtual bool containsKey(short key){
			short[] ks = keys;
			
			for(int i = 0; i<count; i++){
				if(ks[i] == key)
					return true;
			}
			
			return false;
		}
		
		/// <summary> Returns the value for the specified key.
		/// 
		/// </summary>
		/// <param name="key">a key to search for.
		/// 
		/// </param>
		/// <returns> the value for the key in this ShortMap associated with <tt>key</tt>,
		/// or null if there is no such key-value pair.
		/// </returns>
		public virtual Object get_Renamed(short key){
			short[] ks = keys;
			
			// Searches from the end, so when add has stored a key more than once, the last one
			// wins.
			for(int i = count -1; i >= 0; i--){
				if(ks[i] == key)
					return objs[i];
			}
			
			return null;
		}
		
		/// <summary> Associates the specified value with the specified key in this ShortMap.
		/// If the ShortMap previously contained a key-value pair for the specified
		/// key, the old value is replaced by the specified value.
		/// A null value removes the key-value pair.
		/// 
		/// </summary>
		/// <param name="key">the key to be associated with the specified value.
		/// 
		/// </param>
		/// <param name="value">the new value to associate.
		/// 
		/// </param>
		/// <returns> the old value associated with <tt>key</tt>, or null if
		/// no such key-value pair existed.
		/// </returns>
		public virtual Object put(short key, Object value){
			// Putting null removes the key rather than storing null.
			if(value == null) return remove(key);
			short[] ks = keys;
			Object[] os = this.objs;
			
			for(int i = count -1; i >= 0; i--){
				if(ks[i] == key){
					Object oldValue = os[i];
					
					os[i] = value;
					
					return oldValue;
				}
			}
			
			// The key was not found.
			if(count>=ks.Length){
				// We have to make some more space, copy old values
				int newcap = (int)(count * 1.3) + 1;
				
				keys = new short[newcap];
				objs = new Object[newcap];
				
				Array.Copy((Array)ks, 0, (Array)keys, 0, count);
				Array.Copy((Array)os, 0, (Array)objs, 0, count);			   
			}
			
			// fill the new key-value pair
			keys[count] = key;
			objs[count] = value;

			count++;

			return null;
		}
		
		/// <summary> Copies all of the key-value pairs from the specified
		/// ShortMap to this ShortMap.
		/// 
		/// </summary>
		/// <param name="map">the source map to copy the key-value pairs from.
		/// </param>
		public virtual void  putAll(ShortMap map){
			for(int i = 0; i<map.size(); i++)
				put(map.getKey(i), map.getValue(i));
		}

		/// <summary>
		/// Appends without checking for an existing key, so duplicate keys can occur.
		/// </summary>
		public virtual void add(short key, Object value){
			short[] ks = keys;
			Object[] os = this.objs;

			if(count>=ks.Length){
				// We have to make some more space, copy old values
				int newcap = (int)(count * 1.3) + 1;
				
				keys = new short[newcap];
				objs = new Object[newcap];
				
				Array.Copy((Array)ks, 0, (Array)keys, 0, count);
				Array.Copy((Array)os, 0, (Array)objs, 0, count);			   
			}
			
			// fill the new key-value pair
			keys[count] = key;
			objs[count] = value;

			count++;

		}

		/// <summary>
		/// Copies entries straight across, without merging duplicate keys.
		/// </summary>
		public virtual void addAll(ShortMap map){
			ensureCapacity(count + map.size());
			Array.Copy((Array)map.keys, 0, (Array)keys, count, map.count);
			Array.Copy((Array)map.objs, 0, (Array)objs, count, map.count);
			count = (short)(count + map.count);
		}

		public virtual Object remove(int key){
			short[] ks = keys;
			
			for(int i = 0; i<count; i++){
				if(ks[i] == key){
					return removeAt(i);
				}
			}
			
			// The key was not in the ShortMap, so there is nothing to remove.
			return null;
		}

		private void checkIndex(int index){
			if(index<0 || index>=count){
				throw new IndexOutOfRangeException("index must be >=0 and <" + count + " : " + index);
			}
		}

		/// <summary>
		/// Does not range-check index; checkIndex is not called here.
		/// </summary>
		public virtual Object removeAt(int index){
			Object[] objs = this.objs;
			Object oldValue = objs[index];

			Array.Copy((Array)keys, index+1, (Array)keys, index, count-index-1);
			Array.Copy((Array)objs, index+1, (Array)objs, index, count-index-1);
					
			count--;
				
			// null unreferenced objs.
			objs[count] = null;

			return oldValue;
		}
			
		
		/// <summary> Removes all key-value pairs from this ShortMap.
		/// 
		/// </summary>
		public virtual void  clear(){
			Object[] objs = this.objs;
			
			for(int i = 0; i<objs.Length; i++)
				objs[i] = null;
			
			count = 0;
		}
		
		/// <summary> Creates and returns a copy of this ShortMap. The copy
		/// gets its own key and value arrays holding the same entries.
		/// 
		/// </summary>
		/// <returns> a copy of this ShortMap.
		/// </returns>
		public virtual Object Clone(){
			try{
				// The key and value arrays are copied, but the values themselves are shared with
				// the original.
				ShortMap newMap = (ShortMap) this.MemberwiseClone();
				newMap.keys = new short[keys.Length];
				keys.CopyTo(newMap.keys, 0);
				newMap.objs = new Object[objs.Length];
				objs.CopyTo(newMap.objs, 0);
				return newMap;
			}
			catch (Exception){
				throw new ApplicationException();
			}
		}

		virtual public short getKey(int index){
			return keys[index];
		}

		virtual public Object getValue(int index){
			return objs[index];
		}
		
		public override string ToString(){
			int iMax = size() - 1;
			
			StringBuilder b = new StringBuilder();
			
			b.Append('{');
			short[] ks = keys;
			Object[] objs = this.objs;
			
			for(int i = 0; i<count; i++){
				// Negative keys are left out of the text.
				if(ks[i]<0) continue;
				b.Append(ks[i]).Append('=').Append(objs[i]);
				if( i< count -1)
					b.Append(", ");
			}
			b.Append('}');
			
			return b.ToString();
		}
		
		[STAThread]
		public static void  Main(String[] args){

			ShortMap m = new ShortMap();
			
			m.put(31, "this31");
			m.put(3, "that3");
			m.put(53, "there53");
			m.put(11, "there11");
			m.put(15, "there15");
			m.put(10, "there10");
			m.put(43, "there43");
			m.put(98, "there98");
			
			Console.Out.WriteLine(m);
			short key;
			for(int i = 0; i < m.size(); i++){
				key = m.getKey(i);
				Console.Out.WriteLine(key + "=" + m.getValue(i));
				if(key==15) m.removeAt(i--);
			}
				
			Console.Out.WriteLine("****" + m.get_Renamed( 31) + "****" );
			
			Console.Out.WriteLine(m);
			ShortMap m2 = new ShortMap();
			m2.put(0, "is0");
			m2.putAll(m);
			Console.Out.WriteLine(m2);
		}
	}
}
