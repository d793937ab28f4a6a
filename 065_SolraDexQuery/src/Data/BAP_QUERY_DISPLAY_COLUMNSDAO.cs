/*
 * Reads and writes rows of the BAP_QUERY_DISPLAY_COLUMNS table, either as mapped entities through
 * NHibernate HQL or as DataRows through DataSource SQL. Before caller text is spliced into a query
 * it passes through one of three guards: SqlText for quoted literals, OrderByList or OrderByClause
 * for sort expressions, and IdList for comma-separated GUID lists. Read methods open a session,
 * run one query and close it. Write methods run a single operation in a transaction and close the
 * session in finally. Several lookups return null rather than an empty list when nothing matches.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Data
{
	/// <summary>
	/// The constructor fetches the session factory once. Every method then reassigns the shared
	/// session field, so it only refers to the session opened most recently.
	/// </summary>
	public class BAP_QUERY_DISPLAY_COLUMNSDAO
	{
		NHibernate.ISessionFactory factory;
		NHibernate.ISession session;
		public BAP_QUERY_DISPLAY_COLUMNSDAO()
		{
			factory=DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Doubles every single quote so the value cannot end the surrounding '...' literal. For
		/// example, O'Brien becomes O''Brien. Null is treated as an empty string.
		/// </summary>
		private static string SqlText(string value)
		{
			return (value??"").Replace("'","''");
		}

		/// <summary>
		/// One sort term is a name optionally preceded by dotted qualifiers, with each name
		/// optionally in square brackets, then an optional asc or desc. Examples are d.PIndex desc
		/// and [t].[Name].
		/// </summary>
		private const string OrderTerm=@"(\[?\w+\]?\.)*\[?\w+\]?(\s+(asc|desc))?";

		/// <summary>
		/// Accepts only a comma-separated list of OrderTerm matches spanning the whole trimmed
		/// string, and returns it trimmed. Anything else raises ArgumentException. That includes an
		/// empty or null value, because a term needs at least one word character.
		/// </summary>
		private static string OrderByList(string orderby)
		{
			string text=(orderby??"").Trim();
			if (!Regex.IsMatch(text,"^"+OrderTerm+@"(\s*,\s*"+OrderTerm+")*$",RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return text;
		}

		/// <summary>
		/// The input must start with "order by" in any letter case and spacing. The rest is
		/// validated by OrderByList and rebuilt, so "ORDER  BY PIndex desc" becomes "order by
		/// PIndex desc". Null is not handled here; callers rule it out first.
		/// </summary>
		private static string OrderByClause(string orderby)
		{
			Match m=Regex.Match(orderby.Trim(),@"^order\s+by\s+(.+)$",RegexOptions.IgnoreCase|RegexOptions.Singleline);
			if (!m.Success) throw new ArgumentException("orderby");
			return "order by "+OrderByList(m.Groups[1].Value);
		}

		/// <summary>
		/// Turns "id1, 'id2'" into "'id1','id2'". Each piece is trimmed, one pair of surrounding
		/// quotes is stripped, and the piece must parse as a Guid. Empty input splits into one
		/// empty piece, which fails the parse, so the result is never an empty list.
		/// </summary>
		private static string IdList(string idArray)
		{
			string[] parts=(idArray??"").Split(',');
			string[] ids=new string[parts.Length];
			for(int i=0;i<parts.Length;i++)
			{
				string p=parts[i].Trim();
				if (p.Length>=2&&p[0]=='\''&&p[p.Length-1]=='\'') p=p.Substring(1,p.Length-2);
				// The Guid is discarded; building it only makes non-GUID text throw
				// FormatException.
				new Guid(p);
				ids[i]="'"+p+"'";
			}
			return string.Join(",",ids);
		}
	
		public IList GetBAP_QUERY_DISPLAY_COLUMNS()
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS");
			session.Close();
		return list;
		}
		/// <summary>
		/// Returns null instead of an empty list when the template has no columns.
		/// </summary>
		public IList GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(string DisplayTemplateId)
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.DisplayTemplateId='"+SqlText(DisplayTemplateId.ToString())+"' order by PIndex ");
			session.Close();
			if (list.Count>0) return list; else return null;
		}
		/// <summary>
		/// With true, only rows with a non-empty ColumnName are kept; with false, only rows whose
		/// ColumnName equals the empty string.
		/// </summary>
		public IList GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(string DisplayTemplateId,bool hasColumnName)
		{
			session=factory.OpenSession();
			IList list;
			if (hasColumnName)
			{
				list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.DisplayTemplateId='"+SqlText(DisplayTemplateId.ToString())+"' and d.ColumnName<>'' order by PIndex ");
			}
			else
			{
				list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.DisplayTemplateId='"+SqlText(DisplayTemplateId.ToString())+"' and d.ColumnName='' order by PIndex ");
			}
			session.Close();
			if (list.Count>0) return list; else return null;
		}

        /// <summary>
        /// visible 0 keeps only hidden columns and 1 only visible ones. Any other value leaves
        /// IsVisible unfiltered.
        /// </summary>
        public IList GetBAP_QUERY_DISPLAY_COLUMNS_by_DisplayTemplateId(string DisplayTemplateId, int visible)
		{
			session=factory.OpenSession();
			IList list;
			string vb="";
			if (visible==0)
			{
				vb=" and IsVisible=0";
			}
			else if (visible==1)
			{
				vb=" and IsVisible=1";
			}
			list=session.Find("FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='"+ SqlText(DisplayTemplateId) +"' "+ vb +" order by PIndex");
			session.Close();
			if (list.Count>0) return list; else return null;
		}
		
		public DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(string DisplayTemplateId)
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='"+SqlText(DisplayTemplateId)+"' order by PIndex");
		}

        /// <summary>
        /// isnull folds a NULL columnname into the empty string, so such rows fall in the false
        /// branch.
        /// </summary>
        public DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(string DisplayTemplateId,bool hasColumnName)
		{
			if (hasColumnName)
			{
				return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='"+SqlText(DisplayTemplateId)+"' and isnull(columnname,'')<>'' order by PIndex");
			}
			else
			{
				return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='"+SqlText(DisplayTemplateId)+"' and isnull(columnname,'') = '' order by PIndex");
			}
		}
		/// <summary>
		/// Same rows as the hasColumnName=true table, narrowed to those whose isFilter is '1'.
		/// </summary>
		public DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable_by_Filter(string DisplayTemplateId)
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId='"+SqlText(DisplayTemplateId)+"' and isnull(columnname,'')<>'' and (isFilter='1') order by PIndex");
		}
	
		public DataTable GetBAP_QUERY_DISPLAY_COLUMNSTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS");
		}

		/// <summary>
		/// Reads the whole table, reports its size through total, then copies one zero-based page
		/// of DataRows. With pagesize 10 and pageno 2 against 25 rows, i runs from 20 to 24 and
		/// five rows are returned. A page past the end yields an empty list.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS");
			total=dt.Rows.Count;
			IList ilist=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<(pageno*pagesize+pagesize)&&i<total; i++)
			{
				ilist.Add(dt.Rows[i]);
			}
			return ilist;
		}
		/// <summary>
		/// orderby is a bare term list without the "order by" keywords. An empty value throws
		/// before any query runs.
		/// </summary>
		public IList GetPageBAP_QUERY_DISPLAY_COLUMNSSort(int pageno, int pagesize,ref int total,string orderby)
		{
	  		DataTable dt= DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_DISPLAY_COLUMNS order by " + OrderByList(orderby));
			total=dt.Rows.Count;
			IList ilist=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<(pageno*pagesize+pagesize)&&i<total; i++)
			{
				ilist.Add(dt.Rows[i]);
			}
			return ilist;
		}	
		/// <summary>
		/// new Guid throws FormatException on non-GUID text, so the query below only ever receives
		/// the canonical Guid string.
		/// </summary>
		public BAP_QUERY_DISPLAY_COLUMNS GetBAP_QUERY_DISPLAY_COLUMNS(string id)
		{
			return GetBAP_QUERY_DISPLAY_COLUMNS(new Guid(id));
		}

		public BAP_QUERY_DISPLAY_COLUMNS GetBAP_QUERY_DISPLAY_COLUMNS(Guid id)
		{
			session=factory.OpenSession();
			IList list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS d where d.ColumnId='"+id.ToString()+"'");
			session.Close();
			if (list.Count>0) return (BAP_QUERY_DISPLAY_COLUMNS) list[0]; else return null;
		}
		
		/// <summary>
		/// The entity is updated under the explicit id rather than one read from the object. If an
		/// exception leaves the session open, finally closes it without a commit.
		/// </summary>
		public BAP_QUERY_DISPLAY_COLUMNS Update(BAP_QUERY_DISPLAY_COLUMNS table, Guid id)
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

		public BAP_QUERY_DISPLAY_COLUMNS Update(BAP_QUERY_DISPLAY_COLUMNS table, string id)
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
				session.Delete("from BAP_QUERY_DISPLAY_COLUMNS where ColumnId ='"+SqlText(id)+"'");
			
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
		/// If one id is not a GUID, IdList throws before Delete runs, so nothing is removed and the
		/// uncommitted transaction is dropped when the session closes.
		/// </summary>
		public void DeleteArray(string idArray)
		{
			session=null;
			NHibernate.ITransaction ts=null;
				try
			{
				   session=factory.OpenSession();
				   ts=session.BeginTransaction();
				   session.Delete("from BAP_QUERY_DISPLAY_COLUMNS where ColumnId in ("+IdList(idArray)+")");
			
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
		/// A null or empty orderby returns the list unsorted. Otherwise it must be a full "order by
		/// ..." clause, which is checked before the session opens.
		/// </summary>
		public IList GetBAP_QUERY_DISPLAY_COLUMNSSort(string orderby)
		{
			string order=((orderby??"")!="")?OrderByClause(orderby):"";
			session=factory.OpenSession();
			IList list;
			if (order!="")      list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS "+order);
			else    list=session.Find("from BAP_QUERY_DISPLAY_COLUMNS");		
			session.Close();
		  return list;
		}

		
		
		public BAP_QUERY_DISPLAY_COLUMNS Save(BAP_QUERY_DISPLAY_COLUMNS table)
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
