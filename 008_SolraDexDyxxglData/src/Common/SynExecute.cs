/*
 * Looks up the stored procedure that s_produceList maps to a table name, joined through
 * JB_SystemID_ProduceList_R and filtered on systemid '2000'. Depending on the method, it checks
 * that mapping, returns the procedure name, or builds and runs an "execute" statement for it.
 * Every method runs the same lookup query on its own, so the methods share no state and need no
 * call order. Callers that must not hit an exception on an unmapped table can call isExistSyn or
 * getSynName first.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.Dyxxgl.Data.Common
{
	/// <summary>
	/// 执行表对应的同步存储过程
	/// </summary>
	public class SynExecute
	{
      /// <summary>
      /// 判断表是否存在同步信息
      /// </summary>
      /// <param name="tableName">表名</param>
      /// <returns>bool 存在返回true，不存在返回false</returns>
        public static bool isExistSyn(string tableName)
        {
            // Single quotes in the table name are doubled before it goes inside the literal, so
            // O'Brien becomes O''Brien.
            string query = "select count(*) from JB_SystemID_ProduceList_R inner join s_produceList on JB_SystemID_ProduceList_R.produceid=s_produceList.produceid where tblName='"+tableName.Replace("'", "''")+"' and systemid='2000'";
            DataTable bmResultDataTable = DataSource.ExecuteQuery(query);
            // The result is true only when the count text is exactly "1"; a count of 0 gives
            // false.
            if (bmResultDataTable.Rows[0].ItemArray[0].ToString() == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="synPamaName">绑定的存储过程参数名</param>
        /// <param name="synPamaValue">绑定的存储过程参数名值</param>
        /// <param name="cmd">数据库命令对象</param>
        public static void executeSyn(string tableName,string synPamaName,string synPamaValue,SqlCommand cmd)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + tableName.Replace("'", "''") + "'";
            DataTable bmResultDataTable = DataSource.ExecuteQuery(sql);
            // Rows[0] assumes a mapping row exists. With no matching row this indexer throws
            // instead of giving an empty name, unlike getSynName.
            string exeSynName = bmResultDataTable.Rows[0].ItemArray[0].ToString();
            // Builds a named-parameter call: for procedure P_Sync, synPamaName "id" and value 7
            // this is execute P_Sync @id='7'.
            sql = "execute " + exeSynName + " @"+synPamaName+"='" + synPamaValue.Replace("'", "''") + "'";
            // Runs through DataSource.ExecuteNonQuery together with the caller's cmd, not as a
            // bare statement.
            DataSource.ExecuteNonQuery(sql, cmd);
        }
        /// <summary>
        /// 获取执行存储过程的SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="synPamaName"></param>
        /// <param name="synPamaValue"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static string executeSynSQL(string tableName, string synPamaName, string synPamaValue, SqlCommand cmd)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + tableName.Replace("'", "''") + "'";
            DataTable bmResultDataTable = DataSource.ExecuteQuery(sql);
            string exeSynName = bmResultDataTable.Rows[0].ItemArray[0].ToString();
            // Returns the statement text without running it; only synPamaValue is placed into it.
            sql = "execute " + exeSynName + "'" + synPamaValue.Replace("'", "''") + "'";
            return sql;
        }
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="synPamaName">绑定的存储过程参数名</param>
        /// <param name="synPamaValue">绑定的存储过程参数名值</param>
        public static void executeSyn(string tableName, string synPamaName, string synPamaValue)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + tableName.Replace("'", "''") + "'";
            DataTable bmResultDataTable = DataSource.ExecuteQuery(sql);
            string exeSynName = bmResultDataTable.Rows[0].ItemArray[0].ToString();
            sql = "execute " + exeSynName + " @"+synPamaName+"='" + synPamaValue.Replace("'", "''") + "'";
            // This overload takes no command object and runs through
            // DataSource.ExecuteNonQueryNoTimeOut instead.
            DataSource.ExecuteNonQueryNoTimeOut(sql);
        }
        /// <summary>
        /// 执行存储过程，并返回存储过程名称及参数
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="synPamaName">绑定的存储过程参数名</param>
        /// <param name="synPamaValue">绑定的存储过程参数名值</param>
        /// <param name="cmd">数据库命令对象</param>
        public static string executeSynCZ(string tableName, string synPamaName, string synPamaValue, SqlCommand cmd)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + tableName.Replace("'", "''") + "'";
            DataTable bmResultDataTable = DataSource.ExecuteQuery(sql);
            string exeSynName = bmResultDataTable.Rows[0].ItemArray[0].ToString();
            sql = "execute " + exeSynName + " @" + synPamaName + "='" + synPamaValue.Replace("'", "''") + "'";
            DataSource.ExecuteNonQuery(sql, cmd);
            // The returned text has no "execute" keyword. It carries synPamaValue as given,
            // without the doubled quotes used in the statement that was run.
            return exeSynName + " @" + synPamaName + "='" + synPamaValue + "'";
        }

        /// <summary>
        /// 执行存储过程，并返回存储过程名称
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="synPamaName">绑定的存储过程参数名</param>
        /// <param name="synPamaValue">绑定的存储过程参数名值</param>
        /// <param name="cmd">数据库命令对象</param>
        /// <param name="synName">返回存储过程名称</param>
        public static void executeSyn(string tableName, string synPamaName, string synPamaValue, SqlCommand cmd, ref string synName)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + tableName.Replace("'", "''") + "'";
            DataTable bmResultDataTable = DataSource.ExecuteQuery(sql);
            // The name is written to the ref parameter before execution, so the caller holds it
            // even if the execute call throws.
            synName = bmResultDataTable.Rows[0].ItemArray[0].ToString();
            sql = "execute " + synName + " @" + synPamaName + "='" + synPamaValue.Replace("'", "''") + "'";
            DataSource.ExecuteNonQuery(sql, cmd);
        }
        /// <summary>
        /// 返回存储过程名称
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>返回存储过程名称</returns>
        public static string getSynName(string tableName)
        {
            string query = "select s_produceList.pname from JB_SystemID_ProduceList_R inner join s_produceList on JB_SystemID_ProduceList_R.produceid=s_produceList.produceid where tblName='" + tableName.Replace("'", "''") + "' and systemid='2000'";
            DataTable dt = DataSource.ExecuteQuery(query);
            // Unlike the execute methods, a table with no mapping yields an empty string here
            // rather than an exception.
            if (dt.Rows.Count > 0)
            {
               return dt.Rows[0].ItemArray[0].ToString();
            }
            else
            {
                return "";
            }
        }
	}
}
