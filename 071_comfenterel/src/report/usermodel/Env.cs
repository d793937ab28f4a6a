using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Web;
using DateFactory = com.fenterel.bases.util.DateFactory;
using Argument = com.fenterel.bases.util.Argument;
using Arguments = com.fenterel.bases.util.Arguments;
using ArgumentDataType = com.fenterel.bases.util.ArgumentDataType;
using NStringMap = com.fenterel.bases.util.NStringMap;
using ReportError = com.fenterel.bases.util.ReportError;
using DataSet = com.fenterel.report.dataset.DataSet;
namespace com.fenterel.report.usermodel
{
	
	/// <summary> <table height="135"><tr><td>
	/// <p>
	/// 提供有关报表报表定义和运行环境的信息。 <br>
	/// 这个类的实例对象包含了可以被Calculator计算对象带入报表单元格计算的各种运行期参数。<br>
	/// </p>
	/// <p>
	/// Created on 2005-6-8 16:20:22 <br>
	/// </p>
	/// </td></tr></table>
	/// 
	/// </summary>
	public class Env
	{
		/// <summary>
		/// Single-connection settings, used when no dsn is given.
		/// </summary>
		private OleDbConnection con;
		private System.String charset;
		private int dbType;
		private bool needTransSqlcode;

		private System.String mainDir = null;
		/// <summary>
		/// These per-dsn maps are filled together by setConnection(dsn, ...) and are read by dsn.
		/// </summary>
		private NStringMap connMap = new NStringMap();
		private NStringMap charsetMap = new NStringMap();
		private NStringMap dbtypeMap = new NStringMap();
		private NStringMap needTransSqlcodeMap = new NStringMap();
        /// <summary>
        /// These maps are null until a constructor or init assigns them. With the ReportDefine
        /// constructors, a failure inside init leaves them empty.
        /// </summary>
        private NStringMap macroMap;
        private NStringMap paramMap;
        private NStringMap dataSetMap = new NStringMap();
		private ReportDefine rDefine;
		private bool autoCalcDataSet = true;
		private bool coverUserDataSet = false;
		private System.Web.HttpContext httpContext = null;
		private DateFactory df = null;
		
		/// <summary> 设置报表定义<br>
		/// 输入；ReportDefine value 报表定义对象
		/// </summary>
		public virtual ReportDefine ReportDefine
		{
			set
			{
				rDefine = value;
				// Setting the definition rebuilds paramMap and replaces macroMap, which drops any
				// params or macros already added.
				init(value);
			}
			
			get
			{
				return rDefine;
			}
			
		}
		/// <summary>
        /// 设置是否自动计算数据集（默认为true）<br />
		/// true表示需要自动计算数据集 （如：reportservlet就是画树的，此时Env不知道是否选中数据集，需要计算所有数据集）
		/// </summary>
		public virtual bool AutoCalcDataSet
		{
			set
			{
				autoCalcDataSet = value;
			}
			
			get
			{
				return autoCalcDataSet;
			}
			
		}
		/// <summary>设置是否覆盖用户定义的数据集（默认为false）<br />
		/// true表示覆盖用户定义的数据集 <br />
		/// （如：ExcelUtils，Gridwizard的生成器等几乎都是用于设计模式下，当然你也可以认为这是对定义的报表不认可，想自己定义报表）
		/// </summary>
		public virtual bool CoverUserDataSet
		{
			set
			{
				coverUserDataSet = value;
			}
			
			get
			{
				return coverUserDataSet;
			}
			
		}

		/// <summary> 设置主目录<br>
		/// 输入：String value 单元格取值路径的起始目录
		/// </summary>
		public virtual System.String MainDir
		{
			set
			{
				mainDir = value;
			}
			
			get
			{
				return (mainDir);
			}
			
		}
		/// <summary> 设置Http上下文对象<br>
		/// 输入：HttpContext value HttpContext对象
		/// </summary>
		public virtual System.Web.HttpContext HttpContext
		{
			set
			{
				httpContext = value;
			}
			
			get
			{
				return httpContext;
			}
			
		}

		
		/// <summary> 返回连接对象集合<br>
		/// 返回：NStringMap
		/// </summary>
		public virtual NStringMap Connections
		{
			get
			{
				return connMap;
			}
			
		}
		/// <summary> 返回宏对象集合<br>
		/// 返回：NStringMap
		/// </summary>
		public virtual NStringMap MacrosMap
		{
			get
			{
				return macroMap;
			}
			
		}
		/// <summary> 返回参数对象集合<br>
		/// 返回：NStringMap
		/// </summary>
		public virtual NStringMap ParamsMap
		{
			get
			{
				return paramMap;
			}
			
		}
		/// <summary> 返回数据集对象集合<br>
		/// 返回：NStringMap
		/// </summary>
		public virtual NStringMap DataSetsMap
		{
			get
			{
				return dataSetMap;
			}
			
		}
		
