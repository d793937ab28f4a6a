/*
 * Builds a SQL fragment and a readable description for an expression made of report cells and
 * literal terms. Every request parameter is a comma-separated list, and index i across Ccid, Cgid,
 * Ctid, hidevalue, desc, opra and zuhe describes term i. The first term must be a cell; it
 * supplies the "select @val =" head, the base data join and the where clause keyed on @UID. Each
 * later term adds either a joined cell from another catalog or a literal taken from desc. The
 * result is "description&%&SQL", or "" when any desc entry is empty.
 */
using System;
using System.Data;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data; 

namespace SolraDex.Stat.Web.DingZhi
{
    class dealToJSSAction : SolraDex.ezWeb.Controller.Action
    {

        public dealToJSSAction()
            : base()
        {
        }
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cids = request["Ccid"] == null ? "" : request["Ccid"];
            string gids = request["Cgid"] == null ? "" : request["Cgid"];
            string tids = request["Ctid"] == null ? "" : request["Ctid"];
            string datasids = request["hidevalue"] == null ? "" : request["hidevalue"];
            string descs = request["desc"] == null ? "" : request["desc"];
            string opras = request["opra"] == null ? "" : request["opra"];
            string zuhes = request["zuhe"] == null ? "" : request["zuhe"];
            
            // Split keeps empty entries, so position i lines up across all the arrays. Every list
            // must have at least as many entries as desc, or indexing a shorter one throws.
            string[] datasid = datasids.Split(',');
            string[] cid = cids.Split(',');
            string[] gid = gids.Split(',');
            string[] tid = tids.Split(',');
            string[] desc = descs.Split(',');
            string[] opra = opras.Split(',');
            string[] zuhe = zuhes.Split(',');
            int dcnt = desc.Length;
            string sql = "";
            string sql1 = "";
            string sql2 = "";
            string sqlwhere = "  ";
            // desc entries carry '&' in place of ',' because ',' separates the list, and the comma
            // is restored here.
            string firdesc = (desc[0] == null ? "" : desc[0]).Replace('&', ',');
            string year = "";
            string datasid0 = "";
            string[] datasid2 = datasid0.Split(':');
            string tableId = "";
            string tableRow = "";
            string tableCol = "";
            string zu0 = zuhe[0];
            string szu0 = "";
            // A zuhe entry containing ")" is placed after the value (szu0); any other entry is
            // placed before it (zu0). For example, "(" yields "(d.val" and ")" yields "d.val )".
            if (zu0.IndexOf(")") >= 0)
            {
                szu0 = zu0;
                zu0 = "";
            }
            string xianliang = "值引用为  ：  ";
            
