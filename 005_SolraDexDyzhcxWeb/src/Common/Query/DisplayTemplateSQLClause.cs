/*
 * Fills the SQLClause parts from one stored display template loaded through its DAO. Select, join,
 * where and order text are copied as stored, and the main table name is the group id plus "01";
 * for example, group "A" gives "A01".
 */
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    /// <summary>
    /// DisplayTemplateSQLClause 根据显示模板生成SQL语句类
    /// </summary>
    public class DisplayTemplateSQLClause : SQLClause
    {
        public DisplayTemplateSQLClause(string DisplayTemplateID)
        {
            BAP_QUERY_DISPLAY_TEMPLATEDAO dtDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATE dt = dtDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(DisplayTemplateID);
            this.SelectClause = dt.SqlSelect;
            this.FromClause = dt.GroupId + "01";
            this.JoinClause = dt.SqlJoin;
            this.WhereClause = dt.SqlWhere;
            this.GroupId = dt.GroupId;
            this.OrderClause = dt.SqlOrderBy;
        }
    }
}
