/*
 * Prepares the import page: it asks UserRight for two values through GetNodeHaveJb01 and
 * GetNodeHaveJb03, puts them into the form context as haveglcs and havegbsf for the template, and
 * always forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Runtime;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 执行界面渲染支持
    /// </summary>
    class RMImportAction : SolraDex.ezWeb.Controller.Action
    {
        #region 公共方法
        public override ActionForward Execute(
                HttpRequest request,
                HttpResponse response,
                ActionForm form,
                ActionMapping mapping)
        {
            string haveglcs = UserRight.GetNodeHaveJb01();
            string havegbsf = UserRight.GetNodeHaveJb03();
            form.Ctx.Put("haveglcs", haveglcs);
            form.Ctx.Put("havegbsf", havegbsf);
            string forw = "success";
            return mapping.FindForward(forw);
        }
        #endregion
    }
}
