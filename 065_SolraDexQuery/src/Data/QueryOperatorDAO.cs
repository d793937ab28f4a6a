/*
 * Data access for query operators through NHibernate sessions from DataSource, with raw SQL
 * through DataSource.ExecuteQuery. Each method opens and closes its own session, and the session
 * field is overwritten per call, so an instance should not serve overlapping calls. The instance's
 * UseTyp and Type properties act as filter settings and must be set before
 * GetQueryOperatorTableforType runs. Caller-supplied order clauses pass through CheckOrderBy, and
 * id lists pass through QuoteIdList, before they reach a query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.Query.Data
{
    public class QueryOperatorDAO
    {
        /// <summary>
        /// NHibernate会话工厂
        /// </summary>
        private NHibernate.ISessionFactory factory;

        /// <summary>
        /// 当前使用的NHibernate会话
        /// </summary>
        private NHibernate.ISession session;

        #region QueryOperator表数据访问方法集合
        public QueryOperatorDAO()
        {
            // Every session this DAO opens comes from this shared factory.
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 取出QueryOperator表中所有数据记录
        /// </summary>
        /// <returns>IList类型记录集合</returns>
        public IList GetQueryOperator()
        {
             session = factory.OpenSession();
             IList i = session.Find("from QueryOperator");
             session.Close();
             return i;
        }

        /// <summary>
        /// 取出QueryOperator表中特定数据记录
        /// </summary>
        /// <returns>IList类型记录集合</returns>
        public IList GetQueryOperatorforType(string forType)
        {
            session = factory.OpenSession();
            // A substring LIKE match, so "date" matches any ForType that contains it anywhere.
            IList i = session.Find("from QueryOperator where forType like '%" + QueryCommon.EscapeSql(forType) + "%'");
            session.Close();
            return i;
        }

        public IList GetQueryOperatorType(string type)
        {
            session = factory.OpenSession();
            // Same substring match, applied to the Type column.
            IList i = session.Find("from QueryOperator where Type like '%" + QueryCommon.EscapeSql(type) + "%'");
            session.Close();
            return i;
        }

        /// <summary>
        /// Enum names are Chinese identifiers. GetQueryOperatorTableforType compares the database
        /// column against the name text, not the number.
        /// </summary>
        public enum eUseTyp
        {
            组合查询=0,
            单项校核=1,
            逻辑校核=2,
            报表定义=3,
            报表定义未用=4
        }
        /// <summary>
        /// The default filter is 逻辑校核 unless a caller assigns another value.
        /// </summary>
        private eUseTyp useTyp = eUseTyp.逻辑校核;
        public eUseTyp UseTyp
        {
            get { if ((useTyp + "") == "") { return eUseTyp.逻辑校核; } else { return useTyp; } }
            set { useTyp = value; }
        }

        public enum eType
        {
            逻辑 = 0,
            关系 = 1,
            算术 = 2
        }
        /// <summary>
        /// The default filter is 逻辑 unless a caller assigns another value.
        /// </summary>
        private eType type = eType.逻辑;
        public eType Type
        {
            get { if ((type + "") == "") { return eType.逻辑; } else { return type; } }
            set { type = value; }
        }

        /// <summary>
        /// 取出QueryOperator表中所有数据记录
        /// </summary>
        /// <returns>System.Data.DataTable类型表格维护表对象类型记录集合</returns>
        public System.Data.DataTable GetQueryOperatorTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM QueryOperator");
        }

        /// <summary>
        /// 找到数据表中指定数据库记录
        /// </summary>
        /// <returns>System.Data.DataTable类型表格维护表对象类型记录集合中的指定记录</returns>
        public System.Data.DataTable GetQueryOperatorTableforType(string datatype)
        {
            string usetyp = UseTyp.ToString();
            // Filters by a ForType substring plus exact use type and type names taken from this
            // instance's properties. For example, the defaults give usetyp ='逻辑校核' and type ='逻辑'.
            return DataSource.ExecuteQuery("SELECT * FROM QueryOperator where forType like '%" + QueryCommon.EscapeSql(datatype) + "%' and usetyp ='" + usetyp + "' and type ='" + Type.ToString() + "' ");
        }

        /// <summary>
        /// 按分页设置取得IList类型数据记录对象，指定页面和页面大小确定一起数据记录，以便在分页上显示。
        /// </summary>
        /// <param name="pageno">页码</param>
        /// <param name="pagesize">页面大小</param>
        /// <param name="total">数据总和</param>
        /// <returns>QueryOperator表类型数据记录对象的IList类型数据集合</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Loads the whole table and slices it in memory; total is the full row count.
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM QueryOperator");
            total = dt.Rows.Count;
            System.Collections.IList goodslist = new System.Collections.ArrayList(pagesize);
            // pageno is zero-based: pageno 1 with pagesize 20 reads rows 20 to 39, stopping at
            // total.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                goodslist.Add(dt.Rows[i]);
            }
            return goodslist;
        }

        /// <summary>
        /// 按分页设置取得IList类型数据记录对象，指定页面和页面大小确定一起数据记录，以便在分页上显示。
        /// </summary>
        /// <param name="pageno">页码</param>
        /// <param name="pagesize">页面大小</param>
        /// <param name="total">数据总和</param>
        /// <param name="orderby">排列顺序，例如(order by)</param>
        /// <returns>QueryOperator表类型数据记录对象的IList类型数据集合</returns>
        public IList GetPageQueryOperatorSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // The clause must not include "order by" here, for example "Name desc, Id".
            System.Data.DataTable dt = DataSource.ExecuteQuery("SELECT * FROM QueryOperator order by " + CheckOrderBy(orderby, false));
            total = dt.Rows.Count;
            System.Collections.IList goodslist = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                goodslist.Add(dt.Rows[i]);
            }
            return goodslist;
        }

        /// <summary>
        /// 按主键取得QueryOperator对象，查找条件Id值
        /// </summary>
        /// <param name="id">主键Id</param>
        /// <returns>QueryOperator对象</returns>
        public QueryOperator GetQueryOperator(string id)
        {
            session = factory.OpenSession();
            // The id is escaped and compared as a quoted literal against the integer Id.
            IList i = session.Find("from QueryOperator d where d.Id='" + QueryCommon.EscapeSql(id) + "'");
            session.Close();
            if (i.Count > 0)
                return (QueryOperator)(i[0]);
            return null;
        }

        /// <summary>
        /// 根据主键修改QueryOperator数据库表数据记录
        /// </summary>
        /// <param name="table">要修改的QueryOperator对象数据记录</param>
        /// <param name="id">数据记录Id</param>
        /// <returns>成功修改QueryOperator对象数据记录</returns>
        public QueryOperator Update(QueryOperator table, string id)
        {
            // int.Parse throws for text that is not a whole number, before any session opens.
            return Update(table, int.Parse(id));
        }

        /// <summary>
        /// 根据主键修改QueryOperator数据库表数据记录
        /// </summary>
        /// <param name="table">要修改的QueryOperator对象数据记录</param>
        /// <param name="id">数据记录Id</param>
        /// <returns>成功修改QueryOperator对象数据记录</returns>
        public QueryOperator Update(QueryOperator table, int id)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // Attaches the object under the given Id; the commit writes its current values.
                session.Update(table, id);
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the session when an exception skipped the close inside try.
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }

            return table;

        }

        /// <summary>
        /// 按主键删除QueryOperator数据库表中指定的单个数据记录
        /// </summary>
        /// <param name="id">Id值</param>
        public void Delete(string id)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // NHibernate loads the matching objects and deletes them inside the transaction.
                session.Delete("from QueryOperator where Id ='" + QueryCommon.EscapeSql(id) + "'");
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }
        }

        /// <summary>
        /// 按主键删除QueryOperator数据库表中指定的多个数据记录
        /// </summary>
        /// <param name="idArray">Id的数组，以逗号隔开</param>
        public void DeleteArray(string idArray)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // For example, "1, '2'" becomes "'1','2'".
                session.Delete("from QueryOperator where Id in (" + QuoteIdList(idArray) + ")");
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }

        }
        public IList GetQueryOperatorSort(string orderby)
        {
            session = factory.OpenSession();
            IList i;
            if ((orderby ?? "") != "")
                i = session.Find("from QueryOperator " + CheckOrderBy(orderby, true));
            else
                i = session.Find("from QueryOperator");
            session.Close();
            return i;
        }
        /// <summary>
        /// 往QueryOperator数据库表中增加新记录
        /// </summary>
        /// <param name="table">QueryOperator对象数据类型</param>
        /// <returns>QueryOperator对象数据类型</returns>
        public QueryOperator Save(QueryOperator table)
        {
            session = null;
            NHibernate.ITransaction ts = null;
            try
            {
                session = factory.OpenSession();
                ts = session.BeginTransaction();
                // Inserts the row inside the transaction and returns the same instance.
                session.Save(table);
                ts.Commit();
                session.Close();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null)
                    if (session.IsOpen)
                        session.Close();
            }
            return table;
        }
        #endregion

        private static string CheckOrderBy(string orderby, bool keyword)
        {
            // Accepts comma-separated names made of word characters and dots, each optionally
            // followed by asc or desc, ignoring case. When keyword is true, a leading "order by"
            // is required.
            string pattern = @"^\s*" + (keyword ? @"order\s+by\s+" : "") + @"[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*\s*$";
            // Null or any other text throws ArgumentException. A match is returned unchanged.
            if (orderby == null || !Regex.IsMatch(orderby, pattern, RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return orderby;
        }

        private static string QuoteIdList(string idArray)
        {
            string[] ids = idArray.Split(',');
            for (int k = 0; k < ids.Length; k++)
                ids[k] = "'" + QueryCommon.EscapeSql(ids[k].Trim().Trim('\'')) + "'";
            return string.Join(",", ids);
        }
    }
}
