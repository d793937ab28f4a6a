/*
 * Saves a report group's cover definition. Execute reads cid and gid from the request, puts them
 * into the template context, and looks up the group's Stat_RptCoverDfn row. When a row exists,
 * each field takes the posted value if there is one, otherwise it keeps the stored column. The
 * field goes into the context, and the whole row is rewritten by one update. When no row exists, a
 * new row is inserted with the group's name as its first title, and a matching description-cover
 * row is recreated in Stat_RptDscCoverDfn.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi.Cover
{
    /// <summary>
    /// 封面定义保存
    /// </summary>
    class CoverPosAction : Action
    {
        public CoverPosAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // All fields start empty. In the insert branch only Tit1 is ever filled, so the other
            // values written there are empty strings.
            string Tit1 = "";
            string Tit2 = "";
            string Sco = "";
            string Uni1 = "";
            string Uni2 = "";
            string Sec = "";
            string StartTim = "";
            string EndTim = "";
            string CmtTim = "";
            string cid = "";
            string gid = "";

            // A missing parameter falls back to an empty string rather than null, so the Replace
            // calls below never receive null.
            if (request["cid"] != null)
                cid = request["cid"].ToString();
            else
                cid = "";
            form.Ctx.Put("cid", cid);
            if (request["gid"] != null)
                gid = request["gid"].ToString();
            else
                gid = "";
            form.Ctx.Put("gid", gid);
            // Single quotes are doubled so the value stays inside the SQL literal, e.g. a'b is
            // sent as a''b.
            string strSql = "select * from Stat_RptCoverDfn where  Gid='" + gid.Replace("'", "''") + "'";
            DataTable dataTable = DataSource.ExecuteQuery(strSql);

            if (dataTable.Rows.Count > 0)
            {
                // A posted value wins even when it is empty, which clears the field; only an
                // absent parameter keeps the stored value. Columns are read by position: 2 to 10
                // hold the fields in the same order the insert below writes them after cid and
                // gid.
                if (request["tit1"] != null)
                    Tit1 = request["tit1"];
                else
                    Tit1 = dataTable.Rows[0][2].ToString();
                form.Ctx.Put("tit1", Tit1);
                if (request["tit2"] != null)
                    Tit2 = request["tit2"];
                else
                    Tit2 = dataTable.Rows[0][3].ToString();
                form.Ctx.Put("tit2", Tit2);
                if (request["sco"] != null)
                    Sco = request["sco"];
                else
                    Sco = dataTable.Rows[0][4].ToString();
                form.Ctx.Put("sco", Sco);
                if (request["uni1"] != null)
                    Uni1 = request["uni1"];
                else
                    Uni1 = dataTable.Rows[0][5].ToString();
                form.Ctx.Put("uni1", Uni1);
                if (request["uni2"] != null)
                    Uni2 = request["uni2"];
                else
                    Uni2 = dataTable.Rows[0][6].ToString();
                form.Ctx.Put("uni2", Uni2);
                if (request["startTim"] != null)
                    StartTim = request["startTim"];
                else
                    StartTim = dataTable.Rows[0][7].ToString();
                form.Ctx.Put("startTim", StartTim);
                if (request["endTim"] != null)
                    EndTim = request["endTim"];
                else
                    EndTim = dataTable.Rows[0][8].ToString();
                form.Ctx.Put("endTim", EndTim);
                if (request["cmtTim"] != null)
                    CmtTim = request["cmtTim"];
                else
                    CmtTim = dataTable.Rows[0][9].ToString();
                form.Ctx.Put("CmtTiem", CmtTim);
                if (request["sec"] != null)
                    Sec = request["sec"];
                else
                    Sec = dataTable.Rows[0][10].ToString();
                form.Ctx.Put("sec", Sec);
                // Every field is written back, so fields that were not posted are rewritten with
                // their stored values.
                string strSql2 = "update Stat_RptCoverDfn set Title1='" + Tit1.Replace("'", "''")
                + "',Title2='" + Tit2.Replace("'", "''")
                + "',scope='" + Sco.Replace("'", "''")
                + "',Unit1='" + Uni1.Replace("'", "''")
                + "',Unit2='" + Uni2.Replace("'", "''")
                + "',Time1='" + StartTim.Replace("'", "''")
                + "',Time2='" + EndTim.Replace("'", "''")
                + "',CmtTime='" + CmtTim.Replace("'", "''")
                + "',Secret='" + Sec.Replace("'", "''")
                + "' where Gid='" + gid.Replace("'", "''") + "'";
                DataSource.ExecuteNonQuery(strSql2);
            }
            else
            {
                // The group's name becomes the first title; if the scalar result is null,
                // concatenating string.Empty yields an empty string.
                string strSql3 = "select name from Stat_RptGroups where Gid='" + gid.Replace("'", "''") + "'";
                Tit1 = DataSource.ExecuteScalar(strSql3) + string.Empty;
                form.Ctx.Put("tit1", Tit1);
                string strSql4 = "insert into Stat_RptCoverDfn values('" + cid.Replace("'", "''")
                + "','" + gid.Replace("'", "''")
                + "','" + Tit1.Replace("'", "''")
                + "','" + Tit2 + "' , '" + Sco + "' ,'" + Uni1 + "' ,'" + Uni2 + "' ,'" + StartTim
                + "' ,'" + EndTim + "' , '" + CmtTim + "','" + Sec + "' )";
                DataSource.ExecuteNonQuery(strSql4);
                try
                {
                    // The existing description row is deleted before the insert, so repeated saves
                    // for one cid and gid leave a single row. Its title is the trimmed group name
                    // followed by 说明.
                    string strSql5 = " DELETE FROM  [dbo].[Stat_RptDscCoverDfn] WHERE  Cid ='" + cid.Replace("'", "''") + "' AND Gid ='" + gid.Replace("'", "''") + "';"+
                    "insert into [dbo].[Stat_RptDscCoverDfn] values('" + cid.Replace("'", "''")
                + "','" + gid.Replace("'", "''")
                + "','" + Tit1.Trim().Replace("'", "''")+"说明"
                + "','" + Tit2 + "' , '" + Sco + "' ,'" + Uni1 + "' ,'" + Uni2 + "' ,'" + StartTim
                + "' ,'" + EndTim + "' , '" + CmtTim + "','" + Sec + "' )";
                    DataSource.ExecuteNonQuery(strSql5);
                }
                catch (Exception e)
                {
                    string err = e.Message;
                    // throw; rethrows the same exception with its original stack, so the caught
                    // message is not used.
                    throw;
                }

            }

            // Both branches forward to success; database errors propagate to the caller instead.
            return mapping.FindForward("success");
        }


    }

}
