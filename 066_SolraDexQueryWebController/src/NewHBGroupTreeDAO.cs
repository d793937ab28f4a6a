/*
 * Builds the node lists for one level of a unit tree read from HBGBUNIT. For root requests,
 * GetSubNode returns the BTYPE '0' units of the given node that the session user reaches through
 * role assignments. For GK or DW requests it returns the BTYPE '1' units whose ParentID is the
 * clicked code. Both loaders fill NewOrgTree the same way, take haschild from the database
 * function IsExistChildOfHBGBUNIT, and double single quotes in the values formatted into the SQL.
 */
using System;
using System.Collections;
using System.Data;


namespace SolraDex.Query.Web.Controller
{
    public class NewHBGroupTreeDAO
    {

        /// <summary>
        /// GK passes the GuiKou code and DW passes DwDmCode, both to GetGKDW; any other type
        /// returns an empty list.
        /// </summary>
        public IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode)
        {
            System.Collections.IList nodes = new System.Collections.ArrayList();
            switch (nodetype)
            {
                case "Root":
                case "":
                    nodes = GetGKRoot(nodeid, groupid);
                    break;
                case "GK":
                    nodes = GetGKDW(GuiKou, nodeid, groupid);
                    break;
                case "DW":
                    nodes = GetGKDW(DwDmCode, nodeid, groupid);
                    break;

            }
            return nodes;
        }

        private System.Collections.IList GetGKRoot(string nodeid, string groupid)
        {
            // When the session has no USER_ID entry, the ?? turns it into an empty string instead
            // of calling ToString on null.
            string user_id = (System.Web.HttpContext.Current.Session["USER_ID"] ?? "").ToString();
            IList nodes = new System.Collections.ArrayList();

            string strSql = @"SELECT b00 AS dmcod,bname AS dmcpt,'' AS dmlevcod,btype AS inpabr,porder AS inpfrq,
                dbo.IsExistChildOfHBGBUNIT(B00) as haschild FROM HBGBUNIT
                inner join HBGBUNIT_role on HBGBUNIT_role.uid=HBGBUNIT.b00
                INNER JOIN  dbo.BAP_USER_ROLE ON HBGBUNIT_role.role_id=BAP_USER_ROLE.role_id
                WHERE NodeID='{0}' AND BTYPE='0' and USER_ID ='{1}' ORDER BY inpfrq";
            strSql = string.Format(strSql, EscapeSqlValue(nodeid), EscapeSqlValue(user_id));
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    t.NodeType = "GK";
                    t.Group = groupid;
                    t.Node = nodeid;
                    t.TreeJb02Type = "1";
                    // GuiKou and DmCod both hold the unit code, TreeJb02Type is fixed at "1", and
                    // titlevalue copies the cleaned caption.
                    t.GuiKou = dr["dmcod"].ToString();
                    t.DmCpt = dr["dmcpt"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["dmcod"].ToString();
                    t.DmLevCod = dr["dmlevcod"].ToString();
                    t.InpAbr = dr["InpAbr"].ToString();
                    t.InpFrq = dr["inpFrq"].ToString();
                    t.titlevalue = t.DmCpt;
                    t.HasChildren = (dr["haschild"].ToString() == "0" ? false : true);
                    nodes.Add(t);
                }
            }

            return nodes;
        }

        /// <param name="nodeid">保健对象的nodeid</param>
        private System.Collections.IList GetGKDW(string dmcod, string nodeid, string groupid)
        {
            IList nodes = new System.Collections.ArrayList();

            string strSql = @"SELECT b00 AS dmcod,bname AS dmcpt,'' AS dmlevcod,btype AS inpabr,porder AS inpfrq,
                dbo.IsExistChildOfHBGBUNIT(B00) as haschild FROM HBGBUNIT 
                WHERE ParentID='{0}' AND BTYPE='1' ORDER BY inpfrq";
            // nodeid and groupid are not part of this query; they are only copied onto each node.
            strSql = string.Format(strSql, EscapeSqlValue(dmcod));
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    t.NodeType = "DW";
                    t.Group = groupid;
                    t.Node = nodeid;
                    t.TreeJb02Type = "1";
                    t.GuiKou = dr["dmcod"].ToString();
                    t.DmCpt = dr["dmcpt"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["dmcod"].ToString();
                    t.DmLevCod = dr["dmlevcod"].ToString();
                    t.InpAbr = dr["InpAbr"].ToString();
                    t.InpFrq = dr["inpFrq"].ToString();
                    t.titlevalue = t.DmCpt;
                    t.HasChildren = (dr["haschild"].ToString() == "0" ? false : true);
                    nodes.Add(t);
                }
            }

            return nodes;
        }

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
