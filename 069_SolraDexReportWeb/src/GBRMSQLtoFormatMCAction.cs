/*
 * Builds a grouped Excel list from a template. Execute gathers the template, a session SQL, a
 * GroupSql preset in form.Ctx, a start row and a footer string. If no session SQL is found, it
 * takes the SQL and groupsql from the template's binding file. After expanding $ placeholders, it
 * fills the marker row at starRowIndex in one of two ways. With a group query, each non-empty
 * group gets an optional merged title row plus its data rows, and $order numbers run on across
 * groups. Without one, the source rows are imported directly. 4000 blank rows are inserted below
 * the marker row first and the unused ones are deleted afterwards. Footer lines are then appended,
 * the workbook is saved to a new temp file, and its guid and path go into form.Ctx.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NVelocity;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.Report.Web.Controller.WordReport;
using BindData = SolraDex.Report.Web.Controller.WordReport.BindData;
using SolraDex.BAP.Util;
using Aspose.Cells;

namespace SolraDex.Report.Web
{
    class GBRMSQLtoFormatMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = "";
            string SQL = "";
            string GroupSql = "";
            // Row index of the template's marker row, whose cells hold "$order" or a source column
            // index; the request can override it.
            int starRowIndex = 4;   //行号

            if (request["template"] != null)
            {
                template = request["template"].ToString();  //model名称
            }
            if (request["sqlid"] != null)
            {
                SQL = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);  //传入的SQL脚本
            }
            // A GroupSql already present in form.Ctx switches on grouping even when the SQL comes
            // from the session.
            if (form.Ctx.Get("GroupSql") != null)
            {
                GroupSql = form.Ctx.Get("GroupSql").ToString();  //查询的SQL
            }
            if (request["RowIndex"] != null)
            {
                starRowIndex = Convert.ToInt32(request["RowIndex"].ToString());  //行号
            }
            // Footer entries are separated by '|'. Each entry needs five '^'-separated fields:
            // text, font name, font size, row height and alignment number.
            string BeiZhuInfo = "";
            if (request["BeiZhuInfo"] != null)
            {
                BeiZhuInfo = request["BeiZhuInfo"].ToString();  //备注
            }

            string guid_GBRM = Guid.NewGuid() + "";
            string tempFile_GBRM = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid_GBRM + ".xls";
            string path_GBRM = ReportConstant.OutputTemplateFile(template);

            //初始化上下文并增加可能会用到的变量
            VelocityContext ctx = new VelocityContext();
            VelocityContext sqlCtx = new VelocityContext();

            //取所有querystring和param的值到上下文
            foreach (string strparam in request.QueryString)
            {
                ctx.Put(strparam, request.QueryString[strparam]);
                // Params includes the query string and is applied later, so its values overwrite
                // same-named keys.
                sqlCtx.Put(strparam, ReportConstant.SqlText(request.QueryString[strparam]));
            }
            foreach (string strparam in request.Params)
            {
                ctx.Put(strparam, request.Params[strparam]);
                sqlCtx.Put(strparam, ReportConstant.SqlText(request.Params[strparam]));
            }

            //程序从台账菜单调入的话，查询sql及groupsql是不会作的，所以要从模板中找.属于重载的执行参数。
            if (SQL == "")
            {
                string tmptxt = FileUtil.GetFile(path_GBRM + ReportConstant.DataBindExt);
                tmptxt = VelocityHelper.EvaluateString(sqlCtx, tmptxt);
                BindData bind = new BindData();
                bind.LoadFromString(tmptxt);
                // The "groupsql" key sets GroupSql, and every other key overwrites SQL, so with
                // several data keys the last one enumerated wins. Both are evaluated against
                // sqlCtx.
                System.Collections.IEnumerator ie = bind.DataSource.Keys.GetEnumerator();
                while (ie.MoveNext())
                {
                    if (((string)ie.Current) == "groupsql")
                    {
                        GroupSql = (string)bind.DataSource["groupsql"];
                        GroupSql = VelocityHelper.EvaluateString(sqlCtx, GroupSql);
                    }
                    else
                    {
                        SQL = (string)bind.DataSource[ie.Current];
                        SQL = VelocityHelper.EvaluateString(sqlCtx, SQL);
                    }
                }
            }
            // Runs in both modes. In grouped mode only the ungrouped footer position would use its
            // count, and rowcount is reset below.
            DataTable sourceData = DataSource.ExecuteQuery(SQL); //检索原始数据

            DataTable groupData = new DataTable(); //分类数据

            bool needGroup = false;
            if (GroupSql != "")
            {
                groupData = DataSource.ExecuteQuery(GroupSql);

                needGroup = true;  //聚合设为True

            }
            else
                needGroup = false; //没有分类字段就直接按源数据，不做排序


            //set aspell license  aspose.cells的授权序列
            Aspose.Cells.License lic = new Aspose.Cells.License();
            //授权文件存放在同一应用程序下，及ASP.NET站点的bin目录下
            string licpath1 = Constant.AppPath + "\\bin\\cellLic.lic";
            string licpath2 = Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic";
            if (System.IO.File.Exists(licpath1)) lic.SetLicense(licpath1);
            else if (System.IO.File.Exists(licpath2)) lic.SetLicense(licpath2);

            Workbook wk = new Workbook();
            wk.Open(path_GBRM);
            Worksheet ws = wk.Worksheets[0];

            ExectCtxString(ctx, ws);

            Cells cells = ws.Cells;

            string title = ""; //标题
            string thisSql = "";
            int maxCol = 0; //最大的列数
            while (cells[starRowIndex, maxCol].Value != null) maxCol++;

            int rowcount = sourceData.Rows.Count; //数据的行数
            if (needGroup)
            {
                int insRow = 4000; //插入空行数
                // Inserting blank rows below the marker row keeps written data from overwriting
                // template content that sits below it.
                cells.InsertRows(starRowIndex + 1, insRow);

                rowcount = 0;
                int mrow = 0;
                int startRow = 0;// 表中真实数据的开始行号
                int temprow = 0; //第几行

                // The first group's title row goes just below the marker row, and its data starts
                // one row lower.
                startRow = starRowIndex + temprow + 1;
                bool moreSourceType = false;
                // An "@groupType" token in SQL makes it run once per group with that group's
                // groupType substituted. Otherwise all rows are queried once and filtered in
                // memory on jb02code.
                if (SQL.IndexOf("@groupType") >= 0) moreSourceType = true;
                DataTable allSourceData = new DataTable();  //把所有组全部数据都抓到变成静态，后面查询为了加快速度改为内存计算数据源
                if (!moreSourceType) allSourceData = DataSource.ExecuteQuery(SQL);    //（分小组重新查询）
                int beginOrder = 0;  //排序的序列
                foreach (DataRow dr in groupData.Rows)
                {
                    DataTable gdt;
                    if (moreSourceType)
                    {
                        thisSql = SQL.Replace("@groupType", dr["groupType"].ToString());
                        gdt = DataSource.ExecuteQuery(thisSql);  //如果有多种查询数据源方式(如：差旅费数据按三个人类别分三组，按三条查询SQL源)
                    }
                    else  //按组查询
                    {
                        gdt = allSourceData.Clone();
                        // Keeps only the rows whose jb02code equals this group's groupType, then
                        // copies them into a table with the same schema.
                        System.Data.DataRow[] gdrs = allSourceData.Select("jb02code='" + dr["groupType"].ToString() + "'");
                        for (int k = 0; k < gdrs.Length; k++)
                        {
                            System.Data.DataRow sdr = gdrs[k];
                            gdt.ImportRow(sdr);
                        }
                    }
                    // Empty groups add no title, no rows and no order numbers, and startRow stays
                    // where it is.
                    if (gdt.Rows.Count > 0) //分组数据不为空才执行绑定
                    {
                        //标题
                        if (dr["title1"].ToString() == "") //标题1为空则title直接等于空
                        {
                            title = "";
                        }
                        else
                        {
                            if (dr["title1"].ToString() == dr["title2"].ToString())
                            {
                                title = dr["title1"].ToString();
                            }
                            else
                            {
                                if (moreSourceType)
                                {
                                    if (gdt.Rows.Count == 1) title = gdt.Rows[0]["姓名"].ToString() + dr["title2"].ToString();
                                    else title = gdt.Rows[0]["姓名"].ToString() + dr["title1"].ToString();

                                }
                            }
                        }
                        //将记录行作为标题行
                        if (title == "")
                        {
                            // Without a title, stepping back one row makes the data start where
                            // the title row would have been.
                            startRow--;
                        }
                        else
                        {
                            Cells cs = ws.Cells;
                            // The title spans columns 0 to maxCol-1 in one merged cell.
                            cs.Merge(startRow, 0, 1, maxCol);//起始列，行的个数
                            cs[startRow, 0].PutValue(title);
                            cs[startRow, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                            cs[startRow, 0].Style.VerticalAlignment = TextAlignmentType.Center;
                            cs[startRow, 0].Style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
                        }

                        // rowcount totals every row written, titles included; the deletions and
                        // footer placement below rely on it.
                        rowcount += (title == "") ? 0 : 1;
                        rowcount += gdt.Rows.Count;

                        for (int i = 0; i <= maxCol; i++)
                        {
                            int mynode = -1;
                            if (cells[starRowIndex, i].Value != null)
                            {
                                if (cells[starRowIndex, i].Value.ToString() == "$order")
                                {
                                    mynode = -1;
                                    for (int j = 0; j < gdt.Rows.Count; j++)
                                    {
                                        // beginOrder keeps numbering continuous: groups of 3 and 2
                                        // rows are numbered 1–3 and then 4–5.
                                        cells[j + startRow + 1, i].PutValue(beginOrder + j + 1);//序号
                                    }
                                }
                                else
                                {
                                    int.TryParse(cells[starRowIndex, i].Value.ToString(), out mynode);
                                }
                            }

                            if (mynode >= 0)
                            {
                                // Imports field mynode of the group table into column i, starting
                                // just below the group's title row.
                                ws.Cells.ImportDataColumn(gdt, false, startRow + 1, i, mynode, false);
                            }
                        }

                        // Example with starRowIndex 4: startRow is 5, so a titled 3-row group puts
                        // its title at 5 and data at 6–8, and the next group starts at 9.
                        startRow = startRow + gdt.Rows.Count + 1;
                        beginOrder += gdt.Rows.Count;
                    }
                }

                // Removing the marker row shifts the output up by one, so it begins at
                // starRowIndex.
                cells.DeleteRow(starRowIndex); //删除模版EXCEL序列行
                // After that shift, the rowcount output rows are followed by 4000 − rowcount
                // unused blank rows, and those are removed.
                cells.DeleteRows(starRowIndex + rowcount, insRow - rowcount);
            }
            else
            {
                int insRow = 4000; //插入空行数
                cells.InsertRows(starRowIndex + 1, insRow);
                for (int i = 0; i <= maxCol; i++)
                {
                    int mynode = -1;
                    if (cells[starRowIndex, i].Value != null)
                    {
                        if (cells[starRowIndex, i].Value.ToString() == "$order")
                        {
                            mynode = -1;
                            // Numbers the rows 1..n starting on the marker row itself.
                            for (int j = starRowIndex; j < sourceData.Rows.Count + starRowIndex; j++)
                            {
                                cells[j, i].PutValue(j - starRowIndex + 1); //序号
                            }
                        }
                        else
                        {
                            int.TryParse(cells[starRowIndex, i].Value.ToString(), out mynode);
                        }
                    }
                    if (mynode >= 0)
                    {
                        // Data is written starting on the marker row, which is overwritten rather
                        // than deleted.
                        ws.Cells.ImportDataColumn(sourceData, false, starRowIndex, i, mynode, false); //直接将源数据绑定到Excel上
                    }
                }
                // The +1 accounts for the overwritten marker row. Example with 10 rows from row 4:
                // data fills 4–13, the inserted rows were 5–4004, and the 3991 rows from 14 on are
                // removed.
                cells.DeleteRows(starRowIndex + sourceData.Rows.Count, insRow - sourceData.Rows.Count + 1);
            }

            //加入制表部分的代码
            if (BeiZhuInfo != "")
            {
                // In grouped mode this is the first row after the output. In ungrouped mode
                // rowcount is the source row count, which gives the same position.
                int rowindex = rowcount + starRowIndex;
                Cells cs = ws.Cells;
                string[] BeiZhuData = BeiZhuInfo.Split(new Char[] { '|' });
                for (int i = 0; i < BeiZhuData.Length; i++)
                {
                    string MyBeiZhu = BeiZhuData[i];
                    string[] BeiZhu = MyBeiZhu.Split(new Char[] { '^' });

                    // Entries that do not have exactly five fields are skipped and do not advance
                    // rowindex.
                    if (BeiZhu.Length == 5)
                    {
                        cs.Merge(rowindex, 0, 1, maxCol);//起始列，行的个数
                        string BZvalue = BeiZhu[0];
                        string BZFontName = BeiZhu[1];
                        string BZSize = BeiZhu[2];
                        string BZHeight = BeiZhu[3];
                        string BZAlignmentType = BeiZhu[4];
                        // Empty fields fall back to alignment 7, font size 10, the 宋体 font and a
                        // row height of 20. Non-numeric values throw.
                        int BZposition = (BZAlignmentType == "") ? 7 : int.Parse(BZAlignmentType);//如果动态参数报空值
                        int BZFontSize = (BZSize == "") ? 10 : int.Parse(BZSize); //默认值要记住，当动态参数取不到会给一个默认值
                        BZFontName = (BZFontName == "") ? "宋体" : BZFontName;
                        double BZthisheight = double.Parse(BZHeight == "" ? "20" : BZHeight); //当为空值时，自己准备的参数
                        // The number is cast straight to the TextAlignmentType enum.
                        TextAlignmentType mm = (TextAlignmentType)(BZposition);  //并不是只传数值，而是传的是枚举类型对象
                        cs[rowindex, 0].PutValue(BZvalue);
                        cs[rowindex, 0].Style.HorizontalAlignment = mm;
                        cs[rowindex, 0].Style.VerticalAlignment = TextAlignmentType.Center;
                        cs[rowindex, 0].Style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
                        cs[rowindex, 0].Style.Font.Size = BZFontSize;
                        cs[rowindex, 0].Style.Font.Name = BZFontName;
                        // Text wrapping combined with the explicit row height lets long footer
                        // text show on several lines in the merged cell.
                        cs[rowindex, 0].Style.IsTextWrapped = true;
                        cs.SetRowHeight(rowindex, BZthisheight);
                        rowindex++;
                    }
                }
            }
            // Each request writes its own guid-named file, which the "success" forward locates
            // through guid and file.
            wk.Save(tempFile_GBRM); //保存生成的文件
           
            form.Ctx.Put("guid", guid_GBRM);
            form.Ctx.Put("file", tempFile_GBRM);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 解析velocity变量，行/列转换使用的是基于velocity的EvaluateString的解析方法
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet)
        {
            //解析velocity变量
            int maxRow = 20;
            // Only rows 0–19 and columns 0–49 are scanned for $ placeholders.
            int maxCol = 50;
            string str = "";
            for (int i = 0; i < maxRow; i++)
            {
                for (int j = 0; j < maxCol; j++)
                {
                    str = "";
                    if (tempsheet.Cells[i, j].Value != null)
                    {
                        str = tempsheet.Cells[i, j].Value.ToString();
                    }
                    if (str != "" && str.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, str));
                    }
                }
            }
            // Always returns true; Execute ignores the result.
            return true;

        }
    }

}
