/*
 * Holds one unit record for the unit transfer tool, as plain properties for the unit, its matched
 * unit, name, parent, level and child flags, beside static helpers that either run SQL through
 * DataSource or filter an already loaded DataTable. The query helpers build SQL text by joining
 * b01, zb02, zb02_hiber, d01_b01_r and the node tables, and splice ids into it. Where SqlText is
 * applied, single quotes in those ids are doubled first. Several helpers read Session["NODE_ID"],
 * so they need a live HttpContext with that entry set. The tables that getDanweiAgentSql describes
 * carry dmparentcod, [单位ID] and inpfrq, which are the columns the GetByParentFromDataTable
 * overloads filter and sort on.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 单位迁移工具数据源对象
    /// </summary>
    public class B01
    {
        #region 单位ID(string)<B01.B00>
        /// <summary>
        /// Starts as "" rather than null, so Dmcod reads as an empty string until it is set.
        /// </summary>
        private string dmcod = "";
        public string Dmcod
        {
            get
            {
                return dmcod;
            }
            set
            {
                dmcod = value;
            }
        }
#endregion
        #region 匹配单位ID(string)<B01.B00>
        private string matchDmcod = "";
        public string MatchDmcod
        {
            get
            {
                return matchDmcod;
            }
            set
            {
                matchDmcod = value;
            }
        }
        #endregion
        #region 同级单位(string)
        /// <summary>
        /// Has no initializer, so SameNode is null until set, unlike Dmcod and MatchDmcod.
        /// </summary>
        private string sameNode;
        public string SameNode
        {
            get
            {
                    return sameNode;
            }
            set
            {
                    sameNode = value;
            }
        }
#endregion
        #region 单位名称(string)<B01.B0101>
        private string dmcpt = "";
        public string Dmcpt
        {
            get
            {
                return dmcpt;
            }
            set
            {
                dmcpt = value;
            }
        }
        #endregion
        #region 是否可展开(bool)
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        private bool canHaveNextLevel;
        public bool CanHaveNextLevel
        {
            get
            {
                return canHaveNextLevel;
            }
            set
            {
                canHaveNextLevel = value;
            }
        }
        #endregion
        #region 上级单位ID(string)
        /// <summary>
        /// Null until set; it is kept separately from any dmparentcod column the static queries
        /// return.
        /// </summary>
        private string parentID;
        public string ParentID
        {
            get
            {
                return parentID;
            }
            set
            {
                parentID = value;
            }
        }
        #endregion
        #region 是否有下级(string)
        /// <summary>
        /// Stored as text, not bool, so callers compare it as a string.
        /// </summary>
        private string hasChild;
        public string HasChild
        {
            get
            {
                return hasChild;
            }
            set
            {
                hasChild = value;
            }
        }
        #endregion
        #region 层次级别(string)
        private string dmLevCod;
        /// <summary>
        /// 层次级别
        /// </summary>
        public string DmLevCod
        {
            get
            {
                return dmLevCod;
            }
            set
            {
                dmLevCod = value;
            }
        }
        #endregion
        #region 上级单位级别(int)
        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        private int dmParentLev;

        public int DmParentLev
        {
            get { return dmParentLev; }
            set { dmParentLev = value; }
        }

        #endregion

        /// <summary>
        /// 单引号转义，用于拼接SQL的值
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Neil becomes O''Neil. Null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 当前单位所在归属认领单位ID
        /// </summary>
        /// <returns>若实有单位和匹配单位是一个结点(NODE_ID是同一个)则返回一个GUID。否则，
        /// 提示“当前单位剥离错误，请用本级数据交换工具进行剥离”</returns>
        public static string GetUnitTopNodeGuid(string guid)
        {
            // Joins the unit's zb02_hiber rows to its b01_node_r claim and sorts by dmparentlev
            // descending, so row 0 is the hierarchy entry with the highest parent level. The
            // method returns one of three kinds of text: "false", "NOTNODE|" plus a node name, or
            // that row's dmparentcod.
            DataTable dt =
            DataSource.ExecuteQuery(
                "select * ,b01_node_r.nodeid  from  Zb02_hiber inner join b01_node_r on  b01_node_r.b00=Zb02_hiber.dmcod where Zb02_hiber.dmcod='" +
                SqlText(guid) + "' order by Zb02_hiber.dmparentlev desc");
            // A unit with no hierarchy row or no node claim yields the string "false", not a bool,
            // so callers must compare text.
            if (dt.Rows.Count==0)
            {
                return "false";
            }
            else
            {
            // A claim row with a blank nodeid skips every node check and falls through to return
            // dmparentcod.
            if (dt.Rows[0]["nodeid"].ToString().Trim().Length > 0)
            {

                // Compares case-insensitively with the session node. Session["NODE_ID"] must be
                // present, or ToString raises NullReferenceException.
                if (dt.Rows[0]["nodeid"].ToString().Trim().ToUpper() == HttpContext.Current.Session["NODE_ID"].ToString().ToUpper())
                {
                    return dt.Rows[0]["dmparentcod"].ToString();
                }
                else
                {
                    //判断当前session的nodeid是否是所查当前单位下级
                    if (Convert.ToInt16(DataSource.ExecuteScalar("select  dbo.IsParentChildNode('"+HttpContext.Current.Session["NODE_ID"].ToString()+"','"+ dt.Rows[0]["nodeid"].ToString()+"')"))==1)
                    {
                        // When dbo.IsParentChildNode gives 1, the unit is treated the same as one
                        // claimed by the session's own node.
                        return dt.Rows[0]["dmparentcod"].ToString();
                    }
                    else
                    {
                            // Looks up the claiming node's FullName in z_nodetree. If that node
                            // has no row there, Rows[0] throws.
                            DataTable origin =
                            DataSource.ExecuteQuery("select * from z_nodetree where nodeid='" +
                                                    dt.Rows[0]["nodeid"].ToString() + "'");
                            // Callers can split on '|' to separate the marker from the node name.
                            return "NOTNODE|" + origin.Rows[0]["FullName"].ToString();
                    }

                }
            }
            else
            {
                return dt.Rows[0]["dmparentcod"].ToString();
            }
        }
    }

        #region 获取符合人员下单位+后台管理员配置下的单位集合
        /// <summary>
        /// 获得单位-代理版本
        /// </summary>
        /// <returns>List</returns>
        public static string getDanweiAgentSql(string danwei)
        {
            // Holds the id list that is spliced four times into the query below.
            String sql = "";
            // For null or empty input, the IN lists get the single quoted id below, so the SQL
            // still parses.
            if (danwei == "" || danwei == null)
            {
                sql = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                // The ids stand as the callers give them: a quoted list or a subquery.
                sql = danwei;
            }
            // The derived table a unions two sets of the given units at dmparentlev 0 or 1. A unit
            // whose parent is outside the set gets the all-zero GUID, with no braces, as its
            // dmparentcod. A unit whose parent is inside the set keeps that parent. For the set
            // {A,B}, where B's parent is A and A's parent is X, A is given the zero GUID and B is
            // given A. Filtering first on the zero GUID and then on A therefore walks the set as a
            // tree.
            string temp = "select distinct" +
                          " B01.B00 as [单位ID]," +
                          " B01.B0114 as [单位编码]," +
                          " B01.B0101 as [单位名称]," +
                          " B01.B0104 as [单位简称]," +
                          " B01.B0107 as [任免表中单位名称]," +
                          " B01.B0108 as [单位常用缩名]," +
                          " B01.B0157B as [上级单位代码]," +
                          " B01.B0131 as [单位性质类别代码]," +
                          " B01.BJXB0198 as [党管单位标示]," +
                          " B01.B0144B as [隶属单位代码]," +
                          " a.dmparentcod as dmparentcod," +
                          " ZB02.Dmcpt as [隶属单位]," +
                          " B01_JB01_R.Dmcod as [单位所属管理处室代码]," +
                          " B01_JB02_R.Dmcod as [单位所属归口代码]," +
                          " B99.B9907 as [控制控股情况代码]," +
                          " B99.B9917 as [城市街道社区镇乡建制村标识代码]," +
                          " ZB02.DmLevCod  , ZB02.inpfrq" +
                          " from " +
                          "    (select b01.b00,'00000000-0000-0000-0000-000000000000' as dmparentcod " +
                          "  ,zb02.DmLevCod ,zb02.inpfrq " +
                          "from b01 inner join zb02 on zb02.dmcod=b01.b00 " +
                          " inner join zb02_hiber  " +
                          "  on zb02_hiber.dmcod = b01.b00 " +
                          "  and (dmparentlev=0 or dmparentlev=1 )   " +
                          "  where (b00 in (" + sql +
                          ")     )" +
                          "    and dmparentcod not in ( " +
                          " select b00 from  " +
                          "   b01 where  b00 in (" + sql + "))" +
                          "    union " +
                          "    select b01.b00,dmparentcod " +
                          ",zb02.DmLevCod ,zb02.inpfrq " +
                          "from b01 inner join zb02 on zb02.dmcod=b01.b00 " +
                          "  inner join zb02_hiber " +
                          "  on zb02_hiber.dmcod = b01.b00 " +
                          " and (dmparentlev=0 or dmparentlev=1 )   " +
                          "  where (b00 in (" + sql + ") )" +
                          "     and dmparentcod  in ( " +
                          " select b00 from  " +
                          "   b01 where b00 in (" + sql + ")   ) " +
                          ")  a " +
                          "inner join b01 on b01.b00=a.b00 " +
                          " left join d01_b01_r  on d01_b01_r.b00=b01.b00 " +
                          " left join zb02 on a.b00=zb02.dmcod " +
                          " left join B01_JB01_R on B01_JB01_R.b00=b01.b00 " +
                          "  left join B01_JB02_R on B01_JB02_R.b00=b01.b00 " +
                          "  left join B99 on B99.b00=b01.b00  ";
            return temp;
        }
        /// <summary>
        /// 获得单位-代理版本-以国办版本的合表的方式
        /// </summary>
        /// <returns>List</returns>
        public static string getGBDanweiAgentSql(string danwei)
        {
            // Uses the same empty-input handling as getDanweiAgentSql.
            String sql = "";
            if (danwei == "" || danwei == null)
            {
                sql = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                sql = danwei;
            }
            // The session node is needed here; it limits the B01_JB01_R and B01_JB02_R join rows
            // to the current node.
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            // Unlike getDanweiAgentSql, dmparentcod here is the raw B0144B value with no root
            // normalisation, and there is no DmLevCod column. Tree walks over this result
            // therefore follow B0144B.
            String temp = "select distinct" +
                          " B01.B00 as [单位ID]," +
                          " B01.B0114 as [单位编码]," +
                          " B01.B0101 as [单位名称]," +
                          " B01.B0104 as [单位简称]," +
                          " B01.B0107 as [任免表中单位名称]," +
                          " B01.B0108 as [单位常用缩名]," +
                          " B01.B0157B as [上级单位代码]," +
                          " B01.B0131 as [单位性质类别代码]," +
                          " B01.BJXB0198 as [党管单位标示]," +
                          " B01.B0144B as [隶属单位代码]," +
                          " B01.B0144B as dmparentcod," +
                          " ZB02.Dmcpt as [隶属单位]," +
                          " B01_JB01_R.Dmcod as [单位所属管理处室代码]," +
                          " B01_JB02_R.Dmcod as [单位所属归口代码]," +
                          " B99.B9907 as [控制控股情况代码]," +
                          " B99.B9917 as [城市街道社区镇乡建制村标识代码]," + " ZB02.inpfrq"+
                          " from" +
                          " B01 ";

            temp += "left outer join B01_JB01_R on B01_JB01_R.B00 = B01.B00 " +
                    "and B01_JB01_R.NOdeID = '" + nodeid + "' ";
            temp += "left outer join B01_JB02_R on B01_JB02_R.B00 = B01.B00 " +
                    "and B01_JB02_R.NOdeID = '" + nodeid + "' ";
            // Because zb02 is joined on B0144B, [隶属单位] is the name of that superior unit, not of
            // the unit itself.
            temp += "left outer join ZB02 on Zb02.Dmcod = B01.B0144B " +
                    "left outer join zb02_hiber on zb02_hiber.Dmcod = B01.B00 and " +
                "(dmparentlev=0 or dmparentlev=1 ) " +
                    "left outer join B99 on B99.B00 = B01.B00 " +
                    "where B01.B00 in (" + sql + ")";
            return temp;
        }

        #endregion


        /// <summary>
        /// 通过上级单位获取单位
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        /// <summary>
        /// Fills DataExport_B01_temp with the units of the organisations in DataExport_D01_temp
        /// (d01_b01_r) and returns them (one column). Its callers in 046 run D01.GetAllIDsUnder
        /// first.
        /// </summary>
        public static System.Data.DataTable GetB01IdsByOrgan()
        {
            // Delete and insert run in one batch, so each call replaces whatever the shared temp
            // table held before. DISTINCT stops a unit linked to several organisations from being
            // stored twice.
            DataSource.ExecuteNonQuery("delete from DataExport_B01_temp; insert into DataExport_B01_temp (Dmcod) select distinct b00 from d01_b01_r where d00 in (select Dmcod from DataExport_D01_temp)");
            // Returns only the Dmcod column of the freshly filled table.
            return DataSource.ExecuteQuery("select Dmcod from DataExport_B01_temp");
        }

        public static System.Data.DataTable GetB01sByParent(string parentID)
        {
            // Selects direct children, meaning units whose zb02_hiber row at level 0 or 1 names
            // parentID as dmparentcod, and keeps only those with BJXB0198=1. DISTINCT collapses
            // the extra rows that the d01_b01_r join adds for a unit linked to several
            // organisations.
            string sql
                = "  select distinct b01.b00 ,B0101     ,zb02_hiber.dmparentcod" +
                  "   from b01  " +
             " left join d01_b01_r on d01_b01_r.b00=b01.b00  " +
             " left join d01 on d01.d00=d01_b01_r .d00  "+
              " inner join zb02_hiber on zb02_hiber.dmcod=b01.b00" +
              "   and (dmparentlev=1 or  dmparentlev=0)"+
              "   where  b01.b00 in (select dmcod "+
              " from ZB02_Hiber " +
              "   where (dmparentlev=0 or dmparentlev=1  ) and  dmparentcod  ='"+SqlText(parentID)+"') " +
              " and b01.BJXB0198=1   ";
            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// 通过上级单位与指定NODEID获取单位
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetB01sByParentAndNode(string parentID,string nodeid)
        {
            // Uses the same child filter as GetB01sByParent, adds d0101 and DmLevCod, and orders
            // by d0101. The inner join to zb02 drops children that have no zb02 row.
            string sql
                = "  select distinct b01.b00 ,B0101   ,d01.d0101" +
                  "  ,zb02_hiber.dmparentcod ,zb02.DmLevCod " +

                  " from b01 " +
              "  inner join zb02 on zb02.dmcod=b01.b00 " +
             " left join d01_b01_r on d01_b01_r.b00=b01.b00  " +
             " left join d01 on d01.d00=d01_b01_r .d00  " +
              " inner join zb02_hiber on zb02_hiber.dmcod=b01.b00" +
              "   and (dmparentlev=1 or  dmparentlev=0)" +
              "   where  b01.b00 in (select dmcod " +
              " from ZB02_Hiber " +
		"   where (dmparentlev=0 or dmparentlev=1  ) " +
              "and  dmparentcod  ='" + SqlText(parentID) + "') and b01.BJXB0198=1 "+
              " order by d01.d0101 ";
            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// 通过部门获取单位
        /// </summary>
        /// <param name="organIDs"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetB01sByOrgan(string organIDs)
        {
            // Split runs before the check below, so a null argument raises NullReferenceException
            // here; only "" reaches the null return.
            string[] organs =organIDs.Split(',');
            if (organIDs != null && organIDs != "")
            {
                //判断部门的个数
                string orgId = "";
                // Quotes and escapes each id, so "a,b" becomes "'a','b',". Empty segments, as in
                // "a,,b", turn into ''.
                for (int i = 0; i < organs.Length; i++)
                {
                    //把组合起来的处室ID放进去
                    orgId += "'" + SqlText(organs[i].ToString()) + "',";
                }
                // Strips the one trailing comma, so "'a','b',", becomes "'a','b'".
                if (orgId.IndexOf(',') > -1)
                {
                    orgId = orgId.Substring(0, orgId.Length - 1);
                        
                }
                // The organisation set is the given ids plus every organisation whose
                // partymana_hiber parent is among them. The subquery keeps units linked to that
                // set that also have a ZB02_Hiber row whose dmparentcod is not a unit of the same
                // set. That row may be at any level, because that subquery has no dmparentlev
                // filter. Rows are kept only for BJXB0198=1 and are ordered by d0101.
                string sql="  select distinct b01.b00,B0101  ,d01.d0101"+
			      "  ,zb02_hiber.dmparentcod ,zb02.DmLevCod from b01 " +
                  "  inner join zb02 on zb02.dmcod=b01.b00 "+
       " inner join d01_b01_r on d01_b01_r.b00=b01.b00  " +
        " left join d01 on d01.d00=d01_b01_r .d00  " +
         " inner join zb02_hiber on zb02_hiber.dmcod=b01.b00" +
         "   and (dmparentlev=1 or  dmparentlev=0)" +
         "   where  d01_b01_r.b00 in (select dmcod " +
         " from ZB02_Hiber " +
         "   where dmcod in ( " +

        "select b00 from d01_b01_r " +
           "  where  d00 in (" + orgId + ") " +
         "  or    d00 in (select distinct dmcod from partymana_hiber " +
           "  where dmparentcod in (" + orgId + ") " +
         "  ))" +
        //以上是把部门所对应的单位选出来,以下是选出相应的"子单位" 
         "    and  dmparentcod not in (" +
       "select b00 from d01_b01_r " +
       "  where  d00 in (" + orgId + ") " +
         "  or    d00 in (select distinct dmcod from partymana_hiber " +
           "  where dmparentcod in (" + orgId + ") " +
         "  )" +
          "))" +
         //以上是生成第一次看到的那结果表
         //将以上结果继续与部门对应的"子单位"进行lelf join  操作,得到以下
         "  and b01.BJXB0198=1 "+
		" order by d01.d0101 ";

                

                // An organisation list that matches nothing gives an empty table, not null.
                return DataSource.ExecuteQuery(sql);
            }
            else
            {
                return null;
            }
        }
/// <summary>
/// Builds exactly the SQL of the one-argument GetB01sByOrgan, so an edit to one does not reach the
/// other.
/// </summary>
public static System.Data.DataTable GetB01sByOrgan1(string organIDs)
        {
            // A null argument throws here as well; "" returns null.
            string[] organs = organIDs.Split(',');
            if (organIDs != null && organIDs != "")
            {
                //判断部门的个数
                string orgId = "";
                for (int i = 0; i < organs.Length; i++)
                {
                    //把组合起来的处室ID放进去
                    orgId += "'" + SqlText(organs[i].ToString()) + "',";
                }
                if (orgId.IndexOf(',') > -1)
                {
                    orgId = orgId.Substring(0, orgId.Length - 1);
                        
                }
                string sql="  select distinct b01.b00,B0101  ,d01.d0101"+
			      "  ,zb02_hiber.dmparentcod ,zb02.DmLevCod from b01 " +
                  "  inner join zb02 on zb02.dmcod=b01.b00 "+
       " inner join d01_b01_r on d01_b01_r.b00=b01.b00  " +
        " left join d01 on d01.d00=d01_b01_r .d00  " +
         " inner join zb02_hiber on zb02_hiber.dmcod=b01.b00" +
         "   and (dmparentlev=1 or  dmparentlev=0)" +
         "   where  d01_b01_r.b00 in (select dmcod " +
         " from ZB02_Hiber " +
         "   where dmcod in ( " +

        "select b00 from d01_b01_r " +
           "  where  d00 in (" + orgId + ") " +
         "  or    d00 in (select distinct dmcod from partymana_hiber " +
           "  where dmparentcod in (" + orgId + ") " +
         "  ))" +
        //以上是把部门所对应的单位选出来,以下是选出相应的"子单位" 
         "    and  dmparentcod not in (" +
       "select b00 from d01_b01_r " +
       "  where  d00 in (" + orgId + ") " +
         "  or    d00 in (select distinct dmcod from partymana_hiber " +
           "  where dmparentcod in (" + orgId + ") " +
         "  )" +
          "))" +
         //以上是生成第一次看到的那结果表
         //将以上结果继续与部门对应的"子单位"进行lelf join  操作,得到以下
         "  and b01.BJXB0198=1 "+
		" order by d01.d0101 ";

                

                return DataSource.ExecuteQuery(sql);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Narrows the one-argument query to units claimed by nodeid.
        /// </summary>
        public static System.Data.DataTable GetB01sByOrgan(string organIDs, string nodeid)
        {
            string[] organs = organIDs.Split(',');
            if (organIDs != null && organIDs != "")
            {
                //判断部门的个数
                string orgId = "";
                for (int i = 0; i < organs.Length; i++)
                {
                    //把组合起来的处室ID放进去
                    orgId += "'" + SqlText(organs[i].ToString()) + "',";
                }
                if (orgId.IndexOf(',') > -1)
                {
                    orgId = orgId.Substring(0, orgId.Length - 1);

                }
                // The inner join on b01_node_r keeps only units claimed by the given node. There
                // is no zb02 join here, so DmLevCod is absent from the result.
                string sql = "  select distinct b01.b00,B0101  ,d01.d0101" +
              "  ,zb02_hiber.dmparentcod " +
                      " from b01  " +
               " inner join d01_b01_r on d01_b01_r.b00=b01.b00  " +
               " inner join b01_node_r on b01_node_r.b00=b01.b00 and b01_node_r.nodeid='" + SqlText(nodeid) + "' " +

                " left join d01 on d01.d00=d01_b01_r .d00  " +
                 " inner join zb02_hiber on zb02_hiber.dmcod=b01.b00" +
                 "   and (dmparentlev=1 or  dmparentlev=0)" +
                 "   where  d01_b01_r.b00 in (select dmcod " +
                 " from ZB02_Hiber " +
                 "   where dmcod in ( " +

                "select b00 from d01_b01_r " +
                   "  where  d00 in (" + orgId + ") " +
                 "  or    d00 in (select distinct dmcod from partymana_hiber " +
                   "  where dmparentcod in (" + orgId + ") " +
                 "  ))" +
                //以上是把部门所对应的单位选出来,以下是选出相应的"子单位" 
                 "    and  dmparentcod not in (" +
               "select b00 from d01_b01_r " +
               "  where  d00 in (" + orgId + ") " +
                 "  or    d00 in (select distinct dmcod from partymana_hiber " +
                   "  where dmparentcod in (" + orgId + ") " +
                 "  )" +
                  "))" +
                 //以上是生成第一次看到的那结果表
                 //将以上结果继续与部门对应的"子单位"进行lelf join  操作,得到以下
                 "  and b01.BJXB0198=1 " +
            " order by d01.d0101 ";



                return DataSource.ExecuteQuery(sql);
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// 根据ROOTID获取顶级单位
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetTopUnit(string nodeid)
        {
            // Null or empty nodeid returns null without querying.
            if (nodeid == ""||nodeid==null)
            {
                return null;
            }
            // Lists the node's units with BJXB0198=1. ParentCod is the parent's b00 only when that
            // parent is claimed by the same node; otherwise it is the zero GUID written with
            // braces. The outer filter keeps the braced-zero rows, so if a node claims A and B,
            // B's parent is A, and A's parent X is unclaimed, only A comes back. Results are
            // ordered by inpfrq.
            string sql = "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.inpfrq,IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild from zb02 a inner join b01 b on a.dmcod = b.b00 and b.bjxb0198 = 1 "
            + "inner join B01_Node_R as r on a.Dmcod = r.B00 inner join zb02_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) "
            + "left join B01_Node_R d on c.dmparentcod = d.b00 and d.nodeid = '" + SqlText(nodeid) + "' left join zb02 as p on d.b00 = p.Dmcod "
            + "where r.NodeID = '" + SqlText(nodeid) + "') as UnitCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' " 
            + " order by inpfrq";
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 根据上级单位获取子集单位
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="parentid"></param>
        /// <returns></returns>
        public static DataTable GetChildUnit(string nodeid, string parentid)
        {
            // Only parentid is checked; an empty nodeid simply matches no B01_Node_R rows.
            if (parentid == ""||parentid==null)
            {
                return null;
            }
            // Here the parent is left-joined from B01 with no node check, so ParentCod is the
            // parent's b00 whenever that unit exists in B01, and ParentName comes from PartyMana.
            // parentid must match the stored b00 text exactly for rows to return, and results are
            // ordered by inpfrq.
            string sql =
                "select * from (select distinct a.Dmcod as Dmcod,a.DmLevCod as DmLevCod,a.Dmcpt as Dmcpt,a.DmAbr1 as DmAbr1,a.inpfrq,"
                +"IsNull(d.b00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,p.Dmcpt as ParentName,dbo.GetUnitLev(a.dmcod) as [Level],dbo.UnithasChild(r.nodeid,a.dmcod) as hasChild"
                +" from zb02 a inner join b01 b on a.dmcod = b.b00  and b.bjxb0198 = 1 inner join"
                + " zb02_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) left join B01 d"
                + " on c.dmparentcod = d.b00  left join PartyMana as p on d.b00 = p.Dmcod "
                + " inner join B01_Node_R as r on a.Dmcod = r.B00 where r.NodeID = '" + SqlText(nodeid) + "') as UnitCod"
                + " where ParentCod = '" + SqlText(parentid) + "'  "
                + " order by inpfrq";

            return DataSource.ExecuteQuery(sql);
        }

        #region 根据父级单位和同级单位从数据库中选择数据
        /// <summary>
        /// 通过父级单位和授权范围从datatable选择数据
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataRow[] GetByParentFromDataTable(string parentID, System.Data.DataTable dt
            ,string exps)
        {
            // Uses DataTable.Select on the loaded table, which must have dmparentcod, [单位ID] and
            // inpfrq columns. exps is a comma list of quoted ids, such as 'A','B'. Rows with a
            // null [单位ID] pass the id test, and the matches are sorted by inpfrq.
            DataRow[] dataRows = dt.Select("dmparentcod='" + parentID + "' and ([单位ID] in (" + exps + ") or [单位ID] is null)", "inpfrq");
            return dataRows;
        }
        /// <summary>
        /// 通过父级单位和授权范围从datatable选择数据
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataRow[] GetByParentFromDataTableOrgan(string parentID, System.Data.DataTable dt
            , string exps)
        {
            // Applies the same filter and order as the three-argument GetByParentFromDataTable.
            DataRow[] dataRows = dt.Select("dmparentcod='" + parentID + "' and ([单位ID] in (" + exps + ") or [单位ID] is null)", "inpfrq");
            return dataRows;
        }

        /// <summary>
        /// 通过父级单位和授权范围从datatable选择数据
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataRow[] GetByParentFromDataTableOrgan(string parentID, System.Data.DataTable dt)
        {
            // Applies no id restriction; only the parent match and the inpfrq order apply.
            DataRow[] dataRows = dt.Select("dmparentcod='" + parentID + "' ", "inpfrq");
            return dataRows;
        }
        /// <summary>
        /// 通过父级单位和授权范围从datatable选择数据
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataRow[] GetByParentFromDataTable(string parentID, System.Data.DataTable dt)
        {
            // Uses the same parent-only filter as the two-argument GetByParentFromDataTableOrgan.
            DataRow[] dataRows = dt.Select("dmparentcod='" + parentID + "'", "inpfrq");
            return dataRows;
        }
        #endregion

        //验证当前单位或部门与归属结点人员单位或部门是否为同一个结点
        /// <summary>
        /// 验证当前单位或部门与归属结点人员单位或部门是否为同一个结点
        /// </summary>
        /// <param name="type">类型(ORGAN和UNIT)</param>
        /// <param name="id">实有人员单位或部门ID</param>
        /// <returns>实有人员单位或部门若未认领和部门,则返回true。否则与当前结点ID(NODEID)对比，若一致则返回true,若不一致返回false</returns>
        public static bool CheckSameNode(string type, string id)
        {
           //当前剥离单位或部门归属结点生
            string currentNode =HttpContext.Current.Session["NODE_ID"].ToString();
            //单位或部门归属结点
            //取出现有单位或部门所属认领的结点ID
            string actoralNode;
            // type is matched case-insensitively; any value other than UNIT or ORGAN falls through
            // to false.
            if (type.ToUpper() == "UNIT")
            {
                // Convert.ToString turns a null or DBNull scalar into "", so a unit with no
                // B01_Node_R row counts as unclaimed and passes.
                actoralNode = Convert.ToString(DataSource.ExecuteScalar("select nodeid  from  B01_Node_R where B00='" + SqlText(id) + "'"));
                if (actoralNode.Trim().Length == 0)
                {
                    return true;
                }
                else
                {
                    // Only the stored node is trimmed; the session value is compared untrimmed,
                    // ignoring case.
                    if (actoralNode.Trim().ToUpper() == currentNode.ToUpper())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                               
            }
            else if (type.ToUpper() == "ORGAN")
            {
                 // Applies the same rule to organisations through D01_Node_R.
                 actoralNode = Convert.ToString(DataSource.ExecuteScalar("select nodeid  from  D01_Node_R where D00='" + SqlText(id) + "'"));
                 if (actoralNode.Trim().Length == 0)
                 {
                     return true;
                 }
                 else
                 {
                     if (actoralNode.Trim().ToUpper() == currentNode.ToUpper())
                     {
                         return true;
                     }
                     else
                     {
                         return false;
                     }
                 }
              
            }
            // Reached only for an unrecognised type.
            return false;

        }
    }

}
