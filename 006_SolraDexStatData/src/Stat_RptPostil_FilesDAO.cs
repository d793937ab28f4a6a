/*
 * Gives NHibernate and raw SQL access to Stat_RptPostil_Files records. Entity reads and all writes
 * open a session from the DataSource factory for each call, and each write is committed in its own
 * transaction. Table reads and paging instead go through DataSource.ExecuteQuery and return
 * DataTable rows. Paging fetches the whole table, slices it in memory, and reports the full row
 * count through the ref parameter. SortClause and IdParams prepare caller text before it reaches a
 * query.
 */
using NHibernate;
using NHibernate.Criterion;
using System.Collections;
namespace SolraDex.Stat.Data{
	public class Stat_RptPostil_FilesDAO{
	    private NHibernate.ISessionFactory factory;
		private NHibernate.ISession session;

		public Stat_RptPostil_FilesDAO(){
			factory=DataSource.GetSessionFactory();
		}

		private static string SortClause(string orderby){
			if(orderby!=null && !System.Text.RegularExpressions.Regex.IsMatch(orderby,@"^[\w\.\s,]*$"))
				throw new System.ArgumentException("orderby");
			return orderby;
		}

		private static string IdParams(string idArray,out object[] values,out NHibernate.Type.IType[] types){
			string[] ids=idArray.Split(',');
			values=new object[ids.Length];
			types=new NHibernate.Type.IType[ids.Length];
			string marks="";
			for(int i=0;i<ids.Length;i++){
				values[i]=ids[i].Trim().Trim('\'');
				types[i]=NHibernate.NHibernateUtil.String;
				marks+=(i>0?",":"")+"?";
			}
			return marks;
		}

		public IList GetStat_RptPostil_Files(){
			session=factory.OpenSession();
			IList list=session.Find("from Stat_RptPostil_Files");
			session.Close();
			return list;
		}

		public System.Data.DataTable GetStat_RptPostil_FilesTable(){
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptPostil_Files");
		}

		/// <summary>
		/// pageno is zero-based. Rows from pageno*pagesize up to, but not including,
		/// pageno*pagesize+pagesize are copied, clipped at total. With pagesize 10 and 25 rows,
		/// page 2 returns rows 20 to 24, and a page past the end returns an empty list.
		/// </summary>
		public IList GetPage(int pageno,int pagesize,ref int total){
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT * FROM Stat_RptPostil_Files");
			total=dt.Rows.Count;
			IList result=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++){
				result.Add(dt.Rows[i]);
			}
			return result; 
		}
	
		public IList GetPageStat_RptPostil_FilesSort(int pageno,int pagesize,ref int total,string orderby){
			// Here orderby is only the column list that follows ORDER BY, such as "FileName desc",
			// and it is screened by SortClause before being joined into the SQL.
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT * FROM Stat_RptPostil_Files order by "+SortClause(orderby));
			total=dt.Rows.Count;
			IList result=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++){
				result.Add(dt.Rows[i]);
			}
			return result; 
		}

		public string GetFileIdName(string id){
			// A null or empty id returns an empty string without running a query. Otherwise single
			// quotes are doubled inside the literal, and the scalar is concatenated with an empty
			// string, so a null result also comes back as empty.
			if((id==null)||(id.Equals("")))return "";
			else return DataSource.ExecuteScalar("Select StyleFile from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='"+id.Replace("'","''")+"'")+"";
		}

		/// <summary>
		/// Returns two lists of equal length in row order: the first holds the first selected
		/// column and the second holds the second, so index i in both comes from the same row.
		/// </summary>
		public object[] GetFkFileIdPair(){
			string qsql="Select StyleFile,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			System.Data.DataTable dt=DataSource.ExecuteQuery(qsql);
			IList list1=new ArrayList();
			IList list2=new ArrayList();
			foreach(System.Data.DataRow dr in dt.Rows){
				list1.Add(dr[0]);
				list2.Add(dr[1]);
			}
			return new object[]{list1,list2};
		}

		public Stat_RptPostil_Files GetStat_RptPostil_Files(string id){
			// Parses the text with new Guid, which throws FormatException for malformed input,
			// then delegates to the Guid overload.
			return GetStat_RptPostil_Files(new System.Guid(id));
		}
		public Stat_RptPostil_Files GetStat_RptPostil_Files(System.Guid id){
			session=factory.OpenSession();
			IList list=session.Find("from Stat_RptPostil_Files d where d.FileId='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)return (Stat_RptPostil_Files)list[0];
			else return null;
		}

		public Stat_RptPostil_Files Update(Stat_RptPostil_Files table,System.Guid id){
				session=null;
				NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					session.Update(table,id);
					trans.Commit();
					session.Close();
				}catch(System.Exception e){
					throw e;
				}
				finally{
					if(session!=null && session.IsOpen)session.Close();
				}
				return table;
		}

		public Stat_RptPostil_Files Update(Stat_RptPostil_Files table,string id){
				return Update(table, new System.Guid(id));
		}

		public void Delete(string id) {
				session=null;
				NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					// Every entity whose FileId equals the string parameter is loaded and deleted
					// within the transaction; a key that matches nothing deletes nothing, and the
					// transaction still commits.
					session.Delete("from Stat_RptPostil_Files where FileId =?",id,NHibernate.NHibernateUtil.String);
					trans.Commit();
					session.Close();
				}catch(System.Exception e){
					throw e;
				}
				finally{
					if(session!=null && session.IsOpen)session.Close();
				}
			}

	 public void DeleteArray(string idArray) {
				session=null;
				NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					object[] values;
					NHibernate.Type.IType[] types;
					string marks=IdParams(idArray,out values,out types);
					session.Delete("from Stat_RptPostil_Files where FileId in ("+marks+")",values,types);
					trans.Commit();
					session.Close();
				}catch(System.Exception e){
					throw e;
				}
				finally{
					if(session!=null && session.IsOpen)session.Close();
				}
			}

		public IList GetStat_RptPostil_FilesSort(string orderby){
			session=factory.OpenSession();
			IList list;
			if(orderby!="")list=session.Find("from Stat_RptPostil_Files "+SortClause(orderby));
			else list=session.Find("from Stat_RptPostil_Files");
			session.Close();
			return list;
		}

		public Stat_RptPostil_Files Save(Stat_RptPostil_Files table){
					session=null;
					NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					session.Save(table);
					trans.Commit();
					session.Close();
				}catch(System.Exception e){
					throw e;
				}
				finally{
					if(session!=null && session.IsOpen)session.Close();
				}	
				return table;
		}
	}
}
