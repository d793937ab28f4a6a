/*
 * Reads and writes query parameters in BAP_QUERY_PARAMETER, with NHibernate HQL for entities and
 * DataSource SQL for DataTables and scalar lookups. Caller text is quoted by SqlText, sort text is
 * checked by OrderByList or OrderByClause, and id lists by IdList before being spliced into query
 * text. Parameters are looked up or deleted either singly by ParaID or as a group by TemplateID.
 * Every write opens its own session and transaction, commits, and closes the session in finally if
 * an exception left it open.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Data
{
	public class BAP_QUERY_PARAMETERDAO
	{
		NHibernate.ISessionFactory factory;
		NHibernate.ISession session;
		public BAP_QUERY_PARAMETERDAO()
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
	
		public IList GetBAP_QUERY_PARAMETER()
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_PARAMETER");
			session.Close();
		return list;
		}
	
		
		public DataTable GetBAP_QUERY_PARAMETERTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER");
		}

		/// <summary>
		/// Zero-based paging over the whole table. With pagesize 20 and pageno 1, rows 20 to 39 are
		/// copied, or fewer if the table is shorter, and total gets the full row count.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER");
			total=dt.Rows.Count;
			IList ilist=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<(pageno*pagesize+pagesize)&&i<total; i++)
			{
				ilist.Add(dt.Rows[i]);
			}
			return ilist;
		}
		public IList GetPageBAP_QUERY_PARAMETERSort(int pageno, int pagesize,ref int total,string orderby)
		{
	  		DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER order by " + OrderByList(orderby));
			total=dt.Rows.Count;
			IList ilist=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<(pageno*pagesize+pagesize)&&i<total; i++)
			{
				ilist.Add(dt.Rows[i]);
			}
			return ilist;
		}	
		public BAP_QUERY_PARAMETER GetBAP_QUERY_PARAMETER(string id)
		{
			return GetBAP_QUERY_PARAMETER(new Guid(id));
		}

		public BAP_QUERY_PARAMETER GetBAP_QUERY_PARAMETER(Guid id)
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_PARAMETER d where d.ParaID='"+id.ToString()+"'");
			session.Close();
			if (list.Count>0) return (BAP_QUERY_PARAMETER) list[0]; else return null;
		}

		/// <summary>
		/// Returns true when at least one parameter belongs to the template. It loads every
		/// matching entity just to count them.
		/// </summary>
		public bool HasParam_by_TemplateID(string tempid)
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_PARAMETER d where d.TemplateID='"+SqlText(tempid)+"'");
			session.Close();
			if (list.Count>0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// new Guid throws FormatException unless id is a GUID.
		/// </summary>
		public IList GetBAP_QUERY_PARAMETER_by_TemplateID(string id)
		{
			return GetBAP_QUERY_PARAMETER_by_TemplateID(new Guid(id));
		}

		/// <summary>
		/// Returns null instead of an empty list when the template has no parameters.
		/// </summary>
		public IList GetBAP_QUERY_PARAMETER_by_TemplateID(Guid TemplateID)
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_PARAMETER d where d.TemplateID='"+TemplateID.ToString()+"'");
			session.Close();
			if (list.Count>0) return list; else return null;
		}
		public DataTable GetBAP_QUERY_PARAMETERTable_by_TemplateID(string TemplateID)
		{
			// Unlike the entity overloads, this returns an empty DataTable, not null, when nothing
			// matches.
			DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_PARAMETER where TemplateID ='" +SqlText(TemplateID)+"'");
			return dt;
		}
		
		public BAP_QUERY_PARAMETER Update(BAP_QUERY_PARAMETER table, Guid id)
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

		public BAP_QUERY_PARAMETER Update(BAP_QUERY_PARAMETER table, string id)
		{
			return Update(table,new Guid(id));
		}
		
		/// <summary>
		/// Selects the template's own id by that id, so the result is the id when the template
		/// exists. Otherwise it is empty, because concatenating "" turns null or DBNull into an
		/// empty string.
		/// </summary>
		public string GetTemplateIDName(string id)
		{
			if ((id??"")=="") return "";
			return (DataSource.ExecuteScalar("Select TemplateID from BAP_QUERY_TEMPLATE Where TemplateID='"+SqlText(id)+"'"))+"";
		}
		
		/// <summary>
		/// Both selected columns are TemplateID, so keys and vals are parallel lists with identical
		/// values in the same order, returned as object[]{keys, vals}.
		/// </summary>
		public object[] GetFkTemplateIDPair()
		{
			string commandText = "Select TemplateID,TemplateID from BAP_QUERY_TEMPLATE";
			DataTable dt= DataSource.ExecuteQuery(commandText);
			IList keys=new ArrayList();
			IList vals=new ArrayList();
			foreach(DataRow dr  in dt.Rows)
			{
				keys.Add(dr[0]);
				vals.Add(dr[1]);
			}
			return new object[]{keys,vals};
		}
		
		
		public void Delete(string  id)
		{
			session=null;
	  		NHibernate.ITransaction ts=null;
				try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				session.Delete("from BAP_QUERY_PARAMETER where ParaID ='"+SqlText(id)+"'");
			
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

		public void DeletebyTempId(string id)
		{
			DeletebyTempId(new Guid(id));
		}
		
		/// <summary>
		/// The Guid's string form needs no quoting. Every parameter of the template is removed in
		/// one transaction.
		/// </summary>
		public void DeletebyTempId(Guid id)
		{
			session=null;
			NHibernate.ITransaction ts=null;
			try
			{
				session=factory.OpenSession();
				ts=session.BeginTransaction();
				session.Delete("from BAP_QUERY_PARAMETER where TemplateID ='"+id+"'");
			
				ts.Commit();
				session.Close();
			}
			catch(Exception  ex)
			{
				throw ex;
			}
			finally
			{
				if(session!=null&&session.IsOpen)session.Close();		
			}
		}
		/// <summary>
		/// One non-GUID id makes IdList throw before Delete runs, so no parameter is removed.
		/// </summary>
		public void DeleteArray(string idArray)
		{
			session=null;
			NHibernate.ITransaction ts=null;
				try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				   session.Delete("from BAP_QUERY_PARAMETER where ParaID in ("+IdList(idArray)+")");
			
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
		/// A null or empty orderby returns all parameters unsorted. Anything else must start with
		/// "order by".
		/// </summary>
		public IList GetBAP_QUERY_PARAMETERSort(string orderby)
		{
			string order=((orderby??"")!="")?OrderByClause(orderby):"";
			session=factory.OpenSession();
			IList list;
			if (order!="")      list=session.Find("from BAP_QUERY_PARAMETER "+order);
			else    list=session.Find("from BAP_QUERY_PARAMETER");		
			session.Close();
		  return list;
		}

		
		
		/// <summary>
		/// Returns the same instance that was passed in, after it has been saved.
		/// </summary>
		public BAP_QUERY_PARAMETER Save(BAP_QUERY_PARAMETER table)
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

		
		
	}

}
