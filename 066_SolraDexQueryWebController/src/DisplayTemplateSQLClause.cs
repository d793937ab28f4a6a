/*
 * Loads a display template record by its ID. Its select, join, where and order-by SQL and its
 * group ID are copied into the inherited SQLClause fields.
 */
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
	public class DisplayTemplateSQLClause:SQLClause
	{
		public DisplayTemplateSQLClause( string DisplayTemplateID )
		{
			BAP_QUERY_DISPLAY_TEMPLATEDAO tmpdao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
			BAP_QUERY_DISPLAY_TEMPLATE tmp = tmpdao.GetBAP_QUERY_DISPLAY_TEMPLATE( DisplayTemplateID );
			this.SelectClause = tmp.SqlSelect;
			// The FROM clause is the group ID with "01" appended, so a group "G" gives "G01".
			this.FromClause = tmp.GroupId+"01";
			this.JoinClause = tmp.SqlJoin;
			this.WhereClause  = tmp.SqlWhere;
			this.GroupId = tmp.GroupId;
			this.OrderClause = tmp.SqlOrderBy;
		}
	}
}
