/*
 * Supplies rows for a unit-picker dialog, shaped like code-dictionary entries (dmcod, dmcpt,
 * titlevalue, haschild). A non-empty selectCod searches names and short names and goes to the
 * "result" forward. An empty B00 returns only the root unit named by RootB00 in s_constant, and
 * any other B00 returns that unit's direct children.
 */
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.SessionState;
using NVelocity;
using NVelocity.Runtime;
using NVelocity.Texen;
using NVelocity.App;
using System.Data.OleDb;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Web.ZZBLDGB
{
    public class showDWzDialogAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string B00 = request["B00"] ?? "";
            string sql = "", fowardString = "success";
            string selectCod = request["selectCod"] ?? "";//搜索机构名称
            if (selectCod != "")
            {
                // The search term is escaped and matched anywhere in B0101 or B0104; matches come
                // back as a flat list with haschild left empty.
                sql = @"select b01.B00 AS dmcod,b01.B0104 AS dmcpt,b01.B0101 AS titlevalue,'' AS guikou,
                        '' AS dmlevcod,b01.B0104 AS InpAbr,B01.B01_Order AS Inpfrq,
                        '' as haschild,b01.b0131 from b01
                        where b0101 like '%{0}%'  or B0104 like '%{0}%' 
                        ORDER BY Inpfrq;";
                sql = string.Format(sql, MySqlHelper.EscapeString(selectCod));
                fowardString = "result";
            }
            else
            {
                if (B00 == "")
                {
                    // 初始化，只显示集团领导的单位信息
                    string hqB00 = string.Concat(DataSource.ExecuteScalar("SELECT cvalue FROM s_constant where cname='RootB00';"));
                    // haschild is fixed at '1' for the root so it shows as expandable; the
                    // self-join does no counting in this branch.
                    sql = @"select b01.B00 AS dmcod
                                ,b01.B0104 AS dmcpt
                                ,b01.B0101 AS titlevalue
                                ,'' AS guikou
                                ,'' AS dmlevcod
                                ,b01.B0104 AS InpAbr
                                ,B01.B01_Order AS Inpfrq
                                ,'1'    as haschild 
                                ,b01.b0131
                        from b01
                            left join b01 as b012 on b012.B0144B=b01.B00
                        where b01.b00='{0}'
                        GROUP BY b01.B00
                        ORDER BY Inpfrq;";
                    sql = string.Format(sql, hqB00);
                }
                else
                {
                    // haschild counts the grandchildren found through the self-join, so 0 marks a
                    // leaf; rows are ordered by B01_Order.
                    sql = @"select b01.B00 AS dmcod,b01.B0104 AS dmcpt,b01.B0101 AS titlevalue,'' AS guikou,
                        '' AS dmlevcod,b01.B0104 AS InpAbr,B01.B01_Order AS Inpfrq,
                        count(b012.B00)   as haschild,b01.b0131 from b01
                        left join b01 as b012 on b012.B0144B=b01.B00
                        where IFNULL(b01.B0144B,'') = '{0}' 
                        GROUP BY b01.B00
                        ORDER BY Inpfrq;";
                    sql = string.Format(sql, MySqlHelper.EscapeString(B00));
                }
            }
            // Every branch ends in this same query call; only the forward name differs.
            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("data", dt);
            return mapping.FindForward(fowardString);
        }
    }
}
