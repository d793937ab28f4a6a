/*
 * Writes values entered in a report back to database tables. For each table, an UpdateProp names
 * the key columns and update columns together with the cells that hold their values. save reads
 * the cell text from Data and the earlier key values from OriginData, counts matching rows to
 * choose between INSERT and UPDATE, and builds the SQL text. It then runs the statement, hands it
 * to the InputProcessor, or both. Data and OriginData must be set before save. Every connection
 * used has auto-commit switched off; all are committed together at the end, or rolled back
 * together on any exception.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.usermodel;
using com.fenterel.report.util;
using com.fenterel.report.view;
using System.Collections;
using System.Data.OleDb;
using System.Text;
using System.Data;
namespace com.fenterel.report.input
{    
	/// <summary>
	/// One instance carries the cell data, settings and environment for a save. The commands it
	/// creates are disposed when save ends.
	/// </summary>
	public class DataSaver
	{
		/// <summary> 
		/// 设置当前报表数据集
		/// </summary>
		virtual public SegmentSet Data
		{
			set
			{
				this.data = value;
			}
			
		}
		
		/// <summary> 
		/// 设置当前报表的原始数据集
		/// </summary>
		virtual public SegmentSet OriginData
		{
			set
			{
				this.originData = value;
			}
			
		}
		
		/// <summary> 
		/// 设置数据录入处理器
		/// </summary>
		virtual public InputProcessor Processor
		{
			set
			{
				this.processor = value;
			}
			
		}
		
		/// <summary> 
		/// 根据数据录入处理器的指令操作数据库
		/// </summary>
		virtual public bool SaveDataByProcessor
		{
			// When true, save builds each statement but does not execute it; the SQL is only
			// passed to the processor, if one is set.
			set
			{
				this.saveDataByProcessor = value;
			}
		}
		
		/// <summary> 
		/// 当调整后的关键字值重复时，是否插入新记录,默认值false 
		/// </summary>
		virtual public bool KeyRepeatError
		{
			// When true, a table whose key cells have no original value is written with INSERT,
			// even if a row with the same key already exists.
			set
			{
				this.keyRepeatError = value;
			}
		}
		
		private SegmentSet data;
		private SegmentSet originData;
		
		private System.Collections.ArrayList updates;
		
		private Env env;
		
		private InputProcessor processor;
		
		private bool saveDataByProcessor = false;
		
		private bool keyRepeatError = false;
		
		/// <summary> 
		///参数依次为数据录入更新设置列表、环境
		/// </summary>
		public DataSaver(System.Collections.ArrayList updates, Env env)
		{
			this.updates = updates;
			this.env = env;
		}
		
		/// <summary> 
		/// 保存数据集到数据库
		/// </summary>
		///<exception cref="Exception">保存数据集发生异常
		/// </exception>
		public virtual void  save()
		{
			// Holds one command per data source, keyed by the trimmed data source name, or by
			// "__Default_stmt__" for the default connection. Each command is reused across all
			// UpdateProps and tables and disposed in the finally block.
			Hashtable stmtMap = Hashtable.Synchronized(new System.Collections.Hashtable());
			try
			{
				for (int updateIndex = 0; updateIndex < updates.Count; updateIndex++)
				{
					UpdateProp upd = (UpdateProp) updates[updateIndex];
					for (int tableIndex = 0; tableIndex < upd.UpdateCount; tableIndex++)
					{
						System.String tbl = upd.getTableName(tableIndex);
						// Key and update definitions are comma lists of cell names. Each pair of
						// lists must be non-empty and of equal length; otherwise save throws and
						// every connection is rolled back.
						System.Collections.ArrayList keyCols = toList(upd.getKeyCol(tableIndex));
						System.Collections.ArrayList keyValues = toList(upd.getKeyValue(tableIndex));
						if (keyCols.Count == 0)
						{
							throw new System.Exception(upd.ToString() + "中没有指定关键字段! ");
						}
						
						if (keyCols.Count != keyValues.Count)
						{
							throw new System.Exception(upd.getKeyCol(tableIndex) + "与" + upd.getKeyValue(tableIndex) + "个数不等！");
						}
						
						System.Collections.ArrayList updCols = toList(upd.getUpdateCol(tableIndex));
						if (updCols.Count == 0)
						{
							throw new System.Exception(upd.ToString() + "中没有指定可更新字段! ");
						}
						
						System.Collections.ArrayList updValues = toList(upd.getUpdateValue(tableIndex));
						if (updCols.Count != updValues.Count)
						{
							throw new System.Exception(upd.getUpdateCol(tableIndex) + "与" + upd.getUpdateValue(tableIndex) + "个数不等！");
						}
						
						System.String dataSource = upd.getDataSource(tableIndex);
						System.Data.OleDb.OleDbConnection con = null;
						System.Data.OleDb.OleDbCommand stmt = null;
						int dbType;
						System.String dbCharset;
						bool needTransSQLcode = false;
						
						//没有数据源
						if (dataSource == null || dataSource.Trim().Length == 0)
						{
							// An empty data source name means the environment's default
							// connection, with its database type, charset and transcoding flag.
							con = env.getConnection();
							//得到默认连接
							if (con == null)
								throw new System.Exception("应用中缺省数据库连接失败！");
							stmt = (System.Data.OleDb.OleDbCommand) stmtMap["__Default_stmt__"];
							if (stmt == null)
							{
								stmt = SupportClass.TransactionManager.manager.CreateStatement(con);
								stmtMap["__Default_stmt__"] = stmt;
							}
							dbType = env.getDBType();
							dbCharset = env.getDBCharset();
							needTransSQLcode = env.getNeedTransSQLcode();
						}
						else
						{
							dataSource = dataSource.Trim();
							con = env.getConnection(dataSource);
							if (con == null)
								throw new System.Exception("数据源" + dataSource + "连接失败！");
							stmt = (System.Data.OleDb.OleDbCommand) stmtMap[dataSource];
							if (stmt == null)
							{
								stmt = SupportClass.TransactionManager.manager.CreateStatement(con);
								stmtMap[dataSource] = stmt;
							}
							dbType = env.getDBType(dataSource);
							dbCharset = env.getDBCharset(dataSource);
							needTransSQLcode = env.getNeedTransSQLcode(dataSource);
						}
						
						//SQLError发生时，回滚该表名与数据源的设置
						SupportClass.TransactionManager.manager.SetAutoCommit(con, false);
						
						bool ignore = false;
						
						// Column types are read from the database so that DataTypes.getDBConst can
						// write each value as a literal of the matching type.
						int[] keyColTypes = getColTypes(con, tbl, keyCols);
						System.String condi = "select count(*) from " + tbl + " where ";
						System.String updCondi = "";
						
						bool hasOriginalKeyValue = false;
						// Builds the WHERE clause from the original key values, so a row still
						// matches after its key has been edited. For example, keys ID and NAME
						// give "ID = x and NAME = y", with each value formatted by getDBConst.
						for (int keyIndex = 0; keyIndex < keyCols.Count; keyIndex++)
						{
							System.String keyCol = (System.String) keyCols[keyIndex];
							
							System.String keyValue = getCellData((System.String) keyValues[keyIndex]);
							// A blank current key value skips this table entry entirely, logging
							// it at debug level, without failing the save.
							if (keyValue == null || keyValue.Trim().Length == 0)
							{
								com.fenterel.bases.util.Logger.debug("没有为关键字段" + keyCol + "输入值，更新设置" + upd.getUpdate(tableIndex) + "被忽略！");
								ignore = true;
								break;
							}
							
							System.String keyOriginValue = getCellOriginData((System.String) keyValues[keyIndex]);
							// When there is no original value, the current value is used instead
							// and hasOriginalKeyValue is set; that flag feeds the KeyRepeatError
							// rule below.
							if (keyOriginValue == null || keyOriginValue.Trim().Length == 0)
							{
								hasOriginalKeyValue = true;
								keyOriginValue = keyValue;
							}
							
							updCondi = updCondi + keyCol + " = " + DataTypes.getDBConst(dbType, keyOriginValue, keyColTypes[keyIndex]);
							if (keyIndex < keyCols.Count - 1)
								updCondi += " and ";
						}
						
						if (ignore)
						{
							continue;
						}
						bool isInsert = false;
						
						condi = condi + updCondi;
						
						// When the data source requires transcoding, the SQL text is encoded as
						// GBK bytes and decoded with the source's charset. The final statement
						// goes through the same step.
						if (needTransSQLcode)
							condi = System.Text.Encoding.GetEncoding(dbCharset).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding("GBK").GetBytes(condi))));
						stmt.CommandText = condi;
						// count(*) always returns exactly one row. Zero matches selects INSERT;
						// any other count selects UPDATE.
						System.Data.OleDb.OleDbDataReader rs1 = stmt.ExecuteReader();
						rs1.Read();
						if (rs1.GetInt32(0) == 0)
							isInsert = true;
						if (rs1 != null)
							rs1.Close();

						//是否将关键字值重复的更新转化为插入
						if (keyRepeatError && hasOriginalKeyValue)
							isInsert = true;
						
						// These types cover only the update columns and are indexed like updCols.
						int[] colTypes = getColTypes(con, tbl, updCols);
						
						bool containLob = false;
						System.String sql;
						if (isInsert)
						{
							// updateNull stays true only while every non-key value is blank.
							// hasKeyCol stays true only when every inserted column is a key
							// column.
							bool updateNull = true;
							bool hasKeyCol = true;
							
							sql = "insert into " + tbl + " ( ";
							System.String insCol = "";
							System.String insVal = "";
							
							// The inserted columns are the key columns followed by the update
							// columns not already among them, compared case-insensitively. The
							// value cell names are merged the same way. If the two merged lists
							// differ in length, save throws.
							System.Collections.ArrayList cols = mergeList(keyCols, updCols, true);
							System.Collections.ArrayList values = mergeList(keyValues, updValues, true);
							if (cols.Count != values.Count)
							{
								throw new System.Exception("插入字段" + SupportClass.CollectionToString(cols) + "插入值" + SupportClass.CollectionToString(values) + "个数不对应！");
							}
							
							System.Collections.ArrayList colTypeList = new System.Collections.ArrayList();
							colTypeList.AddRange(mergeList(keyCols, updCols, true));
							// allColTypes lines up with cols because both come from the same
							// merge.
							int[] allColTypes = getColTypes(con, tbl, colTypeList);
							
							for (int colIndex = 0; colIndex < cols.Count; colIndex++)
							{
								System.String col = (System.String) cols[colIndex];
								
								System.String val = getCellData((System.String) values[colIndex]);
								
								if (!isInList(col, keyCols))
								{
									hasKeyCol = false;
									if (val != null && val.Trim().Length > 0)
										updateNull = false;
								}
								
								// A binary or long column stops the loop and sets containLob. In
								// that case the statement is neither executed nor passed to the
								// processor.
								if (isBlobCol((int) allColTypes[colIndex]))
								{
									containLob = true;
									break;
								}
								else
								{
									val = DataTypes.getDBConst(dbType, val, (int) allColTypes[colIndex]);
								}
								
								insCol = insCol + col;
								insVal = insVal + val;
								
								if (colIndex < cols.Count - 1)
								{
									insCol += ", ";
									insVal += ", ";
								}
							}
							// An insert whose non-key values are all blank is suppressed through
							// the same flag. An insert made only of key columns still runs.
							if (updateNull && !hasKeyCol)
								containLob = true;
							sql = sql + insCol + " ) values ( " + insVal + " )";
						}
						else
						{
							sql = "update " + tbl + " set ";
							
							// The UPDATE sets only updCols, using colTypes indexed the same way.
							// Its WHERE clause is the one built from the original key values.
							for (int colIndex = 0; colIndex < updCols.Count; colIndex++)
							{
								System.String col = (System.String) updCols[colIndex];
								
								System.String val = getCellData((System.String) updValues[colIndex]);
								
								if (isBlobCol(colTypes[colIndex]))
								{
									containLob = true;
									break;
								}
								val = DataTypes.getDBConst(dbType, val, colTypes[colIndex]);
								
								sql = sql + col + " = " + val;
								
								if (colIndex < updCols.Count - 1)
									sql += ", ";
							}
							sql = sql + " where " + updCondi;
						}
						
						//当前设置无Lob列，则执行
						if (!containLob)
						{
							com.fenterel.bases.util.Logger.debug("sql = " + sql);
							if (needTransSQLcode)
								sql = System.Text.Encoding.GetEncoding(dbCharset).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding("GBK").GetBytes(sql))));
							
							//如果设置了交由processor做后处理时，不直接执行
							if (saveDataByProcessor == false)
							{
								if (stmt == null)
									com.fenterel.bases.util.Logger.error("!!!");
								if (sql == null)
									com.fenterel.bases.util.Logger.error("!!!");
								stmt.CommandText = sql;
								stmt.ExecuteNonQuery();
							}
							// The processor receives every statement that reaches this point,
							// whether or not it was executed here.
							if (processor != null)
								((AbstractProcessor) processor).addSql(sql);
						}
					}
				}
				//提交更新
				commitAll();
				
				// processAfterSave runs only after all connections have been committed.
				if (processor != null)
					((AbstractProcessor) processor).processAfterSave();
			}
			catch (System.Exception e)
			{
				//回滚对数据库连接的修改
				rollbackAll();
				// Any failure rolls back every connection before the exception is rethrown.
				// Commands are disposed in the finally block either way, and errors from Dispose
				// are ignored.
				throw e;
			}
			finally
			{
				System.Collections.IEnumerator stmts = stmtMap.Values.GetEnumerator();
				while (stmts.MoveNext())
				{
					try
					{
						((System.Data.OleDb.OleDbCommand) stmts.Current).Dispose();
					}
					catch (System.Exception ex)
					{ }
				}
			}
		}
		
		/// <summary>
		/// 把形如&quot;A4,E5,B6&quot;转为STRINGLIST对象
		/// </summary>
		private System.Collections.ArrayList toList(System.String s)
		{
			// A null string gives an empty list, which makes save report the key or update fields
			// as missing.
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			if (s == null)
				return list;
			ArgumentTokenizer st = new ArgumentTokenizer(s, ',');
			while (st.hasMoreTokens())
			{
				list.Add(st.nextToken());
			}
			
			return list;
		}
		
		/// <summary>
		/// 取得表tbl中cols各列的数据库类型
		/// </summary>
		internal static int[] getColTypes(System.Data.OleDb.OleDbConnection con, System.String tbl, System.Collections.ArrayList cols)
		{
			// Runs "select c1,c2 from tbl where 1=0", which returns no rows but does return a
			// schema, and reads ProviderType for each column in select order. For example, the
			// columns [ID, NAME] yield a two-element array aligned with the list. The command is
			// disposed even if the query fails.
			var types = new int[cols.Count];
			
			//只取指定列之类型元数据
			System.String sql = "select ";
			for(int i = 0; i < cols.Count; i++)
			{
				sql = sql + (System.String) cols[i] + ",";
			}
			if(sql.EndsWith(","))
				sql = sql.Substring(0, (sql.Length - 1) - (0));
			
			sql = sql + " from " + tbl + " where 1=0";
			
			System.Data.OleDb.OleDbCommand stmt = null;
			try
			{
				stmt = SupportClass.TransactionManager.manager.CreateStatement(con);
				stmt.CommandText = sql;
				using (System.Data.OleDb.OleDbDataReader reader = stmt.ExecuteReader())
				{
					DataTable table = reader.GetSchemaTable();
					
					for(int i = 1; i <= table.Rows.Count; i++)
					{
						types[i - 1] = ((System.Int32) table.Rows[i - 1]["ProviderType"]);
					}
				}
			}
			finally
			{
				if (stmt != null)
				{
					stmt.Dispose();
				}
			}
			
			return types;
		}
		
		/// <summary>
		/// A null cell name gives an empty string. Otherwise every "$" is removed and the name is
		/// upper-cased, so "$a$4" is read as "A4". The value comes from the current data with
		/// escape characters and quotes stripped.
		/// </summary>
		private System.String getCellData(System.String cellName)
		{
			if(cellName == null)
				return "";
			cellName = StringUtils.replace(cellName, "$", "");
			return Escape.removeEscAndQuote(data.get_Renamed(cellName.ToUpper()));
		}
		
		/// <summary>
		/// Same lookup as getCellData, but against the original data set assigned through
		/// OriginData.
		/// </summary>
		private System.String getCellOriginData(System.String cellName)
		{
			if(cellName == null)
				return "";
			cellName = StringUtils.replace(cellName, "$", "");
			return Escape.removeEscAndQuote(originData.get_Renamed(cellName.ToUpper()));
		}
		
		/// <summary>
		/// Returns list1 in order, followed by each item of list2 not already in list1. For
		/// example, [A,B] and [b,C] with ignoreCase give [A,B,C]. Repeats within list2 itself are
		/// kept, since only list1 is searched.
		/// </summary>
		internal static System.Collections.ArrayList mergeList(System.Collections.ArrayList list1, System.Collections.ArrayList list2, bool ignoreCase)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			for (int i = 0; i < list1.Count; i++)
			{
				list.Add((System.String) list1[i]);
			}
			for (int i = 0; i < list2.Count; i++)
			{
				System.String s2 = (System.String) list2[i];
				bool found = false;
				for (int j = 0; j < list1.Count; j++)
				{
					System.String s1 = (System.String) list1[j];
					if (ignoreCase)
					{
						if (s2.ToUpper().Equals(s1.ToUpper()))
						{
							found = true;
							break;
						}
					}
					else
					{
						if (s2.Equals(s1))
						{
							found = true;
							break;
						}
					}
				}
				if (!found)
					list.Add(s2);
			}
			return list;
		}
		
		/// <summary>
		/// Binary, VarBinary, LongVarBinary and LongVarChar provider types count as large-object
		/// columns. save skips any statement that would write one.
		/// </summary>
		internal static bool isBlobCol(int type)
		{
			switch (type)
			{
				case (int) OleDbType.Binary: 
				case (int) OleDbType.LongVarChar: 
				case (int) OleDbType.VarBinary: 
				case (int) OleDbType.LongVarBinary: 
					return true;
			}
			return false;
		}
		
		private void commitAll()
		{
			// Commits the default connection first, then every named connection in
			// env.Connections.
			commitCon(env.getConnection());
			NStringMap cons = env.Connections;
			System.Collections.IEnumerator its = cons.Keys.GetEnumerator();
			while (its.MoveNext())
			{
				System.String dsname = (System.String) its.Current;
				System.Data.OleDb.OleDbConnection con = env.getConnection(dsname);
				commitCon(con);
			}
		}
		
		private void rollbackAll()
		{
			rollbackCon(env.getConnection());
			NStringMap cons = env.Connections;
			System.Collections.IEnumerator its = cons.Keys.GetEnumerator();
			while (its.MoveNext())
			{
				System.String dsname = (System.String) its.Current;
				System.Data.OleDb.OleDbConnection con = env.getConnection(dsname);
				rollbackCon(con);
			}
		}
		
		private void commitCon(System.Data.OleDb.OleDbConnection con)
		{
			try
			{
				// Commits only connections with auto-commit off. A commit failure rolls that
				// connection back and rethrows, which stops commitAll; save's catch block then
				// rolls back all connections.
				if (!SupportClass.TransactionManager.manager.GetAutoCommit(con))
					SupportClass.TransactionManager.manager.Commit(con);
			}
			catch (System.Exception ex)
			{
				rollbackCon(con);
				throw;
			}
		}
		
		private void rollbackCon(System.Data.OleDb.OleDbConnection con)
		{
			try
			{
				// Rollback errors are swallowed so that rollbackAll reaches every connection.
				SupportClass.TransactionManager.manager.RollBack(con);
			}
			catch (System.Exception ex)
			{ }
		}
		
		///<summary>判断字符串是否在列表中(默认忽略大小写)
		///</summary>
		private bool isInList(System.String s, System.Collections.ArrayList list)
		{
			// Compares case-insensitively by upper-casing both strings.
			for (int j = 0; j < list.Count; j++)
			{
				System.String s1 = (System.String) list[j];					
				if (s.ToUpper().Equals(s1.ToUpper()))
				{
					return true;
				}
			}
			return false;
		}		
	}
}
