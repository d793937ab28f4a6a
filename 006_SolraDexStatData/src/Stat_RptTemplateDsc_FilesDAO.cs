/*
 * Handles persistence for Stat_RptTemplateDsc_Files, using NHibernate sessions for entity reads
 * and changes and DataSource SQL calls for DataTable reads and in-memory paging. Each method opens
 * and closes its own session or query and needs no setup beyond construction. Between calls the
 * object keeps only the factory and the last session reference. Writes run inside a transaction
 * that is committed before the session is closed, and the finally block closes the session if an
 * exception left it open.
 */
using NHibernate;
using NHibernate.Criterion;
using System.Collections;

namespace SolraDex.Stat.Data{
	public class Stat_RptTemplateDsc_FilesDAO{
	    private NHibernate.ISessionFactory factory;
		private NHibernate.ISession session;

		public Stat_RptTemplateDsc_FilesDAO(){
			factory=DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Accepts only word characters, dots, whitespace and commas, so text containing quotes,
		/// parentheses or semicolons raises ArgumentException before any query runs; null is
		/// returned as is.
		/// </summary>
		private static string SortClause(string orderby){
			if(orderby!=null && !System.Text.RegularExpressions.Regex.IsMatch(orderby,@"^[\w\.\s,]*$"))
				throw new System.ArgumentException("orderby");
			return orderby;
		}

		/// <summary>
		/// For example, " 'x' ,y" splits into two keys, each trimmed of spaces and then single
		/// quotes. This gives values x and y, both typed as strings, and returns "?,?" for use
		/// inside IN (...). A null argument throws at Split.
		/// </summary>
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

		public IList GetStat_RptTemplateDsc_Files(){
			session=factory.OpenSession();
			IList list=session.Find("from Stat_RptTemplateDsc_Files");
			session.Close();
			return list;
		}

		public System.Data.DataTable GetStat_RptTemplateDsc_FilesTable(){
			return DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplateDsc_Files");
		}

		public IList GetPage(int pageno,int pagesize,ref int total){
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplateDsc_Files");
			total=dt.Rows.Count;
			IList result=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++){
				result.Add(dt.Rows[i]);
			}
			return result; 
		}
	
		/// <summary>
		/// Counts all rows into total before slicing, so callers get the overall count even when
		/// the requested page is empty.
		/// </summary>
		public IList GetPageStat_RptTemplateDsc_FilesSort(int pageno,int pagesize,ref int total,string orderby){
			System.Data.DataTable dt=DataSource.ExecuteQuery("SELECT * FROM Stat_RptTemplateDsc_Files order by "+SortClause(orderby));
			total=dt.Rows.Count;
			IList result=new ArrayList(pagesize);
			for(int i=pageno*pagesize;i<pageno*pagesize+pagesize && i<total;i++){
				result.Add(dt.Rows[i]);
			}
			return result; 
		}

		public Stat_RptTemplateDsc_Files GetStat_RptTemplateDsc_Files(string id){
			return GetStat_RptTemplateDsc_Files(new System.Guid(id));
		}
		public Stat_RptTemplateDsc_Files GetStat_RptTemplateDsc_Files(System.Guid id){
			session=factory.OpenSession();
			// The key is inlined as its hyphenated Guid text; only the first entity found is
			// returned, or null if the list is empty.
			IList list=session.Find("from Stat_RptTemplateDsc_Files d where d.FileId='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)return (Stat_RptTemplateDsc_Files)list[0];
			else return null;
		}

		public Stat_RptTemplateDsc_Files Update(Stat_RptTemplateDsc_Files table,System.Guid id){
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

		public Stat_RptTemplateDsc_Files Update(Stat_RptTemplateDsc_Files table,string id){
				return Update(table, new System.Guid(id));
		}

		public void Delete(string id) {
				session=null;
				NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					session.Delete("from Stat_RptTemplateDsc_Files where FileId =?",id,NHibernate.NHibernateUtil.String);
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
					session.Delete("from Stat_RptTemplateDsc_Files where FileId in ("+marks+")",values,types);
					trans.Commit();
					session.Close();
				}catch(System.Exception e){
					throw e;
				}
				finally{
					if(session!=null && session.IsOpen)session.Close();
				}
			}

		public IList GetStat_RptTemplateDsc_FilesSort(string orderby){
			session=factory.OpenSession();
			IList list;
			// An empty string queries without ordering. Any other text is appended straight after
			// the entity name, so it must be a whole clause such as "order by FileId"; null
			// appends nothing.
			if(orderby!="")list=session.Find("from Stat_RptTemplateDsc_Files "+SortClause(orderby));
			else list=session.Find("from Stat_RptTemplateDsc_Files");
			session.Close();
			return list;
		}

		public Stat_RptTemplateDsc_Files Save(Stat_RptTemplateDsc_Files table){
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
