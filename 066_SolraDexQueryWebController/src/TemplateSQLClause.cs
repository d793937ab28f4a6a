/*
 * Turns a stored query template into SQL clause parts. The constructor copies the template's main
 * field, main table, join SQL and where SQL, and ini then lists the template's description items.
 * Every item goes into WhereItem. JoinItem gathers the tables, other than the main table, that
 * those items refer to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
	public class TemplateSQLClause:SQLClause
	{
		public System.Collections.IList WhereItem = new System.Collections.ArrayList();
		public System.Collections.IList JoinItem = new System.Collections.ArrayList();
		public TemplateSQLClause()
		{
		}
		public TemplateSQLClause( string TemplateID )
		{
			BAP_QUERY_TEMPLATEDAO tmpdao = new BAP_QUERY_TEMPLATEDAO();
			BAP_QUERY_TEMPLATE tmp = tmpdao.GetBAP_QUERY_TEMPLATE( TemplateID );
			this.SelectClause = tmp.MainField;
			this.FromClause = tmp.MainTable;
			this.JoinClause = tmp.JoinSQL;
			this.WhereClause  = tmp.WhereSQL;
			this.GroupId = tmp.GroupId;
			ini( TemplateID );
		}

		private void ini( string TemplateID )
		{
			BAP_QUERY_TEMPLATEDAO tmpdao = new BAP_QUERY_TEMPLATEDAO();
			BAP_QUERY_TEMPLATE tmp = tmpdao.GetBAP_QUERY_TEMPLATE( TemplateID );

			System.Collections.IList item = new BAP_QUERY_TEMPLATEDESCDAO().GetByTemplateID( TemplateID );
			int itemCount = item.Count;
			if( itemCount > 0 )
			{
				string alias = "";
				for( int i=0; i < itemCount ; i++  )
				{
					BAP_QUERY_TEMPLATEDESC desc = ( item[ i ] as BAP_QUERY_TEMPLATEDESC );
					// A table is skipped once alias holds it, matched case-insensitively between
					// spaces. Alias gains a table only when s_TableLinkInf has a link expression
					// from the main table to that table. So for items on tables B and B, B is
					// added once if such a link exists, and twice if it does not.
					if( ( i == 0 || alias.ToLower().IndexOf( " " + desc.TblCod.ToLower() + " " ) == -1 ) && desc.TblCod.ToLower() != tmp.MainTable.ToLower() )
					{
						#region
						string cmpExpr = "" + DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='"+SqlText(tmp.MainTable)+"' and destbl='"+SqlText(desc.TblCod)+"'");
						if(cmpExpr != "")
						{
							alias += "  " + desc.TblCod + " ";
						}
						#endregion
						JoinItem.Add( desc.TblCod );
					}
					WhereItem.Add( desc );
				}
			}
		}

		// 转义SQL字符串中的单引号
		private static string SqlText( string value )
		{
			return value == null ? "" : value.Replace( "'", "''" );
		}
	}
}
