/*
 * Reads comma-separated ids from the strB00s request field and runs two stored procedures in
 * order: CreateConnToSGGB with the first three parts of the GZWRemoteServer setting, then
 * ImportDanweiInfoToSGGB with the ids and the setting's fourth part. The outcome is stored as a
 * message in form.Ctx under "strA00s", and the action then forwards to "success".
 */
using System;
using System.Web;
using System.Configuration;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class GzwDanWeiImportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {           
            // A missing field becomes an empty string, which is still passed on to the import
            // procedure.
            string strB00s = request["strB00s"] == null ? "" : request["strB00s"];
            string strRemoteServer = ConfigurationSettings.AppSettings["GZWRemoteServer"];
            string strRemoteLogin="";
            string strRuser="";
            string strRpwd="";
            string GBDBName="";
            // Without the setting, all four values stay empty strings and are passed anyway. With
            // it, the setting needs at least four comma-separated parts, or the indexing throws
            // here, outside the try block.
            if(strRemoteServer!=null)
            {
                strRemoteLogin=strRemoteServer.Split(',')[0];
                strRuser=strRemoteServer.Split(',')[1];
                strRpwd=strRemoteServer.Split(',')[2];
                GBDBName=strRemoteServer.Split(',')[3];
            }
            //链接远程服务器
            SqlParameter[] prmConnServer =
            {
                new SqlParameter("@RemoteLogin",strRemoteLogin),
                new SqlParameter("@Ruser",strRuser),
                new SqlParameter("@Rpwd",strRpwd)           		     
            };
            //人员信息
            SqlParameter[] prmImportPersonInfo =
            {
                new SqlParameter("@strB00s",strB00s), 
                new SqlParameter("@strDBName",GBDBName)                 
            };
            // The connection procedure has to run before the import, so both share one try block.
            try
            {
                //链接远程服务器           
                SolraDex.GBXXGL.DataSource.ExecuteNonQuery("CreateConnToSGGB", prmConnServer);
                //干部信息
                SolraDex.GBXXGL.DataSource.ExecuteNonQuery("ImportDanweiInfoToSGGB", prmImportPersonInfo);
                form.Ctx.Put("strA00s", "导入成功！");
            }
            catch (Exception ex)
            {
               string m=  ex.Message;
                // Either procedure failing lands here; ex.Message is only kept in a local, so the
                // stored message does not say which step failed.
                form.Ctx.Put("strA00s", "导入失败！！");
            }
            
            return mapping.FindForward("success");
        }       
    }
}
