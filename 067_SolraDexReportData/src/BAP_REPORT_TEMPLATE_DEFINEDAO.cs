/*
 * Stores and retrieves the regions of report templates, keyed by REGION_ID. NHibernate sessions
 * handle entity lists, lookups, saves, updates and deletes, and raw SQL via DataSource serves
 * DataTable and paged reads. Two further lookups return every region of one template or every
 * region with a given name. Each call opens its own session into the session field and closes it
 * before returning, and writes commit a transaction before closing, with a finally block as a
 * fallback.
 */
namespace SolraDex.Report.Data
{
	using System;
	using System.Collections;
	using System.Data;
	using NHibernate;
	using SolraDex.BAP.Util;

	/// <summary>
	/// BAP_REPORT_TEMPLATE_DEFINEDAO.
	/// </summary>
	public class BAP_REPORT_TEMPLATE_DEFINEDAO
	{
		
		/// <summary>
		/// Obtained from DataSource in the constructor; all DAOs share the same factory.
		/// </summary>
		private ISessionFactory factory;
		/// <summary>
		/// Reassigned by every method, so it only holds the session of the current call.
		/// </summary>
		private ISession session;
		public BAP_REPORT_TEMPLATE_DEFINEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		//获取列表数据
		 public IList GetBAP_REPORT_TEMPLATE_DEFINE()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_REPORT_TEMPLATE_DEFINE");
			
			session.Close();
			return list;
		}

		//获取列表数据
		public DataTable GetBAP_REPORT_TEMPLATE_DEFINETable()
		{
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TEMPLATE_DEFINE");
			return dt;
		}

		//分页
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TEMPLATE_DEFINE");
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			// Zero-based slice: pageno 0 and pagesize 5 over 3 rows yields rows 0 to 2, because
			// the loop also stops at total.
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		//分页排序
		public IList GetPageBAP_REPORT_TEMPLATE_DEFINESort(int pageno,int pagesize,ref int total,string orderby)
		{
			// orderby becomes part of the SQL text, so it must name valid columns; a null or empty
			// value leaves a bare order by.
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TEMPLATE_DEFINE order by " + orderby);
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		//获取一个对象
		public BAP_REPORT_TEMPLATE_DEFINE GetBAP_REPORT_TEMPLATE_DEFINE(string id)
		{
			// new Guid throws FormatException for malformed text before any query runs.
			return this.GetBAP_REPORT_TEMPLATE_DEFINE(new Guid(id));
		}
		//获取一个对象
		public BAP_REPORT_TEMPLATE_DEFINE GetBAP_REPORT_TEMPLATE_DEFINE(Guid id)
		{
		
			session = factory.OpenSession();
			// Keyed on REGION_ID, not TEMPLATE_ID; returns the first match or null.
			IList list = session.Find("from BAP_REPORT_TEMPLATE_DEFINE d where d.REGION_ID='"+id.ToString()+"'");
			session.Close();
			if (list.Count > 0)
				return (BAP_REPORT_TEMPLATE_DEFINE)list[0];
			else
				return null;
		}
		//更新
		public BAP_REPORT_TEMPLATE_DEFINE Update(BAP_REPORT_TEMPLATE_DEFINE table,Guid id)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Updates the row with the given id and commits; the argument object is returned
				// unchanged.
				session.Update(table,id);
				ts.Commit();
				session.Close();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Closes a session that stayed open because an exception came before the explicit
				// Close.
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		//更新
		public BAP_REPORT_TEMPLATE_DEFINE Update(BAP_REPORT_TEMPLATE_DEFINE table,string id)
		{
			return this.Update(table,  new  Guid(id));
		}
		//获取FK TEMPLATE_ID
		public  string GetTEMPLATE_IDName(string  id)
		{
		
			// An empty or null id returns an empty string without a query.
			if (( id  ?? "") == "")
				return "";
			return DataSource.ExecuteScalar("Select TEMPLATE_ID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='" +  MySql.Data.MySqlClient.MySqlHelper.EscapeString(id)  + "'" ) + "";
		}
		public object[] GetFkTEMPLATE_IDPair()
		{
					
			string sql = "Select TEMPLATE_ID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable dt = DataSource.ExecuteQuery(sql);
			IList idList = new ArrayList();
			IList nameList = new ArrayList();

			foreach (DataRow row in dt.Rows){
				idList.Add(row[0]);
				nameList.Add(row[1]);
			}
			// Two lists at the same index describe the same row: column 0 in the first list,
			// column 1 in the second.
			return new object[2]{idList,nameList};
		}

		//删除
		public  void  Delete(string id)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();

				// Deletes by REGION_ID, with id bound as a string parameter.
				session.Delete("from BAP_REPORT_TEMPLATE_DEFINE where REGION_ID = ?", id, NHibernateUtil.String);
				ts.Commit();
				session.Close();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		//批量删除
		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();

				// idArray is placed in the IN list verbatim, so the caller must supply values that
				// are already quoted and separated by commas.
				session.Delete("from BAP_REPORT_TEMPLATE_DEFINE where REGION_ID in ("+idArray+")");
				ts.Commit();
				session.Close();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
		}
		//获取列表排序数据
		public IList GetBAP_REPORT_TEMPLATE_DEFINESort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// Without an orderby the unsorted query runs; otherwise the text follows the entity
			// name directly and must start with its own clause.
			if((orderby??"")!="")
					list = session.Find("from BAP_REPORT_TEMPLATE_DEFINE " + orderby);
			else
					list = session.Find("from BAP_REPORT_TEMPLATE_DEFINE");
					session.Close();
			return list;
		}




		//保存
		public BAP_REPORT_TEMPLATE_DEFINE Save(BAP_REPORT_TEMPLATE_DEFINE table)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				session.Save(table);
				ts.Commit();
				session.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		
		/// <summary>
		/// Returns every region whose TEMPLATE_ID equals the Guid's string form; an empty list when
		/// the template has none.
		/// </summary>
		public System.Collections.IList GetBAP_REPORT_TEMPLATE_DEFINEbyTemplateID(Guid guid)
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_REPORT_TEMPLATE_DEFINE where TEMPLATE_ID='"+guid.ToString()+"'");			
			session.Close();
			return list;
		}
		public IList GetBAP_REPORT_TEMPLATE_DEFINEbyPos(string pos)
		{
			session=factory.OpenSession();
			// Matches REGION_NAME exactly, with pos bound as a string parameter; several regions
			// may share a name, so the result can hold more than one.
			IList list=session.Find("from BAP_REPORT_TEMPLATE_DEFINE where REGION_NAME = ?", pos, NHibernateUtil.String);
			session.Close();
			return list;
		}
		
		
	}
}
