/*
 * Builds tree levels of HBGBUNIT rows as NewOrgTree lists. The top level holds BTYPE '0' units of
 * a node that the session user can reach through a role. Each deeper level holds BTYPE '1' units
 * whose ParentID is the code being expanded. GetSubNode picks one of the two queries by node type,
 * and both ask dbo.IsExistChildOfHBGBUNIT whether a unit has children.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 组织结构树操作类
    /// </summary>
    public class NewHBGroupTreeDAO
    {
        /// <summary>
        /// 获取下级节点
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        public System.Collections.IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode)
        {
            System.Collections.IList list = new System.Collections.ArrayList();
            // "Root" or "" lists the top level; "GK" expands by GuiKou and "DW" by DwDmCode. Both
            // builders set GuiKou and DmCod to the same unit code, so either key finds the same
            // children. Other types return an empty list.
            switch (nodetype)
            {
                case "Root":
                case "":
                    list = GetGKRoot(nodeid, groupid);
                    break;
                case "GK":
                    list = GetGKDW(GuiKou, nodeid, groupid);
                    break;
                case "DW":
                    list = GetGKDW(DwDmCode, nodeid, groupid);
                    break;
                default:
                    break;
            }
            return list;
        }

        /// <summary>
        /// 获取归口
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private System.Collections.IList GetGKRoot(string nodeid, string groupid)
        {
            // The user id comes from the session entry USER_ID; it limits top-level units to those
            // linked through HBGBUNIT_role to a role the user holds in BAP_USER_ROLE.
            string uid = System.Web.HttpContext.Current.Session["USER_ID"].ToString() ?? "";
            System.Collections.IList nodelist = new System.Collections.ArrayList();
            string sql = @"SELECT b00 AS dmcod,bname AS dmcpt,'' AS dmlevcod,btype AS inpabr,porder AS inpfrq,
                dbo.IsExistChildOfHBGBUNIT(B00) as haschild FROM HBGBUNIT
                inner join HBGBUNIT_role on HBGBUNIT_role.uid=HBGBUNIT.b00
                INNER JOIN dbo.BAP_USER_ROLE ON HBGBUNIT_role.role_id=BAP_USER_ROLE.role_id
                WHERE NodeID='{0}' AND BTYPE='0' and USER_ID ='{1}' ORDER BY inpfrq";
            // Both values are escaped before being placed inside the quoted {0} and {1} literals.
            sql = string.Format(sql, EscapeSql(nodeid), EscapeSql(uid));
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree nt = new NewOrgTree();
                    nt.NodeType = "GK";//node节点
                    nt.Group = groupid;
                    nt.Node = nodeid;
                    // Every node built here gets TreeJb02Type "1" and an empty DmLevCod from the
                    // '' column, and GuiKou equals the unit's own code.
                    nt.TreeJb02Type = "1";
                    nt.GuiKou = string.Concat(dr["dmcod"]);
                    nt.DmCpt = string.Concat(dr["dmcpt"]);
                    nt.DmCpt = nt.DmCpt.Replace("\r\n", "");
                    nt.DmCod = string.Concat(dr["dmcod"]);
                    nt.DmLevCod = string.Concat(dr["dmlevcod"]);
                    nt.InpAbr = string.Concat(dr["InpAbr"]);
                    nt.InpFrq = string.Concat(dr["inpFrq"]);
                    nt.titlevalue = nt.DmCpt;
                    // A haschild value of "0" means no children; any other text, including the
                    // empty string from a null result, counts as true.
                    nt.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    nodelist.Add(nt);
                }
            }

            return nodelist;
        }

        /// <summary>
        /// 获取对应的归口下单位
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        private System.Collections.IList GetGKDW(string dmcod, string nodeid, string groupid)
        {
            System.Collections.IList nodelist = new System.Collections.ArrayList();
            // Children are the BTYPE '1' units of the same node whose ParentID equals dmcod,
            // ordered by porder; no role filter applies at this level.
            string sql = @"SELECT b00 AS dmcod,bname AS dmcpt,'' AS dmlevcod,btype AS inpabr,porder AS inpfrq,
                dbo.IsExistChildOfHBGBUNIT(B00) as haschild FROM HBGBUNIT 
                WHERE NodeID='{0}' AND ParentID='{1}' AND BTYPE='1' ORDER BY inpfrq";
            sql = string.Format(sql, EscapeSql(nodeid), EscapeSql(dmcod), groupid);
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree nt = new NewOrgTree();
                    nt.NodeType = "DW";
                    nt.Group = groupid;
                    nt.Node = nodeid;
                    nt.TreeJb02Type = "1";
                    nt.GuiKou = string.Concat(dr["dmcod"]);
                    nt.DmCpt = string.Concat(dr["dmcpt"]);
                    nt.DmCpt = nt.DmCpt.Replace("\r\n", "");
                    nt.DmCod = string.Concat(dr["dmcod"]);
                    nt.DmLevCod = string.Concat(dr["dmlevcod"]);
                    nt.InpAbr = string.Concat(dr["InpAbr"]);
                    nt.InpFrq = string.Concat(dr["inpFrq"]);
                    nt.titlevalue = nt.DmCpt;
                    nt.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    nodelist.Add(nt);
                }
            }
            return nodelist;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null becomes "" and each single quote is doubled.
            return (value ?? "").Replace("'", "''");
        }
    }
}
