/*
 * Loads, calculates and returns report cell sets, and offers static helpers for connections and
 * images. calc chooses a source from the string parameters given through setParameter: a cached
 * report id, a template file under reportFileHome, or the CellSet given through BeanCellSet. When
 * calculation is requested, calc admits the work through one of two monitor-guarded counters, for
 * big reports or for others, then runs calc1. calc1 and GetCellSet build an Env from the
 * definition, fill parameters and macros through putParamMacro2Env, open OleDb connections, run
 * Engine, and close any still-open connections in finally. Image file names in cells are replaced
 * by file bytes read from under the application base directory.
 */
using System;
using System.Collections.Generic;
using com.fenterel.report.utils;
using System.Collections;
using System.IO;
using com.fenterel.report.usermodel;
using System.Web;
using com.fenterel.bases.util;
using System.Data;
using com.fenterel.report.cellset;
using System.Data.OleDb;
namespace com.fenterel.report.view
{
    /// <summary> The report calculate bean.
	/// <BR>
	/// Version 4.1.1
	/// </summary>
	
	public class ReportCalculator
	{
        /// <summary>
        /// Static, so every constructor call and every getDBObject(name, app) call overwrites it
        /// for all instances.
        /// </summary>
        public static HttpContext httpContext = null; //用 getDBObject 获得连接对象时也可以返回正确的连接(web开发专用)
        /// <summary>
        /// Read from the configuration when the type is initialised; calc reloads it if it is still
        /// null.
        /// </summary>
        protected internal static System.String reportFileHome = Context.ReportConfig.ReportFileHome;
        public static System.String defaultConnectionStringName = Context.DefaultDataSourceName;

        public static System.Collections.Hashtable dbTypes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        public static System.Collections.Hashtable dbEncodes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        public static System.Collections.Hashtable sqlEncodes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        public static System.Collections.Hashtable olapDss = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// Used as the report when srcType is anything other than "file".
        /// </summary>
        private CellSet beanCs;
        private HttpContext requestContext;

        /// <summary> Creates new ReportCalculator</summary>
        public ReportCalculator(HttpContext hc)
        {
            httpContext = hc;
            requestContext = hc;
        }
        /// <summary>
        /// Guarded by BIGLOCK. With the defaults (1 running, 0 waiting) one big report runs at a
        /// time, and a second concurrent one throws at once instead of waiting.
        /// </summary>
        internal static int bigCalcCount = 0; //正在做处理的大报表线程数量
        internal static int bigWaitCount = 0; //等待处理大报表的线程数量，当超过设定的线程处理数量时要等
        internal static int bigCalcMax = 1; //大报表同时处理的线程数
        internal static int bigWaitMax = 0; //大报表允许的等待线程数
        internal static System.Object BIGLOCK = new System.Object();
        /// <summary>
        /// Guarded by LOCK; the 9999 defaults leave ordinary reports practically unthrottled.
        /// </summary>
        internal static int calcCount = 0; //正在做处理的小报表线程数量
        internal static int waitCount = 0; //等待处理小报表的线程数量，当超过设定的线程处理数量时要等
        internal static int calcMax = 9999; //小报表同时处理的线程数
        internal static int waitMax = 9999; //小报表允许的等待线程数
        internal static System.Object LOCK = new System.Object();
        /// <summary>
        /// Limits are written without taking the lock; the new value applies from the next
        /// admission check.
        /// </summary>
        public static int MaxConcurrentForBigReport
        {
            set
            {
                bigCalcMax = value; //大报表同时处理的线程数
            }
        }

        public static int MaxWaitForBigReport
        {
            set
            {
                bigWaitMax = value;//大报表允许的等待线程数
            }
        }

        public static int MaxConcurrentForReport
        {
            set
            {
                calcMax = value; //小报表同时处理的线程数
            }
        }

        public static int MaxWaitForReport
        {
            set
            {
                waitMax = value; //小报表允许的等待线程数
            }
        }

