/*
 * Shows the calculation-formula page. It loads the template named by curTid and passes its Compt
 * text to the view, or an empty string when no template is found, together with curTid.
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
    ///  计算公式页面 

    /// </summary>
    class DefineComptAction : Action
    {
        public DefineComptAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curTid = request[ "curTid" ];
            string strContent = "";

            SolraDex.Stat.Data.Stat_RptTemplatesDAO rglrPrTemDAO = new SolraDex.Stat.Data.Stat_RptTemplatesDAO();
            SolraDex.Stat.Data.Stat_RptTemplates rglPrTem = rglrPrTemDAO.GetStat_RptTemplates(curTid);

            // SaveComptAction stores this text with each line break replaced by "@", and it is
            // passed on unchanged.
            if (rglPrTem != null)
                strContent = rglPrTem.Compt;

            form.Ctx.Put("Content", strContent);

            form.Ctx.Put("curTid",curTid);
            return mapping.FindForward( "success" );
        }
    }
}
