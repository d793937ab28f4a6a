/*
 * Holds the settings of one report data set and converts them to and from one comma-separated
 * key=value string. The settings are the source script, query text, query type, row range,
 * arguments, field types, index columns and index flags. The string constructor hands that text to
 * parseDSConfig, and ToString writes the same keys back, so a change to a key or separator on one
 * side must be matched on the other. Query arguments live in two parallel lists: argList holds the
 * expressions and typeList holds their type codes as strings. clearArguments, both addSQLArgument
 * overloads and removeSQLArgument change the two lists together, while setSQLArguments(string[])
 * and the ArgumentTypes setter each rewrite only one of them.
 */
using System;
using System.Collections;
using System.Text;
using com.fenterel.bases.util;
namespace com.fenterel.bases.module
{
	
	/// <summary>报表程序执行的过程中需要的与数据库操作相关的数据集的参数.
	/// </summary>
	public class DataSetConfig
	{

		/// <summary> SQL的类型: 简单SQL语句.</summary>
		public const int TYPE_NORMAL = 1;

		/// <summary>SQL的类型: 复杂sql.
		/// </summary>
		public const int TYPE_COMPLEX = 2;

		/// <summary>SQL的类型: 存储过程.
		/// </summary>
		public const int TYPE_PROC = 3;

		/// <summary>SQL的类型: 分页语句.
		/// </summary>
		public const int TYPE_PAGE = 4;

		/// <summary>SQL的类型: 文本文件.
		/// </summary>
		public const int TYPE_TEXT = 5;

		/// <summary>SQL的类型: XML文件.
		/// </summary>
		public const int TYPE_XML = 6;

		/// <summary>SQL的类型: 自定义 sql.
		/// </summary>
		public const int TYPE_SELF = 7;

		/// <summary> SQL的类型: 内置数据集.</summary>
		public const int TYPE_BUILDIN = 8;

		/// <summary> SQL的类型: OLAP数据集.</summary>
		public const int TYPE_OLAP = 9;

		/// <summary>未指定类型的参数所使用的类型.
		/// </summary>
		private const int DEFAULT_ARG_TYPE = 6;

		/// <summary>SQL语句.
		/// </summary>
		private string sql;

		/// <summary>SQL的类型.
		/// </summary>
		private int sqlType;

		/// <summary>起始行数.
		/// </summary>
		private string beginRow;

		/// <summary>终止行数.
		/// </summary>
		private string endRow;

		/// <summary>类的名字.
		/// </summary>
		private string className;

		/// <summary>数据集的名字.
		/// </summary>
		private string dsName;

		/// <summary>是否需要在报表级别缓存.
		/// </summary>
		private bool cached;

		/// <summary>索引字段是否排序.
		/// </summary>
		private bool indexSorted;

		/// <summary>索引记录是否唯一.
		/// </summary>
		private bool indexIsUnique;

		/// <summary>
		/// 取得 数据库连接的脚本,
		/// 可以通过Connection.getConnetion()得到一新的连接.
		/// </summary>
		virtual public string DataSourceName
		{
			get
			{
				return dsn;
			}
			
			set
			{
				this.dsn = value;
			}
			
		}
		/// <summary>数据库的连接: 脚本.
		/// 支持以$(env名)的方式使用env
		/// </summary>
		private string dsn;

		/// <summary>取得数据集的名字.
		/// </summary>
		virtual public string Name
		{
			get
			{
				return dsName;
			}
			
			set
			{
				this.dsName = value;
			}
			
		}
		
		/// <summary>取得此次存储过程或者SQL的名字.
		/// </summary>
		virtual public string SQL
		{
			get
			{
				return sql;
			}
			
			set
			{
				this.sql = value;
			}
			
		}
		
		/// <summary>设置数据集是否需要在报表级别缓存.
		/// </summary>
		virtual public bool NeedCached
		{
			// Write-only: the flag is read back through ifNeedCached(), and ToString writes it as
			// cached=1 or cached=0.
			set
			{
				this.cached = value;
			}
			
		}
		/// <summary>取得此次sql的类型.
		/// </summary>
		virtual public int SQLType
		{
			get
			{
				return sqlType;
			}
			
			set
			{
				this.sqlType = value;
			}
			
		}
		/// <summary>取得得到此次数据集的起始行数.
		/// </summary>
		virtual public string BeginRow
		{
			get
			{
				return beginRow;
			}
			
			set
			{
				this.beginRow = value;
			}
			
		}
		
