/*
 * Prepares the form context for a subset-picking page. It reads the selected persons and the batch
 * type from the request, loads two subset-definition lists filtered by the user's field rights and
 * the session's system ID, and forwards to "success".
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    class ListForConvene : SolraDex.ezWeb.Controller.Action
    {
        public ListForConvene() { }
        public override ActionForward Execute(System.Web.HttpRequest request,
          System.Web.HttpResponse response,
          ActionForm form,
          ActionMapping mapping)
        {
            string personId = request["persons"];
            string batchType = request["batchType"];
            string backId = HttpContext.Current.Session["SYSTEM_ID"] + "";
            // A missing persons parameter is normalized to an empty string, so the view always
            // gets a non-null personId.
            if ("" == (personId ?? ""))
            {
                personId = "";//未选择人员
            }
            s_InfsetDefineDAO infDao = new s_InfsetDefineDAO();//调用子集定义DAO
            string rightStr = UserRight.GetFieldsRight();
            IList posts = infDao.Gets_InfsetDefinUR(rightStr, backId);
            IList batchAdds = infDao.Get_NoSingleRecordUR(rightStr, backId);
            form.Ctx.Put("posts", posts);
            form.Ctx.Put("personId", personId);
            form.Ctx.Put("batchAdd", batchAdds);
            form.Ctx.Put("batchType", batchType);

            return mapping.FindForward("success");
        }
    }
}
