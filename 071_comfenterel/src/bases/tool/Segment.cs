/*
 * Wraps a SegmentSet keyed by string. put escapes each value, with "()[]{}" as the special
 * characters and '\\' as the escape character, and get_Renamed removes the escapes again. union
 * copies another Segment's entries by reading each key through get_Renamed and writing it through
 * put, so values are unescaped and then escaped again. Main puts values containing brackets and an
 * empty value, then prints them back.
 */
using System;

using Escape = com.fenterel.bases.util.Escape;
using SegmentSet = com.fenterel.bases.util.SegmentSet;
using System.Collections;

namespace com.fenterel.bases.tool
{
	
	public class Segment
	{
		/// <summary>
		/// Every constructor replaces this initial SegmentSet with one built from its string.
		/// </summary>
		public com.fenterel.bases.util.SegmentSet ss = new SegmentSet();
		
		public Segment():this("")
		{
		}
		
		public Segment(bool caseSense):this("", caseSense)
		{
		}
		public Segment(System.String str)
		{
			ss = new SegmentSet(str);
		}
		
		public Segment(System.String str, bool caseSense)
		{
			ss = new SegmentSet(str, caseSense);
		}
		
		public virtual System.String put(System.String key, System.String val)
		{
			return ss.put(key, com.fenterel.bases.util.Escape.addEscAndQuote(val, true, "()[]{}", '\\'));
		}
		
		public virtual System.String remove(System.String key)
		{
			// Returns whatever SegmentSet.remove returns, without removing the escapes that
			// get_Renamed removes.
			return ss.remove(key);
		}
		
		public virtual System.String get_Renamed(System.String key)
		{
			System.String str = ss.get_Renamed(key);
			return com.fenterel.bases.util.Escape.removeEscAndQuote(str);
		}
		
		public virtual void  union(Segment other)
		{
			System.Collections.IEnumerator itr = other.keySet().GetEnumerator();
			while (itr.MoveNext())
			{
				System.String key = itr.Current.ToString();
				System.String val = other.get_Renamed(key);
				put(key, val);
			}
		}
		
		public virtual SupportClass.SetSupport keySet()
		{
			return ss.keySet();
		}
		
		public override System.String ToString()
		{
			return ss.ToString();
		}
		
		[STAThread]
		public static void  Main(System.String[] args)
		{
			Segment s = new Segment();
			s.put("a", "1(");
			s.put("b", "");
			s.put("c", "3]");
			System.Collections.IEnumerator itr = s.ss.keySet().GetEnumerator();
			while (itr.MoveNext())
			{
				System.String key = (System.String) itr.Current;
				System.Console.Out.WriteLine(key);
				System.Console.Out.WriteLine(s.get_Renamed(key));
			}
		}
	}
}
