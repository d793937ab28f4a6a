/*
 * Loads an uploaded XML log file into a DataTable, filters it by the request's parameters and
 * gives the table, file name and log type to the view context. Execute reads the request
 * parameters and fills in defaults, then calls ReadLogFromXML and passes its table to
 * FilterLog.GetFilterLogData. It records "ok" or "fail" in the context and always forwards to
 * "success".
 */
namespace SolraDex.DBLog.Web
{
using System;
using System.Data;
using System.Web;
using System.Xml;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DBLog.Web.Model;
using NVelocity.Context;
using SolraDex.BAP.Util.DB;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;

class ReadLog : SolraDex.ezWeb.Controller.Action 
{
	
	public override ActionForward Execute(HttpRequest request, HttpResponse response,
		ActionForm form, ActionMapping mapping)
	{
        //--守卫
        string logType = "";
        string FileName = "";
        if (request["FileName"] != null)
        {
            FileName = (request["FileName"]).ToString();
        }
        //前端传入的有数据库的日志类型的参数
        if (request["logType"] != null)
        {
            logType = (request["logType"]).ToString().ToLower();
        }
        // A missing or empty logType falls back to "bap_op_log"; a value such as "BAP_Op_Log"
        // becomes "bap_op_log" through ToLower.
        if (logType == "")
            logType = "bap_op_log";
        //--守卫完毕

		DataTable dt = null;
        try
        {
            dt = FilterLog.GetFilterLogData(request, ReadLogFromXML(FileName));
            form.Ctx.Put("result", "ok");
        }catch(Exception e){
            e.Data["desc"] = "执行读取日志文件时出错";
            e.Data["errMessage"] = e.Message;
            e.Data["errTarget"] = e.TargetSite;
            form.Ctx.Put("result", "fail");
            form.Ctx.Put("err", e.Data["errMessage"]);
        }

		form.Ctx.Put("FileName", FileName);
        form.Ctx.Put("logType", logType);
		form.Ctx.Put("dt", dt);

        return mapping.FindForward("success");
	}


    private DataTable ReadLogFromXML(string FileName)
    {
        DataTable dt = new DataTable();

        //读取XML文件内容
        DataSet ds = new DataSet();
        // only a log that LogOpt unpacked into its upload folder is read
        if (!LogOpt.IsInsideFolder(System.Configuration.ConfigurationSettings.AppSettings["LogPath"] + "TempLogPath\\Log_Upload\\", FileName))
            throw new ArgumentException("FileName");
        XmlReaderSettings settings = new XmlReaderSettings();
        // With DTDs prohibited, a file containing a DOCTYPE makes the reader throw instead of
        // expanding entities.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        using (XmlReader reader = XmlReader.Create(FileName, settings))
        {
            ds.ReadXml(reader);
        }

        // The indexer gives null when the file has no table with this name.
        dt = ds.Tables["日志信息"];
        return dt;
    }
}
}
