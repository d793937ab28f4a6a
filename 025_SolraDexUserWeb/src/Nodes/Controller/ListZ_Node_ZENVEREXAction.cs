/*
 * Lists the session node's record from one of several node tables, chosen by the table request
 * parameter and defaulting to Z_NodeTree. The record comes from Get_NodeInTab and goes into the
 * form context along with a display label, and isLocal tells the template whether a record was
 * found.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Web.SessionState;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using NVelocity;
using NVelocity.Context;
using SolraDex.User.Data;
using SolraDex.ezWeb.Config;

namespace SolraDex.User.Web.Nodes.Controller
{
    public class ListZ_Node_ZENVEREXAction : SolraDex.ezWeb.Controller.Action
    {
        public ListZ_Node_ZENVEREXAction()
            : base()
        {

        }
        #region Execute
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
             HttpSessionState session = System.Web.HttpContext.Current.Session;

            // 本地节点ID
            Guid id = new Guid(session["NODE_ID"].ToString());
            SolraDex.User.Data.Z_NodeTreeSSODAO_EXT objDAO = new SolraDex.User.Data.Z_NodeTreeSSODAO_EXT();
            string table = request["table"];
            string tableName = "";

            Z_Node_ZZBDAO objDAO_ZENVEREX;
            // A missing or empty table parameter falls back to Z_NodeTree.
            if ((table ?? "") == "" || table == null) table = @"Z_NodeTree";

            objDAO_ZENVEREX = new Z_Node_ZZBDAO();
            objDAO_ZENVEREX.Table = table;
            // Only these four tables get a label; any other table, including the default, leaves
            // tabName empty.
            if (table == "Z_Node_ZENVEREX_R")
                tableName = "干部库";
            if (table == "Z_Node_ZENVEREXStat_R")
                tableName = "统计库";
            if (table == "Z_Node_PartyStat_R")
                tableName = "党员库";
            if (table == "Z_Node_ZaldetorStat_R")
                tableName = "监督库";

            objDAO.Table = table;
            // 本地节点
            objDAO_ZENVEREX = objDAO.Get_NodeInTab(id, table);

            // "aa" means the local node has a record in the table, "bb" that it has none; the
            // other context keys are set only in the found case.
            if (objDAO_ZENVEREX != null)
            {
                form.Ctx.Put("DataTab", table);
                form.Ctx.Put("tabName", tableName);
                form.Ctx.Put("tables", table);
                form.Ctx.Put("objects", objDAO_ZENVEREX);
                form.Ctx.Put("isLocal", "aa");
            }
            else
            {
                form.Ctx.Put("isLocal", "bb");
            }


           return mapping.FindForward("success");
        }
        #endregion
    }
}
