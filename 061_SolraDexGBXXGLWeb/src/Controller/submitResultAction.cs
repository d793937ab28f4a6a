/*
 * Stamps every check result that has no check date with the 23rd of the requested year and month,
 * then forwards to "success". SubString drops the last character of a string and returns "" for
 * "".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class submitResultAction : Action
    {
        #region 体检结果上报
        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string year = request["year"]!=null?request["year"]: "";
            string month = request["month"]!=null?request["month"]:"";
            string nodeid = UserRight.GetNodeId();
            // year and month are joined exactly as they arrive, so missing values give "--23".
            string dates =year+"-"+month+"-23";
            // A row counts as unstamped when CheckDate equals '1900-01-01' or is null or empty.
            string sql = "update bap_datacheck_list_r set CheckDate = '"+ dates.Replace("'", "''") + "'"+
                "where CheckDate = '1900-01-01' or isnull(CheckDate,'')=''";
            DataSource.ExecuteNonQuery(sql);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 去除每行最后一个字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string SubString(string str)
        {
            string dscall = "";
            if (str != "")
            {
                // For example, "a,b," becomes "a,b".
                dscall = str.Substring(0, str.Length - 1);
            }
            return dscall;
        }
        #endregion
    }
}
