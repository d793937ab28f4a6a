/*
 * Changes an organisation's type and records the change. It reads the new name, type and related
 * D01 values from the form or request, and snapshots the D01 row before and after calling
 * Organ.changeType. It writes a data-modify log entry through static log strings on Organ, and
 * adds a D01_ChangeTypeHistory row when that table exists. The outcome is reported through
 * infoAlert, and the forward is always "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.Dyxxgl.Web.Organ
{
    class OrganChangeTypeAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The D0101 value is held in ZZJSDZFMC and is written to the history table as
            // newD0101.
            string ZZJSDZFMC = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0101");
            string D0104 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0104");
            string D0144 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0144");
            string D0147 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0147");
            string D0151 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0151");

            string oldD0101 = "";
            string oldD0121 = "";
            string senconddata = "";
            DataTable sendata;

            string oldD0104 = "";

            SolraDex.ezWeb.Log.DataOpType dataOpType;

            // SQDZZ_value carries the D00 of the organisation to change. Without it, nothing runs
            // and "success" is returned with no infoAlert.
            string oldname_value = WebCommon.GetContextValue(form, request, "SQDZZ_value");
            string newD0121 = WebCommon.GetContextValue(form, request, "D0121_value");

            if (oldname_value != null && oldname_value != "")
            {
                senconddata = "select D0101 as 组织名称,D00 as GUID,D0121 as 改建前类别 from D01 where D00='" + oldname_value.Replace("'", "''") + "'";
                sendata = DataSource.ExecuteQuery(senconddata);
                // The before snapshot is stored in the static Organ.strLogOldChangeD01 so the
                // logger below can pair it with the after snapshot. Because it is static, every
                // request shares it.
                SolraDex.Dyxxgl.Data.Organ.strLogOldChangeD01 = "组织改建前:" + CodeSimple.getLogStringByDataTable(sendata, 0);
                // When no row is found, the old name and old type stay empty in the history row.
                if (sendata != null && sendata.Rows.Count > 0)
                {
                    oldD0101 = sendata.Rows[0][0] + "";
                    oldD0121 = sendata.Rows[0][2] + "";
                }
                // The new type comes from D0121_value. Only a true result leads to logging and
                // history.
                if (SolraDex.Dyxxgl.Data.Organ.changeType(oldname_value,newD0121, ZZJSDZFMC, D0104, D0144, D0147, D0151))
                {
                    senconddata = "select D0101 as 组织名称,D00 as GUID,D0121 as 改建后类别 from D01 where D00='" + oldname_value.Replace("'", "''") + "'";
                    sendata = DataSource.ExecuteQuery(senconddata);
                    SolraDex.Dyxxgl.Data.Organ.strLogNewChangeD01 = "组织改建后:" + CodeSimple.getLogStringByDataTable(sendata, 0);
                    dataOpType = SolraDex.ezWeb.Log.DataOpType.Normal;
                    SolraDex.ezWeb.Log.IevLog logger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(OrganChangeTypeAction));
                    // The pattern needs a comma directly followed by a word character and a later
                    // ';', for example "a,b;". Without a match, nothing is logged and both static
                    // strings keep their values.
                    Regex reg = new Regex(",\\b.*;");
                    if (reg.IsMatch(SolraDex.Dyxxgl.Data.Organ.strLogNewChangeD01) && SolraDex.Dyxxgl.Data.Organ.strLogNewChangeD01 != "")
                    {
                        logger.DataModify(SolraDex.Dyxxgl.Data.Organ.strLogNewChangeD01, SolraDex.Dyxxgl.Data.Organ.strLogOldChangeD01, "D01", dataOpType, oldname_value);
                        // The static strings are cleared after logging, so the next request does
                        // not reuse them.
                        SolraDex.Dyxxgl.Data.Organ.strLogNewChangeD01 = "";
                        SolraDex.Dyxxgl.Data.Organ.strLogOldChangeD01 = "";
                    }
                    #region  
                    try
                    {
                        // A blank D0144 defaults to today's date in yyyy-MM-dd form.
                        if (string.IsNullOrEmpty(D0144))
                        {
                            D0144 = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        // The IF EXISTS guard turns the insert into a no-op when the history table
                        // is absent. NEWID() supplies the ID, shenpiParentD00 is NULL, and text
                        // columns use N'' literals.
                        DataSource.ExecuteNonQuery("IF  EXISTS(SELECT 1 FROM  sysobjects WHERE id = OBJECT_ID('D01_ChangeTypeHistory') AND xtype = 'U' ) " + "INSERT INTO dbo.D01_ChangeTypeHistory" + "(" + "    ID ," + "    D00 ," + "    shenpiParentD00 ," + "    oldD0101 ," + "    newD0101 ," + "    oldD0104 ," + "    newD0104 ," + "    oldD0121 ," + "    newD0121 ," + "    D0144 ," + "    D0147 ," + "    D0151" + ")" + " " + "VALUES" + " " + "(" + "   NEWID() ," + "    '" + oldname_value.Replace("'", "''") + "' ," + "   " + "NULL" + " ," + "    N'" + oldD0101.Replace("'", "''") + "' ," + "    N'" + (ZZJSDZFMC + "").Replace("'", "''") + "' ," + "    N'" + oldD0104 + "' ," + "    N'" + (D0104 + "").Replace("'", "''") + "' ," + "    N'" + oldD0121.Replace("'", "''") + "' ," + "   N'" + (newD0121 + "").Replace("'", "''") + "' ," + " '" + D0144.Replace("'", "''") + "' ," + "    N'" + (D0147 + "").Replace("'", "''") + "' ," + "    '" + (D0151 + "").Replace("'", "''") + "'  " + " )           ");

                    }
                    catch
                    {
                        // Reached when the history insert throws. The type change already made by
                        // changeType is not undone here; only the message differs.
                        form.Ctx.Put("infoAlert", "修改失败!");
                        return mapping.FindForward("success");
                    }
                    #endregion
                    form.Ctx.Put("infoAlert", "修改成功!");
                    return mapping.FindForward("success");

                }
                else
                {
                    form.Ctx.Put("infoAlert", "修改失败!");
                    return mapping.FindForward("success");
                }
            }
            return mapping.FindForward("success");

        }
    }
}
