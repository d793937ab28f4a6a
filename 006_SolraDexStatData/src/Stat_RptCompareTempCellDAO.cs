/*
 * Reads and writes Stat_RptCompareTempCell rows through NHibernate sessions from
 * DataSource.GetSessionFactory and through raw SQL via DataSource.ExecuteQuery.
 * Common.InsertOrUpdate depends on three members here: GetRecordID finds the existing row for a
 * current cell, then Save inserts a new row or Update rewrites the found one. Session methods
 * store the session in a shared field, open it on each call and close it before returning, and
 * writes are committed inside a transaction. Strings placed in queries go through Escape,
 * QuoteIdList or CheckOrderBy first.
 */
using System;
using System.Data;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Transform;
using System.Collections;


namespace SolraDex.Stat.Data
{  //方便存储默认模式下的可供比较的形式（relrid，本次，base形式）。

    /// <summary>
    /// Stat_RptCompareTempCell相关数据的操作方法，包括Stat_RptCompareTempCell数据的增加（Save）、删除（Delete）
    ///、修改（Update）、查询（Get）
    /// </summary>
    public class Stat_RptCompareTempCellDAO
    {
        // 通过在这里定义Session以保证任何一个使用Stat_RptCompareTempCellDAO类的方法同属于一个Session
        private ISessionFactory factory = null;
        /// <summary>
        /// Reassigned by every session method, so after a call it holds a closed session.
        /// </summary>
        private ISession session = null;