        public virtual CellSet BeanCellSet
        {
            set
            {
                beanCs = value;
            }

        }
        /// <summary>
        /// Values are held as strings; setting a name again replaces its value, and getParameter
        /// returns null for names never set.
        /// </summary>
        private System.Collections.Hashtable parameters = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary> 为报表传递参数
        /// ，参数值都按字符串传送，实际应用时会根据参数定义的数据类型自动转换成合适的类型
        /// <BR>
        /// 
        /// </summary>
        /// <param name="name">参数名称
        /// </param>
        /// <param name="value_Renamed">参数值
        /// </param>
        public virtual void  setParameter(System.String name, System.String value_Renamed)
        {
            parameters[name] = value_Renamed;
        }

        /// <summary> 取参数内容
        /// ，结果类型为字符串 <BR>
        /// 
        /// </summary>
        /// <param name="name">参数名称
        /// </param>
        /// <returns> 参数值
        /// </returns>
        public virtual string getParameter(System.String name)
        {
            return (string)parameters[name];
        }
        /// <summary>
        /// 计算报表
        /// </summary>
        /// <returns></returns>
        public virtual CellSet calc()
        {
            Stream fis = null;
            try
            {
                CellSet cs = null;
                // With a cachedId the pooled report is returned as is, with no file read and no
                // calculation.
                System.String cachedId = getParameter("cachedId");
                if (cachedId != null)
                {//先检查是否该文件已经缓存
                    cs = (CellSet)CachedReportPool.getReport(cachedId);
                    return cs;
                }

                // Missing srcType means "file"; every srcType and needCalculate comparison is
                // case-insensitive through ToUpper.
                System.String srcType = getParameter("srcType");
                if (srcType == null)
                    srcType = "file";
                System.String srcFileName = getParameter("fileName");
                if (srcType.ToUpper().Equals("file".ToUpper()))
                {
                    // Re-reads the template home when it was not available at startup; without any
                    // configuration the call fails here.
                    if (reportFileHome == null)//1.1.3新加随时获取报表模版目录
                    {
                        ReportConfigModel reportConfig = Context.ReportConfig;

                        if (reportConfig == null)
                        {
                            throw new System.Exception("没有报表配置信息！");
                        }
                        reportFileHome = reportConfig.ReportFileHome;
                    }
                    System.String fileName = reportFileHome + "/" + srcFileName;
                    //检查文件或目录是否存在
                    System.IO.FileInfo file = new System.IO.FileInfo(reportFileHome);
                    // Opens only when the home exists, the home is not "/", and the joined path
                    // resolves inside it, so a name like "../x" is refused. Any error while
                    // opening leaves fis null and ends in the not-found exception below.
                    if (System.IO.File.Exists(file.FullName) || System.IO.Directory.Exists(file.FullName))
                    {
                        if (!reportFileHome.Equals("/"))
                        {
                            try
                            {
                                if (isUnderFolder(reportFileHome, fileName))
                                    fis = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            }
                            catch (System.Exception ex)
                            { }
                        }
                    }
                    if (fis == null)
                    {
                        throw new System.Exception("报表文件" + fileName + "不存在");
                    }
                    // The stream stays open until the outer finally closes it.
                    cs = new CellSetReader(fis).read();
                }
                else
                {
                    // For "reportBean" images are inlined first; any other non-file srcType takes
                    // beanCs unchanged.
                    cs = beanCs;
                    if (srcType.ToUpper().Equals("reportBean".ToUpper()))
                        processImageFile(cs);
                }

                System.String needCalc = getParameter("needCalculate");

                // Calculation runs when needCalculate is absent or "yes"; reportBean sources are
                // never calculated here, whatever the flag.
                if (needCalc == null || needCalc.ToUpper().Equals("yes".ToUpper()))
                {
                    if (!srcType.ToUpper().Equals("reportBean".ToUpper()))
                    {
                        ReportDefine define = new ReportDefine(cs);
                        // Admission: under BIGLOCK the thread waits while all slots are busy, and
                        // throws if the waiting count has reached its limit. Example with max 1
                        // and wait max 2: the first runs, the next two wait, the fourth throws.
                        if (define.BigReport)
                        {
                            System.Threading.Monitor.Enter(BIGLOCK);
                            try
                            {
                                //大报表独占资源，bigCalcCount==0表示内存中没有正在做计算的大报表报，最多bigWaitMax个线程等待处理
                                while (bigCalcCount >= bigCalcMax)
                                {
                                    if (bigWaitCount >= bigWaitMax)
                                        throw new System.SystemException("大报表计算等待线程超出设定值: " + bigWaitMax);
                                    bigWaitCount++;
                                    try
                                    {
                                        // Wait releases BIGLOCK and takes it back on wake; the
                                        // loop rechecks because Pulse wakes one waiter and another
                                        // thread may have taken the slot first.
                                        System.Threading.Monitor.Wait(BIGLOCK);
                                    }
                                    catch (System.Threading.ThreadInterruptedException e)
                                    {
                                    }
                                    // Runs after every wake, including an interrupted one, so the
                                    // waiting count stays balanced.
                                    bigWaitCount--;
                                }
                                bigCalcCount++;
                            }
                            finally { System.Threading.Monitor.Exit(BIGLOCK); }
                            // The slot is held only while calc1 runs; the finally releases it and
                            // wakes one waiter even when calc1 throws.
                            try
                            {
                                cs = calc1(define);
                            }
                            finally
                            {
                                System.Threading.Monitor.Enter(BIGLOCK);
                                try { bigCalcCount--; System.Threading.Monitor.Pulse(BIGLOCK); }
                                finally { System.Threading.Monitor.Exit(BIGLOCK); }
                            }
                        }
                        else
                        {
                            // Same admission protocol for ordinary reports, with LOCK and its own
                            // counters.
                            System.Threading.Monitor.Enter(LOCK);
                            try
                            {
                                while (calcCount >= calcMax)
                                {
                                    if (waitCount >= waitMax)
                                        throw new System.SystemException("报表计算等待线程超出设定值: " + waitMax);
                                    waitCount++;
                                    try
                                    {
                                        System.Threading.Monitor.Wait(LOCK);
                                    }
                                    catch (System.Threading.ThreadInterruptedException e)
                                    {
                                    }
                                    waitCount--;
                                }
                                calcCount++;
                            }
                            finally { System.Threading.Monitor.Exit(LOCK); }
                            try
                            {
                                cs = calc1(define);
                            }
                            finally
                            {
                                System.Threading.Monitor.Enter(LOCK);
                                try { calcCount--; System.Threading.Monitor.Pulse(LOCK); }
                                finally { System.Threading.Monitor.Exit(LOCK); }
                            }
                        }
                    }
                }
                return cs;
            }
            finally
            {

                // Closes the template stream on every exit path, including the cached-id return
                // and thrown errors.
                if (fis != null)
                {
                    fis.Close();
                }
            }
        }
        /// <summary> 实际运行报表的过程
        /// <BR>
        /// 
        /// </summary>
        /// <param name="define">要计算的报表定义
        /// </param>
        /// <returns> com.fenterel.report.cellset.CellSet, 运算完成的主报表的计算结果
        /// </returns>
        private CellSet calc1(ReportDefine define)
        {
            // Kept outside the try so the finally can close every connection opened before a
            // failure.
            OleDbConnection[] conns = null;
            try
            {
                Env env = new Env(define);
                env.HttpContext = requestContext;
                env.MainDir = reportFileHome;
                // A reportParamsId must still be in ParamsPool, otherwise the calculation fails;
                // without an id, putParamMacro2Env gets null and falls back to the definition's
                // defaults.
                System.String reportParamsId = getParameter("reportParamsId");
                System.Collections.Hashtable params_Renamed = null;
                if (reportParamsId != null)
                {
                    params_Renamed = ParamsPool.getParams(reportParamsId);
                    if (params_Renamed == null)
                    {
                        throw new System.Exception("缓存的报表参数或报表宏因超时已被清除，请重新输入参数及宏!");
                    }
                }

                putParamMacro2Env(define, params_Renamed, env);



                //组数据库链接
                System.Collections.IDictionaryEnumerator iter_ds;
                System.Collections.ArrayList ds_keys;
                try
                {
                    // Collects every non-blank database name in the configuration and opens each
                    // one, whether or not the report uses it; any failure aborts with a
                    // ReportError.
                    iter_ds = Context.ReportConfig.DataBaseConfigs.GetEnumerator();
                    ds_keys = new System.Collections.ArrayList(); //所有的数据库名
                    while (iter_ds.MoveNext())
                    {
                        System.String dbName = iter_ds.Key.ToString();
                        if (dbName != null && !"".Equals(dbName.Trim()))
                        {
                            ds_keys.Add(dbName);
                        }
                    }
                    // One extra slot at the end for the default connection.
                    conns = new OleDbConnection[ds_keys.Count + 1];
                    for (int i = 0; i < ds_keys.Count; i++)
                    {
                        System.String dataSourceName = (System.String)ds_keys[i];
                        DataBaseConfig dbc = Context.ReportConfig.getDataBaseConfig(dataSourceName);
                        // A name without a config entry gets a default DataBaseConfig for its
                        // encode and type settings.
                        if (dbc == null)
                            dbc = new DataBaseConfig();
                        conns[i] = ReportCalculator.getConnectionFromCfg(dataSourceName);
                        env.setConnection(dataSourceName, conns[i], dbc.Encode, DBTypes.getDBType(dbc.DbType), dbc.SqlEncode);//
                    }
                    //此处代码用于数据集写在reportDefine直接指定数据源的情形
                    int reportConDfnCount = define.DataSetConfigs.dsnCount;
                    // The default connection is registered through the unnamed overload whenever
                    // its name is non-blank, even if the same database was already opened under
                    // its own name.
                    if (!String.IsNullOrEmpty(defaultConnectionStringName) && defaultConnectionStringName.Trim().Length > 0)
                    {
                        DataBaseConfig dbc = Context.ReportConfig.getDataBaseConfig(defaultConnectionStringName);
                        if (dbc == null)
                        {
                            dbc = new DataBaseConfig();
                        }
                        conns[ds_keys.Count] = ReportCalculator.getConnectionFromCfg(defaultConnectionStringName);
                        env.setConnection(conns[ds_keys.Count], dbc.Encode, DBTypes.getDBType(dbc.DbType), dbc.SqlEncode);
                    }
                }
                catch (System.Exception e)
                {
                    throw new ReportError("至少有一个数据库连接异常,reportConfig.xml中配置的每个数据库都必须有效:" + e.Message, e);
                }
                // The engine fills the result; picture file names in it are then replaced by file
                // bytes.
                Engine engine = new Engine(env);
                Report report = engine.calc();
                CellSet resultCS = report.CellSet;
                processImageFile(resultCS);
                return resultCS;

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Only open connections are closed; empty slots, such as an unused default slot,
                // are skipped.
                if (conns != null)
                {
                    for (int i = 0; i < conns.Length; i++)
                    {
                        if (conns[i] != null)
                        {
                            if (conns[i].State == System.Data.ConnectionState.Open)
                                conns[i].Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The stream is disposed once calculation ends; this path skips calc's source checks and
        /// concurrency counters.
        /// </summary>
        public CellSet GetCellSet(string FileName)
        {
            using (System.IO.Stream fis = new System.IO.FileStream(FileName, FileMode.Open, System.IO.FileAccess.Read))
            {
                return this.GetCellSet(fis);
            }

        }
        /// <summary>
        /// Unlike calc1, connections are opened only for data source names the definition's data
        /// sets use, the default only when some data set has none, and the result gets no image
        /// processing.
        /// </summary>
        public CellSet GetCellSet(Stream fileStream)
        {
            OleDbConnection[] conns = null;
            try
            {
                //组报表定义、计算环境
                ReportDefine define = new ReportDefine(fileStream);
                Env env = new Env(define);
                env.HttpContext = requestContext;
                env.MainDir = reportFileHome;
                System.String reportParamsId = getParameter("reportParamsId");
                System.Collections.Hashtable params_Renamed = null;
                if (reportParamsId != null)
                {
                    params_Renamed = ParamsPool.getParams(reportParamsId);
                    if (params_Renamed == null)
                    {
                        throw new System.Exception("缓存的报表参数或报表宏因超时已被清除，请重新输入参数及宏!");
                    }
                }

                putParamMacro2Env(define, params_Renamed, env);
                //组数据库链接
                try
                {
                    // Blank names are skipped, so data sets without a source are covered by the
                    // default connection below.
                    String[] lists = define.DataSetConfigs.DataSourceNames;

                    System.Collections.ArrayList DataSourceUsed = new System.Collections.ArrayList();//为所有的数据集设计的数据源
                    for (int i = 0; i < lists.Length; i++)
                    {
                        System.String dataSourceName = lists[i];
                        if (dataSourceName != null && !"".Equals(dataSourceName.Trim()))
                        {
                            DataSourceUsed.Add(dataSourceName);
                        }
                    }
                    conns = new OleDbConnection[DataSourceUsed.Count + 1];
                    for (int i = 0; i < DataSourceUsed.Count; i++)
                    {
                        System.String dataSourceName = (System.String)DataSourceUsed[i];
                        DataBaseConfig dbc = Context.ReportConfig.getDataBaseConfig(dataSourceName);
                        if (dbc == null)
                            dbc = new DataBaseConfig();
                        conns[i] = ReportCalculator.getConnectionFromCfg(dataSourceName);
                        env.setConnection(dataSourceName, conns[i], dbc.Encode, DBTypes.getDBType(dbc.DbType), dbc.SqlEncode);//
                    }
                    //此处代码用于数据集写在reportDefine直接指定数据源的情形
                    int reportConDfnCount = define.DataSetConfigs.dsnCount;
                    // Example: three data sets but two named sources means the default connection
                    // is opened into slot 2.
                    if (reportConDfnCount > DataSourceUsed.Count)//如果报表设计的时候有数据集没有设置数据源 那么需要使用默认的数据源
                    {
                        if (!String.IsNullOrEmpty(defaultConnectionStringName) && defaultConnectionStringName.Trim().Length > 0)
                        {
                            DataBaseConfig dbc = Context.ReportConfig.getDataBaseConfig(defaultConnectionStringName);
                            if (dbc == null)
                            {
                                dbc = new DataBaseConfig();
                            }
                            conns[DataSourceUsed.Count] = ReportCalculator.getConnectionFromCfg(defaultConnectionStringName);
                            env.setConnection(conns[DataSourceUsed.Count], dbc.Encode, DBTypes.getDBType(dbc.DbType), dbc.SqlEncode);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    throw new ReportError("数据库连接异常:" + e.Message, e);
                }
                Engine engine = new Engine(env);
                Report report = engine.calc();
                CellSet resultCS = report.CellSet;
                return resultCS;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (conns != null)
                {
                    for (int i = 0; i < conns.Length; i++)
                    {
                        if (conns[i] != null)
                        {
                            if (conns[i].State == System.Data.ConnectionState.Open)
                                conns[i].Close();
                        }
                    }
                }
            }
        }
        /// <summary> 预处理报表中的图片数据, 如果图片数据是文件名则自动把文件读入并替换文件名数据
        /// <BR>
        /// 
        /// </summary>
        /// <param name="cs"></param>
        public static void  processImageFile(CellSet cs)
        {
            // Cell (0,0) PIC_FILE carries a report-level picture; a non-blank string there is
            // taken as a file name and replaced with the file's bytes.
            Object tmpImgFile = cs.getPropertyValue(0, 0, (System.Int16)CellProperty.PIC_FILE);
            if (tmpImgFile != null && tmpImgFile is System.String && tmpImgFile.ToString().Trim().Length > 0)
            {
                sbyte[] picData = getFileBytes(tmpImgFile.ToString().Trim());
                if(picData!=null)
                cs.setPropertyValue(0, 0, (System.Int16)CellProperty.PIC_FILE, picData);
            }
            // Row and column 0 are skipped. In cells whose display type is CDT_PIC_FILE, the
            // display text is taken as a file name and replaced with its bytes; a file that can't
            // be read leaves the name in place.
            for (int i = 1; i < cs.Row; i++)
            {
                for (int j = 1; j < cs.Column; j++)
                {
                    tmpImgFile = cs.getPropertyValue(i, j, (System.Int16)CellProperty.CELL_DISPLAY_TYPE);
                    if (tmpImgFile != null && (System.Int32)tmpImgFile == (System.Int32)CellPropertyDefine.CDT_PIC_FILE)
                    {
                        tmpImgFile = cs.getPropertyValue(i, j, (System.Int16)CellProperty.CELL_DISPLAY_INFOR_TEXT);
                        if (tmpImgFile != null && tmpImgFile is System.String && tmpImgFile.ToString().Trim().Length > 0)
                        {
                            System.String sss = tmpImgFile.ToString().Trim();
                            sbyte[] picData = getFileBytes(sss);
                            if(picData==null)
                                continue;
                            cs.setPropertyValue(i, j, (System.Int16)CellProperty.CELL_DISPLAY_INFOR_TEXT, picData);
                        }
                    }
                }
            }
        }
        /// <summary>
		/// Gets the file's bytes.
		/// <BR>
		/// 取文件内容
		/// 
		/// </summary>
		/// <param name="picFile">file's name, relative to the application root.
		/// </param>
		/// <returns> the file's bytes, or null
		/// </returns>
        private static sbyte[] getFileBytes(System.String picFile)
        {
            // Names containing ':' (drive letters, URI schemes) are refused; others are appended
            // directly to the application base directory.
            if (picFile.IndexOf(":") >= 0)
                return null;

            System.String webRoot= System.AppDomain.CurrentDomain.BaseDirectory;//40支持
            picFile = webRoot + picFile;

            // A path that resolves outside the base directory or doesn't exist is logged and gives
            // null; callers then keep the original name.
            if (!isUnderFolder(webRoot, picFile) || !System.IO.File.Exists(picFile))
            {
                Logger.info("相对于应用根目录的图片文件\"" + picFile + "\"不存在！");
                return null;
            }
            using (System.IO.Stream stream = new System.IO.FileStream(picFile, FileMode.Open, System.IO.FileAccess.Read))
            {
                sbyte[] data = PagerUtils.getStreamBytes(stream);
                return data;
            }
        }

        private static bool isUnderFolder(System.String baseDir, System.String path)
        {
            try
            {
                // Full path of the base with exactly one trailing separator, so "C:\app" doesn't
                // match "C:\app2\x"; the prefix test ignores case, and any path error counts as
                // outside.
                System.String basePath = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                System.String fullPath = System.IO.Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary> To get a connection for a connection name.
        /// 
        /// </summary>
        /// <param name="connectionStringName">the name of the connection string to obtain connection.
        /// </param>
        /// <returns> the opened connection for the specified name.
        /// </returns>
        /// <seealso cref="com.fenterel.report.usermodel.Context">
        /// </seealso>
        public static OleDbConnection getConnectionFromCfg(System.String connectionStringName)
        {
            // Resolves the connection string by name; an empty string throws. The caller receives
            // an opened connection and must close it.
            System.String url = OleConnectionStrings.getConnectionString(connectionStringName);
            OleDbConnection conn = null;
            try
            {
                if (String.IsNullOrEmpty(url))
                {
                    throw new System.Exception(connectionStringName + "对应数据库连接不能配置为空!");
                }
                conn = new OleDbConnection(url);
                conn.Open();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return conn;
        }

        /// <summary> 根据数据源名称获取数据源对象
        /// ，如果dsName为null或"",使用默认数据源defaultDataSource
        /// </summary>
        /// <param name="dsName">数据源名称
        /// </param>
        /// <returns> com.fenterel.report.view.DBObject, 数据源对象
        /// </returns>
        public static DBObject getDBObject(System.String dsName)
        {
            // A non-blank, trimmed name wins; otherwise the default name is used, and with no
            // default the call fails. Every failure is rethrown as a plain Exception whose message
            // includes the original stack trace text.
            try
            {
                if (dsName != null && dsName.Trim().Length > 0)
                {
                    OleDbConnection conn2 = getConnectionFromCfg(dsName.Trim());
                    DataBaseConfig config = Context.ReportConfig.getDataBaseConfig(dsName.Trim());
                    if (config == null)
                        config = new DataBaseConfig();
                    return new DBObject(conn2, DBTypes.getDBType(config.DbType), config.Encode, config.SqlEncode);
                }
                else if (defaultConnectionStringName != null)
                {
                    OleDbConnection conn2 = getConnectionFromCfg(defaultConnectionStringName);
                    DataBaseConfig config = Context.ReportConfig.getDataBaseConfig(defaultConnectionStringName);
                    if (config == null)
                        config = new DataBaseConfig();
                    return new DBObject(conn2, DBTypes.getDBType(config.DbType), config.Encode, config.SqlEncode);
                }
                else
                    throw new System.Exception("没有找到'" + dsName + "'对应得数据库配置！");
            }
            catch (System.Exception e)
            {
                throw new System.Exception("没有找到'" + dsName + "'对应得数据库配置！" + e.StackTrace);
            }
        }

        /// <summary> 添加名为dsName的数据源
        /// <BR>
        /// 
        /// </summary>
        /// <param name="dsName">getDBObject方法中通过此名得到数据源
        /// </param>
        /// <param name="app">System.Web.HttpContext对象
        /// </param>
        public static DBObject getDBObject(System.String dsName, HttpContext app)
        {
            // Sets the shared static context for all instances before delegating.
            httpContext = app;
            return ReportCalculator.getDBObject(dsName);
        }

        /// <summary> 把报表参数与报表宏放入计算环境中
        /// 
        /// </summary>
        /// <param name="define">报表对象
        /// </param>
        /// <param name="params_Renamed">报表参数和宏都放在此参数中，优先使用该参数
        /// </param>
        /// <param name="env">计算环境
        /// </param>
        public static void  putParamMacro2Env(ReportDefine define, System.Collections.Hashtable params_Renamed, Env env)
        {
            // Each argument's value comes from params by enName, else from its non-blank default,
            // else null. It is then converted by the numeric type code in arg.type, and a
            // conversion failure reports the argument's chName. A non-numeric type code fails in
            // Int32.Parse before that try.
            Arguments args = define.Arguments;
            if (args.size() > 0)
            {
                int size = args.size();
                for (int i = 0; i < size; i++)
                {
                    Argument arg = args.get_Renamed(i);
                    System.String value_Renamed = null;
                    if (params_Renamed != null)
                    {
                        value_Renamed = (System.String)params_Renamed[arg.enName];
                    }
                    if (value_Renamed == null)
                    {
                        if (arg.value_Renamed != null && arg.value_Renamed.Trim().Length > 0)
                        {
                            value_Renamed = arg.value_Renamed;
                        }
                    }
                    int type = System.Int32.Parse(arg.type);
                    System.Object properValue = null;
                    try
                    {
                        properValue = ArgumentDataType.getProperData(type, value_Renamed);
                    }
                    catch (System.Exception e)
                    {
                        throw new System.Exception("参数\"" + arg.chName + "\"的值" + value_Renamed + "与其类型不匹配!");
                    }
                    env.putParam(arg.enName, properValue);
                }
            }

            // Macro keys are lowercased; params under the lowercased key override the definition's
            // value, which is also looked up with the lowercased key.
            NStringMap macros = define.Macros;
            if (macros != null && macros.Count > 0)
            {
                System.Collections.IEnumerator iter = macros.GetEnumerator();
                while (iter.MoveNext())
                {
                    System.String key = ((System.Collections.DictionaryEntry)iter.Current).Key.ToString().ToLower();
                    System.String value_Renamed = null;
                    if (params_Renamed != null)
                    {
                        value_Renamed = (System.String)params_Renamed[key];
                    }
                    if (value_Renamed == null)
                    {
                        value_Renamed = (System.String)macros[key];
                    }
                    env.putMacro(key, value_Renamed);
                }
            }
        }
	}
}
