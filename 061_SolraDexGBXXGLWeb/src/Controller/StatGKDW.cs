/*
 * Builds the column list for a statistics page grouped by unit. It resolves the selected category
 * code gkdmcod (default "11") and picks the units that carry that code in the current node and
 * fall inside the user's unit-right subquery. These become ZB02 entries and a packed, URL-encoded
 * name/code string. A node constant then supplies the gbsf caption, and every result reaches the
 * template through form.Ctx.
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
    public class StatGKDW : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string statname = request["statname"] ?? "";
            // Form-first lookup: a non-empty form.Ctx value wins over the query string and the
            // posted form.
            string gkdmcod = WebCommon.GetContextValue(form, request, "gkdmcod");
            string right = UserRight.GetPersonRight();
            string unitRight = UserRight.GetUnitRight();
            string nodeid = UserRight.GetNodeId();
            //如果选择到干部层次的第一项：区县级 以下不作统计
            gkdmcod = System.Web.HttpUtility.UrlDecode(gkdmcod);
            if ((gkdmcod ?? "") == "")
            {
                gkdmcod = "11";
            }

            string sql2 = "select * from s_constant where cname='isGuiKouStatShowFirstLevel'";
            DataTable dt2 = DataSource.ExecuteQuery(sql2);
            string config = "0";
            // Only an exact cvalue of "1" switches to the top-level query; a missing row or any
            // other value keeps "0".
            if (dt2.Rows.Count > 0) config = dt2.Rows[0]["cvalue"].ToString();
            form.Ctx.Put("Dmcod", gkdmcod);

            #region 部门参数
            IList<ZB02> Dmcpts = new List<ZB02>();
            DataTable dtGKDW = null;
            if (config == "1")
            {
                // EXCEPT removes every unit whose hierarchy parent carries the same gkdmcod in
                // this node, so only the highest unit of each branch stays; if both a unit and its
                // child have the code, only the parent is listed. GetUnitRight is embedded as a
                // derived table joined on B00.
                dtGKDW = DataSource.ExecuteQuery(string.Format(@"select distinct zb02.* from b01 inner join zb02 on b01.b00 = zb02.dmcod where b01.b00 in (select b01.b00 from b01 inner join b01_jb02_r br on br.b00=b01.b00 inner join ({1}) as UnitRight on UnitRight.B00=b01.b00 inner  JOIN ZB02 ON ZB02.Dmcod=B01.B00 where br.dmcod = '{0}' and br.nodeid='{2}' except select distinct zb02_hiber.dmcod from zb02_hiber inner join b01_jb02_r br_p on zb02_hiber.dmparentcod = br_p.b00 and br_p.nodeid='{2}' inner join b01_jb02_r br on br.b00=zb02_hiber.dmcod  and br.nodeid='{2}' inner join ({1}) as UnitRight on UnitRight.B00=zb02_hiber.dmcod where br.dmcod = '{0}' and  br_p.dmcod = '{0}') order by ZB02.InpFrq,zb02.dmcod ", gkdmcod.Replace("'", "''"), UserRight.GetUnitRight(), nodeid));
                //修改排序的SQL为zb02.dmcod
            }
            else
            {
                dtGKDW = DataSource.ExecuteQuery(string.Format(@"select distinct zb02.* from b01 inner join b01_jb02_r br on br.b00=b01.b00 inner join ({1}) as UnitRight on UnitRight.B00=b01.b00 inner  JOIN ZB02 ON ZB02.Dmcod=B01.B00 where br.dmcod = '{0}' and br.nodeid='{2}' order by ZB02.InpFrq,zb02.dmcod", gkdmcod.Replace("'", "''"), UserRight.GetUnitRight(), nodeid));
            }
            string TRName = "DMCPT";//排序参数  //必须和模版中一致
            int i = 1;
            string tempDmCpts = "";
            string tempDmCods = "";
            // RowCount is read here, before dtGKDW is reused for the caption query below.
            int RowCount = dtGKDW.Rows.Count;
            foreach (DataRow dr in dtGKDW.Rows)//表结构的名称和对象属性名称一致
            {
                ZB02 zb02 = new ZB02();
                zb02.Dmcod = Convert.ToString(dr["Dmcod"]);
                zb02.DmCpt = Convert.ToString(dr["DmAbr1"]);
                // Columns are numbered from 1: the first row gets DMCPT1, the second DMCPT2, and
                // so on.
                zb02.InpAbr = TRName + i;
                Dmcpts.Add(zb02);
                tempDmCods = tempDmCods == "" ? ("'" + Convert.ToString(dr["Dmcod"]) + "'") : (tempDmCods + "," + ("'" + Convert.ToString(dr["Dmcod"]) + "'"));//2010-05-20
                tempDmCpts = tempDmCpts + (Convert.ToString(dr["DmAbr1"]) + "|");
                i++;
            }
            // Names come first, then codes: rows (A, abbreviation X) and (B, Y) give
            // "X|Y|;'A','B'", and with no rows the result is ";".
            tempDmCpts = tempDmCpts + ";" + tempDmCods;

            //设置共性统计的起点  20100601 添加
            string statbase = "SELECT top 1 cr.CVALUE,jb03.dmcpt FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.[ID] inner join jb03 on jb03.dmcod = cr.cvalue WHERE (cr.NODEID = '" + nodeid + "') and (jb03.nodeid = '" + nodeid + "') AND (c.SYSTEMID = '1011') and (c.[ID]='763AF4F4-24A4-4C83-93E1-E78D8FF93585') ";//2010-05-20
           
            string gbsf = "";
           // dtGKDW is reused here; only the first row's dmcpt is kept, and gbsf stays empty when
           // the node has no such constant.
           dtGKDW= DataSource.ExecuteQuery(statbase);
            if (dtGKDW.Rows.Count > 0)
            {
               gbsf=dtGKDW.Rows[0]["dmcpt"]+"";
            }
            form.Ctx.Put("gbsf", gbsf);
            #endregion

            #region NV参数控制
            form.Ctx.Put("TRName", TRName);//TRName控制排序参数数目
            form.Ctx.Put("Dmcpts", Dmcpts); //长单位代码
            form.Ctx.Put("right", right);//
            form.Ctx.Put("unitRight", unitRight);//所有选中单位的SQL权限////未使用
            form.Ctx.Put("DWNames", HttpUtility.UrlEncode(tempDmCpts));//各用弄排序统称
            form.Ctx.Put("RowCount", RowCount);
            form.Ctx.Put("statname", statname);
            #endregion
            return mapping.FindForward("success");
        }
    }
}
