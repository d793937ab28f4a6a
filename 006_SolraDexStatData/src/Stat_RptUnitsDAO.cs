/*
 * Reads and writes report units and their parent–child links through two paths: NHibernate
 * sessions for entity lists, saves, updates and deletes, and raw SQL through
 * DataSource.ExecuteQuery for DataTable results. Each entity method opens a session from the
 * factory taken at construction, stores it in the shared session field, and closes it before
 * returning. Caller text is put into SQL strings through three helpers: Escape doubles single
 * quotes, CheckSort vets ordering text, and QuoteIds rewrites id lists as quoted GUIDs. Paged
 * methods load the whole result and slice one page in memory, while tree methods join the unit
 * table to Stat_RptUnits_Hiber to find parents.
 */
namespace SolraDex.Stat.Data
{
    using System;
    using System.Data;
    using System.Collections;

    using NHibernate;

    /// <summary>
    /// DataAccessObject interface for domain model class Stat_RptUnits.
    /// </summary>
    /// 
    public  class  Stat_RptUnitsDAO
    {
        #region 用来获取Session所用的变量
        /// <summary>
        /// Obtained once in the constructor and reused by every session-based method of this
        /// instance.
        /// </summary>
        private NHibernate.ISessionFactory factory;

		/// <summary>
		/// Shared by all session-based methods; each call overwrites it with a new session and
		/// closes it before returning.
		/// </summary>
		private  NHibernate.ISession session ;
        #endregion

