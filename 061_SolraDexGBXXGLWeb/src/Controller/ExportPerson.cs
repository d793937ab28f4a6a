/*
 * Builds a zip download for the selected people, containing one BMP photo saved as .pic and one
 * one-line .lrm text file per person. Execute turns the comma-separated A01_ids into a quoted IN
 * list and reads names and photo file names from a01 to name the work folder. It then runs one
 * large query for the record fields and, per person, a second query on A36 for family members.
 * Photos are copied from the configured ZHAOPIAN_PATH into a folder under TempFile\ExportRMFile
 * beside the application folder. ZipUtil compresses that folder, and the response streams the zip
 * and closes.
 */
using System;
using System.Text;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.GBXXGL.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
using System.IO;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 导出人员
    /// </summary>
    internal class ExportPerson : SolraDex.ezWeb.Controller.Action
    {
        #region 方法

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param> 
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //方法参数设置   
            string A01_ids = request["A01_ids"] ?? "";//要导出的ID集合
            // With no selection, a plain text message is written and nothing is created on disk.
            if (A01_ids == "")
            {
                //未选择人员
                response.Write("未选择要导出的人员");
                response.Flush();
                return mapping.FindForward("success");
            }


            //临时文件夹名称
            string guid = Guid.NewGuid().ToString();

            //当前时间串
            DateTime currentDate = DateTime.Now;
            // dateTimeStr is today's long date plus the current hour, minute and second with 时/分/秒
            // suffixes. ToLongDateString follows the server culture.
            currentDate = currentDate.Date;
            string dateTimeStr = currentDate.ToLongDateString() + DateTime.Now.Hour + "时"
                                + DateTime.Now.Minute + "分" + DateTime.Now.Second + "秒";

            //照片路径
            string zhaopianStr = ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"] + "";
            //TRIM操作，去除起始斜杠
            if (zhaopianStr.IndexOf("/") == 0)
            {
                // A leading '/' or '\' is removed so that Path.Combine below keeps the photo
                // folder under AppPath; a rooted second argument would replace AppPath.
                zhaopianStr = zhaopianStr.Substring(1, zhaopianStr.Length - 1);
            }
            if (zhaopianStr.IndexOf("\\") == 0)
            {
                zhaopianStr = zhaopianStr.Substring(1, zhaopianStr.Length - 1);
            }


            #region 获取rmb数据

            string xlsql = "";
            string a0000s = "";
            string sql = "";
            DataTable XLResult = null;
            string currentName = "";
            // Always true here, because empty input returned earlier.
            if (A01_ids != "") //导出所选人员
            {
                string[] arr_a01 = A01_ids.Split(new char[] { ',' });

                foreach (string item in arr_a01)
                {
                    // Each ID has its quotes doubled and is wrapped in quotes, and the trailing
                    // comma is removed afterwards. Example: 'a,b' gives 'a','b'.
                    a0000s = a0000s + "'" + item.Replace("'", "''") + "',";
                }
                a0000s = a0000s.Substring(0, a0000s.Length - 1);
                xlsql = "select A0101, BJXA0106 from a01 where a00 in (" + a0000s + ")";
                XLResult = DataSource.ExecuteQuery(xlsql);
                
                //生成压缩包名称！
                for (int i = 0; i < XLResult.Rows.Count; i++)
                {
                    int xlsum = XLResult.Rows.Count;
                    
                    if (xlsum == 1)
                    {
                        currentName = "导出数据(" + XLResult.Rows[i]["A0101"].ToString() + ")";
                    }
                    else
                    {
                        currentName = "导出数据(" + XLResult.Rows[i]["A0101"].ToString() + "等" + xlsum + "人)";
                    }
                }
               
            }//end if

            
            // parh and currentPath are identical, so WebfilePath and ClientfilePath resolve to one
            // folder. Photos and .lrm files therefore land together in the folder that is zipped.
            string parh = "TempFile\\ExportRMFile\\" + dateTimeStr + currentName;
            string currentPath = "TempFile\\ExportRMFile\\" + dateTimeStr + currentName;
            string appPath = ezWeb.Constant.AppPath;

            //去除后一个\
            if (appPath.EndsWith("\\") || appPath.EndsWith("/"))
            {
                appPath = appPath.Substring(0, appPath.Length - 1);
            }

            // After a trailing separator is trimmed, everything from the last separator onward is
            // cut, giving the parent of AppPath. Example: C:\site\web\ becomes C:\site, so the
            // temp folder sits beside the application folder. Photos are still read under AppPath
            // itself.
            appPath = appPath.Substring(0, appPath.LastIndexOfAny(new char[] { '\\', '/' }));


            string appFilePath = System.IO.Path.Combine(ezWeb.Constant.AppPath, zhaopianStr.Replace("/", "\\"));
            string WebfilePath = System.IO.Path.Combine(appPath, parh);
            string ClientfilePath = System.IO.Path.Combine(appPath, currentPath);

            //如果不存在则创建
            if (!Directory.Exists(WebfilePath))
            {
                Directory.CreateDirectory(WebfilePath);
            }
            if (!Directory.Exists(ClientfilePath))
            {
                Directory.CreateDirectory(ClientfilePath);
            }



            //------PhotoPages Gets Start---
            string where = "";//条件

            string arySqlStr = "";//查询家庭成员的变量

            if (A01_ids != "")
            {
                where = "  a01.a00 in (" + a0000s + ")  ";
                

                #region 获取最终查询SQL

                // Returns one row per person with display texts joined from code tables. Line
                // breaks in the four education fields become '#', dates use style 112 (yyyymmdd),
                // and an empty a14_a14z2_a14z3 becomes 无. rmly is always empty. For four listed
                // place-code prefixes DmAbr2 is used; otherwise dmabr1 plus the BJX…C text is
                // used. The inner join to a02 drops people without an a02 row, and distinct
                // removes identical rows the join repeats.
                sql = sql + "select distinct a01.a00 as a00, a01.a0101 as A0101 , a01_a0104_gb22611.dmcpt as sex,CONVERT(NVARCHAR(8),a01.a0107,112) as a0107 , a01_a0117_gb3304.dmcpt as a0117,  CASE WHEN LEFT(A0114B,3) IN ('110','120','500','310') then ZB01_A0114B.DmAbr2 else isnull(ZB01_A0114B.dmabr1,'') +isnull(A01.BJXA0114C,'') end as a0111b , CASE WHEN LEFT(A0111B,3) IN ('110','120','500','310') then ZB01_A0111B.DmAbr2 else isnull(ZB01_A0111B.dmabr1,'') +isnull(A01.BJXA0111C,'') end as bjxa0111c,a01_function.A01_A0144 as a01_a0144 , CASE A0127 WHEN '7' THEN A0128 ELSE GB22613.DmCpt END as A0127, a01_function.a06_a0601 as a06_a0601 ,A0187A  as A0187A, REPLACE(a01_function.BJJA08_BJJA0814_BJJA0830_QRZ,CHAR(13)+CHAR(10),'#') AS qrzxlxw, REPLACE(a01_function.BJJA08_BJJA0806_BJJA0809_QRZ,CHAR(13)+CHAR(10),'#') AS qrzbyyx, REPLACE(a01_function.BJJA08_BJJA0814_BJJA0830_ZZ,CHAR(13)+CHAR(10),'#') AS zzxlxw,  REPLACE(a01_function.BJJA08_BJJA0806_BJJA0809_ZZ,CHAR(13)+CHAR(10),'#') AS zzbyyx, a01_function.A02_A0215_All_MingCe  as a02_a0215_all,CONVERT(NVARCHAR(8),a0134,112) as a0134,CONVERT(NVARCHAR(8),GETDATE(),112) as date,  a01_function.a01_order as [排序],  case bjqe0547 when '1' then ZB08.Dmcpt  end as nr,case bjqe0547 when '0' then ZB08.Dmcpt  end as nm,dbo.a17_jianli(a01.a00) AS GetPersonBaseInf, dbo.a15_rmb(a01.a00) as rmb ,  case isnull(A01_Function.A14_A14Z2_A14Z3,'') when '' then '无' else A01_Function.A14_A14Z2_A14Z3 end  as a14_a14z2_a14z3, '' as rmly   from a01   left outer join zb01 as ZB01_A0111B on a01.a0111b=ZB01_A0111B.dmcod  left outer join zb01 as ZB01_A0114B on a01.a0114b=ZB01_A0114B.dmcod  left outer join gb3304 a01_a0117_gb3304 on a01.a0117 = a01_a0117_gb3304.dmcod   left outer join gb22611 a01_a0104_gb22611 on a01.a0104 = a01_a0104_gb22611.dmcod  left join a01_function on a01.a00=a01_function.a00   left outer join GB22613 on gb22613.Dmcod=a01.A0127  left outer join bjqe05 on bjqe05.a00=a01.a00  left outer join ZB08 on ZB08.Dmcod=bjqe05.BJQE0511  left outer join bjzb12 on bjzb12.Dmcod=bjqe05.bjqe0524  left outer join bjzb16 on bjzb16.Dmcod=bjqe05.bjqe0527  inner join a02 on a02.a00=a01.a00 where  " + where;




                #endregion

            }
            // result drives the .lrm files and XLResult drives the photos, so a person dropped by
            // the a02 join still gets a photo but no .lrm file.
            DataTable result = DataSource.ExecuteQuery(sql);

            #endregion

            #region  单人照片保存
            //保存照片
            string ppath = "";
            string pppath = "";
            for (int xx = 0; xx < XLResult.Rows.Count; xx++)
            {
                string c = XLResult.Rows[xx]["A0101"].ToString();
                ppath = System.IO.Path.Combine(WebfilePath, XLResult.Rows[xx]["BJXA0106"].ToString());
                pppath = System.IO.Path.Combine(appFilePath + "\\", XLResult.Rows[xx]["BJXA0106"].ToString());
                // Photos are found by their BJXA0106 file name under appFilePath. A found file is
                // copied into the work folder, loaded, saved as BMP under '<name>.pic', and then
                // the copy is deleted. A person without a photo file is skipped.
                if (System.IO.File.Exists(System.IO.Path.Combine(appFilePath + "\\", XLResult.Rows[xx]["BJXA0106"].ToString())))
                {
                    File.Copy(pppath, ppath);
                    System.Drawing.Bitmap thisP = new System.Drawing.Bitmap(ppath);
                    thisP.Save(WebfilePath + "\\" + c + ".pic", System.Drawing.Imaging.ImageFormat.Bmp);
                    // Disposing the Bitmap first releases its lock on the copied file, which
                    // File.Delete needs.
                    thisP.Dispose();
                    File.Delete(ppath);
                }
            }
            #endregion

            #region 生成中组部文件
            //-------中组部文件输出------

            FileStream fs = null;
            StreamWriter sw = null;
            if (result.Rows.Count > 0)
            {
                foreach (DataRow Dr in result.Rows)
                {

                    if (!System.IO.File.Exists(ClientfilePath + "\\" + Dr["A0101"] + ".lrm"))
                    {
                        //如果此文件不存在则创建
                        System.IO.FileStream f = new System.IO.FileStream(ClientfilePath + "\\" + Dr["A0101"] + ".lrm", FileMode.Create);
                        f.Close();
                    }

                    // The file is named by the person's name. FileMode.Create truncates, so if two
                    // selected people share a name, the later one's line replaces the earlier one.
                    fs = new System.IO.FileStream(ClientfilePath + "\\" + Dr["A0101"] + ".lrm", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
                    // Encoding.Default writes with the system ANSI code page.
                    sw = new StreamWriter(fs, System.Text.Encoding.Default);

                    //拼SQL获取多条数据
                    arySqlStr = @"SELECT GB4761_A3604B.DmCpt AS A3604B,A3601,CONVERT(NVARCHAR(8),a3607,112) AS A3607,GB4762_A3627.DmCpt AS A3627,A3611 FROM dbo.A36 
                                    Left Outer Join GB4761 as GB4761_A3604B on GB4761_A3604B.Dmcod=A36.A3604B
                                    Left Outer Join GB4762 as GB4762_A3627 on GB4762_A3627.Dmcod=A36.A3627
                                    WHERE A00 = '{0}' AND (BJXA3605 = 1 OR BJXA3605 IS NULL)
                                    ORDER BY GB4761_A3604B.inpfrq Asc,A36.A3607 ASC";
                    // Only family rows with BJXA3605 = 1 or NULL are read, ordered by relation
                    // order and then by birth date.
                    arySqlStr = string.Format(arySqlStr, Dr["a00"].ToString().Replace("'", "''"));

                    DataTable dsresult = DataSource.ExecuteQuery(arySqlStr);//包含A36家庭成员的信息

                    // A '#' is appended to each education text. In the line, the full-time and
                    // part-time parts are joined as qrz…#@zz…#.
                    string qrzxlxw_a = Dr["qrzxlxw"].ToString() + "#";
                    string qrzbyyx_a = Dr["qrzbyyx"].ToString() + "#";
                    string zzxlxw_a = Dr["zzxlxw"].ToString() + "#";
                    string zzbyyx_a = Dr["zzbyyx"].ToString() + "#";
                    //家庭成员 12个
                    string jt_cengci_a = "";
                    string jt_xingming_a = "";
                    string jt_zzmm_a = "";
                    string jt_csrq_a = "";
                    string jt_gzdw_a = "";
                    for (int j = 0; j < dsresult.Rows.Count; j++)
                    {
                        //dsresult.Rows[j]["A3601"]姓名；dsresult.Rows[j]["A3604B"]称谓；dsresult.Rows[j]["A3611"]工作；dsresult.Rows[j]["A3607"]出生年；dsresult.Rows[j]["A3627"]政治面貌；
                        if (jt_cengci_a == "") jt_cengci_a = dsresult.Rows[j]["A3601"].ToString(); else jt_cengci_a = jt_cengci_a + "@" + dsresult.Rows[j]["A3601"].ToString();
                        if (jt_xingming_a == "") jt_xingming_a = dsresult.Rows[j]["A3604B"].ToString(); else jt_xingming_a = jt_xingming_a + "@" + dsresult.Rows[j]["A3604B"].ToString();
                        if (jt_zzmm_a == "") jt_zzmm_a = dsresult.Rows[j]["A3611"].ToString(); else jt_zzmm_a = jt_zzmm_a + "@" + dsresult.Rows[j]["A3611"].ToString();
                        if (jt_csrq_a == "") jt_csrq_a = dsresult.Rows[j]["A3607"].ToString(); else jt_csrq_a = jt_csrq_a + "@" + dsresult.Rows[j]["A3607"].ToString();
                        if (jt_gzdw_a == "") jt_gzdw_a = dsresult.Rows[j]["A3627"].ToString(); else jt_gzdw_a = jt_gzdw_a + "@" + dsresult.Rows[j]["A3627"].ToString();

                    }
                    // Pads every family column with result_a + 1 '@' signs. Example: 3 members
                    // give 10 signs, so 'a@b@c' becomes 'a@b@c@@@@@@@@@@'. Twelve members give one
                    // sign, and more than twelve give none.
                    int result_a = 12 - dsresult.Rows.Count;
                    string dw = "";
                    for (int xxx = 0; xxx < result_a + 1; xxx++)
                    {
                        if (dw == "") dw = "@"; else dw = dw + "@";
                    }
                    jt_cengci_a = jt_cengci_a + dw;
                    jt_xingming_a = jt_xingming_a + dw;
                    jt_zzmm_a = jt_zzmm_a + dw;
                    jt_csrq_a = jt_csrq_a + dw;
                    jt_gzdw_a = jt_gzdw_a + dw;



                    // Writes one line of double-quoted, comma-separated fields in a fixed position
                    // order. Several positions are empty strings, and Dr["date"] fills two of
                    // them.
                    string line = "\"" + Dr["A0101"] + "\",\"" + Dr["sex"] + "\",\"" + Dr["a0107"] + "\",\"" +
                                    Dr["a0117"] + "\",\"" + Dr["bjxa0111c"] + "\",\"" + Dr["a01_a0144"] + "\",\"" +
                                    Dr["A0127"] + "\",\"" + Dr["a0111b"] + "\",\"" + Dr["a0134"] + "\",\"" + qrzxlxw_a + "@" + zzxlxw_a +
                                    "\",\"" + qrzbyyx_a + "@" + zzbyyx_a + "\",\"" + Dr["a06_a0601"] + "\",\"" + "" + "\",\"" + "" + "\",\"" + "" + "\",\"" + "" +
                                    "\",\"" + Dr["A0187A"] + "\",\"" + Dr["GetPersonBaseInf"] + "\",\"" + Dr["a14_a14z2_a14z3"] + "\",\"" + Dr["rmb"] + "\",\"" + jt_xingming_a +
                                    "\",\"" + jt_cengci_a + "\",\"" + jt_csrq_a + "\",\"" + jt_gzdw_a + "\",\"" + jt_zzmm_a + "\",\"" + Dr["a02_a0215_all"] + "\",\"" +
                                    "" + "\",\"" + "" + "\",\"" + Dr["rmly"] + "\",\"" + "" + "\",\"" + Dr["date"] + "\",\"" + "" + "\",\"" + Dr["date"] + "\"";



                    //保存此行
                    sw.WriteLine(line);

                    // Each person's writer and stream are closed inside the loop, so every file is
                    // complete before zipping.
                    sw.Close();
                    fs.Dispose();
                    fs.Close();

                }//结束foreach
            }//结束if（是否有数据）


            #endregion

            #region 下载压缩包方法

            // ServerDir is set on the static ZipUtil before ZipFolder runs. The zip is written in
            // ExportRMFile itself, outside the zipped work folder, and its name combines guid,
            // date and currentName.
            ZipUtil.ServerDir = System.IO.Path.Combine(appPath, "TempFile\\ExportRMFile\\");
            string strFilePath = System.IO.Path.Combine(appPath, "TempFile\\ExportRMFile\\" + guid + currentDate.ToLongDateString() + currentName + ".zip");


            //压缩文件
            ZipUtil.ZipFolder(WebfilePath, strFilePath);

            //输出页面带文件名
            String temp = System.Web.HttpUtility.UrlEncode("中组部任免表编辑器文件");
            response.AddHeader("Content-Disposition", "attachment;filename=" + temp + ".zip");
            response.ContentType = "application/octet-stream";
            response.WriteFile(strFilePath);
            response.Flush();
            // Flush and then Close send the whole file and end the response before the forward is
            // returned.
            response.Close();
            #endregion

            return mapping.FindForward("success");
        }

        #endregion
    }

}
