/*
 * Returns the units within the user's unit rights that are linked to both the posted JB01 code and
 * the posted JB02 code in the current node. The result is DtB01, sorted for display and used to
 * refresh a unit picker.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 获取填报库、进展、批示、批复（父子关系）
    /// PostParams:JB01Dmcod--JB01维ID；JB02Dmcod--JB02维ID
    /// </summary>
    public class GetB01JB01JB02Action : ezWeb.Controller.Action
    {
        public GetB01JB01JB02Action()
        { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string JB01Dmcod = (request["JB01Dmcod"] ?? "").ToString();
            string JB02Dmcod = (request["JB02Dmcod"] ?? "").ToString();
            string strNodeID = UserRight.GetNodeId();

            // distinct removes the duplicate rows the joins can produce. The unit is the first
            // column, followed by its name and abbreviation.
            string strSql = " select distinct B01.B00 as B00,B01.B0101 as DmCpt,B01.B0104 as DmAbr1,JB02.inpFrq,Zb02.InpFrq from b01 " +
                " inner join (" + UserRight.GetUnitRight() + ") unitright on b01.b00 = unitright.b00 " +
                " inner join B01_jb01_r on B01_JB01_r.B00=B01.B00 and B01_JB01_r.Dmcod='{0}'" +
                " inner join B01_JB02_R on B01_JB02_r.B00=B01.B00 and B01_JB02_r.Dmcod='{1}'" +
                " inner join zb02 on B01.b00=Zb02.Dmcod" +
                " inner join JB02 on B01_JB02_R.Dmcod=Jb02.Dmcod and  JB02.nodeid='{2}'" +
                "order by JB02.inpFrq,Zb02.InpFrq";

            // An empty code is not treated as a wildcard. It matches only relations whose Dmcod is
            // ''.
            form.Ctx.Put("DtB01", DataSource.ExecuteQuery(string.Format(strSql, JB01Dmcod.Replace("'", "''"), JB02Dmcod.Replace("'", "''"), strNodeID)));

            return mapping.FindForward("success");
        }
    }
}