		/// <summary>创建 Stat_RptUnitsDAO 实例(构造函数)。</summary>
        public Stat_RptUnitsDAO()
        {
			// The factory comes from DataSource, so every instance draws sessions from whatever
			// factory DataSource supplies.
			factory = DataSource.GetSessionFactory();
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted SQL or HQL literal it is
        /// placed in, e.g. O'Neil becomes O''Neil; null stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Checks ordering text and returns it unchanged, with any leading "order by " kept. Each
        /// comma-separated term must be one column name, optionally followed by asc or desc, and
        /// the name may hold only letters, digits, underscore, dot and square brackets. Example:
        /// "name desc, uorder" passes; "name;x" or "a b c" throws ArgumentException. Null or blank
        /// text also throws, because it splits into one empty term with zero words.
        /// </summary>
        private static string CheckSort(string sort)
        {
            string body = (sort ?? "").Trim();
            if (body.StartsWith("order by ", StringComparison.OrdinalIgnoreCase))
                body = body.Substring(9);
            foreach (string term in body.Split(','))
            {
                string[] words = term.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                bool ok = words.Length == 1 || (words.Length == 2 && (string.Equals(words[1], "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(words[1], "desc", StringComparison.OrdinalIgnoreCase)));
                if (ok)
                    foreach (char c in words[0])
                        if (!char.IsLetterOrDigit(c) && c != '_' && c != '.' && c != '[' && c != ']')
                            ok = false;
                if (!ok)
                    throw new ArgumentException("orderby");
            }
            return sort;
        }

        /// <summary>
        /// Splits on commas, trims spaces and single quotes from each part, parses it as a Guid and
        /// re-emits it in standard form in single quotes. Example: "'A1B2...', c3d4..." becomes
        /// "'a1b2...','c3d4...'". An empty part or a non-GUID part makes the Guid constructor throw
        /// FormatException.
        /// </summary>
        private static string QuoteIds(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + new Guid(parts[i].Trim().Trim('\'')).ToString() + "'";
            return string.Join(",", parts);
        }

        #region  IDAO成员
        
        /// <summary>
        /// Loads every Stat_RptUnits entity through HQL in a fresh session.
        /// </summary>
        public  IList GetStat_RptUnits()
        {
			session = factory.OpenSession();

			IList result = session.Find("from Stat_RptUnits");
			session.Close();
			return result;


		}
        /// <summary>
        /// Returns the whole table as raw rows through DataSource, bypassing NHibernate.
        /// </summary>
        public DataTable GetStat_RptUnitsTable()
        {

            return DataSource.ExecuteQuery("SELECT * FROM Stat_RptUnits");

        }
        /// <summary>
        /// pageno is zero-based: with pageno 2 and pagesize 10 the loop copies rows 20 to 29,
        /// stopping early at total. total is set to the full row count, and a page past the end
        /// yields an empty list. Every row is fetched on each call.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            DataTable table;
            table = DataSource.ExecuteQuery("SELECT * FROM Stat_RptUnits ");
            total = table.Rows.Count;
            IList list = new ArrayList(pagesize);
            for (int i = pageno * pagesize; ((i < ((pageno * pagesize) + pagesize)) && (i < total)); i++)
            {
                list.Add(table.Rows[i]);
            }
            return list;
        }
        /// <summary>
        /// Returns one page of direct children of ParentUid (dmparentlev 1), restricted to units
        /// linked in Stat_RptUnits_Periods_R to the pid that Stat_RptNodeState holds for the node
        /// and system, ordered by uorder; paging works as in GetPage.
        /// </summary>
        public IList GetPagebyParentUid(int pageno, int pagesize, string ParentUid, ref int total, string nodeid, string systemid)
        {
            DataTable table;
            string strsql = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='" + Escape(ParentUid) + "' and dmparentlev='1' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid =(select pid from Stat_RptNodeState where nodeid='" + Escape(nodeid) + "' and systemid='" + Escape(systemid) + "')) order by uorder"; 
             table = DataSource.ExecuteQuery(strsql);
            total = table.Rows.Count;
            IList list = new ArrayList(pagesize);
            for (int i = pageno * pagesize; ((i < ((pageno * pagesize) + pagesize)) && (i < total)); i++)
            {
                list.Add(table.Rows[i]);
            }
            return list;
        }
        
        /// <summary>
        /// orderby is placed after the query's own "order by ", so it must hold only the clause
        /// body; CheckSort throws on blank text.
        /// </summary>
        public IList GetPageStat_RptUnitsSort(int pageno, int pagesize, ref int total, string orderby)
        {
            DataTable table;
            table = DataSource.ExecuteQuery("SELECT * FROM Stat_RptUnits order by " + CheckSort(orderby));
            total = table.Rows.Count;
            IList list = new ArrayList(pagesize);
            for (int i = pageno * pagesize; ((i < ((pageno * pagesize) + pagesize)) && (i < total)); i++)
            {
                list.Add(table.Rows[i]);
            }
            return list;
        }

        /// <summary>
        /// Same paging over direct children of ParentUid with caller ordering, but with no period
        /// or node filter.
        /// </summary>
        public IList GetPageStat_RptUnitsSortByParentUid(int pageno, int pagesize, ref int total, string ParentUid, string orderby)
        {
            DataTable table;
            table = DataSource.ExecuteQuery("SELECT * FROM Stat_RptUnits where uid in (select dmcod from Stat_RptUnits_Hiber where dmparentcod='"+ Escape(ParentUid) + "' and dmParentLev=1 ) order by " + CheckSort(orderby));
            total = table.Rows.Count;
            IList list = new ArrayList(pagesize);
            for (int i = pageno * pagesize; ((i < ((pageno * pagesize) + pagesize)) && (i < total)); i++)
            {
                list.Add(table.Rows[i]);
            }
            return list;
        }


        /// <summary>
        /// ID查找，使用UUEncode的String类型
        /// 返回Stat_RptUnits对象
        /// </summary>
        /// <returns> Stat_RptUnits对象，未找到时返回NULL </returns>
        /// <param name="id">Stat_RptUnits主键，String</param>
        public Stat_RptUnits GetStat_RptUnits(string id)
        {
            // The Guid constructor throws FormatException on text that is not a GUID, so this
            // overload never returns null for malformed ids.
            return GetStat_RptUnits(new Guid(id));
        }

        /// <summary>
        /// ID查找，使用Guid类型
        ///<!-- Field 3 : 名称(单位全称)表(pdmv1:'Stat_RptUnits') 代码(UID)(pdmv1:'UID') -->
        /// </summary>
        /// <returns> Stat_RptUnits对象，未找到时返回NULL </returns>
        /// <param name="id">Stat_RptUnits主键</param>
        public Stat_RptUnits GetStat_RptUnits(Guid id)
        {
			session = factory.OpenSession() ;

            // The id is rendered as a GUID string, so no escaping is needed here; the first match
            // is returned, or null if none.
            IList args = session.Find("from Stat_RptUnits d where d.Uid='" + id.ToString() + "'");
			session.Close();

			if(args.Count > 0)
				return (Stat_RptUnits) args[0];
			else //报表FG渲染的时候需要判断
				return null;
        }

        /// <summary>
		/// 更新一个Stat_RptUnits。
		///<!-- Field 3 : 名称(单位全称)表(pdmv1:'Stat_RptUnits') 代码(UID)(pdmv1:'UID') -->
		/// </summary>
		/// <param name="table">传入Stat_RptUnits类型对象</param>
		/// <param name="id">要修改的Stat_RptUnits对象的UID</param>
		/// <returns>更新后的Stat_RptUnits对象</returns>
        /// 
        public Stat_RptUnits Update(Stat_RptUnits table, Guid id)
        {
            // Reuses the shared session field so the finally block can close it if an exception
            // occurs before the explicit Close.
            session = null;
            NHibernate.ITransaction tx=null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // Update is given the id explicitly, so the entity is written under that
                // identifier.
                session.Update(table,id);
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                // Rethrows after the finally block has closed the session; no explicit rollback is
                // issued here.
                throw e;
            }
            finally
            {
                if ((session != null) && (session.IsOpen))
                   session.Close();
            }
            return table;
        }



        /// <summary>
        /// Converts the string id to a Guid first, so bad text throws before any session is opened.
        /// </summary>
        public Stat_RptUnits Update(Stat_RptUnits table, string id)
        {
            return Update(table, new Guid(id));
        }

        public void Delete(string id)
        {
            session = null;
            NHibernate.ITransaction tx=null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // Deletes through an HQL query string; every matching row is removed inside the
                // transaction.
                session.Delete("from Stat_RptUnits where Uid ='" + Escape(id) + "'");

                tx.Commit();
                
                session.Close();
            }
            catch (Exception e)
            {
                throw e;

            }
            finally
            {
                if ((session!=null) && (session.IsOpen))
                    session.Close();
            }
        }

		
		public void DeleteArray(string idArray)
		{
			session = null;
			NHibernate.ITransaction tx=null;
			try
			{
				session = factory.OpenSession();
                 
				tx = session.BeginTransaction();
				// QuoteIds parses every id before the session deletes anything, so one malformed
				// id aborts the whole call with FormatException.
				session.Delete("from Stat_RptUnits where Uid in (" + QuoteIds(idArray) + ")");
				
				tx.Commit();
                
				session.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if ((session!=null) && (session.IsOpen))
					session.Close();
			}
		}



