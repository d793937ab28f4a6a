/*
 * Lists the units that belong to one guikou entry and reports whether their stored order differs
 * from the order the page already holds. The guikou table comes from GKCode, with JB04 as the
 * default; JB05 switches to the BJXB0131 and BJXB0133 columns of b01. Rows are read in the order
 * of the order column and turned into a display string, and their order values are compared with
 * newfrq from the request.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 获取归口信息
    /// </summary>
    public class GetGuikouInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string type = request["type"] ?? "";
            string guikouid = (request["guikouid"] ?? "").Replace("'", "''");
            string tbl = request["GKCode"] ?? "";
            string newfrq = request["newfrq"] ?? "";
            string inpfrq = "bjxb0121";
            string inpfrqfield = "BJXB0123";
            if (tbl == "")
                tbl = "JB04";
            //inpfrqfield重新赋值为zb格式下的  BJXB0123
            if (tbl == "JB05")
            {
                // Each table has its own pair of b01 columns: one holds the guikou code and the
                // other holds the order value.
                inpfrq = "BJXB0131";
                inpfrqfield = "BJXB0133";
            }
            string sqlstr = "";
            if (type == "Unit")
            {
                // For Unit, guikouid is a unit, and the query takes its children in zb02_hiber at
                // levels 0 or 1 that share its guikou code.
                sqlstr = "SELECT  b.dmcpt AS guikou ,a."+ inpfrq + ",a.b00 ,a.b0101 ,a." + inpfrqfield + " AS inpfrq " +
                    "FROM    b01 a " +
                    " LEFT JOIN "+ QuoteName(tbl) + " b ON a."+ inpfrq + " = b.Dmcod " +
                    "LEFT JOIN zb02_hiber h ON h.dmcod = a.b00  " +
                    "INNER JOIN b01 c ON c.B00 = h.DmParentCod   " +
                    " LEFT JOIN ("+
                    "    SELECT dmparentcod,p."+ inpfrq + ",COUNT(dmcod) ct FROM zb02_hiber z   " +
                    " INNER JOIN b01 p ON p.b00=z.DmParentCod"+
                    "   INNER JOIN b01 c ON c.b00=z.dmcod"+
                    "  WHERE  (dmparentlev = 0 OR dmparentlev = 1  ) AND c."+ inpfrq + "=p." + inpfrq + @" GROUP BY dmparentcod,p." + inpfrq + @"  
		) t ON t.dmparentcod=a.b00 AND t." + inpfrq + "=a." + inpfrq + @"  WHERE   h.DmParentCod = '" + guikouid + @"'  AND ( dmparentlev = 0 OR dmparentlev = 1) AND a." + inpfrq + " = c." + inpfrq + @"   AND a." + inpfrq + " = c."+ inpfrq;
                // Units without an order value sort as '999', after the numbered ones.
                sqlstr += " ORDER BY ISNULL(a." + inpfrqfield + ", '999') ";
            }
            else //Unit以外
            {
                // Otherwise guikouid is a guikou code. The query takes units with that code whose
                // zb02_hiber parent is not itself in the same guikou, so only the top units of the
                // group appear.
                sqlstr = "select  b.dmcpt as guikou," +
                    "b00,b0101," + inpfrqfield + @" as inpfrq from b01 a  left JOIN "+QuoteName(tbl) 
                    +" b ON a."+ inpfrq + @"=b.Dmcod left join zb02_hiber h on h.dmcod=a.b00 where "+
                    "" + inpfrq + @" ='" + guikouid + @"'  and (dmparentlev=0 or dmparentlev=1)"+
                    " and dmparentcod not in (select b00 from b01 where "+ inpfrq + @" ='" + guikouid + @"')"+
                    "  ORDER BY isnull(" + inpfrqfield + ",'999') ";
            }

            DataTable dt = DataSource.ExecuteQuery(sqlstr);

            string oldstr = "";
            string frqinfo = "";
            string oldb00 = "";
            int paiXu = 1;
            foreach (DataRow dr in dt.Rows)
            {
                // The joins can repeat a unit on adjacent rows, so only the first row of each run
                // is kept.
                if (oldb00 == dr["b00"].ToString())
                { continue; }
                // Each unit adds ';B00,<id>|porder,<n>|B0101,<name>', where n counts 1, 2, 3 in
                // query order.
                oldstr = oldstr + ";" + "B00" + "," + dr["b00"].ToString() 
                    + "|" +"porder"+ "," + paiXu.ToString() 
                + "|" +"B0101"+ "," + dr["b0101"].ToString();
                paiXu++;
                frqinfo = frqinfo + "," + dr["inpfrq"].ToString();
                oldb00 = dr["b00"].ToString();
            }
            // Both lists start with a comma that is cut off: rows with order values 1 and 2 give
            // ',1,2', which becomes '1,2'. The request's newfrq is trimmed the same way.
            if (frqinfo.Length > 1) frqinfo = frqinfo.Substring(1, frqinfo.Length - 1);
            if (newfrq.Length > 1) newfrq = newfrq.Substring(1, newfrq.Length - 1);


            // Equal lists mean the order is unchanged, so isok is false and no oldstr is sent.
            if (newfrq == frqinfo)
            {
                form.Ctx.Put("isok", false);
            }
            else
            {
                form.Ctx.Put("isok", true);
                form.Ctx.Put("oldstr", oldstr);    //局部更新，显示从后台获取的局部的信息
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 将表名用方括号括起，用于拼接SQL语句
        /// </summary>
        private static string QuoteName(string name)
        {
            // Closing brackets are doubled so the table name stays one bracketed identifier.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    }
}
