/*
 * Builds a report DataSet by running a stored procedure. getDataSet reads the DataSetConfig and
 * ExtCellSet placed in Properties and picks a connection, database type and charset, falling back
 * to the defaults. It then expands macros and argument expressions into the procedure's positional
 * parameters, runs it, and passes the reader to DataSetTool.populate with a computed row range. An
 * optional listener class named in the config is created before execution and again after
 * population, and array-valued arguments are spread into one placeholder and one parameter per
 * element. Every failure reaches the caller as ReportError, and the command is disposed in all
 * cases.
 */
using System;
using System.Data.OleDb;
using System.Collections;
using System.Text;

using com.fenterel.bases.util;
using com.fenterel.bases.module;
using com.fenterel.report.usermodel;
using System.Reflection;
using System.Data;

namespace com.fenterel.report.dataset
{
	public class ProcDataSetFactory : DataSetFactory
	{
        /// <summary>
        /// Must be set before getDataSet: the table is expected to hold a DataSetConfig under "dsc"
        /// and an ExtCellSet under "ecs", and both are cast directly, so a missing or mistyped
        /// entry fails inside getDataSet.
        /// </summary>
        public virtual Hashtable Properties {
			set
			{
				prop = value;
			}
			
		}
		private Hashtable prop;
		// 取得查询参数中合法的字符串
		public static bool isValidString(System.Object str)
		{
           // 非字符串类型
			if (str == null)
				return false;
			if (!(str is System.String))
				return false;
            // 长度为0字符串或字符串"NULL"
			System.String s = (System.String) str;
			// Only the blank check trims: "  " gives false and "null" or "NULL" gives false, while
			// " null" with a leading space gives true.
			if (s.Trim().Length == 0 || s.ToUpper().Equals("null".ToUpper()))
				return false;
			return true;
		}
        
		/// <summary>
		/// 返回过程的数据库集
		/// </summary>
		/// <param name="env">运算环境 </param>
		/// <returns>返回数据集 </returns>
		public virtual DataSet getDataSet(Env env)
		{
			DataSetConfig dsc = (DataSetConfig) prop["dsc"];
            // Argument expressions are evaluated against this cell set, while the row-range
            // expressions further down are evaluated against env.
            com.fenterel.report.engine.ExtCellSet ecs = (com.fenterel.report.engine.ExtCellSet)prop["ecs"];
			System.String dsName = dsc.Name; //数据集合名称
			OleDbCommand command = null;
			OleDbDataReader reader = null;
			OleDbConnection con = null;
			try
			{
				System.String dsSrc = dsc.DataSourceName;
				// The named data source is tried first and the default connection second; a null
				// or closed connection ends the call with a null result rather than an error.
				con = env.getConnection(dsSrc);
                if (con == null)
                {
                    con = env.getConnection();
                }
                if (con == null || con.State == ConnectionState.Closed) {
                   return null;
                }
            
                // 数据集类型
                int dbType = env.getDBType(dsSrc);
				// A result of -1 from the named lookup falls back to the default database type; a
				// blank charset likewise falls back to the default charset.
				if (dbType == -1)
				{
					dbType = env.getDBType();
				}
				// 取得当前数据库字符集
				System.String dbCharset = env.getDBCharset(dsSrc);
				if (dbCharset == null || dbCharset.Trim().Length == 0)
				{
					dbCharset = env.getDBCharset();
				}
				// 取得存储过程语句
				System.String sql = dsc.SQL;
                
				// 替换宏变量
			    sql = MacroResolver.replaceMacros(sql, env.MacrosMap);

				// 判断是否要执行转码
				bool needTrans;
				// A blank data source name selects the default transcoding flag, otherwise the
				// flag of that source.
				if (dsSrc == null || dsSrc.Trim().Length == 0)
				{
					needTrans = env.getNeedTransSQLcode();
				}
				else
				{
					needTrans = env.getNeedTransSQLcode(dsSrc);
				}
        
                // 对SQL字符转码处理
				if (needTrans)
				{
                    // The SQL text is passed through the SupportClass byte conversions and decoded
                    // with the chosen charset; string arguments get the same treatment below.
                    sql = System.Text.Encoding.GetEncoding(dbCharset).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(SupportClass.ToByteArray(sql))));
				}
				// 存储过程参数及类型值
				System.String[] args = dsc.SqlArguments;
				int[] types = dsc.ArgumentTypes;
				// 替换SQL中"?"为相应数组中的个数

