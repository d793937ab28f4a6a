/*
 * Looks up and maintains Stat_RptTemplates and works out which template Tids belong to a unit
 * (Uid), a year (Gid), a category (Cid) or a given Tid list, including their parent templates.
 * Each List<string> method calls its static DataTable counterpart and turns the TID column into
 * uppercase strings. Parent lookups join two sources: templates whose name contains 总表, and
 * ParentTid values from Stat_RptCatalogTid joined to Stat_RptUnitRptRelate on both Cid and Tid.
 * CRUD runs through per-call NHibernate sessions, while lookups and paging run raw SQL through
 * DataSource.ExecuteQuery, with input escaped by SafeSql, checked by CheckSort or parsed by
 * QuoteIdList.
 */
using System;
using NHibernate;
using System.Collections;

using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Stat_RptTemplatesDAO 的摘要说明。
    /// </summary>
    public class Stat_RptTemplatesDAO
    {
        private ISessionFactory factory;
        private ISession session;

        #region Stat_RptTemplatesDAO
        public Stat_RptTemplatesDAO()
        {
            factory = DataSource.GetSessionFactory();
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SafeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts comma-separated names of word characters, dots and brackets, each with optional
        /// asc or desc, and an optional leading "order by"; "cmpodr asc, name" passes and "cmpodr;
        /// x" fails.
        /// </summary>
        private static readonly Regex SortPattern = new Regex(
            @"^\s*(order\s+by\s+)?[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// 校验排序子句只包含列名及排序方向
        /// </summary>
        private static string CheckSort(string orderby)
        {
            // Null or non-matching input throws ArgumentException before any query is built.
            if (orderby == null || !SortPattern.IsMatch(orderby))
                throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// 将以逗号分隔的Guid列表整理为带引号的列表
        /// </summary>
        private static string QuoteIdList(string idArray)
        {
            string[] parts = idArray.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                // For input "a, 'b'" each part is trimmed, stripped of quotes, parsed as a Guid
                // and quoted again, giving two comma-separated quoted Guids. A non-Guid part, an
                // empty part or empty input throws FormatException.
                parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
            }
            return string.Join(",", parts);
        }

        #region 根据Tid求父模版
        //根据条件获得Stat_RptUnitRptRelates集
        public List<string> GetStat_RptTemplateParentByTids(string tids)
        {
            List<string> tarlist = new List<string>();

            // Passes the same comma-separated tids to the static query; rows keep the order the
            // database returns, which the DISTINCT query does not fix.
            DataTable dt = GetStat_RptTemplateParentDtByTids(tids);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The query names the column Tid; a DataRow lookup by name falls back to a
                    // case-insensitive match, so "TID" finds it. Uppercasing gives every id in the
                    // list the same casing.
                    tarlist.Add(dt.Rows[i]["TID"].ToString().ToUpper());
                }
            }

            return tarlist;
        }

        /// <summary>
        /// 根据Tid获取它们的所有父模版
        /// </summary>
        /// <param name="tids">以逗号分隔的模版Tid</param>
        /// <returns></returns>
        public static DataTable GetStat_RptTemplateParentDtByTids(string tids)
        {
            #region
            // Returns distinct Tids from Stat_RptUnitRptRelate that are either in the list and
            // named with 总表, or are the ParentTid of a catalog entry whose Cid and Tid match a
            // relate row for a listed tid. A listed Tid whose own name contains 总表 is therefore
            // returned itself. Both subqueries read the list as the sp column of dbo.Common_split
            // over the escaped tids with a comma, so one string fills both {0} slots.
            string str_Sql = string.Format(@"
            SELECT DISTINCT Tid
            FROM   Stat_RptUnitRptRelate
            WHERE  Tid IN (SELECT Tid
                            FROM   dbo.Stat_RptTemplates
                            WHERE  tid IN (SELECT sp FROM   dbo.Common_split('{0}', ','))
                                    AND name LIKE '%总表%')
                OR Tid IN (SELECT [ct].[ParentTid]
                            FROM   Stat_RptUnitRptRelate r
                                    INNER JOIN dbo.Stat_RptCatalogTid ct
                                            ON ct.Cid = r.Cid
                                                AND ct.Tid = r.Tid
                            WHERE  r.tid IN (SELECT sp FROM dbo.Common_split('{0}', ','))) ", SafeSql(tids)); 
            #endregion

            
            

            DataTable dt = DataSource.ExecuteQuery(str_Sql);
            return dt;
        } 
        #endregion

        #region 获取某个用户在某个年度的模版
        //根据条件获得Stat_RptUnitRptRelates集
        public List<string> GetStat_RptTemplateListByUidGid(string uidStr, string gidStr)
        {
            List<string> tarlist = new List<string>();

            DataTable dt = GetStat_RptTemplateDtByUidGid(uidStr, gidStr);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    tarlist.Add(dt.Rows[i]["TID"].ToString().ToUpper());
                }
            }

            return tarlist;
        }
        /// <summary>
        /// 获取是某个用户在某个年度的模版
        /// </summary>
        /// <param name="uidStr">单位Uid</param>
        /// <param name="gidStr">年度Gid</param>
        /// <returns></returns>
        public static DataTable GetStat_RptTemplateDtByUidGid(string uidStr, string gidStr)
        {
            #region
            // Joins templates to relate rows on both Gid and Tid, keeps rows for the given unit
            // and year, and orders by cmpodr. With no DISTINCT, a template related to the unit by
            // several rows appears once per row.
            string str_Sql = string.Format(@"
            SELECT t.Tid
            FROM   Stat_RptTemplates t
                    INNER JOIN Stat_RptUnitRptRelate ut
                            ON ut.Gid = t.Gid
                                AND ut.Tid = t.Tid
            WHERE  Uid = '{0}'
                    AND t.Gid = '{1}'
            ORDER  BY t.cmpodr ", SafeSql(uidStr), SafeSql(gidStr)); 
            #endregion

           
            

            DataTable dt = DataSource.ExecuteQuery(str_Sql);
            return dt;
        } 
        #endregion


        #region 获取某个用户在某个年度的模版，它们的所有父模版
        //根据条件获得Stat_RptUnitRptRelates集
        public List<string> GetStat_RptTemplateParentListByUidGid(string uidStr, string gidStr)
        {
            List<string> tarlist = new List<string>();

            DataTable dt = GetStat_RptTemplateParentDtByUidGid(uidStr, gidStr);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    tarlist.Add(dt.Rows[i]["TID"].ToString().ToUpper());
                }
            }

            return tarlist;
        }

        /// <summary>
        /// 获取是某个用户在某个年度的模版，它们的所有父模版
        /// </summary>
        /// <param name="uidStr">单位Uid</param>
        /// <param name="gidStr">年度Gid</param>
        /// <returns></returns>
        public static DataTable GetStat_RptTemplateParentDtByUidGid(string uidStr, string gidStr)
        {
            #region
            // Keeps the unit's templates for year {1} that are either named with 总表 in that year
            // or are the ParentTid of a catalog entry for one of the same unit's relate rows in
            // that year. A parent the unit has no relate row for is therefore left out. Each
            // placeholder appears more than once and gets the same escaped value every time.
            string str_Sql = string.Format(@"
            SELECT t.Tid 
            FROM   Stat_RptTemplates t
                    INNER JOIN Stat_RptUnitRptRelate ut ON ut.Gid = t.Gid AND ut.Tid = t.Tid
            WHERE  Uid = '{0}'
                    AND ut.Gid = '{1}'
                    AND ( ut.Tid IN (SELECT Tid
                                    FROM   dbo.Stat_RptTemplates
                                    WHERE  Gid = '{1}'
                                            AND name LIKE '%总表%')
                            OR ut.Tid IN (SELECT [ct].[ParentTid]
                                        FROM   Stat_RptUnitRptRelate r
                                                INNER JOIN dbo.Stat_RptCatalogTid ct
                                                        ON ct.Cid = r.Cid
                                                            AND ct.Tid = r.Tid
                                        WHERE  Uid = '{0}'
                                                AND Gid = '{1}') )
            ORDER  BY t.cmpodr  ", SafeSql(uidStr), SafeSql(gidStr)); 
            #endregion

            
            

            DataTable dt = DataSource.ExecuteQuery(str_Sql);
            return dt;
        } 
        #endregion

        #region 获取某个用户在某个分类的模版
        //根据条件获得Stat_RptUnitRptRelates集
        public List<string> GetStat_RptTemplateListByUidCid(string uidStr, string cidStr)
        {
            List<string> tarlist = new List<string>();

            DataTable dt = GetStat_RptTemplateDtByUidCid(uidStr, cidStr);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    tarlist.Add(dt.Rows[i]["TID"].ToString().ToUpper());
                }
            }

            return tarlist;
        }
        /// <summary>
        /// 获取某个用户在某个分类的模版
        /// </summary>
        /// <param name="uidStr">单位Uid</param>
        /// <param name="cidStr">分类Cid</param>
        /// <returns></returns>
        public static DataTable GetStat_RptTemplateDtByUidCid(string uidStr, string cidStr)
        {
            // Filters the unit's relate rows by category instead of year; the join on Gid and Tid
            // still ties each relate row to the template of the same year.
            string str_Sql = string.Format(@"
            SELECT t.Tid
            FROM   Stat_RptTemplates t
                    INNER JOIN Stat_RptUnitRptRelate ut
                            ON ut.Gid = t.Gid
                                AND ut.Tid = t.Tid
            WHERE  Uid = '{0}'
                    AND Cid = '{1}'
            ORDER  BY t.cmpodr ", SafeSql(uidStr), SafeSql(cidStr));

            DataTable dt = DataSource.ExecuteQuery(str_Sql);
            return dt;
        }


        //根据条件获得Stat_RptUnitRptRelates集
        public List<string> GetStat_RptTemplateParentListByUidCid(string uidStr, string cidStr)
        {
            List<string> tarlist = new List<string>();

            DataTable dt = GetStat_RptTemplateParentDtByUidCid(uidStr, cidStr);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    tarlist.Add(dt.Rows[i]["TID"].ToString().ToUpper());
                }
            }

            return tarlist;
        }

        /// <summary>
        /// 获取某个用户在某个分类的模版,父模版应当在本用户所用到的才是
        /// </summary>
        /// <param name="uidStr">单位Uid</param>
        /// <param name="cidStr">分类Cid</param>
        /// <returns></returns>
        public static DataTable GetStat_RptTemplateParentDtByUidCid(string uidStr, string cidStr)
        {
            // The 总表 branch here is not limited to a year, so any template with that name
            // qualifies once the unit has it in this category. The ParentTid branch uses only
            // catalog entries from the unit's own relate rows in category {1}.
            string str_Sql = string.Format(@"
            SELECT t.Tid
            FROM   Stat_RptTemplates t
                    INNER JOIN Stat_RptUnitRptRelate ut
                            ON ut.Gid = t.Gid
                                AND ut.Tid = t.Tid
            WHERE  Uid = '{0}'
                    AND Cid = '{1}'
                    AND ( t.Tid IN (SELECT Tid
                                    FROM   dbo.Stat_RptTemplates
                                    WHERE  name LIKE '%总表%')
                            OR t.Tid IN (SELECT [ct].[ParentTid]
                                        FROM   Stat_RptUnitRptRelate r
                                                INNER JOIN dbo.Stat_RptCatalogTid ct
                                                        ON ct.Cid = r.Cid
                                                            AND ct.Tid = r.Tid
                                        WHERE  Uid = '{0}'
                                                AND r.Cid = '{1}') )
            ORDER  BY t.cmpodr ", SafeSql(uidStr), SafeSql(cidStr));

            DataTable dt = DataSource.ExecuteQuery(str_Sql);
            return dt;
        }
        #endregion

        #region "Stat_RptTemplates"方法

        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates");
            total = dt.Rows.Count;			//总记录数

            IList list = new ArrayList(pagesize);		//数据列

            // Zero-based slice: pageno 0 and pagesize 20 over 7 rows gives rows 0 to 6. A pagesize
            // of zero returns nothing, and a negative one makes the ArrayList constructor throw
            // ArgumentOutOfRangeException.
            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public IList GetPageStat_RptTemplatesSort(int pageno, int pagesize, ref int total, string orderby)
        {
            // CheckSort runs before the query is sent, so an invalid sort throws ArgumentException
            // without touching the database.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates order by " + CheckSort(orderby));
            total = dt.Rows.Count;			//总记录数

            IList list = new ArrayList(pagesize);		//数据列

            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public IList GetStat_RptTemplates()
        {
            session = factory.OpenSession();
            IList list = session.Find("from Stat_RptTemplates");
            session.Close();
            return list;
        }

        public DataTable GetStat_RptTemplatesTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates");
        }

        public DataTable GetStat_RptTemp(string curGid)
        {
            // The year filter puts curGid into the SQL as an escaped string literal.
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates where Gid='" + SafeSql(curGid) + "'");
        }

        public Stat_RptTemplates GetStat_RptTemplates(string id)
        {
            // new Guid(id) throws for a null or malformed id before any session is opened.
            return GetStat_RptTemplates(new Guid(id));
        }

        public Stat_RptTemplates GetStat_RptTemplates(Guid id)
        {
            session = factory.OpenSession();
            // The Tid text comes from a Guid, so it is not escaped; the first match is returned,
            // or null if there is none.
            IList list = session.Find("from Stat_RptTemplates d where d.Tid='" + id.ToString() + "'");
            session.Close();
            if (list.Count > 0) return (Stat_RptTemplates)(list[0]);
            return null;
        }

        public Stat_RptTemplates Update(Stat_RptTemplates table, Guid id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // The caller's id, not any key inside table, decides which row is overwritten.
                session.Update(table, id);
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
            return table;
        }

        public Stat_RptTemplates Update(Stat_RptTemplates table, string id)
        {
            return Update(table, new Guid(id));
        }

        public void Delete(string id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                session.Delete("from Stat_RptTemplates where Tid ='" + SafeSql(id) + "'");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }


        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // QuoteIdList runs inside try, so a malformed id throws after the session and
                // transaction are open; finally then closes the session with nothing committed.
                session.Delete("from Stat_RptTemplates where Tid in (" + QuoteIdList(idArray) + ")");
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
        }

        public IList GetStat_RptTemplatesSort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            // Null or empty orderby gives the unsorted list; otherwise the checked text is
            // appended after the entity name.
            if ((orderby ?? "") != "")
                list = session.Find("from Stat_RptTemplates " + CheckSort(orderby));
            else
                list = session.Find("from Stat_RptTemplates");
            session.Close();
            return list;
        }

        public Stat_RptTemplates Save(Stat_RptTemplates table)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();
                // Save always inserts the object as new; changing an existing template goes
                // through Update.
                session.Save(table);
                transaction.Commit();
                session.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
            return table;
        }
        #endregion

        #region 按Gid分页获取模版
        public IList GetPage(int pageno, int pagesize, ref int total, string curGid)
        {
            // Same zero-based slicing as the unfiltered GetPage, but only over the rows of one
            // year.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates where Gid='" + SafeSql(curGid) + "'");
            total = dt.Rows.Count;			//总记录数

            IList list = new ArrayList(pagesize);		//数据列

            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
        #endregion

        #region 按Gid获取模版并排序
        public IList GetPageStat_RptTemplatesSort(int pageno, int pagesize, ref int total, string sort, string curGid)
        {
            // The Gid is escaped and the sort checked before both are joined into the query; the
            // slice that follows works as in GetPage.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates where Gid='" + SafeSql(curGid) + "'  order by " + CheckSort(sort));
            total = dt.Rows.Count;			//总记录数

            IList list = new ArrayList(pagesize);		//数据列

            for (int i = pageno * pagesize; (i < pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        #endregion

        #region 根据外键Gid获得列表
        public DataTable GetStat_RptTemplatesTableByGid(string curGid)
        {
            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplates where gid='" + SafeSql(curGid) + "'");
        }
        #endregion

        #region 根据所属年度获取模版

        /// <summary>
        /// 根据所属年度获取模版
        /// </summary>
        /// <returns></returns>
        public DataTable GetTemplatesByGid(string curGid)
        {
            // The join with Stat_RptUnitRptRelate keeps only templates related to some unit in
            // year curGid. DISTINCT merges the repeats that several units would produce, and a
            // null description or cmpodr becomes an empty string.
            string str_Sql = "select distinct T.Gid as [GID],T.Tid as [TID],T.name as [name],isnull(T.description,'') as [description],isnull(T.cmpodr,'') as [cmpodr] from stat_rpttemplates as T inner join stat_rptunitrptrelate as R on R.Tid=T.Tid  where R.Gid='" + SafeSql(curGid) + "'";
            return DataSource.ExecuteQuery(str_Sql);
        }

        #endregion

        #region 根据所属年度和用户写入模版排序
        public DataTable GetTemplatesByGidAndCidAndUid(string curUid, string curCid, string curGid)
        {
            // Sorts by the number before the first hyphen in cmpodr, then by the whole text: "3-2"
            // gives 3 and "12" gives 12, so "3-2" comes before "12", and "3-1" before "3-2" by the
            // second key. A missing cmpodr becomes 999. convert(int, ...) makes the query fail if
            // that leading part is not numeric.
            string str_Sql = "select * from (select distinct R.Gid as [GID],R.Tid as [TID],R.Uid as [UID],R.Cid as [CID],T.name as [name],isnull(T.description,'') as [description],isnull(T.cmpodr,999) as [cmpodr] "
                            + "from stat_rpttemplates as T "
                            + "inner join stat_rptunitrptrelate as R on R.Tid=T.Tid  where R.Gid='"
                            + SafeSql(curGid) + "' and R.Uid='" + SafeSql(curUid) + "' and R.Cid='" + SafeSql(curCid) + "' "
                            + ") as X order by convert(int,(case charindex('-',cmpodr) when  0 then cmpodr else left(cmpodr,charindex('-',cmpodr)-1) end)),cmpodr";
            return DataSource.ExecuteQuery(str_Sql);
        }
        #endregion
    }
}
