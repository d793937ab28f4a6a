/*
 * Keeps a static, process-wide registry that maps lowercase function names to the types
 * implementing them. One pair of tables holds ordinary functions and another holds data set
 * functions, and each pair has a name-to-type map and a type-to-name reverse map. The static
 * constructor fills the tables with the built-in list and then with entries read from a custom
 * properties file. Registration refuses a name already present in the same table, so a custom
 * function that reuses a built-in name fails during type initialization. newFunction and
 * newDSFunction create a fresh instance per call and set its env, cs and ds fields.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Configuration;
using com.fenterel.bases.util;
using com.fenterel.bases.module;
using com.fenterel.report.cellset;
using com.fenterel.report.usermodel;
using com.fenterel.report.dataset;
using com.fenterel.report.engine.function;
using com.fenterel.report.engine.function.datetime;
using com.fenterel.report.engine.function.math;
using com.fenterel.report.engine.function.strings;
using com.fenterel.report.engine.function.convert;

namespace com.fenterel.report.engine
{
	/// <summary>
	/// 报表函数库，将函数名映射为函数类
	/// </summary>
	public class FunctionLib
	{
		//函数
		private static Hashtable funMap = new Hashtable(250);
		//数据集函数
		private static Hashtable dsFunMap = new Hashtable(30);

		//函数
		internal static Hashtable tFunMap = new Hashtable(250);
		//数据集函数
		internal static Hashtable tDSFunMap = new Hashtable(30);


		/// <summary>
		/// Built-ins go in first, then custom entries. Any exception here reaches callers as a
		/// TypeInitializationException on first use of FunctionLib, and the class stays unusable
		/// afterwards.
		/// </summary>
		static FunctionLib()
		{
			loadSystemFunctions();
			loadCustomFuctions("fenterelReportCustomFunctions.properties");
		}
		 

		/// <summary>
		/// Registers an ordinary function from an assembly named in configuration or in the class
		/// text; every failure, including a duplicate name, is rethrown as a SystemException naming
		/// the custom functions file.
		/// </summary>
		public static void addFunction1(string funName, string className)
		{
			try
			{
				string customAssemblyName = System.Configuration.ConfigurationManager.AppSettings["CustomClass"];
				// Text after a semicolon names the assembly, otherwise the CustomClass application
				// setting supplies it; e.g. "Lib.Funcs;Lib.dll" gives type "Lib.Funcs" and, after
				// the cut below, assembly "Lib".
				if(className.IndexOf(';') > -1 )
				{
					customAssemblyName = className.Substring(className.IndexOf(';') + 1);
					className = className.Substring(0, className.IndexOf(';'));
				}
				// Cuts at the first dot. A name with no dot, or a null name when the CustomClass
				// setting is absent and no semicolon was given, throws here and ends in the catch
				// below.
				customAssemblyName = customAssemblyName.Substring(0, customAssemblyName.IndexOf('.'));
				Assembly assembly = Assembly.Load(customAssemblyName);
				if (assembly == null) return;
				// Names are lowercased before storage, which lets isFunName and newFunction match
				// any casing.
				funName = funName.ToLower();
				Type type = assembly.GetType(className);
				if (funMap.ContainsKey(funName))
					throw new SystemException("系统中有两个叫" + funName + "的函数！");
				else
				{
					funMap[funName] = type;
					// Reverse lookup from type to name, overwritten when one class is registered
					// under several names.
					tFunMap[type] = funName;
				}
				
			}
			catch (Exception e)
			{
				throw new SystemException("无法加载fenterelReportCustomFunctions.properties文件中指定的某个函数或程序集" + e.Message);
			}
		}

		/// <summary>
		/// Same as addFunction1 but for the data set tables, so one name may exist in both tables
		/// at once without conflict.
		/// </summary>
		public static void addDSFunction1(string funName, string className)
		{
			try
			{
				string customAssemblyName = System.Configuration.ConfigurationManager.AppSettings["CustomClass"];
				if(className.IndexOf(';') > -1 )
				{
					customAssemblyName = className.Substring(className.IndexOf(';') + 1);
					className = className.Substring(0, className.IndexOf(';'));
				}
				customAssemblyName = customAssemblyName.Substring(0, customAssemblyName.IndexOf('.'));
				Assembly assembly = Assembly.Load(customAssemblyName);
				if (assembly == null) return;
				funName = funName.ToLower();
				Type type = assembly.GetType(className);
				if (dsFunMap.ContainsKey(funName))
					throw new SystemException("系统中有两个叫" + funName + "的数据集函数！");
				else
				{
					dsFunMap[funName] = type;
					tDSFunMap[type] = funName;
				}
			}
			catch (Exception e)
			{
				throw new SystemException("无法加载fenterelReportCustomFunctions.properties文件中指定的某个函数或程序集" + e.Message);
			}
		}

		/// <summary>
		/// Registers a built-in by class name; failures are rethrown as SystemException carrying
		/// only the original message.
		/// </summary>
		public static void addFunction(string funName, string className)
		{
			try
			{
				funName = funName.ToLower();
				// Without an assembly part, Type.GetType finds only types in the calling assembly
				// or mscorlib, and returns null if none matches.
				Type type = Type.GetType(className);
				if (funMap.ContainsKey(funName))
					throw new SystemException("系统中有两个叫" + funName + "的函数！");
				else
				{
					funMap[funName] = type;
					// Aliases share one type, so the reverse map keeps only the last name: Query
					// is registered as "query" and then "sql", and maps back to "sql".
					tFunMap[type] = funName;
				}
			}
			catch (Exception e) {
				throw new SystemException(e.Message);
			}
		}

		/**
		 * for better performance, can be used by other program.
		 */
		public static void addFunction(string funName, Type funClass)
		{
			// Takes the Type directly and has no try block, so a duplicate name throws its
			// SystemException straight to the caller.
			funName = funName.ToLower();
			if (funMap.ContainsKey(funName))
				throw new SystemException("系统中有两个叫" + funName + "的函数！");
			else
			{
				funMap[funName] = funClass;
				tFunMap[funClass] = funName;
			}
		}

		/// <summary>
		/// Data set counterpart of addFunction; e.g. DSSelectOne, registered as "select1",
		/// "select_one" and "get", maps back to "get" in tDSFunMap.
		/// </summary>
		public static void addDSFunction(string funName, string className)
		{
			try
			{
				funName = funName.ToLower();
				Type type = Type.GetType(className);
				if (dsFunMap.ContainsKey(funName))
					throw new SystemException("系统中有两个叫" + funName + "的数据集函数！");
				else
				{
					dsFunMap[funName] = type;
					tDSFunMap[type] = funName;
				}
			}
			catch (Exception e) {
				throw new SystemException(e.Message);
			}
		}

		/// <summary>
		/// Lowercases the id to match the stored keys; a null id throws NullReferenceException.
		/// </summary>
		public static bool isFunName(string id) {
			return funMap.ContainsKey(id.ToLower());
		}

		/// <summary>
		/// Same case-insensitive check on the data set table, which is independent of the ordinary
		/// one: "sum" is in both.
		/// </summary>
		public static bool isDSFunName(string id) {
			return dsFunMap.ContainsKey(id.ToLower());
		}

		/// <summary>
		/// Each call builds a new instance through the type's parameterless constructor and injects
		/// env, cs and ds. An unknown name gives a null type, so CreateInstance throws, and like
		/// every other failure this reaches the caller as a SystemException with the inner message
		/// only.
		/// </summary>
		public static Function newFunction(
			string funName, Env env, ExtCellSet cs, DataSet ds)
		{
			try
			{
				Type funClass = (Type)funMap[funName.ToLower()];
				Function f = (Function)Activator.CreateInstance(funClass);
				f.env = env;
				f.cs = cs;
				f.ds = ds;
				return f;

			}
			catch (System.UnauthorizedAccessException e)
			{
				throw new SystemException(e.Message);
			}
			catch (Exception e) {
				throw new SystemException(e.Message);
			}
		}

		/// <summary>
		/// A null ds is rejected first, but that ReportError is caught by the general handler below
		/// and reaches the caller rewrapped as a SystemException with the same message.
		/// </summary>
		public static Function newDSFunction(
			string funName, Env env, ExtCellSet cs, DataSet ds)
		{
			try
			{
				if (ds == null)
				{
					throw new ReportError("数据集未产生，可能因为未连接数据库");
				}
				Type funClass = (Type)dsFunMap[funName.ToLower()];
				Function f = (Function)Activator.CreateInstance(funClass);
				f.env = env;
				f.ds = ds;
				f.cs = cs;
				return f;

			}
			catch (System.UnauthorizedAccessException e)
			{
				throw new SystemException(e.Message);
			}
			catch (Exception e) {
				throw new SystemException(e.Message);
			}
		}

		/// <summary>
		/// Variant for calls made without a data set; the ds field of the new instance is left
		/// unset.
		/// </summary>
		public static Function newDSFunction(
			string funName, Env env, ExtCellSet cs)
		{
			try
			{
				Type funClass = (Type)dsFunMap[funName.ToLower()];
				Function f = (Function)Activator.CreateInstance(funClass);
				f.env = env;
				f.cs = cs;
				return f;

			}
			catch (System.UnauthorizedAccessException e)
			{
				throw new SystemException(e.Message);
			}
			catch (Exception e) {
				throw new SystemException(e.Message);
			}
		}

		/// <summary>
		/// Alias of loadSystemFunctions. Calling either one after the static constructor has run
		/// throws on the first entry, "select", because every name is already registered.
		/// </summary>
		public static void loadSystemFunction() {
			loadSystemFunctions();
		}

		/// <summary>
		/// Data set functions are registered before ordinary ones. The two tables are separate, so
		/// names such as sum, count, max, select and plot appear in both.
		/// </summary>
		public static void loadSystemFunctions()
		{

			//数据集函数
			addDSFunction("select", "com.fenterel.report.engine.function.DSSelect");
			// bselect1 and bselect_one share DSBinarySelectOne; the reverse map ends up with
			// "bselect_one".
			addDSFunction("bselect1", "com.fenterel.report.engine.function.DSBinarySelectOne");
			addDSFunction("bselect_one", "com.fenterel.report.engine.function.DSBinarySelectOne");
			addDSFunction("select1", "com.fenterel.report.engine.function.DSSelectOne");
			addDSFunction("select_one", "com.fenterel.report.engine.function.DSSelectOne");
			// A third alias for DSSelectOne, registered last, so tDSFunMap maps that class to
			// "get".
			addDSFunction("get", "com.fenterel.report.engine.function.DSSelectOne");
 			addDSFunction("group", "com.fenterel.report.engine.function.DSGroup");
			addDSFunction("rgroup", "com.fenterel.report.engine.function.DSRootGroup");
			addDSFunction("sum", "com.fenterel.report.engine.function.DSSum");
			addDSFunction("count", "com.fenterel.report.engine.function.DSCount");
			addDSFunction("avg", "com.fenterel.report.engine.function.DSAverage");
			addDSFunction("average", "com.fenterel.report.engine.function.DSAverage");
			addDSFunction("max", "com.fenterel.report.engine.function.DSMax");
			addDSFunction("min", "com.fenterel.report.engine.function.DSMin");
			addDSFunction("last", "com.fenterel.report.engine.function.DSLast");
			addDSFunction("first", "com.fenterel.report.engine.function.DSFirst");
			addDSFunction("colcount", "com.fenterel.report.engine.function.DSColCount");
			addDSFunction("field", "com.fenterel.report.engine.function.DSField");
			addDSFunction("fieldname", "com.fenterel.report.engine.function.DSFieldName");
			addDSFunction("isfield", "com.fenterel.report.engine.function.DSIsFieldName");
			addDSFunction("plot", "com.fenterel.report.engine.function.DSPlot");
			//多维汇总
			addDSFunction("rselect", "com.fenterel.report.engine.function.DSRootSelect");
			addDSFunction("rselect_one", "com.fenterel.report.engine.function.DSRootSelectOne");
			addDSFunction("rselect1", "com.fenterel.report.engine.function.DSRootSelectOne");
			addDSFunction("rbselect1", "com.fenterel.report.engine.function.DSRootBinarySelectOne");
			addDSFunction("rbselect_one", "com.fenterel.report.engine.function.DSRootBinarySelectOne");
			addDSFunction("top", "com.fenterel.report.engine.function.DSTop");

			//普通函数
			addFunction("sum", "com.fenterel.report.engine.function.Sum");
			addFunction("count", "com.fenterel.report.engine.function.Count");
			addFunction("avg", "com.fenterel.report.engine.function.Average");
			addFunction("average", "com.fenterel.report.engine.function.Average");
			addFunction("max", "com.fenterel.report.engine.function.Max");
			addFunction("min", "com.fenterel.report.engine.function.Min");
			addFunction("list", "com.fenterel.report.engine.function.ValueList");
			addFunction("list2", "com.fenterel.report.engine.function.ValueList2");
			addFunction("map", "com.fenterel.report.engine.function.ValueMap");
			addFunction("string", "com.fenterel.report.engine.function.ToString");
			addFunction("str", "com.fenterel.report.engine.function.ToString");
			addFunction("float", "com.fenterel.report.engine.function.ToFloat");
			addFunction("if", "com.fenterel.report.engine.function.IfFun");
			addFunction("nvl", "com.fenterel.report.engine.function.Nvl");
			addFunction("case", "com.fenterel.report.engine.function.Case");
			addFunction("select", "com.fenterel.report.engine.function.Select");
			addFunction("move", "com.fenterel.report.engine.function.Move");
			addFunction("ds", "com.fenterel.report.engine.function.GetDataSet");
			addFunction("dsmember", "com.fenterel.report.engine.function.DSMember");
			addFunction("offset", "com.fenterel.report.engine.function.Offset");
			addFunction("address", "com.fenterel.report.engine.function.Address");
			addFunction("query", "com.fenterel.report.engine.function.Query");
			addFunction("query2", "com.fenterel.report.engine.function.Query2");
			addFunction("sql", "com.fenterel.report.engine.function.Query");
			addFunction("call", "com.fenterel.report.engine.function.Call");
			addFunction("call2", "com.fenterel.report.engine.function.Call2");
			addFunction("graph", "com.fenterel.report.engine.function.CalcGraph");
			addFunction("subrpt", "com.fenterel.report.engine.function.CalcSubRpt");
			addFunction("row", "com.fenterel.report.engine.function.CellRowNo");
			addFunction("col", "com.fenterel.report.engine.function.CellColNo");
			addFunction("disp", "com.fenterel.report.engine.function.DispValue");
			addFunction("eval", "com.fenterel.report.engine.function.Evaluator");
			addFunction("plot", "com.fenterel.report.engine.function.Plot");
			addFunction("sort", "com.fenterel.report.engine.function.Sort");
			addFunction("maxwidth", "com.fenterel.report.engine.function.MaxWidth");
			addFunction("hexstring", "com.fenterel.report.engine.function.ToHexString");


			//日期及时间函数
			addFunction("date_time",   "com.fenterel.report.engine.function.datetime.DateTime");
			addFunction("datetime",    "com.fenterel.report.engine.function.datetime.DateTime");
			addFunction("datetime2",    "com.fenterel.report.engine.function.datetime.DateTime2");
			addFunction("day",         "com.fenterel.report.engine.function.datetime.Day");
			addFunction("day_name",    "com.fenterel.report.engine.function.datetime.DayName");
			addFunction("dayname",     "com.fenterel.report.engine.function.datetime.DayName");
			addFunction("day_number",  "com.fenterel.report.engine.function.datetime.DayNumber");
			addFunction("daynum",      "com.fenterel.report.engine.function.datetime.DayNumber");
			addFunction("days_after",  "com.fenterel.report.engine.function.datetime.DaysAfter");
			addFunction("daysafter",   "com.fenterel.report.engine.function.datetime.DaysAfter");
			addFunction("hour",        "com.fenterel.report.engine.function.datetime.Hour");
			addFunction("minute",      "com.fenterel.report.engine.function.datetime.Minute");
			addFunction("month",       "com.fenterel.report.engine.function.datetime.Month");
			addFunction("monthend",    "com.fenterel.report.engine.function.datetime.MonthEnd");
			addFunction("monthbegin",  "com.fenterel.report.engine.function.datetime.MonthBegin");
			addFunction("quaterbegin", "com.fenterel.report.engine.function.datetime.QuaterBegin");
			addFunction("quaterend",   "com.fenterel.report.engine.function.datetime.QuaterEnd");
			addFunction("lastmonth",   "com.fenterel.report.engine.function.datetime.LastMonth");
			addFunction("lastyear",    "com.fenterel.report.engine.function.datetime.LastYear");
			addFunction("relative_date", "com.fenterel.report.engine.function.datetime.RelativeDate");
			addFunction("reldate",       "com.fenterel.report.engine.function.datetime.RelativeDate");
			addFunction("relative_time", "com.fenterel.report.engine.function.datetime.RelativeTime");
			addFunction("reltime",       "com.fenterel.report.engine.function.datetime.RelativeTime");
			addFunction("second",       "com.fenterel.report.engine.function.datetime.Second");
			addFunction("seconds_after","com.fenterel.report.engine.function.datetime.SecondsAfter");
			addFunction("secondsafter", "com.fenterel.report.engine.function.datetime.SecondsAfter");
			addFunction("date",         "com.fenterel.report.engine.function.datetime.ToDate");
			addFunction("time",         "com.fenterel.report.engine.function.datetime.ToTime");
			addFunction("year",         "com.fenterel.report.engine.function.datetime.Year");
			addFunction("now",         "com.fenterel.report.engine.function.datetime.Now");
			addFunction("daysinmonth",    "com.fenterel.report.engine.function.datetime.DaysInMonth");
			addFunction("daysinyear",    "com.fenterel.report.engine.function.datetime.DaysInYear");
			addFunction("weekbegin", "com.fenterel.report.engine.function.datetime.WeekBegin");
			addFunction("weekend",   "com.fenterel.report.engine.function.datetime.WeekEnd");
			addFunction("lastday",     "com.fenterel.report.engine.function.datetime.LastDay");


			//数学函数
			addFunction("abs",  "com.fenterel.report.engine.function.math.Abs");
			addFunction("ceil", "com.fenterel.report.engine.function.math.Ceiling");
			addFunction("cos",  "com.fenterel.report.engine.function.math.Cos");
			addFunction("exp",  "com.fenterel.report.engine.function.math.Exp");
			addFunction("fact", "com.fenterel.report.engine.function.math.Fact");
			addFunction("log",  "com.fenterel.report.engine.function.math.Log");
			addFunction("log10","com.fenterel.report.engine.function.math.LogTen");
			addFunction("pi",   "com.fenterel.report.engine.function.math.Pi");
			addFunction("pow",  "com.fenterel.report.engine.function.math.Pow");
			addFunction("rand", "com.fenterel.report.engine.function.math.Rand");
			addFunction("round","com.fenterel.report.engine.function.math.Round");
			addFunction("sign", "com.fenterel.report.engine.function.math.Sign");
			addFunction("sin",  "com.fenterel.report.engine.function.math.Sin");
			addFunction("sqrt", "com.fenterel.report.engine.function.math.Sqrt");
			addFunction("tan",  "com.fenterel.report.engine.function.math.Tan");
			addFunction("floor",  "com.fenterel.report.engine.function.math.Floor");

			//字符串函数
			addFunction("fill",       "com.fenterel.report.engine.function.strings.Fill");
			addFunction("left",       "com.fenterel.report.engine.function.strings.Left");
			addFunction("left_trim",  "com.fenterel.report.engine.function.strings.LeftTrim");
			addFunction("ltrim",      "com.fenterel.report.engine.function.strings.LeftTrim");
			addFunction("len",        "com.fenterel.report.engine.function.strings.Len");
			addFunction("lower",      "com.fenterel.report.engine.function.strings.Lower");
			addFunction("mid",        "com.fenterel.report.engine.function.strings.Mid");
			addFunction("pos",        "com.fenterel.report.engine.function.strings.Pos");
			addFunction("right",      "com.fenterel.report.engine.function.strings.Right");
			addFunction("right_trim", "com.fenterel.report.engine.function.strings.RightTrim");
			addFunction("rtrim",      "com.fenterel.report.engine.function.strings.RightTrim");
			addFunction("space",      "com.fenterel.report.engine.function.strings.Space");
			addFunction("trim",       "com.fenterel.report.engine.function.strings.Trim");
			addFunction("upper",      "com.fenterel.report.engine.function.strings.Upper");
			addFunction("word_cap",   "com.fenterel.report.engine.function.strings.WordCap");
			addFunction("like2",   "com.fenterel.report.engine.function.strings.Like2");
			addFunction("rmvquote",   "com.fenterel.report.engine.function.strings.QuoteRemover");
			addFunction("rplcstring",  "com.fenterel.report.engine.function.strings.ReplaceString");
			addFunction("split",       "com.fenterel.report.engine.function.strings.SplitString");


			//类型转换函数
			addFunction("integer",    "com.fenterel.report.engine.function.convert.ToInteger");
			addFunction("int",        "com.fenterel.report.engine.function.convert.ToInteger");
			addFunction("toint",      "com.fenterel.report.engine.function.convert.ToInteger");
			addFunction("long",       "com.fenterel.report.engine.function.convert.ToLong");
			addFunction("double",     "com.fenterel.report.engine.function.convert.ToDouble");
			addFunction("number",     "com.fenterel.report.engine.function.convert.ToNumber");
			addFunction("asc",        "com.fenterel.report.engine.function.convert.Asc");
			addFunction("char",       "com.fenterel.report.engine.function.convert.Char");
			addFunction("isdate",     "com.fenterel.report.engine.function.convert.IsDate");
			addFunction("isnumber",   "com.fenterel.report.engine.function.convert.IsNumber");
			addFunction("istime",     "com.fenterel.report.engine.function.convert.IsTime");
			addFunction("rmb",        "com.fenterel.report.engine.function.convert.ToRMB");
			addFunction("chn",        "com.fenterel.report.engine.function.convert.ToChinese");
			addFunction("rgb",      "com.fenterel.report.engine.function.convert.RGB");
			addFunction("bigint",    "com.fenterel.report.engine.function.convert.ToBigInteger");
			addFunction("decimal",   "com.fenterel.report.engine.function.convert.ToBigDecimal");

			//交叉表填值函数
			addFunction("valueat",  "com.fenterel.report.engine.function.ValueAt");


	
		}
		/// <summary>
		/// 读取本地文件并添加自定义函数
		/// </summary>
		public static void loadCustomFuctions(String functionsProperties)
		{
			Stream inFile =null;
			NameValueCollection reportParaSet = (NameValueCollection)ConfigurationSettings.GetConfig("bonzerConfig");
			// The folder comes from the reportConfigFile entry of the bonzerConfig section. The
			// whole path is lowercased and "reportconfig.xml" is removed, so
			// "conf/ReportConfig.xml" leaves the folder "conf/" under the application base
			// directory, and the file name is appended. A missing section makes reportParaSet
			// null, and the indexer throws.
			string reportParaPath=AppDomain.CurrentDomain.BaseDirectory+ "\\"+reportParaSet["reportConfigFile"];
			string propPath = reportParaPath.ToLower().Replace("reportconfig.xml",string.Empty) + "\\"+functionsProperties;
			if (!File.Exists(propPath)) {
				return;
			}
			inFile = new FileStream(propPath,
				FileMode.Open, FileAccess.Read);
			if (inFile == null) {
				return;
			}
			try
			{
				StreamReader sr = new StreamReader(inFile);
				string line;
				while ((line = sr.ReadLine()) != null)
				{
					// A line containing "#" anywhere is skipped as a comment, and so is a blank
					// line.
					if (line.IndexOf('#') > -1 || line.Trim() == string.Empty){
					}
					else
					{

						// Example: "myfun = 0, Ns.MyFun;MyLib.dll" gives name "myfun", kind "0"
						// and class text "Ns.MyFun;MyLib.dll". Kind "1" registers a data set
						// function, "0" an ordinary one, and any other kind is ignored.
						object name = line.Substring(0, line.IndexOf('=')).Trim();
						string className = line.Substring(line.IndexOf('=') + 1).Trim();
						// A line lacking "=" or "," makes Substring throw
						// ArgumentOutOfRangeException, which the IOException handler below does
						// not catch.
						int pos = className.IndexOf(',');
						string type = className.Substring(0, pos).Trim();
						string str = className.Substring(pos+1,className.Length-(pos+1)).Trim();
						if(type.Equals("1"))
						{
							FunctionLib.addDSFunction1((string)name,str);
						}
						else if(type.Equals("0"))
						{
							FunctionLib.addFunction1((string)name,str);
						}
					}
				}
			}
			catch (IOException e) {
				Logger.error(e.Message);
			}
		}

	}
}
