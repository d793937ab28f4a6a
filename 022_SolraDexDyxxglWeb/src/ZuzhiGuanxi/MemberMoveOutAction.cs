/*
 * Marks persons as moved out: the Infomation parameter carries a colon-separated id list and a
 * callback value, and converPara turns each id into one batch of SQL statements run through
 * DataSource.ExecuteNonQueryLst.
 */
using System;
using System.Collections;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveOutAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql = "";
            string strInformation = "";
            string acsMemId = "";
            if (request["Infomation"] != null)
            {
                strInformation = request["Infomation"].ToString().Trim();
                if (strInformation != "")
                {
                    converPara(strInformation);
                }
            }
            if (strInformation != "")
            {
               converPara(strInformation);
            }
            
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Splits at the first comma, so "a:b,X" yields ids a and b and callback X; input without a
        /// comma throws ApplicationException. Single quotes in ids and callback are doubled before
        /// going into the SQL text, and empty ids, as from "a::b", are skipped.
        /// </summary>
        public void converPara(string strInfomation)
        {
            string strA00 = "";
            string strCallback = "";

            strInfomation = strInfomation.Trim();


            int pos = strInfomation.IndexOf(',');
            if (pos < 0)
            {
                throw new ApplicationException(" not found , pos in " + strInfomation);
            }

            strCallback = strInfomation.Substring(pos + 1).Replace("'", "''");


            string strInformationall = strInfomation.Substring(0, pos);
            string[] strInformation = strInformationall.Split(':');
            for (int i = 0; i < strInformation.Length; i++)
            {
                if (strInformation[i] != "")
                {
                    strA00 = strInformation[i].Replace("'", "''");
                    
                    // Each id gets its own batch, run before the next id is read, so when a later
                    // id fails, the batches for earlier ids have already been executed.
                    ArrayList logs = new ArrayList(); 

                    string sql1 = @"update dbo.A01 set BJXA0111 = 'P3'  where A00 = '" + strA00 + "'";
                    logs.Add(sql1);

                    // C02 and A39 are written as update-if-present, insert-otherwise, so each id
                    // ends with a row in each table carrying the callback value, whether or not
                    // one existed before.
                    sql1 = @"if exists(select A00 from C02 where A00 = '" + strA00 + "')";
                    sql1 = sql1 + @" update dbo.C02  set C0221 = '" + strCallback + "', C0231 = '213' , C0234 = '5' WHERE A00 = '" + strA00 + "'";
                    sql1 = sql1 + @" else ";
                    sql1 = sql1 + @" insert into C02 (A00,C0221,C0231,C0234) values  ('" + strA00 + "','" + strCallback + "','213','5') ";
                    logs.Add(sql1);

                    sql1 = @"if exists(select A00 from A39 where A00 = '" + strA00 + "')";
                    sql1 = sql1 + @" update dbo.A39 set A3954 = '1', BJXA3901 = '" + strCallback + "' where A00 = '" + strA00 + "'";
                    sql1 = sql1 + @" else ";
                    sql1 = sql1 + @" insert into A39 (A00,A3954,BJXA3901) values  ('" + strA00 + "', 1 ,'" + strCallback + "') ";
                    logs.Add(sql1);

                    if (logs.Count > 0)
                    {
                        DataSource.ExecuteNonQueryLst(ref logs);
                    }
                }
			}
		}

    }
}
