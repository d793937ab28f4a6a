/*
 * Gives the rest of the data layer two routes to one SQL Server database: an NHibernate session
 * factory kept in a shared static field, and plain ADO.NET calls that run SQL text built by string
 * concatenation. The factory is built lazily from the mappings in the SolraDex.SystemManage.Data
 * assembly unless ManualConfig is set, in which case ConfigFactory has to run first with an
 * explicit server, login and database. The direct helpers read their connection string from app
 * settings, but ExecuteNonQueryLst switches to ManualConnStr when that flag is set. Callers quote
 * values with EscapeSql or splitByComma before the text reaches ExecuteQuery, ExecuteScalar or the
 * non-query methods.
 */
using System;
using System.Data;
using System.Web;
using NHibernate;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
using NHibernate.Cfg;
using System.Configuration;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using System.Collections;
using SolraDex.DXA.Adapter.NodeManage;
using NHibernate.Dialect;

namespace SolraDex.SystemManage.Data
{
    public class DataSource
    {
        /// <summary>
        /// Shared factory, null until GetSessionFactory or ConfigFactory builds one; ConfigFactory
        /// replaces any factory already present.
        /// </summary>
        private static ISessionFactory factory = null;

        public DataSource()
        {
        }

        /// <summary>
        /// When true, GetSessionFactory stops building a factory itself and ExecuteNonQueryLst
        /// connects with ManualConnStr instead of the DBConStr setting.
        /// </summary>
        private static bool manualConfig = false;

        public static bool ManualConfig
        {
            get { return manualConfig; }
            set { manualConfig = value; }
        }

        /// <summary>
        /// Read only by ExecuteNonQueryLst while ManualConfig is true; the factory from
        /// ConfigFactory keeps its own connection string, so the two are set separately.
        /// </summary>
        public static string ManualConnStr = "";

        public static ISessionFactory GetSessionFactory()
        {
            // With ManualConfig true and no factory yet built by ConfigFactory, nothing is built
            // and null is returned; otherwise the first call builds the factory and later calls
            // return that same instance.
            if (factory == null && !manualConfig)
            {
                NHibernate.Cfg.Configuration configuration = new NHibernate.Cfg.Configuration();
                configuration.AddAssembly("SolraDex.SystemManage.Data");
                factory = configuration.BuildSessionFactory();
            }
            return factory;
        }

        public static void ConfigFactory(string server, string user, string pwd, string db)
        {
            // Each call starts from a fresh configuration and overwrites the shared factory,
            // whatever ManualConfig holds.
            NHibernate.Cfg.Configuration conf = new NHibernate.Cfg.Configuration();
            conf = conf.SetProperty("hibernate.show_sql", "false");
            conf = conf.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            conf = conf.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            conf = conf.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            // For server S, user U, password P and database D this yields Persist Security
            // Info=False;User ID=U;password=P;database=D;server=S.
            conf = conf.SetProperty("hibernate.connection.connection_string", string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}", user, pwd, db, server));
            conf = conf.AddAssembly("SolraDex.SystemManage.Data");
            factory = conf.BuildSessionFactory();
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        internal static string EscapeSql(string value)
        {
            // Doubling each single quote lets the value sit inside a T-SQL quoted literal, e.g.
            // it's becomes it''s; null is passed through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 执行SQL语句字符串并返回影响记录数 
        /// </summary>
        /// <returns> SQL语句字符串</returns>
        public static bool ExecuteSQLCommand(string cmSQL)
        {
            // Open and BeginTransaction run before the try, so a connection failure throws to the
            // caller; only a failing statement is rolled back and reported as false, and true
            // means the commit succeeded.
            using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]))
            {
                cn.Open();
                SqlCommand cm = cn.CreateCommand();
                SqlTransaction transaction = cn.BeginTransaction();
                cm.Transaction = transaction;
                cm.Connection = cn;
                try
                {
                    cm.CommandText = cmSQL;
                    cm.ExecuteNonQuery();
                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    return false;
                }
            }
        }

