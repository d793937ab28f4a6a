/*
 * Backs up the current node's data for the requested period and reports the outcome to the page.
 * NodeID and SystemID come from SysUtil, while pid and zipName come from the request. It calls
 * DataBak.MakeZipFile and sets result plus either zipName or exceptionDesc in the form context. It
 * always forwards to "success"; the result key tells the page whether the backup worked.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web.DingZhi
{
    public class DataBakByYearAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            SysUtil sysUtil = new SysUtil();
            string nodeId = sysUtil.NodeID;
            string systemId = sysUtil.SystemID;
            string pid = request["pid"];
            string zipName = request["zipName"];
            try
            {
                // 添加生成文件夹的过程 
                string nodePid = pid == null ? null : pid.Replace("'", "''");
                string destFileName = DataBak.MakeZipFile(nodeId, systemId, nodePid,zipName);
                form.Ctx.Put("result", "success");
                // Only the file name after the last backslash is passed to the page.
                form.Ctx.Put("zipName", destFileName.Split('\\')
                    [destFileName.Split('\\').Length - 1]);
            }
            catch (Exception exp)
            {
                form.Ctx.Put("result", "failed");
                // Prefers the MyErr text set by MakeZipFile and falls back to the exception
                // message.
                form.Ctx.Put("exceptionDesc", (exp.Data["MyErr"] == null ? exp.Message : exp.Data["MyErr"].ToString()));
            }
            return mapping.FindForward("success");
        }

    }
}