		/// <summary> 返回日期计算对象<br>
		/// 返回：DateFactory
		/// </summary>
		public virtual DateFactory DateFactory
		{
			get
			{
				// Created lazily and then reused for the lifetime of this instance.
				if (df == null)
				{
					df = new DateFactory();
				}
				return df;
			}
			
		}
		
		
		/// <summary>根据
		/// 报表定义对象在此运行环境对象中增加宏、参数等信息。
		/// <p>注：此函数会清空原有的macromap，paramMap，然后重新构造！！</p><br>
		/// ReportDefine为setConnection使用，其他函数请不要使用。
		/// 输入：ReportDefine rd 报表定义对象
		/// </summary>
		public Env(ReportDefine rd, bool autoCalcDataSet, bool coverUserDataSet)
		{
			this.autoCalcDataSet = autoCalcDataSet;
			this.coverUserDataSet = coverUserDataSet;
			rDefine = rd;
			init(rd);
		}
		
		public Env(ReportDefine rd)
		{
			rDefine = rd;
			init(rd);
		}
		

		/// <summary> 构造一个运行环境对象<br>
		/// </summary>
		public Env()
		{

			this.macroMap = new NStringMap();
			this.paramMap = new NStringMap();
		}

		/// <summary>根据
		/// 报表定义对象在此运行环境对象中增加宏、参数等信息
		/// <p>注：此函数会清空原有的macromap，paramMap，然后重新构造！！</p><br>
		/// ReportDefine为setConnection使用，其他函数请不要使用。
		/// </summary>
		private void  init(ReportDefine rd)
		{
			try
			{
				// The definition's macro map is used directly, so later putMacro calls add to that
				// same map object.
				macroMap = rd.Macros;
				// Each argument value is converted according to its type code, which must parse as
				// an integer. Any failure is only logged, which can leave paramMap partly filled.
				Arguments args = rd.Arguments;
				System.String[] argsNames = args.ArgumentNames;
				paramMap = new NStringMap();
				for (int i = 0; i < argsNames.Length; i++)
				{
					Argument argObj = (Argument) args.get_Renamed(i);
					System.Object argValue = ArgumentDataType.getProperData(System.Int32.Parse(argObj.type), argObj.value_Renamed);
					paramMap.put(argsNames[i], argValue);
				}
	
			}
            catch (System.Exception e)
            {
                SupportClass.WriteStackTrace(e, Console.Error);
                if (macroMap == null)
                    macroMap = new NStringMap();
                if (paramMap == null)
                    paramMap = new NStringMap();
			}

		}
		
		/// <summary> 设置连接对象<br>
		/// 输入：OleDbConnection cn 连接对象
		/// </summary>
		public virtual void  setConnection(OleDbConnection cn)
		{
			con = cn;
		}
		/// <summary> 设置数据库字符集<br>
		/// 输入：String charset 数据库字符集
		/// </summary>
		public virtual void  setDBCharset(System.String charset)
		{
			this.charset = charset;
		}
		/// <summary> 设置数据库类型<br>
		/// 输入：int dbType 数据集类型
		/// </summary>
		public virtual void  setDBType(int dbType)
		{
			this.dbType = dbType;
		}
		
		/// <summary> 设置数据库是否需要提交sql事务<br>
		/// 输入：boolean needTransSQLcode 数提交SQL事务
		/// </summary>
		public virtual void  setNeedTransSQLcode(bool needTransSQLcode)
		{
			this.needTransSqlcode = needTransSQLcode;
		}
		/// <summary> 返回连接对象<br>
		/// 返回：OleDbConnection 连接对象
		/// </summary>
		public virtual OleDbConnection getConnection()
		{
			return con;
		}
		/// <summary> 返回数据库字符集<br>
		/// 返回；String 数据库字符集
		/// </summary>
		public virtual System.String getDBCharset()
		{
			return charset;
		}
		/// <summary> 返回数据库类型<br>
		/// 返回：int 数据集类型
		/// </summary>
		public virtual int getDBType()
		{
			return dbType;
		}
		
