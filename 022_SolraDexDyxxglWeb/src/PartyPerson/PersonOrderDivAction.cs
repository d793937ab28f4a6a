/*
 * Prepares the sorting dialog for one organization's people: pclass and ap0101, read through
 * WebCommon.GetContextValue, go back to the view as nodeid and parentid, with the list from
 * A01Dao.GetPersonLstByOrgId as objects. MoveUpDownAction repeats this lookup and needs its posted
 * id count to match.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using System.Collections.Generic;
using System.Collections;
/// <summary>
/// 树信息采集员排序的 Div 页面
/// </summary>
/// 

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class PersonOrderDivAction:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = WebCommon.GetContextValue(request, form, "pclass");
            string parentid = WebCommon.GetContextValue(request, form, "ap0101");
            form.Ctx.Put("nodeid", nodeid);
            form.Ctx.Put("parentid", parentid);

            A01Dao a01Dao = new A01Dao();

            IList objects = a01Dao.GetPersonLstByOrgId(nodeid, parentid);

            form.Ctx.Put("objects", objects);

            return mapping.FindForward("success");
        }
    }
}
