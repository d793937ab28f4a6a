/*
 * Models a tree of function groups. Each s_Function_Group loads its child groups and its functions
 * once, on first access, through its own s_Function_GroupDAO. The DAO mirrors s_FunctionDAO for
 * mapped reads and writes. It adds raw-SQL tree queries that build groups and functions by hand
 * from DataRows instead of through a session. A root group's ParentID equals its own GroupId or is
 * null, children point at a parent, and functions are reached through the s_function_group_r link
 * table. The tree queries return only rows whose published flag is 1, ordered by Porder.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Expression; 
using SolraDex.Query;
using log4net;

namespace SolraDex.Portal.Function.Data
{
	/// <summary>
	/// Function_Group 的摘要说明。
	/// </summary>
    public class s_Function_Group
    {//表名:s_function_group

        private Guid nodeId;
        private Guid parentID;
        private int porder;
        private int pubStaus;
        private int systemId;

        private bool noRights = false;
        /// <summary>
        /// Every group constructs its own two DAOs, and each one asks DataSource for the session
        /// factory, so creating a group triggers the lazy factory build if none exists yet.
        /// </summary>
        private s_Function_GroupDAO gdao = new s_Function_GroupDAO();
        private s_FunctionDAO fdao = new s_FunctionDAO();

        private IList children = new ArrayList();

        private bool isChildrenInited = false;

        private IList functions = new ArrayList();

        private bool isFunctionInited = false;

        public bool NoRights
        {
            get { return noRights; }
            set { noRights = value; }
        }

        public IList Children
        {
            get
            {
                // The flag is set even when the DAO returns null after an error, so a failed load
                // stays null and is not retried for this instance.
                if (!isChildrenInited)
                {
                    children = gdao.GetChildrenGroup(GroupId);
                    isChildrenInited = true;
                }
                return children;
            }
        }

        public IList Functions
        {
            get
            {
                // The same one-time load applies to Functions; these objects are built from raw
                // rows, not loaded through a session.
                if (!isFunctionInited)
                {
                    functions = gdao.GetChildFunction(GroupId);
                    isFunctionInited = true;
                }
                return functions;
            }
        }

        //属性列表
        private Guid groupId = System.Guid.NewGuid();
        public Guid GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        private string groupName="";
        public string GroupName 
        {
        get{ return groupName;}
        set{ groupName=value;}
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

        public Guid ParentID 
        {
        get{ return parentID;}
        set{ parentID=value;}
        }

        public int Porder 
        {
        get{ return porder;}
        set{ porder=value;}
        }

        public int PubStaus 
        {
        get{ return pubStaus;}
        set{ pubStaus=value;}
        }

        public int SystemId 
        {
        get{ return systemId;}
        set{ systemId=value;}
        }

        public static string SessionKey = "function_groups";

        /// <summary>
        /// A plain stored value; nothing here derives it from the Functions list.
        /// </summary>
        public int FunctionsCount
        {
            get { return functionsCount; }
            set { functionsCount = value; }
        }

        private int functionsCount;
    

    }//s_Function_Group

    /// <summary>
    /// Function_GroupDAO 的摘要说明。
    /// </summary>
    public class s_Function_GroupDAO
    {
        private ISessionFactory factory;
        private ISession session;
        private ILog log = null;
        public s_Function_GroupDAO()
        {
            factory = DataSource.GetSessionFactory();
            // The logger is named after the DAO; only GetChildrenGroup writes to it.
            log = LogManager.GetLogger("s_Function_GroupDAO");
        }

        //取全部对像
        public IList Gets_Function_Group()
        {
            session = factory.OpenSession();
            IList lst = session.Find("from s_Function_Group");
            session.Close();
            return lst;
        }
        //取全部对像table
        public DataTable Gets_Function_GroupTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM s_Function_Group");
        }

        //page
        public IList GetPage(int pageno, int pagesize, ref int total)
        {
            // Same in-memory slicing as s_FunctionDAO.GetPage: for example pageno 1 with pagesize
            // 5 returns rows 5 to 9, and total is the whole table's row count.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM s_Function_Group");
            total = dt.Rows.Count;
            IList lst = new ArrayList(pagesize);
            int i = pageno * pagesize;
            for (; i < pageno * pagesize + pagesize && i < total; i++)
            {
                lst.Add(dt.Rows[i]);
            }
            return (lst);
        }//end

        public IList GetPages_Function_GroupSort(int pageno, int pagesize, ref int total, string orderby)
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM s_Function_Group");
            // orderby is a DataView sort expression; ToTable makes the sorted copy that the loop
            // then slices.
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
        public s_Function_Group Gets_Function_Group(string id)
        {
            return Gets_Function_Group(new Guid(id));
        }

        //取特定对像
        public s_Function_Group Gets_Function_Group(Guid id)
        {
            session = factory.OpenSession();
            // Only the first matching group is returned, null when none; the id is normalised by
            // Guid.ToString before it is placed in the HQL.
            IList lst = session.Find("from s_Function_Group d where d.GroupId='" + id.ToString() + "'");
            session.Close();
            if (lst.Count > 0)
                return (s_Function_Group)lst[0];
            return null;
        }

        //更新
        public s_Function_Group Update(s_Function_Group table, Guid id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();

                session.Update(table, id);
                transaction.Commit();

                // Closed here on success; the finally block closes the session when Update or
                // Commit throws.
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
        public s_Function_Group Update(s_Function_Group table, string id)
        {
            return Update(table, new Guid(id));
        }//update

        public string GetNodeIdName(string id)
        {
            if ((id ?? "") == "")
                return "";
            return DataSource.ExecuteScalar("Select NodeID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='" + id + "'") + "";
        }


        //取主键表
        public object[] GetFkNodeIdPair()
        {
            string sql = "Select NodeID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
            DataTable dt = DataSource.ExecuteQuery(sql);
            IList keys = new ArrayList();
            IList vals = new ArrayList();

            // Returns two parallel lists, keys from the first column and values from the second,
            // paired by index.
            foreach (DataRow dr in dt.Rows)
            {
                keys.Add(dr[0]);
                vals.Add(dr[1]);
            }
            return new object[] { keys, vals };
        }//end

        public string GetSystemIdName(string id)
        {
            if ((id ?? "") == "")
                return "";
            return DataSource.ExecuteScalar("Select SystmID from ${field.Pktable.TableName} Where ${field.Pkcolumn.ColumnName}='" + id + "'") + "";
        }


        //取主键表
        public object[] GetFkSystemIdPair()
        {
            string sql = "Select SystmID,${field.Pkcolumn.ColumnName} from ${field.Pktable.TableName}";
            DataTable dt = DataSource.ExecuteQuery(sql);
            IList keys = new ArrayList();
            IList vals = new ArrayList();

            foreach (DataRow dr in dt.Rows)
            {
                keys.Add(dr[0]);
                vals.Add(dr[1]);
            }
            return new object[] { keys, vals };
        }//end

        public void Delete(string id)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();

                // Parsing the id first rejects non-GUID input; the matching object is then deleted
                // inside the transaction committed next.
                session.Delete("from s_Function_Group where GroupId ='" + new Guid(id).ToString() + "'");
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
        }//end

        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();

                session.Delete("from s_Function_Group where GroupId in (" + ToGuidList(idArray) + ")");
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

        }//end

        private static string ToGuidList(string idArray)
        {
            // Same normalisation as s_FunctionDAO.ToGuidList: each entry is trimmed of spaces and
            // quotes, parsed as a Guid and re-quoted, and an empty or malformed entry throws
            // FormatException.
            string[] ids = idArray.Split(',');
            for (int i = 0; i < ids.Length; i++)
                ids[i] = "'" + new Guid(ids[i].Trim().Trim('\'', '"').Trim()).ToString() + "'";
            return string.Join(",", ids);
        }

        public IList Gets_Function_GroupSort(string orderby)
        {
            session = factory.OpenSession();
            IList lst;
            // orderby is appended unchanged and must be a complete HQL clause; null or empty gives
            // the unsorted list.
            if ((orderby ?? "") != "")
                lst = session.Find("from s_Function_Group " + orderby);
            else
                lst = session.Find("from s_Function_Group");
            session.Close();
            return lst;
        }

        public s_Function_Group Save(s_Function_Group table)
        {
            session = null;
            ITransaction transaction = null;
            try
            {
                session = factory.OpenSession();
                transaction = session.BeginTransaction();

                // Returns the same instance, keyed by the GroupId it already carried.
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


        // 获取子节点功能集
        public IList GetChildrenGroup(Guid id)
        {
            try
            {
                IList result;
                // Excluding groupid = id keeps a root, whose ParentID is its own GroupId, from
                // appearing as its own child, so walking Children does not loop on it. Only
                // published groups are returned, ordered by Porder.
                string sql = "select * from s_function_group where parentid ='"+ id + "' and  groupid != '"+ id + "' and pubstaus = 1 order by Porder ";
                DataTable dt = DataSource.ExecuteQuery(sql);
                result = new ArrayList(dt.Rows.Count);
                s_Function_Group sfg;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sfg = new s_Function_Group();
                    sfg.GroupId = new Guid(dt.Rows[i]["GroupId"].ToString());
                    sfg.GroupName = dt.Rows[i]["GroupName"].ToString();
                    sfg.NodeId = new Guid(dt.Rows[i]["NodeId"].ToString());
                    sfg.ParentID = new Guid(dt.Rows[i]["ParentID"].ToString());
                    sfg.Description = dt.Rows[i]["Description"].ToString();
                    // Porder and SystemId are cast straight from the column value, so they must
                    // come back as int, while PubStaus goes through ToString and int.Parse
                    // instead.
                    sfg.Porder = (int)dt.Rows[i]["Porder"];
                    sfg.PubStaus = int.Parse(dt.Rows[i]["PubStaus"].ToString());
                    sfg.SystemId = (int)dt.Rows[i]["SystemId"];
                    result.Add(sfg);
                }
                return result;
            }
            catch (Exception err)
            {
                // Any error, including a failed cast or Guid parse on a single row, is logged at
                // Info and the whole call returns null rather than a partial list.
                log.Info("GetChildrenGroup:" + err.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// 获取功能群内的功能
        /// </summary>
        /// <param name="id">按功能群的id号取得当前群内的功能</param>
        /// <returns>获取群内的所有功能，未显示的也显示出来</returns>
        public IList GetChildFunction(Guid id)
        {
            // The group id is formatted into the SQL, functions are matched through
            // s_function_group_r, and only those with pubstatus 1 are returned.
            string sql = string.Format("select a.* from s_function a, s_function_group_r b where a.functionid=b.functionid and b.groupid='{0}' and a.pubstatus = 1 order by Porder", id);
            return GetFunctionObjects(sql);
        }

        public IList GetFunctionObjects(String sql)
        {
            IList result = new ArrayList();

            // Unlike GetChildrenGroup, errors are not caught here: a null NodeId becomes "" and
            // makes new Guid throw, and a null or non-numeric Porder makes int.Parse throw to the
            // caller.
            DataTable dt = DataSource.ExecuteQuery(sql);
            foreach (DataRow dr in dt.Rows)
            {
                s_Function model = new s_Function();
                model.FunctionId = new Guid(dr["FunctionId"] + "");
                model.NodeId = new Guid(dr["NodeId"] + "");
                model.FunctionName = dr["FunctionName"] + "";
                model.InpAbr = dr["InpAbr"] + "";
                model.Description = dr["Description"] + "";
                model.Porder = int.Parse(dr["Porder"] + "");
                model.PubStatus = int.Parse(dr["PubStatus"] + "");
                model.CodeValue = dr["CodeValue"] + "";
                model.ICON_PATH = dr["ICON_PATH"] + "";
                model.URL = dr["URL"] + "";
                result.Add(model);
            }
            return result;
        }

        public IList GetRootGroup()
        {
            // A root either points at itself or has no parent, and both forms are accepted here.
            return GetObjects("select * from s_Function_Group where (parentid=groupid or parentid is null) and pubstaus = 1  order by Porder");
        }
        /// <summary>
        /// 按名称取得授权节点的树名根
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public IList GetRootGroup(Guid nodeID)
        {
            // This overload accepts only self-parented roots, not null parents, and keeps only
            // those with the given NodeID.
            string sql = "select * from s_Function_Group where (parentid=groupid) and NodeID = '" + nodeID + "'" + "and pubstaus = 1 order by Porder";
            return GetObjects(sql);
        }
        public IList GetObjects(String sql)
        {
            IList result = new ArrayList();

            DataTable dt = DataSource.ExecuteQuery(sql);
            foreach (DataRow dr in dt.Rows)
            {
                s_Function_Group model = new s_Function_Group();
                model.GroupId = new Guid(dr["GroupId"] + "");
                model.NodeId = new Guid(dr["NodeId"] + "");
                model.GroupName = dr["GroupName"] + "";
                model.Description = dr["Description"] + "";
                // A null ParentID becomes Guid.Empty, which lets roots with no parent load; the
                // other columns must be non-null, or new Guid or int.Parse throws.
                model.ParentID = Convert.IsDBNull(dr["ParentID"]) ? Guid.Empty : new Guid(dr["ParentID"] + "");
                model.Porder = int.Parse(dr["Porder"] + "");
                model.PubStaus = int.Parse(dr["PubStaus"] + "");
                model.SystemId = int.Parse(dr["SystemId"] + "");
                result.Add(model);
            }
            return result;
        }
		
    }//Function_GroupDAO
}
