/*
 * Loads and persists BAP_REPORT_TEMPLATE rows. NHibernate sessions handle entity lists, single
 * lookups, saves, updates and deletes, while DataSource runs plain SQL for DataTable and paged
 * reads. Each session is opened into the shared session field at the start of a call and closed
 * before it returns. Writes commit a transaction first, and a finally block closes a session left
 * open by an exception.
 */
namespace SolraDex.Report.Data
{
	using System;
	using System.Collections;
	using System.Data;
	using NHibernate;
	using SolraDex.BAP.Util;

	/// <summary>
	/// BAP_REPORT_TEMPLATEDAO.
	/// </summary>
	public class BAP_REPORT_TEMPLATEDAO
	{
		
		/// <summary>
		/// Built lazily by DataSource and shared with the other DAOs; fetched once per DAO
		/// instance.
		/// </summary>
		private ISessionFactory factory;
		private ISession session;
		public BAP_REPORT_TEMPLATEDAO()
		{
			factory = DataSource.GetSessionFactory();
		}

		//获取列表数据
		 public IList GetBAP_REPORT_TEMPLATE()
		{
			session = factory.OpenSession();
			IList list = session.Find("from BAP_REPORT_TEMPLATE");
			
			session.Close();
			return list;
		}

		//获取列表数据
		public DataTable GetBAP_REPORT_TEMPLATETable()
		{
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TEMPLATE");
			return dt;
		}

		//分页
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TEMPLATE");
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			// For pageno 1 and pagesize 20 with 30 rows, rows 20 to 29 are returned and total
			// becomes 30; total always reflects the full table, not the page.
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		//分页排序
		public IList GetPageBAP_REPORT_TEMPLATESort(int pageno,int pagesize,ref int total,string orderby)
		{
			// orderby is joined to the SQL as-is, so it must be a valid column list; an empty
			// value leaves a bare order by.
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TEMPLATE order by " + orderby);
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++)
			{
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		//获取一个对象
		public BAP_REPORT_TEMPLATE GetBAP_REPORT_TEMPLATE(string id)
		{
			// Throws FormatException for text that is not a GUID.
			return this.GetBAP_REPORT_TEMPLATE(new Guid(id));
		}
		//获取一个对象
		public BAP_REPORT_TEMPLATE GetBAP_REPORT_TEMPLATE(Guid id)
		{
		
			session = factory.OpenSession();
			// Matches on the Guid's string form and returns the first hit, or null if nothing
			// matches.
			IList list = session.Find("from BAP_REPORT_TEMPLATE d where d.TEMPLATE_ID='"+id.ToString()+"'");
			session.Close();
			if (list.Count > 0)
				return (BAP_REPORT_TEMPLATE)list[0];
			else
				return null;
		}
		//更新
		public BAP_REPORT_TEMPLATE Update(BAP_REPORT_TEMPLATE table,Guid id)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
				// Attaches the given object under id inside the transaction; the method returns
				// that same object.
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
				// Only closes when an earlier step threw before the explicit Close.
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		//更新
		public BAP_REPORT_TEMPLATE Update(BAP_REPORT_TEMPLATE table,string id)
		{
			return this.Update(table,  new  Guid(id));
		}
		//获取FK CODE_ID
		public  string GetCODE_IDName(string  id)
		{
		
			// Null or empty input returns an empty string without running a query.
			if (( id  ?? "") == "")
				return "";
			return DataSource.ExecuteScalar("Select CODE_ID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='" +  MySql.Data.MySqlClient.MySqlHelper.EscapeString(id)  + "'" ) + "";
		}
		public object[] GetFkCODE_IDPair()
		{
					
			string sql = "Select CODE_ID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable dt = DataSource.ExecuteQuery(sql);
			IList idList = new ArrayList();
			IList nameList = new ArrayList();

			foreach (DataRow row in dt.Rows){
				idList.Add(row[0]);
				nameList.Add(row[1]);
			}
			// Element 0 is the list of first-column values and element 1 the list of second-column
			// values, paired by position.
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

				// The id is bound as a string parameter rather than joined into the query.
				session.Delete("from BAP_REPORT_TEMPLATE where TEMPLATE_ID = ?", id, NHibernateUtil.String);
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

				// idArray is inserted between the parentheses unchanged, so each value must
				// already be quoted and separated by commas.
				session.Delete("from BAP_REPORT_TEMPLATE where TEMPLATE_ID in ("+idArray+")");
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
		public IList GetBAP_REPORT_TEMPLATESort(string orderby)
		{
			session = factory.OpenSession();
			IList list;
			// Null and empty orderby fall back to the unsorted query; anything else is appended
			// directly after the entity name.
			if((orderby??"")!="")
					list = session.Find("from BAP_REPORT_TEMPLATE " + orderby);
			else
					list = session.Find("from BAP_REPORT_TEMPLATE");
					session.Close();
			return list;
		}





		//保存
		public BAP_REPORT_TEMPLATE Save(BAP_REPORT_TEMPLATE table)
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
		
	}
}
