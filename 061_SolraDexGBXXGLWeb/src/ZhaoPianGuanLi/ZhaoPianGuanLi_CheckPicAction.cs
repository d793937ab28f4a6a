/*
 * Checks and tidies cadre photo files against table A01 for the people covered by the current
 * user's rights, choosing the job by the "type" request value. Every request first blanks the
 * stored photo name (BJXA0106) of anyone whose file is missing. Types 2, 3 and 4 then call
 * ResetBJXA0106 to rename each existing photo to "{A00 in upper case}.jpg" before they build their
 * report or clean up the folder. All steps share one photo folder (Config.AppPath plus the
 * ZHAOPIAN_PATH setting) and one WriteMyLog file per request. The report goes to the view as
 * "dtError" and the last SQL text as "listSql". Any exception forwards to "error" with its
 * message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.IO;
using MySql.Data.MySqlClient;
using SolraDex.DBLog;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using Config = SolraDex.ezWeb.Constant;
namespace SolraDex.GBXXGL.Web.ZhaoPianGuanLi
{
    /// <summary>
    /// Action behind the photo check page; it keeps no state of its own between requests.
    /// </summary>
    public class ZhaoPianGuanLi_CheckPicAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Stays "success" unless the catch block runs.
            string fwResult = "success";
            //1：查询不存在照片的干部
            //2：规范照片名称
            //3：查询照片文件过大的干部
            //4：清理无效照片
            string type = request["type"] == null ? "" : request["type"];
            // The threshold is in KB and read as text here; it is parsed only in type 3.
            string picSize=request["picSize"]==null?"":request["picSize"];
            // An absent or empty value falls back to 200. A non-numeric value, or one above 32767,
            // makes Int16.Parse throw in type 3, so the request forwards to "error".
            picSize=picSize==""?"200":picSize;

            // The file name takes the long time string with its colons removed, so "14:05:09"
            // gives "140509". Two requests in the same second write to the same log name.
            WriteMyLog log = new WriteMyLog("照片清理日志"+DateTime.Now.ToLongTimeString().Replace(":","") + ".txt");
            // The text is spliced in as derived table b in the joins below. It must therefore be a
            // query that returns an A00 column.
            string userRight = UserRight.GetPersonRight();

            string sql = "";
            // For an unknown type this stays an empty table with no columns.
            DataTable dtError = new DataTable();

            try
            {
                //清空照片文件不存在的干部的照片名
                NormalizeBJXA0106(userRight,log);

                switch (type)
                {
                    // After the normalization above, an empty BJXA0106 covers both people with no
                    // name recorded and people whose file was missing.
                    case "1"://查询不存在照片的干部
                        sql = @"SELECT a.A00,A0101 AS personName,A02_A0215_All_MingCe AS Duty,'照片不存在,请设定照片' AS ErrorMessage
                                FROM dbo.A01 a
                                INNER JOIN ({0}) b ON a.A00 = b.A00
                                INNER JOIN dbo.A01_Function c ON b.A00 = c.A00
                                WHERE ISNULL(BJXA0106,'')=''
                                ORDER BY c.a01_order";
                        // Only the {0} placeholder is used here, and it receives the rights
                        // subquery.
                        sql = string.Format(sql, userRight);
                        dtError = DataSource.ExecuteQuery(sql);
                        break;
                    // Only people with a stored name are queried here; the size test is done on
                    // disk in the loop below.
                    case "3"://查询照片文件过大的干部
                        //遍历所有干部
                        if (ResetBJXA0106(userRight,log))
                        {
                            // {1} sits inside the message literal, so string.Format writes the
                            // threshold into ErrorMessage. For example, 200 gives "照片文件大于200KB".
                            sql = @"SELECT a.A00,A0101 AS personName,A02_A0215_All_MingCe AS Duty,'照片文件大于{1}KB' AS ErrorMessage,bjxa0106 as picName
                                    FROM dbo.A01 a
                                    INNER JOIN ({0}) b ON a.A00 = b.A00
                                    INNER JOIN dbo.A01_Function c ON b.A00 = c.A00
                                    WHERE ISNULL(BJXA0106,'')<>''
                                    ORDER BY c.a01_order";
                            // Both placeholders are filled: {0} with the rights subquery and {1}
                            // with the parsed threshold.
                            sql = string.Format(sql, userRight, Int16.Parse(picSize));
                            DataTable dtTemp = DataSource.ExecuteQuery(sql);

                            // Clone copies only the columns, giving dtError the same five columns:
                            // A00, personName, Duty, ErrorMessage and picName.
                            dtError = dtTemp.Clone();

                            // The names read here are already the renamed "{A00}.jpg" values,
                            // because ResetBJXA0106 updated A01 just before this query.
                            string picFolder = Config.AppPath + Config.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();

                            for (int i = 0; i < dtTemp.Rows.Count; i++)
                            {
                                //判断文件是否存在
                                string picPath = System.IO.Path.Combine(picFolder, dtTemp.Rows[i]["picName"].ToString());
                                // A row whose file is gone is skipped silently and never reported.
                                if (File.Exists(picPath))
                                {
                                    FileInfo file = new FileInfo(picPath);
                                    // Integer division truncates. With the limit at 200, a file of
                                    // 205,823 bytes gives 200 and is not reported, while 205,824
                                    // bytes gives 201 and is.
                                    long size = file.Length / 1024;
                                    if (size > Int16.Parse(picSize))
                                    {
                                        DataRow dr = dtError.NewRow();
                                        // The values must follow the cloned column order. picName
                                        // is filled with an empty string, so the report shows no
                                        // file name.
                                        dr.ItemArray = new object[]{
                                            dtTemp.Rows[i]["A00"].ToString(),dtTemp.Rows[i]["personName"].ToString()
                                            ,dtTemp.Rows[i]["Duty"].ToString(),dtTemp.Rows[i]["ErrorMessage"].ToString(),""                                            
                                        };
                                        dtError.Rows.Add(dr);
                                    }
                                }
                            }
                        }                        
                        break;

                    // Type 2 builds its message in SQL from the stored name and UPPER(A00), which
                    // gives the "old name / new name" text. The rights subquery is concatenated
                    // directly into the text rather than formatted in.
                    case "2"://规范照片名称
                        sql = @" SELECT a.A00,A0101 AS personName,A02_A0215_All_MingCe AS Duty,'照片命名已修正<br />原照片名称："+
                            @"'+a.BJXA0106 + '<br />修改为："+@"'+ '{'+UPPER(a.A00)+'}.jpg' AS ErrorMessage FROM dbo.A01 a"+
                            @" INNER JOIN ("+userRight+") b ON a.A00 = b.A00"+
                            @" INNER JOIN dbo.A01_Function c ON b.A00 = c.A00"+
                            @" WHERE ISNULL(BJXA0106,'')<>''"+
                            @" ORDER BY c.a01_order";
                        // This runs before ResetBJXA0106 on purpose. Swapping the order would make
                        // the "original name" column show the new name.
                        DataTable dtTemp4 = DataSource.ExecuteQuery(sql);

                        if (ResetBJXA0106(userRight,log))
                        {
                            // Every person with a non-empty name is listed, including those
                            // already named correctly. The list is shown only when the rename pass
                            // finished without an exception.
                            dtError = dtTemp4;
                        }
                        break;

                    // Type 4 moves every file in the photo folder that no A01 row refers to.
                    case "4"://清理无效照片
                        //遍历所有干部
                        if (ResetBJXA0106(userRight, log))
                        {
                            // This query has no rights join. Files referenced by anyone in A01,
                            // even people outside the user's scope, are therefore kept.
                            sql = @"SELECT a.A00,bjxa0106 as picName
                                    FROM dbo.A01 a
                                    INNER JOIN dbo.A01_Function b ON b.A00 = a.A00
                                    WHERE ISNULL(BJXA0106,'')<>''
                                    ORDER BY b.a01_order";
                            DataTable dtTemp = DataSource.ExecuteQuery(sql);

                            string picFolder1 = Config.AppPath + Config.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
                            string newFolder = System.IO.Path.Combine(picFolder1, "ClearPic");
                            // Each run gets its own subfolder under ClearPic, named by the current
                            // tick count, so files moved in different runs never overwrite each
                            // other.
                            string time = DateTime.Now.Ticks.ToString();
                            if (!Directory.Exists(newFolder))
                            { Directory.CreateDirectory(newFolder); }
                            // Only the path is set here; the subfolder is created inside the loop,
                            // and only if some file is actually moved.
                            newFolder = System.IO.Path.Combine(newFolder, time);

                            DirectoryInfo separateSummaryPicture = new DirectoryInfo(picFolder1);
                            // GetFiles lists the top level only, so files already moved into
                            // ClearPic are not scanned again.
                            FileInfo[] filescol = separateSummaryPicture.GetFiles();
                            foreach (FileInfo f in filescol)
                            {
                                string fileName = f.Name;
                                // The name is matched with a DataTable filter expression, with
                                // single quotes doubled inside the filter literal. By default the
                                // match ignores case, because DataTable.CaseSensitive is false.
                                // The two fixed names in this condition are always kept.
                                if (dtTemp.Select("picName='" + fileName.Replace("'", "''") + "'").Length == 0
                                    && fileName != "{00000000-0000-0000-0000-000000000000}.jpg"
                                    && fileName != "{00000000-0000-0000-0000-000000000001}.jpg")
                                {
                                    if (!Directory.Exists(newFolder))
                                    { Directory.CreateDirectory(newFolder); }
                                    // The file is copied with overwrite and then deleted, which
                                    // amounts to a move. If the copy throws, the delete is never
                                    // reached and the exception ends the request.
                                    f.CopyTo(System.IO.Path.Combine(newFolder, fileName), true);
                                    log.WriteLoge("将照片" + fileName + "挪至ClearPic文件夹中；");
                                    f.Delete();
                                    log.WriteLoge("将照片" + fileName + "删除；");
                                }
                            }

                        }                        
                        break;
                }
                // This holds whichever SQL text was built last: the query of the chosen type, or
                // an empty string for an unknown type.
                form.Ctx.Put("listSql", sql);
                form.Ctx.Put("dtError", dtError);
                return mapping.FindForward(fwResult);
            }
            catch (Exception e)
            {
                // Also reached from NormalizeBJXA0106, which has no handler of its own.
                fwResult = "error";
                form.Ctx.Put("error", e.Message);
                return mapping.FindForward(fwResult);
            }
        }

        /// <summary>
        /// 检查A01表中的BJXA0106是否存在对应的文件，如果不存在则置空
        /// </summary>
        /// <param name="userRight"></param>
        /// <param name="log"></param>
        private void NormalizeBJXA0106(string userRight, WriteMyLog log)
        {
            // This method has no try block, so a query or update failure propagates to Execute and
            // the request forwards to "error" before the switch runs.
            log.WriteLoge("NormalizeBJXA0106方法开始:");
            string sql = "";
            //遍历所有干部
            sql = @"SELECT a.A00,isnull(bjxa0106,'') as picName FROM dbo.A01 a
                    INNER JOIN ({0}) b ON a.A00 = b.A00
                    INNER JOIN dbo.A01_Function c ON b.A00 = c.A00
                    ORDER BY c.a01_order";
            sql = string.Format(sql, userRight);
            // This returns every person within the rights, including those with an empty name;
            // those rows are skipped below.
            DataTable dtTemp = DataSource.ExecuteQuery(sql);
            for (int i = 0, j = dtTemp.Rows.Count; i < j; i++)
            {
                string strA00 = dtTemp.Rows[i]["A00"].ToString();
                string strPicName = dtTemp.Rows[i]["picName"].ToString();
                if (strPicName != "")
                {
                    // The folder path is rebuilt for each row, and the same variable then holds
                    // the full path of the file.
                    string picFolder = Config.AppPath + Config.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
                    picFolder = System.IO.Path.Combine(picFolder, strPicName);
                    if (!File.Exists(picFolder))
                    {
                        // Only the stored name is cleared. Nothing on disk is touched, and a later
                        // type 1 request will list this person.
                        sql = "update A01 set BJXA0106='' where A00='{0}'";
                        sql = string.Format(sql,strA00);
                        DataSource.ExecuteNonQuery(sql);
                        log.WriteLoge("清空" + strA00+ "的BJXA0106;");
                    }
                }
            }
            log.WriteLoge("NormalizeBJXA0106方法结束");
            log.WriteLoge(@"------------------------------------------------------");
        }

        /// <summary>
        /// 规范干部照片名称
        /// </summary>
        /// <param name="userRight"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        private bool ResetBJXA0106(string userRight,WriteMyLog log)
        {
            // An exception stops the loop partway through and leaves the renames already done in
            // place. It is logged, and false tells the caller to skip its report.
            try
            {
                log.WriteLoge("ResetBJXA0106方法开始:");
                string sql = "";
                //遍历所有干部
                sql = @"SELECT a.A00,isnull(BJXA0106,'') as picName 
                                FROM dbo.A01 a
                                INNER JOIN ({0}) b ON a.A00 = b.A00
                                INNER JOIN dbo.A01_Function c ON b.A00 = c.A00
                                WHERE ISNULL(BJXA0106,'')<>''
                                ORDER BY c.a01_order";
                sql = string.Format(sql, userRight);
                // Only rows with a non-empty name are read, so people without a photo are never
                // renamed.
                DataTable dtTemp = DataSource.ExecuteQuery(sql);
                string picFolder = Config.AppPath + Config.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
                for (int i = 0, j = dtTemp.Rows.Count; i < j; i++)
                {
                    string strA00 = dtTemp.Rows[i]["A00"].ToString();
                    string strPicName = dtTemp.Rows[i]["picName"].ToString();
                    
                    // For A00 "ab12" stored as "x.jpg", the source is folder\x.jpg and the target
                    // is folder\{AB12}.jpg.
                    string picFolderOrigin = System.IO.Path.Combine(picFolder, strPicName);
                    string picFolderExpec = System.IO.Path.Combine(picFolder, @"{" + strA00.ToUpper() + @"}.jpg");
                    // A row whose file does not exist is left unchanged in both the database and
                    // on disk.
                    if (File.Exists(picFolderOrigin))
                    {
                        // The name comparison ignores case. If the stored name differs from the
                        // target and a file with the target name already exists, that file is
                        // moved aside to "{A00}_1.jpg" so the move below has a free name. If "_1"
                        // is also taken, File.Move throws and the method returns false.
                        if ( strPicName.ToUpper() != "{" + strA00.ToUpper() + @"}.JPG" && File.Exists(picFolderExpec))
                        {
                            File.Move(picFolderExpec, System.IO.Path.Combine(picFolder, @"{" + strA00.ToUpper() + @"}_1.jpg"));
                        }
                        // This also runs for files already named "{A00}.jpg" in some casing, so
                        // each existing photo ends up under the upper-case name.
                        File.Move(picFolderOrigin, picFolderExpec);
                        log.WriteLoge("修改" + strA00 + "的照片文件名为{" + strA00.ToUpper() + @"}.jpg");

                        // UPPER(A00) in SQL produces the same value that the log line builds with
                        // ToUpper in C#.
                        sql = "update A01 set BJXA0106 = '{'+UPPER(A00)+'}.jpg' where A00='" + strA00 + "'";
                        DataSource.ExecuteNonQuery(sql);
                        log.WriteLoge("修改" + strA00 + "的BJXA0106为{" + strA00.ToUpper() + @"}.jpg");
                    }                    
                }

                log.WriteLoge("ResetBJXA0106方法结束");
                log.WriteLoge(@"------------------------------------------------------");
                return true;
            }
            catch (Exception e)
            {
                log.WriteLoge("ResetBJXA0106方法执行失败，" + e.Message);
                return false;
            }
        }
    }
}
