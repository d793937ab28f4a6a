/*
 * Saves a named query template record built from request values. They are read from the query
 * string when it carries tempID and from the posted form otherwise. A missing display template id
 * is replaced by the template's default, and a stored URL is built from the ids and parameters.
 * The record is saved only if no existing row matches the same template, display template, name
 * and type. On any refusal or failure an ErrInfo message is put in the form context.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Query.Data;
using System.Data;
using System;

namespace SolraDex.Query.Web.Controller
{
    class SaveQueryTemplateAction:SolraDex.ezWeb.Controller.Action
    {
        public SaveQueryTemplateAction()
	    {
               
	    }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //取查询模板保存信息，保存查询模板

            string returnForward = "failure"; //默认值为fauile
            string strtempID = "";
            string strdisplaytempID = "";
            string strqueryName = "";
            string strqueryDesc = "";
            string strparam = "";
            string strresult = "";
            // All five values come from one source: the query string if it has a non-empty tempID,
            // otherwise the posted form.
            if (!string.IsNullOrEmpty(request.QueryString["tempID"]))
            {
                strtempID = request.QueryString["tempID"] ?? "";
                strdisplaytempID = request.QueryString["displaytempID"] ?? "";
                strqueryName = request.QueryString["queryName"] ?? "";
                strqueryDesc = request.QueryString["queryDesc"] ?? "";
                strparam = request.QueryString["param"] ?? "";
            }
            else
            {
                strtempID = request.Form["tempID"] ?? "";
                strdisplaytempID = request.Form["displaytempID"] ?? "";
                strqueryName = request.Form["queryName"] ?? "";
                strqueryDesc = request.Form["queryDesc"] ?? "";
                strparam = request.Form["param"] ?? "";
            }
            //根据tempid取得typeid；
            BAP_QUERY_TEMPLATEDAO templateDao = new BAP_QUERY_TEMPLATEDAO();
            // The type id is looked up from the template id before saving, and it is also part of
            // the duplicate check below.
            string typeID = templateDao.GetTypeID(strtempID);

            //如果displaytempID 为空，取得默认展现模板
            if (strdisplaytempID == "")
            {
                BAP_QUERY_TEMPLATE_RELATIONDAO templaterelationDao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
                strdisplaytempID = templaterelationDao.GetDefaultDisplayTemplateID(strtempID);
            }

            if (strparam != "")
            {
                // The stored URL always ends with ismustpara=0 and is lower-cased as a whole,
                // parameter values included. Example: tempID "T1", display id "D1" and param "a=B"
                // give "tempid=t1&displaytempid=d1&a=b&ismustpara=0".
                strresult = "tempid=" + strtempID + "&displaytempid=" + strdisplaytempID + "&" + strparam+"&ismustpara=0";
                strresult = strresult.ToLower();
            }
            else
            {
                strresult = "tempid=" + strtempID + "&displaytempid=" + strdisplaytempID + "&ismustpara=0";
                strresult = strresult.ToLower();
            }

            if (strtempID != string.Empty)
            {
                // A row with the same template id, display template id, query name and type id
                // counts as a duplicate. Values are quoted with single quotes doubled.
                string strSql1 = "select * From Bap_Query_QueryTemplate where templateID='" + strtempID.Replace("'", "''") + "' and displaytemplateID='" + (strdisplaytempID ?? "").Replace("'", "''") + "'and queryName='" + strqueryName.Replace("'", "''") + "'and TypeID='" + (typeID ?? "").Replace("'", "''") + "'";
                DataTable dt = DataSource.ExecuteQuery(strSql1);
                if (dt.Rows.Count > 0)
                {
                    form.Ctx.Put("ErrInfo", "该模板已存在。\t");
                }
                else
                {
                    try
                    {
                        BAP_QUERY_QUERYTEMPLATEDAO querytemplateDao = new BAP_QUERY_QUERYTEMPLATEDAO();
                        BAP_QUERY_QUERYTEMPLATE querytemplate = new BAP_QUERY_QUERYTEMPLATE();

                        querytemplate.TemplateID = strtempID;
                        querytemplate.DisplayTemplateID = strdisplaytempID;
                        querytemplate.QueryName = strqueryName;
                        querytemplate.QueryDesc = strqueryDesc;
                        querytemplate.TypeID = typeID;
                        querytemplate.URL = strresult;

                        querytemplateDao.Save(querytemplate);
                        // Success is set only after Save returns without throwing. Otherwise
                        // returnForward stays "failure".
                        returnForward = "success";
                    }
                    catch (Exception mye)
                    {
                        form.Ctx.Put("ErrInfo", "添加时出错，不能正确添加数据。\t" + mye.Message);
                    }
                }
            }
            else
            {
                // This branch covers a tempID that was empty in both the query string and the
                // form.
                form.Ctx.Put("ErrInfo", "没有得到相关模板id。 \t ");
            }

            return mapping.FindForward(returnForward);
        }
    }
}
