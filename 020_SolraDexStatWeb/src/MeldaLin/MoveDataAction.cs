/*
 * Two web actions read a target system ID, a node code and a data path from the request, run an
 * import with them, and report the outcome by putting a message under the key emessage in the
 * form's template context. Both forward to the success mapping whether the import succeeds or
 * throws, so the result page must read emessage to tell the outcomes apart.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Util;
using Microsoft.SqlServer.Server;
using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin
{
    class MoveDataAction : Action
    {
        public MoveDataAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //systemID：目的系统；nodeID：输入code；mdbpath：数据路径

            string systemID = request["systemID"] == null ? "" : request["systemID"];
            string nodeID = request["nodeID"] == null ? "" : request["nodeID"];
            string mdbPath = request["mdbpath"];
            try
            {
                // The import runs inside the MoveData constructor. int.Parse throws for an empty
                // or non-numeric systemID: a missing parameter becomes "" and lands in the catch
                // with no custom text.
                MoveData md = new MoveData(mdbPath, nodeID, int.Parse(systemID));
                form.Ctx.Put("emessage", "导入成功");
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                string message = "导入失败 :";
                // Concatenating with "" turns a missing CustomError entry (null) into an empty
                // string, so only exceptions carrying that Data key add detail after the failure
                // prefix.
                if (ex.Data["CustomError"] + "" != "")
                {
                    message += ex.Data["CustomError"];
                }
                form.Ctx.Put("emessage", message);
                return mapping.FindForward("success");
            }



        }

    }

    /// <summary>
    /// 岗位任职统计数据迁移工具
    /// </summary>
    public class Transfer
    {
        private string convertUidTable = "Stat_Uid_Vid_ConvertTable";
        private string convertGrpTbl = "Stat_RptGroups_ConvertTable_party";
        private string convertCatalogTbl = "Stat_RptYears_ConvertTable_party";
        private string convertTemplateTbl = "Stat_RptTemplates_ConvertTable_party";

        private string dbName;
        private string nodeID;
        private int systemID;
        private int Year;
        private string SQLFieldSection = "";
        private string SQLValueSection = "";

        public void Move(string systemID, string nodeID, string mdbPath)
        {


        }
    }
    /// <summary>
    /// 部机关迁移
    /// </summary>
    class TransferAction : Action
    {
        public TransferAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //systemID：目的系统；nodeID：输入code；mdbpath：数据路径


            String rt = "success";
            // Unlike MoveDataAction, the parameters come through WebUtil.GetWebPara with the form,
            // and systemID is passed on as a string without parsing.
            string systemID = WebUtil.GetWebPara(request, form, "systemID");
            string nodeID = WebUtil.GetWebPara(request, form, "nodeID");
            string mdbPath = WebUtil.GetWebPara(request, form, "mdbpath");
            try
            {
                Transfer md = new Transfer();
                md.Move(systemID, nodeID, mdbPath);
                form.Ctx.Put("emessage", "导入成功");
            }
            catch (Exception ex)
            {
                string message = "导入失败 :";
                if (ex.Data["CustomError"] + "" != "")
                {
                    message += ex.Data["CustomError"];
                }
                form.Ctx.Put("emessage", message);
            }
            // rt is never reassigned, so both outcomes forward to "success".
            return mapping.FindForward(rt);
        }
    }
}
