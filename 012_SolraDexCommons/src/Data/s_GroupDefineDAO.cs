/*
 * Reads and writes s_GroupDefine records, keyed by GrpCod, in two ways: NHibernate sessions from
 * the shared factory handle entity lookups, saves, updates and deletes, while
 * DataSource.ExecuteQuery returns raw DataTables for full listings and paging. Every method opens
 * its own session, stores it in the session field and closes it before returning, so no session
 * outlives a call. Each write runs in one transaction that is committed before the close. Paging
 * loads the whole table and slices it in memory, so each page costs a full read.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using NHibernate;

namespace SolraDex.Commons.Data
{
    /// <summary>
    /// Summary description for s_GroupDefineDAO.
    /// </summary>
    public class s_GroupDefineDAO
    {
        private ISessionFactory factory;

        /// <summary>
        /// Overwritten by every method, so it only ever refers to the latest call's session.
        /// </summary>
        private ISession session;

        public s_GroupDefineDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 获取s_GroupDefine列表
        /// </summary>
        /// <returns>s_GroupDefine值[]</returns>
        public IList Gets_GroupDefine()
        {
            session = factory.OpenSession();
            // Returns every s_GroupDefine entity; the list is fully loaded before the session
            // closes.
            IList arr = session.Find("from s_GroupDefine");
            session.Close();
            return arr;
        }
        /// <summary>
        /// 获取符合条件的查询结果集
        /// </summary>
        /// <returns>结果集</returns>
        public DataTable Gets_GroupDefineTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM s_GroupDefine");
        }
        /// <summary>
        /// 获取一页数据
        /// </summary>
        /// <param name="pageno">页面编号</param>
        /// <param name="pagesize">一页中记录集数目</param>
        /// <param name="total">记录集总数</param>
        /// <returns>符合条件的一页记录值集(s_GroupDefine[])</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Fetches all rows, then copies out one page; pageno counts from zero and the list
            // holds DataRow objects.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM s_GroupDefine");

            total = table.Rows.Count;

            IList result = new ArrayList(pagesize);
            // Example: pageno 2, pagesize 10 and 25 rows give i from 20 to 24, which is five rows;
            // a page past the end, or a pagesize of zero, yields an empty list.
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++)
            {
                result.Add(table.Rows[i]);
            }

            return result;
        }
        /// <summary>
        /// 获取一页数据
        /// </summary>
        /// <param name="pageno">页面编号</param>
        /// <param name="pagesize">一页中记录集数目</param>
        /// <param name="total">记录集总数</param>
        /// <param name="orderby">排序语句</param>
        /// <returns>符合条件的一页记录值集(s_GroupDefine[])</returns>
        public IList GetPages_GroupDefineSort(int pageno, int pagesize, ref int total, string orderby)
        {
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM s_GroupDefine");
            // orderby is a DataView sort expression such as "GrpCod DESC", applied in memory;
            // ToTable copies the rows in that order so the index-based paging below follows the
            // sort.
            table.DefaultView.Sort = orderby;
            table = table.DefaultView.ToTable();

            total = table.Rows.Count;

            IList result = new ArrayList(pagesize);
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && (i < total); i++)
            {
                result.Add(table.Rows[i]);
            }

            return result;
        }

        /// <summary>
        /// 获取一个对象
        /// </summary>
        /// <param name="id">主键</param>
        /// <returns>一个对象</returns>
        public s_GroupDefine Gets_GroupDefine(String id)
        {
            session = factory.OpenSession();
            // GrpCod is bound as a string parameter; the first match is returned, or null when
            // none exists.
            IList Arr = session.Find("from s_GroupDefine d where d.GrpCod=?", id, NHibernateUtil.String);
            session.Close();
            if (Arr.Count > 0)
                return (s_GroupDefine)Arr[0];
            else
                return null;
        }
        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="table">数据值</param>
        /// <param name="id">主键</param>
        /// <returns>修改后的数据</returns>
        public s_GroupDefine Update(s_GroupDefine table, string id)
        {
            // The session is opened before the try, so a failure here throws without running
            // finally; once open, finally closes it even when Update or Commit throws.
            session = factory.OpenSession();
            try
            {
                ITransaction trans = session.BeginTransaction();
                // Updates the stored row identified by id with the object's current state, written
                // when the transaction commits.
                session.Update(table, id);
                trans.Commit();
            }
            finally
            {
                if (session.IsOpen)
                    session.Close();
            }
            return table;
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="table">数据值</param>
        /// <param name="id">主键</param>
        /// <returns>修改后的数据</returns>
        public s_GroupDefine Update(s_GroupDefine table, int id)
        {
            // Starting from null lets finally tell whether OpenSession ran before a failure.
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                session.Update(table, id);
                trans.Commit();
                // Closed here on success; finally checks IsOpen so it does not close twice, and it
                // closes the session itself when an earlier step threw.
                session.Close();
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
            return table;
        }
        /// <summary>
        /// 删除一行数据
        /// </summary>
        /// <param name="id">主键</param>
        public void Delete(String id)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // Loads every s_GroupDefine whose GrpCod equals id and deletes them all in this
                // transaction; no match deletes nothing.
                session.Delete("from s_GroupDefine where GrpCod =?", id, NHibernateUtil.String);

                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        /// <summary>
        /// 删除一组数据
        /// </summary>
        /// <param name="idArray">主键数组</param>
        public void DeleteArray(String idArray)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();

                // idArray is comma-separated; each code is trimmed of spaces and then of single
                // quotes, so "'A', 'B'" and "A,B" both delete A and B.
                string[] ids = idArray.Split(',');
                string[] marks = new string[ids.Length];
                NHibernate.Type.IType[] types = new NHibernate.Type.IType[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    ids[i] = ids[i].Trim().Trim('\'');
                    // One placeholder per code keeps each value bound as a parameter; three codes
                    // give in (?,?,?).
                    marks[i] = "?";
                    types[i] = NHibernateUtil.String;
                }
                session.Delete("from s_GroupDefine where GrpCod in (" + string.Join(",", marks) + ")", ids, types);

                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
        }
        /// <summary>
        /// 获取排序后的记录
        /// </summary>
        /// <param name="orderby">排序语句</param>
        /// <returns>s_GroupDefine记录值(s_GroupDefine[])</returns>
        public IList Gets_GroupDefineSort(String orderby)
        {
            session = factory.OpenSession();
            IList Arr;
            // Appending "" maps null to an empty string, so null and empty both run the unsorted
            // query; any other text is appended to the HQL and must be valid after the entity
            // name, such as an order by clause.
            if (orderby + "" != "")
                Arr = session.Find("from s_GroupDefine " + orderby);
            else
                Arr = session.Find("from s_GroupDefine");

            session.Close();
            return Arr;
        }
        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="table">数据值</param>
        /// <returns>增加后的数据</returns>
        public s_GroupDefine Save(s_GroupDefine table)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Save makes the object persistent and Commit flushes the insert; the same
                // instance is returned.
                session.Save(table);
                trans.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                if (session != null && session.IsOpen)
                    session.Close();
            }
            return table;
        }
    }
}
