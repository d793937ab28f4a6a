/*
 * Shows one unit's basic information and its list of posts. It first reads two node constants for
 * the current node, which decide whether the CS and GK code tables are joined or plain B01 columns
 * are used. It then builds a unit SQL query and a post SQL query keyed by dw and runs both. The
 * first unit row is unpacked by column position into named context values. It also puts a popup
 * height, enlarged by 60 pixels, into the context for the view.
 */
using System;
using System.Linq;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：单位基本信息及单位职务展示
    /// </summary>
    public class DWInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Stays empty when dw is empty, so the final FindForward then receives an empty name.
            string forward = "";

            //单位ID或者人的ID
            string dw = QueryWebCommon.GetContextValue(request, form, "dw");

            //设置弹出层的总高度
            string divheight = QueryWebCommon.GetContextValue(request, form, "divheight");
            if (divheight != "")
            {
                // Adds room to the popup, e.g. "300px" becomes "360px"; a value that is not a
                // number once px is removed makes int.Parse throw.
                divheight = (int.Parse(divheight.Replace("px", "")) + 60).ToString() + "px";
            }
            //节点id
            string nodeId = UserRight.GetNodeId();
            string HaveGKconstantid = "88f4c1e8-1313-4b3e-b36e-817a1009d9bc"; ;
            string HaveCSconstantid = "9128af02-96e5-4dce-866a-58eb4e5455b2";

            //根据用户id获取GK,CS的值
            string constantsql = "SELECT top 1 nr.CVALUE FROM S_NODE_CONSTANT_R AS nr INNER JOIN  S_NODE_CONSTANT AS sc ON nr.NODECONSTANTID = sc.ID  WHERE nr.NODEID = '" + nodeId + "' ";
            // Only the first CVALUE for the node and constant is read; a null scalar becomes an
            // empty string, which counts as "not 1".
            string haveGK = ((DataSource.ExecuteScalar(constantsql + " and nr.NODECONSTANTID='" + HaveGKconstantid + "' ")) ?? "").ToString();
            string haveCS = ((DataSource.ExecuteScalar(constantsql + " and nr.NODECONSTANTID='" + HaveCSconstantid + "' ")) ?? "").ToString();

            if (dw != string.Empty)//如果不为空执行sql操作
            {
                //基本信息sql
                string dwSql = "select b0101,b01_B0127_zb03.dmcpt,b04.b0401,b04.b0404,b04.b0407,ZB04.dmcpt as danweixingzhi,B01.B0137 ";
                // Each flag adds exactly one column whichever way it is set, so the later columns
                // keep fixed positions: index 9 is BJJB6001 and index 11 is BJJB6007.
                dwSql = dwSql + (haveCS == "1" ? ",jb01.dmcpt " : ",BJXB0115");//党组织隶属关系
                dwSql = dwSql + (haveGK == "1" ? ",jb02.dmcpt " : ",BJXB0114");//单位公开范围
                dwSql = dwSql + ",BJJB60.BJJB6001,BJJB60.BJJB6004,BJJB60.BJJB6007 ";//归口单位，归口业务，归口 
                dwSql = dwSql + " from b01 ";
                // The GK and CS code joins are added only when their flag is "1", matching the
                // jb02 and jb01 columns selected above.
                dwSql = dwSql + (haveGK == "1" ? "left join b01_jb02_r br2 on br2.b00 = b01.b00 left join jb02 on jb02.dmcod=br2.dmcod and  jb02.nodeid=br2.nodeid  and br2.nodeid='" + nodeId + "'" : "");
                dwSql = dwSql + (haveCS == "1" ? "left join b01_jb01_r br1 on br1.b00 = b01.b00 left join jb01 on jb01.dmcod=br1.dmcod and  jb01.nodeid=br1.nodeid  and br1.nodeid='" + nodeId + "'" : "");
                dwSql = dwSql + "left join zb03 b01_B0127_zb03 on b01_B0127_zb03.dmcod=b01.B0127 ";
                dwSql = dwSql + "left join b04 on b01.b00=b04.b00 and b0499=1 ";
                dwSql = dwSql + "left join ZB04 on ZB04.dmcod = B01.B0131 ";
                dwSql = dwSql + "left join BJJB60 on BJJB60.b00 = b01.b00 ";
                // The unit key is quoted with doubled single quotes before being embedded.
                dwSql = dwSql + "where b01.b00='" + dw.Replace("'", "''") + "'";
                
                //单位职务SQL
                string zhiwuSql = @"select ZB08.dmcpt,ZB42.DmCpt,ZB09.DmCpt,BJ001.dmcpt,B0911,B0914  
                                    from b09 
                                    left join ZB08 on b09.B0901B = ZB08.dmcod
                                    left join ZB42 on b09.B0904 = ZB42.dmcod
                                    left join ZB09 on b09.B0907 = ZB09.dmcod
                                    left join BJ001 on b09.BJXB0904 = BJ001.dmcod
                                    where b00='{0}'
                                    order by B0904";
                // Fills {0} with the same quoted unit key; the posts come back ordered by B0904.
                zhiwuSql = String.Format(zhiwuSql, dw.Replace("'", "''"));
                DataTable zhiwuDt=null;
                try
                {
                    zhiwuDt = DataSource.ExecuteQuery(zhiwuSql);
                }
                catch (Exception)
                {
                    throw;
                }
 
                DataTable dt = DataSource.ExecuteQuery(dwSql); ;
                if (dt.Rows.Count > 0)
                {
                    // Only the first unit row is used. dr[7] and dr[8], the CS and GK columns, are
                    // not copied out individually, but the full table is passed on as dtresult.
                    DataRow dr = dt.Rows[0];
                    form.Ctx.Put("dwname", dr[0].ToString());
                    form.Ctx.Put("degree", dr[1].ToString()); 
                    form.Ctx.Put("zipcod", dr[2].ToString());
                    form.Ctx.Put("address", dr[3].ToString());
                    form.Ctx.Put("phone", dr[4].ToString());
                    form.Ctx.Put("danweixingzhiType", dr[5].ToString());
                    form.Ctx.Put("jigouzhineng", dr[6].ToString());//机构职能
                    form.Ctx.Put("guikoudw", dr[9].ToString());//归口单位
                    form.Ctx.Put("guikou", dr[11].ToString());//归口
                    form.Ctx.Put("HaveGK", haveGK);//是否有GK权限
                    form.Ctx.Put("HaveCS", haveCS);//是否拥有CS权限
                    form.Ctx.Put("dtresult", dt);
                    form.Ctx.Put("zhiwuDt", zhiwuDt);
                    form.Ctx.Put("divHeight", divheight);
                }
                // Success is chosen even when no unit row was found; in that case none of the
                // values above reach the context.
                forward = "success";
            }
            return mapping.FindForward(forward);
        }
    }
}
