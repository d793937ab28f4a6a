/*
 * Runs SQL for callers through one static entry point, passing it to MySqlHelper for MySQL or to
 * SqlHelper and SqlClient for SQL Server. Most SQL Server calls use the connection string read
 * once from the DBConStr setting; the two-argument ExecuteQuery can pick other settings, and the
 * link-server overload rewrites server names from an XML file before taking the MySQL path.
 * Queries return only the first result table. Most members return null for null or empty SQL and
 * rethrow failures as ApplicationException carrying the SQL.
 */
using System;
using System.Collections;
using System.Data;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Xml;
using SolraDex.BAP.Util;
using System.Configuration;

namespace SolraDex.BAP.Util.DB
{
    public class DataSource
    {
        private static bool manualConfig = false;
        
        public static bool ManualConfig
        {
            set { DataSource.manualConfig = value; }
            get { return DataSource.manualConfig; }
        }

        public DataSource()
        {}

        #region 执行数据操作:增/删/改

        /// <summary>
        /// Read once, on first use of the class, so a later change to DBConStr is not seen here.
        /// The MySQL paths ignore this field and read DBConStr themselves inside MySqlHelper.
        /// </summary>
        private static string ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"];

        public static void ExecuteNonQuery(string sql, CommandType type, SqlParameter[] parms)
        {
            // Null or empty SQL does nothing, but SQL made only of whitespace still goes to the
            // database.
            if ((sql??"")=="")	return;

            try
            {
                // Plain text with no parameters runs through MySqlHelper.ExecuteDataset(string),
                // so the statement is rewritten by GetSQLStr. Other calls run on SQL Server with
                // the given type and parms.
                if (type == CommandType.Text && parms == null)
                    MySqlHelper.ExecuteDataset(sql); 
                else
                    SqlHelper.ExecuteDataset(ConnectionString, type, sql, parms);
            }
            catch (Exception e)
            {
                // The message is the SQL followed directly by the exception's ToString, so it
                // holds both the statement and the inner stack trace. The original exception is
                // not set as InnerException.
                throw new ApplicationException(sql + e);
            }
        }

        public static void ExecuteNonQuery(string sql)
        {
            ExecuteNonQuery(sql, CommandType.Text, null);
        }

        /// <summary>
        /// A null parms still takes the SqlHelper path here, because the MySQL branch also requires
        /// CommandType.Text.
        /// </summary>
        public static void ExecuteNonQuery(string spname, SqlParameter[] parms)
        {
            ExecuteNonQuery(spname, CommandType.StoredProcedure, parms);
        }

        #endregion

        #region 执行查询/统计

        public static DataTable ExecuteQuery(string sql, CommandType type, SqlParameter[] parms)
        {
            if ((sql??"")=="")	return null;

            DataTable dt=null;
            try
            {

                dt=SqlHelper.ExecuteDataset(ConnectionString,type,sql,parms).Tables[0];


            }
            catch(Exception e)
            {
                throw new ApplicationException(sql + e);
            }

            return dt;
        }


        /// <summary>
        /// A MySqlParameter[] argument selects this overload. The SQL runs through MySqlHelper,
        /// which rewrites it with GetSQLStr and reads DBConStr itself.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, CommandType type, MySqlParameter[] parms)
        {
            if ((sql ?? "") == "") return null;

            DataTable dt = null;
            try
            {

                dt = MySqlHelper.ExecuteDataset(sql, parms).Tables[0];


            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }

            return dt;
        }


        /// <summary>
        /// "qy" or "gzw" selects the DBConStrQY or DBConStrGZW setting, read on each call. Any
        /// other code, or a missing setting, falls back to ConnectionString, so ("...", "qy") with
        /// DBConStrQY unset runs on the default database. Empty SQL is not rejected here.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, string strDBType)
        {
            DataTable dt=null;
            try
            {
                string gx = System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"];
                string gw = System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"];
                if (strDBType == "qy" && gx != null)
                    dt = SqlHelper.ExecuteDataset(gx, CommandType.Text, sql).Tables[0];
                else if (strDBType == "gzw" && gw != null)
                    dt = SqlHelper.ExecuteDataset(gw, CommandType.Text, sql).Tables[0];
                else
                    dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, sql).Tables[0];
            }
            catch(Exception e)
            {
                throw new ApplicationException(sql + e);
            }

            return dt;
        }
        public static DataTable ExecuteQuery(string sql)
        {
            if ((sql ?? "") == "") return null;

            DataTable dt = null;
            try
            {

                dt = MySqlHelper.ExecuteDataset(sql).Tables[0];
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }

            return dt;
        }

