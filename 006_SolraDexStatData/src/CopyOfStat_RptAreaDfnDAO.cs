/*
 * Reads and writes Stat_RptAreaDfn entities through NHibernate. Each public method opens its own
 * session from the shared factory, stores it in the session field, and closes it before returning.
 * Reads run an HQL Find and hand back results that are no longer attached to an open session.
 * Save, Update, Delete and DeleteArray wrap their single operation in a transaction that is
 * committed before the session closes. SortClause screens caller-supplied ordering text and
 * IdParams turns a comma-separated key list into positional parameters, so the methods can be
 * called in any order.
 */
using NHibernate;
using NHibernate.Criterion;
using System.Collections;

namespace SolraDex.Stat.Data{
	public class CopyOfStat_RptAreaDfnDAO{
	    private NHibernate.ISessionFactory factory;
		private NHibernate.ISession session;

		public CopyOfStat_RptAreaDfnDAO(){
			factory=DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Lets through only letters, digits, underscores, dots, whitespace and commas, and throws
		/// ArgumentException for anything else; null passes through unchanged.
		/// </summary>
		private static string SortClause(string orderby){
			if(orderby!=null && !System.Text.RegularExpressions.Regex.IsMatch(orderby,@"^[\w\.\s,]*$"))
				throw new System.ArgumentException("orderby");
			return orderby;
		}

		/// <summary>
		/// Splits on commas and strips spaces and then single quotes from each key, filling
		/// parallel value and type arrays and returning one question mark per key. For example,
		/// "'a', b" gives values a and b and returns "?,?", while an empty string yields one empty
		/// value and a single "?".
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

		public Stat_RptAreaDfn GetStat_RptAreaDfn(System.Guid id){
			session=factory.OpenSession();
			// Guid.ToString produces only hex digits and hyphens, so the key is inlined between
			// quotes; the first match is returned, or null when there is none.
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
			// A null orderby also takes this branch, passes SortClause unchanged, and adds nothing
			// to the query when concatenated.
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
