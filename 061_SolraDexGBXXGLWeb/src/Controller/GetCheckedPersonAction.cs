/*
 * Lists check-result records whose duty flow has Mtype 07 for one month, optionally filtered by
 * pass state, and passes them to the view together with the list of checked months. The months are
 * queried first because, when no year and month are posted, the newest checked month becomes the
 * default; an explicit choice is instead echoed back under yyear and ymonth. The last day of the
 * month comes from BAP_DataCheck_ListDAO.dateNumber.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class GetCheckedPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public GetCheckedPersonAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string type = request["type"] ?? "";
            string forward;
            string sql;
            string year = (request["year"] ?? "").Replace("'", "''");
            string month = (request["month"] ?? "").Replace("'", "''");
            string dateWhere = "";
            string showType = request["showtype"] ?? "";
           // Distinct year/month pairs of non-empty check dates, newest first, so row 0 is the
           // latest month.
           string strmonthyear= "select distinct year(checkdate)as y,month(checkdate) as m from bap_datacheck_list_r where isnull(checkdate,'')<>'' order by  y desc,m desc ";
          DataTable mdt= DataSource.ExecuteQuery(strmonthyear);
          BAP_DataCheck_ListDAO daolist = new BAP_DataCheck_ListDAO();
          // The default applies only when both values are empty. If only one is posted, it is
          // echoed back, and because the other stays empty no date filter is applied.
          if (year == "" && month == "" )
          {
              if ( mdt.Rows.Count>0)
              {
                  year = mdt.Rows[0]["y"]+"";
                  month = mdt.Rows[0]["m"] + "";
              }
          }
          else
          {
              form.Ctx.Put("yyear", year);
              form.Ctx.Put("ymonth", month);
          }
            if (year != "" && month != "")
            {
                // Year Y and month 4 give the range Y-4-01 to Y-4-n, where n is the result of
                // dateNumber.
                string startdate = year + "-" + month + "-01";
                string enddate = year + "-" + month + "-" + daolist.dateNumber(year,month);
                dateWhere = "and (checkdate between '" + startdate + "' and  '" + enddate+ "')";
            }
            DataTable personData = new DataTable();
            string strispass = "";
            // Any other showtype, including none, leaves pass state unfiltered.
            if (showType == "notpass")
            {
                strispass = " and ispass=0";
            }
            else if (showType == "pass")
            {
                strispass = " and ispass = 1";
            }
                // The WHERE condition on bdf.Mtype drops rows that have no matching duty-flow
                // record, despite the left join. setpass reads as 1 when no list entry exists.
                sql = "select distinct a01.a00 as a00 , bdlr.ErrRecordID as errRecordid,bjqe05.BJQE0514 AS zwbc,bjqe05.bjqe0508 as dwbc, " +
                    "a01.a0101 as name,gb22611.dmcpt as sex,a01.a0107 as birthday,zb08.dmcpt as job,bjqe05.bjqe0557 as wh,bdlr.temWH as wh2," +
                    "bdf.StartDate as btime,bjqe05.bjqe0547 as etype,b01.b0101 as unit,isnull(bdl.setpass,1) as setpass,bdlr.ispass as ispass," +
                    "bdl.errRecordDesc as errdesc,bdlr.checkdate as checkdate" +
                    " from bap_datacheck_list_r bdlr  left join a01 on a01.a00 = bdlr.a00 " +
                    "left join bjqe05 on bjqe05.recordid = bdlr.ErrRecordID " +
                    "left join zb08 on bjqe05.bjqe0511 = zb08.dmcod " +
                    "left join BJQEDutyFlow bdf on bdf.recordid = bdlr.ErrRecordID " +
                    "left join b01 on b01.b00 = bjqe05.b00 " +
                    "left join gb22611 on a01.a0104 = gb22611.dmcod " +
                    "left join bap_datacheck_list bdl on bdl.ObjectID = bdlr.a00 and bdl.errRecordid = bdlr.ErrRecordID " +
                    "where  bdf.Mtype = 07 "
                    + dateWhere+strispass+ " order by checkdate desc,a01.a00 ";
                // The forward is QPsuccess regardless of the type parameter.
                forward = "QPsuccess";
            DataTable RMEDdt = DataSource.ExecuteQuery(sql);
            // The month list goes to the view as checkDate and the results as RMEDdt.
            form.Ctx.Put("checkDate", mdt);
            form.Ctx.Put("RMEDdt", RMEDdt);
            return mapping.FindForward(forward);
        }
    }
}
