    /*
     * Adds or renames a key review point in Stat_RptKeyReviewPoints and then reloads what the page
     * shows. With optype "add" it finds the highest OrderId under the given Cid and inserts a row
     * one past it. Any other optype updates the name and IsMany of the row with that RecordID.
     * Afterwards it loads the points and their cell definitions, filtered by Cid when one is
     * given, into the form context as "points" and "cells".
     */
    using System;
    using System.Data ;
    using SolraDex.ezWeb.Action;
    using System.Data.SqlClient ;
using SolraDex.ezWeb.Controller;

    namespace SolraDex.Stat.Web.DingZhi
    {
        class keyReviewPointsSaveAction : SolraDex.ezWeb.Controller.Action
        {
            public keyReviewPointsSaveAction()
			{
			}
			public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
			{

                string sopType = request["optype"] == null ? "" : request["optype"];
                string sRecordID = request["RecordID"] == null ? "" : request["RecordID"];
                string sName = request["Name"] == null ? "" : request["Name"];
                string sCid = request["Cid"] == null ? "" : request["Cid"];
                string sIsMany = request["IsMany"] == null ? "" : request["IsMany"];
                sRecordID = sRecordID.Replace("'", "''");
                sName = sName.Replace("'", "''");
                sCid = sCid.Replace("'", "''");
                sIsMany = sIsMany.Replace("'", "''");
                // The first point under a Cid gets OrderId 1; if the top existing OrderId is 4,
                // the new point gets 5.
                int iOrderId =1;
                string sql = "";
                if (sopType == "add")
                {
                    sql = "select top 1 OrderId from Stat_RptKeyReviewPoints where Cid='{0}' order by OrderId desc";
                    sql = string.Format(sql,sCid);
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                        iOrderId = System.Convert.ToInt32(dt.Rows[0][0]) + 1;
                }

                    if (sopType == "add")
                    {
                        // Name fills both Name and Desc, since {0} appears twice. RecordID comes
                        // from newid(), so the request's RecordID is ignored when adding.
                        sql = "insert into Stat_RptKeyReviewPoints(RecordID,Name,[Desc],IsMany,Cid,OrderId) select newid(),'{0}','{0}','{1}','{2}','{3}'";
                        sql = string.Format(sql, sName, sIsMany, sCid, iOrderId);
                        DataSource.ExecuteNonQuery(sql);
                    }
                    else
                    {
                        // Every optype other than "add", including an empty one, ends up here; a
                        // RecordID that matches no row updates nothing.
                        sql = "update Stat_RptKeyReviewPoints set Name='{1}',[Desc]='{1}',IsMany='{2}' where RecordID='{0}'";
                        sql = string.Format(sql, sRecordID, sName, sIsMany);
                        DataSource.ExecuteNonQuery(sql);
                    }
                // The page lists the review points (of the year when Cid is given) with their cells, for the forms on each.
                string where = sCid == "" ? "" : " where p.Cid=@p0";
                // Cid is passed as @p0 to both queries. When Cid is empty the where clause is left
                // out, so the parameter filters nothing and all points are listed.
                string conStr = DataSource.GetConnStr();
                form.Ctx.Put("points", SolraDex.BAP.Util.SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text,
                    "select p.RecordId, p.Name, p.IsMany, p.Cid from Stat_RptKeyReviewPoints p" + where + " order by p.OrderId", new System.Data.SqlClient.SqlParameter("@p0", sCid)).Tables[0]);
                // Cells are joined to their point so that the same Cid filter applies to them, and
                // they come back ordered by RowId and then ColId.
                form.Ctx.Put("cells", SolraDex.BAP.Util.SqlHelper.ExecuteDataset(conStr, System.Data.CommandType.Text,
                    "select c.RecordId, c.RowId, c.ColId, c.[SQL], c.IsUName from Stat_RptKeyReviewPointsRCDfn c inner join Stat_RptKeyReviewPoints p on p.RecordId=c.RecordId" + where + " order by c.RowId, c.ColId", new System.Data.SqlClient.SqlParameter("@p0", sCid)).Tables[0]);
				// There is no try/catch in this method, so a failing insert or update throws out
				// of Execute before these lists are loaded.
				return mapping.FindForward("success");;
			}
			
        }
    }
