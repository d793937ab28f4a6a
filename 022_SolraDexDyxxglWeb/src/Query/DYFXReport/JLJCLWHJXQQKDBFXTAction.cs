/*
 * Computes the same five counts for two years and puts them into the form context for side-by-side
 * display. Each year comes from WebCommon.GetContextValue and must be all digits; otherwise that
 * year's block is skipped and its keys stay unset. A record counts for year Y when its start year
 * is at or before Y and its end year is at or after Y, with the current date used when the end
 * date is null. The two blocks differ only in the year and in the context keys, C302–C306 for
 * year1 and C402–C406 for year2.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class JLJCLWHJXQQKDBFXTAction : SolraDex.ezWeb.Controller.Action
    {
        #region Execute
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String year1 = WebCommon.GetContextValue(form, request, "year1");
            String year2 = WebCommon.GetContextValue(form, request, "year2");
            // IsNumber accepts only ASCII digits. The quoted year is converted to a number when it
            // is compared with year(), so '2012' compares as 2012.
            if (year1 != null && year1 != "" && SqlGuard.IsNumber(year1))
            {
                // Counts distinct people with a C05 row whose C0507 starts with 301 and whose
                // C0504 is 001A, linked to a D01 with BJXD0103 = 1. The WHERE condition on D01
                // drops rows that have no D01 match. For example, a C0514 in 2010 with a null
                // BJXC0503 counts for 2012.
                String C301 = "select count(distinct(A01.A00)) as Num from A01 \r\n                                inner join C05 on A01.A00 = C05.A00\r\n                                left join D01 on C05.C0501B = D01.D00\r\n                                where C05.C0507 like '301%'\r\n                                 and D01.BJXD0103 = 1\r\n                                 and C05.C0504 = '001A'\r\n                                 and year(C0514) <='" + year1 + "' and year(isnull(BJXC0503,getdate())) >='" + year1 + "'";
                // The queries run outside the try below, so an exception thrown by one of them
                // leaves the method.
                DataTable dtC301 = DataSource.ExecuteQuery(C301);

                // Counts distinct people whose active C05 link leads to a D01 whose B01_D01_R B00
                // matches the A0201B of one of their active A02 rows.
                String C302 = "select count(distinct A01.A00) as Num from A01 \r\n\t                                inner join C05 on C05.A00 = A01.A00 \r\n\t                                inner join A02 on A01.A00 = A02.A00\r\n\t                                LEFT outer join D01 on D01.D00 = C05.C0501B\t\r\n\t                                LEFT outer join B01_D01_R on B01_D01_R.D00 = D01.D00\r\n\t                                where A02.A0201B = B01_D01_R.B00 and BJXD0103=1\r\n                                     and year(C0514) <='" + year1 + "' and year(isnull(BJXC0503,getdate())) >='" + year1 + "' and year(A0243) <='" + year1 + "' and year(isnull(A0265,getdate())) >='" + year1 + "'";
                DataTable dtC302 = DataSource.ExecuteQuery(C302);

                // Counts distinct D01 records that have a person with both a C05 row coded 001A
                // and an active A02 row coded 004A in a B linked to that D01.
                String C303 = "select count(distinct D01.D00) as Num from D01 \r\n\t                                inner join C05 on C05.C0501B = D01.D00\r\n\t                                inner join A02 on A02.A00 = C05.A00\r\n\t                                left join B01_D01_R on D01.D00 = B01_D01_R.D00\r\n\t                                where D01.BJXD0103 = 1\r\n\t                                and A02.A0201B = B01_D01_R.B00\r\n\t                                and A02.A0215B = '004A'\r\n                                    and C05.C0504 = '001A'\r\n                                    and year(A0243) <='" + year1 + "' and year(isnull(A0265,getdate())) >='" + year1 + "' and year(C0514) <='" + year1 + "' and year(isnull(BJXC0503,getdate())) >='" + year1 + "'";
                DataTable dtC303 = DataSource.ExecuteQuery(C303);

                // Counts D01 records where both correlated subqueries are above zero. The first
                // finds active A02 people coded 004A, 004B or 002A in the linked B, with a0141 not
                // 01. The second finds active C05 people coded 001A, 001B or 002A for this D01.
                // distinct keeps a D01 that is linked to several B rows from counting more than
                // once.
                String C304 = "select count(distinct D01.D00) as Num from D01\r\n                                    inner join B01_D01_R on B01_D01_R.D00 = D01.D00\r\n                                    where D01.BJXD0103 = 1 and (\r\n                                    select count(A01.A00) from a01 \r\n                                    inner join a02 on a01.a00=a02.a00 and a02.a0215b in ('004A','004B','002A')   \r\n                                    where a01.a0141<>'01' and a02.a0201b=b01_d01_r.b00 \r\n                                    and year(A0243) <='"+year1+"' and year(isnull(A0265,getdate())) >='"+year1+"')>0"+
                                    "and (\r\n                                        select count(a01.a00) from a01 \r\n                                        inner join c05 on a01.a00=c05.a00 and c05.C0504 in ('001A','001B','002A') \r\n                                        where c05.C0501B=d01.d00 and year(C0514) <='" + year1 + "' and year(isnull(BJXC0503,getdate())) >='" + year1 + "')>0";
                DataTable dtC304 = DataSource.ExecuteQuery(C304);

                // Counts D01 records with at least one linked B holding an active A02 person coded
                // 004A whose a0141 is not 01.
                String C305 = "select count(distinct D01.D00) as Num from D01\r\n                                inner join B01_D01_R on B01_D01_R.D00 = D01.D00\r\n                                where D01.BJXD0103 = 1 and (\r\n\t                                select count(distinct A01.A00) from A01 \r\n\t                                inner join A02 on A01.A00 = A02.A00\r\n\t                                where A02.A0215B = '004A'\r\n\t                                and a01.a0141<>'01'\r\n\t                                and a02.a0201b=b01_d01_r.b00\r\n\t                                and year(A0243) <= '" + year1 + "' and year(isnull(A0265,getdate())) >= '" + year1 + "')>0";
                DataTable dtC305 = DataSource.ExecuteQuery(C305);
                

                // Any exception is caught and its message discarded. Keys put before the failure
                // stay in the context, and later keys are not set.
                try
                {
                    form.Ctx.Put("year1", year1);
                    // The keys run one number ahead of the query names: dtC301 goes to C302, and
                    // so on up to dtC305 going to C306.
                    form.Ctx.Put("C302", dtC301.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C303", dtC302.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C304", dtC303.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C305", dtC304.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C306", dtC305.Rows[0]["Num"].ToString());
                }
                catch (Exception ex)
                {
                    String m = ex.Message;
                }

            }
            else { }
            // Repeats the five queries with year2.
            if (year2 != null && year2 != "" && SqlGuard.IsNumber(year2))
            {
                String C301 = "select count(distinct(A01.A00)) as Num from A01 \r\n                                inner join C05 on A01.A00 = C05.A00\r\n                                left join D01 on C05.C0501B = D01.D00\r\n                                where C05.C0507 like '301%'\r\n                                 and D01.BJXD0103 = 1\r\n                                 and C05.C0504 = '001A'\r\n                                 and year(C0514) <='" + year2 + "' and year(isnull(BJXC0503,getdate())) >='" + year2 + "'";
                DataTable dtC301 = DataSource.ExecuteQuery(C301);

                String C302 = "select count(distinct A01.A00) as Num from A01 \r\n\t                                inner join C05 on C05.A00 = A01.A00 \r\n\t                                inner join A02 on A01.A00 = A02.A00\r\n\t                                LEFT outer join D01 on D01.D00 = C05.C0501B\t\r\n\t                                LEFT outer join B01_D01_R on B01_D01_R.D00 = D01.D00\r\n\t                                where A02.A0201B = B01_D01_R.B00 and BJXD0103=1\r\n                                     and year(C0514) <='" + year2 + "' and year(isnull(BJXC0503,getdate())) >='" + year2 + "' and year(A0243) <='" + year2 + "' and year(isnull(A0265,getdate())) >='" + year2 + "'";
                DataTable dtC302 = DataSource.ExecuteQuery(C302);

                String C303 = "select count(distinct D01.D00) as Num from D01 \r\n\t                                inner join C05 on C05.C0501B = D01.D00\r\n\t                                inner join A02 on A02.A00 = C05.A00\r\n\t                                left join B01_D01_R on D01.D00 = B01_D01_R.D00\r\n\t                                where D01.BJXD0103 = 1\r\n\t                                and A02.A0201B = B01_D01_R.B00\r\n\t                                and A02.A0215B = '004A'\r\n                                    and C05.C0504 = '001A'\r\n                                    and year(A0243) <='" + year2 + "' and year(isnull(A0265,getdate())) >='" + year2 + "' and year(C0514) <='" + year2 + "' and year(isnull(BJXC0503,getdate())) >='" + year2 + "'";
                DataTable dtC303 = DataSource.ExecuteQuery(C303);

                String C304 = "select count(distinct D01.D00) as Num from D01\r\n                                    inner join B01_D01_R on B01_D01_R.D00 = D01.D00\r\n                                    where D01.BJXD0103 = 1 and (\r\n                                    select count(A01.A00) from a01 \r\n                                    inner join a02 on a01.a00=a02.a00 and a02.a0215b in ('004A','004B','002A')   \r\n                                    where a01.a0141<>'01' and a02.a0201b=b01_d01_r.b00 \r\n                                    and year(A0243) <='" + year2 + "' and year(isnull(A0265,getdate())) >='" + year2 + "')>0" +
                                    "and (\r\n                                        select count(a01.a00) from a01 \r\n                                        inner join c05 on a01.a00=c05.a00 and c05.C0504 in ('001A','001B','002A') \r\n                                        where c05.C0501B=d01.d00 and year(C0514) <='" + year2 + "' and year(isnull(BJXC0503,getdate())) >='" + year2 + "')>0";
                DataTable dtC304 = DataSource.ExecuteQuery(C304);

                String C305 = "select count(distinct D01.D00) as Num from D01\r\n                                inner join B01_D01_R on B01_D01_R.D00 = D01.D00\r\n                                where D01.BJXD0103 = 1 and (\r\n\t                                select count(distinct A01.A00) from A01 \r\n\t                                inner join A02 on A01.A00 = A02.A00\r\n\t                                where A02.A0215B = '004A'\r\n\t                                and a01.a0141<>'01'\r\n\t                                and a02.a0201b=b01_d01_r.b00\r\n\t                                and year(A0243) <= '" + year2 + "' and year(isnull(A0265,getdate())) >= '" + year2 + "')>0";
                DataTable dtC305 = DataSource.ExecuteQuery(C305);


                try
                {
                    form.Ctx.Put("year2", year2);
                    // The year2 results use the keys C402–C406, following the same one-ahead
                    // order.
                    form.Ctx.Put("C402", dtC301.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C403", dtC302.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C404", dtC303.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C405", dtC304.Rows[0]["Num"].ToString());
                    form.Ctx.Put("C406", dtC305.Rows[0]["Num"].ToString());
                }
                catch (Exception ex)
                {
                    String m = ex.Message;
                }

            }
            else { }

            return mapping.FindForward("success");
        }
        #endregion
    }
}
