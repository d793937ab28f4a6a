/*
 * Finds the stored procedure registered against a table name for system id '2000' in the
 * s_produceList mapping, and runs it with one named string parameter. Each runner first queries
 * the procedure name, then builds an "execute" statement. It sends that statement either through
 * the caller's SqlCommand, so it shares that command's connection or transaction, or through the
 * no-timeout path. isExistSyn and getSynName only read the mapping.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace SolraDex.DataShare.Data.Common
{
    public class SynExecute
    {
        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted T-SQL literal; null passes
        /// through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static bool isExistSyn(String tableName)
        {
            string strSql = "select count(*) from JB_SystemID_ProduceList_R inner join s_produceList on JB_SystemID_ProduceList_R.produceid=s_produceList.produceid where tblName='"+EscapeSql(tableName)+"' and systemid='2000'";
            DataTable dt =DataSource.ExecuteQuery(strSql);
            // True only when exactly one mapping row matches; zero rows, or two or more, both give
            // false.
            if (dt.Rows[0].ItemArray[0].ToString()=="1")
            {
                return true;
            }
            else { 
                return false; 
            }
        }

        public static void executeSyn(String tableName,String synPamaName,String synPamaValue,SqlCommand cmd)
        {
            // The filter on sb.systemid makes this left join act like an inner join. Only the
            // first row's PName is used, so a mapping row must exist for the table.
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + EscapeSql(tableName) + "'";
            
            DataTable dt = DataSource.ExecuteQuery(sql);
            string prdName=dt.Rows[0].ItemArray[0].ToString();
            
            // Example: procedure P, parameter Id and value 5 give "execute P @Id='5'".
            sql = "execute " + prdName + " @" + synPamaName + "='"+EscapeSql(synPamaValue)+"'";

            

            DataSource.ExecuteNonQuery(sql, cmd);
        }
        public static void executeSyn(String tableName, String synPamaName, String synPamaValue)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + EscapeSql(tableName) + "'";

            DataTable dt = DataSource.ExecuteQuery(sql);
            string prdName = dt.Rows[0].ItemArray[0].ToString();

            sql = "execute " + prdName + " @" + synPamaName + "='" + EscapeSql(synPamaValue) + "'";

            
            
            // Unlike the overloads taking a SqlCommand, this one runs on its own through
            // ExecuteNonQueryNoTimeOut.
            DataSource.ExecuteNonQueryNoTimeOut(sql);
        }
        public static String executeSynCZ(String tableName, String synPamaName, String synPamaValue,SqlCommand cmd)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + EscapeSql(tableName) + "'";

            DataTable dt = DataSource.ExecuteQuery(sql);
            string prdName = dt.Rows[0].ItemArray[0].ToString();

            sql = "execute " + prdName + " @" + synPamaName + "='" + EscapeSql(synPamaValue) + "'";
 
            DataSource.ExecuteNonQuery(sql, cmd);
            // Returns the call text with the raw value, so O'Neil comes back as @p='O'Neil' while
            // @p='O''Neil' was executed.
            return prdName + " @" + synPamaName + "='" + synPamaValue + "'";
        }
        public static void executeSyn(String tableName, String synPamaName, String synPamaValue, SqlCommand cmd,ref string synName)
        {
            string sql = "select PName from s_produceList left join JB_SystemID_ProduceList_R as sb on s_produceList.produceid=sb.produceid where sb.systemid = '2000' and TblName='" + EscapeSql(tableName) + "'";
            
            DataTable dt = DataSource.ExecuteQuery(sql);
            // The ref parameter hands the looked-up procedure name back to the caller.
            synName = dt.Rows[0].ItemArray[0].ToString();

            sql = "execute " + synName + " @" + synPamaName + "='" + EscapeSql(synPamaValue) + "'";

            

            DataSource.ExecuteNonQuery(sql, cmd);
        }
        public static String getSynName(String tableName)
        {
            string sql = "select s_produceList.pname from JB_SystemID_ProduceList_R inner join s_produceList on JB_SystemID_ProduceList_R.produceid=s_produceList.produceid where tblName='" + EscapeSql(tableName) + "' and systemid='2000'";
            DataTable dt=DataSource.ExecuteQuery(sql);
            // With no mapping row this returns an empty string rather than reading Rows[0].
            if (dt.Rows.Count>0)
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
