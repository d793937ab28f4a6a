/*
 * Lists review-result problems for one review and node, one output row per pkey, for a
 * review-check page. A SQL template is filled twice. A narrow version selecting only key_order and
 * pkey goes to CheckGWYTemplateAction.GetPageResult, which picks the current page. A wide version
 * is then inner-joined to that page's SqlUse, or left unjoined when isshowall is "1". The wide
 * rows are folded per pkey into HTML descriptions and an escaped error XML and stored in
 * resultTable. The view receives that table, paging flags and counts through form.Ctx, and any
 * exception becomes the errCountInfo message.
 */
using System;
using System.Data;
using System.Xml;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.UI;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;
namespace SolraDex.Query.Web.Controller
{
    class CheckGWYdanweiTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            string nodeid = QueryWebCommon.GetContextValue(request, form, "nodeid");
            string showType = QueryWebCommon.GetContextValue(request, form, "showType");//show、showall、showremind,showbirth
            string inputTemplateListXML = "";
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string isshowall = QueryWebCommon.GetContextValue(form, request, "isshowall");
            // The right text is placed unquoted inside "rt.pkey in (...)", so it is used as a list
            // or subquery of pkeys, not as a single value.
            string personRight = UserRight.GetOfficerUnitRight(nodeid);
            string bll_showinputtemplate = "1";
            // The column order here must match the ten values written into ItemArray when each
            // grouped row is built.
            DataTable resultTable = new DataTable();
            DataColumn newCol;
            newCol = new DataColumn("A00");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("TemplateID");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("MainTable");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("url");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("姓名");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("单位名称");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("错误说明");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("xml");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("orderby");
            resultTable.Columns.Add(newCol);
            newCol = new DataColumn("csDmcpt");
            resultTable.Columns.Add(newCol);
            string strSQL = "";
            string ResultSql = "";
            // Only showall (t.ispass = 0) and showremind (t.ispass = 1) assign a query, and the
            // two texts are otherwise the same. {3} takes the select list, {4} a join and {5} an
            // order by.
            if (showType == "showall")
            {
                strSQL = "SELECT distinct {3}  FROM s_Review_Result_Detail rt\r\n                                             inner join \r\n                                            (\r\n                                            select tr.rid,isnull(dc.ispass,0) as ispass,dc.suggestion from s_review_result_detail tr\r\n                                            left join BAP_DATACHECK_REMIND dc on dc.a00=tr.pkey  and dc.templateid=tr.templateid\r\n                                            where tr.reviewid='{0}' and tr.nodeid='{2}' \r\n                                            ) t on rt.rid=t.rid {4}\r\n                                             where rt.nodeid='{2}' and rt.reviewid='{0}' and rt.pkey in ({1}) and rt.IsRemind<>2 and t.ispass =0 {5}";
            }
            else if (showType == "showremind")
            {
                strSQL = "SELECT distinct {3} FROM s_Review_Result_Detail rt\r\n                                             inner join \r\n                                            (\r\n                                            select tr.rid,isnull(dc.ispass,0) as ispass,dc.suggestion from s_review_result_detail tr\r\n                                            left join BAP_DATACHECK_REMIND dc on dc.a00=tr.pkey  and dc.templateid=tr.templateid\r\n                                            where tr.reviewid='{0}' and tr.nodeid='{2}' \r\n                                            ) t on rt.rid=t.rid {4}\r\n                                             where rt.nodeid='{2}' and rt.reviewid='{0}' and rt.pkey in ({1}) and rt.IsRemind<>2 and t.ispass =1 {5}";
            }
            // Single quotes are doubled because these values go inside quoted SQL literals, and a
            // null becomes an empty string.
            string safeReviewid = (reviewid ?? "").Replace("'", "''");
            string safeNodeid = (nodeid ?? "").Replace("'", "''");
            // Passing the literal strings "{0}" and "{1}" for {4} and {5} keeps two placeholders
            // in ResultSql. The second string.Format below fills them with the page join and the
            // order by.
            ResultSql = string.Format(strSQL, safeReviewid, personRight, safeNodeid, "rt.*,t.ispass,t.suggestion", "{0}", "{1}");
            // The narrow form selects only key_order and pkey, with no join or order. This gives
            // the distinct key list that the pager counts and splits into pages.
            strSQL = string.Format(strSQL, safeReviewid, personRight, safeNodeid, "key_order,pkey", "", "");
            // Empty paging values default to 20 rows per page and page 1.
            pagesize = (pagesize == "") ? "20" : pagesize;
            curpage = (curpage == "") ? "1" : curpage;
            CheckGWYTemplateAction temp = new CheckGWYTemplateAction();
            DQueryResult dqueryResult = temp.GetPageResult(pagesize, curpage, isshowall, strSQL, " key_order", "");
            int pageCount = dqueryResult.PageCount;