        //执行查询/统计
        public static DataTable ExecuteQuery(string sql, CommandType type, SqlParameter[] parms,int ct)
        {
            if ((sql ?? "") == "") return null;

            // This overload drives SqlClient directly so it can set CommandTimeout: ct is in
            // seconds, and 0 means no limit.
            SqlConnection cn=new SqlConnection(ConnectionString);
            DataTable dt = null;

            try
            {
                cn.Open();
                SqlCommand cd=cn.CreateCommand();
                cd.CommandType=type;
                cd.CommandText=sql;
                cd.CommandTimeout=ct;
                // The parameters stay attached to this command, so the same SqlParameter objects
                // cannot be added to another command afterwards.
                if(parms!=null)
                    for(int i=0;i<parms.Length;i++)
                    {
                        cd.Parameters.Add(parms[i]);
                    }
                SqlDataAdapter da=new SqlDataAdapter(cd);
                DataSet ds=new DataSet();
                // Fill leaves an already open connection open; the explicit Close handles success
                // and the finally block handles failure.
                da.Fill(ds);
                dt=ds.Tables[0];
                cn.Close();

            }
            catch(Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            finally	{if (cn.State==System.Data.ConnectionState.Open) cn.Close();}
            return dt;
        }

        //执行查询/统计
        public static DataTable ExecuteQuery(string sql, int ct)
        {
            DataTable dt;		
            dt = ExecuteQuery(sql, CommandType.Text, null, ct);
            return dt;
        }

        //执行查询/统计
        public static DataTable ExecuteQuery(string strAppPath, string sql, bool isSpanDB)
        {
            DataTable dt=null;

            try
            {
                // strAppPath is joined without a separator, so it must already end with a
                // backslash.
                if (isSpanDB) //需要进行跨库处理时替换SQL客户端服务器名称
                {
                    //链接服务器配置文件
                    string strFilePath = strAppPath + "modules\\DBLink\\Config\\LinkServerConfig.xml";
                    XmlDocument xmlDoc = new XmlDocument();
                    // A missing file or a missing ServerRoot element is caught below and rethrown
                    // as ApplicationException with the SQL.
                    xmlDoc.Load(strFilePath);
                    XmlNodeList xmlNodeList = xmlDoc.SelectSingleNode("ServerRoot").SelectNodes("linkServer");
                    foreach (XmlNode xmlNode in xmlNodeList)
                    {
                        // Each linkServer maps desc to linkName, but only after a space and before
                        // a dot. With desc "A" and linkName "B", " A.tbl" becomes " B.tbl"; an
                        // alias at the very start of the SQL or after a newline is not replaced.
                        XmlElement xmlElement = (XmlElement)xmlNode;
                        //链接服务器别名加“.”匹配SQL里面服务器的名称
                        sql = sql.Replace(" " + xmlElement.GetAttribute("desc") + ".", " " + xmlElement.GetAttribute("linkName") + ".");
                    }
                }

                dt = ExecuteQuery(sql);
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }

            return dt;
        }

        //执行查询/统计(得到事务锁)
        public static DataTable ExecuteQuery_ISOLATIONLEVEL(string sql, e_TRANSACTION_ISOLATION_LEVEL lev)
        {
            if ((sql ?? "") == "") return null;

            DataTable dt = null;
            try
            {
                // The enum's integer value indexes the level names, so SNAPSHOT (3) gives "SET
                // TRANSACTION ISOLATION LEVEL SNAPSHOT begin tran ... commit tran". The session is
                // then reset to READ COMMITTED. An error report shows this wrapped text.
                sql = "SET TRANSACTION ISOLATION LEVEL " 
                    + TRANSACTION_ISOLATION_LEVEL[(int)lev] + "   "
                    +" begin tran "
                    + sql
                    +" commit tran   "
                    +"  SET TRANSACTION ISOLATION LEVEL   READ COMMITTED " ;
                dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;
        }

        public static object ExecuteScalar(string sql)
        {
            object obj = null;

            try
            {
                // Goes through MySqlHelper, so GetSQLStr applies; the result is the first column
                // of the first row, or null when there are no rows.
                obj = MySqlHelper.ExecuteScalar(sql);

            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return obj;
        }
        //Transaction Execute
        //执行数组的 sql 语句，需要事务，用于执行复杂的的事务操作。 
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            // All statements share one connection and one transaction, so any failure rolls back
            // every earlier one. The exception is rethrown unwrapped. Each element is sent as its
            // ToString() text; an empty list commits an empty transaction.
            SqlConnection cn = new SqlConnection(ConnectionString);
            SqlTransaction trans = null;
            try
            {
                cn.Open();
                trans = cn.BeginTransaction();
                SqlCommand cd;
                for (int i = 0; i < arrSQLst.Count; i++)
                {
                    cd = new SqlCommand(arrSQLst[i].ToString(), cn, trans);
                    cd.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch (Exception e)
            {
                // trans is still null when Open or BeginTransaction failed, so there is nothing to
                // roll back.
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw e;
            }
            finally { if (cn.State == System.Data.ConnectionState.Open) cn.Close(); }
        }
        #endregion


        //------------------------------------------------------------------------
        #region 内部公共定义
        private static string[] TRANSACTION_ISOLATION_LEVEL = new string[] {
		        "READ UNCOMMITTED", //对应READ_UNCOMMITTED事务锁
		        "READ COMMITTED",//对应READ_COMMITTED事务锁
		        "REPEATABLE READ", //对应REPEATABLE_READ事务锁
		        "SNAPSHOT",//对应SNAPSHOT事务锁
                 "SERIALIZABLE"//对应SERIALIZABLE事务锁
	        };

        /// <summary>
        /// Each value is the index of its name in TRANSACTION_ISOLATION_LEVEL, so the two must keep
        /// the same order; a new level needs an entry at the same position in both.
        /// </summary>
        public enum e_TRANSACTION_ISOLATION_LEVEL
        {
            READ_UNCOMMITTED = 0, //容许脏读
            READ_COMMITTED = 1, //无脏读
            REPEATABLE_READ = 2, //无脏读和虚读
            SNAPSHOT = 3, //在修改数值时发出错误消息，忽略修改。
            SERIALIZABLE = 4//无脏读、虚读或笞?
        }
        #endregion
    }
}