		/// <summary>取得此次连接数据集的终止行数.
		/// </summary>
		virtual public string EndRow
		{
			get
			{
				return endRow;
			}
			
			set
			{
				this.endRow = value;
			}
			
		}
		
		/// <summary>类的名字.
		/// </summary>
		virtual public System.String ClassName
		{
			get
			{
				return className;
			}
			
			set
			{
				this.className = value;
			}
			
		}
		
		/// <summary>查询条件的类型.
		/// </summary>
		/// <returns>类型.</returns>
		virtual public int[] ArgumentTypes
		{
			get
			{
				object[] objs = typeList.ToArray();
				if (objs == null)
					return null;
				int[] types = new int[objs.Length];
				// Parses each stored type string back to an int, one slot per entry of typeList.
				// Null or blank entries become DEFAULT_ARG_TYPE, and a non-numeric entry makes
				// Int32.Parse throw FormatException.
				for (int i = 0; i < objs.Length; i++)
				{
					if (objs[i] != null && ((String) objs[i]).Trim().Length > 0)
						types[i] = System.Int32.Parse((String) objs[i]);
					else
						types[i] = DEFAULT_ARG_TYPE;
				}
				return types;
			}
			
			set
			{
				// Replaces every stored type with the given codes as strings and leaves argList
				// alone, so the two lists can differ in length afterwards. A null array throws at
				// value.Length after the list has already been cleared.
				typeList.Clear();
				for (int i = 0; i < value.Length; i++)
				{
					typeList.Add(System.Convert.ToString(value[i]));
				}
			}
			
		}
		
		/// <summary>SQL查询语句中的条件.
		/// </summary>
		virtual public System.String[] SqlArguments
		{
			get
			{
				// Returns a new array of the argument expressions as text, with null entries
				// turned into empty strings. There is no setter, so arguments are written through
				// setSQLArguments or addSQLArgument.
				object[] objs = argList.ToArray();
				if (objs == null)
					return null;
				string[] types = new string[objs.Length];
				for (int i = 0; i < objs.Length; i++)
				{
					if (objs[i] != null)
					{
						types[i] = objs[i].ToString();
					}
					else
						types[i] = "";
				}
				return types;
			}
			
		}

		/// <summary>将要创建索引的字段列表.
		/// </summary>
		virtual public System.String[] IndexCols
		{
			get
			{
				object[] objs = indexCols.ToArray();
				if (objs == null)
					return null;
				string[] types = new string[objs.Length];
				for (int i = 0; i < objs.Length; i++)
				{
					if (objs[i] != null)
					{
						types[i] = objs[i].ToString();
					}
					else
						types[i] = "";
				}
				return types;
			}
			
			set
			{
				// Clears the old columns, then copies each given name as it is. Null entries are
				// kept here and only become empty strings when read back through the getter.
				this.indexCols.Clear();
				for (int i = 0; i < value.Length; i++)
				{
					this.indexCols.Add(value[i]);
				}
			}
			
		}

		/// <summary>索引字段是否排序.
		/// </summary>
		virtual public bool IndexSorted
		{
			get
			{
				return indexSorted;
			}
			
			set
			{
				indexSorted = value;
			}
			
		}

		/// <summary>索引记录是否唯一.
		/// </summary>
		virtual public bool IndexIsUnique
		{
			get
			{
				return indexIsUnique;
			}
			
			set
			{
				indexIsUnique = value;
			}
			
		}

		/// <summary>取得SQL查询条件的字符串.
		/// </summary>
		private System.String ParamString
		{
			get
			{
				// Builds the param value for ToString as arg:type pairs joined by ';', the form
				// parseDSConfig splits first on ';' and then on ':'. For example, arguments a and
				// b with the single type 1 give a:1;b: before quoting.
				System.Text.StringBuilder buf = new System.Text.StringBuilder(argList.Count * 10);
				
				for (int i = 0; i < argList.Count; i++)
				{
					if (i > 0)
					{
						buf.Append(';');
					}
					buf.Append(argList[i]).Append(":");
					// Guards against typeList being shorter than argList, which
					// setSQLArguments(string[]) alone can leave behind. A missing type is written
					// as nothing after the colon.
					if (typeList.Count >= i + 1)
						buf.Append(typeList[i]);
				}
				// parseDSConfig undoes this through getRealString before splitting, because
				// getRealString calls Escape.removeEscAndQuote whenever the value starts with a
				// double quote.
				return Escape.addEscAndQuote(buf.ToString());
			}
			
		}

