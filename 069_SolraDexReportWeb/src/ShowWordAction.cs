/*
 * Fills a Word template for one record. The template bytes are loaded from s_System_Files by the
 * requested file name and written under modules\report\doc. The code then scans every cell of the
 * first table in the first section for MERGEFIELD text. For each field, getSql reads the field's
 * definition from s_Output_Bookmarks and passes it to getMultiData (when the definition contains
 * 'Ж') or to CreateSingleTigSQL; either one queries A01 for the person in ObjectID and returns the
 * text to merge. Fields whose name contains BJXA0106 get a photo or placeholder text in place, and
 * the other values are merged afterwards before the document is saved over the template copy.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using Aspose.Word;
using System.Collections;

namespace SolraDex.Report.Web
{
    class ShowWordAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Set by getSql to the raw definition just before it chooses the multi-field or
        /// single-field path; the class reads it only for that test.
        /// </summary>
        private string sql;
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // ObjectID is the A01.a00 value that every generated query binds as @a00; a missing
            // query-string parameter throws on ToString.
            string ObjectID = request.QueryString["ObjectID"].ToString();
            string mFileType = ".doc";
            // Path.GetFileName keeps only the last path segment, so the name can only select a
            // file inside the report doc folder.
            string mFileName = Path.GetFileName(request["filename"].ToString());
            
            string mFilePath;
            //从服务器数据库中获取模版,存至服务器，再次读取进来
            SqlConnection myConn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Several rows may match; only the first row's FileData is used below.
            SqlDataAdapter myCommand = new SqlDataAdapter("select FileData from s_System_Files where FileName like @FileName", myConn);
            myCommand.SelectCommand.Parameters.AddWithValue("@FileName", mFileName);
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet, "temdata");
            DataTable myTable = new DataTable();
            myTable = myDataSet.Tables["temdata"];
            // mFileType is fixed to ".doc" above, and both branches build the same path, e.g. name
            // "report" gives Constant.AppPath + "modules\report\doc\report.doc".
            if (mFileType == ".doc")
            {
                mFilePath = Constant.AppPath + "modules\\report\\doc\\" + mFileName + mFileType;
            }
            else {
                mFilePath = Constant.AppPath + "modules\\report\\doc\\" + mFileName + mFileType;
            }
            // Row 0 must exist and hold bytes: with no matching template the indexer throws, and a
            // DBNull value fails the cast.
            byte[] bytFileBlob = (byte[])myTable.Rows[0][0];

            // An empty blob leaves any file already at mFilePath untouched, so the Document
            // constructor below opens whatever is there.
            if (bytFileBlob.Length != 0)
            {
                // Deleting first and then writing with FileMode.Create replaces the file
                // completely with the database copy on each request.
                if (System.IO.File.Exists(mFilePath))
                    System.IO.File.Delete(mFilePath);

                System.IO.FileStream myFilestream = new System.IO.FileStream(
                    mFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                myFilestream.Write(bytFileBlob, 0, bytFileBlob.Length);
                myFilestream.Close();
            }


            //打开word
            ArrayList al_key = new ArrayList();
            // al_key and al_value are parallel lists: entry n of al_key is the merge field name
            // and entry n of al_value is the text merged into it.
            ArrayList al_value = new ArrayList();
            //-------word合并支持包
            Aspose.Word.License license = new Aspose.Word.License();
            license.SetLicense((System.IO.Stream)null);
            Aspose.Word.Document wordDoc = new Aspose.Word.Document(mFilePath);


            // The builder is used only to move to a cell paragraph and insert pictures there.
            DocumentBuilder builder = new DocumentBuilder(wordDoc);
            int index = 0;
            // Only section 0 and its first table are scanned, so fields outside that table are
            // never merged; a document without a table throws on Tables[0].
            Aspose.Word.Section section = wordDoc.Sections[index];
            //获取word表格行数
            int RowCount = section.Body.Tables[0].Rows.Count;
            //查找标签值中包含BJXA0106的标签向量并获取其值插入相应位置（图片)
            for (int row = 0; row < RowCount; row++)
            {
                // The cell count is read per row because rows can have different numbers of cells.
                int ColumnsCount = section.Body.Tables[0].Rows[row].Cells.Count;
                for (int col = 0; col < ColumnsCount; col++)
                {
                    string bookmarkName;
                    // Only the first paragraph of each cell is examined, and its Range.Text must
                    // contain the field code text for the MERGEFIELD test to match.
                    string content = section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0].Range.Text.ToString();
                    if (content != "")
                    {
                        if (content.Contains("MERGEFIELD"))
                        {
                            char[] Separator = { ' ' };
                            // Token 1 of the space-split text becomes the merge key, and token 3
                            // must contain a bracketed name. For example, "p0 p1 p2 a[key]b" gives
                            // key "p1" and bookmarkName "key". Fewer than four tokens, or a token
                            // 3 with no '[', throws IndexOutOfRangeException.
                            String[] SplitArray = content.Split(Separator);
                            //重新分解取得star_total等标签值
                            char[] Separator1 = { '[' };
                            String[] SplitArray2 = SplitArray[3].Split(Separator1);
                            char[] Separator2 = { ']' };
                            String[] SplitArray3 = SplitArray2[1].Split(Separator2);
                            bookmarkName = SplitArray3[0].ToString();

                            // Picture fields are filled in place and never added to the merge
                            // lists.
                            if (bookmarkName.ToString().Contains("BJXA0106"))
                            {
                                // For picture fields, the text returned by the definition is
                                // treated as a file name under modules\report\photo.
                                string pic = getSql(bookmarkName,ObjectID);
                                // Any value without ".jpg" falls to the placeholder branch,
                                // including the "空" that getSql returns when no definition exists.
                                if (pic.Contains(".jpg"))
                                {
                                    builder.MoveTo(section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0]);
                                    double width = 80;
                                    double height = 100;
                                    // The image is inserted at a fixed 80 by 100 points at the
                                    // builder's position in the cell's first paragraph.
                                    builder.InsertImage(Constant.AppPath + "modules\\report\\photo\\" + pic,width, height, null);
                                    // Run 1 is emptied so only the picture remains visible; the
                                    // paragraph must have at least two runs at this point.
                                    section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0].Runs[1].Text = "";
                                }
                                else
                                {
                                    // Without a picture, run 1 is replaced by "暂无图片" and set to
                                    // 20-point bold italic.
                                    section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0].Runs[1].Text = "暂无图片";
                                    section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0].Runs[1].Font.Size = 20;
                                    section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0].Runs[1].Font.Bold = true;
                                    section.Body.Tables[0].Rows[row].Cells[col].Paragraphs[0].Runs[1].Font.Italic = true;
                                }
                            }
                            else
                            {
                                // The value is fetched now but merged after the scan. It is keyed
                                // by token 1 of the cell text, not by bookmarkName.
                                string value = getSql(bookmarkName,ObjectID);
                                al_value.Add(value);
                                al_key.Add(SplitArray[1].ToString());
                            }
                        }
                    }
                }
            }
            // Each key/value pair runs its own MailMerge.Execute with a one-field data source, in
            // the order the cells were scanned.
            int bukNum = al_key.Count;
            for (int num = 0; num < bukNum; num++)
            {
                String key = al_key[num].ToString();//获取哈希表中的关键字
                String value = al_value[num].ToString();
                wordDoc.MailMerge.Execute(new String[] { key },
                        new Object[] { value });
            }
            //替换完成之后保存
            string docfilename = mFileName + mFileType;

            // Saving to mFilePath overwrites the template copy written earlier; the next request
            // rewrites it from the database anyway.
            wordDoc.Save(mFilePath);

            // The view receives the type and the full file name, e.g. "report" + ".doc" gives
            // "report.doc".
            form.Ctx.Put("mFileType", mFileType);
            form.Ctx.Put("fileName",docfilename);
            return mapping.FindForward("success");
        }
        //获取具体sql
        public string getSql(string TigName,string  sCondition)
        {
            // Looks up the stored definition for a bookmark name and sends it to one of the two
            // builders, passing sCondition through as the @a00 key.
            SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            SqlDataAdapter myCommand = new SqlDataAdapter("select BmkValue from s_Output_Bookmarks where BmkName = @BmkName", myConnection);
            // A null name is sent as an empty string, which matches only a bookmark whose name is
            // empty.
            myCommand.SelectCommand.Parameters.AddWithValue("@BmkName", TigName ?? "");
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet, "BmkValue");
            // When no definition row matches, the literal "空" is returned and no data query runs.
            if (myDataSet == null || myDataSet.Tables[0].Rows.Count == 0)
            {
                return "空";
            }
            DataTable myTable = myDataSet.Tables["BmkValue"];
            // Only the first matching definition is used.
            string bmkvalue = myTable.Rows[0][0].ToString();
            //判断是否为简单标签
            sql = bmkvalue;
            // 'Ж' separates several field definitions, so its presence selects the multi-column
            // builder.
            if (sql.Contains("Ж"))
            {
                return getMultiData(TigName, sCondition, bmkvalue, myConnection);
            }
            else
            {
                return CreateSingleTigSQL(TigName, sCondition, bmkvalue, myConnection);
            }

        }   
        //处理简单标签
        public string CreateSingleTigSQL(string TigName, string sCondition, string BmkValue, SqlConnection myConnection)
        {
            // Splits a single-field definition on '￡' into at least ten slots and builds one
            // SELECT from them. Slot 1 is table.field, slot 2 an optional code table, slot 3 a
            // flag column, slot 4 a flag switch, and slot 5 an explicit field expression. Slot 6
            // holds sort/merge info, slot 7 the empty-result flag, slot 8 the spacing flag and
            // slot 9 extra WHERE text. A definition with fewer slots throws
            // IndexOutOfRangeException.
            char[] Separator = { '￡' }; //字段定义大分隔符
            char[] Separator2 = { '§' };//字段定义小分隔符
            char[] Separator3 = { '.' };//标签说明中分隔符
            String[] SzBmkDef = BmkValue.Split(Separator);//字段定义数组
            string bmkCodeFormat = SzBmkDef[4];
            string SzExpr = SzBmkDef[7];//空显示为： 1 为 为空显示为无  0 为显示为空字符 
            string SzNullExpr = SzBmkDef[8];

            // Slot 1 must contain a dot: "A01.A0101" gives table A01 and field A0101, and a slot
            // without one makes index 1 throw.
            String[] SzBmkWithTableColumn = SzBmkDef[1].Split(Separator3);//从标签说明中取得表名A01及字段
            string SzDestTbl = SzBmkWithTableColumn[0];
            string SzDestField = SzBmkWithTableColumn[1];  //标签说明中的字符串 为 1.字段 或2.表.字段

            string SQLStr = "Select";
            string FieldStr = "";
            int i = 0;

            // Field choice order: slot 5 is used verbatim; otherwise slot 1 when there is no code
            // table; otherwise the code table's dmabr1 through alias slot2_field. For example,
            // slot 2 "ZB09" with field "A0119" selects ZB09_A0119.dmabr1.
            if (SzBmkDef[5] != "")//表的别名判断
                FieldStr += SzBmkDef[5];
            else
            {
                if (SzBmkDef[2] == "") //无关联表
                    FieldStr += SzBmkDef[1];
                else
                    FieldStr = (FieldStr + SzBmkDef[2] + "_" + SzDestField + ".dmabr1");
            }
            string Table_Links = ""; //处理关联表形成关联表语句还是A01到相应连接字符串

            if (SzBmkDef[2] != "")
            {
                string SzCurTblAlisName = SzBmkDef[2] + "_" + SzDestField;
                // The alias matches the one used in FieldStr, e.g. " LEFT OUTER JOIN ZB09
                // ZB09_A0119 ON A01.A0119 = ZB09_A0119.dmcod".
                Table_Links = Table_Links + " LEFT OUTER JOIN " + SzBmkDef[2] + "  " + SzCurTblAlisName + " ON " + SzBmkDef[1] + " = " + SzCurTblAlisName + ".dmcod";
            }

            string SZJoinTables = "";


            //处理要连接的表，将要连接的表都放在SZJoinTables里面
            if (SzDestTbl != "A01")
            {
                // A01 needs no join. Other tables whose name starts with "A" take their join
                // condition from s_TableLinkInf as a FULL JOIN, and all remaining tables are
                // joined on the shared a00 column.
                if (SzDestTbl.IndexOf("A") == 0)
                {      // A转二十个开头的表
                    //根据表名查找到相应的连接条件
                    SqlDataAdapter Table_Links_Command = new SqlDataAdapter("select CmpExpr from s_TableLinkInf where destbl = @destbl", myConnection);
                    Table_Links_Command.SelectCommand.Parameters.AddWithValue("@destbl", SzDestTbl);
                    DataSet Table_LinksDataSet = new DataSet();
                    Table_Links_Command.Fill(Table_LinksDataSet, "CmpExpr");
                    DataTable Table_LinksTable = Table_LinksDataSet.Tables["CmpExpr"];
                    // The first CmpExpr row is required; a table with no link row throws here.
                    string string1 = Table_LinksTable.Rows[0][0].ToString();
                    //对SZJoinTables增加条件
                    SZJoinTables = SZJoinTables + "  FULL JOIN  " + SzDestTbl + " on " + string1;
                }
                else
                {
                    // An empty table name adds no join at all.
                    if (SzDestTbl != "")
                        SZJoinTables = " left outer join " + SzDestTbl + " on a01.a00 =" + SzDestTbl + ".a00 ";
                }
            }
            else

                SZJoinTables = "";

            // Every query starts from A01 and is limited to one person by @a00, which is bound
            // below from sCondition.
            SQLStr = " select " + FieldStr + "  from A01 " + SZJoinTables + " " + Table_Links + "  where a01.a00=@a00";

            //Sql中添外的条件
            if (SzBmkDef[9] != "")
                SQLStr = SQLStr + " and " + SzBmkDef[9];


            // Defaults are merge format 0 (all rows concatenated), ascending order and no sort
            // field. Slot 6, when present, is read as sortField§mergeFormat§order, e.g. "x§2§Desc"
            // picks the second row when sorted by x descending.
            string SzMergeToFormat = "0", StrOrder = "Asc", SortField = ""; //合并并排序信息

            if (SzBmkDef[6] != "")
            {
                String[] SzMergeAndSortInfo = SzBmkDef[6].Split(Separator2);
                SzMergeToFormat = SzMergeAndSortInfo[1];
                StrOrder = SzMergeAndSortInfo[2];
                SortField = SzMergeAndSortInfo[0];

            }




            // When slot 3 names a flag column and slot 4 is 1, only rows with that column equal to
            // 1 are kept. Otherwise, in merge format 0, rows are ordered by the destination
            // table's ID. Int32.Parse throws if slot 4 is not numeric.
            if (SzBmkDef[3] != "")
            {
                if (Int32.Parse(SzBmkDef[4]) == 1)
                    SQLStr = SQLStr + " and " + SzBmkDef[3] + " = 1";
                else
                {
                    if (Int32.Parse(SzMergeToFormat) == 0)
                        SQLStr = SQLStr + " order by " + SzDestTbl + ".ID ";

                }
            }

            // The earlier ORDER BY is added only for merge format 0 and this one only for positive
            // formats, so at most one ORDER BY is appended.
            if (Int32.Parse(SzMergeToFormat) > 0 && SortField != "")
                SQLStr = SQLStr + " order by " + SortField + " " + StrOrder;

            string PreordData = "";
            string Result = "";
            //-----------------------
            SqlDataAdapter myCommand1 = new SqlDataAdapter(SQLStr, myConnection);
            // @a00 is the only parameter the generated query uses; a null condition is sent as an
            // empty string.
            myCommand1.SelectCommand.Parameters.AddWithValue("@a00", sCondition ?? "");
            DataSet myDataSet1 = new DataSet();

            myCommand1.Fill(myDataSet1, "Data1");


            DataTable myTable1 = myDataSet1.Tables["Data1"];

            if (myTable1.Rows.Count > 0)
            {
                // In merge format 0, every column of every row is appended with no separator, and
                // each row is followed by a run of spaces when slot 8 is "0". Rows ("a","b") and
                // ("c","d") therefore give "abcd" when slot 8 is not "0".
                if (Int32.Parse(SzMergeToFormat) == 0)
                {
                    PreordData = "";
                    for (i = 0; i < myTable1.Rows.Count; i++)
                    {
                        for (int j = 0; j < myTable1.Columns.Count; j++)
                        {
                            Result = myTable1.Rows[i][j].ToString();
                            if (PreordData == "")
                                PreordData = Result;
                            else
                                PreordData = PreordData + Result;

                        }
                        if (SzNullExpr == "0") //自定义格式的严格定义输出的默认分隔空格数
                            PreordData += "                ";
                    }

                }
                else
                {
                    // A format n > 0 takes only row n, counted from 1 after sorting; with fewer
                    // than n rows the result is empty. For example, n = 2 reads row index 1.
                    if (Int32.Parse(SzMergeToFormat) > myTable1.Rows.Count)
                        PreordData = "";
                    else
                    {
                        int CurrentRow = Int32.Parse(SzMergeToFormat) - 1;
                        int j;
                        for (j = 0; j < myTable1.Columns.Count; j++)
                        {
                            Result = myTable1.Rows[CurrentRow][j].ToString();
                            if (PreordData == "")
                                PreordData = Result;
                            else
                                PreordData += Result;
                        }

                    }
                }
            }

            // An empty result becomes "无" only when slot 7 is "1"; otherwise the empty string is
            // returned.
            if (SzExpr == "1" && PreordData == "")  //为空显示为无
                PreordData = "无";
            return PreordData;
        }
        /// <summary>
        /// Handles definitions split on 'Ж'. Part 0 is a header split on '￡': slot 1 is a flag
        /// column, 2 the flag switch, 3 merge info split on '§', 4 the empty flag, 5 the spacing
        /// flag and 6 extra WHERE text. Each later part describes one output column: 0 is
        /// table.field, 1 an optional code table, 2 the text appended after the value, 3 an
        /// explicit expression. All columns come from one query, formatted like CreateSingleTigSQL
        /// but with each column's own suffix appended.
        /// </summary>
        public string getMultiData(string TigName, string sCondition, string BmkValue, SqlConnection myConnection)
        {
            string Temp="";
            //变量
            string PreordData, Result, FieldStr, SQLStr, SZTablelinks, SZJoinTables;
            FieldStr = Temp;
            SZJoinTables = Temp;
            SZTablelinks = Temp;
            SQLStr = Temp;
            Result = Temp;
            PreordData = Temp;
            //变量
            char[] Separator = { 'Ж' };		// 字段定义多个字段分隔符
            char[] Separator1 = { '￡' }; 		// 字段定义大分隔符
            char[] Separator2 = { '§' };		// 字段定义小分隔符
            char[] Separator3 = { '.' };		// 标签说明中分隔符 ,
            ArrayList DestTbls = new ArrayList(); //Sql中相关的表名
            ArrayList ColumnsSplitChar = new ArrayList();//各个字段附带的字符
            //标签定义分成单个标签定义
            string[] BmkValueArray = BmkValue.Split(Separator);
            string[] BmkNameAndSign = BmkValueArray[0].Split(Separator1);
            // The header needs at least seven '￡' slots. Slot 3 is split even when empty, but
            // BmkformatInfo is read only when that slot is not empty.
            string[] BmkformatInfo = BmkNameAndSign[3].Split(Separator2);
            //定义变量
            string MergeToFormat = "0";
            string CurTblName;
            int index = 0, NumOfJoinTbl = 0;
            //检测标签格式信息
            if (BmkNameAndSign[3] != "")
            {
                MergeToFormat = BmkformatInfo[1];
            }

            // Suffixes are stored in the same order as the columns in the SELECT list, and the
            // formatting loops depend on this when they index ColumnsSplitChar by column number.
            for (index = 1; index < BmkValueArray.GetLength(0); index++)
            {

                string[] BmkDef = BmkValueArray[index].Split(Separator1);
                string[] TblAndField = BmkDef[0].Split(Separator3);
                ColumnsSplitChar.Add(BmkDef[2]);//存储附带字符
                CurTblName = TblAndField[0];
                // The text after the dot feeds the code-table alias below; a part without a dot
                // throws here.
                string SzCurTblAlisName = TblAndField[1];

                //生成用来查找的表名，存储在DestTbls里面
                if (CurTblName != "A01")
                {
                    // DestTbls collects each non-A01 table once. The inner loop sets i to -1 on a
                    // duplicate so the add is skipped; parts on A02, A02 and B01 give [A02, B01].
                    if (NumOfJoinTbl == 0)
                    {
                        DestTbls.Add(CurTblName);
                        NumOfJoinTbl++;
                    }
                    else
                    {
                        int i;

                        for (i = 0; i < NumOfJoinTbl; i++)
                        {
                            if (DestTbls[i].ToString() == CurTblName)//用来过滤重复的表名
                            {
                                i = -1;
                                break;
                            }
                        }

                        if (i != -1)
                        {
                            DestTbls.Add(CurTblName);
                            NumOfJoinTbl++;
                        }
                    }
                }

                //从简单标签里接过来的不用动
                if (BmkDef[3] == "")
                {
                    // An explicit expression in part slot 3 wins. Otherwise the raw field is used,
                    // or, when slot 1 names a code table, its dmabr1 through alias
                    // codeTable_field, joined on dmcod.
                    if (BmkDef[1] == "")
                    {
                        if (FieldStr == "")
                            FieldStr = BmkDef[0];

                        else
                            FieldStr = (FieldStr + " , " + BmkDef[0]);
                    }

                    else
                    {
                        if (FieldStr == "")
                            FieldStr = BmkDef[1] + "_" + SzCurTblAlisName + ".dmabr1";

                        else
                            FieldStr = (FieldStr + " , " + BmkDef[1] + "_" + SzCurTblAlisName + ".dmabr1");

                        SZTablelinks = SZTablelinks + " Left Outer JOIN " + BmkDef[1] + " " + BmkDef[1] + "_" +
                                       SzCurTblAlisName + " on " + BmkDef[0] + " = " + BmkDef[1] + "_" + SzCurTblAlisName + ".dmcod ";



                    }
                }
                else
                {
                    if (FieldStr == "")
                        FieldStr = BmkDef[3];
                    else
                        FieldStr = (FieldStr + "," + BmkDef[3]);
                }

            }

            if (NumOfJoinTbl >= 0)
            {
                // Joins are built the same way as in the single-field path: tables starting with
                // "A" use s_TableLinkInf with a FULL JOIN, and the others use a LEFT OUTER JOIN on
                // a00.
                for (index = 0; index < DestTbls.Count; index++)
                {
                    string strCurTblName = DestTbls[index].ToString();

                    if (strCurTblName.IndexOf("A") == 0)
                    {	// A转二十个开头的表
                        //根据表名查找到相应的连接条件
                        SqlDataAdapter myCommand = new SqlDataAdapter("select CmpExpr from s_TableLinkInf where destbl = @destbl", myConnection);
                        myCommand.SelectCommand.Parameters.AddWithValue("@destbl", strCurTblName);
                        DataSet myDataSet = new DataSet();
                        myCommand.Fill(myDataSet, "CmpExpr");
                        DataTable myTable = myDataSet.Tables["CmpExpr"];
                        // The first CmpExpr row is required; a table with no link row throws here.
                        string SzTmp = myTable.Rows[0][0].ToString();
                        //拼凑SZJoinTables左连接字符串
                        SZJoinTables = SZJoinTables + "  FULL JOIN  " + strCurTblName + " on " + SzTmp;
                    }
                    else
                    {
                        if (strCurTblName != "")
                        {
                            //拼凑SZJoinTables左连接字符串
                            SZJoinTables = SZJoinTables + " left outer join " + strCurTblName + " on a01.a00 =" + strCurTblName + ".a00 ";
                        }
                    }
                }


                SQLStr = " select " + FieldStr + "  from A01 " + SZJoinTables + " " + SZTablelinks + "  where a01.a00=@a00";

                if (BmkNameAndSign[6] != "")
                {
                    SQLStr = SQLStr + " and " + BmkNameAndSign[6];
                }

                // Header slot 1 names a flag column, and rows are limited to flag value 1 only
                // when slot 2 parses to 1; a non-numeric slot 2 throws.
                if(BmkNameAndSign[1] != "")
                {
                    //标签无定义语句，则全部输出
                    if (Int32.Parse(BmkNameAndSign[2]) == 1)
                        SQLStr = SQLStr + " and " + BmkNameAndSign[1] + " = 1";
                }

                // With a positive merge format, rows are ordered by the sort field and direction
                // in merge slots 0 and 2.
                if (Int32.Parse(MergeToFormat) > 0)
                    SQLStr = SQLStr + " order by " + BmkformatInfo[0] + " " + BmkformatInfo[2];

                SqlDataAdapter myCommand1 = new SqlDataAdapter(SQLStr, myConnection);
                myCommand1.SelectCommand.Parameters.AddWithValue("@a00", sCondition ?? "");
                DataSet myDataSet1 = new DataSet();

                myCommand1.Fill(myDataSet1, "Data1");


                DataTable myTable1 = myDataSet1.Tables["Data1"];

                if (myTable1.Rows.Count > 0)
                {
                    // In format 0, each value is followed by its column's suffix across all rows.
                    // Suffixes "," and ";" on rows (a,b) and (c,d) give "a,b;c,d;", plus a run of
                    // spaces after each row when header slot 5 is "0".
                    if (Int32.Parse(MergeToFormat) == 0)
                    {
                        PreordData = "";

                        for (index = 0; index < myTable1.Rows.Count; index++)
                        {
                            int i;

                            for (i = 0; i < myTable1.Columns.Count; i++)
                            {
                                Result = myTable1.Rows[index][i].ToString();
                                if (PreordData == "")
                                    PreordData = Result + ColumnsSplitChar[i].ToString();
                                else
                                    PreordData = PreordData + Result + ColumnsSplitChar[i].ToString();

                            }
                            if (BmkNameAndSign[5] == "0") //自定义格式的严格定义输出的默认分隔空格数
                                PreordData += "                ";
                        }

                    }
                    else
                    {
                        // A format n > 0 takes only row n, counted from 1; with fewer rows the
                        // result stays empty.
                        if (Int32.Parse(MergeToFormat) > myTable1.Rows.Count)
                            PreordData = "";

                        else
                        {
                            int CurrentRow = Int32.Parse(MergeToFormat) - 1;
                            int j;
                            for (j = 0; j < myTable1.Columns.Count; j++)
                            {
                                Result = myTable1.Rows[CurrentRow][j].ToString();
                                if (PreordData == "")
                                    PreordData = Result + ColumnsSplitChar[j].ToString();

                                else
                                    PreordData = PreordData + Result + ColumnsSplitChar[j].ToString();
                            }

                        }
                    }



                }

                // An empty result becomes "无" only when header slot 4 is "1".
                if (BmkNameAndSign[4] == "1" && PreordData == "")  //为空显示为无
                    PreordData = "无";

                return (PreordData);



            }
            else
                return (PreordData); ;
        }

    }
}
