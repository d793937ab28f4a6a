/*
 * Builds per-year row counts for a report and stores them in form.Ctx for the view. One SQL query,
 * keeping only rows whose D01 entry has BJXD0112=1, is loaded into a DataTable. Each non-empty
 * year parameter then drives its own set of DataTable.Select filters on that shared table. year1
 * writes C302 and C304–C313, year2 the matching C4 keys and year3 the C5 keys.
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
	 class JSJSQDZZSJDWJGDBFXTAction: Action
	{

		/// <summary>
		/// Results leave only through form.Ctx. The response is not written, and the forward named
		/// success is returned in every path.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            String sql = "";
            String year1 = WebCommon.GetContextValue(form, request, "year1");
            String year2 = WebCommon.GetContextValue(form, request, "year2");
            String year3 = WebCommon.GetContextValue(form, request, "year3");

            // DISTINCT compares all six selected columns, so one person yields one row per
            // distinct C0514 year. For example, a person with C05 rows dated 2012 and 2017 counts
            // once in each of those years. A null C0521 is reported as 0.
            sql = "SELECT DISTINCT A01.A00,YEAR(C05.C0514) AS [任职年份],isnull(C05.C0521,0) AS [连任届次],dbo.A01_Function.BJJA08_BJJA0801 AS [学历],dbo.A01_Function.Age AS [年龄],A01.A0104 FROM dbo.A01 \r\n" +
                 "INNER JOIN dbo.A01_Function ON dbo.A01.A00=dbo.A01_Function.A00 \r\n" +
                 "INNER JOIN dbo.C05 ON A01.A00=dbo.C05.A00 AND dbo.C05.C0504='001A'\r\n" +
                 "INNER JOIN dbo.D01 ON dbo.C05.C0501B=D01.D00 AND dbo.D01.BJXD0112=1 ";
            // Executed once per request, whether or not any year is given. All later counting
            // works on this in-memory table.
            DataTable dt = DataSource.ExecuteQuery(sql);
            // When year1 is null or empty, the block is skipped and neither year1 nor any C3 key
            // is put.
            if (year1 != null && year1!="")
            {
				// Single quotes are doubled so the input cannot close the string literal in the
				// filter expressions.
				String year1Text = year1.Replace("'", "''");
				try
				{
					// Stored first, so a Select that throws partway leaves year1 and the earlier
					// counts in place while later keys stay unset.
					form.Ctx.Put("year1", year1);
                    // Only rows with a non-zero [连任届次] count here, which excludes those whose
                    // C0521 was null and became 0.
                    form.Ctx.Put("C302", dt.Select("[任职年份]='" + year1Text + "' and [连任届次]<>0 ").Length);
                    form.Ctx.Put("C304", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('7','8')").Length);
                    form.Ctx.Put("C305", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('6','41','44','47')").Length);
                    form.Ctx.Put("C306", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('22','2C','2D','2F')").Length);
                    form.Ctx.Put("C307", dt.Select("[任职年份]='" + year1Text + "' and [学历] in ('2E','21','23','24','2A','2B','11','12','13','1A','1B','1C')").Length);
                    // The age ranges, ≤35, 36–45, 46–50, 51–60 and ≥61, give each whole-number age
                    // exactly one key. For example, 50 lands in C310 and 51 in C311.
                    form.Ctx.Put("C308", dt.Select("[任职年份]='" + year1Text + "' and [年龄] <=35").Length);
                    form.Ctx.Put("C309", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=36 and [年龄] <=45").Length);
                    form.Ctx.Put("C310", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=46 and [年龄] <=50").Length);
                    form.Ctx.Put("C311", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=51 and [年龄] <=60").Length);
                    form.Ctx.Put("C312", dt.Select("[任职年份]='" + year1Text + "' and [年龄] >=61").Length);
                    form.Ctx.Put("C313", dt.Select("[任职年份]='" + year1Text + "' and A0104=2").Length);
				}
				catch(Exception ex)
				{
					// The message is kept in a local and not used. Execution continues with the
					// next year block.
					string msg=ex.Message;
				}
			}
			else
			{
			}

            // Repeats the year1 filters for year2 on the same table and stores them under
            // C402–C413.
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

            // Repeats the filters for year3 and stores them under C502–C513. Blank years are
            // skipped independently of the others.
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
