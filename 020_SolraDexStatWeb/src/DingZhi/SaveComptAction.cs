/*
 * Saves the calculation formulas typed on the page into the template's Compt field.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 处理保存计算公式

    /// </summary>
    class SaveComptAction : Action
    {
        public SaveComptAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tid = request[ "curTid" ];
            string scrCompt = request["UserContent"];
            string responseString = "";

            SolraDex.Stat.Data.Stat_RptTemplatesDAO rglrPrTemDAO = new SolraDex.Stat.Data.Stat_RptTemplatesDAO();
            // A tid with no template leaves rglPrTem null, and setting Compt then throws
            // NullReferenceException.
            SolraDex.Stat.Data.Stat_RptTemplates rglPrTem = rglrPrTemDAO.GetStat_RptTemplates(tid);

            // Line breaks are stored as "@", so the saved text has no line breaks.
            scrCompt = scrCompt.Replace("\r\n", "@");
            rglPrTem.Compt = scrCompt;
            rglrPrTemDAO.Update(rglPrTem, tid);

            return mapping.FindForward("success");
        }
    }
}
