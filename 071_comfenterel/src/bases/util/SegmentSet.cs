/*
 * Keeps "key=value" pairs from delimited text in a Hashtable of strings and offers map-style
 * access. Every key passes through checkKey (null becomes "", trimmed when trimBlank, lowercased
 * unless caseSensitive) and every value through checkValue (null becomes "", trimmed when
 * trimBlank). This happens before both storing and lookup, so callers may pass keys in any case or
 * spacing. Constructors either parse one "a=1;b=2" string with parseSegmentSet or pair two
 * delimited lists of keys and values token by token; ArgumentTokenizer does the splitting.
 * toString and ToString write pairs back in Hashtable order, which need not match the input order.
 */
using System;
using System.Collections;
using System.Text;

namespace com.fenterel.bases.util
{
	
	/// <summary> 将形如"a=xxx;b=yyy"的字符串视为一个集合,通过类似put(key,value)、get(key)等
	/// 操作对该集合中的字符串key进行访问
	/// </summary>
	public sealed class SegmentSet
	{
		/// <summary>
		/// True when no pairs are stored.
		/// </summary>
		public bool Empty
		{
			get
			{
				return segs.Count == 0;
			}
			
		}

        /// <summary>
        /// Keys and values stored here are already normalized; iteration follows Hashtable order.
        /// </summary>
        private Hashtable segs = new Hashtable();
        /// <summary>
        /// Used only when the constructors parse text; toString, getValues and containsKeys take
        /// their own delimiter.
        /// </summary>
        private char delim = ';';
        /// <summary>
        /// When false, keys are lowercased, so "Bc" and "bc" are the same key.
        /// </summary>
        private bool caseSensitive = false; //是否区分大小写
        private bool trimBlank = true; //是否去掉左右空格

        /// <summary>
        /// Defaults: keys ignore case, pairs are split on ';', and blanks are trimmed.
        /// </summary>
        public SegmentSet() : this(null, false, ';', true)
        {
        }

        public SegmentSet(String str) : this(str, false, ';', true)
        {
        }

        public SegmentSet(String str, char delim) : this(str, false, delim, true)
        {
        }

        public SegmentSet(String keys, String values, char delim) : this(keys, values, false, delim)
        {
        }

        public SegmentSet(bool caseSensitive) : this(null, caseSensitive, ';', true)
        {
        }

        public SegmentSet(String str, bool caseSensitive) : this(str, caseSensitive, ';', true)
        {
        }

        public SegmentSet(String str, bool caseSensitive, char delim) : this(str, caseSensitive, delim, true)
        {
        }

        /// <summary>
        /// The flags must be set before parseSegmentSet runs, because checkKey and checkValue read
        /// them.
        /// </summary>
        public SegmentSet(String str, bool caseSensitive, char delim, bool trimBlank)
        {
            this.caseSensitive = caseSensitive; this.delim = delim; this.trimBlank = trimBlank;
            parseSegmentSet(str);
        }

        public SegmentSet(String keys, String values, bool caseSensitive, char delim) : this(keys, values, caseSensitive, delim, true)
        {
        }

        /// <summary>
        /// Keys and values are paired in step, and pairing stops at the shorter list: keys "a;b;c"
        /// with values "1;2" give a=1 and b=2, and c is dropped.
        /// </summary>
        public SegmentSet(String keys, String values, bool caseSensitive, char delim, bool trimBlank)
        {
            this.caseSensitive = caseSensitive; this.delim = delim; this.trimBlank = trimBlank;
            ArgumentTokenizer ats_keys = new ArgumentTokenizer(keys, delim);
            ArgumentTokenizer ats_values = new ArgumentTokenizer(values, delim);
            while (ats_keys.hasNext() && ats_values.hasNext())
            {
                String key = checkKey(ats_keys.next());
                String value_Renamed = checkValue(ats_values.next());
                put(key, value_Renamed);
            }
        }

        /// <summary>
        /// 参数检查,去掉左右空格并转换为小写
        /// </summary>
        private String checkKey(String key)
        {
            // Hashtable rejects null keys, so a null key becomes the empty string.
            if (key == null) return "";
            if (trimBlank) key = key.Trim();
            if (!caseSensitive) key = key.ToLower();
            return key;
        }

        private String checkValue(String value_Renamed)
        {
            // A null value is stored as "", so a key given without '=' reads back as "" rather
            // than null.
            if (value_Renamed == null) return "";
            if (trimBlank) value_Renamed = value_Renamed.Trim();
            return value_Renamed;
        }