		/// <summary>生成sql查询条件参数的列表.
		/// </summary>
		private System.Collections.ArrayList argList = new System.Collections.ArrayList(5);
		
		/// <summary>得到的sql查询字段类型的列表.
		/// </summary>
		private System.Collections.ArrayList typeList = new System.Collections.ArrayList(5);

		/// <summary>得到的dataset字段类型的列表.
		/// 如果为空，则视为所有字段都为文本型。
		/// </summary>
		private System.Collections.ArrayList fieldText = new System.Collections.ArrayList(5);

		/// <summary>要进行索引的字段列表.
		/// </summary>
		private System.Collections.ArrayList indexCols = new System.Collections.ArrayList(5);
		
		/// <summary>生成一个空的数据集参数的实例.
		/// </summary>
		public DataSetConfig()
		{
		}

		/// <summary>generate an instance with dataset configuration parameter configString.
		/// </summary>
		public DataSetConfig(string configString)
		{
			// All fields and lists are filled by parseDSConfig from key=value text of the kind
			// ToString produces.
			parseDSConfig(configString);
		}

		/// <summary>
		/// 给定的表示SQL类型的整数，返回该SQL类型的名称.
		/// </summary>
		/// <param name="type">类型.
		/// </param>
		/// <returns>类型的名字.
		/// </returns>
		public static System.String getSqlTypeName(int type)
		{
			// Maps a type code to its display name. TYPE_NORMAL, TYPE_PAGE and any unknown code
			// all share the default name, so TYPE_PAGE does not survive a round trip through
			// getSqlType.
			switch (type)
			{
				
				case TYPE_COMPLEX: 
					return "复杂SQL";
				
				case TYPE_PROC: 
					return "存储过程";
				
				case TYPE_TEXT: 
					return "TEXT文件";
				
				case TYPE_XML: 
					return "XML文件";
				
				case TYPE_SELF: 
					return "自定义";
				
				case TYPE_BUILDIN: 
					return "内建数据集";
				case TYPE_OLAP:
					return "OLAP数据集";
				default: 
					return "常规SQL";
				
			}
		}
		
		/// <summary>返回Sql类型.
		/// </summary>
		/// <param name="name">类型的名字.
		/// </param>
		/// <returns>类型编号.
		/// </returns>
		public static int getSqlType(string name)
		{
			// Inverse of getSqlTypeName. Both sides are upper-cased, so Latin parts such as SQL,
			// TEXT, XML and OLAP match in any case. Any unmatched name gives TYPE_NORMAL, and a
			// null name throws NullReferenceException.
			if ("复杂SQL".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_COMPLEX;
			}
			else if ("存储过程".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_PROC;
			}
			else if ("TEXT文件".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_TEXT;
			}
			else if ("XML文件".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_XML;
			}
			else if ("自定义".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_SELF;
			}
			else if ("内建数据集".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_BUILDIN;
			}
			else if ("OLAP数据集".ToUpper().Equals(name.ToUpper()))
			{
				return TYPE_OLAP;
			}
			return TYPE_NORMAL;
		}
		
		/// <summary>去除SQL语句的条件，使没有条件限制.
		/// </summary>
		public virtual void  clearArguments()
		{
			// Empties both lists together so argument positions stay aligned. Index columns, field
			// types and the other settings are left untouched.
			argList.Clear();
			typeList.Clear();
		}
		
		/// <summary>判断是否需要缓存.
		/// </summary>
		/// <returns>是否需要缓存.
		/// </returns>
		public virtual bool  ifNeedCached()
		{
			return cached;
		}
		
		/// <summary>加入SQL查询语句的条件.
		/// </summary>
		/// <param name="index">添加的替换符号的下标.
		/// </param>
		/// <param name="argExp">参数.
		/// </param>
		/// <param name="dataType">参数的类型.
		/// </param>
		public virtual void  addSQLArgument(int index, System.String argExp, int dataType)
		{
			// Inserts into both lists at the same position, shifting later arguments up by one.
			// ArrayList.Insert throws ArgumentOutOfRangeException when index is negative or
			// greater than the current count. The type is stored as its decimal string, the form
			// ArgumentTypes parses back.
			argList.Insert(index, argExp);
			typeList.Insert(index, System.Convert.ToString(dataType));
		}
		
