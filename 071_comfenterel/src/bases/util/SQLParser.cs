/*
 * Splits SQL text into clauses by searching for keywords with Sentence.phraseAt. It can read one
 * clause, replace or remove one, or AND an extra condition into WHERE. The statement type comes
 * from the first word, each type has its own keyword array, and the KEY_ constants index into it.
 * Each operation has a static form that reparses the type from the string and an instance form
 * that uses the type cached by the constructor.
 */
using System;
using System.Text;
namespace com.fenterel.bases.util
{
	/// <summary>
	/// 包含若干SQL静态函数解析类.
	/// </summary>
	public sealed class SQLParser
	{
		public const int SQL_UNKNOWN	= 100;
		public const int SQL_SELECT	= 101;
		public const int SQL_INSERT	= 102;
		public const int SQL_DELETE	= 103;
		public const int SQL_UPDATE	= 104;

		public const int KEY_SELECT		= 0;
		public const int KEY_FROM 		= 1;
		public const int KEY_WHERE 		= 2;
		public const int KEY_GROUPBY 	= 3;
		public const int KEY_HAVING 	= 4;
		public const int KEY_ORDERBY	= 5;

		public const int KEY_INSERT		= 0;
		public const int KEY_VALUES 	= 1;

		public const int KEY_DELETE		= 0;

		public const int KEY_UPDATE		= 0;
		public const int KEY_SET 		= 1;
	
		/// <summary>
		/// GROUP and ORDER are searched for alone; getClause and modify skip or add the following
		/// BY themselves.
		/// </summary>
		private static readonly string [] selectKeys = 
			{"SELECT", "FROM", "WHERE", "GROUP", "HAVING", "ORDER"};
		private static readonly string [] insertKeys = {"INTO", "VALUES"};
		/// <summary>
		/// KEY_WHERE is 2 for every type, so mergeWhere can index deleteKeys and updateKeys with
		/// it.
		/// </summary>
		private static readonly string [] deleteKeys = {"FROM", "WHERE", "WHERE"};
		private static readonly string [] updateKeys = {"UPDATE", "SET", "WHERE"};
		
		private int type;
		private string sql;
		
		public SQLParser(string sql)
		{
			this.sql = sql;
			// The type is fixed here; the instance modify and mergeWhere rewrite sql but do not
			// recompute it.
			type = parseSQLType(sql);
		}

		private static string getClause(string sql, int key,
			string[] keyValues)
		{
			if(key<0 || key>=keyValues.Length)
				return null;

			string keyV = keyValues[key];
			int start = Sentence.phraseAt(sql, keyV, 0, 1);
			if(start<0)
				return null;

			switch(key){
				case KEY_GROUPBY:
				case KEY_ORDERBY:
					start = Sentence.phraseAt(sql, "BY", start, 1);
					if(start<0)
						return null;
					start+=2;
					break;
				case KEY_SELECT:
					int p = Sentence.phraseAt(sql, "DISTINCT", start, 1);
					if(p>=0){ //if DISTINCT is found
						// Skipping past DISTINCT keeps it out of the returned column list.
						start = p+8;
						break;
					}
					else{
						start+=keyV.Length;
						break;
					}
				case KEY_HAVING:
				default:
					start+=keyV.Length;
					break;
			}

			int end=-1;
			// The clause ends at the first later keyword found after start, or else at the end of
			// the text. For example, "SELECT a FROM t WHERE x=1" with KEY_FROM returns "t".
			while(end<0 && key<keyValues.Length-1){
				end = Sentence.phraseAt(sql, keyValues[++key], start, 1);
			}
			if(end<0)
				return (sql.Substring(start)).Trim();
			else
				return (sql.Substring(start, end-start)).Trim();
		}

		public static string getClause(string sql, int key)
		{
			switch(parseSQLType(sql)){
				case SQL_SELECT:
					return getClause(sql, key, selectKeys);
				case SQL_INSERT:
					return getClause(sql, key, insertKeys);
				case SQL_DELETE:
					return getClause(sql, key, deleteKeys);
				case SQL_UPDATE:
					return getClause(sql, key, updateKeys);
				default:
					return null;
			}
		}

