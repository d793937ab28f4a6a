/*
 * Replaces all check conditions of a template with the ones posted from the page.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 处理保存数据检查

    /// </summary>
    class SaveCheckInfoAction : Action
    {
        public SaveCheckInfoAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tid = request[ "curTid" ];
            string scrCheck = request[ "Check" ];
            string scrCheckDsc = request[ "CheckDsc" ];
            string scrCheckType = request[ "CheckType" ];
            string scrNum = request["TextPageNum"];

            // The three fields are parallel lists split on "#"; entry n of each list describes the
            // same condition.
            string[] arrStr = Regex.Split(scrCheck, "#",RegexOptions.IgnoreCase);
            string[] arrStrDsc = Regex.Split(scrCheckDsc, "#",RegexOptions.IgnoreCase);
            string[] arrType = Regex.Split(scrCheckType, "#",RegexOptions.IgnoreCase);
            int num = int.Parse(scrNum);
           
            // Existing conditions are removed first, so entries left empty are dropped instead of
            // kept.
            string sql = "delete from Stat_RptCheckCdt where tid ='" + tid.Replace("'", "''") + "'";
            DataSource.ExecuteNonQuery(sql);

            // Entries 1 to TextPageNum-1 are stored; with TextPageNum 3 only the first two are
            // read, and each list needs at least that many parts.
            for(int i=1;i<num;i++)
            {
                if(arrStr[i-1]!="")
                {
                    arrStr[i-1] = arrStr[i-1].Replace("\r\n","@");
                    arrStrDsc[i-1] = arrStrDsc[i-1].Replace("\r\n","@");
                    // The stored type is the posted type plus one, and i is stored as the sequence
                    // number, so a skipped empty entry leaves a gap such as 1 and 3.
                    sql = "insert into Stat_RptCheckCdt values('" + tid.Replace("'", "''") + "'," + (int.Parse(arrType[i-1])+1) +"," + i +",'" + arrStr[i-1].Replace("'", "''") + "','"+arrStrDsc[i-1].Replace("'", "''")+"')";
                    DataSource.ExecuteNonQuery(sql);
                }
            }

            return mapping.FindForward("success");
        }
    }
}
