/*
 * Adds a new D03 record for an organization from one comma-separated urlParms value and makes it
 * the only current one: all existing D03 rows of the organization get d0399 0 before the new row
 * is inserted with d0399 1. C05 rows whose C0501B is the organization then get c0524 0, and the
 * change is handed to ObbevikCommon.DoObbevik for synchronization. Without urlParms nothing is
 * written, and the action still forwards to "success".
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Resources;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class ZuzhiHuanjieAdd : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql,where;
            int xh = 1;
            string D00 = "";
            string D0301 = "";
            string D0304 = "";
            string D0334 = "";
            string D0371 = "";
            string D0357 = "";
            string D0361 = "";
            string BJXD0305 = "";
            string BJXD0314 = "";
            string BJXD0310 = "";
            string BJXD0309 = "";
            string BJXD0308 = "";
            string D0397 = "";
            string D0394 = "";

            // urlParms holds fourteen values in a fixed order: D00, then D0301, D0304, D0334,
            // D0371, D0357, D0361, BJXD0305, BJXD0314, BJXD0310, BJXD0309, BJXD0308, D0397 and
            // D0394. Each comma starts a new field, so values cannot contain commas. Fewer than
            // fourteen parts throws before any write, and extra parts are ignored.
            string urlParms = (request.Params["urlParms"] ?? "").ToString();
            if (urlParms != "")
            {
                string[] arrparms = urlParms.Split(',');
                D00 = arrparms[0].ToString();
                D0301 = arrparms[1].ToString().Replace("'", "''");
                D0304 = arrparms[2].ToString().Replace("'", "''");
                D0334 = arrparms[3].ToString().Replace("'", "''");
                D0371 = arrparms[4].ToString().Replace("'", "''");
                D0357 = arrparms[5].ToString().Replace("'", "''");
                D0361 = arrparms[6].ToString().Replace("'", "''");
                BJXD0305 = arrparms[7].ToString().Replace("'", "''");
                BJXD0314 = arrparms[8].ToString().Replace("'", "''");
                BJXD0310 = arrparms[9].ToString().Replace("'", "''");
                BJXD0309 = arrparms[10].ToString().Replace("'", "''");
                BJXD0308 = arrparms[11].ToString().Replace("'", "''");
                D0397 = arrparms[12].ToString().Replace("'", "''");
                D0394 = arrparms[13].ToString().Replace("'", "''");
                // D00 stays unescaped for Get_IDValue and the sync keys; only the SQL text uses
                // the escaped copy.
                string D00Sql = D00.Replace("'", "''");
                ArrayList arrSql=new ArrayList();
                InfosetData InfosetData = new InfosetData();
                // The value from Get_IDValue becomes the new row's ID column.
                xh = InfosetData.Get_IDValue("D03", D00);
                sql = " update d03 set d0399 = 0 where d00= '" + D00Sql + "'";
                DataSource.ExecuteNonQuery(sql);
                where =" where D00 = '" + D00Sql + "' and D0301 = '" + D0301 + "'";
                // uuid is the new row's RecordID and is also sent as the INSERT key during
                // synchronization.
                string uuid = Guid.NewGuid().ToString();
                sql = " insert into D03 (D00,ID,RecordID,D0301,D0304,D0334,D0371,D0357,D0361,BJXD0305,BJXD0314,BJXD0310,BJXD0309,BJXD0308,D0397,D0394,D0399) values ('"
                + D00Sql + "',"
                + xh + ",'"
                + uuid + "','"
                + D0301 + "','"
                + D0304 + "','"
                +D0334+"','"
                +D0371+"','"
                +D0357+"','"
                +D0361+"','"
                +BJXD0305+"','"
                +BJXD0314+"','"
                +BJXD0310+"','"
                +BJXD0309+"','"
                +BJXD0308+"','"
                +D0397+"','"
                +D0394+"',1)";
                xh = xh + 1;
                arrSql.Add(sql);
                if (arrSql.Count > 0)
                {
                    // The list holds only the insert; the d0399 reset ran earlier as a separate
                    // call.
                    DataSource.ExecuteNonQueryLst(ref arrSql);
                    sql = " update c05 set c0524=0 where C0501B ='" + D00Sql + "'";
                    DataSource.ExecuteNonQuery(sql);
                    //智能点
                    try
                    {
                        // Sync failures are swallowed, so the rows already written stay and the
                        // page still gets "success".
                        string recordids = "";
                        // Collects the record ids of the organization's D03 rows that share the
                        // new record's D0301.
                        string sql2 = " select recordid from D03 " + where;
                        DataTable dt = DataSource.ExecuteQuery(sql2);
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            recordids += dt.Rows[j]["recordid"].ToString() + ",";
                        }
                        recordids = DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(recordids, ",");
                        // Keys, table names and handle types line up by position: D00 as an UPDATE
                        // of D01, the matching record ids as an UPDATE of D03, and uuid as an
                        // INSERT into D03, with SYND03 run for the organization.
                        string[] pkArray = { D00, recordids ,uuid};
                        string tableNameArray = "D01,D03,D03";
                        string[] operArray = { "SYND03 @D00 ='" + D00Sql + "'" };
                        SolraDex.Dyxxgl.Data.Common.ObbevikCommon.DoObbevik(pkArray, tableNameArray, operArray,
                            new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE,
                            DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE,DXA.Adapter.JalviRex.EnumCommon.HandleTypes.INSERT}, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return mapping.FindForward("success");
        }
    }
}
