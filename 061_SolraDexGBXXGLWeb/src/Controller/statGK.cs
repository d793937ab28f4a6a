/*
 * Builds the column list for a statistics page grouped by JB02 category. It reads the current
 * node's type and selects the node's JB02 codes that lie inside the user's JB02-right subquery and
 * appear in B01_jb02_R. These become JB02 entries with DMCPTn labels plus a packed, URL-encoded
 * name/code string. For some node setups five codes are dropped and a trailing "其他" entry is
 * added, and a node constant supplies the gbsf caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class statGK : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string statname = request["statname"] ?? "";
            #region 参数
            string right = UserRight.GetPersonRight();
            string tempRight = UserRight.GetJB02Right();//优化添加
            string nodeid = UserRight.GetNodeId();
            string sysID = UserRight.GetSysID();
            string cnd = "";
           // Appending "" turns a null scalar into an empty string, so a node with no
           // Z_Node_ZENVEREX_R row falls to the last branch.
           string t=   DataSource.ExecuteScalar("SELECT nodetype FROM Z_Node_ZENVEREX_R znzr WHERE nodeid ='"+nodeid+"'")+"";
           // Node type "1", or sysID 1025 with node type "0", uses the query that leaves out codes
           // 30, zw, zz, 10 and 40; only these two cases get the extra entry below.
           if (t == "1")
           {
                 cnd = "select distinct * from jb02 inner join ( " + tempRight + " ) as gui on jb02.dmcod=gui.dmcod inner join (select distinct dmcod from B01_jb02_R ) as bjn on bjn.dmcod=jb02.dmcod " +
                   "where jb02.nodeid='" + nodeid + "' and jb02.dmcod not in ('30','zw','zz','10','40') order by jb02.InpFrq";
           }
           else {
                if (sysID == "1025" && t == "0") {
                  cnd = "select distinct * from jb02 inner join ( " + tempRight + " ) as gui on jb02.dmcod=gui.dmcod inner join (select distinct dmcod from B01_jb02_R ) as bjn on bjn.dmcod=jb02.dmcod " +
                  "where jb02.nodeid='" + nodeid + "' and jb02.dmcod not in ('30','zw','zz','10','40') order by jb02.InpFrq";
                }else{
                // Every other case lists all of the node's permitted codes that are used in
                // B01_jb02_R.
                cnd = "select distinct * from jb02 inner join ( " + tempRight + " ) as gui on jb02.dmcod=gui.dmcod inner join (select distinct dmcod from B01_jb02_R ) as bjn on bjn.dmcod=jb02.dmcod " +
                  "where jb02.nodeid='"+nodeid+"'  order by jb02.InpFrq";
                 }
           }
           //设置共性统计的起点  20100601 添加
            string zkfl = "SELECT top 1 cr.CVALUE,jb03.dmcpt FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.[ID] inner join jb03 on jb03.dmcod = cr.cvalue WHERE (cr.NODEID = '" + nodeid + "') and (jb03.nodeid = '" + nodeid + "')  AND (c.SYSTEMID = '1011') and (c.[ID]='763AF4F4-24A4-4C83-93E1-E78D8FF93585') ";        
            DataTable dtgKZT = DataSource.ExecuteQuery(cnd);
            string tempDmCods = "";
            string tempDmCpts = "";
            IList<JB02> Dmcpts = new List<JB02>();
            int i = 1;
            string TRName = "DMCPT";//    ////必须和模版中一致
            int RowCount = 0;
            if (dtgKZT.Rows.Count > 0)
            {
                // RowCount counts only queried rows, so with the extra entry Dmcpts holds RowCount
                // + 1 items.
                RowCount = dtgKZT.Rows.Count; 
                foreach (DataRow dr in dtgKZT.Rows)//表结构的名称和对象属性名称一致
                {
                    JB02 jb02 = new JB02();
                    jb02.Dmcod = Convert.ToString(dr["Dmcod"]);
                    jb02.DmCpt = Convert.ToString(dr["dmcpt"]);
                    Dmcpts.Add(jb02);
                    tempDmCods = tempDmCods == "" ? ("'" + Convert.ToString(dr["Dmcod"]) + "'") : (tempDmCods + "," + ("'" + Convert.ToString(dr["Dmcod"]) + "'"));//各用弄排序名
                    tempDmCpts = tempDmCpts + (Convert.ToString(dr["dmcpt"]) + "|");//各用弄排序统称
                    // Labels run DMCPT1, DMCPT2 and so on in InpFrq order.
                    jb02.InpAbr = TRName + i;////必须和模版中一致
                    i++;
                }
                // The extra entry is added only when the query returned at least one row. It takes
                // the next label (DMCPT3 after two rows) and carries an empty code, written as ''
                // in the code list.
                if ((t == "1")||( sysID=="1025" && t=="0"))
                {
                    JB02 obj = new JB02();//手动加 其他
                    obj.Dmcod = Convert.ToString("");
                    obj.DmCpt = Convert.ToString("其他");
                    obj.InpAbr = TRName + i;////必须和模版中一致
                    Dmcpts.Add(obj);
                    tempDmCods = tempDmCods == "" ? ("''") : (tempDmCods + "," + ("''"));//各用弄排序名
                    tempDmCpts = tempDmCpts + ("其他" + "|");//各用弄排序统称
                }
                // Codes a and b named X and Y, with the extra entry, give "X|Y|其他|;'a','b',''";
                // with no rows the string stays empty, without ';'.
                tempDmCpts = tempDmCpts + ";" + tempDmCods;//把两个参数传入一个参数
            }
            string gbsf = "";
            // dtgKZT is reused after the loop; only the first row's dmcpt becomes gbsf, which
            // stays empty when the constant is missing.
            dtgKZT=DataSource.ExecuteQuery(zkfl);
            if (dtgKZT.Rows.Count > 0)
            {
                gbsf = dtgKZT.Rows[0]["dmcpt"] + ""; ;
            }
            form.Ctx.Put("gbsf", gbsf);
            #endregion
            form.Ctx.Put("TRName", TRName);//TRName控制排序参数数目
            form.Ctx.Put("Dmcpts", Dmcpts); //长单位代码
            form.Ctx.Put("RowCount", RowCount);
            form.Ctx.Put("GKNames", HttpUtility.UrlEncode(tempDmCpts));//各用弄排序统称;各用弄排序名
            form.Ctx.Put("right", right);
            form.Ctx.Put("statname", statname);

            return mapping.FindForward("success");
        }
    }
}
