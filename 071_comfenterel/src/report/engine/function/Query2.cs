/*
 * Three report-engine functions that take their arguments from paramList, which must be filled
 * before calculate runs, and throw ReportError on bad input. Query2 runs a parameterised OleDb
 * command on a named or default connection and returns the first column of the result. GetDataSet
 * looks up a data set by a string name through the cell set's environment. DSLast filters and
 * optionally sorts the data set's current group. It then makes the last remaining row current,
 * stores the evaluated expression on that row and returns the row.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function
{
	/// <summary> 函数 query(data, sql, argv1, argv2, ...)
	/// 执行数据查询，结果作为一个或者n个数据对象
	/// 返回，如果返回列是一列则数组，否则序列
	/// </summary>
	public class Query2:Function
	{
		public Query2()
		{
		}
		public override System.Object calculate()
		{
			OleDbCommand stmt=null;
			OleDbDataReader rs=null;
			try
			{
				// Index 0 holds the connection-name expression, which may be a null entry, and
				// index 1 holds the SQL; any further entries become query parameters.
				System.Int32 count=paramList.Count;
				if (count < 2)
				{
					throw new ReportError("query2函数参数列表至少有2个" );
				}
				OleDbConnection con=null;
				System.String connName=null;
				System.String sql=null;
				System.String charset=null;
				
				Expression obj=(Expression) paramList[0];
				// A null first entry selects the default connection through env.getConnection(). A
				// value that is not a string, including null, throws.
				if (obj != null)
				{
					System.Object connObj=Variant2.getValue(obj.calculate());
					if (connObj is System.String)
						connName=(System.String) connObj;
					else
						throw new ReportError("query2函数参数个数为1时参数应为数据库逻辑名" );
				}
				
				con=(connName == null)?env.getConnection():env.getConnection(connName);
				
				// Only a Closed connection is rejected; a connection in any other state goes on to
				// execution.
				if (con == null || con.State == System.Data.ConnectionState.Closed)
				{
					throw new ReportError("query2函数执行异常，无有效数据库连接" );
				}
				
				charset=(connName == null)?env.getDBCharset():env.getDBCharset(connName);
				
				Expression sqlObj=(Expression) paramList[1];
				System.Object sqlStr=Variant2.getValue(sqlObj.calculate());
				if (sqlStr is System.String)
					sql=(System.String) sqlStr;
				else
					throw new ReportError("query2函数参数2应为sql串" );
				
				stmt=new OleDbCommand(sql, con);
				
				// Arguments from index 2 are evaluated in order and added as unnamed
				// OleDbParameters, so they bind to the positional placeholders in the SQL by order
				// alone.
				for (System.Int32 i=2; i < count; i++)
				{
					Expression expObj=(Expression) paramList[i];
					if (expObj == null)
					{
						throw new ReportError("数据库查询函数出现无效参数" );
					}
					System.Object val=Variant2.getValue(expObj.calculate());
					OleDbParameter oleVal=new OleDbParameter();
					oleVal.Value=val;
					stmt.Parameters.Add(oleVal);
				}
				rs=stmt.ExecuteReader();
				if (rs.HasRows)
				{
					ArrayList vals=new ArrayList();
					while (rs.Read())
					{
						// Only column 0 of each row is kept; any further columns in the query are
						// ignored.
						vals.Add(rs.GetValue(0));
					}
					// The reader is also closed in the finally block on every path.
					rs.Close();
					
					// One row gives the bare value, for example 42 from a single-row count query,
					// and several rows give an ArrayList of the first-column values in reader
					// order.
					if (vals.Count == 1)
						return vals[0];
					else if (vals.Count == 0)
						return null;
					else
						return vals;
				}
				else
					return null;
			}
			catch (System.IO.IOException e)
			{
				// Only IOException and OleDbException are wrapped with the SQL error message;
				// other exceptions propagate unchanged.
				throw new ReportError("query2函数sql异常:" + e.Message, e);
			}
			catch (OleDbException e)
			{
				throw new ReportError("query2函数sql异常:" + e.Message, e);
			}
			finally
			{
				// Cleanup errors are swallowed so they cannot replace the returned value or the
				// exception already in flight.
				try
				{
					if (rs != null && !rs.IsClosed)
						rs.Close();
					if (stmt != null)
						stmt.Dispose();
				}
				catch (System.Exception)
				{
				}
			}
		}
	}
	
	/// <summary> 函数 ds(ds)
	/// 					取得变化前的数据集
	/// 					允许被参数收集时取得当前的数据集
	/// </summary>
	public class GetDataSet:Function
	{
		public GetDataSet()
		{
		}
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("ds函数参数列表为空" );
			}
			
			Expression exp = (Expression) paramList[0];
			// The name must evaluate to a string, so a null result also throws.
			System.Object obj = Variant2.getValue(exp.calculate());
			
			if (!(obj is System.String))
			{
				throw new ReportError("ds函数的参数应该是字符串" );
			}

			return cs.Env.getDataSet((System.String) obj);
		}
		
		/// <summary>
		/// Returning true lets code that checks isDSFunction treat this call as a data-set
		/// function.
		/// </summary>
		public override System.Boolean isDSFunction()
		{
			return true;
		}
	}
	
	/// <summary> 函数 DSLast(ds, expression, fileter, sortField, order)
	/// 变化前的数据集中满足filter的最后一条记录expression,sortField的值，
	/// 将expression和sortField作为参数来执行的结果返回
	/// 取得数据集最后一行，如果有条件就是最新计算出来的满足条件的最后一条记录
	/// 如果没有就是数据集的最后一条
	/// </summary>
	public class DSLast:DSFunction
	{
		public DSLast()
		{
		}
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("last函数参数列表为空");
			}
			
			// The parameter positions the code reads are 0 expression, 1 order, 2 filter and 3
			// sortField, and every position after the first is optional.
			Expression expression = (Expression) paramList[0];

			Expression filter = null;

			Expression order = null;
			if (paramList.Count > 1)
			{
				order = (Expression) paramList[1];
			}
			if (paramList.Count > 2)
			{
				filter = (Expression) paramList[2];
			}
			
			Expression sortField = null;
			if (paramList.Count > 3)
			{
				sortField = (Expression) paramList[3];
			}

			Group group = ds.CurrentGroup;
			group = group.filter(filter);
			// Sorting happens only when a sort field or an order is given. A missing sort field
			// falls back to the expression itself, so DSLast(amount, order) sorts by amount.
			if (sortField != null || order != null)
			{
				if (sortField == null)
				{
					sortField = expression;
				}
				group = group.sort(sortField, order);
			}
			if (group.RowCount > 0)
			{
				// The last row after filtering and sorting is made current before
				// expression.calculate() runs. The computed value is stored on that row, and the
				// row is returned rather than the value; an empty group gives null.
				Row row = group.getRow(group.RowCount - 1);
				ds.CurrentRow = row;
				row.setValue(expression.calculate());
				return row;
			}
			return null;
		}		
	}
}
