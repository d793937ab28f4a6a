/*
 * Reads and writes BAP_ZALDETOR_FILE_UPLOAD records by two routes. NHibernate sessions from the
 * constructor's factory handle whole-entity find, save, update and delete. Plain SQL through
 * DataSource handles lookups by person, department or record, copying each row into a new entity
 * by hand. Each NHibernate method opens a session into the shared session field, closes it before
 * returning, and relies on a finally block to close it on failure. Text reaching a query is
 * quote-doubled by SqlText, sort clauses must pass OrderByText, and id lists are rebuilt by
 * GuidListText.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.GBXXGL.Data
{
	///<summary>
	///BAP_ZALDETOR_FILE_UPLOAD 数据操作类
	///对象关系映射类,自动生成请勿修改
	///</summary>
	public class BAP_ZALDETOR_FILE_UPLOADDAO
	{
		/// <summary>
		/// Obtained once per DAO instance; every session comes from it.
		/// </summary>
		ISessionFactory factory;
		/// <summary>
		/// Holds the session of the latest NHibernate call; each method assigns it before use.
		/// </summary>
		ISession session;
		public BAP_ZALDETOR_FILE_UPLOADDAO()
		{
			factory=DataSource.GetSessionFactory();
		}

		/// <summary>
		/// Doubles single quotes for use inside '...' literals; null stays null.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		private static string OrderByText(string value, bool withKeyword)
		{
			// A field is an identifier starting with a letter or underscore, possibly dotted, with
			// an optional asc or desc.
			string field = @"[A-Za-z_][\w\.]*(\s+(asc|desc))?";
			// The whole value must be one or more fields separated by commas, preceded by "order
			// by" only when withKeyword is true. "addTime desc, FileId" passes without the
			// keyword. "addTime desc;" or a null value fails with ArgumentException. A value that
			// passes is returned unchanged.
			string pattern = @"^\s*" + (withKeyword ? @"order\s+by\s+" : "") + field + @"(\s*,\s*" + field + @")*\s*$";
			if (!Regex.IsMatch(value ?? "", pattern, RegexOptions.IgnoreCase))
				throw new ArgumentException("orderby");
			return value;
		}

		private static string GuidListText(string idArray)
		{
			// Each part is trimmed of spaces and single quotes, parsed as a Guid and re-quoted in
			// standard lowercase form, so "'G1', G2" yields "'g1','g2'". A part that is not a
			// Guid, including the empty part after a trailing comma, makes the constructor throw.
			string[] parts = idArray.Split(',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'').Trim()).ToString() + "'";
			return string.Join(",", parts);
		}
		
		///<summary>
		///取得所有BAP_ZALDETOR_FILE_UPLOAD集合
		///</summary>
		public IList GetBAP_ZALDETOR_FILE_UPLOAD()
		{
			// HQL over all mapped entities. The session is closed before returning, so the objects
			// come back detached.
			session=factory.OpenSession();
			IList list= session.Find("from BAP_ZALDETOR_FILE_UPLOAD");
			session.Close();
			return list;
		}

		/// <summary>
		/// 取得所有BAP_ZALDETOR_FILE_UPLOAD集合
		/// </summary>
		/// <returns></returns>
		public System.Data.DataTable GetBAP_ZALDETOR_FILE_UPLOADTable()
		{
			return DataSource.ExecuteQuery("SELECT * FROM BAP_ZALDETOR_FILE_UPLOAD");
		}

        public DataRow GetDataRowByRecordId(string id)
        {
            // Only tblcod and fldcod are selected. The first matching row is returned, or null
            // when none match.
            string sql = "select tblcod,fldcod from bap_zaldetor_file_upload where recordid='"+SqlText(id)+"'";
            DataTable table = DataSource.ExecuteQuery(sql);
            if (table.Rows.Count > 0)
                return table.Rows[0];
            else
                return null;
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByPersonIdandFldcod(string id, string fldcod)
        {
            // new Guid throws for a null or malformed id before any query runs.
            return GetBAP_ZALDETOR_FILE_UPLOAD_ByPersonIdandFldcod(new Guid(id), fldcod);
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByPersonIdandFldcod(Guid id, string fldcod)
        {
            string sql = "select * from BAP_ZALDETOR_FILE_UPLOAD d where d.Personid='" + id.ToString() +
            "' and d.Fldcod='" + SqlText(fldcod) + "'";
            System.Collections.IList list = new System.Collections.ArrayList();

            DataTable table = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < table.Rows.Count; i++)
            {

                BAP_ZALDETOR_FILE_UPLOAD entity = new BAP_ZALDETOR_FILE_UPLOAD();

                // Each row is copied into a new entity field by field. RecordId is not read here,
                // so it keeps Guid.Empty.
                entity.FileId = new Guid(table.Rows[i]["fileid"].ToString());
                entity.Filename = table.Rows[i]["filename"].ToString();
                entity.Filepath = table.Rows[i]["filepath"].ToString();
                entity.Filetype = table.Rows[i]["filetype"].ToString();
                // A DBNull content converts to "" and yields an empty array; any other value must
                // be a byte[] for the cast to succeed.
                if (table.Rows[i]["filecontent"] + "" != "")
                {
                    entity.FileContent = (byte[])table.Rows[i]["filecontent"];
                }
                else
                {
                    entity.FileContent = new byte[0];
                }
                // deptid and personid must hold valid Guids; a null column converts to "" and the
                // Guid constructor throws.
                entity.Deptid = new Guid(table.Rows[i]["deptid"].ToString());
                entity.Personid = new Guid(table.Rows[i]["personid"].ToString());
                entity.Fldcod = table.Rows[i]["fldcod"].ToString();
                list.Add(entity);
            }

            return list;
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByRecordIdAndFldcod(string id, string fldcod)
        {
            return GetBAP_ZALDETOR_FILE_UPLOAD_ByRecordIdAndFldcod(new Guid(id), fldcod);
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByRecordIdAndFldcod(Guid id, string fldcod)
        {
            string sql = "select * from BAP_ZALDETOR_FILE_UPLOAD d where d.Recordid='" + id.ToString() +
            "' and d.fldcod='" + SqlText(fldcod) + "'";
            System.Collections.IList list = new System.Collections.ArrayList();

            DataTable table = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                BAP_ZALDETOR_FILE_UPLOAD entity = new BAP_ZALDETOR_FILE_UPLOAD();
                entity.FileId = new Guid(table.Rows[i]["fileid"].ToString());
                entity.Filename = table.Rows[i]["filename"].ToString();
                entity.Filepath = table.Rows[i]["filepath"].ToString();
                entity.Filetype = table.Rows[i]["filetype"].ToString();
                if (table.Rows[i]["filecontent"] + "" != "")
                {
                    entity.FileContent = (byte[])table.Rows[i]["filecontent"];
                }
                else
                {
                    entity.FileContent = new byte[0];
                }
                entity.Deptid = new Guid(table.Rows[i]["deptid"].ToString());
                entity.Personid = new Guid(table.Rows[i]["personid"].ToString());
                // Record lookups also fill RecordId, unlike the person and department lookups.
                entity.RecordId = new Guid(table.Rows[i]["recordid"].ToString());
                entity.Fldcod = table.Rows[i]["fldcod"].ToString();
                list.Add(entity);
            }

            return list;
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByRecordId(string id)
        {
            return GetBAP_ZALDETOR_FILE_UPLOAD_ByRecordId(new Guid(id));
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByRecordId(Guid id)
        {
            string sql = "select * from BAP_ZALDETOR_FILE_UPLOAD d where d.Recordid='" + id.ToString() + "'";
            System.Collections.IList list = new System.Collections.ArrayList();

            DataTable table = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                BAP_ZALDETOR_FILE_UPLOAD entity = new BAP_ZALDETOR_FILE_UPLOAD();
                entity.FileId = new Guid(table.Rows[i]["fileid"].ToString());
                entity.Filename = table.Rows[i]["filename"].ToString();
                entity.Filepath = table.Rows[i]["filepath"].ToString();
                entity.Filetype = table.Rows[i]["filetype"].ToString();
                if (table.Rows[i]["filecontent"] + "" != "")
                {
                    entity.FileContent = (byte[])table.Rows[i]["filecontent"];
                }
                else
                {
                    entity.FileContent = new byte[0];
                }
                entity.Deptid = new Guid(table.Rows[i]["deptid"].ToString());
                entity.Personid = new Guid(table.Rows[i]["personid"].ToString());
                entity.RecordId = new Guid(table.Rows[i]["recordid"].ToString());
                entity.Fldcod = table.Rows[i]["fldcod"].ToString();
                list.Add(entity);
            }

            return list;
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByDeptIdandFldcod(string id, string fldcod)
        {
            // Unlike the other lookups, the id is not parsed as a Guid; it is only quote-doubled
            // and compared as text.
            string sql = "select * from BAP_ZALDETOR_FILE_UPLOAD d where d.Deptid='" + SqlText(id) +
            "' and d.Fldcod='" + SqlText(fldcod) + "'";
            System.Collections.IList list = new System.Collections.ArrayList();

            DataTable table = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < table.Rows.Count; i++)
            {

                BAP_ZALDETOR_FILE_UPLOAD entity = new BAP_ZALDETOR_FILE_UPLOAD();

                entity.FileId = new Guid(table.Rows[i]["fileid"].ToString());
                entity.Filename = table.Rows[i]["filename"].ToString();
                entity.Filepath = table.Rows[i]["filepath"].ToString();
                entity.Filetype = table.Rows[i]["filetype"].ToString();
                if (table.Rows[i]["filecontent"] + "" != "")
                {
                    entity.FileContent = (byte[])table.Rows[i]["filecontent"];
                }
                else
                {
                    entity.FileContent = new byte[0];
                }
                entity.Deptid = new Guid(table.Rows[i]["deptid"].ToString());
                entity.Personid = new Guid(table.Rows[i]["personid"].ToString());
                entity.Fldcod = table.Rows[i]["fldcod"].ToString();
                list.Add(entity);
            }

            return list;
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByPersonId(string id)
        {
            return GetBAP_ZALDETOR_FILE_UPLOAD_ByPersonId(new Guid(id));
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByPersonId(Guid id)
        {
            string sql = "select * from BAP_ZALDETOR_FILE_UPLOAD d where d.Personid='" + id.ToString() + "'";
            System.Collections.IList list = new System.Collections.ArrayList();

            DataTable table = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < table.Rows.Count; i++)
            {

                BAP_ZALDETOR_FILE_UPLOAD entity = new BAP_ZALDETOR_FILE_UPLOAD();
                entity.FileId = new Guid(table.Rows[i]["fileid"].ToString());
                entity.Filename = table.Rows[i]["filename"].ToString();
                entity.Filepath = table.Rows[i]["filepath"].ToString();
                entity.Filetype = table.Rows[i]["filetype"].ToString();
                if (table.Rows[i]["filecontent"] + "" != "")
                {
                    entity.FileContent = (byte[])table.Rows[i]["filecontent"];
                }
                else
                {
                    entity.FileContent = new byte[0];
                }
                entity.Deptid = new Guid(table.Rows[i]["deptid"].ToString());
                entity.Personid = new Guid(table.Rows[i]["personid"].ToString());
                // This lookup leaves Fldcod as "" and RecordId as Guid.Empty.
                list.Add(entity);
            }

            return list;
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByDeptId(string id)
        {
            return GetBAP_ZALDETOR_FILE_UPLOAD_ByDeptId(new Guid(id));
        }

        public IList GetBAP_ZALDETOR_FILE_UPLOAD_ByDeptId(Guid id)
        {
            string sql = "select * from BAP_ZALDETOR_FILE_UPLOAD d where d.Deptid='" + id.ToString() + "'";
            System.Collections.IList list = new System.Collections.ArrayList();

            DataTable table = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < table.Rows.Count; i++)
            {

                BAP_ZALDETOR_FILE_UPLOAD entity = new BAP_ZALDETOR_FILE_UPLOAD();
                entity.FileId = new Guid(table.Rows[i]["fileid"].ToString());
                entity.Filename = table.Rows[i]["filename"].ToString();
                entity.Filepath = table.Rows[i]["filepath"].ToString();
                entity.Filetype = table.Rows[i]["filetype"].ToString();
                if (table.Rows[i]["filecontent"] + "" != "")
                {
                    entity.FileContent = (byte[])table.Rows[i]["filecontent"];
                }
                else
                {
                    entity.FileContent = new byte[0];
                }
                entity.Deptid = new Guid(table.Rows[i]["deptid"].ToString());
                entity.Personid = new Guid(table.Rows[i]["personid"].ToString());
                list.Add(entity);
            }

            return list;
        }
		
		///<summary>
		///分页取得所有BAP_ZALDETOR_FILE_UPLOAD集合
		///</summary>
		///<param name="pageno">所在页，从0开始</param>
		///<param name="pagesize">页面容量，取值范围大于0</param>
		///<param name="total">总记录数</param>
		///<returns></returns>
		public IList GetPage( int pageno, int pagesize, ref int total )
		{
            // The whole table is loaded, and total is its full row count; only one slice is copied
            // out.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM BAP_ZALDETOR_FILE_UPLOAD");
            total = table.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);

            // Copies up to pagesize rows starting at pageno*pagesize and stopping at total: pageno
            // 2 with pagesize 10 over 25 rows gives rows 20 to 24. A page past the end gives an
            // empty list. The list holds DataRow objects, not entities.
            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(table.Rows[i]);
            }
            return list;
		}
		
		///<summary>
		///分页取得所有BAP_ZALDETOR_FILE_UPLOAD集合
		///</summary>
		///<param name="pageno">所在页，从0开始</param>
		///<param name="pagesize">页面容量，取值范围大于0</param>
		///<param name="total">总记录数</param>
		///<param name="orderby">排序字段，如：orderby="addTime desc"</param>
		///<returns></returns>
		public IList GetPageBAP_ZALDETOR_FILE_UPLOADSort( int pageno, int pagesize, ref int total, string orderby )
		{
            // orderby must be bare fields without "order by", which this line prepends.
            DataTable table = DataSource.ExecuteQuery("SELECT * FROM BAP_ZALDETOR_FILE_UPLOAD order by "+OrderByText(orderby, false));
            total = table.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);

            for (int i = pageno * pagesize; i < (pageno * pagesize + pagesize) && i < total; i++)
            {
                list.Add(table.Rows[i]);
            }
            return list;
		}
		///<summary>
		///根据对象标识符取得一个BAP_ZALDETOR_FILE_UPLOAD对象
		///</summary>
		///<param name="id">BAP_ZALDETOR_FILE_UPLOAD对象标识符字符串形式，不允许为null</param>
		///<returns>null表示没有找到对象，否则为BAP_ZALDETOR_FILE_UPLOAD对象实例</returns>
		public BAP_ZALDETOR_FILE_UPLOAD GetBAP_ZALDETOR_FILE_UPLOAD( string id )
		{
			return GetBAP_ZALDETOR_FILE_UPLOAD(new Guid(id));
		}
		
		///<summary>
		///根据对象标识符取得一个BAP_ZALDETOR_FILE_UPLOAD对象
		///</summary>
		///<param name="id">BAP_ZALDETOR_FILE_UPLOAD对象标识符，不允许为null</param>
		///<returns>null表示没有找到对象，否则为BAP_ZALDETOR_FILE_UPLOAD对象实例</returns>
		public BAP_ZALDETOR_FILE_UPLOAD GetBAP_ZALDETOR_FILE_UPLOAD( Guid id )
		{
			session=factory.OpenSession();
			// HQL lookup by FileId; returns the first match or null.
			IList list= session.Find("from BAP_ZALDETOR_FILE_UPLOAD d where d.FileId='" + id.ToString() + "'");
			session.Close();
			if(list.Count>0)
				return (BAP_ZALDETOR_FILE_UPLOAD)list[0];
			else
				return null;
		}
		
		///<summary>
		///BAP_ZALDETOR_FILE_UPLOAD持久化到数据库
		///</summary>
		///<param name="table">BAP_ZALDETOR_FILE_UPLOAD对象</param>
		///<param name="id">BAP_ZALDETOR_FILE_UPLOAD对象标识符</param>
		///<returns>BAP_ZALDETOR_FILE_UPLOAD对象</returns>
		public BAP_ZALDETOR_FILE_UPLOAD Update( BAP_ZALDETOR_FILE_UPLOAD table, Guid id )
		{
			session=null;
            NHibernate.ITransaction tx=null;
			try
			{
				session=factory.OpenSession();
                tx = session.BeginTransaction();
				// Update attaches the given object under the given id, and the commit writes it.
				session.Update(table,id);
				tx.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// Closes the session only when an exception skipped the Close inside the try
				// block.
				if(session!=null && session.IsOpen) session.Close();
			}	
			return table;
		}
		
		///<summary>
		///BAP_ZALDETOR_FILE_UPLOAD持久化到数据库
		///</summary>
		///<param name="table">BAP_ZALDETOR_FILE_UPLOAD对象</param>
		///<param name="id">BAP_ZALDETOR_FILE_UPLOAD对象标识符字符串形式，不允许为null</param>
		///<returns>BAP_ZALDETOR_FILE_UPLOAD对象</returns>
		public BAP_ZALDETOR_FILE_UPLOAD Update( BAP_ZALDETOR_FILE_UPLOAD table, string id )
		{
			return Update(table,new Guid(id));
		}
		
		///<summary>
		///根据对象标识符删除一个BAP_ZALDETOR_FILE_UPLOAD对象
		///</summary>
		///<param name="id">要删除的BAP_ZALDETOR_FILE_UPLOAD对象标识符，不允许为null</param>
		public void Delete(string id) {
			
			session=null;
            NHibernate.ITransaction tx=null;
			try
			{
				session=factory.OpenSession();
				tx=session.BeginTransaction();
				// The id is quote-doubled but not parsed as a Guid. session.Delete with a query
				// string deletes every object that query returns.
				session.Delete("from BAP_ZALDETOR_FILE_UPLOAD where FileId ='"+SqlText(id)+"'");
                tx.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen) session.Close();
			}
		}
		
		///<summary>
		///根据对象标识符删除多个个BAP_ZALDETOR_FILE_UPLOAD对象
		///</summary>
		///<param name="idArray">要删除的BAP_ZALDETOR_FILE_UPLOAD对象标识符数组，不允许为null</param>
		public void DeleteArray(string idArray) {
			
			session=null;
            NHibernate.ITransaction tx=null;
			try
			{
				session=factory.OpenSession();
				tx=session.BeginTransaction();
				// GuidListText runs inside the try, after the transaction has begun, so a bad id
				// throws before anything is deleted and the finally block still closes the
				// session.
				session.Delete("from BAP_ZALDETOR_FILE_UPLOAD where FileId in ("+GuidListText(idArray)+")");
                tx.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen) session.Close();
			}
		}
		
		/// <summary>
		/// 取得所有BAP_ZALDETOR_FILE_UPLOAD集合
		/// </summary>
		/// <param name="orderby">排序方式，如：orderby="order by addTime desc"</param>
		/// <returns></returns>
		public IList GetBAP_ZALDETOR_FILE_UPLOADSort(string orderby)
		{
			session=factory.OpenSession();
			IList list; 
			// A null or empty orderby gives the unsorted query. Any other value must be a full
			// "order by ..." clause that passes OrderByText.
			if((orderby??"")!="")
				list = session.Find("from BAP_ZALDETOR_FILE_UPLOAD "+OrderByText(orderby, true));
			else
				list = session.Find("from BAP_ZALDETOR_FILE_UPLOAD");
			session.Close();
			return list;
		}
		
		///<summary>
		///持久化一个BAP_ZALDETOR_FILE_UPLOAD实例到数据库中
		///</summary>
		///<param name="table">BAP_ZALDETOR_FILE_UPLOAD</param>
		///<returns>BAP_ZALDETOR_FILE_UPLOAD 实例对象</returns>
		public BAP_ZALDETOR_FILE_UPLOAD Save(BAP_ZALDETOR_FILE_UPLOAD table)
		{
			session=null;
            NHibernate.ITransaction tx=null;
			try
			{
				session=factory.OpenSession();
                tx = session.BeginTransaction();
				// Save persists the object inside the transaction, and the same instance is
				// returned afterwards.
				session.Save(table);
				tx.Commit();
				session.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(session!=null && session.IsOpen) session.Close();
			}
			return table;
		}		
	}
}