		public string getClause(int key)
		{
			switch(type){
				case SQL_SELECT:
					return getClause(sql, key, selectKeys);
				case SQL_INSERT:
					return getClause(sql, key, insertKeys);
				case SQL_DELETE:
					return getClause(sql, key, deleteKeys);
				case SQL_UPDATE:
					return getClause(sql, key, updateKeys);
				default:
					return null;
			}
		}

		private static string modify(string sql, int key, string clause,
			string[] keyValues)
		{
			// Out-of-range keys leave sql unchanged: Main passes key 5 for an INSERT, which has
			// two keys, and gets the text back as it was.
			if(key<0 || key>=keyValues.Length) return sql;

			int start=-1;
			int i=key;
			StringBuilder sb = new StringBuilder(2 * sql.Length);
			// Looks for the keyword itself, or else the nearest later keyword that is present. i
			// ends one past the index that matched, so i==key+1 below means the keyword itself
			// exists.
			while(start<0){
				start = Sentence.phraseAt(sql, keyValues[i], 0, 1);
				i++;
				if(i==keyValues.Length){
					break;
				}
			}
			
			if(start>0){
				sb.Append(sql.Substring(0, start));
			}else if(start<0){
				sb.Append(sql);
                sb.Append(' ');
			}

				// A null or blank clause writes nothing here, so the old clause is dropped.
				if(clause != null && clause.Trim().Length > 0 ){
				sb.Append(keyValues[key]);
				if(key == KEY_SELECT) {
					if(Sentence.phraseAt(sql, "DISTINCT", 0, 1) > 0)
						sb.Append(" DISTINCT");
				} else if(key == KEY_GROUPBY || key == KEY_ORDERBY) {
					sb.Append(" BY");
				}
				sb.Append(' ');
				sb.Append(clause);
				}

			if( start < 0 ){
				return sb.ToString();
			} else {
				// If the keyword existed, the old clause is skipped up to the next later keyword,
				// or to the end when none follows. If only a later keyword was found, the text
				// from it is kept whole. For example, "SELECT a FROM t ORDER BY b" with KEY_WHERE
				// and "x=1" gives "SELECT a FROM t WHERE x=1 ORDER BY b".
				if(i==key+1){
					int end=-1;
					while(end<0 && i<keyValues.Length){
						end = Sentence.phraseAt(sql, keyValues[i], start, 1);
						if(end>=0)
							break;
						i++;
					}
					start=end;
				}
				if(start>=0){
					sb.Append(' ');
					sb.Append(sql.Substring(start));
				}
				return sb.ToString();
			}
		}

		public static string modify(string sql, int key, string clause)
		{
			switch(parseSQLType(sql)){
				// Text whose first word is not recognised is handled with the SELECT keywords.
				case SQL_UNKNOWN:case SQL_SELECT:
					return modify(sql, key, clause, selectKeys);
				case SQL_INSERT:
					return modify(sql, key, clause, insertKeys);
				case SQL_DELETE:
					return modify(sql, key, clause, deleteKeys);
				case SQL_UPDATE:
					return modify(sql, key, clause, updateKeys);
				default:
					return sql;
			}
		}

		public void modify(int key, string clause)
		{
			switch(type){
				case SQL_UNKNOWN:case SQL_SELECT:
					sql = modify(sql, key, clause, selectKeys);
					break;
				case SQL_INSERT:
					sql = modify(sql, key, clause, insertKeys);
					break;
				case SQL_DELETE:
					sql = modify(sql, key, clause, deleteKeys);
					break;
				case SQL_UPDATE:
					sql = modify(sql, key, clause, updateKeys);
					break;
			}
		}

