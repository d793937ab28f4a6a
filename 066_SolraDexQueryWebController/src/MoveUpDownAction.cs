/*
 * Moves one unit up or down among its siblings by swapping its inpfrq with a neighbor's in zb02.
 * Dmcod and direction are both required; without either, the "error" forward is returned. The
 * sibling list comes from ZB02Dao.GetAllNode, using the guikou, utype, dw and tree type from the
 * request. The neighbor comes from GetPreUnits or GetNextUnits.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity;
using System.Collections;
using SolraDex.Query.Data;
using System.Data.OleDb;
namespace SolraDex.Query.Web.Controller
{
    public class MoveUpDownAction : Action
    {
        public MoveUpDownAction()
        {
        }

        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request,
                                                                     System.Web.HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form,
                                                                     SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string id = request["Dmcod"];
            string direction = request["direction"];

            string guikou = QueryWebCommon.GetContextValue(request, form, "guikou");
            string dw = QueryWebCommon.GetContextValue(request, form, "dw");
            string utype = QueryWebCommon.GetContextValue(request, form, "utype");
            string treetype = QueryWebCommon.GetContextValue(request, form, "treetype");

            NewOrgTreeAction orgTreeAction = new NewOrgTreeAction();
            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            if (treetype == "") //如果前台异常，则查找服务器
                treetype = orgTreeAction.GetNodeJb02Type(nodeid);

            if ((id ?? "") == "" || (direction ?? "") == "")
                return mapping.FindForward("error");

            ZB02Dao zb02dao = new ZB02Dao();
            ZB02 table = zb02dao.GetZb02(id);
            ZB02 prevtable = null;

            if (table != null)
            {
                // Only "up" picks the previous unit; any other direction picks the next one.
                if (direction == "up")
                {
                    IList objects = zb02dao.GetAllNode(guikou, utype, dw, treetype);
                    prevtable = zb02dao.GetPreUnits(table, objects);
                }
                else
                {
                    IList objects = zb02dao.GetAllNode(guikou, utype, dw, treetype);
                    prevtable = zb02dao.GetNextUnits(table, objects);
                }
                //如果没找到或者顺序号相同就不用更改原来序号
                if (prevtable != null && prevtable.InpFrq != table.InpFrq)
                {
                    // Example: the unit has inpfrq 5 and the one above it has 3; after the swap it
                    // holds 3 and the other holds 5, and each row is written under its own dmcod.
                    int a = table.InpFrq;
                    table.InpFrq = prevtable.InpFrq;
                    prevtable.InpFrq = a;
                    zb02dao.updateInpfrq(prevtable, prevtable.Dmcod);
                    zb02dao.updateInpfrq(table, table.Dmcod);
                }
                // Dmcod is put back only when the unit exists; an unknown id still forwards to
                // success with nothing changed.
                form.Ctx.Put("Dmcod", table.Dmcod);
            }
            return mapping.FindForward("success");
        }
    }
}
