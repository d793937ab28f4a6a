/*
 * Provides data access for Stat_RptAreaDfn rows through NHibernate. The constructor takes the
 * session factory from DataSource, and every public method opens a fresh session, runs one query
 * or one transactional change, and closes it again. Because sessions never outlive a call,
 * entities returned by the Find methods are detached, and edits must be passed back to Update or
 * Save to be stored. Write methods let any exception propagate after the finally block has closed
 * a session that is still open.
 */
using NHibernate;
using NHibernate.Criterion;
using System.Collections;

namespace SolraDex.Stat.Data{
	public class Stat_RptAreaDfnDAO{
	    private NHibernate.ISessionFactory factory;
		private NHibernate.ISession session;

		public Stat_RptAreaDfnDAO(){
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

		public Stat_RptAreaDfn GetStat_RptAreaDfn(System.Guid id){
			session=factory.OpenSession();
			IList list=session.Find("from Stat_RptAreaDfn d where d.FileId='"+id.ToString()+"'");
			session.Close();
			if(list.Count>0)return (Stat_RptAreaDfn)list[0];
			else return null;
		}

        public IList GetStat_RptAreaDfnByTid(string tid) {
            session = factory.OpenSession();
            IList list = session.Find("from Stat_RptAreaDfn d where d.Tid=?", tid, NHibernate.NHibernateUtil.String);
            session.Close();
            return list;
        }

		public Stat_RptAreaDfn Update(Stat_RptAreaDfn table,System.Guid id){
				session=null;
				NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					// Update with an explicit identifier associates the given instance with that
					// Guid's persistent state; the commit flushes the change, and the same
					// instance is returned.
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

		public Stat_RptAreaDfn Update(Stat_RptAreaDfn table,string id){
				// new Guid throws FormatException for text that is not a Guid and
				// ArgumentNullException for null, and both happen before any session is opened.
				return Update(table, new System.Guid(id));
		}

		public void Delete(string id) {
				session=null;
				NHibernate.ITransaction trans=null;
				try{
					session=factory.OpenSession();
					trans=session.BeginTransaction();
					session.Delete("from Stat_RptAreaDfn where FileId =?",id,NHibernate.NHibernateUtil.String);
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
					// The keys are bound as string parameters rather than pasted into the query,
					// and each matching entity is loaded and deleted inside the one transaction.
					session.Delete("from Stat_RptAreaDfn where FileId in ("+marks+")",values,types);
					trans.Commit();
					session.Close();
				}catch(System.Exception e){
					throw e;
				}
				finally{
					if(session!=null && session.IsOpen)session.Close();
				}
			}

		public IList GetStat_RptAreaDfnSort(string orderby){
			session=factory.OpenSession();
			IList list;
			// The text is appended right after the entity name, so it must itself be a complete
			// clause such as "order by Caption desc"; null also reaches this branch and appends
			// nothing.
			if(orderby!="")list=session.Find("from Stat_RptAreaDfn "+SortClause(orderby));
			else list=session.Find("from Stat_RptAreaDfn");
			session.Close();
			return list;
		}

		public Stat_RptAreaDfn Save(Stat_RptAreaDfn table){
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
