/*
 * Reads and updates the branch record d01 and its partymana entry, keyed by the d00 or dmcod id.
 * It also counts a branch's children and members. All SQL is built with SqlText.Escape and run
 * through the static DataSource helpers. The name change writes both tables in one batch, and
 * changeType writes the d0121 code that GetD0121 later turns into a ZB62 caption.
 */
using System;
using System.Collections;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.Dyxxgl.Data
{
    public class D01Dao
    {

        /// <summary>
        /// The subquery gets the branch's d0121 code, and the outer select returns that code's
        /// caption from ZB62.
        /// </summary>
        public static string GetD0121(string id)
        {
            String sql = "select dmcpt from ZB62 where dmcod =(select d0121 from d01 where d00='" + SqlText.Escape(id) + "')";
            return (string)DataSource.ExecuteScalar(sql);
        }
        public static String GetD0104(string id)
        {
            // A NULL D0104 comes back as a single space, so a found row never gives null.
            string sql = " select  CASE   WHEN D0104 is NULL   THEN ' '  ELSE D0104    END AS   D0104s    from d01 where d00='" + SqlText.Escape(id) + "' ";
            return (string)DataSource.ExecuteScalar(sql);
        }
        public static String GetBJXD0106(string id)
        {
            // A NULL BJXD0106 is returned as one space rather than null.
            string sql = " select  CASE   WHEN BJXD0106 is NULL   THEN ' '  ELSE BJXD0106 END as BJXD0106s   from d01 where d00='" + SqlText.Escape(id) + "' ";
            return (string)DataSource.ExecuteScalar(sql);
        }
        public static String GetD0101(string id)
        {
            // A NULL D0101 is turned into one space.
            string sql = " select  CASE   WHEN D0101 is NULL   THEN ' '  ELSE D0101 END as d0101s from d01 where d00='" + SqlText.Escape(id) + "' ";
            string D0101s = (string)DataSource.ExecuteScalar(sql);
            return D0101s;
        }
        /// <summary>
        /// Copies dmabr into dmabr1, dmabr2, inpabr and D0104, and copies dmhnd into dmhnd and
        /// BJXD0106. Both tables therefore hold the same name and abbreviation.
        /// </summary>
        public static bool ChangeName(string id, string newname, string dmabr, string dmhnd)
        {
            String sql = string.Empty;
            //更改条目信息
             string pSql = "update partymana set dmcpt='" + SqlText.Escape(newname) + "',dmabr1='" + SqlText.Escape(dmabr) + "',dmabr2='" + SqlText.Escape(dmabr) + "',inpabr='" + SqlText.Escape(dmabr) + "',dmhnd='" + SqlText.Escape(dmhnd) + "'  where dmcod='" + SqlText.Escape(id) + "'";

            //更改D01表内的数据
             string DSql = "update d01 set d0101 ='" + SqlText.Escape(newname) + "',D0104='"+SqlText.Escape(dmabr)+"',BJXD0106='"+SqlText.Escape(dmhnd)+"' where d00 ='" + SqlText.Escape(id) + "'";
             System.Collections.ArrayList sqlList = new System.Collections.ArrayList();
             sqlList.Add(pSql);
             sqlList.Add(DSql);

             try
             {
                for (int i = 0; i < sqlList.Count; i++)
                {
                    // Joins both statements with semicolons so that one ExecuteNonQuery call runs
                    // them together.
                    sql = sql + sqlList[i] + " \n;\n ";
                }
                DataSource.ExecuteNonQuery(sql);
                return true;

             }
             catch (Exception exp)
             {
                 // Rethrows with only the message, and the original exception is not kept as the
                 // inner exception.
                 throw new ApplicationException(exp.Message);
             }
        }

        /// <summary>
        /// True when at least one child in PartyMana_Hiber has partymana.canmana = 1. Children with
        /// other canmana values are not counted.
        /// </summary>
        public static bool ifHaveChild(string id)
        {
            String sql = "select count(*) from PartyMana_Hiber inner join partymana on partymana.dmcod = partymana_hiber.dmcod where PartyMana_Hiber.dmparentcod='" + SqlText.Escape(id) + "' and partymana.canmana = 1 ";
            int i = Convert.ToInt32(DataSource.ExecuteScalar(sql));
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Counts every a01 row in the branch, whatever its status.
        /// </summary>
        public static bool ifHaveMember(string id)
        {
            String sql = "select count(*) from a01  where BJXA0112='"+SqlText.Escape(id)+"'";
            int i = Convert.ToInt32(DataSource.ExecuteScalar(sql));
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool ifHaveMember_NotIncludeP3(string id)
        {
            // Rows with a NULL BJXA0111 are excluded too, because <> 'P3' is not true for NULL.
            String sql = "select count(*) from a01  where BJXA0112='" + SqlText.Escape(id) + "' and BJXA0111 <> 'P3'";
            int i = Convert.ToInt32(DataSource.ExecuteScalar(sql));
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sets the d0121 code that GetD0121 resolves against ZB62. Failures are rewrapped as
        /// ApplicationException with the message only.
        /// </summary>
        public static bool changeType(string id , string d0121)
        {
            String sql = "update d01 set d0121='"+SqlText.Escape(d0121)+"' where d00='"+SqlText.Escape(id)+"'";
            try
            {
                 DataSource.ExecuteNonQuery(sql);
                 return true;
            }
            catch (Exception exp)
            {
                throw new ApplicationException(exp.Message);
            }
        }
    }
}
