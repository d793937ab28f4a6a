/*
 * Data access for query-template query records keyed by QueryID. It follows the same pattern:
 * entity work goes through short-lived NHibernate sessions, and raw SQL goes through DataSource.
 * The two order-by paths guard input differently. SafeOrderBy silently falls back to "PIndex " for
 * blank or disallowed text, while GetBAP_QUERY_QUERYTEMPLATESort throws ArgumentException.
 */
using System;
using NHibernate;
using System.Collections;
using System.Data;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	///  QueryTemplateDAO 的摘要说明
	/// </summary>
	public class BAP_QUERY_QUERYTEMPLATEDAO
	{
		private NHibernate.ISessionFactory factory ;
		/// <summary>
		/// Overwritten by every method, each of which opens and closes its own session within the
		/// call.
		/// </summary>
		private NHibernate.ISession session ;
		public BAP_QUERY_QUERYTEMPLATEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		//转义SQL字符串中的单引号
		private static string EscapeSql(string value)
		{
			// Null passes through unchanged. Otherwise single quotes are doubled.
			return value == null ? null : value.Replace("'", "''");
		}

		//排序子句只允许字段名、逗号、点和空格
		private static string SafeOrderBy(string orderby)
		{
			// Blank input, or any character other than a letter, digit, underscore, comma, dot or
			// space, yields "PIndex ". "Name desc" is kept, but "Name-1" becomes "PIndex ".
			// char.IsLetterOrDigit also accepts non-Latin letters.
			if (orderby == null || orderby.Trim() == "") return "PIndex ";
			foreach (char c in orderby)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == ',' || c == '.' || c == ' ')) return "PIndex ";
			}
			return orderby;
		}

		//将ID列表重建为带引号的GUID列表
		private static string GuidList(string idArray)
		{
			// A null list throws NullReferenceException here. Each part is trimmed, unquoted and
			// parsed, so any part that is not a Guid throws FormatException.
			string[] parts = idArray.Split(',');
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'')).ToString() + "'";
			}
			return string.Join(",", parts);
		}

		public IList GetBAP_QUERY_QUERYTEMPLATE()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_QUERY_QUERYTEMPLATE order by PIndex ");
			session.Close(); 
			return list;
		}

		public IList GetBAP_QUERY_QUERYTEMPLATE_By_TypeID(string typeid)
		{
			session = factory.OpenSession();
			// Filters on the TYPEID property and orders by PIndex.
			IList list = session.Find("from BAP_QUERY_QUERYTEMPLATE where TYPEID='"+EscapeSql(typeid)+"'  order by PIndex ");
			session.Close(); 
			return list;
		}

		public DataTable GetBAP_QUERY_QUERYTEMPLATETable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_QUERYTEMPLATE order by PIndex ");
		}

		public IList GetPage(int pageno,int pagesize,ref int total) 
		{
			DataTable rt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_QUERYTEMPLATE order by PIndex ") ;
			total = rt.Rows.Count ;
			IList list = new ArrayList(pagesize);
			// Pages in memory over the full table: pageno is zero-based and total receives the
			// full row count.
			for(int i =pageno * pagesize ;i< pageno * pagesize + pagesize && i <total;i++){
				list.Add(rt.Rows[i]);
			}
			return list;
		}

		public IList GetPageBAP_QUERY_QUERYTEMPLATESort(int pageno,int pagesize,ref int total,string orderby) 
		{
			// The order-by text goes through SafeOrderBy, so invalid text sorts by PIndex instead
			// of failing.
			DataTable rt = DataSource.ExecuteQuery("SELECT * FROM BAP_QUERY_QUERYTEMPLATE order by "+SafeOrderBy(orderby)) ;
            total = rt.Rows.Count;
			IList list = new ArrayList(pagesize);
			for(int i =pageno * pagesize ;i< pageno * pagesize + pagesize && i <total;i++){
				list.Add(rt.Rows[i]);
			}
			return list;
		}

		public BAP_QUERY_QUERYTEMPLATE GetBAP_QUERY_QUERYTEMPLATE(string id)
		{
			// The string must parse as a Guid.
			return GetBAP_QUERY_QUERYTEMPLATE(new Guid(id));
		}

		public BAP_QUERY_QUERYTEMPLATE GetBAP_QUERY_QUERYTEMPLATE(Guid id)
		{
			session = factory.OpenSession() ;
            // Looks the record up by QueryID and returns the first match, or null when none
            // exists.
            IList list = session.Find("from BAP_QUERY_QUERYTEMPLATE d where d.QueryID='"+id.ToString()+"'") ;
			session.Close();
            if (list.Count > 0) return (BAP_QUERY_QUERYTEMPLATE)list[0]; else return null;
		}

		public BAP_QUERY_QUERYTEMPLATE Update(BAP_QUERY_QUERYTEMPLATE table,Guid id)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Updates inside a transaction. Exceptions propagate, and the finally block closes
				// any session still open.
				session.Update(table,id);
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
			return table;
		}

		public BAP_QUERY_QUERYTEMPLATE Update(BAP_QUERY_QUERYTEMPLATE table,string id)
		{
			return Update(table,new Guid(id));
		}

		public void Delete(string id)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Deletes by QueryID inside one committed transaction.
				session.Delete("from BAP_QUERY_QUERYTEMPLATE where QueryID ='"+EscapeSql(id)+"'");
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
		}

		public void DeleteArray(string idArray)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// The GUID list is built after the transaction begins. A bad ID throws before the
				// delete runs, so nothing is committed.
				session.Delete("from BAP_QUERY_QUERYTEMPLATE where QueryID in ("+GuidList(idArray)+")");
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
		}

		public IList GetBAP_QUERY_QUERYTEMPLATESort(string orderby)
		{
			// Null is treated as empty. Text with characters other than word characters,
			// whitespace, commas or dots throws before a session opens. Non-empty text is appended
			// after the entity name, so it must include "order by". Empty text sorts by PIndex.
			if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
			session = factory.OpenSession();
			IList list;
			if ((orderby ?? "")!="") list = session.Find("from BAP_QUERY_QUERYTEMPLATE "+orderby);
			else list = session.Find("from BAP_QUERY_QUERYTEMPLATE order by PIndex ");
			session.Close();
			return list;
		}


		public BAP_QUERY_QUERYTEMPLATE Save(BAP_QUERY_QUERYTEMPLATE table)
		{
			session = null ;
			NHibernate.ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Saves inside a transaction and returns the same instance that was passed in.
				session.Save(table);
				ts.Commit();
				session.Close();
			}
			catch(Exception e){
				throw e;
			}
			finally{
				if(session!= null &&session.IsOpen)session.Close();
			}
			return table;
		}
	}
}
