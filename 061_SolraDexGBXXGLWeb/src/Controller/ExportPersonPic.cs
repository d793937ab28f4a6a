/*
 * Copies the stored photos of the selected people into a timestamped folder beside the web root,
 * zips that folder and streams the zip as a download. NamedOption picks which of three computed
 * columns names each copied photo. Duplicate display names are numbered through a Hashtable. Any
 * exception is caught, and its message is placed in the template context under "err".
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 导出照片
    /// </summary>
    public class ExportPersonPic : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // NamedOption is appended to "picName", so "1" names photos by {A00}.jpg, "2" by
            // name.jpg and "3" by name plus A00.
            string NamedOption = string.Empty;
            if (!string.IsNullOrEmpty(request["NamedOption"]))
            {
                NamedOption = request["NamedOption"].ToString();//1-a00 2-name
            }

            string A00s = string.Empty;
            if (!string.IsNullOrEmpty(request["A00s"]))
            {
                A00s = request["A00s"].ToString();
            }

            string forward = "success";
            string _guid = Guid.NewGuid().ToString();
            string nowDay = DateTime.Now.Date.ToLongDateString();
            string nowDate = nowDay +
             DateTime.Now.Hour + "时" + DateTime.Now.Minute + "分" + DateTime.Now.Second + "秒";

            //照片存放文件夹
            string pictureFilePath = string.Concat(SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"]);
            string appPath = SolraDex.ezWeb.Constant.AppPath;
            // Slashes are stripped from the configured photo folder before it is combined with the
            // application path.
            string sourcePath = Path.Combine(appPath, pictureFilePath.Replace("/", ""));

            //导出文件的文件夹
            string targetRootPath = appPath;
            if (appPath.EndsWith("\\") || appPath.EndsWith("/"))
            {
                targetRootPath = appPath.Substring(0, appPath.Length - 1);
            }
            // Drops one trailing separator, then cuts back to the parent folder of the application
            // path and ends it with a backslash. "D:\site\web\" becomes "D:\site\".
            targetRootPath = targetRootPath.Substring(0, targetRootPath.LastIndexOfAny(new char[] { '\\', '/' })) + "\\";

            string savePicName = string.Empty;
            try
            {
                if (A00s != "")
                {
                    // The ids become quoted SQL literals; the outer quotes are added inside the
                    // query text.
                    A00s = A00s.Replace("'", "''").Replace(",", "','");

                    // BJXA0106 holds the stored photo file name. The three picName columns are the
                    // candidate export names, built in SQL from A00 and A0101.
                    string _sql = @" SELECT A00,A0101,BJXA0106, 
                                            '{'+CONVERT(NVARCHAR(36),A00)+'}.jpg' AS picName1,
                                            A0101+'.jpg' AS picName2,
                                            A0101+CONVERT(NVARCHAR(36),A00)+'.jpg' AS picName3
                                            FROM dbo.A01 WHERE A00 IN ('" + A00s + "')";

                    DataTable dt = DataSource.ExecuteQuery(_sql);

                    // The label uses the first row's name; with several rows it reads
                    // 导出人员照片（Name等共N人）.
                    if (dt.Rows.Count == 1)
                    {
                        savePicName = "导出人员照片（" + dt.Rows[0]["A0101"].ToString() + ")";
                    }
                    else
                    {
                        savePicName = "导出人员照片（" + dt.Rows[0]["A0101"].ToString() + "等共" + dt.Rows.Count + "人）";
                    }

                    string targetFilePath = targetRootPath + "TempFile\\ExportPicFile\\" + nowDate + savePicName;
                    if (!Directory.Exists(targetFilePath))
                    {
                        Directory.CreateDirectory(targetFilePath);
                    }

                    // Counts repeated A0101 values when photos are named by person name.
                    Hashtable _ht = new Hashtable();//存储照片名字出现的次数
                    //摘录照片
                    for (int i = 0, l = dt.Rows.Count; i < l; i++)
                    {
                        string picName1 = dt.Rows[i]["BJXA0106"].ToString();
                        string picName2 = dt.Rows[i]["picName" + NamedOption].ToString();

                        
                        // Only people whose stored photo file exists are copied; the others are
                        // skipped silently.
                        if (File.Exists(Path.Combine(sourcePath, picName1)))
                        {
                            if (NamedOption == "2")
                            {
                                // The first occurrence of a name is stored with count 0 and keeps
                                // Name.jpg. A second "Li" raises the count to 1 and rewrites that
                                // row's picName2 to Li1.jpg.
                                string _tempPicName = dt.Rows[i]["A0101"].ToString();
                                if (_ht.ContainsKey(_tempPicName))
                                {
                                    _ht[_tempPicName] = int.Parse(_ht[_tempPicName].ToString()) + 1;
                                    dt.Rows[i]["picName" + NamedOption] = _tempPicName + _ht[_tempPicName] + ".jpg";
                                }
                                else
                                {
                                    _ht.Add(_tempPicName, 0);
                                }
                            }

                            // If the original name is already taken in the target folder, the
                            // rewritten row value is used, which is how the second "Li" ends up as
                            // Li1.jpg.
                            if (File.Exists(Path.Combine(targetFilePath, picName2)))
                            {
                                picName2 = dt.Rows[i]["picName" + NamedOption].ToString();
                            }
                            FileInfo source = new FileInfo(Path.Combine(sourcePath, picName1));
                            // Copying with overwrite set replaces any file of the same name.
                            source.CopyTo(Path.Combine(targetFilePath, picName2), true);
                        }
                    }

                    //压缩文件夹，导出成附件到客户端.
                    ZipUtil.ServerDir = Path.Combine(targetRootPath, "TempFile\\ExportPicFile\\");
                    // The zip name on the server is prefixed with a new GUID, while the client
                    // always receives a file named 导出人员照片.zip.
                    string _finalZipPath = Path.Combine(targetRootPath, "TempFile\\ExportPicFile\\" + _guid + nowDay + savePicName + ".zip");
                    ZipUtil.ZipFolder(targetFilePath, _finalZipPath);

                    string _fName = HttpUtility.UrlEncode("导出人员照片");
                    response.AddHeader("Content-Disposition", "attachment;filename=" + _fName + ".zip");
                    response.ContentType = "application/octet-stream";
                    response.WriteFile(_finalZipPath);
                    response.Flush();
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // The error message is handed to the view; the same success forward is returned
                // either way.
                form.Ctx.Put("err", ex.Message);
            }

            return mapping.FindForward(forward);


        }
    }
}
