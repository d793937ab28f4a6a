/*
 * Builds a per-group statistics report of check-list error records over a month range and hands it
 * to a view. Execute first builds a list of year and month choices from the check dates. It then
 * turns either the requested range (type "S") or a default month into a start and end date filter.
 * That filter is spliced into two grouped count queries, one for all records and one for passed
 * records. Their rows are merged per group and summed into a final total row, and the results, the
 * date bounds and both query texts go into the form context and the session.
 */
using System;
using System.Collections;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.Report.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Action whose only logic is in Execute; the constructor does nothing.
    /// </summary>
    class RMStatAction : SolraDex.ezWeb.Controller.Action
    {
        public RMStatAction()
        {

        }

        /// <summary>
        /// Reads sdate, edate and type from the request and fills form.Ctx. It returns the "other"
        /// forward for type "S" and "success" for anything else.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string node = Web.UserRight.GetNodeId();
          
            ArrayList arr = new ArrayList();

            // Single quotes are doubled because both dates end up inside quoted SQL literals
            // further down.
            string sdate = (request["sdate"] ?? "").Replace("'", "''");
            string edate = (request["edate"] ?? "").Replace("'", "''");
            string sType = request["type"] ?? "";
            string output = "";

            // The 1=2 condition makes this query return no rows, so dateDataTable only gets its
            // year and month columns and the loop below fills it.
            string dateQuery = "select distinct year(checkdate) as year,month(checkdate) as month from BAP_DataCheck_List_R where isnull(checkdate,'')<>'' and 1=2 order by year desc,month desc";
            string yearquers = "select distinct year(checkdate) as year from BAP_DataCheck_List_R where isnull(checkdate,'')<>'' order by year desc";
            DataTable dateDataTable = DataSource.ExecuteQuery(dateQuery);
            DataTable yearDataTable = DataSource.ExecuteQuery(yearquers);
            // For each distinct check year, newest first, twelve rows for months 1 to 12 are
            // added, so two years give 24 rows and row 0 is month 1 of the latest year.
            for(int i=0;i<yearDataTable.Rows.Count;i++)
            {
                for (int j = 1; j <= 12; j++)
                {
                    DataRow drt = dateDataTable.NewRow();
                    drt["year"] = yearDataTable.Rows[i]["year"];
                    drt["month"] = j.ToString();
                    dateDataTable.Rows.Add(drt);
                }
            }


            string queryDateShow = "";
            // Type "S" means a range was picked; the inputs are expected as year-month, such as
            // "yyyy-MM".
            if (sType == "S")
            {
                if (sdate == "" && edate == "")
                {
                    queryDateShow = "";
                }
                else
                {
                    if (sdate != "")
                    {
                        // A year-month start becomes the first day of that month, so "yyyy-MM"
                        // turns into "yyyy-MM-01"; output collects a readable range text.
                        sdate = sdate + "-01";
                        if (edate != "") { output = output + "从" + sdate; }
                        else { output += sdate; }
                    }
                    else
                    {
                        // With only an end month given, the start falls back to the first day of
                        // that end month.
                        sdate = edate + "-01";
                        if (edate != "") { output = output + "从" + sdate; }
                        else { output += sdate; }
                    }
                    if (edate != "")
                    {
                        // The end bound is the end month plus a day part from dateNumber, which is
                        // called with the year and month split on '-'. An input without '-' makes
                        // eatedate[1] throw.
                        BAP_DataCheck_ListDAO dao = new BAP_DataCheck_ListDAO();
                        string[] eatedate = edate.Split('-');
                        edate = edate + "-" + dao.dateNumber(eatedate[0], eatedate[1]);
                        if (sdate != "") { output = output + "至" + edate; }
                        else { output += edate; }
                    }
                    else
                    {
                        // With no end given, the raw start month from the request is used again,
                        // so a single start month yields a one-month range.
                        string ebdate = (request["sdate"] ?? "").Replace("'", "''");
                        BAP_DataCheck_ListDAO dao = new BAP_DataCheck_ListDAO();
                        string[] eatedate = ebdate.Split('-');
                        edate = ebdate + "-" + dao.dateNumber(eatedate[0], eatedate[1]);
                        if (sdate != "") { output = output + "至" + edate; }
                        else { output += edate; }
                    }
                    if (sdate == "")
                    {
                        queryDateShow = "and bdf.startdate<='" + edate + "'";
                    }

                    else if (edate == "")
                    {
                        queryDateShow = "and bdf.startdate >= '" + sdate + "'";
                    }
                    else
                    {
                        queryDateShow = "and bdf.startdate >= '" + sdate + "' and bdf.startdate<='" + edate + "'";
                    }

                    
                }
            }
            else
            {
                string year = "";
                string month = "";
                
                // Without a picked range, the default is row 0 of dateDataTable, which is month 1
                // of the latest year. Month is not zero-padded, so sdate looks like "yyyy-1-01".
                // With no check dates at all, queryDateShow stays empty and no date filter
                // applies.
                if (dateDataTable.Rows.Count > 0)
                {
                     year = dateDataTable.Rows[0]["year"]+"";
                    month = dateDataTable.Rows[0]["month"]+"";
                    BAP_DataCheck_ListDAO dao = new BAP_DataCheck_ListDAO();
                    sdate = year+"-"+month+"-"+"01";
                    edate = year + "-" + month + "-" + dao.dateNumber(year, month);
                    queryDateShow = "and (bdf.startdate >= '" + sdate + "' and bdf.startdate<='" + edate + "')";
                    output = "从" + sdate + "至" + edate;
                }
               
               
                    
                

            }

            int n = 0;
            // Counts distinct error record ids per group, joining duty flow rows on the record id
            // and group names on the group id.
            string totalNoQuery = "select  count(DISTINCT dblr.errrecordid) as n,  bdf.groupid as dmcod,bap_groups.groupName as dmcpt  from bap_dataCheck_list_r dblr  left join bjqe05 on bjqe05.recordid = dblr.errrecordid  left join bjqedutyflow bdf on bdf.recordid = dblr.errrecordid left join bap_groups on bdf.groupid = bap_groups.groupid";
            string groupQuery = " where  1=1 and bdf.mtype = '07' " + queryDateShow + " group by bdf.groupid ,bap_groups.groupName  order by dmcod ";
            // Uses the same filter as groupQuery plus ispass = 1, so it yields the passed count
            // per group.
            string partNoStr = " where  1=1 and bdf.mtype = '07' " + queryDateShow + " and ispass = 1 group by bdf.groupid ,bap_groups.groupName  order by dmcod ";
            DataTable totalNoData = DataSource.ExecuteQuery(totalNoQuery + groupQuery);
            DataTable partNoData = DataSource.ExecuteQuery(totalNoQuery + partNoStr);
            string date = "";
            if (totalNoData.Rows.Count > 0)
            {
                statData total = new statData();
                foreach (DataRow dr in totalNoData.Rows)
                {
                    statData bs = new statData();
                    n = int.Parse(dr["n"] + "");
                    string jb01dmcod = dr["dmcod"] + "";
                    string jb01dmcpt = dr["dmcpt"] + "";
                    // Groups with no passed rows are absent from partNoData and get 0.
                    DataRow[] rs = partNoData.Select("dmcod='" + jb01dmcod + "'");
                    int partN = 0;
                    if (rs.Length != 0)
                        partN = int.Parse(rs[0]["n"] + "");

                    bs.jb01Dmcpt = jb01dmcpt;
                    bs.jb01Dmcod = jb01dmcod;
                    bs.totalNo = n;
                    total.totalNo += n;
                    bs.partNo = partN;
                    total.partNo += partN;
                    // The H and sum figures come from iniHValue with the same bounds and group
                    // code, and each one is added into the total row.
                    bs.iniHValue(sdate, edate, jb01dmcod);
                    total.HtotalNo += bs.HtotalNo;
                    total.HPartNo += bs.HPartNo;
                    total.sumPartNo += bs.sumPartNo;
                    total.sumTotalNo += bs.sumTotalNo;
                    arr.Add(bs);
                }
                // The total rate is sumPartNo * 100 / sumTotalNo, so 3 of 4 gives "75%"; a zero
                // total gives "0" with no percent sign.
                if (total.sumTotalNo != 0) { double tempRate = total.sumPartNo * 100 / total.sumTotalNo; total.rate = tempRate.ToString() + "%"; }
                else { total.rate = "0"; }

                total.jb01Dmcpt = "总计";
                total.jb01Dmcod = "all";
                // The total row is appended last, after all group rows.
                arr.Add(total);
            }
            form.Ctx.Put("ydt", yearDataTable);
            form.Ctx.Put("curyear", System.DateTime.Today.Year);
            form.Ctx.Put("datedt", dateDataTable);
            form.Ctx.Put("sdate", sdate);
            form.Ctx.Put("edate", edate);
            form.Ctx.Put("arr", arr);
            form.Ctx.Put("statTime", date.Replace("0:00:00", ""));
            form.Ctx.Put("outputTime", output);
            form.Ctx.Put("allSql", totalNoQuery + groupQuery);
            form.Ctx.Put("partSql", totalNoQuery + partNoStr);
            //导出用的两条统计语句存在Session里，页面只带它的键
            string sqlid = Guid.NewGuid().ToString();
            // The GUID key keeps each request's queries apart in the session, and the "_part"
            // entry holds the passed-count query.
            System.Web.HttpContext.Current.Session["SQL_" + sqlid] = totalNoQuery + groupQuery;
            System.Web.HttpContext.Current.Session["SQL_" + sqlid + "_part"] = totalNoQuery + partNoStr;
            form.Ctx.Put("sqlid", sqlid);
            string forward = "";
            if (sType == "S")
            {
                forward = "other";
            }
            else forward = "success";
            return mapping.FindForward(forward);
        }
    }
}
