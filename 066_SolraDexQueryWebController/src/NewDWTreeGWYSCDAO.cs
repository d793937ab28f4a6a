/*
 * Builds the child list for one tree node of a unit tree, returning NewOrgTreeGWYSC objects in an
 * ArrayList. GetSubNode picks GetRoot or GetDW by node type. Each of those builds one SQL
 * statement from three parts: the user's unit-right subquery (UserRightGWYSC.GetUnitRight for the
 * node), the child-count subquery from GetStrDWChildren, and quoted parameters. It runs the
 * statement through DataSource.ExecuteQuery and maps every row to a node tagged "DW". Both queries
 * select the same column aliases, so the row-mapping code and the subquery's fdmcod/subdwcount
 * columns must stay in step.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：组织树单位数采(非ballast的树相关操作)
    /// 
    /// 在Ballast树的基础上修改
    /// Ballast树的方法就是一个
    /// GetSubNode
    /// </summary>
    public class NewDWTreeGWYSCDAO
    {
        public NewDWTreeGWYSCDAO()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Neil becomes O''Neil. Null stays null and concatenates as empty text, giving ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 获取组织树子节点_通用方法 GetSubNode
        /// <summary>
        /// Dispatches on NodeType. "Root" or "" loads the top level and "DW" loads the children of
        /// DwDmCode. Any other value, null included, returns an empty list, never null.
        /// </summary>
        public IList GetSubNode(string NodeType,string DwDmCode , string nodeid, string groupid)
        {

            IList al = new ArrayList();
            switch (NodeType)
            {
                case "Root":
                case "":
                    al = GetRoot(nodeid, groupid);
                    break;
                case "DW":
                    al = GetDW(DwDmCode, nodeid, groupid);
                    break;
            }
            return al;
        } 
        #endregion

        #region 获取组织树的根节点数据源
        private IList GetRoot(string nodeid, string groupid)
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            string subdw = GetStrDWChildren(nodeid);
            IList al = new ArrayList();
            // A unit is top level when it meets three conditions: it is in the right set, it is
            // linked to nodeid in b01_node_r, and its zb02_hiber row with the smallest dmparentlev
            // points to a parent outside the right set. strRol is used both as a joined table with
            // a b00 column and inside NOT IN, so it must yield that single column. Rows are
            // ordered by zb02.inpfrq.
            string Sql = "select distinct b01.b00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                        " from b01 inner join zb02 on b01.b00=zb02.dmcod " +
                        "inner join zb02_hiber s on b01.b00=s.dmcod " +
                        "inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='"+EscapeSql(nodeid)+"' " +
                        "inner join (select distinct self.dmcod from zb02_hiber self " +
                        " inner join ( " + strRol + " ) as ur on ur.b00=self.dmcod inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t on t.dmcod=self.dmcod and t.lev=self.dmparentlev " +
                        " where self.dmparentcod not in ( " + strRol  + " ) ) as rightnofather on b01.b00 = rightnofather.dmcod " +
                        " left join (" + subdw + ") as ct on ct.fdmcod=b01.b00 order by zb02.inpfrq "
                        ;

            DataTable dt = DataSource.ExecuteQuery(Sql);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "0";
                    // Concatenating with "" turns a DBNull column into an empty string instead of
                    // throwing.
                    node.GuiKou = "" + datarow["guikou"];

                    // dmAbr1 becomes the label and the full zb02.dmcpt goes to titlevalue. Only
                    // "\r\n" pairs are removed, so a lone "\n" stays in the text.
                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    node.DmParentLev ="" +datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq = "" + datarow["inpFrq"];

                    node.titlevalue = "" + datarow["titlevalue"];
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    // haschild is 0 when the left-joined count is missing or zero and 1 otherwise.
                    // For example, a unit with three permitted direct children has subdwcount 3,
                    // so haschild is 1 and HasChildren is true.
                    node.HasChildren = !("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        } 
        #endregion

        #region 获取组织树的单位数据对象列表
        /// <summary>
        /// 获取单位的数据源
        /// </summary>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        private IList GetDW( string DwDmCode, string nodeid, string groupid)
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            string subdw = GetStrDWChildren(nodeid);
            IList al = new ArrayList();
            // The children of DwDmCode are the units whose zb02_hiber row has dmparentlev 1 and
            // dmparentcod equal to DwDmCode, limited to the right set and to units linked to
            // nodeid. Each child is tagged "DW", the type GetSubNode maps back to this method.
            string Sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                        " FROM B01 inner join zb02_hiber s on b01.b00=s.dmcod " +
                        "inner join zb02 on b01.b00=zb02.dmcod " + 
                        "inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='"+EscapeSql(nodeid)+"'"+
                        "inner join ( " + strRol + " ) as ur on ur.b00=b01.b00 " +
                        "left join ("+subdw+") as ct on ct.fdmcod=b01.b00 where s.dmparentlev=1 and s.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.inpfrq"
                        ;

            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "DW";
                    node.Group = groupid;
                    node.Node = nodeid;
                    node.TreeJb02Type = "0";
                    node.GuiKou = "" + datarow["guikou"];

                    node.DmCpt = "" + datarow["dmcpt"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["dmcod"];
                    node.DmParentLev = "" + datarow["dmlevcod"];
                    node.InpAbr = "" + datarow["InpAbr"];
                    node.InpFrq = "" + datarow["inpFrq"];

                    node.titlevalue = "" + datarow["titlevalue"];
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren =!("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        }
        #endregion
        /// <summary>
        /// Builds, without running it, a subquery that gives each parent code (fdmcod) its number
        /// of permitted direct children (dmparentlev 1), counting only pairs where both parent and
        /// child are linked to nodeid. Parents with no such child are absent, which is why callers
        /// left join it and wrap the count in isnull.
        /// </summary>
        private string GetStrDWChildren(string nodeid)
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight(nodeid);
            string subdw = "select s.dmparentcod as fdmcod,count(*) as subdwcount FROM b01 " +
                        "inner join (" + strRol + ") as ur on ur.b00=b01.b00 "+
                        " inner join zb02 on zb02.dmcod=b01.b00 "+
                        "inner join zb02_hiber s on b01.b00=s.dmcod " +
                        "inner join b01_node_r br on br.b00=s.dmparentcod "+
                        "inner join b01_node_r cbr on cbr.b00=s.dmcod "+
                        " where "+
                        " s.dmparentlev=1 and br.Nodeid='"+EscapeSql(nodeid)+"' and cbr.nodeid='"+EscapeSql(nodeid)+"' group by s.dmparentcod ";
            return subdw;
        }
    }
}
