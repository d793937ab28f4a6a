/*
 * Reads and writes s_InfsetDefine records, keyed by TblCod and grouped by GrpCod. NHibernate
 * sessions from the shared factory handle entity queries and writes, and DataSource.ExecuteQuery
 * returns DataTables for listings and paging. Every method opens its own session into the session
 * field and closes it before returning; writes commit one transaction first. Paging always loads
 * the full result and slices it in memory, and the sorted page variant orders rows in SQL after
 * checking the sort text.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NHibernate;

namespace SolraDex.Commons.Data
{
    /// <summary>
    /// Summary description for s_InfsetDefineDAO.
    /// </summary>
    public class s_InfsetDefineDAO
    {
        private ISessionFactory factory;

        /// <summary>
        /// Reassigned by every method, so it only ever refers to the latest call's session.
        /// </summary>
        private ISession session;

        public s_InfsetDefineDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        /// <summary>
        /// 获取s_InfsetDefine列表
        /// </summary>
        /// <returns>s_InfsetDefine值[]</returns>
        public IList Gets_InfsetDefine()
        {
            session = factory.OpenSession();
            IList arr = session.Find("from s_InfsetDefine");
            session.Close();
            return arr;
        }

        /// <summary>
        /// 通过组ID获取信息集列表
        /// </summary>
        /// <returns>s_InfsetDefine值[]</returns>
        public IList GetByGrpID(string grpCode)
        {
            session = factory.OpenSession();
            // Returns every information set in group grpCode, which is bound as a string
            // parameter; an unknown group gives an empty list.
            IList arr = session.Find("from s_InfsetDefine d where d.GrpCod=?", grpCode, NHibernateUtil.String);
            session.Close();
            return arr;
        }
        
       /// <summary>
        /// 返回非单记录集的信息集列表
        /// </summary>
        /// <returns></returns>
       public IList Get_NoSingleRecord()
       {
           session = factory.OpenSession();
            // IsSingleRecord is compared with the literal '0', so only rows holding exactly that
            // value come back.
            IList arr = session.Find("from s_InfsetDefine d where d.IsSingleRecord = '0'");
            session.Close();
            return arr;
       }
       

        /// <summary>
        /// 获取符合条件的查询结果集
        /// </summary>
        /// <returns>结果集</returns>
        public DataTable Gets_InfsetDefineTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM s_InfsetDefine");
        }
        /// <summary>
        /// 获取一页数据
        /// </summary>
        /// <param name="pageno">页面编号</param>
        /// <param name="pagesize">一页中记录集数目</param>
        /// <param name="total">记录集总数</param>
        /// <returns>符合条件的一页记录值集(s_InfsetDefine[])</returns>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Loads every row, sets total to the full count, then copies one page of DataRow
            // objects.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM s_InfsetDefine");

            total = table.Rows.Count;

            IList result = new ArrayList(pagesize);
            // pageno counts from zero: pageno 0 with pagesize 5 over 3 rows copies rows 0 to 2,
            // and pageno 1 copies none.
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
        /// <returns>符合条件的一页记录值集(s_InfsetDefine[])</returns>
        public IList GetPages_InfsetDefineSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // orderby is concatenated into the SQL, so it may hold only word characters,
            // whitespace, commas and dots, such as "GrpCod, TblCod desc"; a null or empty value,
            // or any other character, throws ArgumentException before a query runs.
            if (orderby == null || !Regex.IsMatch(orderby, @"^[\w\s,\.]+$"))
                throw new ArgumentException("orderby");
            // Sorting happens in the database, so the page sliced below follows this order.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM s_InfsetDefine order by " + orderby);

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
        public s_InfsetDefine Gets_InfsetDefine(String id)
        {
            session = factory.OpenSession();
            // Looks up by TblCod, bound as a string; returns the first match, or null when none
            // exists.
            IList Arr = session.Find("from s_InfsetDefine d where d.TblCod=?", id, NHibernateUtil.String);
            session.Close();
            if (Arr.Count > 0)
                return (s_InfsetDefine)Arr[0];
            else
                return null;
        }
        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="table">数据值</param>
        /// <param name="id">主键</param>
        /// <returns>修改后的数据</returns>
        public s_InfsetDefine Update(s_InfsetDefine table, string id)
        {
            // The session is opened outside the try, so a failed open throws before finally; after
            // that, finally closes the session even if Update or Commit throws.
            session = factory.OpenSession();
            try
            {
                ITransaction trans = session.BeginTransaction();
                // Writes the object's current state to the stored row with identifier id when the
                // transaction commits.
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
        public s_InfsetDefine Update(s_InfsetDefine table, int id)
        {
            // Starting from null lets finally skip closing when OpenSession itself failed.
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                session.Update(table, id);
                trans.Commit();
                // Closed on success; the IsOpen check in finally prevents a second close and
                // handles the failure path.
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

                // Deletes every s_InfsetDefine whose TblCod equals id; no match deletes nothing.
                session.Delete("from s_InfsetDefine where TblCod =?", id, NHibernateUtil.String);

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

                // A null idArray throws from Split inside the try, so finally still closes the
                // session before the exception leaves.
                string[] ids = idArray.Split(',');
                object[] values = new object[ids.Length];
                NHibernate.Type.IType[] types = new NHibernate.Type.IType[ids.Length];
                string marks = "";
                for (int i = 0; i < ids.Length; i++)
                {
                    // Each code is trimmed of spaces and then of single quotes, so "'T1', 'T2'"
                    // yields T1 and T2.
                    values[i] = ids[i].Trim().Trim('\'');
                    types[i] = NHibernateUtil.String;
                    // Builds one placeholder per code, ?,?,? for three codes, matching values and
                    // types position by position.
                    marks += (i > 0 ? "," : "") + "?";
                }
                session.Delete("from s_InfsetDefine where TblCod in (" + marks + ")", values, types);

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
        /// <returns>s_InfsetDefine记录值(s_InfsetDefine[])</returns>
        public IList Gets_InfsetDefineSort(String orderby)
        {
            session = factory.OpenSession();
            IList Arr;
            // Concatenating "" turns null into an empty string, so null and empty both take the
            // unsorted query; any other text is appended to the HQL after the entity name, for
            // example an order by clause.
            if (orderby + "" != "")
                Arr = session.Find("from s_InfsetDefine " + orderby);
            else
                Arr = session.Find("from s_InfsetDefine");

            session.Close();
            return Arr;
        }
        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="table">数据值</param>
        /// <returns>增加后的数据</returns>
        public s_InfsetDefine Save(s_InfsetDefine table)
        {
            session = null;
            ITransaction trans = null;
            try
            {
                session = factory.OpenSession();
                trans = session.BeginTransaction();
                // Save makes the object persistent; Commit flushes the insert, and the same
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
