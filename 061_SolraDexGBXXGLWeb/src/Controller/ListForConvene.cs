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
            if ("" == (personId ?? ""))
            {
                personId = "5CB7C3DA-A9A6-4AEC-A29D-00029412EAE0,9A7F6AB9-5F06-4A5F-A8BE-0010AA539B92";//测试用的人员ID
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
