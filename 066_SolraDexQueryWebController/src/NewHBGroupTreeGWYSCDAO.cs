/*
 * Supplies one level at a time of a second tree built from the HBGBUNIT table, using the same item
 * class as the organisation tree. GetSubNode is the only public entry. Root loads BTYPE '0' units
 * of the node that the current session user reaches through a role. GK and DW both load BTYPE '1'
 * units whose ParentID is the code sent, taken from GuiKou or DwDmCode respectively. Every item
 * stores its own b00 in both GuiKou and DmCod, so either can be sent back to expand it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.Query.Data;
using System.Data;

namespace SolraDex.Query.Web.Controller
{
    public class NewHBGroupTreeGWYSCDAO
    {
        /// <summary>
        /// Same quoting rule as the organisation tree class: single quotes are doubled and null
        /// becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        public IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode)
        {
            IList list = new System.Collections.ArrayList();
            // An empty nodetype is treated as Root; any other unlisted value returns the empty
            // list.
            switch (nodetype)
            {
                case "Root":
                case "":
                    list = GetGKRoot( nodeid,groupid);
                    break;
                case "GK":
                    list = GetGKDW(GuiKou, nodeid, groupid);
                    break;
                case "DW":
                    list = GetGKDW(DwDmCode, nodeid, groupid);
                    break;
            }
            return list;
        }

     private IList GetGKRoot( string nodeid,string groupid)
        {
            // Concatenating with an empty string turns a missing session value into "", so the
            // query then filters on an empty USER_ID instead of failing here.
            string user_ID = System.Web.HttpContext.Current.Session["USER_ID"] + "" ?? "";
            IList list = new System.Collections.ArrayList();
            // Units must have BTYPE '0' and be linked through HBGBUNIT_role to a role that
            // BAP_USER_ROLE grants the user. The database function IsExistChildOfHBGBUNIT supplies
            // haschild. Both queries in this class select the same column aliases, so their
            // mapping loops differ only in NodeType.
            string sql = "SELECT b00 AS dmcod,bname AS dmcpt,'' AS dmlevcod,btype AS inpabr,porder AS inpfrq,\r\n                dbo.IsExistChildOfHBGBUNIT(B00) as haschild FROM HBGBUNIT\r\n                inner join HBGBUNIT_role on HBGBUNIT_role.uid=HBGBUNIT.b00\r\n                INNER JOIN dbo.BAP_USER_ROLE ON HBGBUNIT_role.role_id=BAP_USER_ROLE.role_id\r\n                WHERE NodeID='{0}' AND BTYPE='0' and USER_ID ='{1}' ORDER BY inpfrq";
            sql = string.Format(sql, EscapeSql(nodeid), EscapeSql(user_ID));
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    nodeinfo.NodeType = "GK";
                    nodeinfo.Group = groupid;
                    nodeinfo.Node = nodeid;
                    // TreeJb02Type is always "1" for items of this tree, replacing the class
                    // default "0".
                    nodeinfo.TreeJb02Type = "1";

                    nodeinfo.GuiKou = dr["dmcod"] + "";
                    nodeinfo.DmCpt = dr["dmcpt"] + "";
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["dmcod"] + "";
                    nodeinfo.DmLevCod = dr["dmlevcod"] + "";
                    nodeinfo.InpAbr = dr["InpAbr"] + "";
                    nodeinfo.InpFrq = dr["inpFrq"] + "";
                    nodeinfo.titlevalue = nodeinfo.DmCpt;
                    nodeinfo.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(nodeinfo);
                }
            }
            return list;
        }

        private IList GetGKDW(string dmcod, string nodeid,string groupid)
        {
            IList list = new System.Collections.ArrayList();
            // Children are units of the same node with BTYPE '1' whose ParentID equals dmcod; no
            // role filter applies at this level.
            string sql = "SELECT b00 AS dmcod,bname AS dmcpt,'' AS dmlevcod,btype AS inpabr,porder AS inpfrq,\r\n                dbo.IsExistChildOfHBGBUNIT(B00) as haschild FROM HBGBUNIT \r\n                WHERE NodeID='{0}' AND ParentID='{1}' AND BTYPE='1' ORDER BY inpfrq";
            sql = string.Format(sql, EscapeSql(nodeid), EscapeSql(dmcod), groupid);
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    nodeinfo.NodeType = "DW";
                    nodeinfo.Group = groupid;
                    nodeinfo.Node = nodeid;
                    nodeinfo.TreeJb02Type = "1";

                    nodeinfo.GuiKou = dr["dmcod"] + "";
                    nodeinfo.DmCpt = dr["dmcpt"] + "";
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["dmcod"] + "";
                    nodeinfo.DmLevCod = dr["dmlevcod"] + "";
                    nodeinfo.InpAbr = dr["InpAbr"] + "";
                    nodeinfo.InpFrq = dr["inpFrq"] + "";
                    nodeinfo.titlevalue = nodeinfo.DmCpt;
                    nodeinfo.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(nodeinfo);
                }
            }
            return list;
        }
    }
}
