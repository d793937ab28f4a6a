/*
 * Defines the JB02 code record and its data access. Records are grouped by NodeID and identified
 * within a node by Dmcod. Reads mix NHibernate queries, DataSource SQL returning DataTable rows,
 * and one MySQL-parameterised lookup. GetMaxDmcod and GetMaxInpFrq compute the next code and next
 * InpFrq value, and the IsExist methods test for duplicates. InpFrq orders records within a node:
 * GetPage sorts by it, and GetPreGuiKou and GetNextGuiKou step to the neighbouring value. Update
 * runs a stored procedure over its own SqlConnection instead of NHibernate.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Data.SqlClient;
using NHibernate;
using MySql.Data.MySqlClient;
using System.Text.RegularExpressions;

namespace  SolraDex.GBXXGL.Data
{

    public class JB02
    {
        /// <summary>
        /// nodeID is not initialised, unlike in the node entities, so a new JB02 has Guid.Empty
        /// until NodeID is set.
        /// </summary>
        private System.Guid nodeID;
        /// <summary>
        /// String fields start empty rather than null; the ints start at 0 and IsCanUse starts
        /// false.
        /// </summary>
        private String dmcod="";
        private String dmGrp="";
        private String dmCpt="";
        private String dmLevCod="";
        private String dmAbr1="";
        private String dmAbr2="";
        private String inpAbr="";
        private String dmHnd="";
        private int inpFrq;
        private int yesPrv;
        private int attribute;
        private bool isCanUse;
        public JB02()
        {
        }

        public String Dmcod
        {
            get{return dmcod;}
            set{dmcod = value;}
        }

        public System.Guid NodeID {
            get {
                return nodeID;
            }
            set {
                nodeID = value;
            }
        }

        public String DmGrp
        {
            get{return dmGrp;}
            set{dmGrp = value;}
        }

        public String DmCpt
        {
            get{return dmCpt;}
            set{dmCpt = value;}
        }

        public String DmLevCod
        {
            get{return dmLevCod;}
            set{dmLevCod = value;}
        }

        public String DmAbr1
        {
            get{return dmAbr1;}
            set{dmAbr1 = value;}
        }

        public String DmAbr2
        {
            get{return dmAbr2;}
            set{dmAbr2 = value;}
        }

        public String InpAbr
        {
            get{return inpAbr;}
            set{inpAbr = value;}
        }

        public String DmHnd
        {
            get{return dmHnd;}
            set{dmHnd = value;}
        }

        public int InpFrq
        {
            get{return inpFrq;}
            set{inpFrq = value;}
        }

        public int YesPrv
        {
            get{return yesPrv;}
            set{yesPrv = value;}
        }

        public int Attribute
        {
            get{return attribute;}
            set{attribute = value;}
        }
        public bool IsCanUse
        {
            get {
                return isCanUse;
            }
            set {
                isCanUse = value;
            }
        }
    }
}

namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// Each method that needs NHibernate opens a session into the shared session field and closes
    /// it before returning. Write methods also close it in finally if a step throws.
    /// </summary>
    public class JB02DAO
    {

        private ISessionFactory factory;
        private ISession session;

        public JB02DAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string CheckOrderBy(string orderby, bool withKeyword)
        {
            string item = @"[\w\.\[\]]+(\s+(asc|desc))?";
            string pattern = @"^\s*" + (withKeyword ? @"order\s+by\s+" : "") + item + @"(\s*,\s*" + item + @")*\s*$";
            if (orderby == null || !Regex.IsMatch(orderby, pattern, RegexOptions.IgnoreCase))
                throw new ArgumentException("orderby");
            return orderby;
        }

        /// <summary>
        /// Splits on commas and trims each piece. When a piece is wrapped in single quotes, it
        /// strips them and undoes doubled quotes before escaping again, so "01, '0''2'" becomes
        /// "'01','0''2'". A null or empty argument yields "''", one empty code. No piece is parsed,
        /// so unlike GuidList any text is accepted.
        /// </summary>
        private static string QuotedList(string idArray)
        {
            string[] ids = (idArray == null ? "" : idArray).Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                string id = ids[i].Trim();
                if (id.Length > 1 && id.StartsWith("'") && id.EndsWith("'"))
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                ids[i] = "'" + SqlEscape(id) + "'";
            }
            return string.Join(",", ids);
        }

        public IList GetJB02()
        {
            session = factory.OpenSession();
            IList list = session.Find("from JB02 ");
            session.Close();
            return list;
        }

        public IList GetObject()
        {
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM JB02");
            int total = dt.Rows.Count;           
            IList list = new System.Collections.ArrayList(total);           
            for (int i=0; i < total ; i ++)
            {                
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        //取第一条记录
        public IList GetMinDmcod()
        {
            // Yields an empty list on an empty table, and otherwise a list holding the single row
            // the query returns.
            DataTable dt = DataSource.ExecuteQuery(" SELECT TOP 1  * FROM JB02 ");
            int total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(total);           
            for (int i=0; i < total ; i ++)
            {                
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public JB02 GetById(string Dmcod)
        {
            session = factory.OpenSession();
            // Matches on Dmcod alone across every node and returns the first hit or null. The
            // two-argument overload narrows the match to one node.
            IList list = session.Find("from JB02 where Dmcod='"+SqlEscape(Dmcod)+"'");
            session.Close();
            if(list.Count>0)
            {return list[0] as JB02;}
            return null;
        }
        //单表维护的通过id取对象，nodeid方式
        public JB02 GetById(string Dmcod,string nodeid)
        {
            session = factory.OpenSession();
            IList list = session.Find("from JB02 where Dmcod='"+SqlEscape(Dmcod)+"' and nodeid='" + SqlEscape(nodeid) + "'");
            session.Close();
            if (list.Count > 0)
            { return list[0] as JB02; }
            return null;
        }

        //取指定记录的前一个记录
        public JB02 GetPreGuiKou(JB02 p,string nodeid)
        {
            // p and its Dmcod must be non-null, or this line throws NullReferenceException.
            string p_Dmcod = p.Dmcod.ToString();
            // Within the node, picks the record whose InpFrq is the largest value below p's: with
            // values 1, 3 and 7, p at 7 gives 3. The scalar result is then used as a Dmcod for
            // GetById. A null or DBNull result, both of which concatenate to "", means nothing
            // lies below p and gives null.
            string hqlStr = "select top 1 * from JB02 p where p.InpFrq<" + p.InpFrq + " and nodeid='" + SqlEscape(nodeid) + "' order by p.InpFrq desc";
            object dmCodeObj = DataSource.ExecuteScalar(hqlStr);
            if (dmCodeObj + "" == "")
                return null;
            else
                return GetById(dmCodeObj.ToString(), nodeid);
        }
        //取指定记录的后一个记录
        public JB02 GetNextGuiKou(JB02 p, string nodeid)
        {
            string p_Dmcod = p.Dmcod.ToString();
            // Mirrors the previous method: takes the smallest InpFrq above p's, so with 1, 3 and
            // 7, p at 3 gives 7, and nothing above gives null.
            string hqlStr = "select top 1 * from JB02 p where  p.InpFrq>" + p.InpFrq + "and nodeid='" + SqlEscape(nodeid) + "' order by p.InpFrq asc";
            object dmCodeObj = DataSource.ExecuteScalar(hqlStr);
            if (dmCodeObj + "" == "")
                return null;
            else
                return GetById(dmCodeObj.ToString(), nodeid);
        }

        //取最大的代码数，根据它来产生新代码
        public string GetMaxDmcod()
        {
            // Takes the maximum Dmcod over the whole table, not per node, adds one and pads a
            // single digit with a leading zero. "07" gives "08", "12" gives "13", and an empty
            // table (null or DBNull, treated as 0) gives "01". A maximum that is not numeric makes
            // Convert.ToInt32 throw FormatException.
            string hqlStr = " SELECT MAX(Dmcod) FROM JB02";
            object dmCodeObj = DataSource.ExecuteScalar(hqlStr);
            if (dmCodeObj + "" == "")
            { dmCodeObj = 0; }

            int dmCode = Convert.ToInt32(dmCodeObj) + 1;
           
            if (dmCode + "" == "")
                return "01";
            else if (dmCode < 10)
                return "0" + dmCode;
            else
                return dmCode.ToString();

        }
        //取最大的规扣数
        //根据nodeid查询出规扣数
        public int GetMaxInpFrq(string nodeid)
        {
            // Within one node, an empty result becomes -1, so the first record gets 0; a maximum
            // of 4 gives 5.
            string hqlStr = " SELECT MAX(InpFrq) FROM JB02 where nodeid='"+SqlEscape(nodeid)+"'";
            object dmCodeObj = DataSource.ExecuteScalar(hqlStr);
            if(dmCodeObj+""=="") dmCodeObj = -1;
            int dmCode = Convert.ToInt32(dmCodeObj)+1;
            if (dmCodeObj == null)
                return 1;
            else
                return dmCode;
        }

        public int GetMaxDmOrder()
        {
            string hqlStr = " SELECT MAX(DmOrder) FROM JB02";
            object dmCodeObj = DataSource.ExecuteScalar(hqlStr);//取第一个字段个的第一个
            // Convert.ToInt32 turns a null result into 0, so an empty table gives 1. A DBNull
            // result is treated as 0 as well.
            if (dmCodeObj + "" == "") dmCodeObj = 0;
            int dmCode = Convert.ToInt32(dmCodeObj) + 1;
            if (dmCodeObj == null)
                return 1;
            else
                return dmCode;
        }

        //以代码说明判断节点下是否存在相同的代码说明
        public bool IsExist(string DmCpt , string nodeid)
        {
            // True when any record in the node already has this DmCpt, whatever its Dmcod.
            string hql = "from JB02 where DmCpt='" + SqlEscape(DmCpt) + "' and nodeid='" + SqlEscape(nodeid) + "'";
            IList lst = DataSource.ExecuteHqlQuery(hql);
            return (lst.Count > 0);
        }
        
        //以代码说明判断是否存在相同的代码说明
        public bool IsExist(string DmCpt ,string Dmcod,  string nodeid)
        {
            // Excluding the record's own Dmcod lets a record keep its DmCpt without counting as
            // its own duplicate. Only another record in the same node with that DmCpt returns
            // true.
            string hql = "from JB02 where DmCpt='" + SqlEscape(DmCpt) + "' and Dmcod != '" + SqlEscape(Dmcod) + "' and nodeid='" + SqlEscape(nodeid) + "'";
            IList lst = DataSource.ExecuteHqlQuery(hql);
            return (lst.Count > 0);
        }

        //根据代码，判断节点下是否存在相同的代码
        public bool IsExistDmcod(string Dmcod , string nodeid)
        {
            string hql = "from JB02 where Dmcod='" + SqlEscape(Dmcod) + "' and nodeid='" + SqlEscape(nodeid) + "'";
            IList lst = DataSource.ExecuteHqlQuery(hql);
            return (lst.Count > 0);
        }

        public DataTable GetJB02Table()
        {
            return DataSource.ExecuteQuery("SELECT * FROM JB02");
        }

        public IList GetPage(int pageno,int pagesize,ref int total,string nodeid)
        {
            // Only the node's rows are read, ordered by InpFrq ascending, and the page is cut in
            // memory. pageno is zero-based, so pagesize 10 with 25 rows gives rows 20 to 24 on
            // pageno 2, and total gets the node's full count.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM JB02 where nodeid='"+SqlEscape(nodeid)+"' order by InpFrq asc");
            total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);
            for(int i = pageno * pagesize;i < pageno * pagesize + pagesize && i < total ;i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public IList GetPageJB02Sort(int pageno, int pagesize, ref int total,string orderby, string nodeid)
        {
            // orderby must be a bare column list without "order by", since that keyword is already
            // in the text. Anything else throws ArgumentException from CheckOrderBy.
            DataTable dt = DataSource.ExecuteQuery("SELECT * FROM JB02 where nodeid='"+SqlEscape(nodeid)+"' order by " + CheckOrderBy(orderby, false));
            total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

        public JB02 GetJB02(string id, string nodeid)
        {
            // Columns are read back by position, so the select list order must match the indexes 0
            // to 12 used below.
            string strSql="select dmcod,nodeid,dmgrp,dmcpt,dmlevcod,dmAbr1,dmAbr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse  from JB02 where Dmcod=?id and nodeid=?nodeid";
            DataTable dt = DataSource.ExecuteQueryDs(strSql,
                new MySqlParameter[] { new MySqlParameter("?id", id ?? ""), new MySqlParameter("?nodeid", nodeid ?? "") }).Tables[0];
            if (dt.Rows.Count > 0)
            {
                JB02 Jb = new JB02();
                Jb.Dmcod = dt.Rows[0][0].ToString();
                // nodeid must hold Guid text and the int columns must hold non-empty numbers, or
                // Guid and int.Parse throw FormatException. A DBNull reads as "" and fails there
                // too.
                Jb.NodeID = new Guid(dt.Rows[0][1].ToString());
                Jb.DmGrp = dt.Rows[0][2].ToString();
                Jb.DmCpt =dt.Rows[0][3].ToString();
                Jb.DmLevCod =dt.Rows[0][4].ToString();
                Jb.DmAbr1 =dt.Rows[0][5].ToString();
                Jb.DmAbr2=dt.Rows[0][6].ToString();
                Jb.InpAbr =dt.Rows[0][7].ToString();
                Jb.DmHnd =dt.Rows[0][8].ToString();
                Jb.InpFrq =int.Parse(dt.Rows[0][9].ToString());
                Jb.YesPrv = int.Parse(dt.Rows[0][10].ToString());
                Jb.Attribute = int.Parse(dt.Rows[0][11].ToString());
                // Only the exact text "1" sets IsCanUse; any other value, including an empty one,
                // gives false.
                if (dt.Rows[0][12].ToString() == "1")
                    Jb.IsCanUse = true;
                else Jb.IsCanUse = false;
                return Jb;
            }
            else
                return null;
        }

        public JB02 Update(JB02 table,string id,string nodeid)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                // Only id and nodeid reach the database, as the @dmcod and @nodeid parameters of
                // the stored procedure UDPerOrderByGuiKou, over a connection built from the
                // DBConStr app setting. The table argument is returned as passed in.
                SqlConnection con = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                con.Open();
                SqlCommand cmd = new SqlCommand("UDPerOrderByGuiKou", con);
                cmd.CommandType = CommandType.StoredProcedure;//指定调用存储过程
                cmd.Parameters.Add("@dmcod", SqlDbType.VarChar);
                cmd.Parameters["@dmcod"].Value = id;
                cmd.Parameters.Add("@nodeid", SqlDbType.VarChar);
                cmd.Parameters["@nodeid"].Value = nodeid;
                cmd.ExecuteNonQuery(); 
                cmd.Dispose();
                con.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
            return table;
        }

        public void Delete(string id, string nodeid)
        {
            session = null;
            ITransaction tx = null;
            try
            {
               session = factory.OpenSession();
               tx = session.BeginTransaction();
               string hql = " delete from JB02 where Dmcod =@id and nodeid=@nodeid";
               // The row is removed by DataSource.ExecuteSql with SqlParameter values, with null
               // ids bound as empty strings. The NHibernate session and transaction are opened
               // before this call and committed after it.
               DataSource.ExecuteSql(hql, new SqlParameter[] { new SqlParameter("@id", id ?? ""), new SqlParameter("@nodeid", nodeid ?? "") });
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
        }

        public void DeleteArray(string idArray)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // Deletes by Dmcod across every node with no nodeid filter, so the same code in
                // other nodes is removed too.
                session.Delete("from JB02 where Dmcod in (" + QuotedList(idArray) + ")");
                tx.Commit();
                session.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
        }

        public IList GetJB02Sort(string orderby)
        {
            session = factory.OpenSession();
            IList list;
            // Null or empty orderby reads unsorted; otherwise the text must begin with "order by".
            if ((orderby == null ? "" : orderby) != "")
                list = session.Find("from JB02 " + CheckOrderBy(orderby, true));
            else
                list = session.Find("from JB02");
            session.Close();
            return list;
        }

        public JB02 Save(JB02 table)
        {
            session = null;
            ITransaction tx = null;
            try
            {
                session = factory.OpenSession();
                tx = session.BeginTransaction();
                // The id returned by Save is ignored; the caller gets back the same instance.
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
                if ((session != null) && session.IsOpen)
                    session.Close();
            }
            return table;
        }
    }
}