		/// <summary> 设置连接对象<br>
		/// 输入：OleDbConnection cn 连接对象 ， String charset 字符集， int dbType 数据集类型，boolean needTransSQLcode 数据集是否需要提交sql事务
		/// </summary>
		public virtual void  setConnection(OleDbConnection cn, System.String charset, int dbType, bool needTransSQLcode)
		{
			con = cn;
			this.charset = charset;
			this.dbType = dbType;
			this.needTransSqlcode = needTransSQLcode;
		}
		/// <summary> 设置连接对象<br>
		/// 输入：OleDbConnection cn 连接对象， String charset 字符集，int dbType 数据集类型
		/// </summary>
		public virtual void  setConnection(OleDbConnection cn, System.String charset, int dbType)
		{
			con = cn;
			this.charset = charset;
			this.dbType = dbType;
		}
		/// <summary> 设置连接对象<br>
		/// 输入：OleDbConnection cn 连接对象， String charset 字符集
		/// </summary>
		public virtual void  setConnection(OleDbConnection cn, System.String charset)
		{
			con = cn;
			this.charset = charset;
		}
		/// <summary> 设置连接对象<br>
		/// 输入:OleDbConnection cn 连接对象，int dbType 数据集类型
		/// </summary>
		public virtual void  setConnection(OleDbConnection cn, int dbType)
		{
			con = cn;
			this.dbType = dbType;
		}
		/// <summary> 新建并保存连接对象，与之相关的字符集，是否需提交事务及数据集类型等。<br>
		/// 传入参数dsn表示连接串，值为null的话系统将其更改为空字符串。<br>
		/// 在报表运行期生成的连接对象会注册到Env中，其他未曾在报表中定义的连接第一次使用时才需这样定义，下次使用直接通过dsn引用就行了<br>
		/// 输入:String dsn 连接串，OleDbConnection cn 连接对象 ， String charset 字符集， int dbType 数据集类型，boolean needTransSQLcode 数据集是否需要提交sql事务
		/// </summary>
		public virtual void  setConnection(System.String dsn, OleDbConnection conn, System.String dbCharset, int dbType, bool needTransSQLcode)
		{
			// All four maps take the same key. Adding a dsn a second time may fail in the same way
			// for each map.
			connMap.Add(dsn, conn);
			charsetMap.Add(dsn, dbCharset);
			dbtypeMap.Add(dsn, dbType);
			// The Boolean value goes through a string round trip and comes back unchanged.
			needTransSqlcodeMap.Add(dsn, Boolean.Parse(System.Convert.ToString(needTransSQLcode)));
		}
		/// <summary> 新建并保存连接对象，与之相关的字符集，是否需提交事务及数据集类型等。<br>
		/// 传入参数dsn表示连接串，值为null的话系统将其更改为空字符串。<br>
		/// 在报表运行期生成的连接对象会注册到Env中，其他未曾在报表中定义的连接第一次使用时才需这样定义，下次使用直接通过dsn引用就行了<br>
		/// 输入:String dsn 连接串，OleDbConnection cn 连接对象 ， String charset 字符集， int dbType 数据集类型
		/// </summary>
		public virtual void  setConnection(System.String dsn, OleDbConnection conn, System.String dbCharset, int dbType)
		{
			// This overload records needTransSQLcode as false for the dsn.
			connMap.Add(dsn,conn);
			charsetMap.Add(dsn,dbCharset);
			dbtypeMap.Add(dsn,dbType);
			needTransSqlcodeMap.Add(dsn, false);
		}
		/// <summary> 通过dsn，查询对应的连接对象<br>
		/// 传入参数dsn表示连接串，如果dsn等于null或空，将返回null<br>
		/// 输入:dsn 连接串<br>
		/// 返回:OleDbConnection 连接对象
		/// </summary>
		public virtual OleDbConnection getConnection(System.String dsn)
		{
			if (dsn == null || dsn.Trim().Length == 0)
				return null;
			
			return (OleDbConnection) connMap[dsn];
		}
		/// <summary> 通过dsn，查询对应的字符集<br>
		/// 传入参数dsn表示连接串，如果dsn等于null或空，将返回null<br>
		/// 输入：dsn 连接串<br>
		/// 返回：String 字符集
		/// </summary>
		public virtual System.String getDBCharset(System.String dsn)
		{
			if (dsn == null || dsn.Trim().Length == 0)
				return null;
			
			return (System.String) charsetMap[dsn];
		}
		/// <summary> 通过dsn，查询对应的数据集类型<br>
		/// 传入参数dsn表示连接串，如果dsn等于null或空，将返回-1<br>
		/// 输入:dsn 连接串<br>
		/// 返回：int 数据集类型
		/// </summary>
		public virtual int getDBType(System.String dsn)
		{
			if (dsn == null || dsn.Trim().Length == 0)
				return - 1;
			
			// Unboxing throws if the dsn is not registered.
			return (int) dbtypeMap[dsn];
		}
		/// <summary> 通过dsn，查询sql命令是否需要事务提交<br>
		/// 输入:dsn 连接串<br>
		/// 返回：boolean 是否需要事务提交
		/// </summary>
		public virtual bool getNeedTransSQLcode(System.String dsn)
		{
			// There is no null or blank check here. An unknown dsn makes the unboxing throw.
			return (bool) needTransSqlcodeMap[dsn];
		}
		
