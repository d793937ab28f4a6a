/*
 * Two list actions over SM_ConstantData, each putting a DataTable under "Systems" for the view.
 * SM_Constant lists the systems, and SM_ConstantDIV lists the node constants for the system id
 * passed as sysid.
 */
using System;
using System.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.SystemManage.Data;
namespace SolraDex.SystemManage.Web
{
    public class SM_ConstantDIV : Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
           
            // sysid is required, because ToString on a missing parameter throws before the query
            // runs.
            String sid = request["sysid"].ToString();
            SM_ConstantData list = new SM_ConstantData();
            DataTable VIEWConstant = list.GetS_NODE_CONSTANT(sid);
            form.Ctx.Put("Systems",VIEWConstant);
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// Reads no request input, so every caller is given the same system list.
    /// </summary>
    public class SM_Constant : Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            SM_ConstantData list = new SM_ConstantData();
            DataTable systems = list.GetJB_SYSTEMID();
            form.Ctx.Put("Systems",systems);
            return mapping.FindForward("success");
        }
    }
}
