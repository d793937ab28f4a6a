/*
 * Calls a stored procedure through an OleDb connection from the report environment and returns
 * what its result set holds. Argument 0 names a database, or null for the default connection.
 * Argument 1 is call text, from which the procedure name between "call" and "(" is taken. Later
 * arguments become positional parameters, except "@@result", which marks an output result set on
 * database type 1. The first column of every row is collected: one row returns its value,
 * otherwise an ArrayList is returned, and a null reader gives null.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data;
using System.Reflection;
using com.fenterel.bases.util;
using com.fenterel.report.engine;
using com.fenterel.report.usermodel;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 实现过程调用函数
	/// </summary>
	public class Call2 : Function
	{
	
		
		public Call2()
		{
		}

		public override System.Object calculate()
		{
			OleDbCommand command = null;
			try
			{
                int size = paramList.Count;
                if (size < 2)
                {
                    throw new ReportError("call2函数参数列表至少有2个");
                }
                
                OleDbConnection con = null;
                string dbName = null;
                string sqlString = null;
                string encode = null;
                
                Expression db = (Expression) paramList[0];
                if (db != null)
                {
                    object obj = Variant2.getValue(db.calculate());
                    if (obj is System.String)
                        dbName = (System.String) obj;
                    else
                        throw new ReportError("call2函数参数个数为1时参数应为数据库逻辑名");
                }
                con = (dbName == null)?env.getConnection() : env.getConnection(dbName);
                // A missing or closed connection is an error, raised before any command is built.
                if (con == null || con.State == ConnectionState.Closed)
                {
                    throw new ReportError("过程调用函数执行异常，无有效数据库连接");
                }
                encode = (dbName == null)?env.getDBCharset() : env.getDBCharset(dbName);
                
				Expression exp = (Expression) paramList[1];
                object objAny = Variant2.getValue(exp.calculate());
                if (objAny is System.String)
                {
                    sqlString = (System.String) objAny;
                }
                else
                {
                    throw new ReportError("过程调用函数参数1应为字符串");
                }

				command = new OleDbCommand(sqlString, con);

                int outParamsPos = 0;

				//循环执行，剔出'@@result'参数
				for(int i=2; i<size; i++)
				{
					exp = (Expression)paramList[i];
					if(exp == null)
					{
						throw new ReportError("过程调用函数出现无效参数");
					}
					object pvalue = Variant2.getValue(exp.calculate());
                    // "@@result" is matched case-insensitively and is never sent as an input
                    // value.
                    if (pvalue != null && pvalue.ToString().ToUpper().Equals("@@result".ToUpper()))
					{
						//设置得到返回结果集的参数,用于orcale
						if(env.getDBType() == 1)
						{
							// Any exception in this block is swallowed, so the loop goes on with
							// the remaining arguments.
							try
							{  
								Type oracle = Type.GetType("oracle.jdbc.driver.OracleTypes");
								FieldInfo ff = oracle.GetField("CURSOR",System.Reflection.BindingFlags.Instance |System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Public);  
								ff.GetValue(null);

								OleDbParameter pOutResult = new OleDbParameter();
								pOutResult.Direction = ParameterDirection.Output;
								pOutResult.Size = 100;
								command.Parameters.Add(pOutResult);
							}
							catch(System.Exception e)
							{
							}
						}
                        // Only the first marker counts. i - 1 is a 1-based parameter position: a
                        // marker in argument 3 gives 2, and Parameters[1] is read later. A value
                        // of 0 means no marker was seen.
                        if (outParamsPos == 0) outParamsPos = i - 1; //记录结果集参数的位置
					}
					else
					  addParam(command, pvalue);
				}

				//准备查询结果集
				OleDbDataReader reader = null;

                //得到过程名
                sqlString = sqlString.Substring(sqlString.ToLower().IndexOf("call") + 4);
                // For "{call proc(?,?)}" the text after "call" is " proc(?,?)}", and the command
                // text becomes "proc".
                command.CommandText = sqlString.Substring(0, sqlString.IndexOf("(")).Trim();
                command.CommandType = System.Data.CommandType.StoredProcedure;
				
				//设置数据库执行结果集
				if(env.getDBType() == 1 && outParamsPos > 0)
				{
					command.ExecuteReader();
                    reader = (OleDbDataReader)command.Parameters[outParamsPos - 1].Value;
				}
				else
				{
					reader = command.ExecuteReader();
				}

				//读取结果集
				if(reader != null)
				{
					ArrayList list = new ArrayList();

					while(reader.Read())
					{
						// Only column 0 of each row is kept.
						list.Add(reader[0]);
					}
					
					//关闭连接
                    reader.Close();
                    command.Dispose();
					// Zero rows return an empty ArrayList, not null.
					if(list.Count == 1)
						return list[0];
					else
						return list;
				}
                command.Dispose();
				return null;
			}
			catch(System.Exception ex)
			{
				// Every failure, including the ReportErrors raised above, is wrapped again with
				// this prefix and carries the original as its inner exception.
				throw new ReportError("过程调用函数sql异常:" + ex.Message, ex);
			}
		}
       
		/// <summary>
		/// 传入参数
		/// </summary>
		private void addParam(OleDbCommand command,System.Object pvalue)
		{
			OleDbParameter op = new OleDbParameter();
			op.Value = pvalue;
			// Null arguments are sent as DBNull.Value; parameters are unnamed and bound by
			// position.
			if(pvalue == null)
				op.Value = System.DBNull.Value;
			command.Parameters.Add(op);
        }
    }
}
