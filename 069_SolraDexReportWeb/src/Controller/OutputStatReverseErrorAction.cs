/*
 * Exports check-error records for a list of unit and table entries into a temporary .xls file.
 * outputParalist holds ';'-separated entries of uid,cid,uname,tid,checkscope. The first entry's
 * table gives an empty result with the right columns, and each entry's filtered rows are then
 * merged into it. Every record becomes one sheet row per '@'-separated description part, and its
 * first three columns are merged down those rows. GetChildUnit is a separate helper that builds a
 * child-unit query based on the system id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;

using System.Drawing;

using Aspose.Cells;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;




using SolraDex.Report.Data;
using NVelocity.Context;

using System.Web;


namespace SolraDex.Report.Web.Controller
{
    public class OutputStatReverseErrorAction : SolraDex.ezWeb.Controller.Action
    {
        #region 导出附件、批注表数据
        //导出附件批注表数据
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // systemid and outputParalist must be present, because a missing one makes ToString
            // throw.
            string systemid = request["systemid"].ToString();
            string strUnitName = "单位名称";
            // This text is used as the SQL alias, so it becomes the header of the unit column.
            if (systemid == "2015")//事业单位2015新表系统得到的是党组织
            {
                strUnitName = "党组织";
            }
            string outputParalist = request["outputParalist"].ToString();
            // Each entry is read as five comma fields below; an entry with fewer fields throws.
            string[] outputParas = outputParalist.Split(new char[] { ';' });

            // This query has no WHERE clause and is used only to get the column layout. Clearing
            // the owning DataSet removes its rows and keeps the columns.
            string sql = string.Format("Select B.Name as {0},C.Name as 子表名称,A.CheckScope as 错误类型,A.CheckDesc as 错误描述,A.checkresult as 错误信息 From {1} as A left join Stat_RptUnits as B on B.Uid = A.Uid left join Stat_RptTemplates as C on C.Tid = A.Tid left join Stat_RptCheckCdt as D on D.Tid = A.Tid", strUnitName, string.Format("[Stat_RptCheckInfo{0}]", outputParas[0].Split(new char[] { ',' })[1].Replace("]", "]]")));
            System.Data.DataTable dt = SolraDex.Report.Data.DataSource.ExecuteQuery(sql);
            dt.DataSet.Clear();

            foreach (string item in outputParas)
            {

                string[] outputParased = item.Split(new char[] { ',' });

                string uid = outputParased[0];
                string cid = outputParased[1];
                string uname = outputParased[2];
                string tid = outputParased[3];
                string checkscope = outputParased[4];



                string sql2 = string.Empty;
                // Each entry's query reads the table picked by its own cid and filters by uid, tid
                // and check scope.
                sql2 = string.Format("Select B.Name as {0},C.Name as 子表名称,A.CheckScope as 错误类型,A.CheckDesc as 错误描述,A.checkresult as 错误信息 From {1} as A left join Stat_RptUnits as B on B.Uid = A.Uid left join Stat_RptTemplates as C on C.Tid = A.Tid left join Stat_RptCheckCdt as D on D.Tid = A.Tid where A.Uid = '{2}' and C.Tid ='{3}' and D.checkScope  ='{4}'", strUnitName, string.Format("[stat_RptCheckInfo{0}]", cid.Replace("]", "]]")), uid.Replace("'", "''"), tid.Replace("'", "''"), checkscope.Replace("'", "''"));

                System.Data.DataTable dtOutput = SolraDex.Report.Data.DataSource.ExecuteQuery(sql2);

                if (dtOutput.Rows.Count > 0)
                {
                    // Entries with rows are merged into dt's DataSet in list order.
                    dt.DataSet.Merge(dtOutput);
                }


            }


            string guid = System.Guid.NewGuid().ToString();
            // This physical path matches repath built below.
            string file = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\temp\\" + guid + ".xls";

            License xlsLicense = new License();

            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                xlsLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                xlsLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");

            Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook();
            Aspose.Cells.Worksheet worksheet = workbook.Worksheets[0];
            Cells cells = worksheet.Cells;

            ArrayList arrayList = new ArrayList();

            // Row 0 takes the SQL column aliases as headers, so the name checks below depend on
            // those aliases.
            int columnscount = dt.Columns.Count;
            foreach (DataColumn dr in dt.Columns)
            {
                arrayList.Add(dr.ColumnName);
            }

            for (int i = 0; i < arrayList.Count; i++)
            {
                cells[0, i].PutValue(arrayList[i] + "");
            }

            // rownum is the next free row. sName holds the sub-table name already written for the
            // current record.
            int rownum = 1;
            string sName = "";
            foreach (DataRow dr in dt.Rows)
            {

                // The description parts decide the row count. For description "a@b@c" and message
                // "x@y", three rows are written and the third message cell is empty.
                string[] arrdes = dr["错误描述"].ToString().Split(new char[] { '@' });
                string[] arrres = dr["错误信息"].ToString().Split(new char[] { '@' });
                for (int j = 0; j < arrdes.Length; j++)
                {


                    for (int k = 0; k < columnscount; k++)
                    {
                        if (arrayList[k] + "" == "错误类型")
                        {
                            // Codes 1, 2 and 3 map to row, column and row-column checks. Any other
                            // value, including null, is written as an inter-table check.
                            if (dr[k] + "" == "1")
                            {
                                cells[rownum + j, k].PutValue("行校核");
                            }
                            else if (dr[k] + "" == "2")
                            {
                                cells[rownum + j, k].PutValue("列校核");
                            }
                            else if (dr[k] + "" == "3")
                            {
                                cells[rownum + j, k].PutValue("行列校核");
                            }
                            else
                            {
                                cells[rownum + j, k].PutValue("表间校核");
                            }
                        }
                        else if (arrayList[k] + "" == "错误描述")
                        {
                            cells[rownum + j, k].PutValue(arrdes[j]);
                            cells.SetColumnWidth(k, 20);
                        }
                        else if (arrayList[k] + "" == "错误信息")
                        {
                            cells[rownum + j, k].PutValue(j < arrres.Length ? arrres[j] : "");
                            cells.SetColumnWidth(k, 20);
                        }
                        else
                        {
                            // The other columns are written only on the record's first row, and
                            // later rows get "". A record whose sub-table name is empty gets
                            // blanks even on its first row.
                            if (sName != dr["子表名称"].ToString())
                            {
                                cells[rownum + j, k].PutValue(dr[k]);
                            }
                            else
                            {
                                cells[rownum + j, k].PutValue("");
                            }

                        }
                        cells.Columns[byte.Parse(k.ToString())].Style.IsTextWrapped = true;//单元格内容自动换行
                        cells.Columns[byte.Parse(k.ToString())].Style.ShrinkToFit = true;//单元格内容自动适应大小
                        cells.Columns[byte.Parse(k.ToString())].Style.Font.Size = 10;//字体大小
                        cells.Columns[byte.Parse(k.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                        cells.Columns[byte.Parse(k.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐

                    }
                    // The fixed height is only a start, because AutoFitRow recomputes it from the
                    // wrapped content.
                    cells.SetRowHeight(rownum + j, 10);
                    cells.Rows[rownum + j].Style.IsTextWrapped = true;//单元格内容自动换行
                    cells.Rows[rownum + j].Style.ShrinkToFit = true;//单元格内容自动适应大小
                    cells.Rows[rownum + j].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                    worksheet.AutoFitRow(rownum + j);

                    sName = dr["子表名称"].ToString();
                }
                // Columns 0–2 are merged down the record's rows; by the query's column order these
                // are unit, sub-table and error type.
                cells.Merge(rownum, 0, arrdes.Length, 1);
                cells.Merge(rownum, 1, arrdes.Length, 1);
                cells.Merge(rownum, 2, arrdes.Length, 1);
                rownum = rownum + arrdes.Length;
                // Clearing sName lets the next record write its names again.
                sName = "";
            }

            workbook.Save(file);//保存

            string tempFilePath = "/modules/report/doc/temp/" + guid + ".xls";

            form.Ctx.Put("guid", guid);//返回一个guid
            form.Ctx.Put("file", file); // 返回一个文件
            form.Ctx.Put("repath", tempFilePath); // 返回一个文件
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 得到下级单位uid列表
        /// </summary>
        /// <param name="parentUid"></param>
        /// <returns></returns>
        private List<string> GetChildUnit(string parentUid, string SystemID)
        {

            // The uids of parentUid's child units are returned. For 5010 these are type-1 units
            // under it in the hierarchy. Otherwise they are level-1 children that submitted to the
            // parent with state 4, or that have no submission record for it.
            List<string> list = new List<string>();
            string sql = "";
            parentUid = (parentUid ?? "").Replace("'", "''");

            System.Data.DataTable dt = null;
            if (SystemID == "5010")
            {
                sql = "Select Uid From Stat_RptUnits where uid in (select  dmcod From Stat_RptUnits_Hiber Where DmParentCod='" + parentUid + "') and unittype=1";
            }
            else if (SystemID == "2015")
            {
                sql = "select distinct  dmcod From Stat_RptUnits_Hiber  h inner join stat_rptUnitSubmit US on  US.uid = h.dmcod and US.submitUid='"
                     + parentUid + "' and Us.State=4  Where DmParentCod='" + parentUid + "' and DmParentLev=1"
                     + " union "
                     + "select  distinct dmcod  From Stat_RptUnits_Hiber Where DmParentCod='" + parentUid + "' and DmParentLev=1 and dmcod not in (select distinct uid from stat_RptUnitSubmit us where us.submituid = '" + parentUid + "') ";
            }
            else
            {
                sql = "select distinct  dmcod From Stat_RptUnits_Hiber  h inner join stat_rptUnitSubmit US on  US.uid = h.dmcod and US.submitUid='"
                     + parentUid + "' and Us.State=4  Where DmParentCod='" + parentUid + "' and DmParentLev=1"
                     + " union "
                     + "select  distinct dmcod  From Stat_RptUnits_Hiber Where DmParentCod='" + parentUid + "' and DmParentLev=1 and dmcod not in (select distinct uid from stat_RptUnitSubmit us where us.submituid = '" + parentUid + "') ";
            }

            dt = SolraDex.Report.Data.DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(dr[0].ToString());
                }
            }
            return list;
        }
        #endregion
    }
}
