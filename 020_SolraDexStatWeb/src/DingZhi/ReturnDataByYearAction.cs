/*
 * Reads uid, cid and hasChild from the request, using empty text for any that are missing, and
 * runs ReturnData.MakeZipFile. It records result plus either the zip's file name or an error
 * description in the form context. It always forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Web.Util;


namespace SolraDex.Stat.Web.DingZhi
{
    public class ReturnDataByYearAction : SolraDex.ezWeb.Controller.Action 
    {
        #region Action 成员

        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string Uid = request["uid"] ?? "";
            string Cid = request["cid"] ?? "";
            string HasChild = request["hasChild"] ?? "";
            try
            {
                string destFileName = ReturnData.MakeZipFile(Uid, Cid,HasChild);
                form.Ctx.Put("result", "success");
                // Only the text after the last backslash of the returned path is passed to the
                // page.
                form.Ctx.Put("zipName", destFileName.Split('\\')
                    [destFileName.Split('\\').Length - 1]);

            }
            catch (Exception exp)
            {
                form.Ctx.Put("result", "failed");
                // The description is read from Data["MyErr"], which ReturnData.MakeZipFile sets
                // when its BakDB step fails.
                form.Ctx.Put("exceptionDesc", exp.Data["MyErr"].ToString());
            }
            return mapping.FindForward("success");
        }
        #endregion
    }
}
