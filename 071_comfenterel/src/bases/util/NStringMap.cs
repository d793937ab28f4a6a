using System;
using System.Collections;
using System.Globalization;

namespace com.fenterel.bases.util{
	/// <summary>
	/// Summary description for NStringMap.
	/// This object is not multithread safe.
	/// It can hold only one string value.
	/// </summary>
	public class NStringMap : Hashtable{
		/// <summary>
		/// Lookups ignore case under the current culture; keys are also stored upper-cased.
		/// </summary>
		public NStringMap():base(StringComparer.Create(CultureInfo.CurrentCulture, true)){
		}

		public override void Add(Object key, Object ovalue){
			// Only string keys are accepted; anything else throws.
			if (!(key is String)) throw new Exception("键值必须是字符串！");
			String skey = (String) key;
			skey = skey.ToUpper();
			// Adding an existing key replaces its value instead of throwing.
			if(base.ContainsKey(skey)) base[skey] = ovalue;
			else base.Add(skey,ovalue);
		}

		public void put(Object key, Object ovalue) {
			this.Add(key, ovalue);
		}

		public void putAll(IDictionary map) {
			if(map == null) return;
			IDictionaryEnumerator e = map.GetEnumerator();
			while(e.MoveNext()) {
				Add(e.Key, e.Value);
			}
		}


	}
}
