/*
 * Saves an edited organization-life record through InfoDataCommon.SaveAddNewInformation, first
 * urlorg into BJJD12 and then urlperson into BJJC07, each in its own try block. Missing
 * parameters, a false result from the first save, or any exception forwards to "false", and
 * exceptions also leave their message in errInfo.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data.InfoMationAction;
namespace SolraDex.Dyxxgl.Web.EducationManage
{
    /// <summary>
    /// 保存组织生活
    /// </summary>
    class partyOrganizeLifeEditSaveAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            bool result = false;
            if (request["urlorg"] != null && request["urlperson"] != null)
            {
                try
                {
                    // A failure here stops before the attendee rows are touched.
                    result = InfoDataCommon.SaveAddNewInformation(request["urlorg"].ToString(), "BJJD12");
                    if (!result) return mapping.FindForward("false");
                }
                catch (Exception e)
                {
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("false");
                }

                try
                {
                    // This save's return value is not checked, so only an exception leads to
                    // "false". The BJJD12 save above stays in place either way.
                    InfoDataCommon.SaveAddNewInformation(request["urlperson"].ToString(), "BJJC07");
                    return mapping.FindForward("success");
                }
                catch (Exception e)
                {
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("false");
                }
            }
            else
            {
                return mapping.FindForward("false");
            }
        }


    }
}
