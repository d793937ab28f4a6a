/*
 * Builds the data for a person-selection page. It reads the selected unit, virtual unit and code
 * lists from the request and turns them into quoted SQL lists. Several lookup queries then grow
 * them into full lists of units, virtual units and public-organization codes. The unit list
 * filters a person query that is joined to the login user's person-right subquery, and the bj015,
 * zb09b and zb910 lists can narrow it further. The results and some request values that pass
 * straight through go into form.Ctx, and the action forwards to "success".
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Action that fills the person-selection page. It keeps no state of its own between requests
    /// and works only with request, session and form.Ctx.
    /// </summary>
    public class getPerson4PDAAction : SolraDex.ezWeb.Controller.Action
    {

        public getPerson4PDAAction()
        { 
        
        }

        /// <summary>
        /// The steps run in a fixed order. Exclusion filters and expanded lists are built first,
        /// then merged into selunit and selunitV, and only then are the display lists and the
        /// person query built from them.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string selunit = request ["unitId"] ?? "";
            string selunitV = request ["unitVId"] ?? "";
            string isV = request ["IsV"] ?? "";
            string selgk = request ["gkId"] ?? "";
            string bj015 = request ["bj015"] ?? "";
            string zb09b = request ["zb09b"] ?? "";
            string zb910 = request ["zb910"] ?? "";
            string str_infoSet = request["infoset"] ?? "";
            string jb03Right = request["jb03right"] ?? "";
            string jgSql = request["jgSql"] ?? "";
            string jgJoinSql = request["jgJoinSql"] ?? "";
            string nodeType = request["nodeType"] ?? "";
            string templateType = request["templateType"] ?? "";
            
            // getNewStr drops the last character, so these values are expected to end with a
            // comma, e.g. "3,5," becomes "'3','5'".
            selunit = getNewStr(selunit);
            selunitV = getNewStr(selunitV);
            selgk = getNewStr(selgk);
            bj015 = getNewStr(bj015);
            zb09b = getNewStr(zb09b);
            zb910 = getNewStr(zb910);
            // The value is put in as a derived table joined on a00, so it must be a select that
            // returns an a00 column.
            string nodePersonstr = UserRight.GetPersonRight();
            //人员权限
            string nodeid = UserRight.GetNodeId();   //登陆节点编码
            // Holds raw codes, each followed by a comma and not quoted, until getNewStr quotes it
            // further down.
            string defaultGK = "";  //默认公开机构
            string orgFlagWithPer = "";  //非虚拟机构,包含人员
            string orgFlag = "";  //非虚拟机构
            string orgVFlagWithPer = "";  //虚拟机构,包含人员
            string orgVFlag = "";   //虚拟机构
            string str_fields = "select DISTINCT a01.a00 as a00,a01.a0101 as name ,a02f.a02_a0201 as unitname,a01f.a02_a0215_all as job,a02f.a0201b as b00,a02f.a02_order as orderUnit,a02f.a02_order as personOrder from a01 "
            + " left join a01_function as a01f on a01f.a00 = a01.a00 left join a02_function as a02f on a02f.a00 = a01.a00 inner join (" + nodePersonstr + ") pr on pr.a00= a01.a00 ";
            string filter1 = "";  
            string filter2 = "";  

            string filter6 = "";//虚拟机构，包含人员过滤

            string filter7 = "";//虚拟机构，不包含人员过滤

            // This block must run before the virtual-unit and selgk blocks, because filter1 and
            // filter6 are set here and those blocks read them.
            if (selunit != "")
            {
                filter1 = "and b00 not in (" + selunit + ")";
                filter6 = " and b00v not in (select distinct b00v from B01Virtual_B00 where b00 in (" + selunit + ") )";
                string where2Gk = "";  //公开机构过滤
                if (selgk != "")
                {
                    where2Gk = " and dmcod not in (" + selgk + ")";
                }
                string sql = "select distinct dmcod from b01_jb02_r where b00 in (" + selunit + ")" + where2Gk ;
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        defaultGK = defaultGK + row["dmcod"] + ",";
                    }
                }

                // Collects the virtual units linked to the selected real units, leaving out the
                // ones already chosen.
                if (isV == "1")
                {
                    string where2V = "";//虚拟机构过滤
                    if (selunitV != "")
                    {
                        where2V = " and b00v not in (" + selunitV + ") ";
                    }
                    sql = "select distinct b00v from B01Virtual_B00 where b00 in (" + selunit + ")" + where2V;
                    DataTable dtV = DataSource.ExecuteQuery(sql);
                    if (dtV.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtV.Rows)
                        {
                            orgVFlagWithPer = orgVFlagWithPer + row["b00v"] + ",";
                        }
                        orgVFlagWithPer = getNewStr(orgVFlagWithPer);
                    }
                }
            }

            // filter2 and filter7 leave out real and virtual units already covered by the selected
            // virtual units. Only the selgk block below uses them.
            if (isV == "1" && selunitV != "")
            {
                filter2 = " and b00 not in (select b00 from B01Virtual_B00 where b00v in (" + selunitV + ") )";
                filter7 = " and b00v not in  (" + selunitV + ") ";
                string where3 = "";
                if (selgk != "")
                {
                    where3 =" and jb02dmcod not in ("+selgk+")";
                }
                string sql = "select distinct jb02dmcod from B01Virtual where b00v in (" + selunitV + ") " + where3;
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A code found by both queries is added only once.
                        if (defaultGK.IndexOf(row["jb02dmcod"] + ",") < 0)
                            defaultGK = defaultGK + row["jb02dmcod"] + ",";
                    }
                }

                // Collects the real units that belong to the selected virtual units. filter1
                // leaves out the real units that were already selected.
                sql = "select b00 from B01Virtual_B00 where b00v in (" + selunitV + ") " + filter1;
                DataTable dt1 = DataSource.ExecuteQuery(sql);
                if (dt1.Rows.Count >0)
                {
                    foreach (DataRow row in dt1.Rows)
                    {
                        orgFlag = orgFlag + row["b00"] + ",";
                    }
                    orgFlag = getNewStr(orgFlag);
                }
            }

            // Turns the selected type codes into the real and virtual units of those types for
            // this login node, skipping units that are already covered.
            if(selgk != "")
            {
                //机构类型选人员
                string sql = "select b00 from b01_jb02_r bjr where dmcod in (" + selgk + ") " + filter1 + filter2 +" and nodeid = '"+ nodeid +"'";
                DataTable dt = DataSource.ExecuteQuery(sql);
                if(dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        orgFlagWithPer = orgFlagWithPer + row["b00"] + ",";
                    }
                    orgFlagWithPer = getNewStr(orgFlagWithPer);
                }

                if (isV == "1")
                {
                    sql = "select b00v from B01Virtual where jb02dmcod in (" + selgk + ") " + filter7 + filter6 + " and nodeid = '" + nodeid + "'";
                    DataTable dt1 = DataSource.ExecuteQuery(sql);
                    if (dt1.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt1.Rows)
                        {
                            orgVFlag = orgVFlag + row["b00v"] + ",";
                        }
                        orgVFlag = getNewStr(orgVFlag);
                    }
                }
            }

            string  defaultGkStr = "";
            // Example: selgk "'A'" and defaultGK "B,C," give "'A','B','C'".
            if (getNewStr(defaultGK) != "")
            {
                if (selgk != "")
                {
                    defaultGkStr = selgk + "," + getNewStr(defaultGK);
                }
                else
                {
                    defaultGkStr = getNewStr(defaultGK);
                }
            }
            else
            {
                defaultGkStr = selgk; 
            }

            // Every operand here is already quoted, so AppendList only inserts commas. For
            // example, "'1'" joined with "'2','3'" gives "'1','2','3'".
            selunit = AppendList(AppendList(selunit, orgFlagWithPer), orgFlag);
            selunitV = AppendList(AppendList(selunitV, orgVFlag), orgVFlagWithPer);

            // An empty list becomes "in (NULL)", which is valid SQL that matches no rows, where
            // "in ()" would not be valid.
            string where4 = " where a02f.a0201b in (" + (selunit != "" ? selunit : "NULL") + ")";
            // allunit holds the raw DmCod values in InpFrq order, each followed by a comma and not
            // quoted.
            string sql2 = "select * from zb02 where dmcod in (" + (selunit != "" ? selunit : "NULL") + ") order by InpFrq";
            DataTable dt2 = DataSource.ExecuteQuery(sql2);
            string allunit = "";
            foreach (DataRow row in dt2.Rows)
            {
                allunit = allunit + row["DmCod"] + ",";
            }

            string allunit1 = "";
            if (selunitV != "")
            {
                // Virtual units are listed in pindex order and use the same comma-terminated
                // format as allunit.
                string sql4 = "select distinct b00v,pindex  from B01Virtual where b00v in (" + selunitV + ") order by pindex ";
                DataTable dt4 = DataSource.ExecuteQuery(sql4);
                foreach (DataRow row in dt4.Rows)
                {
                    allunit1 = allunit1 + row["b00v"] + ",";
                }
            }

            if (bj015 != "")
            {
                where4 = where4 + "and a01.BJXA0109 in (" + bj015 + ")";
            }
            if (zb09b != "")
            {
                where4 = where4 + " AND a01f.a02_a0215_dpc_dmcod in (select dmcod from bj074 where  dmcod IN (" + zb09b + ") )   ";
            }
            string left = "";

            // The jb03 join is added only when zb910 is given and jb03right is "1". The where
            // condition then keeps only people with a matching ajr.dmcod for this node.
            if (zb910 != "" && jb03Right == "1")
            {
                left = " left join a01_jb03_r as ajr on a01.a00 = ajr.a00 and ajr.nodeid = '"+nodeid+"'";
                where4 = where4 + " and ajr.dmcod in (" + zb910 + ")";
            }
            string str_orderby = " order by  orderUnit,personOrder";
            str_fields = str_fields + left + where4 + str_orderby;
            // The person query is complete at this point: fields, optional join, filters and
            // ordering.
            DataTable dt3 = DataSource.ExecuteQuery(str_fields);

            string allgk = "";  //机构类型映射表受限
            if (defaultGkStr != "")
            {
                // Unlike allunit, allgk is passed through getNewStr, so the page receives it as a
                // quoted list.
                string gkstr = "select * from jb02 where dmcod in (" + defaultGkStr + ") and nodeid = '"+ nodeid +"'order by InpFrq";
                DataTable dt20 = DataSource.ExecuteQuery(gkstr);
                foreach (DataRow row in dt20.Rows)
                {
                    allgk = allgk + row["Dmcod"] + ",";
                }
                allgk = getNewStr(allgk);
            }
            form.Ctx.Put("jgsql", jgSql);
            form.Ctx.Put("jgjoinsql", jgJoinSql);
            // A new GUID keys a session entry, and only the GUID is passed to the page.
            string sqlid = Guid.NewGuid().ToString();
            HttpContext.Current.Session["SQL_" + sqlid] = "a01.A0111B";
            form.Ctx.Put("sqlid", sqlid);

            form.Ctx.Put("allgk", allgk);
            form.Ctx.Put("allunit", allunit);

            form.Ctx.Put("allunitv", allunit1);
            form.Ctx.Put("persondt", dt3);
            form.Ctx.Put("infoset", str_infoSet);
            form.Ctx.Put("nodeType", nodeType);
            form.Ctx.Put("templateType", templateType);
            return mapping.FindForward("success");
        }


        /// <summary>
        /// Removes the final character, doubles single quotes, then quotes each comma-separated
        /// item, e.g. "x,y," becomes "'x','y'". An empty string returns "".
        /// </summary>
        public string getNewStr(string str)
        {
            if (str != "")
            {
                string str1 = str.Substring(0, str.Length - 1).Replace("'", "''");
                str1 = "'" + str1.Replace(",", "','") + "'";
                return str1;
            }
            else
            {
                return "";
            }
        }

        //合并两个带引号的编码列表
        private string AppendList(string list, string items)
        {
            // If either side is empty there is no separator, so no stray comma appears, e.g. ""
            // plus "'2'" gives "'2'".
            if (list == "" || items == "")
            {
                return list + items;
            }
            return list + "," + items;
        }
    }
}
