using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using SolraDex.Report.Data;
using SolraDex.ezWeb;
using Aspose.Word;
using System.IO;
using System.Collections;
using System.Net;
using System.Data.Common;
using System.Data.OleDb;

namespace SolraDex.Report.Web.Controller.WordReport
{
    public class WordReportGeneratorForQY
    {
        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00)
        {
            Aspose.Word.License lic = new Aspose.Word.License();//解决授权产生的水印问题   
            lic.SetLicense((Stream)null);      
            FillWordData(templatePath, newFile, dataSource,A00);
        }

        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00,string hasPhoto)
        {
            Aspose.Word.License lic = new Aspose.Word.License();//解决授权产生的水印问题   
            lic.SetLicense((Stream)null); 
            FillWordData(templatePath, newFile, dataSource, A00, hasPhoto); 
        }


        //写数据
        public static void newfile(string details)
        {
            string tt = System.DateTime.Now.Ticks.ToString();
            string filename = @"d:\111\" + tt + ".txt";
            StreamWriter FileWriter = File.AppendText(filename);
            FileWriter.WriteLine(details);
            FileWriter.Flush();
            FileWriter.Close();
        }


        public static void FillMuWordData(string templatePath, string newFile, bool isFirst, string unitName, ref DataRow personData, ref DataRow renmdr)
        {
            Aspose.Word.License lic = new Aspose.Word.License();//解决授权产生的水印问题   
            lic.SetLicense((Stream)null); 

            FileStream fileStream = new FileStream(templatePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fileStream);
            DocumentBuilder builder = new DocumentBuilder(doc);

            ArrayList content = new ArrayList();
            ArrayList _ftext = new ArrayList();


            string[] fields = doc.MailMerge.GetFieldNames();
            foreach (string name in fields)
            {
                string tmpname = name;
                if (!tmpname.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string ntmpname = ReportConstant.DATASOURCE_PREFIX + "main.";
                    tmpname = tmpname.Replace(",", ".");
                    if (ntmpname.IndexOf("-") < 0)
                    {
                        tmpname = ntmpname + "0-" + tmpname;
                    }
                    else
                    {
                        tmpname = ntmpname + tmpname;
                    }
                }
                int dotIndex = tmpname.IndexOf(".", 4);
                if (dotIndex > 0)
                {
                    string ds_name = tmpname.Substring(3, dotIndex - 3);
                    int dotIndex2 = tmpname.Substring(dotIndex + 1).IndexOf("-");
                    if (dotIndex2 > 0)
                    {
                        string s_row = tmpname.Substring(dotIndex + 1).Substring(0, dotIndex2);
                        string s_col = tmpname.Substring(dotIndex + 1).Substring(dotIndex2 + 1);
                        int row = int.Parse(s_row);
                        int col = -1;
                        try
                        {
                            col = int.Parse(s_col);
                        }
                        catch { }
                        if (col < 0)
                        {
                            try
                            {
                                if (s_col == "任职机构名称")
                                {
                                    if (isFirst)
                                    {
                                        content.Add(renmdr[s_col].ToString());
                                    }
                                    else
                                    {
                                        content.Add("");
                                    }
                                }
                                else
                                {
                                    content.Add(personData[s_col]);
                                }
                            }
                            catch
                            {
                                if (s_col.IndexOf(".") > 0)
                                {
                                    s_col = s_col.Substring(s_col.IndexOf(".") + 1);
                                    try
                                    {
                                        if (s_col == "任职机构名称")
                                        {
                                            if (isFirst)
                                            {
                                                content.Add(renmdr[s_col].ToString());
                                            }
                                            else
                                            {
                                                content.Add("");
                                            }
                                        }
                                        else
                                        {
                                            content.Add(personData[s_col].ToString());
                                        }
                                    }
                                    catch
                                    {
                                        content.Add(renmdr[s_col].ToString());
                                    }
                                }
                                else
                                {
                                    content.Add(renmdr[s_col].ToString());
                                }
                            }

                        }
                        else
                        {
                            content.Add("max column:");
                        }
                    }
                    else
                    {
                        content.Add("error no row col split");
                    }

                }
                else
                {
                    content.Add("name error:" + tmpname);
                }
            }
            doc.MailMerge.Execute(fields, content.ToArray()); 
            content.Clear();
            if (templatePath.Contains("gbrm_jbcl_rmly"))
            {
                Body body = doc.Sections[0].Body;
                NodeList nl = body.SelectNodes("//Paragraph");
                if (nl.Count > 0)
                {
                    for (int i = 0; i < nl.Count; i++)
                    {
                        switch (nl[i].GetText().Replace("\r", ""))
                        {
                            case "任免理由：":
                                nl[i].Remove();
                                break;
                            case "民主测评情况：":
                                nl[i].Remove();
                                break;
                            case "民主推荐情况：":
                                nl[i].Remove();
                                break;
                            case "考察谈话情况：":
                                nl[i].Remove();
                                break;
                            case "任前公示情况：":
                                nl[i].Remove();
                                break;
                            case "纪委意见：":
                                nl[i].Remove();
                                break;
                            case "主要不足：":
                                nl[i].Remove();
                                break;
                        }
                    }
                }
            }
     
            string curTempGUID = Guid.NewGuid() + "";
            string curWordFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + curTempGUID + ".doc";
            doc.Save(curWordFile);
            fileStream.Close();

            string[] words;
            string words1 = templatePath;
            char[] splitter = { '\\' };
            words = words1.Split(splitter);
            string words2 = words[words.Length - 1];
            splitter = new char[] { '.' };
            string[] words3 = words2.Split(splitter);
            string words4 = words3[0];
            FillPicture(newFile, personData["A00"] + "", curWordFile, words4, ref _ftext);
            File.Delete(curWordFile);
        }

        public static void FillWordData(string templatePath,string newFile, string dataSource, string A00)
        {
            FileStream fileStream = new FileStream(templatePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fileStream);

            BindData bd = new BindData();

            bd.LoadFromString(dataSource);
            ArrayList _ftext = new ArrayList();
            bool havetbl = false;
            ArrayList arrsql = new ArrayList();
            ArrayList tbltext = new ArrayList();

            FillSqlData(doc, bd,ref _ftext,ref havetbl, ref arrsql, ref tbltext);   // from mergefield
            EditWordStyle(doc, bd);

            string curTempGUID = Guid.NewGuid() + "";
            string curWordFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + curTempGUID + ".doc";
            doc.Save(curWordFile);
            fileStream.Close();

            string[] words;
            string words1 = templatePath;
            char[] splitter = { '\\' };
            words = words1.Split(splitter);
            string words2 = words[words.Length - 1];
            splitter = new char[] { '.' };
            string[] words3 = words2.Split(splitter);
            string words4 = words3[0];

            if (!(A00.Length == 36))
            {
                A00 = Guid.NewGuid() + "";
            }

            FillPicture(newFile, A00, curWordFile, words4, ref _ftext);
            if (havetbl)
            {
                FillDataTable(newFile, curWordFile, ref arrsql, ref tbltext);
            }
            File.Delete(curWordFile);
        }

        public static void FillWordData(string templatePath, string newFile, string dataSource, string A00, string hasPhoto)
        {
            FileStream fileStream = new FileStream(templatePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fileStream);

            BindData bd = new BindData();

            bd.LoadFromString(dataSource);
            ArrayList _ftext = new ArrayList();
            bool havetbl = false;
            ArrayList arrsql = new ArrayList(); 
            ArrayList tbltext = new ArrayList();

            FillSqlData(doc, bd, ref _ftext,ref havetbl,ref arrsql,ref tbltext);   // from mergefield
            EditWordStyle(doc, bd); 

            string curTempGUID = Guid.NewGuid() + "";
            string curWordFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + curTempGUID + ".doc";
            doc.Save(curWordFile);
            fileStream.Close();

            string[] words;
            string words1 = templatePath;
            char[] splitter = { '\\' };
            words = words1.Split(splitter);
            string words2 = words[words.Length - 1];
            splitter = new char[] { '.' };
            string[] words3 = words2.Split(splitter);
            string words4 = words3[0];

            if (!(A00.Length == 36))
            {
                A00 = Guid.NewGuid() + "";
            }
            if (hasPhoto == "1")
            {
                FillPicture(newFile, A00, curWordFile, words4, ref _ftext);
            }
            else
            {
                FillNoPicture(newFile, A00, curWordFile, words4, ref _ftext);
            }
            if (havetbl)
            {
                FillDataTable( newFile, curWordFile, ref arrsql, ref tbltext); 
            }
            File.Delete(curWordFile);
        }

   


        private static string ReplaceWordSign(string str)
        {
            string tmp = str.Replace("\r", "").Replace("\n", "").Replace(Convert.ToChar(7) + "", "");
            return tmp;
        }

        public static void EditWordStyle(Aspose.Word.Document doc, BindData bd)
        {
            Aspose.Word.DocumentBuilder builder = new Aspose.Word.DocumentBuilder(doc);//按格式填充
            Aspose.Word.Body body = doc.Sections[0].Body;
            Aspose.Word.NodeList runNRunlist = body.SelectNodes("//Run");
            if (runNRunlist.Count > 0)
            {
                for (int i = 0; i < runNRunlist.Count; i++)
                {
                    String str = runNRunlist[i].GetText();
                    if (str.Contains("☆"))
                    {
                        string str2 = str.Replace("☆", "");
                        Paragraph para = (Paragraph)runNRunlist[i].ParentNode; //select paragraph, runn cell
                        Paragraph para2 = (Paragraph)para.NextSibling;
                        string curContent = ReplaceWordSign(para2.GetText());

                        string colWidth = "100";
                        builder.MoveTo(para);
                        DataTable dt = DataSource.ExecuteQuery(curContent);

                        builder.CellFormat.LeftPadding = 0;
                        para2.ParagraphFormat.LeftIndent = 0;
                        para2.ParagraphFormat.RightIndent = 0;
                        para2.ParagraphFormat.FirstLineIndent = 0;

                        builder.StartTable();
                        builder.RowFormat.AllowAutoFit = true;
                        string tmpFontSize = GetDataSourceItems2(bd, str2).FontSize;
                        string colWidth2 = GetDataSourceItems2(bd, str2).ColWidth;

                        builder.CellFormat.Borders.Color = System.Drawing.Color.Black;
                        builder.CellFormat.Borders.LineWidth = int.Parse(GetDataSourceItems2(bd, str2).LineWidth);
                        builder.CellFormat.Borders.LineStyle = LineStyle.Single;
                        builder.CellFormat.LeftPadding = 0;
                        builder.CellFormat.RightPadding = 0;
                        builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;

                        string tmpwid = colWidth2;
                        string[] cwidths = tmpwid.Split(',');
                        int widindex = 0;

                        if (dt.Rows.Count > 0)
                        {
                            if (GetDataSourceItems2(bd, str2).IsHaveHead == "true")
                            {
                                foreach (DataColumn dc in dt.Columns)
                                {
                                    if (colWidth2 != "")
                                    {
                                        widindex++;
                                        colWidth = cwidths[widindex - 1];
                                    }
                                    builder.InsertCell();
                                    builder.CellFormat.Width = double.Parse(colWidth);
                                    builder.Write(dc.ColumnName);
                                }
                                builder.EndRow();
                            }
                        }

                        foreach (DataRow row in dt.Rows)
                        {
                            int ix = 0;
                            foreach (DataColumn dc in dt.Columns)
                            {
                                if (colWidth2 != "")
                                {
                                    ix++;
                                    colWidth = cwidths[ix - 1];
                                }
                                builder.InsertCell();
                                builder.CellFormat.Width = double.Parse(colWidth);
                                builder.Write(row[dc].ToString());
                            }
                            builder.EndRow();
                        }
                        builder.EndTable();
                        runNRunlist[i].Remove();
                        para2.Remove();
                        para.Remove();
                    }
                }
            }
        }

        public static void FillNoPicture(string newFile, string A00, string tempFile, string temName, ref ArrayList _ftext)
        {
            string UploadDir = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
 
            string filename = tempFile;
            bool ishavepic = false;
            string imageReplace = "";
            string imageFilePath = "";

            InsertImage(filename, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
        }

        public static void FillPicture(string newFile,string A00,string tempFile,string temName,ref ArrayList _ftext)
        {
            
            string UploadDir =  Constant.AppPath +  ReportConstant.TEMP_FILE_PATH;
            string filename = tempFile;

            SqlConnection cnn = new SqlConnection(ReportConstant.QYDATASOURCE_CONNECTION);
            SqlDataAdapter sqlmm = new SqlDataAdapter("select BJXA0106 from A01  where a00 =@a00 and BJXA0106 is not null and BJXA0106!=''", cnn);
            sqlmm.SelectCommand.Parameters.AddWithValue("@a00", A00 ?? "");
            DataSet demm = new DataSet();
            sqlmm.Fill(demm, "Pic");
            DataTable datmm = demm.Tables["Pic"];
            bool ishavepic = false;

            if (datmm.Rows.Count > 0)
            {
                string oriPath = System.Configuration.ConfigurationSettings.AppSettings["QYPicPath"].ToString();
                string localPath = Constant.AppPath + @"照片\";
                string currentPhoto= datmm.Rows[0][0].ToString();
                if(currentPhoto!="")
                {
                    ishavepic=true;
                    string locPicPath = localPath + datmm.Rows[0][0].ToString();
                    oriPath = oriPath + datmm.Rows[0][0].ToString();
                    try
                    {
                        if (!File.Exists(locPicPath))
                        {
	                		WebClient client = new WebClient();
							client.Credentials = CredentialCache.DefaultCredentials;
							client.DownloadFile(oriPath, locPicPath); 
                        }
                        
                    }
                    catch
                    { }

                    string imageReplace = currentPhoto;
                    string imageFilePath = locPicPath;
                    
                    InsertImage(filename, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
                }
                else
                {
                    ishavepic = false;

                    string imageReplace = currentPhoto;
                    string imageFilePath = "";

                    InsertImage(filename, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
                }
            }
            else
            {

                ishavepic = false;

                string imageReplace = "";
                string imageFilePath = "";

                InsertImage(filename, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
            }

            
        }

        public static void InsertImage(string filename, string imageReplace, string imageFilePath, string newFile, string tempName, bool ishavepic, ref ArrayList fontCell)
        {
             FileStream fileStream = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
              
            Document doc = new Document(fileStream);
            Aspose.Word.DocumentBuilder builder = new Aspose.Word.DocumentBuilder(doc);
            Aspose.Word.Body body = doc.Sections[0].Body;
            Aspose.Word.NodeList runNRunlist = doc.SelectNodes("//Run");

            if (ishavepic)
            {
                for (int i = 0; i < runNRunlist.Count; i++)
                {
                    String str = runNRunlist[i].GetText();
                    if (str.Contains(imageReplace))
                    {
                        builder.MoveTo(runNRunlist[i]);
                        if (File.Exists(imageFilePath))
                        {
                            builder.InsertImage(imageFilePath,double.Parse(ReportConstant.Picture_Width),double.Parse(ReportConstant.Picture_Length),null);
                        }
                        else
                        {
                            Aspose.Word.Table photoTable = (Aspose.Word.Table)runNRunlist[i].ParentNode.ParentNode.ParentNode.ParentNode;
                        }
                        runNRunlist[i].Remove();
                    }
                }
            }

            // 填充字符

            for (int i = 0; i < runNRunlist.Count; i++)
            {
                String str = runNRunlist[i].GetText();
                ArrayList content = new ArrayList();

                if (fontCell.Count > 0)
                {
                    for (int j = 0; j < fontCell.Count; j++)
                    {
                        if (str.Contains(fontCell[j]+""))
                        {
                            string[] tmpStrs = fontCell[j].ToString().Split(':');
                            string cnames = tmpStrs[1];

                            Paragraph para = (Paragraph)runNRunlist[i].ParentNode;
                            builder.MoveTo(para);

                            Row rw = (Row)para.ParentNode.ParentNode;
                            Cell cl = (Cell)para.ParentNode;
                            double cellHeight = rw.RowFormat.Height;
                            double cellWidth = cl.CellFormat.Width;// set default cell width

                            if (para.IsInCell)
                            {
                                Paragraph paraAll = (Paragraph)para.NextSibling;
                                Node pNode = paraAll.ParentNode;
                                int lineNum = 0;
                                while (!paraAll.IsEndOfCell && paraAll.IsInCell && paraAll.ParentNode == pNode)
                                {
                                    lineNum++;
                                    string tmpCon = paraAll.GetText();
                                    int tmpIndex=tmpCon.IndexOf(' ');
                                    if (tmpIndex > 0)
                                    {
                                        tmpCon = tmpCon.Substring(tmpIndex);
                                    }
                                    content.Add(tmpCon);
                                    paraAll = (Paragraph)paraAll.NextSibling;
                                }

                                Hashtable curFS = GetFontSize(lineNum, cellHeight, tempName, cellWidth, cnames, ref content);
                                double curFontSize = ((double)curFS["fontsize"]);
                                double curLineSpace = ((double)curFS["linespacing"]);
                                paraAll = (Paragraph)para.NextSibling;
                                while (!paraAll.IsEndOfCell && paraAll.IsInCell && paraAll.ParentNode == pNode)
                                {
                                    foreach (Node node in paraAll.ChildNodes)
                                    {
                                        Aspose.Word.Run runN = (Aspose.Word.Run)node;
                                        runN.Font.Size = curFontSize;
                                    }
                                    if (cnames == "mainJ")
                                    {
                                        paraAll.ParagraphFormat.SpaceAfterAuto = false;
                                        paraAll.ParagraphFormat.SpaceBeforeAuto = false;
                                        paraAll.ParagraphFormat.LeftIndent = curFontSize * 9;
                                        paraAll.ParagraphFormat.FirstLineIndent = -curFontSize * 9;
                                    }

                                    paraAll.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                                    paraAll.ParagraphFormat.LineSpacing = curLineSpace;
                                    paraAll = (Paragraph)paraAll.NextSibling;
                                }
                                if (paraAll.IsEndOfCell)
                                {
                                    paraAll.Remove();
                                }
                            }
                            runNRunlist[i].ParentNode.Remove();
                        }
                    }
                }
            }
           
           if (File.Exists(newFile))
               File.Delete(newFile); 
            doc.Save(newFile);
            fileStream.Close();
        }

        public static Hashtable GetFontSize(int num,double rowHeight,string tName,double cellwidth,string cName,ref ArrayList content)
        {
            string sql="select sotf.* from S_Output_Template_Formate sotf left join S_Output_Template sot on sot.id = sotf.templateid where sot.templateName = '"+(tName ?? "").Replace("'", "''")+"' and sotf.CellName='"+(cName ?? "").Replace("'", "''")+"' order by fontsize desc";
            DataTable dtCur = DataSource.ExecuteQuery(sql);

            double fontSize = 0;
            double lineSpace = 0;

            if (dtCur.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCur.Rows)
                {
                    int ileRow = 0;
                    for (int i = 0; i < content.Count; i++)
                    {
                        double cellWidth=0;
                        if(dr["CellName"]+""=="mainJ")
                        {
                            cellWidth=cellwidth-(double.Parse(dr["FontSize"]+"")*15);
                        }
                        else
                        {
                            cellWidth=cellwidth;
                        }
                        double textLen = (content[i].ToString().Length) * double.Parse(dr["FontSize"] + "") * 0.5;
                        int lineCount = (int)(textLen / cellWidth);
                        if (textLen % cellWidth > 0)
                        {
                            lineCount = lineCount + 1;
                        }
                        if (content[i] + "" =="\r")
                        {
                            lineCount = lineCount + 1;
                        }
                        ileRow = ileRow + lineCount;
                    }
                    fontSize = double.Parse(dr["FontSize"] + "");
                    string tmpLS=dr["LineSpace"] + "";
                    lineSpace = double.Parse(tmpLS);
                    string tmpLN = dr["LineNum"] + "";
                    if (ileRow < int.Parse(tmpLN))
                    {
                        break;
                    }
                }
            }

            Hashtable hs = new Hashtable();
            hs.Add("fontsize", fontSize);
            hs.Add("linespacing", lineSpace);

            return hs;
        }

        public static void FillSqlData(Document doc, BindData bd
            , ref ArrayList fontText, ref bool havetbl, ref ArrayList arrsql, ref ArrayList tblText)  // dataSource: Col-SqlID df. a01.col-
        {
            Hashtable html = new Hashtable();
            foreach (string k in bd.DataSource.Keys)
            {
                DataSource.ManualConfig = false;
                DataSource.ManualConnStr = "";
                for (int i = 0; i < bd.DataSourceItems.Count; i++)
                {
                    DataSourceItem dsi = (DataSourceItem)bd.DataSourceItems[i];
                    if (dsi.Name == k && dsi.ConString != "")
                    {
                        DataSource.ManualConfig = true;
                        DataSource.ManualConnStr = ModuleConfig.ConStr[dsi.ConString] + "";
                        break;
                    }
                }

                html[k] = DataSource.ExecuteQuery(bd.DataSource[k] + "");
               
            }

            string[] fields = doc.MailMerge.GetFieldNames();

            ArrayList _ftext = new ArrayList();

            foreach (string name in fields)
            {
                string tmpname = name;
                if (!tmpname.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                //  如果没有ds.前缀,则只引用主数据源
                {
                    string ntmpname = ReportConstant.DATASOURCE_PREFIX + "main.";
                    tmpname = tmpname.Replace(",", ".");
                    if(ntmpname.IndexOf("-")<0)
                    {
                        tmpname=ntmpname+"0-"+tmpname;
                    }
                    else
                    {
                        tmpname = ntmpname + tmpname;
                    }
                }
                if (tmpname.IndexOf("maintbl") > 0)
                {
                    string tmptblName = tmpname.Substring(3, tmpname.Length - 3);//"table_row_col";
                    _ftext.Add("this is " + tmptblName);
                    tblText.Add(tmptblName);
                    arrsql.Add(bd.DataSource[tmptblName].ToString());
                    havetbl = true;
                    continue;
                }
                int dotIndex = tmpname.IndexOf(".", 4);
                if (dotIndex > 0)
                {
                    string ds_name = tmpname.Substring(3, dotIndex - 3);
                    if (html[ds_name] == null)
                    {
                        _ftext.Add("not found ds:" + ds_name);
                        fontText.Add("not found ds:" + ds_name);
                        continue;
                    }
                    if (GetDataSourceItems2(bd, ds_name).IsTable == "1")
                    {
                        string dcon = ds_name + "☆\r\n" + GetDataSourceItems2(bd, ds_name).SQL;
                        _ftext.Add(dcon);
                        continue;
                    }
                    DataTable dt = html[ds_name] as DataTable;
                    int dotIndex2 = tmpname.Substring(dotIndex + 1).IndexOf("-");
                    if (dotIndex2 > 0)
                    {
                        string s_row = tmpname.Substring(dotIndex + 1).Substring(0, dotIndex2);
                        string s_col = tmpname.Substring(dotIndex + 1).Substring(dotIndex2 + 1);
                        int row = int.Parse(s_row);
                        int col = -1;
                        try
                        {
                            col = int.Parse(s_col);
                        }
                        catch { }
                        if (dt.Rows.Count > row)
                        {
                            if (col < 0)
                            {
                                try
                                {
                                    if (dt.Rows[row][s_col] + "" == "data not Exist")
                                    {
                                        _ftext.Add("");
                                    }
                                    else
                                    {
                                        _ftext.Add(dt.Rows[row][s_col]);
                                    }
                                }
                                catch
                                {
                                    if (s_col.IndexOf(".") > 0)
                                    {
                                        s_col = s_col.Substring(s_col.IndexOf(".") + 1);
                                        try
                                        {
                                            if (dt.Rows[row][s_col] + "" == "data not Exist")
                                            {
                                                _ftext.Add("");
                                            }
                                            else
                                            {
                                                _ftext.Add(dt.Rows[row][s_col]);
                                            }
                                        }
                                        catch
                                        {
                                            _ftext.Add("not found column " + s_col);
                                        }
                                    }
                                    else
                                    {
                                        _ftext.Add("not found column " + s_col);
                                    }

                                }
                            }
                            else
                            {
                                if (dt.Columns.Count > col)
                                {
                                    if (dt.Rows[row][col] + "" == "data not Exist")
                                    {
                                        _ftext.Add("");
                                    }
                                    else
                                    {
                                        _ftext.Add(dt.Rows[row][col]);
                                    }
                                }
                                else
                                {
                                    _ftext.Add("max column:" + dt.Columns.Count);
                                }
                            }
                        }
                        else
                        {
                            _ftext.Add("");
                        }

                    }
                    else
                    {
                        _ftext.Add("error no row col split");
                    }

                }
                else
                {
                    _ftext.Add("name error:" + tmpname);
                }
            }
            doc.MailMerge.Execute(fields, _ftext.ToArray());
           
        }
        private static DataSourceItem GetDataSourceItems2(BindData bd, string name)
        {
            foreach (DataSourceItem dsi in bd.DataSourceItems)
            {
                if (dsi.Name == name)
                {
                    return dsi;
                }
            }
            return null;
        }


        public static void FillDataTable(string newFile, string tempfile, ref ArrayList arrsql, ref ArrayList tbltext)  // dataSource: Col-SqlID df. a01.col-
        {

            FileStream fileStream = new FileStream(tempfile, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fileStream);

            Aspose.Word.DocumentBuilder builder = new Aspose.Word.DocumentBuilder(doc);
            Aspose.Word.Body body = doc.Sections[0].Body;
            Aspose.Word.NodeList runNRunlist = doc.SelectNodes("//Run");
            for (int i = 0; i < runNRunlist.Count; i++)
            {
                String str = runNRunlist[i].GetText();
            
                if (tbltext.Count > 0)
                {
                    for (int j = 0; j < tbltext.Count; j++)
                    {
                        if (str.Contains(tbltext[j] + ""))
                        {
                            Paragraph para = (Paragraph)runNRunlist[i].ParentNode;
                            builder.MoveTo(para);

                            if (para.IsInCell)
                            {
                                Paragraph curPara = (Paragraph)para.NextSibling;
                                DataTable dt = DataSource.ExecuteQuery(arrsql[j].ToString());
                                builder.MoveTo(curPara);


                                builder.CellFormat.LeftPadding = 0;
                                curPara.ParagraphFormat.LeftIndent = 0;
                                curPara.ParagraphFormat.RightIndent = 0;
                                curPara.ParagraphFormat.FirstLineIndent = 0;

                                builder.StartTable();
                                builder.RowFormat.AllowAutoFit = true;
                                string dbsql = "select top 1 sotd.* from S_Output_Template_DataTable sotd left join S_Output_Template sot on sot.id = sotd.templateid where sot.templateName = 'gbjyxxgl' and sotd.DataTable='" + tbltext[j].ToString().Replace("'", "''") + "'";
                                DataTable dtdb = DataSource.ExecuteQuery(dbsql);

                                string curFontSize = string.Empty;
                                string curColWidth = string.Empty;

                                if (dtdb.Rows.Count > 0)
                                {
                                    curFontSize = dtdb.Rows[0]["FontSize"].ToString();
                                    curColWidth = dtdb.Rows[0]["ColWidth"].ToString();
                                    builder.Font.Size=double.Parse( curFontSize);
                                }
                                else
                                {
                                    builder.CellFormat.Width = 72;
                                }

                                builder.CellFormat.LeftPadding = 2;
                                builder.CellFormat.RightPadding = 2;
                                builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;

                                string tmpwid = curColWidth;
                                string[] cwidths = tmpwid.Split(',');
                                int widindex = 0;

                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataColumn dc in dt.Columns)
                                    {                                        
                                        widindex++;
                                        builder.InsertCell();
                                        builder.CellFormat.Width = double.Parse(cwidths[widindex-1]);
                                        builder.Write(dc.ColumnName);
                                    }
                                    builder.EndRow();
                                }

                                foreach (DataRow row in dt.Rows)
                                {
                                    int ix = 0;
                                    foreach (DataColumn dc in dt.Columns)
                                    {
                                        ix++;
                                        builder.InsertCell();
                                        builder.CellFormat.Width = double.Parse(cwidths[ix - 1]);
                                        builder.Write(row[dc].ToString());
                                    }
                                    builder.EndRow();
                                }
                                builder.EndTable();
                            }
                            runNRunlist[i].ParentNode.Remove();
                        }
                    }
                }
            }

            if (File.Exists(newFile))
                File.Delete(newFile); 
            doc.Save(newFile);
            fileStream.Close();
        }

        public static void FillSqlData2(Document doc, BindData bd)  // dataSource: Col-SqlID df. a01.col-
        {
            Hashtable html = new Hashtable();
            foreach (string k in bd.DataSource.Keys)
            {
                html[k] = DataSource.ExecuteQuery(bd.DataSource[k] + "");
            }

            DataTable dt = html["main"] as DataTable; 
            if (dt.Rows.Count > 0 && dt.Rows.Count == 1) // check only 1
            {
                IList columns = new ArrayList();
                foreach (DataColumn dc in dt.Columns)
                    columns.Add(dc.ColumnName);

                DataRow thisRow = dt.Rows[0];

                string[] fields = doc.MailMerge.GetFieldNames();

                ArrayList _ftext = new ArrayList();

                foreach (string name in fields)
                {
                    if (name.StartsWith("ds."))
                    {
                        int dotIndex = name.IndexOf(".", 4);
                        if (dotIndex > 0)
                        {
                            string ds_name = name.Substring(3, dotIndex - 3);
                            if (html[ds_name] == null)
                            {
                                _ftext.Add("not found ds:" + ds_name);
                                continue;
                            }
                            DataTable dt2 = html[ds_name] as DataTable;
                            int dotIndex2 = name.Substring(dotIndex + 1).IndexOf("-");
                            if (dotIndex2 > 0)
                            {
                                string s_row = name.Substring(dotIndex + 1).Substring(0, dotIndex2);
                                string s_col = name.Substring(dotIndex + 1).Substring(dotIndex2 + 1);
                                int row = int.Parse(s_row);
                                int col = int.Parse(s_col);
                                if (dt2.Rows.Count > row)
                                {
                                    if (dt2.Columns.Count > col)
                                        _ftext.Add(dt2.Rows[row][col]);
                                    else
                                        _ftext.Add("max column:" + dt2.Columns.Count);
                                }
                                else
                                {
                                    _ftext.Add("");
                                }

                            }
                            else
                            {
                                _ftext.Add("error no row col split");
                            }

                        }
                        else
                        {
                            _ftext.Add("name error:" + name);
                        }

                    }
                    else
                    {
                        string tmpname = name.Replace(",", ".");
                        if (columns.Contains(tmpname))
                        {
                            _ftext.Add(thisRow[tmpname]);
                        }
                        else
                        {
                            int dot2Index = tmpname.IndexOf(".");
                            if (dot2Index > 0)
                            {
                                string colnamex = tmpname.Substring(dot2Index + 1);
                                if (columns.Contains(colnamex))
                                    _ftext.Add(thisRow[colnamex]);
                                else
                                    _ftext.Add("not found column " + colnamex);
                            }
                            else
                            {
                                _ftext.Add("not found column " + tmpname);
                            }
                        }
                    }
                     
                }
                doc.MailMerge.Execute(fields, _ftext.ToArray());
            }
        }

    }
}
