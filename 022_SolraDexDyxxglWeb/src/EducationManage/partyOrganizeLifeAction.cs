/*
 * Prepares the organization-life print page. Persons default to the organization's list. When
 * OpType contains "edit" and RecordID is a GUID, that list is replaced by the persons already
 * stored in BJJC07 for that BJJD12 record. The page also gets a second person list, header
 * definitions for the attendance fields, the organization id and the first-display marker. Any
 * exception is logged with its stack trace and the page still forwards to success, possibly with
 * only part of the context filled.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using System.Data;
using log4net;

namespace SolraDex.Dyxxgl.Web.EducationManage
{
    /// <summary>
    /// 打印组织生活
    /// </summary>
    class partyOrganizeLifeAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Field codes for the attended and absent columns; their definitions become the header.
        /// </summary>
        private string[] communications = new string[] { "BJJC0727"    //到会人员
                                           ,"BJJC0703"};  //会议缺席人员
        private ILog log = LogManager.GetLogger(typeof(partyOrganizeLifeAction));
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string organId = request.Params["organId"] ?? "";
                string recordID = WebCommon.GetContextValue(form, request, "RecordID");
                string OpType = WebCommon.GetContextValue(form, request, "OpType");
                if ((organId ?? "") == "")
                    organId = String.Concat(form.Ctx.Get("organId"));


                DataTable persons = new DataTable();
                persons = (new A01Dao()).Gets_A01ByOrganID(organId, "P1");

                //如果是编辑有内容的情况
                if (OpType.ToLower().Contains("edit") && WebCommon.IsGuid(recordID))
                {
                    // recordID reaches this query only after the IsGuid check, so it is limited to
                    // GUID form.
                    DataTable dtrecordIDS = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("SELECT DISTINCT A00 from dbo.BJJC07 WHERE BJJD12RecId ='{0}'", recordID));
                    // When the record has no BJJC07 rows, the organization's person list is kept.
                    if (dtrecordIDS != null && dtrecordIDS.Rows.Count > 0)
                    {
                        string[] persion = new string[dtrecordIDS.Rows.Count];
                        for (int i = 0; i < dtrecordIDS.Rows.Count; i++)
                        {
                            // String.Concat turns a database null A00 into an empty string.
                            persion[i] = String.Concat(dtrecordIDS.Rows[i][0]);
                        }
                        persons = (new A01Dao()).Gets_A01ByIds(persion);
                    }
                }
                

                DataTable unpersons = (new A01Dao()).Gets_A01ByOrganID("", "P1");

                s_FieldsDefineDao s_field = new s_FieldsDefineDao();
                DataTable fieldsHeader = s_field.Gets_s_FieldsDefineTableByID(communications);

                form.Ctx.Put("header", fieldsHeader);
                form.Ctx.Put("persons", persons);
                form.Ctx.Put("unpersons", unpersons);
                form.Ctx.Put("organ", organId);
                form.Ctx.Put("first", "first");  //第一次显示页面初始化表格

                
            }
            catch(Exception ex)
            {
                // Only the stack trace is logged, not the message.
                log.Error(ex.StackTrace);
            }
            return mapping.FindForward("success");
        }


    }
}