            if (firdesc != "")
            {                
                sql1 = "select name from stat_rptcatalog where cid='" + cid[0].Replace("'", "''") + "'";
                DataTable dt = DataSource.ExecuteQuery(sql1);
                if (dt.Rows.Count > 0)
                {
                    // year collects display text for the description: the catalog name, then the
                    // group (套表) and template (子表) names. Each part is added only when its lookup
                    // returned a row.
                    year = year + dt.Rows[0][0].ToString() + "  ";
                }

                sql1 = "select name from Stat_RptGroups where gid='" + gid[0].Replace("'", "''") + "'";
                dt = DataSource.ExecuteQuery(sql1);
                if (dt.Rows.Count > 0)
                {
                    year = year + "套表："+dt.Rows[0][0].ToString()+"  ";
                }

                sql1 = "select name from Stat_RptTemplates where Tid='" + tid[0].Replace("'", "''") + "'";
                dt = DataSource.ExecuteQuery(sql1);
                if (dt.Rows.Count > 0)
                {
                    year = year + "子表：" + dt.Rows[0][0].ToString() + "  ";
                }

                // hidevalue entries have the form region:row:col. For example, "2:5:3" gives
                // tableId 2, tableRow 5 and tableCol 3. An entry with fewer than three parts
                // throws.
                datasid0 = datasid[0];
                datasid2 = datasid0.Split(':');
                tableId = datasid2[0];
                tableRow = datasid2[1];
                tableCol = datasid2[2];
                year = year + "区域" + tableId + "行" + tableRow + "列" + tableCol;

                // "!=" is rewritten to "<>" in both the description and the SQL.
                xianliang = xianliang + zu0+"["+year + "]" + szu0 + opra[0].Replace("!=","<>");


                

                    sql = " select @val = "+zu0+"d.val "+szu0+"  "+opra[0].Replace("!=","<>")+"    ";                        

                    // The first term's catalog table is alias D, joined to units U. U is
                    // left-joined to stat_rptcompareunit cmpU on lastUid for the same catalog, and
                    // the where clause then keeps only rows whose cmpU.uid equals @UID.
                    sql2 = " from  [Stat_RptData" + cid[0] + "] D  inner join stat_rptUnits U on u.uid=d.uid   left join stat_rptcompareunit cmpU on cmpU.lastUid=u.uid and cmpU.lastCid='" + cid[0] + "'  ";
                   
                    // tableId, tableRow and tableCol are inserted without quotes, so they are
                    // expected to be numeric.
                    sqlwhere = " where 1=1  and d.tid='" + tid[0] + "' and d.relrid=" + tableId + "  and d.rowid=" + tableRow + " and d.colid = " + tableCol + "  and cmpU.uid=@UID  ";
                 
            }
            else
            {
                form.Ctx.Put("result", "");
                return mapping.FindForward("success");
            }
            // Starts at 1 because term 0 was handled above.
            for (int i = 1; i < dcnt; i++)
            {
                datasid0 = "";
                firdesc = desc[i].Replace('&', ',');
                if (firdesc != "")
                {
                    
                    zu0 = zuhe[i];
                    szu0 = "";
                    if (zu0.IndexOf(")") >= 0)
                    {
                        szu0 = zu0;
                        zu0 = "";
                    }
                    datasid0 = datasid[i];
                    // A non-empty hidevalue entry marks a cell reference. An empty one means desc
                    // holds a literal value or expression instead.
                    if (datasid0 != "")
                    {
                        datasid2 = datasid0.Split(':');
                        tableId = datasid2[0];
                        tableRow = datasid2[1];
                        tableCol = datasid2[2];
                        sql1 = "select name from stat_rptcatalog where cid='" + cid[i].Replace("'", "''") + "'";
                        DataTable dt = DataSource.ExecuteQuery(sql1);
                        year = "";
                        if (dt.Rows.Count > 0)
                        {
                            year = year + dt.Rows[0][0].ToString() + "  ";
                        }

                        sql1 = "select name from Stat_RptGroups where gid='" + gid[i].Replace("'", "''") + "'";
                        dt = DataSource.ExecuteQuery(sql1);
                        if (dt.Rows.Count > 0)
                        {
                            year = year + "套表：" + dt.Rows[0][0].ToString() + "  ";
                        }

                        sql1 = "select name from Stat_RptTemplates where Tid='" + tid[i].Replace("'", "''") + "'";
                        dt = DataSource.ExecuteQuery(sql1);
                        if (dt.Rows.Count > 0)
                        {
                            year = year + "子表：" + dt.Rows[0][0].ToString() + "  ";
                        }
                        year = year + "区域" + tableId + "行" + tableRow + "列" + tableCol;
                        xianliang = xianliang + zu0 + "[" + year + "]" + szu0 + opra[i].Replace("!=", "<>");

                        // Each later cell gets aliases suffixed with i (cmpU1, U1, d1 and so on)
                        // so repeated catalogs don't collide. cmpU_i maps the same compare-unit
                        // uid to its unit in catalog cid[i]. d_i is left-joined, so a missing
                        // value gives NULL instead of dropping the row.
                        sql2 = sql2 + " inner join stat_rptcompareunit cmpU" + i.ToString() + " on cmpU" + i.ToString() + ".uid=cmpU.uid and cmpU" + i.ToString() + ".lastCid='" + cid[i] + "' inner join stat_rptUnits U" + i.ToString() + " on u" + i.ToString() + ".uid=cmpU" + i.ToString() + ".lastUid left join [Stat_RptData" + cid[i] + "] d" + i.ToString()
                             + " on d" + i.ToString() + ".Uid = u" + i.ToString() + ".uid "
                             + " and d" + i.ToString() + ".tid = '" + tid[i] + "' "
                             + " and d" + i.ToString() + ".relrid=" + tableId + " and  d" + i.ToString() + ".rowid=" + tableRow + " and d" + i.ToString() + ".colid = " + tableCol + "  and cmpU.uid=@UID  ";
                        

                       sql = sql + zu0+" d"+i.ToString()+".val   "+szu0+"  ";
                       
                    }
                    else
                    {
                        sql = sql + zu0 + firdesc + szu0 + "  ";
                        // For a literal term the operator is appended to the description here. For
                        // a cell term it was appended together with the reference above.
                        xianliang = xianliang + zu0 + firdesc + szu0 + "  ";
                        xianliang = xianliang + opra[i].Replace("!=", "<>") + "    ";
                    }

                    // This operator joins term i to the next term in the SQL, for both cell and
                    // literal terms.
                    sql = sql + opra[i].Replace("!=", "<>") + "    ";
                }
                else
                {
                    // An empty desc anywhere in the list discards everything built so far and
                    // returns "".
                    form.Ctx.Put("result", "");
                    return mapping.FindForward("success");
                }
            }


            if (sql != "")
            {
                // The caller splits on "&%&". Everything before it is the description, and
                // everything after it is select, joins and where in that order.
                sql1 = xianliang + "&%&" + sql + sql2 + sqlwhere;
            }

            form.Ctx.Put("result", sql1);
            return mapping.FindForward("success");
        }
    }

}
