/*
 * Runs one pass of a multi-pass import. It reads the previous pass's progress and selections from
 * the request, collects per-table rule and sort settings, and hands them to ImportEngine along
 * with a log. It may then reopen a finished run for the members counted by CheckLiuDong. Finally
 * it writes the engine's state back into the page context, so the next request can continue from
 * the returned Index. Engine failures are logged and reported as a failed, ended import.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using SolraDex.DataMove;
namespace SolraDex.DataMove.Web.ImportData
{
    class ImportShowWindow : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {


            // Convert.ToInt16 gives 0 for a null string and throws on non-numeric or out-of-range
            // text. This runs before the try block, so that throw never becomes the failure
            // message below.
            int Index = Convert.ToInt16(WebCommon.GetContextValue(form, request, "Index"));//循环的起始位置
            string AlertMessage = WebCommon.GetContextValue(form, request, "AlertMessage");
            //人员所属机构

            string OrganForPerson = WebCommon.GetContextValue(form, request, "OrganForPerson");

            //D小类IDS:
            string D_ids = WebCommon.GetContextValue(form, request, "D_ids");

            //D01采集表为
            string D01_ids = WebCommon.GetContextValue(form, request, "D01_ids");
            //D01采集表标记为
            string D01_ids_Rule = WebCommon.GetContextValue(form, request, "D01_ids_Rule");

            //A小类IDS:
            string A_ids = WebCommon.GetContextValue(form, request, "A_ids");

            //B小类IDS:
            string B_ids = WebCommon.GetContextValue(form, request, "B_ids");

            //B01采集表为
            string B01_ids = WebCommon.GetContextValue(form, request, "B01_ids");
            //B01采集表标记为
            string B01_ids_Rule = WebCommon.GetContextValue(form, request, "B01_ids_Rule");

            string ForlderPath = WebCommon.GetContextValue(form, request, "ForlderPath");
            string logFileName = WebCommon.GetContextValue(form, request, "logFileName");

            // Keyed by table code with the RULEA marker removed. It is handed to the engine, and
            // the engine's table is what goes back to the page as "ht".
            Hashtable RuleHashTable = new Hashtable();

            Hashtable SortHashTable = new Hashtable();

            // Passed to the engine empty; nothing in this method fills it.
            Hashtable GangweiHashtable = new Hashtable();
            // Built from the logFileName carried in the request; the engine's log file name is
            // written back under the same key.
            WriteLog log = new WriteLog(logFileName, "开始另一次事务转换");
            log.WriteLoge("获取参数:Index=" + Index);
            log.WriteLoge("获取参数:AlertMessage=" + AlertMessage);
            log.WriteLoge("获取参数:OrganForPerson=" + OrganForPerson);
            log.WriteLoge("获取参数:D_ids=" + D_ids);
            log.WriteLoge("获取参数:D01_ids=" + D01_ids);
            log.WriteLoge("获取参数:D01_ids_Rule=" + D01_ids_Rule);
            log.WriteLoge("获取参数:A_ids=" + A_ids);
            log.WriteLoge("获取参数:B_ids=" + B_ids);
            log.WriteLoge("获取参数:B01_ids=" + B01_ids);
            log.WriteLoge("获取参数:B01_ids_Rule=" + B01_ids_Rule);
            log.WriteLoge("获取参数:ForlderPath=" + ForlderPath);
            log.WriteLoge("获取参数:logFileName=" + logFileName);
            //逐个循环迁移参数:
            for (int i = 0; i < request.Params.AllKeys.Length; i++)
            {

                // Matches any parameter name containing RULEA in any letter case. Replace strips
                // every occurrence from the upper-cased name, so "ruleA0101" becomes key "0101".
                // Two names reducing to the same code make Hashtable.Add throw, and this loop is
                // outside the try.
                if (request.Params.AllKeys[i].ToString().ToUpper().IndexOf("RULEA") != -1)
                {
                    string cod = request.Params.AllKeys[i].ToString().ToUpper().Replace("RULEA", "");
                    string Param = WebCommon.GetContextValue(form, request, request.Params.AllKeys[i].ToString());
                    log.WriteLoge(cod + " :RuleA=" + Param);
                    RuleHashTable.Add(cod, Param);

                }


                // Same scheme for SORTA; a name holding both markers lands in both tables.
                if (request.Params.AllKeys[i].ToString().ToUpper().IndexOf("SORTA") != -1)
                {
                    string cod = request.Params.AllKeys[i].ToString().ToUpper().Replace("SORTA", "");
                    string Param = WebCommon.GetContextValue(form, request, request.Params.AllKeys[i].ToString());
                    log.WriteLoge(cod + " :SORTA=" + Param);
                    SortHashTable.Add(cod, Param);
                }

            }
            try
            {

                // Results are not returned but read back afterwards from the engine's properties.
                ImportEngine engin = new ImportEngine("", B01_ids, D01_ids, "", B01_ids_Rule, D01_ids_Rule, A_ids, B_ids, D_ids, OrganForPerson, ForlderPath, 2000, Index, "", "", log, RuleHashTable, SortHashTable, GangweiHashtable);


                //专门处理流动党员
                if (engin.FLAGEnd && !engin.FlagLiudong && engin.BagSource == CommonsMethod.BagSource.ComeFromTop)
                {
                    int LiudongNum = ImportPerson.CheckLiuDong(ForlderPath + "\\A01.xml");

                    if (LiudongNum > 0)
                    {
                        // Counts above 200 get the message warning of a longer import; exactly 200
                        // still gets the short one.
                        if (LiudongNum > 200)
                            engin.AlertMessage = "和支部有关的人员已经导入成功，现在开始导入流动党员（" + LiudongNum + "人）,由于数量较多，导入时间将延长！";
                        else
                            engin.AlertMessage = "和支部有关的人员已经导入成功，现在开始导入流动党员（" + LiudongNum + "人）";
                        // The context below then reports an unfinished run with Index -1 instead
                        // of the finished state.
                        engin.FLAGEnd = false;
                        engin.Index = -1;
                    }
                }
                //用于页面的设置
                form.Ctx.Put("Index", engin.Index.ToString());
                // Messages accumulate across passes. The carried-over text is HTML-encoded, its
                // encoded <br> tags are turned back into real breaks, and the engine's new message
                // is appended after a break without encoding.
                form.Ctx.Put("AlertMessage", HttpUtility.HtmlEncode(AlertMessage).Replace("&lt;br&gt;", "<br>") + "<br>" + engin.AlertMessage.ToString());
                form.Ctx.Put("FLAGSuccess", engin.FLAGSuccess.ToString());
                form.Ctx.Put("FLAGEnd", engin.FLAGEnd.ToString());
                form.Ctx.Put("OrganForPerson", engin.OrganForPerson.ToString());
                form.Ctx.Put("D_ids", engin.D_ids.ToString());
                form.Ctx.Put("D01_ids", engin.D01_ids.ToString());
                form.Ctx.Put("D01_ids_Rule", engin.D01_ids_Rule.ToString());
                form.Ctx.Put("A_ids", engin.A_ids.ToString());
                form.Ctx.Put("A01_ids", engin.A01_ids.ToString());
                form.Ctx.Put("A01_ids_Rule", engin.A01_ids_Rule.ToString());
                form.Ctx.Put("B_ids", engin.B_ids.ToString());
                form.Ctx.Put("B01_ids", engin.B01_ids.ToString());
                form.Ctx.Put("B01_ids_Rule", engin.B01_ids_Rule.ToString());
                form.Ctx.Put("ForlderPath", engin.ForlderPath.ToString());
                form.Ctx.Put("logFileName", engin.Log.FFileName);
                form.Ctx.Put("LogZip", engin.LogZipPath);
                form.Ctx.Put("ht", engin.RuleHashTable);
                form.Ctx.Put("Sort", engin.SortHashTable);

            }
            catch (Exception ex)
            {
                // Only AlertMessage and FLAGEnd are set here, so the page sees an ended run; it
                // still uses the "success" forward.
                log.WriteLoge("出现异常在:" + ex.Message.ToString());
                form.Ctx.Put("AlertMessage", "导入失败!");
                form.Ctx.Put("FLAGEnd", "False");
                return mapping.FindForward("success");
            }

            return mapping.FindForward("success");
        }
    }
}