        /// <summary>按指定的排序条件取所有Stat_RptUnits。</summary>
        /// <returns> Stat_RptUnits 对象的IList列表。</returns>

        public IList GetStat_RptUnitsSort(string orderby)
        {
            session = factory.OpenSession();
            IList result;
            // When orderby is given it is appended right after the entity name, so here it must
            // include its own "order by" keyword; null or empty loads in default order.
            if ((orderby ?? "") != "")
                result = session.Find("from Stat_RptUnits " + CheckSort(orderby));
            else
                result = session.Find("from Stat_RptUnits");
            session.Close();
            return result;
        }


        /// <summary>
        /// 保存一个Stat_RptUnits对象到数据库中
        ///<!-- Field 3 : 名称(单位全称)表(pdmv1:'Stat_RptUnits') 代码(UID)(pdmv1:'UID') -->
        /// </summary>
        /// <param name="table">一个Stat_RptUnits类型的对象。</param>
        public Stat_RptUnits Save(Stat_RptUnits table)
        {
            session = null;
            NHibernate.ITransaction tx = null;

            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // Save assigns or uses the entity's identifier per its mapping, and the same
                // object is returned to the caller.
                session.Save(table);
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && (session.IsOpen))
                    session.Close();
            }
            return table; ;
        }
        #endregion

        /// <summary>
        /// 取一级战区或一级地区或一级院系
        /// </summary>
        /// <returns></returns>
        public DataTable GetTopUnit(string SystemID, string NodeId)
        {
            // Selects units whose parent code equals the fixed literal in the query and that are
            // linked to the period pid recorded for the system and node in Stat_RptNodeState.
            string strsql = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='{00000000-0000-0000-0000-000000000000}' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid =(select Pid from Stat_RptNodeState where SystemId='" + Escape(SystemID) + "' and NodeId='" + Escape(NodeId) + "')) order by uorder";



            return DataSource.ExecuteQuery(strsql);
        }

        public DataTable GetCurrentUnits(string nodeid, string systemid)
        {
            // Same query as GetTopUnit with the arguments in the opposite order.
            string strsql = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='{00000000-0000-0000-0000-000000000000}' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid =(select pid from Stat_RptNodeState where nodeid='"+Escape(nodeid) +"' and systemid='"+Escape(systemid)+"')) order by uorder";
            return DataSource.ExecuteQuery(strsql);
        }
  
       
        public DataTable GetTop()
        {
            // Same top-level selection as GetTopUnit, but across all periods.
            string strsql = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='{00000000-0000-0000-0000-000000000000}' order by uorder ";
           
            return DataSource.ExecuteQuery(strsql);
        }

        //取得子节点

        public DataTable GetChilds(string parentid, string nodeid, string systemid)
        {

            // Direct children only, via dmparentlev='1', filtered by the period pid found for the
            // node and system.
            string strsql = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='"+Escape(parentid) +"' and dmparentlev='1' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid =(select pid from Stat_RptNodeState where nodeid='"+Escape(nodeid) +"' and systemid='"+Escape(systemid)+"')) order by uorder";
            
            return DataSource.ExecuteQuery(strsql);
        }

        public DataTable GetUnitChilds(string parentid, string pid)
        {

            // Like GetChilds but takes the period pid directly instead of looking it up from node
            // state.
            string strsql = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='" + Escape(parentid) + "' and dmparentlev='1' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid ='" + Escape(pid) + "') order by uorder";

            return DataSource.ExecuteQuery(strsql);
        }


        /// <summary>
        /// 当此结点下无子结点时，结果返回为1

        /// </summary>
        public string IsParent(string Uid)
        {
            // Counts links under Uid, leaving out a row that names Uid as its own parent; "0"
            // means children exist, "1" means none.
            string strsql = "SELECT Count(*) FROM Stat_RptUnits_Hiber where DmParentCod = '" + Escape(Uid) + "' and DmCod!='" + Escape(Uid) + "'";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            int iCount = int.Parse(dt.Rows[0][0].ToString());
            if (iCount > 0)
            {
                return "0";
            }
            return "1";
        }

        
        /// <summary>
        /// 判断是否是父结点，并返回bool值
        /// </summary>
        public bool HasChildren(string Uid)
        {
            // Same count as IsParent but returned as a bool, true when at least one child link
            // exists.
            string strsql = "SELECT Count(*) FROM Stat_RptUnits_Hiber where DmParentCod = '" + Escape(Uid) + "' and DmCod <> '" + Escape(Uid) + "'";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            int iCount = int.Parse(dt.Rows[0][0].ToString());
            if (iCount > 0)
            {
                return true;
            }
            return false;
        }

        public IList Get(string ids)
		{
			session = factory.OpenSession();

            // The caller's list is normalised by QuoteIds, so quoted or unquoted GUIDs are both
            // accepted.
            IList result = session.Find("from Stat_RptUnits where Uid in(" + QuoteIds(ids) + ")");
			session.Close();
			return result;
		}
		
		/// <summary>
		/// Unlike GetChilds there is no dmparentlev filter, so every link row naming parentID as
		/// parent is used. The codes are joined as "'x','y'" and loaded through a new DAO's Get,
		/// whose QuoteIds strips and re-adds the quotes.
		/// </summary>
		public IList GetByParentID(string parentID)
		{
			string strsql ="select dmcod from stat_rptunits_hiber where dmparentcod='" + Escape(parentID) + "'";
			DataTable dt = DataSource.ExecuteQuery(strsql);
			string ids = "";
			foreach (DataRow dr in dt.Rows)
			{
				ids += "'" + dr[0] + "',";
			}
			ids = ids.TrimEnd(char.Parse(","));
			// No matching links returns an empty list at once, because QuoteIds would throw on an
			// empty string.
			if (ids == "")
				return new ArrayList();
			Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO();
			return (dao.Get(ids));
		}

        /// <summary>
        /// Runs one SQL query and one session per unit, so cost grows with the table size. Children
        /// come from separate sessions, so they are distinct objects from the matching entries in
        /// the returned list; Parent is set only on those child objects.
        /// </summary>
        public IList BuildTree()
        {
            IList all = GetStat_RptUnits();
            foreach (Stat_RptUnits obj in all)
                {
                    IList children = GetByParentID(obj.Uid.ToString());
                    obj.Children = children;
                    foreach (Stat_RptUnits o in children)
                    {
                        o.Parent = obj;
                    }
                }
            return all;
        }


        #region 2011-12-27
        /// <summary>
        /// 获取节点关联的顶级单位
        /// </summary>
        public DataTable GetUnitRel(string nodeid, string SystemID)
        {
            // Joins the node's rows in B01_Node_R to b01 and to ZB02_Hiber, keeping entries whose
            // parent code equals the fixed literal; only nodeid is used in the filter.
            string strSql = "select * from B01_Node_R inner join b01 on B01_Node_R.b00=b01.b00 inner join ZB02_Hiber on b01.b00=ZB02_Hiber.dmcod where nodeid='" + Escape(nodeid)+ "' and ZB02_Hiber.DmParentCod='{00000000-0000-0000-0000-000000000000}'";
            return DataSource.ExecuteQuery(strSql);
        }
        public DataTable GetChildUnitRel(string parentid)
        {
            // Direct children of parentid in ZB02_Hiber, joined to b01 by b00.
            string strSql = "select * from b01 inner join ZB02_Hiber on b01.b00=ZB02_Hiber.dmcod where ZB02_Hiber.DmParentCod='" + Escape(parentid) + "'and dmParentLev=1";
            return DataSource.ExecuteQuery(strSql);
        }

        /// <summary>
        /// 当此结点下无子结点时，结果返回为1
        /// </summary>
        public string IsParentB00(string B00)
        {
            // Same "0" for has-children and "1" for none as IsParent, counted in ZB02_Hiber.
            string strsql = "SELECT Count(*) FROM ZB02_Hiber where DmParentCod = '" + Escape(B00) + "' and DmCod!='" + Escape(B00) + "'";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            int iCount = int.Parse(dt.Rows[0][0].ToString());
            if (iCount > 0)
            {
                return "0";
            }
            return "1";
        }
        #endregion 2011-12-27


        #region 报表年度单位管理
        /// <summary>
        /// 获取该年度下除省级之外的一级单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public DataTable GetPeriodsUnit(string pid)
        {
            // The scalar subquery picks the code whose parent is the fixed literal, and units
            // directly under it in this pid are returned, ordered by UnitType; if the subquery
            // finds more than one row the database rejects it.
            string strsql = @"SELECT a.uid,b.[name],b.RptName,b.Tel,b.USpell,b.UnitType FROM Stat_RptUnits_Periods_R a inner join  Stat_RptUnits b on a.uid=b.uid inner join Stat_RptUnits_Hiber c on b.uid=c.dmcod where pid='"+ Escape(pid)+ "' and dmparentcod=(select dmcod from Stat_RptUnits_Hiber where dmparentcod='00000000-0000-0000-0000-000000000000') and dmparentlev=1 order by b.UnitType";
            return DataSource.ExecuteQuery(strsql);

        }

        #endregion
    }
}