		/// <summary>设置sql语句的条件.
		/// </summary>
		/// <param name="arg">参数 - 数组形式.
		/// </param>
		/// <param name="type">条件类型 - 数组形式.
		/// </param>
		public virtual void  setSQLArguments(System.String[] arg, int[] type)
		{
			// Each list is rebuilt from its own array, and the two lengths are not compared. With
			// fewer types than arguments, ParamString writes empty types for the extra arguments
			// and ArgumentTypes returns the shorter array.
			setSQLArguments(arg);
			ArgumentTypes = type;
		}
		
		/// <summary>设置sql语句的条件.
		/// </summary>
		/// <param name="arg">参数数 - 组形式.
		/// </param>
		public virtual void  setSQLArguments(System.String[] arg)
		{
			// Only argList is replaced. typeList keeps its old entries, so calling this overload
			// alone can leave types that belonged to earlier arguments.
			argList.Clear();
			for (int i = 0; i < arg.Length; i++)
			{
				argList.Add(arg[i]);
			}
		}
		
		/// <summary>加入SQL查询语句的条件.
		/// </summary>
		/// <param name="argExp">参数.
		/// </param>
		/// <param name="dataType">参数类型.
		/// </param>
		public virtual void  addSQLArgument(System.String argExp, int dataType)
		{
			// Appends to the end of both lists, so position i of each still describes the same
			// argument.
			argList.Add(argExp);
			typeList.Add(System.Convert.ToString(dataType));
		}
		
		/// <summary>移除sql语句的条件.
		/// </summary>
		/// <param name="index">要移除条件的下标.
		/// </param>
		public virtual void  removeSQLArgument(int index)
		{
			// Removes the same position from both lists. An index outside 0..Count-1 makes
			// ArrayList.RemoveAt throw.
			argList.RemoveAt(index);
			typeList.RemoveAt(index);
		}

		/// <summary>取得dataset的列名与列的数据类型。
		/// </summary>
		/// <returns>列名称列表.
		/// </returns>
		public virtual System.Collections.ArrayList getFieldTextList()
		{
			// Returns the internal list itself, so changes made by the caller show up in later
			// ToString output.
			return fieldText;
		}

		/// <summary>设置dataset的列名与列的数据类型。
		/// </summary>
		/// <param name="fieldTextList">List类型，每项值为：fieldName:dataType
		/// </param>
		public virtual void setFieldTextList(System.Collections.IList fieldTextList)
		{
			// Copies the entries into a new list, so later changes to fieldTextList are not seen
			// here. A null list makes the ArrayList constructor throw ArgumentNullException.
			fieldText = new System.Collections.ArrayList(fieldTextList);
		}

		/// <summary>判断是否是有效的字符串.
		/// </summary>
		/// <param name="str"> 字符串.
		/// </param>
		/// <returns> 是否是有效的字符串.
		/// </returns>
		public static bool isValid(System.Object str)
		{
			// True only for a string that still has characters after Trim. Null, non-string
			// objects and empty or whitespace-only strings all give false, and ToString uses this
			// to leave out unset keys.
			if (str == null)
			{
				return false;
			}
			else if (!(str is System.String))
			{
				return false;
			}
			else
			{
				System.String tmpstr = (System.String) str;
				if (tmpstr.Trim().Length == 0)
				{
					return false;
				}
				else
					return true;
			}
		}

