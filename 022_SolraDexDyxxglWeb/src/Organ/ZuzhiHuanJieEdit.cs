/*
 * Saves an edited term record for an organisation. The comma-separated urlParms carry the
 * organisation id and thirteen D03 values, which are written into its current D03 row (D0399 = 1).
 * After the update, the affected record ids are gathered and handed with the id to
 * ObbevikCommon.DoObbevik, together with a SYND03 procedure call for that id. Exceptions in that
 * synchronisation step are swallowed, and the request always forwards to success.
 */
using System;
using System.Collections;
using SolraDex.DataMove.Data;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.Dyxxgl.Data.InfoMationAction;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class ZuzhiHuanJieEdit : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, 
                                           System.Web.HttpResponse response, 
                                           ActionForm form, ActionMapping mapping)
        {
            string urlparms = (request["urlParms"] ?? "").ToString();
            // Quotes are doubled on the whole string before it is split, so every field can be
            // placed inside the SQL literals below.
            urlparms = urlparms.Replace("'", "''");
            string id = "";
            string year = "";
            string term = "";
            string mouths = "";
            string days = "";
            string staffNo = "";
            string dxFlag = "";
            string pad003 = "";
            string pad005 = "";
            string pad004 = "";
            string pad007 = "";
            string pad008 = "";
            string pad009 = "";
            string pad010 = "";
            // Empty urlParms skips all work. Otherwise positions 0 to 13 are read, so at least
            // fourteen comma-separated parts are required. A comma inside a value would shift
            // every later field.
            if (urlparms != "")
            {
                string[] urlarray = urlparms.Split(',');

                id = urlarray[0].ToString();
                year = urlarray[1].ToString();
                term = urlarray[2].ToString();
                mouths = urlarray[3].ToString();
                days = urlarray[4].ToString();
                staffNo = urlarray[5].ToString();
                dxFlag = urlarray[6].ToString();
                pad003 = urlarray[7].ToString();
                pad005 = urlarray[8].ToString();
                pad004 = urlarray[9].ToString();
                pad007 = urlarray[10].ToString();
                pad008 = urlarray[11].ToString();
                pad009 = urlarray[12].ToString();
                pad010 = urlarray[13].ToString();

                ArrayList list = new ArrayList();
                InfosetData dao = new InfosetData();
                // The same where clause drives both the update and the record id query, so both
                // touch only this organisation's row with D0399 = 1.
                string where = " where D00 = '" + id + "' and D0399 = 1 ";
                string sql = "";

                sql = " update dbo.D03  set D0301 = '" + year + "', D0304    =  '" + term + "', D0334    =  '" + mouths + "', D0371    =  '" + days + "', " +
                     "  D0357    =  '" + staffNo + "', D0361    =  '" + dxFlag + "', BJXD0305 =  '" + pad003 + "', BJXD0314 =  '" + pad005 + "', BJXD0310 =  '" + pad004 + "',"+
                  " BJXD0309 =  '" + pad007 + "', BJXD0308 =  '" + pad008 + "', D0397    =  '" + pad009 + "', D0394    =  '" + pad010 + "'" +

               where ;
           
                // A new GUID is made on each request and passed as the third synchronisation
                // parameter.
                string guid = System.Guid.NewGuid().ToString();

                list.Add(sql);
                
                if (list.Count > 0)
                {
                    // The update runs before synchronisation, so the record ids and the SYND03
                    // call below see the new values.
                    DataSource.ExecuteNonQueryLst(ref list);
                    //同步更新到信息集【干部任免表】
                    try
                    {
                        string dxcodes = "";
                        // Record ids are joined with commas. The loop leaves a trailing separator,
                        // and the string is then passed to GetLastSignDelete together with that
                        // separator.
                        string sqlDxcodes = "select recordid from D03 " + where;
                        System.Data.DataTable dt = DataSource.ExecuteQuery(sqlDxcodes);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            dxcodes += dt.Rows[i]["recordid"].ToString() + ",";
                        }
                        dxcodes = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(dxcodes, ",");

                        // The para, strid, proc and handle-type arrays line up by position: three
                        // entries for D01, D03 and D03, with handle types Proc, Proc and Sql, plus
                        // SYND03 as the procedure call for the id.
                        string[] para = { id, dxcodes, guid };
                        string strid = "D01,D03,D03";
                        string[] proc = { "SYND03 @D00 ='" + id + "'" };
                        SolraDex.Dyxxgl.Data.Common.ObbevikCommon.DoObbevik(para, strid, proc, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Proc, EnumCommon.HandleTypes.Proc, EnumCommon.HandleTypes.Sql }, true);
                    }
                    catch (System.Exception ex)
                    { }
                }
            }

            return mapping.FindForward("success");
        }
    }
}
