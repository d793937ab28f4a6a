/*
 * Saves a new record from urlorg under code BJJD12, then one from urlperson under BJJC07, both
 * through InfoDataCommon.SaveAddNewInformation. The second save runs only after the first returns
 * true. The request reaches success only when both return true. Every other result forwards to
 * false, with errInfo holding the message when an exception was thrown.
 */
using System;
using System.Web;
using SolraDex.DXA;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using InfoMationAction = SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.Train
{
    class partyOrganizeLifeAdd: SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            bool result = false;
            // Missing either parameter forwards to false without calling any save.
            if (request["urlorg"] != null && request["urlperson"] != null)
            {
                //**组织生活小组保存
                try
                {
                    result = InfoMationAction.InfoDataCommon.SaveAddNewInformation(request["urlorg"].ToString(), "BJJD12");
                    if (!result) return mapping.FindForward("false");
                }
                catch (Exception e)
                {
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("false");
                }
                //**人员列表添加保存
                try
                {
                    result = InfoMationAction.InfoDataCommon.SaveAddNewInformation(request["urlperson"].ToString(),"BJJC07");
                    // A false result here still follows a group save that returned true; nothing
                    // in this method undoes that save.
                    if (!result) return mapping.FindForward("false");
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
