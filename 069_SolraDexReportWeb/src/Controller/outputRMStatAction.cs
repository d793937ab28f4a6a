/*
 * Exports a per-dmcod statistics sheet as an Excel file. Two SQL strings saved in the session
 * under the request's sqlid give, for each dmcod, a total count and a count from a second table.
 * Each row becomes a statData whose H values come from iniHValue over the parsed time range, and a
 * totals statData adds up every field. The rows are written under a two-level header into a new
 * workbook saved to the temp folder, and its GUID, absolute path and web path go into the form
 * context.
 */
using System;
using System.Web;
using SolraDex.Report.Data;
using Aspose.Cells;
using System.Collections;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Data;
using SolraDex.ezWeb;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// 功能：导出任命维护率统计报表
    /// </summary>
    public class outputRMStatAction : SolraDex.ezWeb.Controller.Action
    {
        
        public outputRMStatAction()
        {
        }

        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {

            // A missing session entry joined with "" becomes an empty string rather than null.
            string allSql = HttpContext.Current.Session["SQL_" + request["sqlid"]] + "";
            string patrSql = HttpContext.Current.Session["SQL_" + request["sqlid"] + "_part"] + "";
            string outputtime = request["outputtime"] ?? "";
            string total = "";
            ArrayList alists = new ArrayList();
            int totalPgtNo = 0;
            DataTable dt = SolraDex.Report.Data.DataSource.ExecuteQuery(allSql);
            DataTable dt_rujin = SolraDex.Report.Data.DataSource.ExecuteQuery(patrSql);//在管
          
            string orderTime = outputtime.Replace("从", "");
            string startTime = "";
            string endTime = "";
            SolraDex.Report.Data.statData toData = new SolraDex.Report.Data.statData();
            
           
            // An outputtime such as "从A至B" loses 从 and is split at 至 into A and B; a non-empty
            // value without 至 makes Substring throw.
            if (orderTime != "")
            {
                startTime = orderTime.Substring(0, orderTime.IndexOf("至"));
                endTime = orderTime.Substring(orderTime.IndexOf("至") + 1);
            }
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    SolraDex.Report.Data.statData statData = new SolraDex.Report.Data.statData();
                    totalPgtNo = int.Parse(dr["n"] + "");
                    string dmcod = dr["dmcod"] + "";
                    string dmcpt = dr["dmcpt"] + "";
                    // Looks up this dmcod's row in the second table; if there is no match, the
                    // partial count stays at 0.
                    DataRow[] rows = dt_rujin.Select("dmcod='" + dmcod + "'"); //统计数据源
                    int pgtNo = 0;
                    if (rows.Length != 0)
                    {
                        pgtNo = int.Parse(rows[0]["n"] + "");
                    }                 

                    statData.jb01Dmcpt = dmcpt;
                    statData.jb01Dmcod = dmcod;
                    statData.totalNo = totalPgtNo;
                    // toData keeps running sums of every count, including those set by iniHValue,
                    // for the totals row.
                    toData.totalNo = toData.totalNo + totalPgtNo;
                    statData.partNo = pgtNo;
                    toData.partNo = toData.partNo + pgtNo;
                    statData.iniHValue(startTime, endTime,dmcod);
                    toData.HtotalNo = toData.HtotalNo + statData.HtotalNo;
                    toData.HPartNo = toData.HPartNo + statData.HPartNo;
                    toData.sumPartNo = toData.sumPartNo + statData.sumPartNo;
                    toData.sumTotalNo = toData.sumTotalNo + statData.sumTotalNo;
                  
                    alists.Add(statData);
                }
                // The rate is sumPartNo*100/sumTotalNo followed by a percent sign, so 30 of 120
                // gives 25%; a zero denominator yields "0" instead of dividing.
                if (toData.sumTotalNo != 0)
                {
                    double total1 = toData.sumPartNo * 100 / toData.sumTotalNo;
                    toData.rate = total1 + "%";
                }
                else
                {
                    toData.rate = "0";
                }
                toData.jb01Dmcpt = "总计";
                toData.jb01Dmcod = "all";
                // The totals row is added only when dt has rows, so an empty result saves a sheet
                // with headers alone.
                alists.Add(toData);
            }

            string tmpStr1 = System.Guid.NewGuid() + "";

            //找出相应模板文件
            string fileName = SolraDex.ezWeb.Constant.AppPath
                + ReportConstant.TEMP_FILE_PATH + tmpStr1 + ".xls";

            Aspose.Cells.License xllicense = new Aspose.Cells.License();
            // Uses the same license lookup order as BuildMcFile; no license is set when neither
            // file exists.
            if(System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath+@"\bin\cellLic.lic"))
              xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath+@"\bin\cellLic.lic"); 
                else if(System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath+@"\modules\report\bin\cellLic.lic"))
            xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath+@"\modules\report\\bin\cellLic.lic"); 

            Workbook wk = new Workbook();

            Worksheet wkst = wk.Worksheets[0];


            Cells cellstmp = wkst.Cells;

            cellstmp[0, 0].PutValue("统计时间：" + outputtime);
            cellstmp[1, 0].PutValue("干部处");
            cellstmp[1, 1].PutValue("应维护职务数");
            cellstmp[1, 4].PutValue("已维护职务数");
            cellstmp[1, 7].PutValue("维护率");
            cellstmp[2, 1].PutValue("任免系统");
            cellstmp[2, 2].PutValue("系统之外");
            cellstmp[2, 3].PutValue("合计");
            cellstmp[2, 4].PutValue("任免系统");
            cellstmp[2, 5].PutValue("系统之外");
            cellstmp[2, 6].PutValue("合计");

            // Merge takes first row, first column, row count and column count: columns 0 and 7
            // each span header rows 1–2, and columns 1–3 and 4–6 each form one group header over
            // their three sub-headers.
            cellstmp.Merge(1, 0, 2, 1);
            cellstmp.Merge(1, 1, 1, 3);
            cellstmp.Merge(1, 4, 1, 3);
            cellstmp.Merge(1, 7, 2, 1);

            for (int i = 0; i < alists.Count; i++)
            {
                SolraDex.Report.Data.statData md = (SolraDex.Report.Data.statData)alists[i];
                // Data rows start at row 3, below the headers; columns 1–3 hold totalNo, HtotalNo
                // and sumTotalNo under the first group, columns 4–6 hold partNo, HPartNo and
                // sumPartNo under the second, and column 7 holds the rate.
                cellstmp[i + 3, 0].PutValue(md.jb01Dmcpt);
                cellstmp[i + 3, 1].PutValue(md.totalNo);
                cellstmp[i + 3, 2].PutValue(md.HtotalNo);
                cellstmp[i + 3, 3].PutValue(md.sumTotalNo);
                cellstmp[i + 3, 4].PutValue(md.partNo);
                cellstmp[i + 3, 5].PutValue(md.HPartNo);
                cellstmp[i + 3, 6].PutValue(md.sumPartNo);
                cellstmp[i + 3, 7].PutValue(md.rate);
            }


            wk.Save(fileName);

            // repath is built from a fixed web folder, separately from the TEMP_FILE_PATH used for
            // the saved file.
            string repath = "/modules/report/doc/temp/" + tmpStr1 + ".xls";


            form.Ctx.Put("guid", tmpStr1);
            form.Ctx.Put("file", fileName);
            form.Ctx.Put("repath", repath);

            return mapping.FindForward("success");
        }

        

    }
}