        public static void ExecuteNonQuery(string sql)
        {
            // Runs the statement without a transaction and returns nothing; any exception from
            // opening or executing reaches the caller.
            SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// 执行简单查询并返回DataTable
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
       
        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dt = null;
            try
            {
                // Only the first table of the result is returned, so a batch with several SELECT
                // statements yields just the first result set.
                dt = SqlHelper.ExecuteDataset(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                // The new message is the SQL text followed directly by the original exception's
                // text, so the failing statement appears with the error.
                throw new ApplicationException(sql + e);
            }
            return dt;
        }

        public static bool UpdateDataTable(DataTable dt)
        {
            // The top 0 query fetches only the schema, which SqlCommandBuilder needs to generate
            // INSERT, UPDATE and DELETE commands; dt.TableName must therefore be the database
            // table name.
            using (SqlDataAdapter da = new SqlDataAdapter("select top 0 * from " + dt.TableName, System.Configuration.ConfigurationSettings.AppSettings["DBConstr"]))
            {
                SqlCommandBuilder cb = new SqlCommandBuilder(da);
                try
                {
                    // dt must belong to a DataSet, since the update goes through dt.DataSet; only
                    // rows whose RowState shows a change are sent.
                    da.Update(dt.DataSet, dt.TableName);
                    // AcceptChanges applies to the whole DataSet, so pending changes in its other
                    // tables are also marked unchanged even though they were not written.
                    dt.DataSet.AcceptChanges();
                }
                catch (Exception ex)
                {
                    // Errors are wrapped without the SQL text; reaching the end returns true, so
                    // callers learn of failure only through the exception.
                    throw new ApplicationException("" + ex);
                }
            }
            return true;
        }

        /// <summary>
        /// 执行简单查询并返回DataTable
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object ExecuteScalar(string sql)
        {
            object dt = null;
            try
            {
                // The result comes straight from SqlHelper.ExecuteScalar; failures are wrapped
                // like ExecuteQuery's, with the SQL text first.
                dt = SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString(), CommandType.Text, sql);
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;
        }

        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            // pageno is zero-based: total 25, pagesize 10, pageno 0 gives pageCount 3,
            // currentPageno 1, nextPageno 1, pageLast 2 and no prePageno. A total of 0 keeps
            // pageCount at 1; a pagesize of 0 with a positive total throws DivideByZeroException.
            int pageCount = 1;
            if (total > pagesize)
                pageCount = total % pagesize == 0 ? total / pagesize : total / pagesize + 1;
            form.Ctx.Put("currentPageno", pageno + 1);
            // prePageno and nextPageno are written only when such a page exists, so their absence
            // marks the first or last page.
            if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageCount - 1) form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);
        }

        /// <summary>
        /// 返回区分多个由逗号分隔的字符条件
        /// </summary>
        /// <param name="strComma">由逗号分隔的字符</param>
        /// <param name="columnName">查询对应的字段</param>
        /// <returns></returns>
        public static string splitByComma(string strComma, string columnName)
        {
            // A value without commas gives a single comparison such as col='a'; the Contains call
            // throws NullReferenceException when strComma is null.
            string strColumnName = columnName + "='" + EscapeSql(strComma) + "'";
            if (strComma.Contains(","))
            {
                strColumnName = "";
                foreach (string strSplit in strComma.Split(','))
                {
                    strColumnName += columnName + "='" + EscapeSql(strSplit) + "' or ";
                }
                // Removing the last three characters drops the final or and its space, so a,b with
                // column x gives (x='a' or x='b' ); empty pieces become x=''.
                strColumnName = "(" + strColumnName.Substring(0, strColumnName.Length - 3) + ")";
            }
            return strColumnName;
        }
        /// <summary>
        /// 采用事务执行数据库语句
        /// </summary>
        /// <param name="arrSQLst">语句列表</param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            string err = "";
            // Each entry's ToString text runs in list order inside one transaction on one
            // connection; an empty list just commits an empty transaction.
            SqlConnection cnn = new SqlConnection(manualConfig ? ManualConnStr : ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction mytrans = null;
            try
            {
                cnn.Open();
                mytrans = cnn.BeginTransaction();
                SqlCommand cmd;
                for (int i = 0; i < arrSQLst.Count; i++)
                {
                    cmd = new SqlCommand(arrSQLst[i].ToString(), cnn, mytrans);
                    cmd.ExecuteNonQuery();
                }
                mytrans.Commit();
            }
            catch (Exception ex)
            {
                // mytrans is still null when Open or BeginTransaction fails, so rollback is
                // attempted only once a transaction exists; the exception is then rethrown and
                // finally closes the connection.
                if (mytrans != null)
                {
                    mytrans.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
            }
        }

        /// <summary>
        /// Builds a DataSet of delete, add and update tables from comma-separated ID lists, chosen
        /// by opptype1 and opptype2; the returned string is empty in every case.
        /// </summary>
        public string UpLoadMsg(string nodeid, string curNodeName, string listadd, string opptype1, string listup, string opptype2)//上传功能
        {
            string MsgPath = Constant.AppPath + @"MessageLog\NodeLog\";
            string DataBase = System.Configuration.ConfigurationManager.AppSettings["DBConStr"].ToString();
            string sqlnodeid1 = "select NodeID from z_nodetree where name='" + EscapeSql(curNodeName) + "'";
            string curnodeid1 = ExecuteScalar(sqlnodeid1).ToString();
            string sqlnodeid2 = "select CValue from s_constant where cname='dbtype'";
            string dbtype = ExecuteScalar(sqlnodeid2).ToString();
            string tablename = "s_node_constant_r";
            DataSet ds = new DataSet();
            // With add and delete together, listup holds the constant ID first and relation IDs
            // after it: C,R1,R2 gives delete rows R1 and R2, each with ConstantID C and the given
            // nodeid.
            if (opptype1 == "add" && opptype2 == "delete")
            {
                string[] split = listup.Split(',');
                string constantid = split[0].ToString();
                //先创建写入新建返回的datatable
                DataTable dtDelete = new DataTable("delete");
                DataColumn dc = new DataColumn("ID");
                dc.DataType = typeof(System.String);
                dtDelete.Columns.Add(dc);
                dc = new DataColumn("ConstantID");
                dc.DataType = typeof(System.String);
                dtDelete.Columns.Add(dc);
                dc = new DataColumn("NodeID");
                dc.DataType = typeof(System.String);
                dtDelete.Columns.Add(dc);

                for (int k = 1; k < split.Length; k++)
                {
                    DataRow dr = dtDelete.NewRow();
                    dr["ID"] = split[k].ToString();
                    dr["ConstantID"] = constantid;
                    dr["NodeID"] = nodeid;
                    dtDelete.Rows.Add(dr);
                }
                ds.Tables.Add(dtDelete);
                // The add table here holds the s_nodetype_constant_r rows for that constant and
                // for the node type that z_nodetree records for nodeid.
                string sqlde = "select * from s_nodetype_constant_r where constantid='" + EscapeSql(constantid) + "'";
                sqlde += "and nodetype=(select nodetype from z_nodetree where nodeid='" + EscapeSql(nodeid) + "')";
                DataTable dt = ExecuteQuery(sqlde);
                dt.TableName = "add";
                // Copy is needed because the query's table already belongs to the DataSet
                // ExecuteQuery took it from, and a DataTable can belong to only one DataSet.
                DataTable dtadd = dt.Copy();
                ds.Tables.Add(dtadd);
            }
            else
            {
                // Here listadd serves as the ConstantID of every delete row; in the add case below
                // it is instead the single s_node_constant_r id to fetch.
                if (opptype2 == "delete" && listup != "")
                {
                    string[] splitdelete = listup.Split(',');
                    string constaintid = listadd;
                    DataTable dtdelete = new DataTable("delete");
                    DataColumn dc = new DataColumn("ID");
                    dc.DataType = typeof(System.String);
                    dtdelete.Columns.Add(dc);
                    dc = new DataColumn("ConstantID");
                    dc.DataType = typeof(System.String);
                    dtdelete.Columns.Add(dc);
                    dc = new DataColumn("NodeID");
                    dc.DataType = typeof(System.String);
                    dtdelete.Columns.Add(dc);
                    for (int i = 0; i < splitdelete.Length; i++)
                    {
                        DataRow drdelete = dtdelete.NewRow();
                        drdelete["ID"] = splitdelete[i].ToString();
                        drdelete["ConstantID"] = constaintid;
                        drdelete["NodeID"] = nodeid;
                        dtdelete.Rows.Add(drdelete);
                    }
                    ds.Tables.Add(dtdelete);
                }
                if (opptype1 == "add" && listadd != "")
                {
                    string sqladd = "select * from s_node_constant_r where id='" + EscapeSql(listadd) + "'";
                    DataTable dtsqladd = ExecuteQuery(sqladd);
                    dtsqladd.TableName = "add";
                    DataTable dtaddnew = dtsqladd.Copy();
                    ds.Tables.Add(dtaddnew);
                }
            }
            // Runs after either branch: a,b becomes where id= 'a'or id = 'b', and the matching
            // rows form the update table.
            if (opptype2 == "update" && listup != "") 
            {
                string sqlupdate = "select * from s_node_constant_r where ";
                string[] splitupdate = listup.Split(',');
                for (int i = 0; i < splitupdate.Length; i++)
                {
                    if (i == 0)
                        sqlupdate += "id= '" + EscapeSql(splitupdate[i]) + "'";
                    else
                        sqlupdate += "or id = '" + EscapeSql(splitupdate[i]) + "'";
                }
                DataTable dtsqlupdate = ExecuteQuery(sqlupdate);
                dtsqlupdate.TableName = "update";
                DataTable dtupdatenew = dtsqlupdate.Copy();
                ds.Tables.Add(dtupdatenew);
            }
            NodeUpdate nodeupdate = new NodeUpdate();
            string strdtaddtable = "";
            return strdtaddtable;
        }

        public DataTable GetTableColumnNames(DataTable dt)
        {
            // Returns one row per column of dt, in column order, with the column name in Name; a
            // table with no columns gives an empty result.
            DataTable dtName = new DataTable();
            DataColumn dc = new DataColumn("Name");
            dc.DataType = typeof(System.String);
            dtName.Columns.Add(dc);
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                DataRow dr = dtName.NewRow();
                dr["Name"] = dt.Columns[i].ColumnName;
                dtName.Rows.Add(dr);

            }
            return dtName;
        }
    }
}
