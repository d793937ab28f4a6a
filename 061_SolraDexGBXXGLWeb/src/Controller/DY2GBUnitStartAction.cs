/*
 * Prepares the unit-copy page by reading the current node's value for a fixed node-constant ID
 * from S_NODE_CONSTANT_R. It exposes that value as ishavecs, the flag that DY2GBSaveUnitAction and
 * DY2GBSavePersonAction compare with "1".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using System.Net.Sockets;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class DY2GBUnitStartAction : SolraDex.ezWeb.Controller.Action
    {
        public DY2GBUnitStartAction()
        {
        }



        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string nodeid = UserRight.GetNodeId();
            string sql = "select cvalue from S_NODE_CONSTANT_R where NODECONSTANTID = '9128af02-96e5-4dce-866a-58eb4e5455b2' and nodeid='" + nodeid + "'";
            // Concatenating with an empty string turns a null result into "", so ishavecs is empty
            // when the node has no such constant.
            string cvalue = "" + DataSource.ExecuteScalar(sql);
            form.Ctx.Put("ishavecs", cvalue);
            return mapping.FindForward("success");
        }
    }
}
