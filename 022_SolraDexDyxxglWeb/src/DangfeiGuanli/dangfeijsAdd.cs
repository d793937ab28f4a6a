/*
 * Saves each person's BJJA9901 and BJJA9914 amounts into BJJA99, updating the person's existing
 * row or inserting a new one. It then reports the changed A00 values for the a01 and bjja99 tables
 * to ObbevikCommon.obbevik as updates.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using static SolraDex.DXA.Adapter.JalviRex.EnumCommon;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;


namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class DangfeijsAdd : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql = "";
            string a01_ID = "";
            string c0401 = "";
            string bjja9914 = "";
            string strinformation = "";
            string obbevikTableName = string.Empty;
            string obbevikPrimryTableName = string.Empty;
            string obbevikPK = string.Empty;
            HandleTypes[] htypes = null;
            string[] obbevikRecordid = new string[0];

            strinformation = (request["Infomation"] ?? "").ToString();
            if (strinformation != "")
            {
                // Each record separated by ':' is a comma list of A00, the BJJA9901 amount and the
                // BJJA9914 amount. Empty records are skipped.
                string[] split = strinformation.Split(new Char[] { ':' });
                htypes = new HandleTypes[2];
                for (int j = 0; j < split.Length; j++)
                {
                    if (split[j] != "")
                    {
                        string[] split3 = split[j].Split(new Char[] { ',' });
                        a01_ID = split3[0].ToString().Replace("'", "''");
                        c0401 = split3[1].ToString().Replace("'", "''");
                        bjja9914 = split3[2].ToString().Replace("'", "''");
                        sql = "if exists(select A00 from BJJA99 where A00='" + a01_ID + "')";
                        sql = sql + " update dbo.BJJA99  set BJJA9901 = convert(money, '" + c0401 + "'), BJJA9914 = convert(money, '" + bjja9914 + "') WHERE A00 = '" + a01_ID + "'";
                        sql = sql + " else ";
                        sql = sql + " insert into BJJA99 (A00,BJJA9901,BJJA9914) values  ('" + a01_ID + "',convert(money,'" + c0401 + "'),convert(money,'" + bjja9914 + "')) ";
                        // Despite its name, obbevikPrimryTableName collects the statements for all
                        // people. They are joined by ';' and a line break and executed below as
                        // one batch.
                        obbevikPrimryTableName = obbevikPrimryTableName + sql + " ;\n ";
                        obbevikPK = obbevikPK + a01_ID + ",";
                    }
                }
                // Nothing is written until every record has been parsed and its statement built.
                DataSource.ExecuteNonQuery(obbevikPrimryTableName);
                obbevikPK = CommonsMethod.GetLastSignDelete(obbevikPK, ",");
                // Both table entries get the same comma list of A00 values. The procedure list
                // passed is the empty obbevikRecordid array.
                String[] obbevikRecordID = { obbevikPK, obbevikPK };
                obbevikTableName = "a01" + "," + "bjja99";
                htypes[0] = HandleTypes.Update;

                htypes[1] = HandleTypes.Update;
                ObbevikCommon.obbevik(obbevikRecordID, obbevikTableName, obbevikRecordid, htypes, 22);
            }
            return mapping.FindForward("success");
        }
    }
}
