/*
 * Runs a stored procedure named by the first argument of the report function and returns what it
 * yields. calculate takes the connection from env, builds a command through
 * SupportClass.TransactionManager and binds the remaining arguments in order. It then cuts the
 * call text down to the bare procedure name and executes the command as a stored procedure. Only
 * the first column of each returned row is kept. Every failure, including the ReportErrors raised
 * inside, comes out wrapped in a new ReportError that carries the original as its cause.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Reflection;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	/// <summary>执行存储过程.
	/// 返回存储过程的结果集.
	/// <title>call(proc,parameter1...)</title>
	/// <outline>procCall</outline>
	/// <syntax>
	/// 	 call(proc, parameter1,...)
	/// </syntax>
	/// <para><function-parameter>proc</function-parameter>要执行的存储过程的名字。
	/// <function-parameter>parameter1,...</function-parameter>执行存储过程时所需要的参数。
	/// 如果存储过程的返回值是结果集，则使用数组的方式返回结果集中的记录，记录的多少没有
	/// 限制，结果集中的列也没有限制，要注意的是，存储过程的返回值只能有一个结果集，不可以
	/// 有多个。
	/// 如果存储过程的返回值不是结果集，call函数将返回执行后的值，如果返回需要两列以上的值，call函数将以数组的形势返还所有列的值，供使用，
	/// 而如果返回值只需要一列，CALL函数将返回单独的一列值。也可以避免取返回值。
	/// <function-note>在模板中，函数中的参数"参数值"设置相应的数据库类型数据连接对象，比如设置成连接Oracle数据库的ConnOracle，设置的参数类型为字符型，调用存储过程的函数为：
	/// call("{call sp_name(?,?)}","aa","upper(v1)")</function-note>
	/// <function-note>"{call sp_name(?,?)}"执行存储过程,在字符"?"处代入函数的实参,但应需要注意：问号和其它参数之间，应该有空格作为分割符。</function-note>
	/// </para>
	/// </summary>
	public class Call : Function
	{
		/// <summary>
		/// 需要以过程调用方式执行的数据库类型
		/// </summary>
		private const int ORACLE = 1;

		/// <summary>
		/// 构造一个过程调用函数的实例
		/// </summary>
		public Call()
			: base()
		{
		}

		/// <summary>
		/// 计算函数的值
		/// </summary>
		/// <returns>返回函数的值</returns>
		public override Object calculate()
		{
			try
			{
				OleDbConnection srcConn;

				srcConn = env.getConnection();

				// A null or closed connection stops the call before any argument is evaluated.
				if (srcConn == null || srcConn.State == System.Data.ConnectionState.Closed)
				{
					throw new ReportError("过程调用函数执行异常，无有效数据库连接");
				}

				string srcCharset = env.getDBCharset();

				if (paramList.Count == 0)
				{
					throw new ReportError("过程调用函数参数列表为空");
				}

				Expression param_exp = ((Expression)paramList[0]);
				Object value_Renamed = Variant2.getValue(param_exp.calculate());

				string name = null;
				if (value_Renamed is string)
					name = (string)value_Renamed;
				else
					throw new ReportError("过程调用函数参数1应为字符串");
				OleDbCommand cmd;
				cmd = SupportClass.TransactionManager.manager.PrepareStatement(srcConn, name);
				if (this.env.getDBType() == ORACLE)
				{
					cmd = SupportClass.TransactionManager.manager.PrepareCall(srcConn, name);
				}
				int resultIndex;
				resultIndex = 0;
				int paramSize;
				paramSize = paramList.Count;
				// Starts at 1 because argument 0 is the call text. On the ORACLE type each
				// argument adds one command parameter, so argument i lands at Parameters[i - 1].
				for (int i = 1; i < paramSize; i++)
				{
					param_exp = ((Expression)paramList[i]);

					if (param_exp == null)
					{
						throw new ReportError("过程调用函数出现无效参数");
					}

					value_Renamed = Variant2.getValue(param_exp.calculate());

					//获得结果集(注意：该结果集只能有一个)
					if (value_Renamed != null && value_Renamed.ToString().ToUpper().Equals("@@result".ToUpper()))
					{
						// On the ORACLE type a result marker is bound as an output parameter,
						// whose Value is read back after execution. On other types the marker
						// binds nothing.
						if (this.env.getDBType() == ORACLE)
						{
							try
							{
								Type cl = Type.GetType("oracle.jdbc.driver.OracleTypes");
								FieldInfo field = cl.GetField("CURSOR", BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
								System.Object obj = field.GetValue(null);
								OleDbParameter oleDbParameter = new OleDbParameter();
								oleDbParameter.Direction = System.Data.ParameterDirection.Output;
								oleDbParameter.Size = 100;
								cmd.Parameters.Add(oleDbParameter);
							}
							catch (System.Exception)
							{
							}
						}
						// Only the first marker's position is kept. For example, the call text
						// followed by "x" and "@@result" gives resultIndex 2, which is read back
						// from Parameters[1].
						if (resultIndex == 0) resultIndex = i;
					}
					else addParam(cmd, value_Renamed);
				}

				OleDbDataReader resultSet = null;
				// Cuts the text down to the procedure name: for {call sp_name(?,?)} the part after
				// call is " sp_name(?,?)}", and the trimmed part before '(' is sp_name. Without a
				// '(' the Substring call throws, and the outer catch rewraps that.
				name = name.Substring(name.ToLower().IndexOf("call") + 4);

				cmd.CommandText = name.Substring(0, name.IndexOf("(")).Trim();
				cmd.CommandType = System.Data.CommandType.StoredProcedure;

				// With a marker on the ORACLE type the rows come from the output parameter's
				// value; otherwise they come from the reader that ExecuteReader returns.
				if ((this.env.getDBType() == ORACLE) && (resultIndex > 0))
				{
					cmd.ExecuteReader();
					resultSet = (System.Data.OleDb.OleDbDataReader)cmd.Parameters[resultIndex - 1].Value;
				}
				else
				{
					resultSet = cmd.ExecuteReader();
				}

				if (resultSet != null)
				{
					IList resultSetList = new ArrayList();

					while (resultSet.Read())
					{
						resultSetList.Add(resultSet[0]);
					}
					resultSet.Close();
					cmd.Dispose();
					// A single row gives its first-column value alone; zero or several rows give
					// the list of first-column values.
					if (resultSetList.Count == 1)
						return resultSetList[0];
					else
						return resultSetList;
				}
				else
				{
					cmd.Dispose();
					return null;
				}
			}
			catch (System.Exception ex)
			{
				// Callers always see one ReportError whose message starts with the fixed prefix
				// and whose Cause is the original exception.
				throw new ReportError("过程调用函数sql异常:" + ex.Message, ex);

			}
		}

		private void addParam(OleDbCommand command, Object pvalue)
		{
			// Parameters are positional and have no type set, and a null value is sent as
			// DBNull.Value.
			OleDbParameter param = new OleDbParameter();
			param.Value = pvalue;
			if (pvalue == null)
				param.Value = System.DBNull.Value;
			command.Parameters.Add(param);
		}

	} //public class Call
}