		/// <summary> 返回是否需要提交sql事务<br>
		/// 返回：boolean 是否需要事务提交
		/// </summary>
		public virtual bool getNeedTransSQLcode()
		{
			return needTransSqlcode;
		}
		
		/// <summary> 增加宏<br>
		/// 输入：String macroName 宏名，String value 宏值
		/// </summary>
		public virtual void  putMacro(System.String macroName, System.String value_Renamed)
		{
			macroMap.Add(macroName, value_Renamed);
		}
		/// <summary> 增加宏的Map<br>
		/// </summary>
		public virtual void  putMacros(System.Collections.IDictionary macroMap)
		{
			if (macroMap == null)
				return;
			this.macroMap.putAll(macroMap);
		}
		/// <summary> 增加宏的Map<br>
		/// </summary>
		public virtual void  putMacros(ReportDefine rd)
		{
			putMacros(rd.Macros);
		}
		/// <summary> 得到宏的值<br>
		/// 输入:String macroName 宏名
		/// </summary>
		public virtual System.String getMacro(System.String macroName)
		{
			System.Object value_Renamed = macroMap[macroName];
			if (value_Renamed == null)
			{
				return null;
			}
			else
			{
				return value_Renamed.ToString();
			}
		}
		
		/// <summary> 增加一参数<br>
		/// 输入：String paramName 参数名，Object paramValue 参数值
		/// </summary>
		public virtual void  putParam(System.String paramName, System.Object paramValue)
		{
			paramMap.Add(paramName, paramValue);
		}
		
		/// <summary> 得到一参数值<br>
		/// 输入：paramName 参数名
		/// </summary>
		public virtual System.Object getParam(System.String paramName)
		{
			return paramMap[paramName];
		}
		
		/// <summary> 增加参数的Map如果为null 不作任何操作
		/// 输入:IDictionary paramsMap 参数的Map对象
		/// </summary>
		public virtual void  putParams(System.Collections.IDictionary paramsMap)
		{
			if (paramsMap == null)
				return;
			paramMap.putAll(paramsMap);
		}
		
		/// <summary> 增加数据集对象
		/// 输入:dsName 数据集名称 ds 数据集对象
		/// </summary>
		public virtual void  putDataSet(System.String name, DataSet dataset)
		{
			dataSetMap.Add(name, dataset);
		}
		
		/// <summary> 增加数据集对象的Map<br>
		/// </summary>
		public virtual void  putDataSets(System.Collections.IDictionary dsMap)
		{
			if (dsMap == null)
				return;
			dataSetMap.putAll(dsMap);
		}
		
		/// <summary> 得到一数据集<br>
		/// 输入：String name 数据集名
		/// </summary>
		public virtual DataSet getDataSet(System.String name)
		{
			System.Object value_Renamed = dataSetMap[name];
			if (value_Renamed == null)
			{
				return null;
			}
			else
			{
				return (DataSet) value_Renamed;
			}
		}
		
		/// <summary> 判断参数栈里是否存在此参数名
		/// 输入：String 参数名
		/// </summary>
		public virtual bool isParamName(System.String id)
		{
			if (this.paramMap == null)
				return false;
			return this.paramMap.Contains(id);
		}
		
		/// <summary> 判断是否存在此数据集名
		/// 输入：String 数据集名
		/// </summary>
		public virtual bool isDataSetName(System.String id)
		{
			if (this.dataSetMap == null)
				return false;
			// The name is lowercased before lookup, unlike the other maps. A null id throws.
			return this.dataSetMap.Contains(id.ToLower());
		}
	}
}
