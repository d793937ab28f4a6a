/*
 * Builds an Excel report for a list of people. The SQL and the number of visible columns come from
 * the "Book1" entry of templates.xml, and a WHERE A01.A00 IN (...) clause with one parameter per
 * person is spliced in before any "Order By". The rows go into a newly added second sheet of a
 * fresh copy of Book1.xls. Sheet 0 is the style source: its row 1 is the page title, its row 0 the
 * sub-title style, and a non-empty A1 selects grouped paging. formate then inserts repeated titles
 * and manual page breaks by summed row height, and the workbook is saved over the copy.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Report.Data;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using Aspose.Cells;
using System.IO;
using System.Drawing;
using System.Collections.Generic;

namespace SolraDex.Report.Web
{
    class TestAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Every request deletes, copies and rewrites the same Book1.xls path, so the whole build
        /// runs under one lock.
        /// </summary>
        private static readonly object outputFileLock = new object();

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templateID = request["templateID"].ToString();
            
            string PersonList = request["PersonList"].ToString();
            
            string fileName = "Book1";

            lock (outputFileLock)
            {
            string outputFileName = Constant.AppPath + "modules\\report\\doc\\" + fileName + ".xls";
            //构造输出文件
            
            if (File.Exists(outputFileName))
                File.Delete(outputFileName);

            String orignFileName = Constant.AppPath + "modules\\report\\" + fileName + ".xls";
            // File.Copy throws if the source template is missing. The copy is both the workbook
            // opened below and the file saved at the end.
            File.Copy(orignFileName, outputFileName);

            string strSQL = "";
            //拼接SQL语言，形成数据集
            string strSQL1 = "";


            string templateName = fileName;

            // Each ID becomes its own named parameter, so "('a','b')" yields
            // "(@PersonList0,@PersonList1)". An empty list yields "()".
            List<string> personIDs = ParsePersonList(PersonList);
            string[] personParams = new string[personIDs.Count];
            for (int p = 0; p < personIDs.Count; p++)
            {
                personParams[p] = "@PersonList" + p;
            }
            string personInClause = "(" + string.Join(",", personParams) + ")";

            out_SQLInfo SQLInfo = CreateSQL(templateName);
            strSQL = SQLInfo.strSQL;
            int OutputColumns = SQLInfo.OutputColumns;
            //最终sql拼接。"";
            int OrderByPosition = strSQL.IndexOf("Order By");
            // The appended text starts a WHERE clause and must come before the ORDER BY. The match
            // is case-sensitive on "Order By", and a match at position 0 counts as none. "select
            // ... from A01 Order By X" becomes "select ... from A01 where A01.A00 in (...)Order By
            // X".
            if (OrderByPosition > 0)
            {
                string OrderBy = strSQL.Substring(0, OrderByPosition);
                strSQL1 = OrderBy + " where A01.A00 in " + personInClause;
                string OrderBy1 = strSQL.Substring(OrderByPosition);
                strSQL1 += OrderBy1;

            }
            else
            {
                strSQL1 = strSQL + " where A01.A00 in " + personInClause;
            }






            // The parameter values are bound in the same order as the names built above.
            DataSet myDataSet = CreateDateSet(strSQL1, personIDs);
            DataTable myTable = myDataSet.Tables["User"];

            Workbook workbook = new Workbook();
            //打开为输出的Excel模板
            string templateFileName = Constant.AppPath + "modules\\report\\doc\\" + templateName + ".xls";
            workbook.Open(templateFileName);
            // Worksheets[1] is the newly added sheet only when the template has a single sheet;
            // sheet 0 stays untouched as the style source.
            workbook.Worksheets.Add();
            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];

            Cells c1 = w1.Cells;

            // The import writes a header row at A1, which DeleteRows removes below, so data starts
            // at row 0.
            w1.Cells.ImportDataTable(myTable, true, "A1");
            // Columns from OutputColumns up to MaxColumn are hidden, yet they keep their data;
            // Subformate reads its group value from column OutputColumns. byte.Parse throws for
            // column indexes above 255.
            for (int i = OutputColumns; i <= int.Parse(c1.MaxColumn.ToString()); i++)
            {
                c1.HideColumn(byte.Parse(i.ToString()));
            }
            c1.DeleteRows(0, 1);
            
            
            for (int i = 0; i < c1.MaxDataRow; i++)
            {
                c1.Rows[i].Style.IsTextWrapped = true;
            }

            
            
            
            
            formate(c1.MaxDataRow, OutputColumns, workbook);


            workbook.Save(outputFileName);
            }


           form.Ctx.Put("templateName", fileName);
            form.Ctx.Put("PersonList", PersonList);
            return mapping.FindForward("success");


        }

        //控制格式
        public void formate(int rows, int Columns, Workbook workbook)
        {
            
            // A1 of sheet 0 decides the layout: empty gives title-only paging, and any text gives
            // paging with a title and sub-title.
            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];
            Aspose.Cells.Worksheet w2 = workbook.Worksheets[0];

            Cells c1 = w1.Cells;
            Cells c2 = w2.Cells;

            if (c2[0, 0].Value == null || c2[0, 0].Value.ToString() == "")//判断是否含有子标题
                NoSubformate(rows, Columns, workbook);
            else
                Subformate(rows, Columns, workbook);
        }


        //带分页以及子标题处理
        public void Subformate(int rows, int Columns, Workbook workbook)
        {
            
            // Both rows are inserted at row 0, so the sub-title ends up at row 0, the title at row
            // 1 and the data from row 2.
            addPage_Title(0, Columns, workbook);//增加标题
            addSub_Title(0, Columns, workbook);//增加子标题
            
            int i = 0;
            int j = 0;
            // Each inserted title/sub-title pair shifts the data down by two, so addRowNumber
            // grows by 2 per pair to keep the loop bound on the last shifted data row.
            int addRowNumber = 2;//额外增加的行数
            double RowHeightLimit = 90;//每页中各行的总高度限制

            double RowHeight = 0; //当前页中各行的总高度
           
                      
            
            //调用这两个sheet
            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];
            Aspose.Cells.Worksheet w2 = workbook.Worksheets[0];

            Cells c1 = w1.Cells;
            Cells c2 = w2.Cells;
            RowHeight += c1.GetRowHeight(0);//获取标题的行高
            RowHeight += c1.GetRowHeight(1);//获取子标题的行高
            
            string Arraycname = "不隶属任何单位";//设置子标题
            // Rows without a group value receive "不隶属任何单位", so the comparisons below never see
            // null.
            if (c1[2, Columns].Value != null)
                Arraycname = c1[2, Columns].Value.ToString();
            else
                c1[2, Columns].PutValue("不隶属任何单位");
            
            
            
            //从不包含标题以及子标题的第一行开始循环
            for (i = 2; i <= rows + addRowNumber; i++)
            {

                RowHeight += c1.GetRowHeight(i);//获取当前行高
                if (c1[i, Columns].Value == null)
                    c1[i, Columns].PutValue("不隶属任何单位");
                // 当页未满，并且当前界面的相应的子标题没有改变
                if (RowHeight <= RowHeightLimit && c1[i, Columns].Value.ToString() == Arraycname)
                {
                    c1.Rows[i].Style.IsTextWrapped = true;
                    w1.AutoFitRow(i);
       
                }
                else
                {
                    if (c1[i, Columns].Value.ToString() != Arraycname)//相应改变子标题
                        Arraycname = c1[i, Columns].Value.ToString();
                    addPage_Title(i, Columns, workbook);//在下一个界面增加标题
                    // The title must be inserted first: addSub_Title reads the group from two rows
                    // below its insert point, which is then the data row.
                    addSub_Title(i, Columns, workbook);
                    addRowNumber += 2;//表格数加2（增加的标题和子标题）


                    RowHeight = c1.GetRowHeight(i);//获取当前行高
                    RowHeight += c1.GetRowHeight(i + 1); //新增加行的高度

                    w1.HPageBreaks.Add(i, 1);//从当在行设置手动分页
                    i++;

                }





            }
            PageSetup setup = workbook.Worksheets[1].PageSetup;
            // The data sheet prints in landscape.
            setup.Orientation = PageOrientationType.Landscape;


        }
        //不带分页以及子标题处理
        public void NoSubformate(int rows, int Columns, Workbook workbook)
        {
            // Only a title is inserted at row 0, so data starts at row 1 and addRowNumber grows by
            // one per inserted title.
            addPage_Title(0, Columns, workbook);//增加标题



            int i = 0;
            int j = 0;
            int addRowNumber = 1;
            double RowHeightLimit = 80;
            double RowHeight = 0; 



            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];
            Aspose.Cells.Worksheet w2 = workbook.Worksheets[0];

            Cells c1 = w1.Cells;
            Cells c2 = w2.Cells;
            RowHeight += c1.GetRowHeight(0);
            for (i = 1; i <= rows + addRowNumber; i++)
            {

                RowHeight += c1.GetRowHeight(i);
                // On overflow, a title is inserted at row i, the height restarts with that row
                // alone and a break is set at i. The next iteration reaches the pushed data row at
                // i+1 and adds its height.
                if (RowHeight <= RowHeightLimit)
                {
                    c1.Rows[i].Style.IsTextWrapped = true;
                    w1.AutoFitRow(i);
                }
                else
                {
                    addPage_Title(i, Columns, workbook);//增加标题


                    addRowNumber += 1;
                    RowHeight = c1.GetRowHeight(i);
                    w1.HPageBreaks.Add(i, 1);
                }
            }
            PageSetup setup = workbook.Worksheets[1].PageSetup;
            setup.Orientation = PageOrientationType.Landscape;

            c1.SetRowHeight(10, 40);

        }
       //添加标题
        public void addPage_Title(int CurrentRow, int Columns, Workbook workbook)
        {

            // Inserts a row at CurrentRow on the data sheet. The row takes the height and style of
            // row 1 of sheet 0, its first Columns values, and a solid white fill in each cell.
            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];
            Aspose.Cells.Worksheet w2 = workbook.Worksheets[0];

            Cells c1 = w1.Cells;
            Cells c2 = w2.Cells;
            c1.InsertRow(CurrentRow);//插入新行
            c1.SetRowHeight(CurrentRow, c2.GetRowHeight(1));//设置新行的高度
            Aspose.Cells.Range r1 = c1.CreateRange(CurrentRow, 1, false);//新行拷贝模板标题的样子
            Aspose.Cells.Range r2 = c2.CreateRange(1, 1, false);//获得模板标题的区域

            r1.CopyStyle(r2);
            for (int i = 0; i < Columns; i++)//设置新行的值并突出
            {
                c1[CurrentRow, i].PutValue(c2[1, i].Value);
                c1[CurrentRow, i].Style.ForegroundColor = System.Drawing.Color.White;
                c1[CurrentRow, i].Style.Pattern = BackgroundType.Solid;

            }

        }
        //添加子标题
        public void addSub_Title(int CurrentRow, int Columns, Workbook workbook)
        {

            // Inserts a row styled like row 0 of sheet 0, holding the group value from column
            // Columns two rows below, with a solid white fill.
            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];
            Aspose.Cells.Worksheet w2 = workbook.Worksheets[0];
            Cells c1 = w1.Cells;
            Cells c2 = w2.Cells;




            c1.InsertRow(CurrentRow);
            Aspose.Cells.Range r1 = c1.CreateRange(CurrentRow, 1, false);
            Aspose.Cells.Range r2 = c2.CreateRange(0, 1, false);
            r1.CopyStyle(r2);
            c1[CurrentRow, 0].PutValue(c1[CurrentRow + 2, Columns].Value);
            c1[CurrentRow, 0].Style.IsTextWrapped = false;
            for (int i = 0; i < Columns; i++)
            {
                c1[CurrentRow, i].Style.ForegroundColor = System.Drawing.Color.White;
                c1[CurrentRow, i].Style.Pattern = BackgroundType.Solid;

            }
        }


        //从模板templates中获取sql
        public out_SQLInfo CreateSQL(string templateName)
        {

            // Finds the first child of <templates> whose id matches the template name and copies
            // its strSQL and outputColunms text. Any error is written to the console and
            // swallowed, and an unknown template returns a default out_SQLInfo.
            string templateFileName = Constant.AppPath + "modules\\report\\doc\\" + templateName + ".xls";

            string strSQL = "";

            out_SQLInfo SQLInfo = new out_SQLInfo();

            bool bFind = false;

            string path = Constant.AppPath + "modules\\report\\doc\\templates.xml";
            try
            {
                XmlDocument myDocument = new XmlDocument();
                // With XmlResolver set to null, external resources referenced by templates.xml are
                // not fetched while loading.
                myDocument.XmlResolver = null;
                myDocument.Load(path);
                XmlNodeList myNodeList = myDocument.SelectSingleNode("templates").ChildNodes;

                foreach (System.Xml.XmlNode myXMLNode in myNodeList)
                {
                    System.Xml.XmlElement myXmlElement = (System.Xml.XmlElement)myXMLNode;
                    if (myXmlElement.GetAttribute("id") == templateName)
                    {
                        XmlNodeList SQLNodeList = myXmlElement.ChildNodes;
                        foreach (XmlNode SQLNode in SQLNodeList)
                        {
                            // A child that is not an element makes this cast throw, which the
                            // catch below swallows; fields set before that point are kept.
                            XmlElement thisElement = (XmlElement)SQLNode;
                            if (thisElement.Name == "strSQL")
                            {
                                SQLInfo.strSQL = thisElement.InnerText;
                            }
                            if (thisElement.Name == "outputColunms")
                            {
                                SQLInfo.OutputColumns = int.Parse(thisElement.InnerText);
                            }

                        }
                        bFind = true;



                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            if (!bFind)
            {
            }

            return SQLInfo;
        }

        //生成数据集
        public DataSet CreateDateSet(string strSQL)
        {
            // Runs the query with no parameters bound.
            return CreateDateSet(strSQL, new List<string>());
        }

        //解析人员列表
        private static List<string> ParsePersonList(string personList)
        {
            // Trims the text, strips one outer pair of parentheses, splits on commas, removes
            // enclosing single quotes and turns doubled quotes into one; empty items are dropped.
            // "('12','a''b',)" gives ["12", "a'b"].
            List<string> ids = new List<string>();
            string list = personList.Trim();
            if (list.StartsWith("(") && list.EndsWith(")"))
                list = list.Substring(1, list.Length - 2);
            foreach (string item in list.Split(','))
            {
                string id = item.Trim();
                if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                if (id.Length > 0)
                    ids.Add(id);
            }
            return ids;
        }

        private DataSet CreateDateSet(string strSQL, List<string> personIDs)
        {
            // Fills a table named "User", which Execute reads by that name.
            SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);

            SqlDataAdapter myCommand = new SqlDataAdapter(strSQL, myConnection);
            for (int p = 0; p < personIDs.Count; p++)
            {
                myCommand.SelectCommand.Parameters.AddWithValue("@PersonList" + p, personIDs[p]);
            }
            DataSet myDataSet = new DataSet();

            myCommand.Fill(myDataSet, "User");
          return  myDataSet;
           
        }
    }
}
