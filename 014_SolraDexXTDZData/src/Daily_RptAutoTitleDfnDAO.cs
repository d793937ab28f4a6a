/*
 * Loads, updates, saves and deletes Daily_RptAutoTitleDfn records through NHibernate. The
 * constructor takes the shared factory from DataSource.GetSessionFactory. Every method opens its
 * own session from that factory and closes it before returning, so no loaded object stays attached
 * to a live session. Writes run inside a transaction that is committed before the close, and each
 * finally block closes the session again if an exception left it open.
 */
using System;
using NHibernate;
using SolraDex.XTDZ.Data;

namespace SolraDex.XTDZ.Data
{
	/// <summary>
	/// .net数据对象接口实现类，表名:Daily_RptAutoTitleDfn，该类由工具自动生成，请保留当前工具生成文件中所有以方法以便以后重新生成
	/// </summary>  
	public class Daily_RptAutoTitleDfnDAO
	{
		private ISessionFactory factory;
		/// <summary>
		/// Every call overwrites this field, so it holds only the most recent session and carries
		/// no state from one call to the next.
		/// </summary>
		private ISession session;
		public Daily_RptAutoTitleDfnDAO()
		{
			factory =SolraDex.XTDZ.DataSource.GetSessionFactory();//由系统统一生成
		}		
		/// <summary>
		/// 根据数据id（主键类型）获取相应的对象
		/// </summary>
		public Daily_RptAutoTitleDfn GetDaily_RptAutoTitleDfn(string id)
		{
			// new Guid throws for null or for text that is not in a GUID format, before any
			// session is opened.
			return GetDaily_RptAutoTitleDfn(new Guid(id)); 
		}
		/// <summary>
		/// 根据数据id（主键类型）获取相应的对象
		/// </summary>
		public Daily_RptAutoTitleDfn GetDaily_RptAutoTitleDfn(Guid id)
		{ 
			session = factory.OpenSession();
			// The Guid is written in its default hyphenated text form inside quotes and matched
			// against the QID property. Only the first match is returned, and null when nothing
			// matches.
			System.Collections.IList list = session.Find("from Daily_RptAutoTitleDfn d where d.QID='" + id +"'");
			session.Close();
			if(list.Count>0)
				return (Daily_RptAutoTitleDfn)list[0];
			else
				return null;
		}
		public Daily_RptAutoTitleDfn GetDaily_RptAutoTitleDfnByTid(Guid Tid)
		{
			session = factory.OpenSession();
			// Same lookup as the one by id, but on the TID property.
			System.Collections.IList list = session.Find("from Daily_RptAutoTitleDfn d where d.TID = '" + Tid.ToString() + "'");
			session.Close();
			if(list.Count>0)
				return (Daily_RptAutoTitleDfn)list[0];
			else
				return null;
		}
		public Daily_RptAutoTitleDfn GetDaily_RptAutoTitleDfnByTid(string Tid)
		{
			return GetDaily_RptAutoTitleDfnByTid(new Guid(Tid));
		}
		//更新对象信息
		public Daily_RptAutoTitleDfn Update(Daily_RptAutoTitleDfn table, Guid id)
		{
			session = null;
			ITransaction t = null;
			try
			{
				session = factory.OpenSession();
				t = session.BeginTransaction();				
				// Attaches the detached object under the given identifier so the commit writes its
				// state; the same instance is returned afterward.
				session.Update(table, id);
				
				t.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw  e;
			}
			finally
			{
				if(session != null&&session.IsOpen)
				{
					session.Close();
				}
			}
			return table;
		}
		public Daily_RptAutoTitleDfn Update(Daily_RptAutoTitleDfn table, string id)
		{
			return Update(table, new Guid(id));
		}
		//根据数据id（主键类型）删除相应的对象
		public void Delete(string id)
		{
			session = null;
			ITransaction t = null;
			try
			{
				session = factory.OpenSession();
				t = session.BeginTransaction();
				// Single quotes in the id are doubled so the value stays inside the quoted HQL
				// literal.
				session.Delete("from Daily_RptAutoTitleDfn where QID = '" + (id == null ? null : id.Replace("'", "''")) + "'");
				
				t.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw  e;
			}
			finally
			{
				if(session != null&&session.IsOpen)
				{
					session.Close();
				}			
			}
		}
		
		/// <summary>
		/// 独立使用的删除含义：根据传入的字符串删除物理表中符合条件的记录,字符串中的记录Id用逗号隔开
		/// </summary>
		/// <param name="idArray">比如:"1,2,3,4"这样的数据</param>
		public void DeleteArray(string idArray)
		{
			session = null;
			ITransaction t = null;
			try
			{
				session = factory.OpenSession();
				t = session.BeginTransaction();
				session.Delete("from Daily_RptAutoTitleDfn where QID in ("+ QuoteIdList(idArray) +")");
				
				t.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw  e;
			}
			finally
			{
				if(session != null&&session.IsOpen)
				{
					session.Close();
				}			
			}
		}	
		/// <summary>
		/// Example: " 1, '2' ,3" splits into " 1", " '2' " and "3". Each part is trimmed of spaces
		/// and surrounding quotes, and the parts are rejoined as "'1','2','3'". A null idArray
		/// throws.
		/// </summary>
		private static string QuoteIdList(string idArray)
		{
			string[] ids = idArray.Split(',');
			for (int i = 0; i < ids.Length; i++)
				ids[i] = "'" + ids[i].Trim().Trim('\'').Replace("'", "''") + "'";
			return string.Join(",", ids);
		}
		public Daily_RptAutoTitleDfn Save(Daily_RptAutoTitleDfn table)
		{
			session = null;
			ITransaction t = null;
			try
			{
				session = factory.OpenSession();
				t = session.BeginTransaction();
				
				session.Save(table);
				t.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw  e;
			}
			finally
			{
				if(session != null&&session.IsOpen)
				{
					session.Close();
				}
			}
			return table;
		}
	}
}
