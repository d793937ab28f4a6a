/*
 * Exports the check-error records of a statistics report to an Excel sheet. Execute picks one of
 * five query shapes from the type parameter and reads rows from the stat_RptCheckInfo table for
 * the given cid, joined to unit and template names. Each record is written as one sheet row per
 * '@'-separated error description, with the name and type cells merged over that record's rows.
 * The file is saved under a GUID in the temp folder, and its guid, path and relative URL go into
 * the form context.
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
    /// 功能：导出校核出错单位错误信息
    /// </summary>
    class OutputStatErrorAction : SolraDex.ezWeb.Controller.Action
    {
        //无参数构造函数.
        public OutputStatErrorAction()
        {
        }

        /// <summary>
        /// 导出错误校核信息
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {

            // Single quotes are doubled so each value stays inside its SQL string literal. cid
            // also loses "]" because it sits inside a bracketed table name: cid "07" gives
            // [stat_RptCheckInfo07].
            string uid = (request["uid"] ?? "").Replace("'", "''");
            string tid = (request["tid"] ?? "").Replace("'", "''");
            string cid = (request["cid"] ?? "").Replace("'", "''").Replace("]", "");
            string gid = (request["gid"] ?? "").Replace("'", "''");
            string type = request["type"] ?? "";

            string tableName  = "[stat_RptCheckInfo" + cid + "]";
            string systemId = request["systemid"] ?? "";
            string orgOrUnitName = "";
            // systemid "2015" changes only the alias of the first column. The later lookups match
            // the other aliases, not this one.
            if (systemId == "2015")
            {
                orgOrUnitName = "党组织";
            }
            else
            {
                orgOrUnitName = "单位名称";
            }
            string strSql = "";
            // "U": every error row for the unit, restricted to unit/template pairs present in
            // Stat_RptUnitRptRelate.
            if (type == "U")
            {
                strSql = "select B.name as " + orgOrUnitName
                    + ",C.name as 子表名称,A.CheckScope as 错误类型,A.checkdesc as 错误描述,A.checkresult as 错误信息 "
                    + " from " + tableName + " A left join Stat_RptUnitRptRelate as D on D.Uid = A.Uid and d.Tid = A.Tid left join Stat_RptUnits as B on B.uid = A.uid"
                    + " left join Stat_RptTemplates as C on C.tid = A.tid where D.uid='" + uid + "'";
            }
            else if (type == "C")
            {
                // "C" adds the cid filter on the relation table.
                strSql = "select B.name as " + orgOrUnitName
                    + ",C.name as 子表名称,A.CheckScope as 错误类型,A.checkdesc as 错误描述,A.checkresult as 错误信息 "
                    + " from " + tableName + " A left join Stat_RptUnitRptRelate as D on D.Uid = A.Uid and d.Tid = A.Tid left join Stat_RptUnits as B on B.uid = A.uid"
                    + " left join Stat_RptTemplates as C on C.tid = A.tid where D.uid='" + uid + "' and D.cid = '" + cid + "'";
            }
            else if (type == "G")
            {
                // "G" further adds the gid filter.
                strSql = "select B.name as " + orgOrUnitName
                    + ",C.name as 子表名称,A.CheckScope as 错误类型,A.checkdesc as 错误描述,A.checkresult as 错误信息 "
                    + " from " + tableName + " A left join Stat_RptUnitRptRelate as D on D.Uid = A.Uid and d.Tid = A.Tid left join Stat_RptUnits as B on B.uid = A.uid"
                    + " left join Stat_RptTemplates as C on C.tid = A.tid where D.uid='" + uid + "' and D.cid = '" + cid + "' and D.gid = '" + gid + "'";
            }
            else if (type == "M") {
                // "M": comma lists become quoted lists, e.g. "u1,u2" becomes 'u1','u2'. Templates
                // are limited to those related to the listed units.
                string tempuid = "'" + uid.Replace(",", "','") + "'";
                string temptid = "'" + tid.Replace(",", "','") + "'";
                strSql = "select B.name as " + orgOrUnitName
                    + ",C.name as 子表名称,A.CheckScope as 错误类型,A.checkdesc as 错误描述,A.checkresult as 错误信息 "
                    + " from " + tableName + " A left join Stat_RptUnits as B on B.uid = A.uid"
                    + " left join Stat_RptTemplates as C on C.tid = A.tid"
                    + " where A.uid in (" + tempuid + ") and A.tid in (select tid from Stat_RptUnitRptRelate M where M.uid in (" + tempuid + ") and M.tid in (" + temptid + "))";
            }
            else
            {
                // Any other type selects one uid and tid straight from the check table, without
                // the relation join.
                strSql = "select B.name as " + orgOrUnitName
                    + ",C.name as 子表名称,A.CheckScope as 错误类型,A.checkdesc as 错误描述,A.checkresult as 错误信息 "
                    + " from " + tableName + " A left join Stat_RptUnits as B on B.uid = A.uid"
                    + " left join Stat_RptTemplates as C on C.tid = A.tid where A.uid='" + uid + "' and A.tid = '" + tid + "'";
            }
            DataTable dt = SolraDex.Report.Data.DataSource.ExecuteQuery(strSql);

            string tmpNer = Guid.NewGuid() + "";
            string fileName = SolraDex.ezWeb.Constant.AppPath
                + ReportConstant.TEMP_FILE_PATH + tmpNer + ".xls";
            Aspose.Cells.License xllicense = new Aspose.Cells.License();
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic"))
                xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\\bin\cellLic.lic");

            Workbook wk = new Workbook();

            Worksheet wkst = wk.Worksheets[0];


            Cells cells = wkst.Cells;
            ArrayList col = new ArrayList();
            int cols = dt.Columns.Count;
            foreach (DataColumn item in dt.Columns)
            {
                col.Add(item.ColumnName);
            }
            // Row 0 holds the column aliases. Data starts at row 1.
            for (int i = 0; i < col.Count; i++)
            {
                cells[0, i].PutValue(col[i] + "");
            }
            int l = 1;
            String subname = "";
            foreach (DataRow dr in dt.Rows)
            {
                // Splitting an empty text yields one empty piece, so every record takes at least
                // one sheet row.
                string[] msg = dr["错误描述"].ToString().Split(new Char[] { '@' });
                string[] msg1 = dr["错误信息"].ToString().Split(new Char[] { '@' });

                for (int h = 0; h < msg.Length; h++)
                {
                    for (int i = 0; i < cols; i++)
                    {
                        if (col[i] + "" == "错误类型")
                        {
                            // Codes "1", "2" and "3" get their own labels. Every other value,
                            // including empty, gets the last label.
                            if (dr[i] + "" == "1")
                            {
                                cells[l + h, i].PutValue("行校核");
                            }
                            else if (dr[i] + "" == "2")
                            {
                                cells[l + h, i].PutValue("列校核");
                            }
                            else if (dr[i] + "" == "3")
                            {
                                cells[l + h, i].PutValue("行列校核");
                            }
                            else
                            {
                                cells[l + h, i].PutValue("表间校核");
                            }
                        }
                        else if (col[i] + "" == "错误描述")
                        {
                            cells[l + h, i].PutValue(msg[h]);
                            cells.SetColumnWidth(i, 20);
                        }
                        else if (col[i] + "" == "错误信息")
                        {
                            // Info pieces pair with description pieces by position. With
                            // description "a@b@c" and info "x@y", the third row's info is blank,
                            // and info pieces beyond the description count are not written.
                            cells[l + h, i].PutValue(h < msg1.Length ? msg1[h] : "");
                            cells.SetColumnWidth(i, 20);
                        }
                        else
                        {
                            // Unit and sub-table name are written only on a record's first row,
                            // because subname is set after that row. If the sub-table name is
                            // empty, it equals the initial "" and these cells stay blank even on
                            // the first row.
                            if (subname != dr["子表名称"].ToString())
                            {
                                cells[l + h, i].PutValue(dr[i]);
                            }
                            else
                            {
                                cells[l + h, i].PutValue("");
                            }
                        }
                        cells.Columns[byte.Parse(i.ToString())].Style.IsTextWrapped = true;
                        cells.Columns[byte.Parse(i.ToString())].Style.ShrinkToFit = true;
                        cells.Columns[byte.Parse(i.ToString())].Style.Font.Size = 10;
                        cells.Columns[byte.Parse(i.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;
                        cells.Columns[byte.Parse(i.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;

                    }
                    // The row is given height 10 first, then AutoFitRow resizes it to the wrapped
                    // content.
                    cells.SetRowHeight(l + h, 10);
                    cells.Rows[l + h].Style.IsTextWrapped = true;
                    cells.Rows[l + h].Style.ShrinkToFit = true;
                    cells.Rows[l + h].Style.VerticalAlignment = TextAlignmentType.Top;
                    wkst.AutoFitRow(l + h);
                    subname = dr["子表名称"].ToString();
                }
                // Columns 0–2 (name, sub-table, error type) are merged down over the record's
                // rows. A single-row record gets a 1×1 merge.
                cells.Merge(l, 0, msg.Length, 1);
                cells.Merge(l, 1, msg.Length, 1);
                cells.Merge(l, 2, msg.Length, 1);
                l = l + msg.Length;
                // Reset so the next record writes its names on its first row.
                subname = "";
            }

            wk.Save(fileName);

            // Site-relative URL of the saved file, under the same GUID name.
            string repath = "/modules/report/doc/temp/" + tmpNer + ".xls";

            form.Ctx.Put("guid", tmpNer);
            form.Ctx.Put("file", fileName);
            form.Ctx.Put("repath", repath);
            return mapping.FindForward("success");
        }

    }
}
