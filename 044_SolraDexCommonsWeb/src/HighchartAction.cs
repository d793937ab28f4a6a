/*
 * Renders a chart configuration in two template passes. Execute takes width, height and type from
 * the request when they are non-empty, otherwise keeping the field defaults, then calls
 * GetCharConfigString_Template and puts its result into form.Ctx as "Highchar". That method
 * evaluates a data template named by templatename, runs each SQL entry the template lists, and
 * stores each resulting table in a VelocityContext under the entry's name. getCommonPicConfigXml
 * then evaluates a picture template against that same context, so the chart markup can read the
 * queried tables, the request values and the size settings.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.BAP.Util.DB;
using System.IO;
using System.Web;
using SolraDex.ezWeb;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Util;

namespace SolraDex.Commons.Web
{
    public class HighchartAction : SolraDex.ezWeb.Controller.Action
    {
        public const string DATASOURCE_POSTFIX = ".data.xml";
        public const string PICTURE_CONFIG_POSTFIX = ".html";
        /// <summary>
        /// width, height and type are instance fields set per request in Execute and read later by
        /// getCommonPicConfigXml.
        /// </summary>
        public string width = "300px";
        public string height = "400px";
        public const string DEFAULT_TEMPLATE_PREFIX = "Default";
        public string type = "line";

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string returnStr = "";
            string bindResult = "";
            //取得参数
            if (request["width"] != "" && request["width"] != null)
            {
                this.width = request["width"];
            }
            if (request["height"] != "" && request["height"] != null)
            {
                this.height = request["height"];
            }
            if (request["type"] != "" && request["type"] != null)
            {
                this.type = request["type"];
            }
            //调用方法
            returnStr = GetCharConfigString_Template(request);
            //返回页面
            try
            {
                form.Ctx.Put("Highchar", returnStr);
            }
            catch (Exception ex)
            {
                string exMessage = ex.Message.ToString();
            }
            return mapping.FindForward("success");
        }

        private string GetCharConfigString_Template(HttpRequest request)
        {
            string SQL = "";
            string returnStr = "";
            string templateResult = "";
            string templatename = "", chartType = "";
            templatename = request["templatename"];
            chartType = request["chartType"];
            // For templatename "sales" the data template is
            // AppPath\Resource\Highchart\sales.chartdata.xml.
            string templatepages = SolraDex.ezWeb.Constant.AppPath + @"\Resource\Highchart\" + templatename + ".chartdata.xml";
            //初始化变量
            VelocityContext vctx = new VelocityContext();
            string sUSER_ID = System.Web.HttpContext.Current.Session["USER_ID"] + "";
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            vctx.Put("userid", sUSER_ID);
            vctx.Put("nodeid", nodeid);
            //传值
            foreach (string key in request.QueryString)
            {
                vctx.Put(key, request.QueryString[key]);
            }
            // Request.Params also contains the query string, form, cookie and server variables, so
            // query keys are put twice with the same value, and a request key named userid or
            // nodeid overwrites the session value put above.
            foreach (string key in request.Params)
            {
                vctx.Put(key, request.Params[key]);
            }
            //取到文件显示到XML上
            templateResult = FileUtil.GetFile(templatepages);
            // The data file is itself a template, evaluated before parsing so its SQL entries can
            // depend on session and request values.
            templateResult = VelocityHelper.EvaluateString(vctx, templateResult);
            BindData bd = new BindData();
            bd.LoadFromString(templateResult);
            DataTable temDt = new DataTable();
            foreach(string nameString in bd.DataSource.Keys)
            {
                SQL = bd.DataSource[nameString] + "";
                // Each SQL entry is evaluated again against the context, which by now also holds
                // tables from earlier entries. A query that throws is skipped, so its name stays
                // unset in the context.
                SQL = VelocityHelper.EvaluateString(vctx, SQL);
                try
                {
                    temDt = DataSource.ExecuteQuery(SQL);
                    vctx.Put(nameString, temDt);
                }
                catch (Exception)
                {
                }
            }

            returnStr = getCommonPicConfigXml(vctx, templatename, chartType, type);//调用下面写的方法,返回字符串
            return returnStr;

        }
        //通用picconfig解析
        public string getCommonPicConfigXml(VelocityContext vctx, string templatename, string chartType, string type)
        {
            string picpathname = "";
            picpathname = SolraDex.ezWeb.Constant.AppPath + @"\Resource\Highchart\" + (templatename
                    + "." + chartType + PICTURE_CONFIG_POSTFIX);//判断xml是否存在
            string returnStr = "";
            if (!System.IO.File.Exists(picpathname))
            {
                // Without a template-specific picture file the code falls back to a shared one:
                // for templatename "sales" and chartType "pie" it tries sales.pie.html first, then
                // Defaultpie.html.
                picpathname = SolraDex.ezWeb.Constant.AppPath + @"\Resource\Highchart\" + (DEFAULT_TEMPLATE_PREFIX + chartType + PICTURE_CONFIG_POSTFIX); //路径
            }
            returnStr = FileUtil.GetFile(picpathname);

            vctx.Put("height", height);
            vctx.Put("width", width);
            vctx.Put("type", type);
            returnStr = VelocityHelper.EvaluateString(vctx, returnStr);
            return returnStr;
        }

    }
}