				// 计算数据集参数
				// 用户在SQL中不同位置可以设置相同的参数名,必须用下述方法克隆参数
				// 数据集中引的参数
				System.Object[] vals=null;
                // vals stays null when there are no arguments, and then no parameters are bound.
                if (args.Length > 0){
				    vals = new System.Object[args.Length];
                    int pos=0, i;
                    for (i = 0; i < args.Length; i++)
                    {  
                        // pos tracks the character index of the i-th "?" in sql; each search
                        // starts just after the previous one, or just past an expansion made for
                        // an array argument.
                        pos = com.fenterel.bases.util.Sentence.indexOf(sql, "?", pos + 1, 18);
                        // An @@result argument (case-insensitive) is kept as a marker and not
                        // evaluated, but it still consumes a placeholder.
                        if (args[i] != null && args[i].ToUpper().Equals("@@result".ToUpper()) ) {
                            vals[i] = "@@result";
                            continue;
                         }
                        com.fenterel.report.engine.Expression exp = new com.fenterel.report.engine.Expression(ecs, args[i]);
                        vals[i] = com.fenterel.report.engine.Variant2.getValue(exp.calculate());

                        // An ArrayList result becomes an object array; its elements are transcoded
                        // only when the first element is a string, which is the only element whose
                        // type is checked.
                        if (vals[i] != null && vals[i] is System.Collections.ArrayList)
                        {
                            vals[i] = ((System.Collections.ArrayList)vals[i]).ToArray();
                            if (((object[])vals[i]).Length > 0 && ((object[])vals[i])[0] is String && needTrans)
                            {
                                for (int ii = 0; ii < ((object[])vals[i]).Length; ii++)
                                {
                                    ((object[])vals[i])[ii] = System.Text.Encoding.GetEncoding(dbCharset).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(SupportClass.ToByteArray(((String)((object[])vals[i])[ii])))));
                                }
                            }
                        }
                        else if (vals[i] is System.String && needTrans)
                        {
                            vals[i] = System.Text.Encoding.GetEncoding(dbCharset).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(SupportClass.ToByteArray(((System.String)vals[i])))));
                        }
                        
                        if (vals[i] != null && vals[i].GetType().IsArray)
                        {
                            // An n-element array replaces its single "?" with n comma-separated
                            // ones. For example, 3 values turn "p(?)" into "p(?,?,?)" and pos
                            // moves by 5, while a one-element or empty array leaves the SQL
                            // unchanged.
                            int opcnt = ((object[])vals[i]).Length;
                            StringBuilder sbu = new StringBuilder(2 * (opcnt));
                            for (int j = 0; j < opcnt; j++)
                            {
                                sbu.Append("?,");
                            }
                            if (sbu.Length > 0 && sbu[sbu.Length - 1] == ',')
                            {
                                sbu.Remove(sbu.Length - 1, 1);
                            }
                            if (sbu.Length > 1)
                            {
                                sql = sql.Substring(0, pos) + sbu.ToString() + sql.Substring(pos + 1);
                            }
                            pos += sbu.Length;
                        }
                    }
                }
                Logger.debug("下面开始打出sql");

                int resultpos = 0;
                // 创建PreparedStatement并设置查询参数值
				if (3 == dsc.SQLType && 1 == dbType)
				{
					try{
						command = SupportClass.TransactionManager.manager.PrepareCall(con, sql);
					}
					catch (OleDbException e){
						throw new com.fenterel.bases.util.ReportError("数据集" + dsName + " sql异常:" + e.Message);
					}
				}
				else
				{
                    try
                    {
                        Logger.debug(dsName + "=" + sql);
                        command = SupportClass.TransactionManager.manager.PrepareStatement(con, sql);
                    }
                    catch (OleDbException e)
                    {
                        throw new com.fenterel.bases.util.ReportError("数据集" + dsName + " sql异常:" + e.Message);
                    }
				}
                if (vals != null && vals.Length > 0) {
                    // pos is the 1-based position in the expanded parameter list, so it differs
                    // from i once an array argument has been spread.
                    int pos = 0;
                    for (int i = 0; i < vals.Length; i++)
                    {
                        pos++;
                        if (args[i] != null && args[i].ToUpper().Equals("@@result".ToUpper()))
                        {
                            // For database type 1 an output parameter of size 100 is added in this
                            // slot; on other types nothing is bound for @@result.
                            if(dbType == 1){
                                try
                                {
                                    OleDbParameter param = new OleDbParameter();
                                    param.Direction = ParameterDirection.Output;
                                    param.Size = 100;
                                    command.Parameters.Add(param);

                                    Type type = Type.GetType("oracle.jdbc.driver.OracleTypes");
                                    FieldInfo field = type.GetField("CURSOR", BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
                                    Object oValue = field.GetValue(null);
                                }
                                catch (Exception e)
                                { }
                            }
                            // Only the first @@result position is recorded; it selects the output
                            // parameter read after execution.
                            if (resultpos == 0) {
                                resultpos = pos;
                            }
                        }
                        else
                        {
                            try
                            {
                                // 如果参数是数组，则一个一个的设置参数。
                                if (vals[i] != null && vals[i].GetType().IsArray)
                                {
                                    String par = "第" + i + "个参数组： ";
                                    // Each element becomes its own parameter and pos advances once
                                    // per element. The final decrement leaves pos on the last
                                    // element so the outer increment reaches the next slot; for
                                    // example, 3 elements starting at 2 fill slots 2 to 4.
                                    for (int j = 0; j < ((object[])vals[i]).Length; j++)
                                    {
                                        par = par + ((object[])vals[i])[j];
                                        par += ",";
                                        addParam(command, ((object[])vals[i])[j]);
                                        pos++;
                                    }
                                    Logger.debug(par);
                                    pos--;
                                }
                                else
                                {
                                    Logger.debug("第" + i + "个参数： " + vals[i]);
                                    // addParam appends positionally, so parameters must be added
                                    // in placeholder order.
                                    addParam(command, vals[i]);
                                }
                            }
                            catch (Exception e)
                            {
                                // The message numbers the argument as i+1, counting configured
                                // arguments rather than expanded parameters.
                                throw new com.fenterel.bases.util.ReportError("数据集" + dsc.Name + "的sql第" + (i + 1) + "个参数异常:" + e.Message);
                            }
                        }
                    }
				}
				// 取类名
				System.String className = dsc.ClassName;

				// The listener is created through its parameterless constructor after parameters
				// are bound and before execution; a class that does not implement DataSetListener
				// raises an exception, which the outer catch turns into ReportError.
				if (isValidString(className))
				{
					System.Object temp = System.Activator.CreateInstance(System.Type.GetType(className));
					if (temp is DataSetListener)
					{
						((DataSetListener) temp).beforeDataSetCreated(env);
					}
					else
					{
						throw new System.Exception(className + "没有实现 DataSetListener 接口。");
					}
				}
				// 执行存储过程
				try
				{
					// Everything up to and including the first "call" (case-insensitive) is
					// dropped, so "{call pkg.p(?,?)}" leaves " pkg.p(?,?)}". The SQL must contain
					// call, because otherwise IndexOf returns -1 and the cut starts at index 3.
					sql = sql.Substring(sql.ToLower().IndexOf("call") + 4);
					
					int paren = sql.IndexOf("(");
					// The procedure name is the text before "(", or, without parentheses, the rest
					// with a trailing "}" removed, giving "pkg.p" in the example; the bound
					// parameters then match its arguments by position only.
					command.CommandText = paren >= 0 ? sql.Substring(0, paren).Trim() : sql.Trim().TrimEnd('}').Trim();
					command.CommandType = System.Data.CommandType.StoredProcedure;

					// 取结果集
					if (3 == dsc.SQLType && 1 == dbType && 0 < resultpos)
					{
						command.ExecuteReader().Close();
						reader = (OleDbDataReader)command.Parameters[resultpos-1].Value;
					}
					else{
						reader = command.ExecuteReader();
					}
				}
				catch (OleDbException oe)
				{
					SupportClass.WriteStackTrace(oe, System.Console.Out);
					throw new com.fenterel.bases.util.ReportError("数据集" + dsc.Name + "的 sql异常:" + oe.Message);
				}

				// 设置数据读取范围
				System.String beginRow = dsc.BeginRow;
				System.String endRow = dsc.EndRow;
				// A blank or "null" bound becomes "0" before macros are applied and it is
				// evaluated as an expression; the result is unboxed straight to int, so a non-int
				// value throws.
				if (beginRow == null || beginRow.Trim().Length == 0 || beginRow.Trim().ToUpper().Equals("null".ToUpper()))
				{	beginRow = "0";}
				if (endRow == null || endRow.Trim().Length == 0 || endRow.Trim().ToUpper().Equals("null".ToUpper()))
				{	endRow = "0";	}
				beginRow = com.fenterel.bases.util.MacroResolver.replaceMacros(beginRow, env.MacrosMap);
				endRow = com.fenterel.bases.util.MacroResolver.replaceMacros(endRow, env.MacrosMap);

				com.fenterel.report.engine.Expression tempExp = new com.fenterel.report.engine.Expression(env, beginRow);
				int bRow = (int) com.fenterel.report.engine.Variant2.getValue(tempExp.calculate());
				tempExp = new com.fenterel.report.engine.Expression(env, endRow);
				int eRow = (int) com.fenterel.report.engine.Variant2.getValue(tempExp.calculate());
				System.Collections.ArrayList text = dsc.getFieldTextList();
				// populate receives the reader, the evaluated range, charset, field text list and
				// database type, with null as its first argument.
				DataSet rep = DataSetTool.populate(null, reader, bRow, eRow, dbCharset, text,dbType);

				// A second, separate listener instance handles afterDataSetCreated, so no instance
				// state carries over from beforeDataSetCreated.
				if (isValidString(className))
				{
					System.Object temp = System.Activator.CreateInstance(System.Type.GetType(className));
					if (temp is DataSetListener)
					{
						((DataSetListener) temp).afterDataSetCreated(env, rep);
					}
					else
					{
						throw new System.Exception(className + "没有实现 DataSetListener 接口。");
					}
				}

				// The reader is closed only after population and the after-listener have finished.
				reader.Close();
				return rep;
			}
			catch (System.Exception e)
            {
                // Every exception, including ReportErrors raised above, is wrapped once more with
                // its message and the original as inner exception.
                throw new com.fenterel.bases.util.ReportError(e.Message, e);
			}
			finally
			{
				try
				{
					// The command is disposed whether or not the call succeeded; the connection
					// obtained from env is not closed by this method.
					if (command != null)
					{
						command.Dispose();
					}
				}
				catch (System.Exception e)
				{
                    throw new com.fenterel.bases.util.ReportError(e.Message, e);
				}
			}
		}
        
        /// <summary>
        /// A null value is bound as DBNull.Value, and each call appends one parameter to the end of
        /// the command's list.
        /// </summary>
        private void addParam(OleDbCommand command, System.Object pvalue)
        {
            OleDbParameter p = new OleDbParameter();
            p.Value = pvalue;
            if (pvalue == null)
                p.Value = DBNull.Value;
            command.Parameters.Add(p);
        }
	}
}
