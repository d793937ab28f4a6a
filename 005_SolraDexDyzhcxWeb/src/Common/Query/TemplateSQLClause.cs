/*
 * Loads a stored query template into the SQLClause parts and collects its condition rows. The
 * constructor copies the template's main field, main table, join, where, group and template text.
 * ini then reloads the template and reads its description rows. Every row goes into WhereItem in
 * the order returned, and each table other than the main table goes into JoinItem once.
 */
using System;
using System.Collections;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    /// <summary>
    /// TemplateSQLClause 根据模板生成SQL语句类
    /// </summary>
    public class TemplateSQLClause : SQLClause
    {
        /// <summary>
        /// These public fields hide the base WhereItem and JoinItem properties, and they are what
        /// ini fills.
        /// </summary>
        public IList WhereItem = new ArrayList();
        public IList JoinItem = new ArrayList();
        /// <summary>
        /// 构造
        /// </summary>
        public TemplateSQLClause()
        {

        }
        public TemplateSQLClause(string TemplateID)
        {
            BAP_QUERY_TEMPLATEDAO qtDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_TEMPLATE qt = qtDAO.GetBAP_QUERY_TEMPLATE(TemplateID);
            this.SelectClause = qt.MainField;
            this.FromClause = qt.MainTable;
            this.JoinClause = qt.JoinSQL;
            this.WhereClause = qt.WhereSQL;
            this.GroupId = qt.GroupId;
            this.TemplateSQL = qt.TemplateSQL;
            ini(TemplateID);
        }
        private void ini(string TemplateID)
        {
            BAP_QUERY_TEMPLATEDAO qtDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_TEMPLATE qt = qtDAO.GetBAP_QUERY_TEMPLATE(TemplateID);
            BAP_QUERY_TEMPLATEDESCDAO dao = new BAP_QUERY_TEMPLATEDESCDAO();
            IList defines = dao.GetByTemplateID(TemplateID);
            int Length = defines.Count;
            if (Length > 0)
            {
                string Joins = "";
                for (int i = 0; i < Length; i++)
                {
                    BAP_QUERY_TEMPLATEDESC d = defines[i] as BAP_QUERY_TEMPLATEDESC;
                    // Table names are compared without case and as space-delimited words in Joins.
                    // Example: rows for A36, A36 and A01 with main table A01 give JoinItem [A36]
                    // and three WhereItem entries.
                    if ((i == 0 || Joins.ToLower().IndexOf(" " + d.TblCod.ToLower() + " ") == -1) && d.TblCod.ToLower() != qt.MainTable.ToLower())
                    {
                        string cmpperss = "" + DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + EscapeSql(qt.MainTable) + "' and destbl='" + EscapeSql(d.TblCod) + "'");
                        // Every joined table is recorded in Joins, with or without a link row,
                        // so it appears in JoinItem only once.
                        Joins = Joins + " " + d.TblCod + " ";
                        JoinItem.Add(d.TblCod);
                    }
                    WhereItem.Add(d);
                }
            }
        }
    }

}
