/*
 * Decides whether data export may proceed by running review checks over the export scope and
 * telling the page the outcome through the action form's context. Execute first calls
 * GetCheckScope, which counts the selected organisations, units and people from
 * DataExport_D01_temp and publishes those counts. If the s_Constant switch is on, Execute loads
 * review templates through GetAllListByReviewType and GetAllListDo. For each template whose main
 * table it recognises, it clears old results, runs the review procedure, records per-object error
 * and reminder flags, and builds display rows with GetCheckError. The page receives canReport
 * "false" as soon as one template yields error rows, and "true" otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Security;
using System.Web;
using System.Web.UI;

using NVelocity.Context;

using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ExportData
{
    /// <summary>
    /// 验证能否进行数据导出检查的动作类
    /// </summary>
    class CanExportDataAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// This field initializer reads the session when the action is constructed, giving ""
        /// when NODE_ID is missing; Execute and
        /// GetAllListByReviewType each read their own copy with + "" as well.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"] + "";

        /// <summary>
        /// 覆写Execute方法
        /// </summary>
        /// <param name="request">The HTTP Request</param>
        /// <param name="response">The HTTP Response</param>
        /// <param name="form">The optional ActionForm</param>
        /// <param name="mapping">The ActionMapping used to select this instance</param>
        /// <returns>返回将用户重定向到相应地址的ActionForward实例</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Any exception in the checks is logged and forwards with canReport "false", so a
            // failed check does not allow export.
            try
            {
                // Runs before the switch is read, so the scope counts reach the page even when
                // checking is turned off.
                GetCheckScope(request, form);

                //判断常量表中是否可以执行检查的开关
                string str = DataSource.ExecuteScalar(@"select CValue from dbo.s_Constant WHERE CName = 'isCheckExportData'") + "";
                // Only the exact text "1" enables the checks. A missing row or a null value
                // becomes "", which skips every template and ends with canReport "true".
                if (str == "1")
                {
                    string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
                    string strShowType = WebCommon.GetContextValue(request, form, "showType");
                    // With no showType in the request, the full view is used. That view is also
                    // the one GetCheckError builds editable reminder inputs for.
                    if (String.IsNullOrEmpty(strShowType))
                    {
                        strShowType = "showall";
                    }

                    // Returns one row per review of type "01" after GetAllListDo has merged
                    // duplicates, sorted by Pindex. Its Reviewid and maintable columns drive the
                    // loop below.
                    DataTable dt = GetAllListByReviewType("01");
                    form.Ctx.Put("ReviewTemplates", dt);
                    
                    // The loop stops at the first template that produces error rows, so templates
                    // later in Pindex order are not run in that case.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        string ids = "";

                        string ReviewID = dr["Reviewid"] + "";
                        string MainTable = dr["maintable"] + "";
                        form.Ctx.Put("maintable", MainTable);

                        // Each recognised main table gets a subquery that selects its key column
                        // over the export scope. For a01 it excludes rows whose BJXA0111 is 'P3'.
                        // Any other main table leaves ids empty, and the template is skipped.
                        if (MainTable.ToLower() == "a01")
                        {
                            ids = " select a01.a00  from a01 where a01.BJXA0111 <> 'P3' and a01.a00 in"
                                        + " (select A00 from A01 where  A01.BJXA0112 IN"
                                        + " (select dmcod from DataExport_D01_temp)) ";
                        }
                        else if (MainTable.ToLower() == "b01")
                        {
                            ids = " select b01.b00  from b01"
                                        + " where b01.b00 in (select b00 " + " from DataExport_B01_temp)";
                        }
                        else if (MainTable.ToLower() == "d01")
                        {
                            ids = " select d01.d00  from d01"
                                        + " where d01.d00 in (select dmcod from DataExport_D01_temp)";
                        }

                        if (!String.IsNullOrEmpty(ids))
                        {
                            // Clears the stored results of every object in scope before new ones
                            // are written. The ids text is embedded as a subquery, so it must
                            // remain valid SQL that selects a single column.
                            DataSource.ExecuteNonQuery(" delete from dbo.s_Review_X00_Result where X00 in (" + ids + ")");

                            DataTable resultTable = null;
                            // Under "showbirth" only the clearing happens: the procedure is not
                            // run, no error rows exist, and this template cannot block the export.
                            if (strShowType != "showbirth")
                            {
                                // @objectBound receives the scope subquery's SQL text, not a list
                                // of values. @orgID is passed as an empty string.
                                SqlParameter[] parms = {
                                    new SqlParameter("@ReviewID",ReviewID),
                                    new SqlParameter("@orgID",""),
                                    new SqlParameter("@NodeID", nodeid),
                                    new SqlParameter("@showType", strShowType),
                                    new SqlParameter("@objectBound", ids)
                                };
                                resultTable = DataSource.ExecuteQuery(
                                      @"proc_YWShenHe_party", CommandType.StoredProcedure, parms);
                                form.Ctx.Put("reviewid", ReviewID);
                                form.Ctx.Put("strShowType", strShowType);
                                form.Ctx.Put("nodeid", nodeid);
                                form.Ctx.Put("ryfw", ids);

                                // The procedure's isremind column splits its rows into errors (0)
                                // and reminders (1). One object can appear in both sets.
                                DataRow[] dataRows_Err = resultTable.Select("isremind=0");
                                DataRow[] dataRows_Rmd = resultTable.Select("isremind=1");
                                for (int j = 0; j < dataRows_Err.Length; j++)
                                {
                                    string objectid = dataRows_Err[j]["objectID"] + "";
                                    // Creates or overwrites the result row for the object with
                                    // HasError 1 and HasRemind 0. Single quotes in the table name
                                    // and the object ID are doubled before they are placed in the
                                    // literal.
                                    DataSource.ExecuteNonQuery(string.Format(@"IF NOT EXISTS(SELECT * from dbo.s_Review_X00_Result WHERE MainTable='{0}' AND X00 ='{1}')
                                    INSERT INTO dbo.s_Review_X00_Result ( X00, MainTable, HasError, HasRemind ) VALUES  ( '{1}',   N'{0}',  {2},{3}) ELSE
                                    UPDATE dbo.s_Review_X00_Result SET HasError ={2},HasRemind={3} 
                                    WHERE MainTable='{0}' AND X00 ='{1}' ", MainTable.Replace("'", "''"), objectid.Replace("'", "''"), 1, 0));
                                
                                }

                                // Reminders are written after errors and only set HasRemind on an
                                // existing row, so an object with both an error row and a reminder
                                // row keeps its error flag.
                                for (int j = 0; j < dataRows_Rmd.Length; j++)
                                {
                                    string objectid = dataRows_Rmd[j]["objectID"] + "";
                                    // HasError 0 is written only when the insert branch creates a
                                    // new row. The update branch leaves it as it is.
                                    DataSource.ExecuteNonQuery(string.Format(@"IF NOT EXISTS(SELECT * from dbo.s_Review_X00_Result WHERE MainTable='{0}' AND X00 ='{1}')
                                    INSERT INTO dbo.s_Review_X00_Result ( X00, MainTable, HasError, HasRemind ) VALUES  ( '{1}',   N'{0}',  {2},{3}) ELSE
                                    UPDATE dbo.s_Review_X00_Result SET HasRemind={3} 
                                    WHERE MainTable='{0}' AND X00 ='{1}' ", MainTable.Replace("'", "''"), objectid.Replace("'", "''"), 0, 1));
                                }

                                // Builds one display row per object from the full procedure
                                // result, errors and reminders together.
                                DataTable allTable = GetCheckError(strShowType, resultTable);
                                // The keys take the main table text exactly as stored, so "A01"
                                // produces keys such as "AllErrA01".
                                form.Ctx.Put("AllErr" + MainTable, dataRows_Err);
                                form.Ctx.Put("AllRmd" + MainTable, dataRows_Rmd);
                                form.Ctx.Put("AllErrRmd" + MainTable, allTable);

                                // Even one error row refuses the export for this request.
                                if (dataRows_Err.Length > 0)
                                {
                                    form.Ctx.Put("canReport", "false");

                                    return mapping.FindForward("success");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Each failure is written to its own log file, named after the current tick count.
                WriteLog wl = new WriteLog(DateTime.Now.Ticks.ToString() + ".bdsofttxt");
                wl.WriteLoge(Ex.Message);
                form.Ctx.Put("canReport", "false");
                return mapping.FindForward("success");
            }

            // Reached when the switch is off, or when no checked template returned error rows.
            form.Ctx.Put("canReport", "true");
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取检查范围
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <param name="form">表单数据</param>
        private static void GetCheckScope(HttpRequest request, ActionForm form)
        {
            //获取导出范围
            string dmcod = WebCommon.GetContextValue(form, request, "ids");
            // The same two request values are handed to D01.GetAllIDsUnder, and the organisation
            // count is then read from DataExport_D01_temp.
            string dmcodThen = WebCommon.GetContextValue(form, request, "idsThen");
            //人员范围
            int organCount = 0;
            //单位范围
            int unitCount = 0;
            //导出【单位】统计
            D01.GetAllIDsUnder(dmcod, dmcodThen);
            // COUNT returns an int, so the direct cast matches the scalar that is returned.
            organCount = (int)DataSource.ExecuteScalar(" select count(dmcod) from DataExport_D01_temp");
            form.Ctx.Put("organCount", organCount);
            IList organIDs = new System.Collections.ArrayList();
            StringBuilder sbp = new StringBuilder();

            // With zero organisations, unitCount, danweiIds, the per-category person counts and
            // ExportPersonDesc are never put into the context.
            if (organCount > 0)
            {
                //单位范围统计
                DataTable dtB01Ids = SolraDex.DataMove.Data.B01.GetB01IdsByOrgan();
                if (dtB01Ids != null && dtB01Ids.Rows.Count > 0)
                {
                    StringBuilder sbo = new StringBuilder();
                    // Joins the first column of every unit row with commas, for example 7 and 9
                    // become "7,9,". The result is passed to CommonsMethod.GetLastSignDelete with
                    // "," before it is published.
                    for (int i = 0; i < dtB01Ids.Rows.Count; i++)
                    {
                        sbo.Append(dtB01Ids.Rows[i][0]).Append(",");
                    }
                    form.Ctx.Put("danweiIds", CommonsMethod.GetLastSignDelete(sbo.ToString(), ","));
                    unitCount = dtB01Ids.Rows.Count;
                    form.Ctx.Put("unitCount", unitCount);
                }
                else
                {
                    form.Ctx.Put("unitCount", 0);
                }

              
                //导出【人员】统计,求出所有相关人
                string whereSql = string.Empty;
                whereSql = " select dmcod from DataExport_D01_temp";
                // The base subquery over the scoped organisations is passed to A01.getPersonCount,
                // and the SQL that call returns is what runs next.
                whereSql = A01.getPersonCount(whereSql);
                DataTable dt = DataSource.ExecuteQuery(whereSql);
                // The counts are published only when the query returns exactly six rows. Each
                // row's first column becomes a context key and its second column the value.
                if (dt != null && dt.Rows.Count == 6)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        form.Ctx.Put(dt.Rows[i][0] + "", dt.Rows[i][1]);
                    }
                }

                // Five single-row subqueries are cross-joined into one row. Each counts A01 rows
                // whose bjxa0112 is in the export scope and also has PartyMana.CanMana=1: first
                // the total, then the bjxa0111 values P1 to P4. Appending "" turns a null result
                // into an empty string.
                string _ExportPersonDesc = DataSource.ExecuteScalar(@"SELECT
                            '上报人数'+LTRIM(STR(a.total))+'名，其中党员'+LTRIM(STR(b.P1))+'名、申请入党' 
                            +LTRIM(STR(c.P2))+'名、减员与调出人员'
                            +LTRIM(STR(d.P3))+'名、流动党员'
                            +LTRIM(STR(e.P4))+'名。' [PersonDesc]
                             FROM (
                               SELECT COUNT(1) [total] FROM A01 
                               WHERE bjxa0112 IN (
                               SELECT DmCod FROM dbo.DataExport_D01_temp WHERE DmCod IN
                                   (SELECT dmcod FROM dbo.PartyMana WHERE CanMana=1)) 
                               ) a,
                              (SELECT COUNT(1) [P1] FROM A01
                              WHERE bjxa0112 IN (
                              SELECT DmCod FROM dbo.DataExport_D01_temp WHERE DmCod IN
                                  (SELECT dmcod FROM dbo.PartyMana WHERE CanMana=1)) 
                              AND bjxa0111='P1') b,
                              (SELECT COUNT(1) [P2] FROM A01
                              WHERE bjxa0112 IN (
                              SELECT DmCod FROM dbo.DataExport_D01_temp WHERE DmCod IN
                                  (SELECT dmcod FROM dbo.PartyMana WHERE CanMana=1)) 
                              AND bjxa0111 = 'P2') c,
                              (SELECT COUNT(1) [P3] FROM A01
                              WHERE bjxa0112 IN (
                              SELECT DmCod FROM dbo.DataExport_D01_temp WHERE DmCod IN
                                  (SELECT dmcod FROM dbo.PartyMana WHERE CanMana=1)) 
                              AND bjxa0111='P3') d,
                              (SELECT COUNT(1) [P4] FROM A01
                              WHERE bjxa0112 IN (
                              SELECT DmCod FROM dbo.DataExport_D01_temp WHERE DmCod IN
                                  (SELECT dmcod FROM dbo.PartyMana WHERE CanMana=1)) 
                              AND bjxa0111='P4') e
                               ")+"";
                form.Ctx.Put("ExportPersonDesc", _ExportPersonDesc);
            }
        }
        
        /// <summary>
        /// Collapses the procedure's rows into one row per object. Rows for an object must be
        /// consecutive, and the first of them must carry epcount equal to the number of those rows.
        /// Within an object, rows with the same inputtemplateid must also be consecutive to share
        /// one Error element.
        /// </summary>
        private static DataTable GetCheckError(string strShowType,DataTable dt)
        {
            DataTable allTable = new DataTable();
            // Clone copies only the schema. New rows are then filled by position, so the first
            // seven result columns receive the values built below.
            allTable = dt.Clone();

            string objectid_temp = "";
            int rows = dt.Rows.Count;
            for (int j = 0; j < dt.Rows.Count;j++ )
            {
                DataRow _temp = dt.Rows[j];
                string objectid = _temp["objectID"]+"";
                // A row whose objectID equals the previous group's objectID is passed over, and
                // the loop moves on by one row.
                if (objectid_temp != objectid)
                {
                    objectid_temp = objectid;
                    // Columns 1 and 2 are read by position, so they depend on the procedure's
                    // column order.
                    string road = _temp[1] + "";
                    string name = _temp[2] + "";
                    string order = _temp["orderby"] + "";
                    string errdsc = _temp["错误说明"] + "";
                    string remindInfo = "";
                    string resultErr = "";
                    string rowMainTable = "";
                    
                    // Jumps over the whole group. For example, j=3 with epcount=4 covers rows 3 to
                    // 6, sets j to 6, and the loop's j++ resumes at 7.
                    int epcount = int.Parse(_temp["epcount"].ToString());
                    int i_start = j;
                    int i_end = j + epcount;
                    j = i_end-1;
                    string epid_temp = "";

                    for (int i = i_start; i < i_end; i++)
                    {

                        DataRow tempDr = dt.Rows[i];

                        string tempid = tempDr["TemplateID"]+"";
                        string MainTable = tempDr["maintable"] + "";

                        string isremind = tempDr["isremind"] + "";
                        string epid = tempDr["inputtemplateid"] + "";
                        string epname = tempDr["name"] + "";
                        string epurl = tempDr["url"] + "";

                        string suggestion = tempDr["suggestion"] + "";
                        if (suggestion == "")
                        {
                            suggestion = "情况属实";
                        }

                        // Backslashes in the URL are doubled before the URL is written into the
                        // Error element's url attribute.
                        epurl = epurl.Replace("\\", "\\\\");

                        string errinfo = tempDr["errdsc"] + "";
                        string dzid = objectid + ":" + tempid;

                        string errinfo_0 = tempDr["错误说明"] + "";

                        // Every message except the group's last is followed by a line break.
                        string split = (i == i_end - 1) ? "" : "</br>";


                        string errmsg = "";
                        string errtext = "";
                        string resultInputTemplateErr = "";

                        // With no errdsc, the fallback description is used: any "·" is removed and
                        // one is put at the front, so "·x·y" becomes "·xy".
                        if (errinfo == "")
                        {
                            errtext = "·" + errinfo_0.Replace("·", "");
                            errmsg = EncodeHtml(errtext) + split;
                        }
                        else
                        {
                            // Only the last comma is removed, so "a,b,c" becomes "·a,bc". If there
                            // is no comma, or only one at index 0, errtext stays "" and the
                            // message is empty.
                            int errinfo_1 = errinfo.LastIndexOf(',');
                            if (errinfo_1 > 0)
                            {
                                errtext = "·" + errinfo.Substring(0, errinfo_1) + errinfo.Substring(errinfo_1 + 1);
                                errmsg = EncodeHtml(errtext) + split;
                            }
                        }

                        string errdsc_temp = errtext.Replace("</br>", "");
                        string dzidHtml = EncodeHtml(dzid);
                        string suggestionHtml = EncodeHtml(suggestion);

                        // A boolean column converts to "True" or "False", which is why the value
                        // is lowercased before the comparison.
                        if (isremind.ToLower() == "true")
                        {
                            // The trailing break is removed so that it does not end up inside the
                            // reminder's div.
                            if (errmsg.EndsWith("</br>"))
                            {
                                errmsg = errmsg.Substring(0, errmsg.Length - 5);
                            }

                            // In the full view the reminder gets a text box holding its suggestion
                            // and a submit button with remindtype 1. Any other view except
                            // "showbirth" shows the suggestion in red, with a cancel button of
                            // remindtype 0.
                            if (strShowType == "showall")
                            {
                                errmsg = "<div id = '" + dzidHtml + "'> " + errmsg + "&nbsp;&nbsp;<input type = 'text' id='" + dzidHtml + "_text' value = '" + suggestionHtml + "'/>" +
                                    "&nbsp;&nbsp;<input type='button' keyvalue = '" + dzidHtml + "' remindtype = '1' class = 'button' onclick='DontRemind(this)' value='提交说明' />" +
                                    "</div>";
                            }
                            else if (strShowType == "showbirth")
                            {
                                errmsg =  "<div id = '" + dzidHtml + "'> " + errmsg + "&nbsp;&nbsp;<input type='button' keyvalue = '" + EncodeHtml(objectid)
                                                                    + "' class = 'button' onclick='UpdatePersonPhoto(this.keyvalue);' value='更新照片' />" +
                                                                    "</div>";
                            }
                            else
                            { 
                                errmsg = "<div id = '" + dzidHtml + "'> " + errmsg + "&nbsp;&nbsp;<span style='color:red'>(<span id = '" + dzidHtml + "_span'>"+suggestionHtml+"</span>)</span>"
                                +"<input type='button' keyvalue = '" + dzidHtml + "' remindtype = '0' class = 'button' onclick='DontRemind(this)' value='取消说明'> "
                                +"</div>";
                            }
                        }

                      
                        // Escaping < and > means a "]]>" in the text cannot close the CDATA
                        // section early.
                        errdsc_temp = errdsc_temp.Replace("<", "&lt;").Replace(">", "&gt;");

                        // A new Error element starts whenever inputtemplateid changes. Because
                        // this string is reset for each row, the previous Error's closing tag is
                        // placed at the start of the next one.
                        if (epid_temp != epid)
                        {
                            if (epid_temp != "") resultInputTemplateErr += "</Error>";
                            epid_temp = epid;

                            resultInputTemplateErr = resultInputTemplateErr + "<Error id='" + SecurityElement.Escape(epid) + "' name='" + SecurityElement.Escape(epname) + "' url='" + SecurityElement.Escape(epurl) + "'><Message id = '" + SecurityElement.Escape(tempid) + "' isShow = 'true'><![CDATA[" + errdsc_temp + "]]></Message>";
                        }
                        else
                        {
                            resultInputTemplateErr = resultInputTemplateErr + "<Message id = '" + tempid + "' isShow = 'true'><![CDATA[" + errdsc_temp + "]]></Message>";
                        }

                        // A message already contained in remindInfo, including an empty one, is
                        // not appended again.
                        if (!remindInfo.Contains(errmsg))
                        {
                            remindInfo = remindInfo + errmsg;
                        }
                        else
                        {
                            rows--;
                        }


                        resultErr = resultErr + resultInputTemplateErr;

                        // The group's main table is taken from its last row.
                        rowMainTable = MainTable;

                    }

                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement xmlEle = xmlDoc.CreateElement("InputTemplateError");
                    // The closing tag matches the Error left open by the last template; InnerXml
                    // throws on malformed markup, which the caller's catch logs before refusing
                    // the export.
                    xmlEle.InnerXml = resultErr + "</Error>";
                    xmlDoc.AppendChild(xmlEle);
                    // The finished XML is escaped once more, so the row carries it as plain text
                    // rather than markup.
                    resultErr = xmlDoc.InnerXml.Replace("<", "&lt;").Replace(">", "&gt;");

                    DataRow newdr = allTable.NewRow();
                    // The values are placed by position into the cloned schema's first seven
                    // columns, and any remaining columns keep their defaults.
                    newdr.ItemArray = new object[] { objectid, road, name, remindInfo, errdsc, rowMainTable, resultErr };
                    allTable.Rows.Add(newdr);
                }
            }

            return allTable;
        }

        private static string EncodeHtml(string text)
        {
            // Single quotes are encoded as well, because every attribute built from these values
            // is delimited with single quotes.
            return HttpUtility.HtmlEncode(text).Replace("'", "&#39;");
        }

        /// <summary>
        /// 获取报表模函表的数据,按审核类型
        /// </summary>
        /// <param name="reviewType">报表类型:01--审计报表,空或者null则不区分</param>
        /// <returns>报表表的所有数据</returns>
        private DataTable GetAllListByReviewType(string reviewType)
        {
            // Adds the ReviewType column only when it does not exist, so repeating the call on
            // later requests changes nothing.
            DataSource.ExecuteNonQuery("IF NOT EXISTS(select 1 from sys.columns WHERE OBJECT_ID = OBJECT_ID('s_Review') AND name = 'ReviewType') ALTER TABLE dbo.s_Review ADD ReviewType NVARCHAR(2) ");
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            // An empty reviewType applies no filter. Any other value is placed in the SQL as a
            // literal.
            string subwhere = reviewType == "" ? "" : " and sr.ReviewType='" + reviewType + "' ";
            DataTable dt = GetAllListDo(nodeid, subwhere);
            return dt;            
        }

        /// <summary>
        /// 导出校模函主表的数据
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="subwhere"></param>
        /// <returns></returns>
        private static DataTable GetAllListDo(string nodeid, string subwhere)
        {
            //考虑NODEID为国家层
            string sql = @" select sr.*,t.templatename,t.maintable,t.mainfield ,t.joinsql,t.wheresql,tr.templateid as xhtemplateid,ctype.codeid,ctype.codename"
                       + " from s_review sr inner join bap_query_template t on t.templateid=sr.templateid"
                       + " inner join s_review_template_r tr on tr.reviewid=sr.reviewid"
                       + " inner join bap_query_template_group_r gr on gr.querytemplateid = tr.templateid"
                       + " inner join bap_ct_query_template_type ctype on ctype.codeid=gr.groupid"
                       +" where (sr.nodeid ='"+nodeid+"' or sr.nodeid='00000000-0000-0000-0000-000000000000')"
                    + subwhere       
                    + @"and ctype.systemid='2000' order by sr.pindex,sr.reviewid";                       
            // Returns one row per review per linked check template. Rows qualify for the session's
            // node or for the fixed shared node id, and only for code types in system 2000.
            DataTable dt = DataSource.ExecuteQuery(sql);

            DataTable resDt = new DataTable();
            DataColumn dc = new DataColumn("Reviewid");
            resDt.Columns.Add(dc);
            dc = new DataColumn("Name");
            resDt.Columns.Add(dc);
            dc = new DataColumn("TemplateId");
            resDt.Columns.Add(dc);
            dc = new DataColumn("Pindex");
            // Pindex is typed as Int32 so the sorts are numeric, placing 10 after 9 rather than
            // after 1.
            dc.DataType = System.Type.GetType("System.Int32");
            resDt.Columns.Add(dc);
            dc = new DataColumn("templatename");
            resDt.Columns.Add(dc);
            dc = new DataColumn("templatesql");
            resDt.Columns.Add(dc);
            dc = new DataColumn("xhtemplateid");
            resDt.Columns.Add(dc);

            dc = new DataColumn("codeid");
            resDt.Columns.Add(dc);
            dc = new DataColumn("codename");
            resDt.Columns.Add(dc);
            dc = new DataColumn("maintable");
            resDt.Columns.Add(dc);

            foreach (DataRow regetdr in dt.Rows)
            {
                DataRow tempdr = resDt.NewRow();

                string regetxhtemplateid = regetdr["xhtemplateid"] + "";
                string tempTemplateId = regetdr["TemplateId"] + "";
                string maintable = regetdr["maintable"] + "";
                string mainfield = regetdr["mainfield"] + "";
                string wheresql = regetdr["wheresql"] + "";
                string joinsql = regetdr["joinsql"] + "";
                // For maintable a01 and mainfield a00 this gives "select distinct a01.a00 as col1
                // from a01".
                string selfsql = "select  distinct " + maintable + "." + mainfield + " as col1 from " + maintable;
                string joinsql2 = "";
                string wheresql2 = "";
                string templatesql = "";
                //当关联条件不为空值时处理关联条件
                if ((joinsql ?? "") != string.Empty)
                {
                    joinsql2 = joinsql;
                }
                //处理where条件，不为空值时用子查询的形式
                if (wheresql.Length > 5)
                {
                    // A wheresql longer than five characters can shrink below five after
                    // TrimStart. PadRight keeps Substring(0, 5) from throwing in that case.
                    string tempp = wheresql.TrimStart(' ').ToLower().PadRight(5).Substring(0, 5);
                    if (tempp != "where")
                    {
                        // A condition such as "x=1" becomes " where ( x=1 ) ". Text that already
                        // starts with "where" is used unchanged.
                        wheresql2 = " where ( " + wheresql + " ) ";
                    }
                    else
                    {
                        wheresql2 = wheresql;
                    }
                }
                //生成用于查询的子查询语句
                if (wheresql2 != "")
                {
                    // Without a where condition, templatesql stays empty even when joinsql is set.
                    templatesql = selfsql + " " + joinsql2 + wheresql2;

                    // Produces an inner join to the distinct key set, aliased as cdttable and
                    // joined on maintable.mainfield equal to col1.
                    templatesql = " inner join (" + templatesql + ") cdttable  on " + maintable + "." + mainfield + "=cdttable.col1 ";
                }
                else
                {
                    templatesql = "";
                }

                tempdr.ItemArray = new string[] { regetdr["Reviewid"] + "", regetdr["Name"] + "", 
                    tempTemplateId, regetdr["Pindex"] + "", regetdr["templatename"] + "" ,templatesql, regetxhtemplateid 
                ,regetdr["codeid"]+"",regetdr["codename"]+"",maintable};
                resDt.Rows.Add(tempdr);
            }

            //Copy该DataTable实例至DataView实例
            DataView tempview = resDt.DefaultView;
            // Sorting by Pindex and then Reviewid places all rows of one review next to each
            // other, which the merge below depends on.
            tempview.Sort = "Pindex,Reviewid";
            DataTable temptable = tempview.ToTable();

            int rownum = temptable.Rows.Count;
            //将“岗位职务相关”与“干部信息”等相同表数据进行合并
            string temp = "";
            // Walks backwards and folds each row into the row above it when their Reviewid
            // matches. For example, rows 0 to 2 of one review with xhtemplateid a, b and c first
            // give row 1 "b,c" and then row 0 "a,b,c".
            for (int i = rownum - 1; i >= 0; i--)
            {
                string recodename = "";
                string recodeid = "";

                if (i > 0)
                {
                    temp = temptable.Rows[i - 1]["Reviewid"].ToString();
                    recodename = temptable.Rows[i - 1]["codename"].ToString().Replace("\t", "");
                    recodeid = temptable.Rows[i - 1]["codeid"].ToString();
                }

                // At i=0, temp still holds row 0's Reviewid from the previous pass, so the match
                // succeeds and the inner i != 0 guard is what prevents the merge.
                if (temp == temptable.Rows[i]["Reviewid"].ToString())
                {

                    if (i != 0)
                    {
                        string new_codename = temptable.Rows[i]["codename"].ToString().Replace("\t", "");
                        string new_codeid  = temptable.Rows[i]["codeid"].ToString();
                        temptable.Rows[i - 1]["xhtemplateid"] = temptable.Rows[i - 1]["xhtemplateid"] + "," + temptable.Rows[i]["xhtemplateid"];

                        if (new_codename!="" && recodename!="")
                        {
                            // Prepends the later row's accumulated name unless it already contains
                            // this row's name. For example, "B" over "A" gives "B,A", while "A,B"
                            // over "A" gives "A,B".
                            if(new_codename.IndexOf(recodename)<0)
                            {
                                recodename=new_codename+","+recodename;
                            }
                            else
                            {
                                recodename=new_codename;
                            }

                            temptable.Rows[i-1]["codename"]=recodename;
                        }

                        if (recodeid != "" && new_codeid != "")
                        {
                            if (new_codeid.IndexOf(recodeid) < 0)
                            {
                                recodeid = new_codeid + "," + recodeid;
                            }
                            else
                            {
                                recodeid = new_codeid;
                            }

                            temptable.Rows[i - 1]["codeid"] = recodeid;
                        }

                        // Deleting row i leaves the indexes of the earlier rows unchanged, so the
                        // backward walk continues correctly.
                        temptable.Rows[i].Delete();
                    }
                }
            }
            DataView legalview = temptable.DefaultView;
            // After merging, the rows are ordered by Pindex alone.
            legalview.Sort = "Pindex asc";
            DataTable legaltable = legalview.ToTable();
            return legaltable;
        }
    }
}