		/// <summary>取得字符串.
		/// </summary>
		/// <returns> 字符串.
		/// </returns>
		public override System.String ToString()
		{
			// name, sql, beginrow, endrow, classname, dsn and cached are each written with a
			// trailing comma. indexCols, indexSorted and indexIsUnique are written with a leading
			// comma instead.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
			if (isValid(dsName))
				sb.Append("name=").Append(dsName).Append(',');
			// sql goes through Escape.addEscAndQuote, and parseDSConfig reverses that with
			// getRealString. name, dsn and the row values are written as they are.
			if (isValid(sql))
				sb.Append("sql=").Append(Escape.addEscAndQuote(sql)).Append(',');
			sb.Append("type=");
			System.String outtype = "normal";
			// Unlike getSqlTypeName, this switch has a page case, so TYPE_PAGE is written as page
			// and parseDSConfig reads it back as TYPE_PAGE. Unknown codes are written as normal.
			switch (sqlType)
			{
				
				case TYPE_COMPLEX: 
					outtype = "complex";
					break;
				
				case TYPE_PAGE: 
					outtype = "page";
					break;
				
				case TYPE_PROC: 
					outtype = "proc";
					break;
				
				case TYPE_TEXT: 
					outtype = "text";
					break;
				
				case TYPE_XML: 
					outtype = "xml";
					break;
				
				case TYPE_SELF: 
					outtype = "self";
					break;
				
				case TYPE_BUILDIN: 
					outtype = "buildin";
					break;
				
				case TYPE_OLAP: 
					outtype = "olap";
					break;
				
				default: 
					outtype = "normal";
					break;
				
			}
			sb.Append(outtype);
			
			// param is written only when there are arguments, but the comma after it is written
			// either way.
			if (argList.Count > 0)
			{
				sb.Append(",param=");
				sb.Append(ParamString);
			}
			sb.Append(",");
			if (isValid(beginRow))
				sb.Append("beginrow=").Append(beginRow).Append(",");
			if (isValid(endRow))
				sb.Append("endrow=").Append(endRow).Append(",");
			if (isValid(className))
				sb.Append("classname=").Append(className).Append(",");
			if (isValid(dsn))
				sb.Append("dsn=").Append(dsn).Append(",");
			
			// cached is always written, as 1 or 0, and parseDSConfig treats only the exact text 1
			// as true.
			if (cached)
				sb.Append("cached=1,");
			else
				sb.Append("cached=0,");
			
			
			if (fieldText.Count > 0)
			{
				sb.Append("fieldText=");
				for (int i = 0; i < fieldText.Count; i++)
				{
					sb.Append(fieldText[i]).Append(":");
				}
				// Drops the ':' after the last field, so fields a and b give fieldText=a:b, which
				// parseDSConfig splits on ':'.
				if (sb[sb.Length - 1] == ':')
				{
					sb.Remove(sb.Length - 1, 1);
				}
			}

			System.String vs = "";
			if (indexCols.Count > 0)
			{
                sb.Append(",indexCols=");
                // Joins the column names with commas, so x and y give x,y, then passes the joined
                // text through Escape.addEscAndQuote. parseDSConfig unquotes it with getRealString
                // and splits it on ','.
                for (int i = 0; i < IndexCols.Length; i++)
				{
					if(vs.Length>0)
						vs += ",";
					vs += IndexCols[i];
				}
				sb.Append(Escape.addEscAndQuote(vs));
			}

			// Convert.ToString on a bool gives True or False, which isValid always accepts, so
			// both index flags are always written.
			vs = System.Convert.ToString(indexSorted);
			if (isValid(vs))
				sb.Append(",indexSorted=" + vs);

			vs = System.Convert.ToString(indexIsUnique);
			if (isValid(vs))
				sb.Append(",indexIsUnique=" + vs);
			
			return sb.ToString();
		}
		
