// SupportClass: the helper class a Java-to-C# conversion leaves beside the code it converted (Java
// collections, streams, threads and JDBC-style calls in .NET terms), with the members the callers in
// this folder call.
namespace com.fenterel
{
	public class SupportClass
	{
		/// <summary>Java's >>> (shift without sign extension).</summary>
		public static int URShift(int number, int bits)
		{
			return (int) ((uint) number >> bits);
		}

		public static byte[] ToByteArray(sbyte[] data)
		{
			if (data == null) return null;
			byte[] r = new byte[data.Length];
			System.Buffer.BlockCopy(data, 0, r, 0, data.Length);
			return r;
		}

		public static sbyte[] ToSByteArray(byte[] data)
		{
			if (data == null) return null;
			sbyte[] r = new sbyte[data.Length];
			System.Buffer.BlockCopy(data, 0, r, 0, data.Length);
			return r;
		}

		/// <summary>Java's InputStream.read(byte[], off, len): the count read, -1 at the end.</summary>
		public static int ReadInput(System.IO.Stream source, sbyte[] target, int start, int count)
		{
			byte[] buf = new byte[count];
			int n = source.Read(buf, 0, count);
			if (n <= 0) return -1;
			System.Buffer.BlockCopy(buf, 0, target, start, n);
			return n;
		}

		/// <summary>Java's printStackTrace(stream).</summary>
		public static void WriteStackTrace(System.Exception e, System.IO.TextWriter w)
		{
			w.WriteLine(e.ToString());
			w.Flush();
		}

		public class EqualsSupport
		{
			/// <summary>Java's Map.equals: the same keys with equal values.</summary>
			public static bool Equals(System.Collections.IDictionary a, object o)
			{
				System.Collections.IDictionary b = o as System.Collections.IDictionary;
				if (b == null || a.Count != b.Count) return false;
				foreach (System.Collections.DictionaryEntry e in a)
					if (!b.Contains(e.Key) || !object.Equals(e.Value, b[e.Key])) return false;
				return true;
			}
		}

		public class ICollectionSupport
		{
			/// <summary>Java's Collection.toArray(T[]): an array of the given array's element type.</summary>
			public static object[] ToArray(System.Collections.ICollection c, object[] like)
			{
				object[] r = (object[]) System.Array.CreateInstance(like.GetType().GetElementType(), c.Count);
				c.CopyTo(r, 0);
				return r;
			}
		}

		public class IListSupport
		{
			public static void EnsureCapacity(System.Collections.ArrayList list, int capacity)
			{
				if (list.Capacity < capacity) list.Capacity = capacity;
			}
		}

		/// <summary>Java's StringTokenizer: tokens between any of the delimiter characters, empty ones skipped.</summary>
		public class Tokenizer
		{
			private readonly string[] tokens;
			private int pos;

			public Tokenizer(string source, string delimiters)
			{
				tokens = (source ?? "").Split(delimiters.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			}

			public string NextToken() { return tokens[pos++]; }
		}

		/// <summary>A Java Set: a list that keeps each item once.</summary>
		public interface SetSupport : System.Collections.IList
		{
		}

		public class HashSetSupport : System.Collections.ArrayList, SetSupport
		{
			public HashSetSupport() { }

			public HashSetSupport(int capacity) : base(capacity) { }

			public HashSetSupport(System.Collections.ICollection items)
			{
				foreach (object o in items) Add(o);
			}

			public override int Add(object o)
			{
				int i = IndexOf(o);
				return i >= 0 ? i : base.Add(o);
			}
		}
	}
}
