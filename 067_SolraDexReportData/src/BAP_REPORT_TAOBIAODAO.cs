/*
 * Reads and writes BAP_REPORT_TAOBIAO records in two ways: NHibernate sessions from the shared
 * factory for lists, lookups and writes, and raw SQL through DataSource for DataTable reads and
 * paging. Each session method opens a new session into the session field and closes it before it
 * returns. Writes run in a transaction that is committed before the session closes, with a finally
 * block that closes the session if anything threw first. Paging fetches the whole table and slices
 * its rows in memory.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;
using SolraDex.BAP.Util;
namespace SolraDex.Report.Data{
	public class BAP_REPORT_TAOBIAODAO{
		
		/// <summary>
		/// Set once in the constructor; DataSource builds the factory on first request and gives
		/// every DAO the same instance.
		/// </summary>
		private ISessionFactory factory;
		private ISession session;
		public BAP_REPORT_TAOBIAODAO(){
			factory = DataSource.GetSessionFactory();
		}
		public IList GetBAP_REPORT_TAOBIAO(){
			session = factory.OpenSession();
			IList list = session.Find("from BAP_REPORT_TAOBIAO");
			
			session.Close();
			return list;
		}
		public DataTable GetBAP_REPORT_TAOBIAOTable(){
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TAOBIAO");
			return dt;
		}
		public IList GetPage(int pageno,int pagesize,ref int total){
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TAOBIAO");
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			// Pages are zero-based: pageno 2, pagesize 10 and 25 rows start at row 20 and stop
			// after row 24, giving 5 rows; a page that starts at or past total comes back empty.
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++){
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		public IList GetPageBAP_REPORT_TAOBIAOSort(int pageno,int pagesize,ref int total,string orderby){
			DataTable dt	= DataSource.ExecuteQuery("SELECT * FROM BAP_REPORT_TAOBIAO order by " + orderby);
			total	= dt.Rows.Count;
			IList list		= new ArrayList(pagesize);
			for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total;i++){
				list.Add(dt.Rows[i]);
			}
			return list;
		}
		public BAP_REPORT_TAOBIAO GetBAP_REPORT_TAOBIAO(string id){
			// The Guid constructor throws FormatException when the text is not a GUID, before any
			// session is opened.
			return GetBAP_REPORT_TAOBIAO(new Guid(id));
		}
		public BAP_REPORT_TAOBIAO GetBAP_REPORT_TAOBIAO(Guid id){
		
			session = factory.OpenSession();
			IList list = session.Find("from BAP_REPORT_TAOBIAO d where d.TAOBIAO_ID='"+id.ToString()+"'");
			session.Close();
			if (list.Count > 0)
				return (BAP_REPORT_TAOBIAO)list[0];
			else
				return null;
		}
		//更新
		public BAP_REPORT_TAOBIAO Update(BAP_REPORT_TAOBIAO table,Guid id)
		{
			session = null;
			ITransaction ts = null;
			try
			{
				session = factory.OpenSession();
				ts = session.BeginTransaction();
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
				// Reached after an exception thrown before the explicit Close, which would
				// otherwise leave the session open.
				if (session != null && session.IsOpen)
					session.Close();
			}
			return table;
		}
		//更新
		public BAP_REPORT_TAOBIAO Update(BAP_REPORT_TAOBIAO table,string id)
		{
			return this.Update(table,  new  Guid(id));
		}
		//获取FK PICI_ID
		public  string GetPICI_IDName(string  id)
		{
		
			// Null and empty ids both return an empty string without querying.
			if (( id  ?? "") == "")
				return "";
			return DataSource.ExecuteScalar("Select PICI_ID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='" +  MySql.Data.MySqlClient.MySqlHelper.EscapeString(id)  + "'" ) + "";
		}
		public object[] GetFkPICI_IDPair()
		{
					
			string sql = "Select PICI_ID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable dt = DataSource.ExecuteQuery(sql);
			IList idList = new ArrayList();
			IList nameList = new ArrayList();

			foreach (DataRow row in dt.Rows){
				idList.Add(row[0]);
				nameList.Add(row[1]);
			}
			// Returns two parallel lists: index 0 holds the first column and index 1 the second,
			// and entries at the same position come from the same row.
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

				session.Delete("from BAP_REPORT_TAOBIAO where TAOBIAO_ID = ?", id, NHibernateUtil.String);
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

				// idArray goes into the IN list unchanged, so the caller must pass values that are
				// already quoted and comma-separated.
				session.Delete("from BAP_REPORT_TAOBIAO where TAOBIAO_ID in ("+idArray+")");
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

		public IList GetBAP_REPORT_TAOBIAOSort(string orderby){
			session = factory.OpenSession();
			IList list;
			// A non-empty orderby is appended right after the entity name, so it has to carry its
			// own clause, such as order by NAME.
			if((orderby??"")!="")
					list = session.Find("from BAP_REPORT_TAOBIAO " + orderby);
			else
					list = session.Find("from BAP_REPORT_TAOBIAO");
					session.Close();
			return list;
		}



		//保存
		public BAP_REPORT_TAOBIAO Save(BAP_REPORT_TAOBIAO table)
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
