/*
 * Reads code tables (rows with DmID, DmCod and a DmCpt caption) by building SQL text and passing
 * it to DataSource.ExecuteQuery. It then returns the DataTable as is, or copies a few columns into
 * Code objects collected in an ArrayList. The hierarchy is read two ways. One is a prefix match on
 * the DmLevCod level code. The other is a companion table, named after the code table plus
 * "_Hiber", that links DmID to DmParentID with a DmParentLev depth. Values placed inside quoted
 * SQL literals go through DataSource.EscapeSql first.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;

namespace SolraDex.Commons.Data
{
    /// <summary>
    /// CodeDAO description
    /// </summary>
    public class CodeDAO
    {
        #region sql
        /// <summary>
        /// {0} fills both the table name and the dmgrp value, so table "T" gives FROM T ... dmgrp =
        /// 'T'. Rows are kept whose DmLevCod length equals the levelnum defined for that group. If
        /// no s_CodeLevelDefine row matches, the length is compared with NULL and no rows come
        /// back.
        /// </summary>
        private const string sqlAll = "SELECT * FROM {0} WHERE (LEN(DmLevCod) = (SELECT levelnum FROM s_CodeLevelDefine WHERE ineffective = 1 AND dmgrp = '{0}'))";

        /// <summary>
        /// A code counts as a root when its DmLevCod is one character long.
        /// </summary>
        private const string sqlAllRoot = "SELECT * FROM {0} WHERE (LEN(DmLevCod) = 1)";

        /// <summary>
        /// CHARINDEX(...) = 1 keeps level codes that start with the parent code, and the inequality
        /// drops the parent itself. For parent "01" this returns both "0101" and "010203", so it
        /// yields every descendant, not only direct children.
        /// </summary>
        private const string sqlSub = "SELECT * FROM {0} WHERE (CHARINDEX('{1}', DmLevCod) = 1) AND (DmLevCod <> '{1}')";
        #endregion

        private ISessionFactory factory;
        private ISession session;

        /// <summary>
        /// CodeDAO
        /// </summary>
        public CodeDAO()
        {
            // Takes the process-wide factory from DataSource; when DataSource.ManualConfig is set
            // and nothing has been configured yet, this is null.
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// get the all code
        /// </summary>
        /// <param name="tableName">table</param>
        /// <returns></returns>
        public DataTable GetAll(string tableName)
        {
            string sql = string.Format(sqlAll, tableName);
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// root code
        /// </summary>
        /// <param name="tableName">table</param>
        /// <returns></returns>
        public DataTable GetAllRoot(string tableName)
        {
            string sql = string.Format(sqlAllRoot, tableName);
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// GetSub
        /// </summary>
        /// <param name="tableName">table</param>
        /// <param name="levCod">parent code</param>
        /// <returns></returns>
        public DataTable GetSub(string tableName, string levCod)
        {
            string sql = string.Format(sqlSub, tableName, DataSource.EscapeSql(levCod));
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// GetCode
        /// </summary>
        /// <param name="strTableName">table</param>
        /// <param name="dmcod">id</param>
        /// <returns></returns>
        public Code GetCode(string strTableName, string dmcod)
        {
            string sql = "SELECT Dmcod,Dmcpt FROM " + strTableName + " where dmcod='" + DataSource.EscapeSql(dmcod) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // Only the first matching row is used; null is returned when nothing matches.
            if (dt.Rows.Count > 0)
            {
                Code code = new Code();
                // DataTable column lookup falls back to a case-insensitive match, so "DmCod" finds
                // the Dmcod column selected above.
                code.DmCod = dt.Rows[0]["DmCod"].ToString();
                code.DmCpt = dt.Rows[0]["DmCpt"].ToString();
                return code;
            }
            return null;
        }
        /// <summary>
        /// GetCodesSort
        /// </summary>
        /// <param name="strTableName">table</param>
        /// <param name="orderBy">order</param>
        /// <returns></returns>
        public IList GetCodesSort(string strTableName, string orderBy)
        {
            session = factory.OpenSession();
            IList lis = new ArrayList();
            string strSQL = "";
            // Appending "" turns a null orderBy into "", so null and empty both give an unordered
            // query; a value such as "DmCpt desc" is placed verbatim after ORDER BY.
            if ((orderBy + "") != "")
                strSQL = "SELECT Dmcod,Dmcpt FROM " + strTableName + " order by " + orderBy;
            else
                strSQL = "SELECT Dmcod,Dmcpt FROM " + strTableName;
            DataTable dt = DataSource.ExecuteQuery(strSQL);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Code code = new Code();
                code.DmCod = dt.Rows[i]["DmCod"].ToString();
                code.DmCpt = dt.Rows[i]["DmCpt"].ToString();
                lis.Add(code);
            }
            return lis;

        }
        /// <summary>
        /// GetSubNodes
        /// </summary>
        /// <param name="strTableName">codetable</param>
        /// <param name="strCurrentDmID">current id</param>
        /// <returns></returns>
        public IList GetSubNodes(string strTableName, string strCurrentDmID)
        {
            IList dmcodelist = new ArrayList();
            string sql = "";
            bool hasHiber = HasHiber(strTableName);
            if (hasHiber)
            {
                // With no current id, the roots are rows whose left join finds no parent,
                // including rows that have no _Hiber entry at all.
                if (strCurrentDmID == "")
                {
                    sql = "select t1.DmID,t1.DmCpt from " + strTableName + " as t1 left join " + strTableName + "_Hiber  on t1.DmID=" + strTableName + "_Hiber.DmID where " + strTableName + "_Hiber.DmParentID is null order by DmCod";

                }
                else
                {
                    // DmParentLev = 1 limits the result to direct children of the given id.
                    sql = "select t1.DmID,t1.DmCpt from " + strTableName + " as t1 left join " + strTableName + "_Hiber  on t1.DmID=" + strTableName + "_Hiber.DmID where " + strTableName + "_Hiber.DmParentID='" + DataSource.EscapeSql(strCurrentDmID) + "' and " + strTableName + "_Hiber.DmParentLev=1 order by DmCod";

                }
            }
            else
            {
                // Without a hierarchy table the list is flat. An empty id returns every row. Any
                // other id, null included, leaves sql empty, so an empty list comes back.
                if (strCurrentDmID == "")
                {
                    sql = "select t1.DmID,t1.DmCpt from " + strTableName + " as t1 order by DmCod";
                }

            }
            if (sql != "")
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Code code = new Code();
                        code.DmGrp = strTableName;
                        code.DmCpt = dt.Rows[i]["DmCpt"].ToString();
                        code.DmID = dt.Rows[i]["DmID"].ToString();
                        code.IsValid = true;
                        if (hasHiber)
                        {
                            // This costs one extra query per row, and that query matches any
                            // _Hiber row naming this id as parent, whatever its DmParentLev.
                            code.HasChildren = this.CodeHasChildren(strTableName, code.DmID);
                        }
                        else
                        {
                            code.HasChildren = false;
                        }
                        dmcodelist.Add(code);
                    }
                }
            }
            return dmcodelist;
        }

        #region HasHiber
        /// <summary>
        /// HasHiber
        /// </summary>
        /// <param name="strTableName">codetable</param>
        /// <returns></returns>
        private bool HasHiber(string strTableName)
        {
            // sysobjects is the SQL Server catalog; for table "T" a row named "T_Hiber" means the
            // companion table exists.
            string strSQL = "select * from sysobjects where name='" + DataSource.EscapeSql(strTableName) + "_Hiber'";

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// hasChild
        /// </summary>
        /// <param name="strTableName">codetable</param>
        /// <param name="strDmID">current id</param>
        /// <returns></returns>
        private bool CodeHasChildren(string strTableName, string strDmID)
        {
            string strHiberTable = strTableName + "_Hiber";
            string strSQL = "select * from " + strHiberTable + " where DmParentID='" + DataSource.EscapeSql(strDmID) + "'";

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// get one row by id
        /// </summary>
        /// <param name="strTableName">table</param>
        /// <param name="strDmID">id</param>
        /// <returns></returns>
        public DataRow GetDescByDmID(string strTableName, string strDmID)
        {
            string strSQL;
            // An empty table name or id skips the query and returns null; the row returned carries
            // only the Dmcpt column.
            if (strTableName != "" && strDmID != "")
            {
                strSQL = "select Dmcpt from " + strTableName + " where DmID='" + DataSource.EscapeSql(strDmID) + "'";

                DataTable tb = DataSource.ExecuteQuery(strSQL);
                if (tb.Rows.Count > 0)
                {
                    return tb.Rows[0];
                }
            }

            return null;
        }

        /// <summary>
        /// GetCodeListByPinYing
        /// </summary>
        /// <param name="codeTable">table</param>
        /// <param name="queryText">query param</param>
        /// <param name="orderby">order</param>
        /// <returns></returns>
        public IList GetCodeListByPinYing(string codeTable, string queryText,string orderby)
        {
            IList codeList = new ArrayList();
            // The text is searched in both lower and upper case, so "Zh" becomes 'zh%' or 'ZH%'; a
            // null queryText throws NullReferenceException here.
            string queryTextLower = DataSource.EscapeSql(queryText.ToLower());
            string queryTextUpper = DataSource.EscapeSql(queryText.ToUpper());
            // orderby must name a column: an empty value leaves nothing after ORDER BY, the
            // database rejects it, and ExecuteQuery throws ApplicationException.
            string strSQL = "select DmID,Dmcod,DmCpt from " + codeTable + " where DmHnd like '" + queryTextLower + "%' or DmHnd like '" + queryTextUpper + "%' order by "+orderby;
            DataTable dt = DataSource.ExecuteQuery(strSQL);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Code code = new Code();
                    code.DmID = dt.Rows[i]["DmID"].ToString();
                    code.DmCod = dt.Rows[i]["DmCod"].ToString();
                    code.DmCpt = dt.Rows[i]["DmCpt"].ToString();
                    code.IsValid = true;
                    codeList.Add(code);
                }
            }
            return codeList;
        }
    }
}