        /// <summary>
        /// 从集合中移除所有的键值对
        /// </summary>
        public void clear()
        {
            segs.Clear();
        }

        /// <summary>
        /// 判断集合中是否包括键key
        /// </summary>
        public bool containsKey(String key)
        {
            // Normalizing first means " A " finds key "a" when keys ignore case and blanks are
            // trimmed.
            key = checkKey(key);
            return segs.ContainsKey(key);
        }

        /// <summary>
        /// 判断集合中是否包括值value
        /// </summary>
        public bool containsValue(String value_Renamed)
        {
            // Values are only trimmed, never lowercased, so this lookup is case-sensitive even
            // when keys are not.
            value_Renamed = checkValue(value_Renamed);
            return segs.ContainsValue(value_Renamed);
        }

        /// <summary>
        /// 返回集合中的键值对映像
        /// </summary>
        public SupportClass.SetSupport entrySet()
        {
            return new SupportClass.HashSetSupport(segs);
        }

        /// <summary>
        /// 判断集合与指定的object相等
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            return SupportClass.EqualsSupport.Equals(segs, obj);
        }

        /// <summary>
        /// 返回指定的属性值
        /// </summary>
        public String get_Renamed(String key)
        {
            key = checkKey(key);
            // Returns null for an absent key and "" for a key stored with an empty value.
            return (String)segs[key];
        }

        /// <summary>
        /// 返回集合的哈希代码
        /// </summary>
        public override int GetHashCode()
        {
            return segs.GetHashCode();
        }

        /// <summary>
        /// 返回集合的键值
        /// </summary>
        public SupportClass.SetSupport keySet()
        {
            return new SupportClass.HashSetSupport(segs.Keys);
        }

        /// <summary>
        /// 放入一个键值对
        /// </summary>
        public String put(String key, String value_Renamed)
        {
            // Replaces any existing value and returns the old one, or null if the key was new.
            key = checkKey(key); value_Renamed = checkValue(value_Renamed);
            Object obj = segs[key];
            segs[key] = value_Renamed;
            return (String)obj;
        }

        /// <summary>
        /// 将所有的键映像t放入到集合中
        /// </summary>
        public void putAll(IDictionary t)
        {
            // A null or empty dictionary is ignored; keys and values are cast to String, so other
            // types throw InvalidCastException.
            if (t == null || t.Count == 0)
                return;

            System.Collections.IEnumerator iter = new SupportClass.HashSetSupport(t.Keys).GetEnumerator();
            while (iter.MoveNext())
            {
                String rawKey = (String)iter.Current;
                String key = checkKey(rawKey);
                String value_Renamed = checkValue((String)t[rawKey]);
                segs[key] = value_Renamed;
            }
        }

        /// <summary>
        /// 将键为指定key的键值对从集合中移除并返回键的值
        /// </summary>
        public String remove(String key)
        {
            // Returns the removed value, or null when the key was absent; removing an absent key
            // changes nothing.
            key = checkKey(key);
            Object obj = segs[key];
            segs.Remove(key);
            return (String)obj;
        }

        /// <summary>
        /// 返回集合的大小
        /// </summary>
        public int size()
        {
            return segs.Count;
        }

        /// <summary>
        /// 返回集合的所有的值
        /// </summary>
        public System.Collections.ICollection values()
        {
            return segs.Values;
        }

        /// <summary>
        /// 将集合转换为以;分割的字符串
        /// </summary>
        public override String ToString()
        {
            // Always joins with ';', whatever delimiter the set was parsed with.
            return toString(";");
        }

        /// <summary>
        /// -=====================================扩展功能===============================-
        /// 判断集合中是否包括键keys中的所有的标志
        /// </summary>
        public bool containsKeys(String keys, char delim)
        {
            // Returns false at the first token that is not a stored key.
            ArgumentTokenizer at = new ArgumentTokenizer(keys, delim);
            while (at.hasNext())
                if (!containsKey(at.next()))
                    return false;
            return true;
        }

