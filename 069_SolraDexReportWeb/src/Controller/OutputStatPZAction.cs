/*
 * Exports the annotation and attachment records of one unit and template into a temporary .xls
 * workbook and hands its paths to the view. Execute reads the table picked by cid, joined with
 * group and template names, and can narrow it by RelRid, ColId and RowId. Rows with titles come
 * first, each written as a small table with a merged label cell in column 0. Titles listed in
 * sptitle go through GetDtVal, which groups lines by the ftitle column and adds a total row per
 * group. Rows without titles follow as single label and value lines, and both passes share the row
 * cursor i, so the second pass always starts below the first.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;

using System.Drawing;

using Aspose.Cells;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;




using NVelocity.Context;

using System.Web;
using log4net;

using SolraDex.Report.Data;
using System.Web.UI.HtmlControls;

namespace SolraDex.Report.Web.Controller
{
    public class outputStatPZAction : SolraDex.ezWeb.Controller.Action
    {
        #region 导出附件、批注表数据
        //导出附件批注表数据
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing parameter becomes an empty string rather than null, so a missing uid or
            // tid filters on an empty value. Single quotes are doubled before the value goes into
            // the WHERE clause.
            string uid = request["uid"] ?? ""; //所属单位
            string cid = request["cid"] ?? ""; //数据表编号
            string tid = request["tid"] ?? ""; //表样编号
            string type = request["type"] ?? ""; //批注表或附件
            // Both lists are matched with IndexOf(title + "|"), so each entry must end with '|'.
            // An empty sptitle sends every titled row through the plain layout.
            string sptitle = request["sptitle"] ?? ""; //分行批注表批注序列
            string ftitle = request["ftitle"] ?? ""; //分列批注表批注序列

            // These three only narrow the query when they parse as integers, and a non-numeric
            // value is ignored. When all three are non-empty, column 1 is later fixed at width
            // 150.
            string relrid = request["relrid"] ?? ""; //批注表顺序
            string colid = request["colid"] ?? ""; //批注表顺序
            string rowid = request["rowid"] ?? ""; //批注表顺序


            // cid is the table-name suffix, and closing brackets are doubled so it stays inside
            // the bracketed name; cid "12" gives [Stat_RptPostil12].
            string tableName = "[Stat_RptPostil" + cid.Replace("]", "]]") + "]";
            string sql = "";

            // Left joins keep a row even when no relation, template or group matches. Gname and
            // Tname are then DBNull, which adds nothing to the labels.
            sql = "select A.*,B.gid as gid,T.name as Tname,G.name as Gname from " + tableName + " A left join Stat_RptUnitRptRelate as B on A.uid = B.uid and A.tid = B.tid left join Stat_RptTemplates as T on A.tid = T.tid left join Stat_RptGroups as G on G.gid = B.gid where A.tid = '" + tid.Replace("'", "''") + "' and A.uid='" + uid.Replace("'", "''") + "'";
            int relridValue;
            if (relrid != "" && int.TryParse(relrid, out relridValue))
                sql += " and A.RelRid=" + relridValue;

            int colidValue;
            if (colid != "" && int.TryParse(colid, out colidValue))
                sql += " and A.ColId=" + colidValue;

            int rowidValue;
            if (rowid != "" && int.TryParse(rowid, out rowidValue))
                sql += " and A.RowId=" + rowidValue;

            System.Data.DataTable dt = SolraDex.Report.Data.DataSource.ExecuteQuery(sql);
            string guid = System.Guid.NewGuid().ToString();
            // The GUID gives each request its own file. The same guid builds repath below under
            // /modules/report/doc/temp/.
            string file = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls";

            License xlsLicense = new License();

            // The license is looked for in the application bin folder first, then in the module
            // bin folder. If neither file exists, no license is set.
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                xlsLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                xlsLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");

            Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook();
            Aspose.Cells.Worksheet worksheet = workbook.Worksheets[0];
            Cells cells = worksheet.Cells;

            // i is the next free sheet row, and count is the first row of the current block, where
            // the label goes and the merge starts. maxValue is the largest title count seen so
            // far, and colCount stays 0 unless the fixed width is used.
            int i = 0;
            int count = 1;
            int maxValue = 0;
            double colCount = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // This first pass handles only titled rows; rows with an empty valTitle are
                // written in the second loop.
                if (dr["valTitle"].ToString() != "")
                {
                    count = i;
                    // The block label is the group name, the template name, then the row and
                    // column of the annotated cell.
                    string gName = dr["Gname"] + " " + dr["Tname"] + "第" + dr["RowId"] + "行，第" + dr["ColId"] + "列";
                    string strArrColumnName = dr["valTitle"].ToString();
                    // Spaces are removed before the split and before the sptitle lookup, so
                    // sptitle entries must be written without spaces.
                    strArrColumnName = strArrColumnName.Replace(" ", "");
                    string valval = dr["val"].ToString();

                    #region 备注
                    // For example, "A§B§C" gives three titles in columns 1–3, because column 0
                    // holds the label.
                    string[] ArrColumnName = strArrColumnName.Split(new Char[] { '§' });
                    //设置列合并差值
                    if (ArrColumnName.Length > maxValue)
                    {
                        maxValue = ArrColumnName.Length;
                    }
                    // Splitting on both '\r' and '\n' turns each CRLF into an empty element. Both
                    // layouts skip empty elements.
                    string[] rowValues = valval.Split(new Char[] { '\r', '\n' });
                    //判断是否需要列合并
                    if (sptitle != "" && sptitle.IndexOf(strArrColumnName + "|") >= 0)
                    {

                        // SortColumnName ends up as the last title found in ftitle, and stays
                        // empty if no title is listed there.
                        string SortColumnName = "";
                        int rcount = 1;
                        int sortrcount = 1;
                        for (int j = 0; j < ArrColumnName.Length; j++)
                        {
                            string itemtitle = ArrColumnName[j];

                            // The ftitle column goes to sheet column 1 and the others fill 2, 3…
                            // in their order. For titles X,Y,Z with Y in ftitle, X→2, Y→1, Z→3,
                            // which matches the column order GetDtVal builds.
                            if (ftitle.IndexOf(itemtitle + "|") < 0)
                            {
                                rcount = sortrcount + 1;
                                sortrcount = rcount;
                            }
                            else
                            {
                                SortColumnName = itemtitle;
                                rcount = 1;
                            }
                            cells[i, rcount].PutValue(itemtitle);
                        }
                        // The header row is written here, so i now points at the first data row.
                        i++;

                        // The view holds the lines plus one total row per group, sorted by the
                        // ftitle column, in the same column order as the header.
                        System.Data.DataView dv = GetDtVal(ArrColumnName, rowValues, SortColumnName);

                        for (int j = 0; j < dv.Count; j++)
                        {
                            // The label is written once per block, on the header row at count.
                            if (j == 0)
                            {
                                cells[count, 0].PutValue(gName);
                                // byte.Parse of the index limits styled columns to 0–255; a larger
                                // index throws.
                                cells.Columns[byte.Parse(0.ToString())].Style.IsTextWrapped = true;//单元格内容自动换行
                                cells.Columns[byte.Parse(0.ToString())].Style.ShrinkToFit = true;//单元格内容自动适应大小
                                cells.Columns[byte.Parse(0.ToString())].Style.Font.Size = 10;//字体大小
                                cells.Columns[byte.Parse(0.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                                cells.Columns[byte.Parse(0.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐
                            }
                            for (int k = 0; k < ArrColumnName.Length; k++)
                            {
                                int c = k + 1;
                                // dv[j][k] is read by position, so view column k lands in sheet
                                // column k+1.
                                cells[i, c].PutValue(dv[j][k]);
                                cells.Columns[byte.Parse(c.ToString())].Style.IsTextWrapped = true;//单元格内容自动换行
                                cells.Columns[byte.Parse(c.ToString())].Style.ShrinkToFit = true;//单元格内容自动适应大小
                                cells.Columns[byte.Parse(c.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                                cells.Columns[byte.Parse(c.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐

                            }
                            i++;
                        }

                        // Column 0 is merged over the header and all data rows. With count 0, one
                        // header and 4 rows, i is 5, so rows 0–4 are merged.
                        cells.Merge(count, 0, i - count, 1);

                    }
                    else
                    {
                        // In the plain layout, titles keep their given order and each line's
                        // §-parts are placed beneath them by position.
                        for (int j = 0; j < ArrColumnName.Length; j++)
                        {
                            cells[i, j + 1].PutValue(ArrColumnName[j]);
                        }
                        i++;

                        for (int j = 0; j < rowValues.Length; j++)
                        {
                            // Split always returns at least one element, so the label is written
                            // even when val is empty.
                            if (j == 0)
                            {
                                cells[count, 0].PutValue(gName);
                                cells.Columns[byte.Parse(0.ToString())].Style.IsTextWrapped = true;//单元格内容自动换行
                                cells.Columns[byte.Parse(0.ToString())].Style.ShrinkToFit = true;//单元格内容自动适应大小
                                cells.Columns[byte.Parse(0.ToString())].Style.Font.Size = 10;//字体大小
                                cells.Columns[byte.Parse(0.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                                cells.Columns[byte.Parse(0.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐
                            }

                            // Empty lines use no sheet row.
                            if (rowValues[j] != "")
                            {
                                string[] item = rowValues[j].Split(new Char[] { '§' });
                                for (int k = 0; k < item.Length; k++)
                                {
                                    int c = k + 1;
                                    cells[i, c].PutValue(item[k]);
                                    cells.Columns[byte.Parse(c.ToString())].Style.IsTextWrapped = true;//单元格内容自动换行
                                    cells.Columns[byte.Parse(c.ToString())].Style.ShrinkToFit = true;//单元格内容自动适应大小
                                    cells.Columns[byte.Parse(c.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                                    cells.Columns[byte.Parse(c.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐
                                }
                                i++;
                            }
                        }
                        // The merge covers the header row plus every non-empty line of this
                        // record.
                        cells.Merge(count, 0, i - count, 1);
                    }

                    #endregion
                }
            }

            //设置附件批注表
            foreach (DataRow dr in dt.Rows)
            {
                // Untitled rows are attachments and take one sheet row each, below all the
                // annotation blocks.
                if (dr["valTitle"].ToString() == "")
                {
                    string string3 = dr["Gname"] + " " + dr["Tname"] + " 第" + dr["RowId"] + "行，第" + dr["ColId"] + "列";
                    string string4 = dr["val"].ToString();
                    // The value in column 1 is merged across maxValue columns, so it spans the
                    // width of the widest annotation table above.
                    cells[i, 0].PutValue(string3);
                    cells[i, 1].PutValue(string4);
                    cells.Columns[byte.Parse(0.ToString())].Style.IsTextWrapped = true;
                    cells.Columns[byte.Parse(0.ToString())].Style.ShrinkToFit = true;
                    cells.Columns[byte.Parse(0.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                    cells.Columns[byte.Parse(0.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐
                    cells.Columns[byte.Parse(1.ToString())].Style.IsTextWrapped = true;
                    cells.Columns[byte.Parse(1.ToString())].Style.ShrinkToFit = true;
                    cells.Columns[byte.Parse(1.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                    cells.Columns[byte.Parse(1.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;//文字左对齐
                    cells.SetColumnWidth(0, 20);

                    cells.Rows[i].Style.IsTextWrapped = true;
                    cells.Rows[i].Style.ShrinkToFit = true;
                    cells.Rows[i].Style.VerticalAlignment = TextAlignmentType.Top;//文字顶端对齐
                    cells.Merge(i, 1, 1, maxValue);
                    // When one cell is selected by all three filters, column 1 is widened.
                    // colCount keeps the width so it can be applied again after auto-fit.
                    if (relrid != "" && rowid != "" && colid != "")
                    {
                        colCount = 150;
                        cells.SetColumnWidth(1, colCount);
                    }
                    i++;
                }
            }
            // AutoFitColumns resets widths, which is why column 0, and column 1 when colCount is
            // set, are set again after it.
            worksheet.AutoFitRows();


            worksheet.AutoFitColumns();
            cells.SetColumnWidth(0, 20);
            if (relrid != "" && rowid != "" && colid != "" && colCount != 0)
            {
                cells.SetColumnWidth(1, colCount);
            }
            workbook.Save(file);//保存

            // file is the physical path and repath the web path. The view receives both, plus the
            // guid.
            string tempFilePath = "/modules/report/doc/temp/" + guid + ".xls";

            form.Ctx.Put("guid", guid);//返回一个guid
            form.Ctx.Put("file", file); // 返回一个文件
            form.Ctx.Put("repath", tempFilePath); // 返回一个文件
            return mapping.FindForward("success");
        }
        #endregion

        /// <summary>
        /// 将两列数据做二维关系转置
        /// </summary>
        /// <param name="arrColname"></param>
        /// <param name="arrVal"></param>
        /// <param name="ft"></param>
        /// <returns></returns>
        private System.Data.DataView GetDtVal(string[] arrColname, string[] arrVal, string ft)
        {
            // The first column is named ft, followed by the other titles in order. ftIndex keeps
            // ft's position inside each input line.
            DataTable newTable = new DataTable();
            int ftIndex = 0;

            DataColumn dc = new DataColumn(ft);//新建列
            newTable.Columns.Add(dc);
            for (int i = 0; i < arrColname.Length; i++)
            {

                string item = arrColname[i];
                if (item != ft)
                {
                    dc = new DataColumn(item);//新建列
                    newTable.Columns.Add(dc);
                }
                else
                {
                    ftIndex = i;
                }
            }

            Hashtable htHj = new Hashtable();
            //加载数据为“空”不加入到表格中
            for (int i = 0; i < arrVal.Length; i++)
            {
                if (arrVal[i] != "")
                {
                    // Each non-empty line is split on '§', and its part at ftIndex becomes the
                    // group key and the first cell.
                    string[] item = arrVal[i].Split(new Char[] { '§' });

                    string valFt = item[ftIndex];

                    DataRow dr = newTable.NewRow();
                    // The values are sized to the line's part count. A line with more parts than
                    // columns makes the ItemArray assignment throw, and a shorter line leaves
                    // trailing cells null.
                    object[] obj = new object[item.Length];
                    obj[0] = valFt;

                    int t = 0;
                    int Hj = 0;
                    for (int j = 0; j < item.Length; j++)
                    {

                        // Spaces and '#' are removed from every value before it is stored or
                        // summed.
                        string v = item[j].Replace(" ", "").Replace("#", ""); ;
                        if (j != ftIndex)
                        {
                            t++;
                            obj[t] = v;
                        }
                        // Only the last part of a line is summed for its group, and non-numeric
                        // text counts as 0. Lines "a§x§3" and "a§y§4", with ft first, give group
                        // "a" a total of 7.
                        if (j + 1 == item.Length)
                        {
                            Hj = (int.TryParse(v, out Hj)) ? Hj : 0;
                        }

                    }
                    dr.ItemArray = obj;
                    newTable.Rows.Add(dr);

                    // The Hashtable collects the running total for each group key.
                    if (!htHj.ContainsKey(valFt))
                    {
                        htHj.Add(valFt, Hj);
                    }
                    else
                    {
                        int htTem = int.Parse(htHj[valFt].ToString());
                        htTem += Hj;
                        htHj[valFt] = htTem;

                    }


                }



            }
            //添加合计
            foreach (string key in htHj.Keys)
            {
                // The total row puts the key in the ft column, "合计" in the second column and the
                // sum in the last column, and leaves the rest null.
                string valHj = htHj[key].ToString();
                DataRow dr = newTable.NewRow();
                object[] obj = new object[newTable.Columns.Count];
                obj[0] = key;
                obj[1] = "合计";
                obj[newTable.Columns.Count - 1] = valHj;
                dr.ItemArray = obj;
                newTable.Rows.Add(dr);
            }

            //排序
            DataView dv = newTable.DefaultView;
            // The columns are untyped, so they hold strings and sort as text: "10" comes before
            // "9".
            dv.Sort = ft + " asc ";
            return dv;
        }
    }
}
