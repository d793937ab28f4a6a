/*
 * Maps rows of s_function to s_Function objects; s_FunctionDAO reads, pages, saves, updates and
 * deletes them. Mapped operations go through NHibernate sessions from
 * DataSource.GetSessionFactory, with one short session per call. Table reads and paging instead
 * run raw SQL through DataSource.ExecuteQuery and return DataRow objects rather than entities. Ids
 * given as strings are parsed with new Guid, so a malformed id fails with FormatException before
 * any query text is built.
 */
using System;
using System.Collections;
using System.Data;
using NHibernate;
using NHibernate.Criterion;
using System.Data.SqlClient; 
using SolraDex.Portal.Data;   
namespace SolraDex.Portal.Function.Data
{
	/// <summary>
	/// s_Function 的摘要说明。
	/// </summary>
    public class s_Function{//表名:s_function
        public s_Function()
        {
		}

        private Guid nodeId;
        private int porder;
        private int pubStatus;

        private bool noRights = false;

        public bool NoRights
        {
            get { return noRights; }
            set { noRights = value; }
        }
        //属性列表
        private Guid functionId=System.Guid.NewGuid();
        /// <summary>
        /// Each new object starts with its own fresh Guid, so two unsaved instances never share a
        /// key.
        /// </summary>
        public Guid FunctionId 
        {
        get{ return functionId;}
        set{ functionId=value;}
        }

        /// <summary>
        /// String properties start as empty strings, so unset text fields read as "" rather than
        /// null.
        /// </summary>
        private string functionName="";
        public string FunctionName 
        {
        get{ return functionName;}
        set{ functionName=value;}
        }

        private string inpAbr="";
        public string InpAbr 
        {
        get{ return inpAbr;}
        set{ inpAbr=value;}
        }

        private string description="";
        public string Description 
        {
        get{ return description;}
        set{ description=value;}
        }

        public Guid NodeId 
        {
        get{ return nodeId;}
        set{ nodeId=value;}
        }

        public int Porder 
        {
        get{ return porder;}
        set{ porder=value;}
        }

        public int PubStatus 
        {
        get{ return pubStatus;} 
        set{ pubStatus=value;}
        }

        private string codeValue="";
        public string CodeValue 
        {
        get{ return codeValue;}
        set{ codeValue=value;}
        }

        private string iCON_PATH="";
        public string ICON_PATH 
        {
        get{ return iCON_PATH;}
        set{ iCON_PATH=value;}
        }

        private string uRL="";
        public string URL 
        {
        get{ return uRL;}
        set{ uRL=value;}
        }
            
	}//s_Function

    /// <summary>
    /// s_s_FunctionDAO 的摘要说明。
    /// </summary>
    public class s_FunctionDAO{
        /// <summary>
        /// Taken once in the constructor, so DataSource has to be configured through Config2 or
        /// ConfigFactory before the DAO is created if the default lazy build is not wanted.
        /// </summary>
        private ISessionFactory factory;
		/// <summary>
		/// Each method opens a new session into this field and closes it before returning, so no
		/// session is kept between calls.
		/// </summary>
		private ISession session;
        public s_FunctionDAO()
        {
			factory = DataSource.GetSessionFactory();
        }
		
		//取全部对像
        public IList Gets_Function()
        {
			session= factory.OpenSession();
			// The list is filled before the session closes, so the returned objects are no longer
			// attached to any session.
			IList lst= session.Find("from s_Function");
			session.Close();
			return lst;
		}
		//取全部对像table
		public DataTable Gets_FunctionTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM s_Function");
		}

		//page
		public IList GetPage(int pageno,int pagesize,ref int total)
		{
			// Loads the whole table and slices it in memory; total receives the full row count.
			// Example: pageno 2, pagesize 10 copies rows 20 to 29, fewer if the table is shorter,
			// and a page past the end gives an empty list.
			DataTable dt= DataSource.ExecuteQuery("SELECT * FROM s_Function");
			total= dt.Rows.Count;
			IList lst = new ArrayList(pagesize);
			int i= pageno*pagesize;
			for(;i<pageno*pagesize+pagesize && i<total;i++)
			{
				lst.Add(dt.Rows[i]);
			}
			return (lst);
		}//end