        /// <summary>
        /// 判断是否包含keys中的所有的key
        /// </summary>
        public bool containsKeys(SupportClass.SetSupport keys)
        {
            // A null or empty set counts as contained.
            if (keys == null || keys.Count == 0)
                return true;

            System.Collections.IEnumerator iter = keys.GetEnumerator();
            while (iter.MoveNext())
            {
                String key = (String)iter.Current;
                if (!containsKey(key))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 添加一组键值对,keys和value具有相同的标志个数
        /// </summary>
        public void putAll(String keys, String values, char delim)
        {
            ArgumentTokenizer ats_keys = new ArgumentTokenizer(keys, delim);
            ArgumentTokenizer ats_values = new ArgumentTokenizer(values, delim);
            while (ats_keys.hasNext() && ats_values.hasNext())
                put(checkKey(ats_keys.next()), checkValue(ats_values.next()));
        }

        /// <summary>
        /// 添加一组键值对
        /// </summary>
        public void putAll(SegmentSet segs)
        {
            // Keys arrive normalized by the other set's rules and are normalized again by this
            // set's. Copying a case-sensitive set into a case-insensitive one therefore merges
            // keys that differ only in case, and the last one iterated wins.
            System.Collections.IEnumerator iter = segs.keySet().GetEnumerator();
            while (iter.MoveNext())
            {
                String key = (String)iter.Current;
                put(key, segs.get_Renamed(key));
            }
        }

        /// <summary>
        /// 返回键keys的值并用delim分割返回
        /// </summary>
        public String getValues(String keys, String valueIfBlank, char delim)
        {
            // A null keys list or a null valueIfBlank returns null. Each key's value, with missing
            // or empty values replaced by valueIfBlank, is appended after the delimiter, and the
            // leading delimiter is then cut. Example: a=1, keys "a;x", valueIfBlank "-" gives
            // ";1;-" and returns "1;-".
            if (keys == null || valueIfBlank == null) return null;

            StringBuilder result = new StringBuilder(200);
            ArgumentTokenizer at = new ArgumentTokenizer(keys, delim);
            while (at.hasNext())
            {
                String key = at.next();
                String value_Renamed = get_Renamed(key);
                if (value_Renamed == null || value_Renamed.Equals(""))
                    value_Renamed = valueIfBlank;
                result.Append(delim).Append(value_Renamed);
            }
            if (result.Length > 0)
                return result.ToString(1, result.Length -1);
            else
                return null;
        }

        /// <summary>
        /// 将集合转换为字符串关系格式
        /// </summary>
        public String toString(String delim)
        {
            StringBuilder sb = new StringBuilder(300);
            System.Collections.IEnumerator iter = new SupportClass.HashSetSupport(segs.Keys).GetEnumerator();
            while (iter.MoveNext())
            {
                // Each key is trimmed and looked up again through get_Renamed. Pairs are written
                // as delim+key=value and the first delim.Length characters are dropped, so
                // {a:1,b:2} with ", " gives "a=1, b=2" in table order. An empty set returns null.
                String key = ((String)iter.Current).Trim();
                sb.Append(delim).Append(key).Append("=").Append(get_Renamed(key));
            }
            if (sb.Length > 0)
                return sb.ToString(delim.Length, sb.Length - delim.Length);
            else
                return null;
        }

        /// <summary>
        /// 转换为MAP
        /// </summary>
        public Hashtable toMap()
        {
            // Returns a shallow copy, so changes to the returned table do not reach this set.
            return (Hashtable)segs.Clone();
        }

        /// <summary>
        /// 将str转换为ss
        /// </summary>
        private void parseSegmentSet(String str)
        {
            // A null string leaves the set empty. Each token splits at its first '=': "a = 13"
            // gives key "a" and value "13" after trimming. A token with no '=' becomes a key with
            // an empty value, and a repeated key overwrites the earlier one.
            if (str == null)
                return;

            ArgumentTokenizer at = new ArgumentTokenizer(str, delim);
            while (at.hasNext())
            {
                String unknow = at.next();
                int p = unknow.IndexOf('=');
                String key = unknow.Substring(0, (p < 0) ? unknow.Length : p);
                String value_Renamed = (p < 0) ? null : unknow.Substring(p + 1);
                segs[checkKey(key)] = checkValue(value_Renamed);
            }
        }

        /// <summary>
        /// Small demo that prints every parsed pair in brackets; with caseSensitive true, "Bc"
        /// keeps its capital.
        /// </summary>
        [STAThread]
        public static void  Main(String[] args)
        {
            SegmentSet ss = new SegmentSet("a = 13;;=343;=; Bc = 234;", true, ';', true);
            System.Collections.IEnumerator iter = ss.keySet().GetEnumerator();
            while (iter.MoveNext())
            {
                String key = (String)iter.Current;
                System.Console.Out.WriteLine("[" + key + "=" + ss.get_Renamed(key) + "]");
            }
        }
	}
}