		/// <summary>用单元格属性字符串设置单元格属性.
		/// </summary>
		/// <param name="config"> 单元格属性字符串.
		/// </param>
		private void  parseDSConfig(string config)
		{ // 将dataset参数中的参数名和参数值分开
			SegmentSet sets = new SegmentSet(config, ',');
			
			// 数据库参数集合
			// 数据源,指定sql语句要执行的那个数据库
			dsn = sets.get_Renamed("dsn");
			
			// 该数据集的名字,
			// 每一个单元格都必须关联到了这一个相应名字的数据库集合
			dsName = sets.get_Renamed("name");
			// Only name, type, sql, param, indexCols and the two index flags go through
			// getRealString. dsn, fieldText, cached, beginrow, endrow and className are used
			// exactly as SegmentSet returns them.
			dsName = getRealString(dsName);
			string fieldStr = sets.get_Renamed("fieldText");
			// Each ':'-separated piece of the fieldText value becomes one entry, appended to
			// whatever fieldText already holds.
			ArgumentTokenizer at = new ArgumentTokenizer(fieldStr, ':');
			while (at.hasMoreTokens())
			{
				fieldText.Add(at.nextToken());
			}

			// 是否需要将dataset缓存在report中,如果缓存,在report级别可能会产生于同名
			// 字段冲突,如果同样都是给dataset起了同名的字段
			System.String tmpString = sets.get_Renamed("cached");
			// Only the exact text 1 turns caching on. 0, a missing key or any other text leaves it
			// off.
			cached = "1".Equals(tmpString) ? true : false;
			
			// SQL的类型
			System.String sqlTypeStr = sets.get_Renamed("type");
			sqlTypeStr = getRealString(sqlTypeStr);
			
			// A missing or empty type gives TYPE_NORMAL. Other names are matched without regard to
			// case, and an unknown name also falls back to TYPE_NORMAL.
			if (sqlTypeStr == null || sqlTypeStr.Length == 0)
			{
				sqlType = DataSetConfig.TYPE_NORMAL;
			}
			else
			{
				if ("complex".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_COMPLEX;
				}
				else if ("page".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_PAGE;
				}
				else if ("proc".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_PROC;
				}
				else if ("text".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_TEXT;
				}
				else if ("xml".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_XML;
				}
				else if ("self".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_SELF;
				}
				else if ("buildin".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_BUILDIN;
				}
				else if ("olap".ToUpper().Equals(sqlTypeStr.ToUpper()))
				{
					sqlType = DataSetConfig.TYPE_OLAP;
				}
				else sqlType = DataSetConfig.TYPE_NORMAL;
			}

			// 执行
			sql = sets.get_Renamed("sql");
			sql = getRealString(sql);
			
			System.String param = sets.get_Renamed("param");
			param = getRealString(param);
			
			// Arguments are read only when both a name and SQL text are present. Otherwise the
			// param value is ignored and both argument lists keep what they held.
			if (!(System.Object.ReferenceEquals(dsName, null)) && dsName.Length > 0 && !(System.Object.ReferenceEquals(sql, null)) && sql.Length > 0)
			{
				if (!(System.Object.ReferenceEquals(param, null)) && param.Length > 0)
				{
					// Pairs are split on ';' and each pair on ':' into expression and type. For
					// example, a:1;b gives arguments a and b with types 1 and DEFAULT_ARG_TYPE,
					// and typeList gets one entry per argument so the lists stay aligned.
					ArgumentTokenizer at1 = new ArgumentTokenizer(param, ';');
					while (at1.hasMoreTokens())
					{
						ArgumentTokenizer st = new ArgumentTokenizer(at1.nextToken(), ':');
						argList.Add(st.nextToken());
						if (st.hasMoreTokens())
							typeList.Add(st.nextToken());
						else
							typeList.Add(System.Convert.ToString(DEFAULT_ARG_TYPE));
					}
				}
			}
			
			//得到从第几行开始
			beginRow = sets.get_Renamed("beginrow");
			//得到到第几行截止
			endRow = sets.get_Renamed("endrow");
			//取得类名
			className = sets.get_Renamed("className");
			//得到索引字符串
			string indexString = getRealString(sets.get_Renamed("indexCols"));
			// Clearing first means only the columns from this string are kept. The unquoted value
			// is then split on ','.
			indexCols.Clear();
			ArgumentTokenizer cs = new ArgumentTokenizer(indexString, ',');
			while (cs.hasMoreTokens())
			{
				indexCols.Add(cs.nextToken());
			}

			// Both index flags are read as the bool text that ToString writes.
			indexString = sets.get_Renamed("indexSorted");
			indexSorted = string.Equals("true", getRealString(indexString), StringComparison.OrdinalIgnoreCase);

			indexString = sets.get_Renamed("indexIsUnique");
			indexIsUnique = string.Equals("true", getRealString(indexString), StringComparison.OrdinalIgnoreCase);

		}

		/// <summary>
		/// 去掉字符串两侧的空格，并与去掉其中的转义字符和字符串起止符 
		/// </summary>
		/// <param name="str">要处理的字符串</param>
		/// <returns>处理后的字符串</returns>
		private static string getRealString(string str)
		{
			// Trims the value, and when it is at least two characters long and starts with a
			// double quote, hands it to Escape.removeEscAndQuote and trims the result again. Null
			// is returned as null, and a lone quote character is left as it is.
			if (!(object.ReferenceEquals(str, null)))
			{
				str = str.Trim();
			}
			if (!(object.ReferenceEquals(str, null)) && str.Length >= 2)
			{
				if (str[0] == '\"')
				{
					str = Escape.removeEscAndQuote(str);
					str = str.Trim();
				}
			}
			return str;
		}
	}
}
