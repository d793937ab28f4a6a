/*
 * Opens the batch maintenance page. It loads the two subset-definition lists allowed by the user's
 * field rights for the session's system ID and passes them, with the requested PLWHtype, to the
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class startPLWHAction : SolraDex.ezWeb.Controller.Action
    {
        public startPLWHAction() { }
        public override ActionForward Execute(System.Web.HttpRequest request,
                                               System.Web.HttpResponse response,
                              ActionForm form,
                              ActionMapping mapping)
        {

            // A missing PLWHtype becomes an empty string, so the context value is never null.
            string strPLWHType = request["PLWHtype"] == null ? "" : request["PLWHtype"];
            string strSystemId = HttpContext.Current.Session["SYSTEM_ID"] + "";
            s_InfsetDefineDAO infDao = new s_InfsetDefineDAO();//调用子集定义DAO

            string rightStr = UserRight.GetFieldsRight();
            IList posts = infDao.Gets_InfsetDefinUR(rightStr, strSystemId);

            IList batchAdds = infDao.Get_NoSingleRecordUR(rightStr, strSystemId);
            form.Ctx.Put("posts", posts);

            form.Ctx.Put("batchAdd", batchAdds);

            form.Ctx.Put("PLWHtype", strPLWHType);


            return mapping.FindForward("success");
        }
    }
}
