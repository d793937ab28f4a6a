/*
 * Counts people per chosen year and passes the counts to the view through form.Ctx. Execute runs
 * one SQL query, limited to rows whose D01 entry has BJXD0103=1, into a DataTable. Then, for each
 * of year1, year2 and year3 that is non-empty, it runs in-memory filters over that same table and
 * stores the row counts. year1 fills keys C302 and C304–C313, year2 the C4 keys and year3 the C5
 * keys, with the same suffixes.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;



using SolraDex.Dyxxgl.Data;
using SolraDex.DXA;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
	 class JSJCDZZSJDWJGDBFXTAction: Action
	{

		/// <summary>
		/// Writes nothing to the response. The only output is the values put into form.Ctx and the
		/// forward named success.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            String sql = "";
            String year1 = WebCommon.GetContextValue(form, request, "year1");
            String year2 = WebCommon.GetContextValue(form, request, "year2");
            String year3 = WebCommon.GetContextValue(form, request, "year3");

            // DISTINCT applies to all six selected values, so a person joined to C05 rows from two
            // different years yields two rows. For example, A00=5 with C0514 in 2011 and in 2016
            // is counted once under 2011 and once under 2016. isnull turns a missing C0521 into 0.
            sql = "SELECT DISTINCT A01.A00,YEAR(C05.C0514) AS [任职年份],isnull(C05.C0521,0) AS [连任届次],dbo.A01_Function.BJJA08_BJJA0801 AS [学历],dbo.A01_Function.Age AS [年龄],A01.A0104 FROM dbo.A01 \r\n" +
                 "INNER JOIN dbo.A01_Function ON dbo.A01.A00=dbo.A01_Function.A00 \r\n" +
                 "INNER JOIN dbo.C05 ON A01.A00=dbo.C05.A00 AND dbo.C05.C0504='001A'\r\n" +
                 "INNER JOIN dbo.D01 ON dbo.C05.C0501B=D01.D00 AND dbo.D01.BJXD0103=1 ";
            // The query runs on every request, even when all three years are blank, and the three
            // blocks below only filter this one table.
            DataTable dt = DataSource.ExecuteQuery(sql);
            // A null or empty year1 skips the block, so no year1 or C3 keys are put for that
            // request.
            if (year1 != null && year1!="")
            {
				// Doubling single quotes keeps the value inside the quoted literal of each Select
				// filter.
				String year1Text = year1.Replace("'", "''");
				try
				{
					// year1 is stored before any count, so if a later Select throws, the keys
					// already put stay and the rest are absent.
					form.Ctx.Put("year1", year1);
                    // Counts rows with a non-zero [连任届次]. Rows whose C0521 was null were turned
                    // into 0 by the query and are left out.
                    form.Ctx.Put("C302", dt.Select("[任职年份]='" + year1Text + "' and [连任届次]<>0 ").Length);
                    form.Ctx.Put("C304", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('7','8')").Length);
                    form.Ctx.Put("C305", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('6','41','44','47')").Length);
                    form.Ctx.Put("C306", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('22','2C','2D','2F')").Length);
                    form.Ctx.Put("C307", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('2E','21','23','24','2A','2B','11','12','13','1A','1B','1C')").Length);
                    // The five age filters do not overlap and cover every whole-number age: 35
                    // goes to C308, 36 and 45 to C309, 46 to C310, 60 to C311 and 61 to C312.
                    form.Ctx.Put("C308", dt.Select("[任职年份]='" + year1Text + "' and [年龄] <=35").Length);
                    form.Ctx.Put("C309", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=36 and [年龄] <=45").Length);
                    form.Ctx.Put("C310", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=46 and [年龄] <=50").Length);
                    form.Ctx.Put("C311", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=51 and [年龄] <=60").Length);
                    form.Ctx.Put("C312", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=61").Length);
                    form.Ctx.Put("C313", dt.Select("[任职年份]='" + year1Text + "' and A0104=2").Length);
				}
				catch(Exception ex)
				{
					// The exception is discarded, and Execute still returns the success forward.
					string msg=ex.Message;
				}
			}
			else
			{
			}

            // Runs the same filters as the year1 block, against the same table, and stores the
            // counts under C402–C413.
            if (year2 != null && year2 != "")
            {
					String year2Text = year2.Replace("'", "''");
					try
					{
						form.Ctx.Put("year2", year2);
                        form.Ctx.Put("C402", dt.Select("[任职年份]='" + year2Text + "' and [连任届次]<>0 ").Length);
                        form.Ctx.Put("C404", dt.Select("[任职年份]='" + year2Text + "' and [学历] in ('7','8')").Length);
                        form.Ctx.Put("C405", dt.Select("[任职年份]='" + year2Text + "' and [学历] in ('6','41','44','47')").Length);
                        form.Ctx.Put("C406", dt.Select("[任职年份]='" + year2Text + "' and [学历] in ('22','2C','2D','2F')").Length);
                        form.Ctx.Put("C407", dt.Select("[任职年份]='" + year2Text + "' and [学历] in ('2E','21','23','24','2A','2B','11','12','13','1A','1B','1C')").Length);
                        form.Ctx.Put("C408", dt.Select("[任职年份]='" + year2Text + "' and [年龄] <=35").Length);
                        form.Ctx.Put("C409", dt.Select("[任职年份]='" + year2Text + "' and [年龄] >=36 and [年龄] <=45").Length);
                        form.Ctx.Put("C410", dt.Select("[任职年份]='" + year2Text + "' and [年龄] >=46 and [年龄] <=50").Length);
                        form.Ctx.Put("C411", dt.Select("[任职年份]='" + year2Text + "' and [年龄] >=51 and [年龄] <=60").Length);
                        form.Ctx.Put("C412", dt.Select("[任职年份]='" + year2Text + "' and [年龄] >=61").Length);
                        form.Ctx.Put("C413", dt.Select("[任职年份]='" + year2Text + "' and A0104=2").Length);
					}
					catch(Exception ex)
					{
						string msg=ex.Message;
					}
				}
				else
				{
				}

            // Runs the same filters for year3 and stores them under C502–C513. Each block is
            // independent, so any subset of the three years may be filled.
            if (year3 != null && year3 != "")
            {
						String year3Text = year3.Replace("'", "''");
						try
						{
							form.Ctx.Put("year3", year3);
                            form.Ctx.Put("C502", dt.Select("[任职年份]='" + year3Text + "' and [连任届次]<>0 ").Length);
                            form.Ctx.Put("C504", dt.Select("[任职年份]='" + year3Text + "' and [学历] in ('7','8')").Length);
                            form.Ctx.Put("C505", dt.Select("[任职年份]='" + year3Text + "' and [学历] in ('6','41','44','47')").Length);
                            form.Ctx.Put("C506", dt.Select("[任职年份]='" + year3Text + "' and [学历] in ('22','2C','2D','2F')").Length);
                            form.Ctx.Put("C507", dt.Select("[任职年份]='" + year3Text + "' and [学历] in ('2E','21','23','24','2A','2B','11','12','13','1A','1B','1C')").Length);
                            form.Ctx.Put("C508", dt.Select("[任职年份]='" + year3Text + "' and [年龄] <=35").Length);
                            form.Ctx.Put("C509", dt.Select("[任职年份]='" + year3Text + "' and [年龄] >=36 and [年龄] <=45").Length);
                            form.Ctx.Put("C510", dt.Select("[任职年份]='" + year3Text + "' and [年龄] >=46 and [年龄] <=50").Length);
                            form.Ctx.Put("C511", dt.Select("[任职年份]='" + year3Text + "' and [年龄] >=51 and [年龄] <=60").Length);
                            form.Ctx.Put("C512", dt.Select("[任职年份]='" + year3Text + "' and [年龄] >=61").Length);
                            form.Ctx.Put("C513", dt.Select("[任职年份]='" + year3Text + "' and A0104=2").Length);
						}
						catch(Exception ex)
						{
							string msg=ex.Message;
						}
					}
					else
					{
					}
			return mapping.FindForward("success");
		}
	}
}