        public IList GetPages_FunctionSort(int pageno, int pagesize, ref int total, string orderby)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM s_Function");
            // orderby is a DataView sort expression, such as a column name with ASC or DESC;
            // ToTable copies the rows in that order, so the index slicing follows the sort.
            dt.DefaultView.Sort = orderby;
            dt = dt.DefaultView.ToTable();
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            int i = pageno * pagesize;
            for (; i < pageno * pagesize + pagesize && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return (lst);
        }//end
		//取特定对像
        public s_Function Gets_Function(string id)
        {
			return Gets_Function( new Guid(id) );
		}
		
		//取特定对像
        public s_Function Gets_Function(Guid id)
        {
			session= factory.OpenSession();
			// The Guid is rendered with ToString, so the id enters the HQL in one normalised
			// format; only the first match is returned, and null when there is none.
			IList lst= session.Find("from s_Function d where d.FunctionId='"+id.ToString()+"'");
			session.Close();
			if(lst.Count>0)
				return (s_Function) lst[0];
			return null;
		}

        //更新
        public s_Function Update(s_Function table, Guid id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();

                session.Update(table, id);
                transaction.Commit();

                // Closed here on success; on the failure path the finally block closes it, so the
                // session never stays open after the call.
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
            return table;
            
        }//end Update
        public s_Function Update(s_Function table, string id)
        {
            return Update(table, new Guid(id));
        }//update

		public string GetNodeIdName(string id)
		{
			if( (id??"")=="" ) 
				return "";
			return DataSource.ExecuteScalar("Select NodeID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='"+id+"'")+"";
		}


		//取主键表
		public object[] GetFkNodeIdPair()
		{
			string sql="Select NodeID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
			DataTable dt = DataSource.ExecuteQuery(sql);
			IList keys=new ArrayList();
			IList vals=new ArrayList();
		   
			foreach(DataRow dr in dt.Rows)
			{
				keys.Add(dr[0]);
				vals.Add(dr[1]);
			}
			return new object[]{keys,vals};
		}//end
		
		public void Delete(string id)
		{
			session =null;
			ITransaction transaction = null;
			try
			{
				session = factory.OpenSession();
				transaction = session.BeginTransaction();

				// Delete with a query string removes every object that query matches, inside the
				// transaction committed on the next line.
				session.Delete("from s_Function where FunctionId ='"+new Guid(id).ToString()+"'");
				transaction.Commit();

				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if (session != null && session.IsOpen) session.Close();
			}
		}//end

		public void DeleteArray(string idArray)
		{
			session =null;
			ITransaction transaction = null;
			try
			{
				session = factory.OpenSession();
				transaction = session.BeginTransaction();

				session.Delete("from s_Function where FunctionId in ("+ToGuidList(idArray)+")");
				transaction.Commit();

				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if (session != null && session.IsOpen) session.Close();
			}

		}//end

		private static string ToGuidList(string idArray)
		{
			// Each piece is trimmed of spaces and of single or double quotes, parsed as a Guid and
			// wrapped in single quotes. Example: two ids separated by a comma become two quoted
			// lowercase GUIDs joined by a comma. An empty string or any bad entry throws
			// FormatException.
			string[] ids = idArray.Split(',');
			for (int i = 0; i < ids.Length; i++)
				ids[i] = "'" + new Guid(ids[i].Trim().Trim('\'', '"').Trim()).ToString() + "'";
			return string.Join(",", ids);
		}

		public IList Gets_FunctionSort(string orderby)
		{
			session = factory.OpenSession();
			IList lst;
			// orderby is appended after the entity name unchanged, so it must be a complete HQL
			// clause such as an order by; null or empty gives the unsorted list.
			if( (orderby??"")!="" )
				lst = session.Find("from s_Function "+orderby);
			else
				lst = session.Find("from s_Function");
			session.Close();
			return lst;
		}

        public s_Function Save(s_Function table)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();

                // The same instance is returned, keyed by the FunctionId it already carried.
                session.Save(table);
                transaction.Commit();

                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (session != null && session.IsOpen) session.Close();
            }
            return table;
            
        }//end Save


    }//s_FunctionDAO
}
