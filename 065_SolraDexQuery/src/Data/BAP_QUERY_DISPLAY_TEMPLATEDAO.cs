/*
 * Reads and writes display templates in BAP_QUERY_DISPLAY_TEMPLATE, using NHibernate sessions for
 * saves, updates, deletes and list queries, and DataSource SQL for lookups, paging and group
 * filters. Text inputs go through the same SqlText, OrderByList, OrderByClause and IdList guards
 * as the column DAO. The single-template lookup builds the entity by hand from a DataRow, and the
 * type-based lookup calls it once per matching id. ReplaceNodeID fills a placeholder in template
 * text from the current ASP.NET session.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Data
{
	public class BAP_QUERY_DISPLAY_TEMPLATEDAO
	{
		NHibernate.ISessionFactory factory;
		NHibernate.ISession session;
		public BAP_QUERY_DISPLAY_TEMPLATEDAO()
		{
			factory=DataSource.GetSessionFactory();
		}

		private static string SqlText(string value)
		{
			return (value??"").Replace("'","''");
		}

		private const string OrderTerm=@"(\[?\w+\]?\.)*\[?\w+\]?(\s+(asc|desc))?";

		private static string OrderByList(string orderby)
		{
			string text=(orderby??"").Trim();
			if (!Regex.IsMatch(text,"^"+OrderTerm+@"(\s*,\s*"+OrderTerm+")*$",RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return text;
		}

		private static string OrderByClause(string orderby)
		{
			Match m=Regex.Match(orderby.Trim(),@"^order\s+by\s+(.+)$",RegexOptions.IgnoreCase|RegexOptions.Singleline);
			if (!m.Success) throw new ArgumentException("orderby");
			return "order by "+OrderByList(m.Groups[1].Value);
		}

		private static string IdList(string idArray)
		{
			string[] parts=(idArray??"").Split(',');
			string[] ids=new string[parts.Length];
			for(int i=0;i<parts.Length;i++)
			{
				string p=parts[i].Trim();
				if (p.Length>=2&&p[0]=='\''&&p[p.Length-1]=='\'') p=p.Substring(1,p.Length-2);
				new Guid(p);
				ids[i]="'"+p+"'";
			}
			return string.Join(",",ids);
		}
	
		public IList GetBAP_QUERY_DISPLAY_TEMPLATE()
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_DISPLAY_TEMPLATE");
			session.Close();
		return list;
		}

		/// <summary>
		/// Returns DataRows for templates linked through BAP_Query_Display_Template_Group_R to any
		/// group whose codeid belongs to the given system. An empty sysid skips the query and
		/// returns null. A template linked to two such groups appears twice, and each row also
		/// carries the joined groupid and displaytemplateid columns.
		/// </summary>
		public IList GetSys_BAP_QUERY_DISPLAY_TEMPLATE(string sysid)
		{
			IList list=null;
			if (sysid!="")
			{
				DataTable dt=DataSource.ExecuteQuery("select * from BAP_QUERY_DISPLAY_TEMPLATE inner join (select groupid,displaytemplateid from dbo.BAP_Query_Display_Template_Group_R where groupid in (select codeid from dbo.BAP_CT_QUERY_TEMPLATE_TYPE where systemid='"+SqlText(sysid)+"')) sg on sg.displaytemplateid = BAP_QUERY_DISPLAY_TEMPLATE.displaytemplateid");
				list=new ArrayList(dt.Rows.Count);
				for(int i=0; i<dt.Rows.Count;i++)
				{
					list.Add(dt.Rows[i]);
				}
			}
		return list;
		}
	
		
		public DataTable GetBAP_QUERY_DISPLAY_TEMPLATETable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE");
		}

		/// <summary>
		/// Same zero-based paging as the column DAO: the full table is read, total gets its row
		/// count, and rows from pageno*pagesize up to the next pagesize are returned.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE");
			total=dt.Rows.Count;
			IList ilist=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<(pageno*pagesize+pagesize)&&i<total; i++)
			{
				ilist.Add(dt.Rows[i]);
			}
			return ilist;
		}
		public IList GetPageBAP_QUERY_DISPLAY_TEMPLATESort(int pageno, int pagesize,ref int total,string orderby)
		{
	  		DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE order by " + OrderByList(orderby));
			total=dt.Rows.Count;
			IList ilist=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<(pageno*pagesize+pagesize)&&i<total; i++)
			{
				ilist.Add(dt.Rows[i]);
			}
			return ilist;
		}	
		/// <summary>
		/// Despite the name, this does no paging; it returns every template whose GroupId equals
		/// the value.
		/// </summary>
		public DataTable GetPageBAP_QUERY_DISPLAY_TEMPLATETable_by_GroupId(string GroupId)
		{
			DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_TEMPLATE where GroupId='" + SqlText(GroupId)+"'");
			return dt;
		}




		public BAP_QUERY_DISPLAY_TEMPLATE GetBAP_QUERY_DISPLAY_TEMPLATE(string id)
		{
			return GetBAP_QUERY_DISPLAY_TEMPLATE(new Guid(id));
		}
		/// <summary>
		/// A non-empty viewRight is placed as SQL text inside a derived table and must yield a
		/// DisplayTemplateID column; only the templates it lists are kept. Ids come back distinct
		/// and ordered by pindex descending, each is loaded with its own query, and null is
		/// returned when none match.
		/// </summary>
		public IList GetBAP_QUERY_DISPLAY_TEMPLATE_BY_TYPEID(string typeid ,string viewRight)
		{
			string right=(viewRight=="")?"":" inner join (select DisplayTemplateID from ("+viewRight+")t)  tr on tr.DisplayTemplateID  = d.DisplayTemplateID ";

			string sql="select distinct d.DisplayTemplateID,d.pindex from BAP_QUERY_DISPLAY_TEMPLATE d " +right+"inner join BAP_Query_Display_Template_Group_R as tgr on tgr.DisplayTemplateID=d.DisplayTemplateID where tgr.groupid='"+SqlText(typeid)+"' order by d.pindex desc";
			DataTable dt= DataSource.ExecuteQuery(sql);
				IList list=new ArrayList();
				BAP_QUERY_DISPLAY_TEMPLATE table=new BAP_QUERY_DISPLAY_TEMPLATE();
				for (int i=0;i< dt.Rows.Count;i++)
				{
					// The first column is the id. Appending "" makes it a string, so the string
					// overload is called and parses it back into a Guid.
					table=GetBAP_QUERY_DISPLAY_TEMPLATE(dt.Rows[i][0] +"");
					list.Add(table);
				}
				if (list.Count>0) return list; else return null;
		}

		/// <summary>
		/// This method never returns null. When no row matches, it returns a fresh instance with
		/// empty strings and its own random id, so a miss shows only as an id differing from the
		/// requested one.
		/// </summary>
		public BAP_QUERY_DISPLAY_TEMPLATE GetBAP_QUERY_DISPLAY_TEMPLATE(Guid id)
		{       
             string sql="select * from BAP_QUERY_DISPLAY_TEMPLATE d where d.DisplayTemplateID='"+id.ToString()+"'";
			DataTable dt= DataSource.ExecuteQuery(sql);

			BAP_QUERY_DISPLAY_TEMPLATE table=new BAP_QUERY_DISPLAY_TEMPLATE();

			if (dt.Rows.Count>0)
			{
				table.DisplayTemplateID=id;
				// Appending "" turns a DBNull column into an empty string. KeyCount and Pindex
				// instead go through int.Parse, which throws FormatException if either column is
				// NULL.
				table.DisplayTemplateName=dt.Rows[0]["DisplayTemplateName"]+"";
				table.DisplayTemplateDesc=dt.Rows[0]["DisplayTemplateDesc"]+"";
				table.SqlSelect=dt.Rows[0]["SqlSelect"]+"";
				table.SqlWhere=dt.Rows[0]["SqlWhere"]+"";
				table.SqlOrderBy=dt.Rows[0]["SqlOrderBy"]+"";
				table.SqlJoin=dt.Rows[0]["SqlJoin"]+"";
				table.TemplateHtml=dt.Rows[0]["TemplateHtml"]+"";
				table.TemplateXML=dt.Rows[0]["TemplateXML"]+"";
				table.GroupId=dt.Rows[0]["GroupId"]+"";
				table.KeyCount=int.Parse(dt.Rows[0]["KeyCount"]+"");
				table.PIndex=int.Parse(dt.Rows[0]["Pindex"]+"");
				table.MainTable=dt.Rows[0]["MainTable"]+""; 
				
				return table;
			}
			else
				return table;
		}
		
		/// <summary>
		/// The update runs in its own transaction under the explicit id. On failure, finally closes
		/// the session without a commit.
		/// </summary>
		public BAP_QUERY_DISPLAY_TEMPLATE Update(BAP_QUERY_DISPLAY_TEMPLATE table, Guid id)
		{
			session=null;
			NHibernate.ITransaction ts=null;
			try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				   session.Update(table,id);
			
				   ts.Commit();
					session.Close();
			}catch(Exception  ex)
			{
			  throw ex;
			}
			finally
			{
				if(session!=null&&session.IsOpen)session.Close();		
			}
			return table;
		}

		public BAP_QUERY_DISPLAY_TEMPLATE Update(BAP_QUERY_DISPLAY_TEMPLATE table, string id)
		{
			return Update(table,new Guid(id));
		}
		
		public void Delete(string  id)
		{
			session=null;
	  		NHibernate.ITransaction ts=null;
				try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				session.Delete("from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID ='"+SqlText(id)+"'");
			
				   ts.Commit();
					session.Close();
			}catch(Exception  ex)
			{
			throw ex;
			}
			finally
			{
				if(session!=null&&session.IsOpen)session.Close();		
			}
		}
		/// <summary>
		/// One non-GUID id makes IdList throw before Delete runs, so no template is removed.
		/// </summary>
		public void DeleteArray(string idArray)
		{
			session=null;
			NHibernate.ITransaction ts=null;
				try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				   session.Delete("from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID in ("+IdList(idArray)+")");
			
				   ts.Commit();
					session.Close();
			}catch(Exception  ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null&&session.IsOpen)session.Close();		
			}		
		}
		
		/// <summary>
		/// A null or empty orderby gives the list unsorted. Anything else must be a full "order by
		/// ..." clause.
		/// </summary>
		public IList GetBAP_QUERY_DISPLAY_TEMPLATESort(string orderby)
		{
			string order=((orderby??"")!="")?OrderByClause(orderby):"";
			session=factory.OpenSession();
			IList list;
			if (order!="")      list=session.Find("from BAP_QUERY_DISPLAY_TEMPLATE "+order);
			else    list=session.Find("from BAP_QUERY_DISPLAY_TEMPLATE");		
			session.Close();
		  return list;
		}

		
		
		public BAP_QUERY_DISPLAY_TEMPLATE Save(BAP_QUERY_DISPLAY_TEMPLATE table)
		{
			session=null;
			NHibernate.ITransaction ts=null;
				try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				   session.Save(table); 
				   ts.Commit();
					session.Close();
			}catch(Exception  ex)
			{
			throw ex;
			}
			finally
			{
				if(session!=null&&session.IsOpen)session.Close();		
			}
					
			return table;		
		}

		/// <summary>
		/// Replaces the literal ${nodeid} with the NODE_ID value of the current ASP.NET session, or
		/// with an empty string when that key is absent. It reads HttpContext.Current, so it only
		/// works while a web request is being handled.
		/// </summary>
		public string ReplaceNodeID(string str)
		{
			string nodeid=System.Web.HttpContext.Current.Session["NODE_ID"]+"";
			string nstr=str;
			if (str.ToLower().IndexOf("${nodeid}")>=0)
			{
				nstr=str.Replace("${nodeid}",nodeid);
			}
			return nstr;
		}
	}



}