		private static string mergeWhere(string sql, string where,
		string[] keyValues)
		{
			// The conditions "1" and "1=1" add nothing, so the text is returned as it is.
			if(where.Equals("1")||where.Equals("1=1")) return sql;
			
			int key = KEY_WHERE;
			StringBuilder sb = new StringBuilder(2 * where.Length);
			int start = Sentence.phraseAt(sql, keyValues[key], 0, 1);
			// Five is the length of WHERE, so start points just past the keyword.
			if(start>=0) start+=5;
			int end=-1;
			while(end<0 && (++key)<keyValues.Length ){
				end = Sentence.phraseAt(sql, keyValues[key], 0, 1);
			}
			if(end<0) end = sql.Length;
			if(start>=0){
				sb.Append(sql.Substring(0, start));
				sb.Append('(');
				// For "1=0" or "0=1" the existing condition is replaced rather than combined.
				// Otherwise "SELECT * FROM t WHERE a=1 ORDER BY b" with "b>2" gives "SELECT * FROM
				// t WHERE( a=1 ) AND (b>2)ORDER BY b".
				if (!where.Equals("1=0") && !where.Equals("0=1")) {
					sb.Append(sql.Substring(start, end-start));
					sb.Append(") AND (");
				}
				sb.Append(where);
				sb.Append(')');
				sb.Append( sql.Substring(end));
			}else{
				// Without a WHERE, the condition is inserted before the first later keyword, or at
				// the end.
				sb.Append(sql.Substring(0, end));
				sb.Append(" WHERE ");
				sb.Append(where);
				sb.Append(' ');
				sb.Append(sql.Substring(end));
			}
			return sb.ToString();
		}

		public static string mergeWhere(string sql, string where)
		{
			// Null or blank conditions, and INSERT or unrecognised statements, leave the text
			// unchanged.
			if(where==null || where.Trim().Length==0)
				return sql;
			where = where.Trim();

			switch(parseSQLType(sql)){
				case SQL_SELECT:
					return mergeWhere(sql, where, selectKeys);
				case SQL_DELETE:
					return mergeWhere(sql, where, deleteKeys);
				case SQL_UPDATE:
					return mergeWhere(sql, where, updateKeys);
				default:
					return sql;
			}
		}

		public void mergeWhere(string where)
		{
			if(where==null || where.Trim().Length==0)
				return;
			where = where.Trim();

			switch(type){
				case SQL_SELECT:
					sql = mergeWhere(sql, where, selectKeys);
					break;
				case SQL_DELETE:
					sql = mergeWhere(sql, where, deleteKeys);
					break;
				case SQL_UPDATE:
					sql = mergeWhere(sql, where, updateKeys);
					break;
			}
		}
		
		public override string ToString() {
			return sql;
		}

		public static int parseSQLType(string sql)
		{
			if (sql == null) return SQL_UNKNOWN;
			int i =0;
			int length = sql.Length;
			while(i < length && Char.IsWhiteSpace(sql[i])) i++;
			if(String.Compare("SELECT",0,sql,i,6,true)==0){
				return SQL_SELECT;
			} else if(String.Compare("INSERT",0,sql,i,6,true)==0){
				return SQL_INSERT;
			} else if(String.Compare("DELETE",0,sql,i,6,true)==0){
				return SQL_DELETE;
			} else if(String.Compare("UPDATE",0,sql,i,6,true)==0){
				return SQL_UPDATE;
			} else {
				return SQL_UNKNOWN;
			}
		}

		public int parseSQLType()
		{
			return type;
		}

		/// <summary>
		/// Returns the index of the quote that closes the one at start, reading a doubled quote as
		/// an escaped one. Returns -1 if start holds no quote or the quote is never closed. For
		/// "'it''s'" from 0, the pair at 3 is skipped and 6 is returned.
		/// </summary>
		public static int scanQuotation(string sql, int start, char quote)
		{
			if(quote != sql[start])
				return -1;

			int i=start+1;
			int sqllen = sql.Length;
			while(i<sqllen){
				i = sql.IndexOf(quote,i);
				if(i<0) break;
				if(i+1<sqllen){
					if(sql[i+1]!=quote)
						return i;
					i++;
				}else
					return i;
				i++;
			}

			return -1;
		}

		[STAThread]
		public static void Main(string []a){
			String s = "\t  insert into xu values('ddd')";
			Console.Out.WriteLine(parseSQLType(s));
			Console.Out.WriteLine(modify(s,5,"dddd"));
			
		}
	}
}