            // Joining on fwt.pkey limits the detail rows to the pkeys of the current page, so one
            // page may yield more detail rows than pagesize.
            string resultSQL = " inner join (" + dqueryResult.SqlUse + ") fwt on fwt.pkey=rt.pkey ";
            string orderby = "order by rt.key_order,rt.pkey,rt.inputtemplateid ";
            // When isshowall is "1" the join is dropped, every matching row is read and pageCount
            // is forced to 1. The pager's total still feeds AllCount.
            if (isshowall != "1")
            {
                ResultSql = string.Format(ResultSql, resultSQL, orderby);
            }
            else//如果是显示全部，则不需要分页
            {
                ResultSql = string.Format(ResultSql, "", orderby);
                pageCount = 1;
            }
            DataTable resultdt = DataSource.ExecuteQuery(ResultSql);

            try
            {
                string prepage = "";
                string nextpage = "";
                // curpage is parsed inside the try, so a non-numeric value ends in the catch
                // message. For curpage 1 and pageCount 3, prepage stays empty and nextpage becomes
                // "yes".
                if (int.Parse(curpage) - 1 > 0)
                {
                    prepage = "yes";
                }
                if (int.Parse(curpage) + 1 <= pageCount)
                {
                    nextpage = "yes";
                }

                form.Ctx.Put("pagesize", pagesize);
                form.Ctx.Put("curpage", curpage);
                form.Ctx.Put("AllCount", dqueryResult.Total.ToString());
                form.Ctx.Put("pagecount", pageCount.ToString());
                form.Ctx.Put("prepage", prepage);
                form.Ctx.Put("nextpage", nextpage);
                form.Ctx.Put("reviewid", reviewid);
                form.Ctx.Put("showtype", showType);
                form.Ctx.Put("nodeid", nodeid);



                // The order by key_order, pkey, inputtemplateid puts the rows of one pkey next to
                // each other. The loop depends on that, because it takes pccount consecutive rows
                // starting at i as one group.
                string oldpkey = "";
                // errorinfocount starts at the raw row count and drops by one for every
                // description already present in its group.
                int errorinfocount = resultdt.Rows.Count;
                for (int i = 0; i < resultdt.Rows.Count; i++)
                {
                    DataRow dr = resultdt.Rows[i];
                    string pkey = dr["pkey"] + "";
                    if (oldpkey != pkey)
                    {
                        oldpkey = pkey;
                        string keyname = dr["keyname"] + "";
                        string A02_A0215_All_MingCe = dr["A02_A0215_All_MingCe"] + "";
                        string orderby2 = dr["key_order"] + "";
                        string csDmcpt = "";
                        string desc = "";
                        string errorxml = "";
                        // DataTable.Select counts every row with this pkey in the whole result.
                        // That equals the group length only while those rows are adjacent.
                        int pccount = resultdt.Select("pkey='" + pkey + "'").Length;

                        // Setting i to end - 1 lets the outer i++ land on the next group's first
                        // row. With i = 0 and pccount = 3, rows 0 to 2 are read and the next pass
                        // starts at row 3.
                        int start = i;
                        int end = i + pccount;
                        i = end - 1;
                        // This is reset per pkey so that each group's XML opens its own first
                        // Error element.
                        string oldInputTemplateID = "";
                        for (int j = start; j < end; j++)
                        {
                            DataRow dr2 = resultdt.Rows[j];

                            string TemplateID = dr2["TemplateID"] + "";
                            string MainTable = dr2["maintable"] + "";
                            string isremind = dr2["isremind"] + "";
                            string InputTemplateID = dr2["inputtemplateid"] + "";
                            string inputTemplateName = dr2["inputtemplatename"] + "";
                            string inputTemplateUrl = dr2["inputtemplateurl"] + "";
                            string suggestion = dr2["suggestion"] + "";
                            // An empty suggestion is replaced by a fixed prompt text, which is
                            // then shown in the input or span below.
                            if (suggestion == "")
                            {
                                suggestion = "请填写具体原因";
                            }
                            // Backslashes in the URL are doubled before it goes into the error
                            // XML.
                            inputTemplateUrl = inputTemplateUrl.Replace("\\", "\\\\");

                            string errDesc = dr2["errdesc"] + "";
                            string key = pkey + ":" + TemplateID + "";//为对应样式表中KEY值
                            string strTemplateDesc = dr2["templatedesc"] + "";
                            // Every description line except the last one in the group ends with a
                            // </br> separator.
                            string br = (j == end - 1) ? "" : "</br>";
                            string curdesc = "";
                            string inputerrorxml = "";

                            if (errDesc == "")
                            {
                                #region 错误说明
                                // Any existing "·" marks are stripped from the template
                                // description, and a single one is put in front.
                                curdesc = "·" + strTemplateDesc.Replace("·", "") + br;
                                #endregion

                            }
                            else
                            {
                                #region 多个的情况
                                // Only the last comma is removed, and only when it is not the
                                // first character. "a,b,c" gives "·a,bc", while ",x" stays "·,x".
                                int index = errDesc.LastIndexOf(',');
                                if (index > 0)
                                {
                                    curdesc = "·" + errDesc.Substring(0, index) + errDesc.Substring(index + 1) + br;
                                }
                                else
                                {
                                    curdesc = "·" + errDesc + br;
                                }
                                #endregion
                            }

                            // origdesc is a plain-text copy of the line without the separator and
                            // is used for the XML message, while curdesc may still get HTML
                            // markup.
                            string origdesc = curdesc.Replace("</br>", "");
                            // Rows with isremind "1" get controls chosen by showType. showall
                            // shows an editable suggestion with a submit button (remindtype 1).
                            // showbirth shows a photo update button keyed by pkey. Any other value
                            // shows the suggestion in red with a cancel button (remindtype 0) and
                            // also appends it to the XML text.
                            if (isremind.ToLower() == "1")
                            {
                                //就提示忽略提示的话，那么就需要取消</br>来样式较好看点
                                if (curdesc.EndsWith("</br>"))
                                {
                                    // Five characters is the length of "</br>", so the separator
                                    // is dropped before the line is wrapped in a div.
                                    curdesc = curdesc.Substring(0, curdesc.Length - 5);
                                }
                                if (showType == "showall")
                                {
                                    curdesc = "<div id = '" + key + "'> " + curdesc + "&nbsp;&nbsp;<input type = 'text' id='" + key + "_text' value = '" + HttpUtility.HtmlEncode(suggestion) + "'/>&nbsp;&nbsp;<input type='button' keyvalue = '" + key + "' remindtype = '1' class = 'button' onclick='DontRemind(this)' value='提交说明' /></div>";
                                }
                                else if (showType == "showbirth")
                                {
                                    curdesc = "<div id = '" + key + "'> " + curdesc + "&nbsp;&nbsp;<input type='button' keyvalue = '" + pkey + "' class = 'button' onclick='UpdatePersonPhoto(this.keyvalue);' value='更新照片' /></div>";
                                }
                                else
                                {
                                    curdesc = "<div id = '" + key + "'> " + curdesc + "&nbsp;&nbsp;<span style='color:red'>(<span id = '" + key + "_span'>" + HttpUtility.HtmlEncode(suggestion) + "</span>)</span><input type='button' keyvalue = '" + key + "' remindtype = '0' class = 'button' onclick='DontRemind(this)' value='取消说明'> </div>";
                                    origdesc = origdesc + "(" + suggestion + ")";
                                }
                            }
                            // Angle brackets are entity-escaped even though the text goes into a
                            // CDATA section.
                            origdesc = origdesc.Replace("<", "&lt;").Replace(">", "&gt;");
                            #region 处理填报表错误xml
                            // A new Error element opens whenever inputtemplateid changes inside
                            // the group, and the previous one is closed first. The last one is
                            // closed when the root element is assembled.
                            if (oldInputTemplateID != InputTemplateID)
                            {
                                if (oldInputTemplateID != "") inputerrorxml += "</Error>";
                                oldInputTemplateID = InputTemplateID;
                                inputerrorxml += "<Error id='" + InputTemplateID + "' name='" + System.Security.SecurityElement.Escape(inputTemplateName) + "' url='" + System.Security.SecurityElement.Escape(inputTemplateUrl) + "'><Message id = '" + TemplateID + "' isShow = 'true'><![CDATA[" + origdesc + "]]></Message>";
                            }
                            else
                            {
                                inputerrorxml += "<Message id = '" + TemplateID + "' isShow = 'true'><![CDATA[" + origdesc + "]]></Message>";
                            }
                            // Contains is a substring test. A line already inside desc is not
                            // repeated, and it is taken off errorinfocount.
                            if (!desc.Contains(curdesc))
                            {
                                desc += curdesc;
                            }
                            else
                            {
                                errorinfocount--;
                            }
                            #endregion
                            errorxml += inputerrorxml;
                        }

                        #region 构造整个错误xml
                        // Assigning InnerXml parses the fragment under an InputTemplateError root,
                        // and malformed text throws into the catch. The finished XML is then
                        // entity-escaped so the view can embed it as text.
                        XmlDocument doc = new XmlDocument();
                        XmlElement element = doc.CreateElement("InputTemplateError");
                        element.InnerXml = errorxml + "</Error>";
                        doc.AppendChild(element);
                        errorxml = doc.InnerXml.Replace("<", "&lt;").Replace(">", "&gt;");
                        #endregion

                        // pkey fills A00, keyname fills 姓名 and the row's key_order fills orderby.
                        // TemplateID, MainTable, url and csDmcpt stay empty.
                        DataRow dr3 = resultTable.NewRow();
                        dr3.ItemArray = new object[] { pkey, "", "", "", 
                                                keyname, A02_A0215_All_MingCe, desc, errorxml,orderby2,csDmcpt};
                        resultTable.Rows.Add(dr3);
                    }

                }

                // aa is the number of grouped rows, one per pkey.
                int aa = resultTable.Rows.Count;
                form.Ctx.Put("rowcount", aa.ToString());
                form.Ctx.Put("excelxml", "yes");
                form.Ctx.Put("dtresult", resultTable);
                form.Ctx.Put("showinputtemplate", bll_showinputtemplate);

                // The summary is wrapped in ◎ marks. With isshowall "1", aa = 2 and errorinfocount
                // = 5 it reads "◎共2个单位  共5条错误◎".
                if (isshowall == "1" && aa > 0)
                {
                    inputTemplateListXML += "共" + aa.ToString() + "个单位  ";
                }
                if (errorinfocount > 0)
                {
                    inputTemplateListXML += "共" + errorinfocount.ToString() + "条错误";
                }
                inputTemplateListXML = "◎" + inputTemplateListXML + "◎";
                form.Ctx.Put("errorcount", errorinfocount);
                form.Ctx.Put("personcount", aa);


            }
            catch (Exception ex)
            {
                // The exception message replaces the summary in the same ◎ format. Context values
                // put before the failure stay set.
                inputTemplateListXML = "◎" + ex.Message + "◎";
            }

            form.Ctx.Put("errCountInfo", inputTemplateListXML);
            return mapping.FindForward("success");
        }
    }
}
