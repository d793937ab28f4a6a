/*
 * Serves the data for one select element per request. It reads a lowercased "type" plus
 * selected_id, id and dmgrp from the form or request, picks a SQL query by that type, and runs it
 * through DataSource.ExecuteQuery. The resulting table goes into form.Ctx as "DataTable", together
 * with the control "name", an optional "event" attribute string and an optional "Selected_Id",
 * which the view mapped to "success" renders. The three UserRight strings are placed inside the
 * tablelist and fieldlist queries as derived tables, joined on their tblcod, sfdid and FntID
 * columns. An unmatched type leaves the context untouched and still forwards to success.
 */
using System;
using System.Web;
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class DropDownListAction : SolraDex.ezWeb.Controller.Action
    {
        public DropDownListAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 1,组建或取得需要参数
            // The type is lowercased so the case labels below match whatever casing the caller
            // sends; "DmGrp", for example, selects the dmgrp branch.
            string dropdownlisttype = QueryWebCommon.GetContextValue(form, request, "type").ToLower(); // 下拉列表类型
            string selected_id = QueryWebCommon.GetContextValue(form, request, "selected_id");
            string id = QueryWebCommon.GetContextValue(form, request, "id");
            string dmgrp=QueryWebCommon.GetContextValue(form, request, "dmgrp");

            // These rights strings are fetched for every type, although only the tablelist and
            // fieldlist branches use them.
            string fieldsrights = SolraDex.GBXXGL.Web.UserRight.GetFieldsRight(); //取得指定子系统编号下所有地方的权益
            string funrights = SolraDex.GBXXGL.Web.UserRight.GetFunRight();  //取得所有的函数权益
            string infsetrights = SolraDex.GBXXGL.Web.UserRight.GetInfsetRight(); //当前用户的信息集权限
            string sql = ""; //取得数据的sql语句

            System.Data.DataTable dt = new System.Data.DataTable(); // 定义要传值传到下拉列表中的datatable
            #endregion

            switch (dropdownlisttype)
            {
                case "compare":
                    string datatype = QueryWebCommon.GetContextValue(form, request, "datatype");//数据类型
                    // The value column packs four parts separated by '|': operator 3 named Equal
                    // with Operator "=" and Element 1 gives "3|Equal|=|1". The LIKE keeps
                    // operators whose forType contains the datatype text, so an empty datatype
                    // keeps all logical query operators.
                    sql = "SELECT LTRIM(RTRIM(STR(Id))) as id, LTRIM(RTRIM(STR(Id))) + '|' + Name + '|' + Operator + '|' + LTRIM(RTRIM(STR(Element))) AS [value], name FROM QueryOperator where forType like '%" + SqlText(datatype) + "%' and usetyp ='查询' and type ='逻辑' ";
                    dt = DataSource.ExecuteQuery(sql);
                    #region 封装ctx上下文对象
                    form.Ctx.Put("DataTable", dt);
                    // The name is suffixed with id so several compare lists on one page get
                    // distinct names; id "2" gives "fldcompare2".
                    form.Ctx.Put("name", "fldcompare" + id);
                    form.Ctx.Put("event", "onchange='edit()'");
                    // Selected_Id is only set when a value was passed, so otherwise the view gets
                    // no preselection key.
                    if (selected_id.Length > 0)
                    {
                        form.Ctx.Put("Selected_Id", selected_id);
                    }
                    #endregion
                    break;
                case "dmgrp":

                    // The union with an all-empty row adds a blank option, and ordering by id puts
                    // it first because the empty string sorts before any non-empty id.
                    sql = "select '' as id ,'' as value ,'' as name union select DmGrp as id ,DmGrp+'|'+codtbldsc as value , codtbldsc+'  ('+DmGrp+')' as name from S_CodeTableDefine order by id  ";
                    dt = DataSource.ExecuteQuery(sql);
                    #region 封装ctx上下文对象
                    form.Ctx.Put("DataTable", dt);
                    form.Ctx.Put("name", "paradmgrp");
                    if (selected_id.Length > 0)
                    {
                        form.Ctx.Put("Selected_Id", selected_id);
                    }
                    #endregion
                    break;
                case "dmcod":
                    // Here dmgrp names the table itself. It is bracket-quoted with ']' doubled, so
                    // "a]b" becomes [a]]b]. An empty dmgrp skips the branch entirely.
                    if (dmgrp != "")
                    {
                        sql = "select dmcod as id ,dmcod as value,dmcpt as name from [" + (dmgrp ?? "").Replace("]", "]]") + "]";
                        // Any query failure, such as a table that does not exist, is swallowed;
                        // the context then gets no DataTable, and the action still forwards to
                        // success.
                        try
                        {
                            dt = DataSource.ExecuteQuery(sql);
                            #region 封装ctx上下文对象
                            form.Ctx.Put("DataTable", dt);
                            form.Ctx.Put("name", "dmcod" + id);
                            form.Ctx.Put("event", "onchange=''");
                            if (selected_id.Length > 0)
                            {
                                form.Ctx.Put("Selected_Id", selected_id);
                            }
                            #endregion
                        }
                        catch
                        {

                        }
                    }
                    break;
                case "datatype": //数据类型dbcode+'|'+typedesc
                    sql = "select dbcode as id ,dbcode+'|'+typedesc as value , typedesc+'  ('+dbcode+')' as name from s_DataTypes   ";
                    dt = DataSource.ExecuteQuery(sql);
                    #region 封装ctx上下文对象
                    form.Ctx.Put("DataTable", dt);
                    form.Ctx.Put("name", "paradatatype");
                    if (selected_id.Length > 0)
                    {
                        form.Ctx.Put("Selected_Id", selected_id);
                    }
                    #endregion
                    break;
                case "displaytemplatelist":
                    string tempid = "";
                   string basicquerytempid = QueryWebCommon.GetContextValue(form, request, "tempid"); // 所选模板ID
                    string display_templist = QueryWebCommon.GetContextValue(form, request, "displaytempid");//得到显示模板列表
                    string ismustpara = QueryWebCommon.GetContextValue(form, request, "ismustpara");
                    BAP_QUERY_TEMPLATE_RELATIONDAO dis_dao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
                    // Nothing is put into the context when both the tempid and the displaytempid
                    // parameters are empty.
                    if (basicquerytempid != string.Empty || display_templist!="")
                    {
                        if (basicquerytempid != string.Empty)
                        {
                            // Only the part of tempid before the first '|' is used as the template
                            // id; "guid|x" yields "guid".
                            string[] bs = basicquerytempid.Split('|');
                            tempid = bs[0];
                            // Only a GUID-shaped id leads to the filtered query below, and that
                            // query inserts tempid without SqlText.
                            if (QueryWebCommon.IsGuid(tempid))
                            {
                                // When no display template was passed, the template's stored
                                // display template id is used instead, so it can be preselected.
                                if (display_templist == "")
                                {
                                    BAP_QUERY_TEMPLATEDAO templatedao = new BAP_QUERY_TEMPLATEDAO();
                                    display_templist = templatedao.GetBAP_QUERY_DISPLAY_TEMPLATEID(tempid);
                                }
                                sql = "  select  DisplayTemplateId as id, DisplayTemplateId as value ,DisplayTemplateName as name from  BAP_QUERY_DISPLAY_TEMPLATE   ";
                                // Lists the display templates related to the query template, plus
                                // the currently chosen display template even when it is not
                                // related.
                                sql = sql + " where DisplayTemplateId in ( select DisplayTemplateId from BAP_QUERY_TEMPLATE_RELATION where templateid='" + tempid + "') or DisplayTemplateId='" + SqlText(display_templist) + "'";
                            }
                        }
                        else
                        {
                            // With only displaytempid given, every display template is listed,
                            // ordered by groupid.
                            sql = "  select  DisplayTemplateId as id, DisplayTemplateId as value ,DisplayTemplateName as name from  BAP_QUERY_DISPLAY_TEMPLATE  order by groupid ";
                        }
                        if (ismustpara == "0")
                        {
                            // This text is appended as an extra member of the JS object in the
                            // onchange call. tempid "abc" with ismustpara "0" yields
                            // ReloadDisplayTemplate({displaytempid:
                            // this.value,tempid:'abc',ismustpara:'0'}), and any other ismustpara
                            // value appends nothing.
                            ismustpara = ",ismustpara:'0'";
                        }
                        else
                        {
                            ismustpara = "";
                        }
                        dt = DataSource.ExecuteQuery(sql);
                        #region 封装ctx上下文对象
                        form.Ctx.Put("DataTable", dt);
                        form.Ctx.Put("name", "displaytemplist");
                        form.Ctx.Put("event", "onchange=\"ReloadDisplayTemplate({displaytempid: this.value,tempid:'" + JsAttr(tempid) + "'" + ismustpara + "})\"");
                        if (display_templist != string.Empty)//如果视图模板不为空则勾选上
                        {
                            form.Ctx.Put("Selected_Id", display_templist.ToLower());
                        }
                        #endregion
                    }
                    break;
                case "fztj"://获取分组统计值
                    string tblcod = QueryWebCommon.GetContextValue(form, request, "tblcod");
                    string fldcod = QueryWebCommon.GetContextValue(form, request, "fldcod");
                    // The first row, with id '0' and the all-zero GUID as value, is the "no
                    // grouping" option. The remaining rows are the BAP_FieldGroup entries for this
                    // table and field.
                    sql = "select '0' as id,'00000000-0000-0000-0000-000000000000' as value ,'不分组' as [name]  union select ItemID as id ,FieldID as value , FieldDesc as name from BAP_FieldGroup where Tblcod='" + SqlText(tblcod) + "' and Fldcod='" + SqlText(fldcod) + "'";
                    dt = DataSource.ExecuteQuery(sql);
                    #region 封装ctx上下文对象
                    form.Ctx.Put("DataTable", dt);
                    // The control name joins the raw codes, so tblcod "A01" and fldcod "A0101"
                    // give "fzA01A0101".
                    form.Ctx.Put("name", "fz" + tblcod + fldcod);
                    form.Ctx.Put("event", "onchange=\"LoadDivFieldDesc({tblcod:'" + JsAttr(tblcod) + "',fldcod:'" + JsAttr(fldcod) + "'})\"");
                    #endregion
                    break;
                case "tablelist":
                    // Keeps only tables the user has rights to through infsetrights that also have
                    // at least one field flagged IsRCTJ='1' for system 1011. DISTINCT collapses
                    // the one-row-per-field output of the join.
                    sql = "select distinct a.tblcod as value,a.tabledsc as [name] from s_infsetDefine as a inner join s_fieldsdefine as b on a.tblcod = b.tblcod inner join (" + infsetrights + ") as rt on a.tblcod = rt.tblcod inner join s_fielddefine_sysid  as c on b.id = c.s_fielddefineid and c.systemid = '1011' and c.IsRCTJ='1' order by a.tblcod";
                    dt = DataSource.ExecuteQuery(sql);
                    #region 封装ctx上下文对象
                    form.Ctx.Put("DataTable", dt);
                    form.Ctx.Put("name", "tablelist");
                    form.Ctx.Put("event", "onchange=\"LoadFieldList()\"");
                    #endregion
                    break;
                case "fieldlist":
                    tblcod = QueryWebCommon.GetContextValue(form, request, "tblcod");
                    // Unions the rights-filtered fields of the table with the query functions the
                    // user may use. A function's value is "fntname,fldname" with nulls turned into
                    // empty text, so fntname SUM with no fldname gives "SUM,".
                    sql = "select distinct a.fldcod as value,a.fldcpt as [name] from s_FieldsDefine a inner join (" + fieldsrights + ") as b on a.ID = b.sfdid inner join S_FieldDefine_SysID c on a.ID = c.S_FieldDefineID and c.IsRCTJ='1' where a.TblCod='" + SqlText(tblcod) + "' and c.SystemID='1011 ' union select distinct isnull(d.fntname,'')+','+isnull(d.fldname,'') as value,d.fntmode as [name] from s_Qry_Function d inner join (" + funrights + ") as e on d.FntID = e.FntID where d.TblCod = '" + SqlText(tblcod) + "' and d.RCTJEnable='1'";
                    dt = DataSource.ExecuteQuery(sql);
                    #region 封装ctx上下文对象
                    form.Ctx.Put("DataTable", dt);
                    form.Ctx.Put("name", "fieldlist");
                    form.Ctx.Put("event", "onchange=\"LoadFieldGroupTable()\"");
                    #endregion
                    break;
            }

            return mapping.FindForward("success");//将封装好的参数传到相应的模板文件上
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside a SQL literal, so O'Neil becomes O''Neil; null
            // becomes the empty string.
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 编码为HTML事件属性中的JavaScript字符串
        /// </summary>
        private static string JsAttr(string value)
        {
            // Encodes the value as a JavaScript string first and then for an HTML attribute, so it
            // survives both the attribute parse and the JS literal; null becomes the empty string.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value ?? ""));
        }
    }
}
