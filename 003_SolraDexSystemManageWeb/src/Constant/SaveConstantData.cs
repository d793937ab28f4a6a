/*
 * Replaces the constant list of a node. It reads nodeid, systemid and list from the request,
 * deletes the stored constants for that node and system, then saves the posted list for the node.
 */
using System;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


using SolraDex.SystemManage.Web;
using SolraDex.SystemManage.Data;
namespace SolraDex.SystemManage.Web.Constant
{
    class SaveConstantData : Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = request["nodeid"].ToString();
            string systemid = request["systemid"].ToString();
            string list = request["list"].ToString();
            if(nodeid != null)
            {
                ConstantPointData adp = new ConstantPointData();
                // Deleting first makes the save a full replace, so constants left out of the
                // posted list are dropped.
                adp.DeleteConstantList(nodeid, systemid);
              
                    if(list != null || list + "" != "")
                    {
                        adp.SaveConstant_NodeList(nodeid,list);
                    }
                return mapping.FindForward("success");
            }
            return mapping.FindForward("error");
        }
       
    }
}