        //返回定义的对象
        public Stat_RptCompareTempCellDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Allows only letters, digits, underscore, dot, comma, space and square brackets. "RowId
        /// desc, ColId" passes, while anything containing quotes, dashes or parentheses throws
        /// ArgumentException; null is returned unchanged.
        /// </summary>
        private static string CheckOrderBy(string orderby)
        {
            foreach (char c in (orderby ?? ""))
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == ',' || c == ' ' || c == '[' || c == ']'))
                    throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// Splits on commas, trims spaces and single quotes from each part, and rewrites each part
        /// as a quoted canonical Guid. A part that is not a Guid throws FormatException, and so
        /// does an empty or null list.
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] parts = (idArray ?? "").Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
            return string.Join(",", parts);
        }

        /// <summary>
        /// 取得所有的Stat_RptCompareTempCell记录。
        /// </summary>
        /// <returns>Stat_RptCompareTempCell对象集合。</returns>
        public IList GetStat_RptCompareTempCell()
        {
            // Returns entity objects, whereas the Table and Page methods return DataTable data.
            session = factory.OpenSession();
            IList result = session.Find("from Stat_RptCompareTempCell");
            session.Close();

            return result;
        }

        //取得所有的Stat_RptCompareTempCell记录，返回DataTable
        public DataTable GetStat_RptCompareTempCellTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptCompareTempCell");
        }

        /// <summary>
        /// 获得表Stat_RptCompareTempCell中的前 pagesize 条记录，记录集通过 total 返回。pageno指定第几页记录,
        /// </summary>
        /// <param name="pageno">第几页</param>
        /// <param name="pagesize">页长度</param>
        /// <param name="total">返回记录总数</param>
        /// <returns>Stat_RptCompareTempCell集合</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            DataTable DT = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCompareTempCell");
            total = DT.Rows.Count;
            IList list = new ArrayList(pagesize);

            // Pages are zero-based and sliced in memory after reading all rows. For example,
            // pageno 1 with pagesize 20 and 30 rows yields rows 20 to 29, and total is set to 30.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                list.Add(DT.Rows[i]);

            return list;
        }

        /// <summary>
        /// 获得表Stat_RptCompareTempCell中的记录集（带排序功能），记录集通过 total 返回。pageno指定第几页记录
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="orderby"></param>
        /// <returns> Stat_RptCompareTempCell集合</returns>
        public IList GetPageStat_RptCompareTempCellSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // The whole orderby string follows "order by", for example "RowId, ColId", and it is
            // checked character by character first.
            DataTable DT = DataSource.ExecuteQuery("SELECT * FROM Stat_RptCompareTempCell order by " + CheckOrderBy(orderby));
            total = DT.Rows.Count;
            IList list = new ArrayList(pagesize);

            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
                list.Add(DT.Rows[i]);

            return list;
        }

        /// <summary>
        /// 取得指定ID的Stat_RptCompareTempCell（string类型）
        /// </summary>
        /// <param name="Id">Stat_RptCompareTempCell的ID</param>
        /// <returns>Stat_RptCompareTempCell对象</returns>
        public Stat_RptCompareTempCell GetStat_RptCompareTempCell(string id)
        {
            // A malformed or null id throws before any session is opened.
            return GetStat_RptCompareTempCell(new Guid(id));
        }

        /// <summary>
        /// 取得指定ID的Stat_RptCompareTempCell（Guid类型）
        /// </summary>
        /// <param name="Id">Stat_RptCompareTempCell的ID</param>
        /// <returns>Stat_RptCompareTempCell对象</returns>
        public Stat_RptCompareTempCell GetStat_RptCompareTempCell(Guid id)
        {
            session = factory.OpenSession();
            // Looks the row up by RecordId and returns null when no row matches.
            IList result = session.Find("from Stat_RptCompareTempCell d where d.RecordId='" + id.ToString() + "'");
            session.Close();

            if (result.Count > 0)
                return (Stat_RptCompareTempCell)result[0];
            else return null;
        }
        /// <summary>
        /// Returns the RecordID of the row matching tid, relation key, row and column, or an empty
        /// string when none exists. The Last* fields are ignored, and with several matches the
        /// first row returned wins.
        /// </summary>
        public string GetRecordID(Stat_RptCompareTempCell table)
        {
            session = factory.OpenSession();
            string sql = "Select RecordID from Stat_RptCompareTempCell d where d.tid = '{0}' and d.relrid ='{1}' and d.rowid='{2}' and d.colid='{3}'";
            DataTable GetTable2;
            // Guid and int values format without quotes of their own, so they need no escaping;
            // for example, RowId 3 becomes '3' inside the template.
            sql = string.Format(sql, table.Tid, table.RelRid, table.RowId, table.ColId);
            GetTable2 = DataSource.ExecuteQuery(sql);
            if (GetTable2.Rows.Count > 0)
                return GetTable2.Rows[0][0].ToString();
            else
                return "";
        }


        #region 修改Table
        /// <summary>
        /// 修改Stat_RptCompareTempCell对象
        /// </summary>
        /// <param name="Table">Stat_RptCompareTempCell对象</param>
        /// <param name="Id">Stat_RptCompareTempCell的ID（Guid类型）</param>
        public Stat_RptCompareTempCell Update(Stat_RptCompareTempCell table, Guid id)
        {
            session = null;
            ITransaction trans = null;

            try
            {
                // session.Update applies the object's values to the row with the supplied id,
                // which InsertOrUpdate takes from GetRecordID.
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // 修改记录
                session.Update(table, id);
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                // Closes only a session left open by an exception, since the normal path has
                // already closed it.
                if (session != null && session.IsOpen)
                    session.Close();
            }

            return table;
        }
        public Stat_RptCompareTempCell Update(Stat_RptCompareTempCell table, string id)
        {
            // Converts the string id with new Guid, which throws for malformed input.
            return Update(table, new Guid(id));
        }

        #endregion

        #region 删除Table
        public string GetTidName(string id)
        {
            if ((id ?? "") == "") return "";
            return DataSource.ExecuteScalar("Select Tid from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='" + Escape(id) + "'") + "";
        }
        /// <summary>
        /// 取得主表的标题名和ID
        /// </summary>
        /// <returns></returns>
        public object[] GetFkTidPair()
        {
            string sql;

            sql = "Select Tid,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
            DataTable df = DataSource.ExecuteQuery(sql);

            IList l1 = new ArrayList();
            IList l2 = new ArrayList();

            foreach (DataRow dr in df.Rows)
            {
                l1.Add(dr[0]);
                l2.Add(dr[1]);
            }

            object[] obj = { l1, l2 };

            return obj;
        }

        /// <summary>
        /// 删除指定ID的Stat_RptCompareTempCell对象
        /// </summary>
        /// <param name="Id">Stat_RptCompareTempCell的ID</param>
        public void Delete(string id)
        {
            session = null;
            ITransaction trans = null;

            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // Deletes the rows whose RecordId equals the escaped id; when nothing matches,
                // nothing is deleted.
                session.Delete("from Stat_RptCompareTempCell where RecordId ='" + Escape(id) + "'");
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }

        /// <summary>
        /// 根据条件删除表Stat_RptCompareTempCell的对象
        /// </summary>
        /// <param name="idArray"></param>
        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction trans = null;

            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // QuoteIdList runs before the delete, so one malformed id throws, nothing is
                // committed, and the finally block closes the session.
                session.Delete("from Stat_RptCompareTempCell where RecordId in (" + QuoteIdList(idArray) + ")");
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        #endregion

        /// <summary>
        /// 获得表Stat_RptCompareTempCell的列表
        /// </summary>
        /// <param name="orderby">排序语句</param>
        /// <returns>Stat_RptCompareTempCell集合</returns>
        public IList GetStat_RptCompareTempCellSort(string orderby)
        {
            session = factory.OpenSession();
            IList result;
            // A non-empty orderby is appended to the from clause, so it must be a whole tail such
            // as "order by RowId" made only of the allowed characters.
            if ((orderby ?? "") != "")
                result = session.Find("from Stat_RptCompareTempCell " + CheckOrderBy(orderby));
            else
                result = session.Find("from Stat_RptCompareTempCell");
            session.Close();

            return result;
        }

        #region 往库里增加表数据

        /// <summary>
        /// 存储一条（或修改一条）Stat_RptCompareTempCell的资料
        /// </summary>
        /// <param name="table">Stat_RptCompareTempCell对象</param>
        public Stat_RptCompareTempCell Save(Stat_RptCompareTempCell table)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Inserts under the entity's own RecordId, which is a fresh Guid unless the caller
                // replaced it.
                session.Save(table);
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            { throw e; }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }

            return table;
        }
        #endregion
    }
}
