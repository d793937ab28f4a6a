/*
 * Saves edited report data back to the databases. The constructor rebuilds the report's cell set,
 * either from a cache id or by recalculating from a file name, and wraps it in an Env. save() then
 * collects every data source named by the cell set's update settings and opens a connection for
 * each with auto-commit turned off. It runs the optional InputProcessor and hands the updates, the
 * parsed data and the flags to a DataSaver. Every connection it opened is closed in a finally
 * block, whatever the outcome. The property setters must be called before save(), because save
 * only reads the fields.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.usermodel;
using com.fenterel.report.view;
using com.fenterel.report.utils;

namespace com.fenterel.report.input
{
	/// <summary>
	/// One instance serves one save request; the cell set, Env and connections are built per
	/// instance and are not shared.
	/// </summary>
	public class WebDataSaver
	{
		private SegmentSet data;
		private SegmentSet originData;
		private CellSet cellSet;
		private Env env;
		private InputProcessor processor;
		private bool saveDataByProcessor;
		private System.Web.HttpContext httpContext;

		public virtual bool SaveDataByProcessor
		{
			set
			{
				saveDataByProcessor = value;
			}
			
		}

		public virtual System.String Data
		{
			set
			{
				// The raw string is split into segments on ';' by SegmentSet. The same format is
				// used for OriginData and for the constructor's params string.
				data = new SegmentSet((System.String) value, true, ';');
			}
			
		}

		public virtual System.String OriginData
		{
			set
			{
				originData = new SegmentSet((System.String) value, true, ';');
			}
			
		}

		public virtual bool KeyRepeatError
		{
			set
			{
				keyRepeatError = value;
			}
			
		}
		/// <summary>
		/// Defaults to false and is only passed through to DataSaver.
		/// </summary>
		private bool keyRepeatError = false;
		
		/// <summary>
		/// The cached cell set is tried first. If cachedId is null, or the calculation returns
		/// null, a second calculator recomputes the report from fileName and srcType. Any params
		/// are parsed and stored in ParamsPool under a freshly created id, and only that id is
		/// passed on.
		/// </summary>
		public WebDataSaver(System.String cachedId, System.String fileName, System.String srcType, System.String params_Renamed, InputProcessor processor, System.Web.HttpContext httpContext)
		{
			this.httpContext = httpContext;
			this.processor = processor;
			cellSet = null;
			ReportCalculator calculator = new ReportCalculator(httpContext);
			if (cachedId != null)
			{
				calculator.setParameter("cachedId", cachedId);
				cellSet = calculator.calc();
			}
			if (cellSet == null)
			{
				calculator = new ReportCalculator(httpContext);
				calculator.setParameter("fileName", fileName);
				calculator.setParameter("srcType", srcType);
				if (params_Renamed != null)
				{
					SegmentSet ss = new SegmentSet((System.String) params_Renamed, true, ';');
					Hashtable map = (Hashtable) Hashtable.Synchronized(new Hashtable());
					CollectionsUtils.HashTableAddAll(map,ss.toMap());
					System.String id = ParamsPool.createParamsId();
					ParamsPool.put(id, map);
					calculator.setParameter("reportParamsId", id);
				}
				try
				{
					cellSet = calculator.calc();
				}
				catch (LicenseException e)
				{
					// A LicenseException is rethrown as a plain Exception that keeps only the
					// message text.
					throw new System.Exception(e.Message);
				}
			}

			// The processor receives the cell set before property references are resolved and
			// before the Env is built from it.
			if (processor != null) processor.CellSet = cellSet;
			InputUtils.resolvePropertyRef(cellSet, 4801, 4802, "更新设置引用");
			env = new Env(new ReportDefine(cellSet));
		}
		
		public virtual void save()
		{
			ArrayList updates = InputUtils.getUpdates(cellSet);
			//检查多数据源
			ArrayList dss = new ArrayList();
			int i = 0;
			UpdateProp up;
			int j;
			// Builds one entry per update slot in each UpdateProp, so the same data source name
			// can appear several times. Every entry later gets its own connection slot in cons.
			while (i < updates.Count)
			{
				up = (UpdateProp)updates[i];
				for (j = 0; j < up.UpdateCount; j++)
				{
					dss.Add(up.getDataSource(j));
				}
				i++;
			}
			 
			// cons is indexed in parallel with dss. An entry stays null when its name is blank,
			// which the finally block relies on to skip it.
			OleDbConnection defaultConnection = null;
			OleDbConnection[] cons = new OleDbConnection[dss.Count];
			DBObject dbo;
			try
			{
				try
				{
					// Fetches the default data source, passing a null name. Any failure here is
					// swallowed, so saving continues without a default connection.
					dbo = ReportCalculator.getDBObject(null);
					if (dbo != null)
                    {
						defaultConnection = dbo.Connection; //（可能抛异常）
						SupportClass.TransactionManager.manager.SetAutoCommit(defaultConnection, false);
						env.setConnection(defaultConnection, dbo.DbEncode, dbo.DbType, dbo.SqlEncode);
					}
				}
				catch (System.Exception e) 
				{
				}
				
				// Caches a DBObject per name, so a repeated name reuses the same DBObject;
				// dbo.Connection is still read again for each index.
				Hashtable map = (Hashtable) Hashtable.Synchronized(new Hashtable());
				for (i = 0; i < dss.Count; i++)
				{
					System.String dataSourceName = (System.String) dss[i];
					// Null or whitespace-only names are skipped and do not cause an error.
					if (dataSourceName == null || dataSourceName.Trim().Length == 0)
						continue;
					try
					{
						dbo = (DBObject) map[dataSourceName];
						if (dbo == null)
						{
							dbo = ReportCalculator.getDBObject(dataSourceName);//根据连接名称，转换成DBObject，（可能抛异常）
							map[dataSourceName] = dbo;
						}
						OleDbConnection conn = dbo.Connection; //（可能抛异常）
						SupportClass.TransactionManager.manager.SetAutoCommit(conn, false);
						cons[i] = conn;
						env.setConnection(dataSourceName, conn, dbo.DbEncode, dbo.DbType, dbo.SqlEncode);
					}
					catch (System.Exception ex)
					{
						// Any lookup or connection failure stops the whole save and is wrapped in
						// a ReportError. Connections opened so far are still closed by the finally
						// block.
						throw new com.fenterel.bases.util.ReportError("数据库连接异常:" + ex.Message, ex);
					}
				}

				if (processor != null)
				{
					processor.setContext(httpContext, env, data);
					// When processing fails with an empty message, save returns silently and
					// writes nothing. A non-empty message is thrown instead. In both cases the
					// finally block closes the connections.
					if (!processor.process())
					{
						System.String msg = processor.getErrorMsg();
						if (msg == null || msg.Trim().Length == 0)
						{//兼容以前的方式
							return ;
						}
						else
						{
							throw new System.Exception(msg);
						}
					}
					// The updates are re-read from the cell set after processing, so the saver
					// works from the cell set's state at that point.
					updates = InputUtils.getUpdates(cellSet);
				}
				DataSaver saver = new DataSaver(updates, env);
				if (processor != null)
				{
					saver.Processor = (InputProcessor) processor;
				}

				// The flags and parsed segments are copied onto the saver just before save();
				// without these calls it would run with its own defaults.
				saver.SaveDataByProcessor = saveDataByProcessor;
				saver.Data = data;
				saver.OriginData = originData;
				saver.KeyRepeatError = keyRepeatError;
				saver.save();
			}
			finally
			{
				// Each close sits in its own try, so one failing close does not stop the remaining
				// connections from being closed. Connections that are already closed are skipped.
				try
				{
					if (defaultConnection != null && defaultConnection.State != System.Data.ConnectionState.Closed)
					    SupportClass.TransactionManager.manager.Close(defaultConnection);
				}
				catch (System.Exception ex)
				{
				}
				
				for (i = 0; i < cons.Length; i++)
				{
					try
					{
						if (cons[i] != null && cons[i].State != System.Data.ConnectionState.Closed)
                            SupportClass.TransactionManager.manager.Close(cons[i]);
					}
					catch (System.Exception ex)
					{
					}
				}
			}
		}
		
		/// <summary>
		/// Looks up a named connection string and opens a new OleDbConnection for it. A null or
		/// empty string raises an exception whose message names the entry.
		/// </summary>
		private OleDbConnection getConnectionFromCfg(System.String connectionStringName)
		{
			String connectionString = OleConnectionStrings.getConnectionString(connectionStringName);
			OleDbConnection conn = null;

			try
			{
				if (connectionString == null || "".Equals(connectionString))
				{
					throw new System.Exception(connectionStringName + "对应数据库连接不能配置为空!");
				}

				//用标准API
				conn = new OleDbConnection(connectionString);
				conn.Open();
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
			return conn;
		}
	}
}
