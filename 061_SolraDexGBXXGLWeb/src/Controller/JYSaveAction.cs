/*
 * Applies one batch change to a field of the selected people, then re-runs JYGetPersonAction with
 * the previous search filters so the view shows the refreshed grid. The filters are passed through
 * the form context, which JYGetPersonAction reads when the request lacks them.
 */
using System;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class JYSaveAction : SolraDex.ezWeb.Controller.Action
    {
        public JYSaveAction()
        {

        }
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // These seven parameters are dereferenced directly, so each must be present in the
            // request. The class and name filters default to empty.
            string tableId = request.Params["tableId"].ToString();
            string codeId = request.Params["codeId"].ToString();
            string dmgrp = request.Params["dmgrp"].ToString();
            string personId = request.Params["personId"].ToString();
            string checkId = request.Params["checkId"].ToString();
            string changeValue = request.Params["changeValue"].ToString();
            string changeValueCode = request.Params["changeValueCode"].ToString();
            string className = request.Params["className"] ?? "";
            string classyear = "";
            string queryYear = request.Params["classyear"] ?? "";
            string personName = request.Params["personName"] ?? "";

            s_FieldsDefineDao s_fieldDao = new s_FieldsDefineDao();
            string nodeId = UserRight.GetNodeId();
            // For BJXA1109, the coded value replaces the display value.
            if (codeId.ToUpper() == "BJXA1109")
            {
                changeValue = changeValueCode;
            }

            classyear = checkId;
            // When the field has a code group (dmgrp), the code is saved; otherwise the entered
            // value is saved. checkId is passed in the classyear position, together with the
            // user's node id.
            if (dmgrp != "")
            {
                s_fieldDao.BatchUpdater(personId, tableId, codeId,
                changeValueCode, classyear, nodeId);
            }
            else
            {
                s_fieldDao.BatchUpdater(personId, tableId, codeId,
                changeValue, classyear, nodeId);
            }
            // The nested Execute is called only to fill headdl and contentdt in the shared
            // context; its forward is ignored and this action returns success.
            JYGetPersonAction jy = new JYGetPersonAction();
            form.Ctx.Put("personname", personName);
            form.Ctx.Put("classyear", queryYear);
            form.Ctx.Put("classname", className);
            form.Ctx.Put("tableid", tableId);
            jy.Execute(request, response, form, mapping);
            return mapping.FindForward("success");

        }
    }
}
