/*
 * Prepares a statistics page whose columns are units. It selects the units inside the user's
 * unit-right subquery that carry JB02 code 2j, 2k, 2l or 2m and have a six-character dmlevcod
 * starting with 'a19a'. From these it builds JB02 entries and a packed name/code string. It then
 * passes them to the template with the ResourceOption query parameter list, both rights, and the
 * display and stat settings echoed from context or request.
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
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class StatQXHBKJ : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string loadparastr = WebCommon.GetContextValue(form, request, "loadpara");
            string displaytempidstr = WebCommon.GetContextValue(form, request, "displaytempid");
            string staturlstr = WebCommon.GetContextValue(form, request, "staturl");
            string statparastr = WebCommon.GetContextValue(form, request, "statpara");
            string isLoadstr = WebCommon.GetContextValue(form, request, "isLoad");
            string stattypestr = WebCommon.GetContextValue(form, request, "stattype");

            string rowrulestr = WebCommon.GetContextValue(form, request, "rowrule");
            string alterrowstr = WebCommon.GetContextValue(form, request, "alterrow");
            string tjparmsstr = WebCommon.GetContextValue(form, request, "tjparms");
            #region 参数
            string rightUnit = UserRight.GetUnitRight();
            string right = UserRight.GetPersonRight();
            string nodeid = UserRight.GetNodeId();

            #region 得到2j,2l,2m

            // right(dmlevcod,2) becomes the column code, so dmlevcod 'a19a07' yields '07'. There
            // is no DISTINCT, so a unit matching more than one listed code appears once per match.
            string sql = "select right(dmlevcod,2)as dmcod,b0107 as dmcpt,zb02.inpfrq from b01 inner join (" + rightUnit + ") ut on ut.b00=b01.b00 inner join zb02 on b01.b00=zb02.dmcod inner join b01_jb02_r br on br.b00=zb02.dmcod where br.dmcod in  ('2j','2l','2m','2k') and len(dmlevcod)=6 and left(dmlevcod,4)='a19a' order by inpfrq ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string tempDmCods = "";
            string tempDmCpts = "";
            IList<JB02> Dmcpts = new List<JB02>();
            int RowCount = dt.Rows.Count;
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)//表结构的名称和对象属性名称一致
                {
                    JB02 jb02 = new JB02();
                    jb02.Dmcod = Convert.ToString(dr["dmcod"]);
                    jb02.DmCpt = Convert.ToString(dr["dmcpt"]);
                    // inpfrq must be numeric and fit in Int16; otherwise Convert.ToInt16 throws.
                    jb02.InpFrq = Convert.ToInt16(dr["inpfrq"]);
                    Dmcpts.Add(jb02);
                    tempDmCods = tempDmCods == "" ? ("'" + Convert.ToString(dr["dmcod"]) + "'") : (tempDmCods + "," + ("'" + Convert.ToString(dr["dmcod"]) + "'"));//各用弄排序名
                    tempDmCpts = tempDmCpts + (Convert.ToString(dr["dmcpt"]) + "|");//各用弄排序统称
                }
                // Names come first, then codes, as in "X|Y|;'07','08'"; when no unit matches, the
                // string stays empty with no ';'.
                tempDmCpts = tempDmCpts + ";" + tempDmCods;//把两个参数传入一个参数
            }

            #endregion
            #endregion
            ResourceOption rso = new ResourceOption();
            // The list from GetQueryParaInfo goes to the template unchanged as querypara.
            IList queryPara = rso.GetQueryParaInfo();
            form.Ctx.Put("querypara", queryPara);
            form.Ctx.Put("Dmcpts", Dmcpts); //长单位代码
            form.Ctx.Put("RowCount", RowCount);
            form.Ctx.Put("GKNames", HttpUtility.UrlEncode(tempDmCpts));//各用弄排序统称;各用弄排序名
            // The person right is exposed under both rightA and right, and the unit right under
            // rightB.
            form.Ctx.Put("rightA", right);
            form.Ctx.Put("rightB", rightUnit);
            //前台参数传入模版
            form.Ctx.Put("right", right);
            // These values come from form.Ctx first, then the query string, then the posted form,
            // and are empty when the key is absent everywhere.
            form.Ctx.Put("displaytempid", displaytempidstr);
            form.Ctx.Put("staturl", staturlstr);
            form.Ctx.Put("statpara", statparastr);
            form.Ctx.Put("isLoad", isLoadstr);
            form.Ctx.Put("stattype", stattypestr);
            form.Ctx.Put("rowrule", rowrulestr);
            form.Ctx.Put("alterrow", alterrowstr);
            form.Ctx.Put("tjparms", tjparmsstr);
            return mapping.FindForward("success");
        }
    }
}
