/*
 * Saves uploaded files in a new folder named by the current tick count under
 * modules\gbxxgl\ZipFolder\DataImport and reports a relative path through the form context. A .zip
 * is saved and unpacked with CompressData into a subfolder named after the archive. .doc, .docx,
 * .lrm and .lrmx files are saved straight into the tick folder. Helper methods turn .doc/.docx and
 * .lrmx files into .lrm text written in code page 936 and delete the sources.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.OleDb;
using System.Text;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Data.DataMoveObbevik;
using SolraDex.GBXXGL.Web;

namespace SolraDex.GBDataMove.Web.ImportData
{
    class UploadFileAction : ezWeb.Controller.Action
    {        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only the values rmbeditor and rmbword make LoadFile build a path; any other value
            // leaves it empty, so success is false even when the files were saved.
            string optype = request.Form["hidOptType"];
            string message = "success";
            //操作结果
            bool tag = false;
            string path = "";
            string mess = "";
            #region 文件上传，解压缩
            path = LoadFile(request.Files, optype, ref mess);
            // LoadFile returns null on every failure and an empty string when no path was built;
            // both give tag false, with mess holding the reason if one was set.
            if (!string.IsNullOrEmpty(path)) tag = true;
            #endregion
            form.Ctx.Put("success", tag);
            form.Ctx.Put("filepath", path);
            form.Ctx.Put("message", mess);
            return mapping.FindForward("success");
        }
        
       
        /// <summary>
        /// 文件上传并解压
        /// </summary>
        /// <param name="files">文件对象</param>
        /// <param name="optype">文件类型：ZIP通用包、word转换、包含lrmx转换、文档工具lrm</param>
        /// <param name="mess">提示信息</param>
        /// <returns>
        /// 压缩包的上传路径,也即压缩包文件夹解压后列表的第一个文档,
        /// 以供后续操作文档的显示（doc）或者转换（lrm/lrmx）,
        /// 拼装之后的虚拟路径，装入结果集
        /// </returns>
        private  string LoadFile(HttpFileCollection files, string optype,ref string mess)
        {
            String path = ""; //文件虚拟路径(相对于upLoad目录)，拼装之后的虚拟路径，装入结果集
            string filePath = "noFile"; //文件物理路径,返回操作结果
            string appPath = ezWeb.Constant.AppPath; //web应用路径
            string UploadPath = appPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"; //上传文件目录   
            // Ticks counts 100-nanosecond intervals, so each request gets its own directory name,
            // DataImport\ followed by the tick number.
            string dateFileDirectory = DateTime.Now.Ticks.ToString(); //以当前时间为文件名的文件夹名称
            UploadPath += dateFileDirectory;  //上传路径
            string url = "\\" + dateFileDirectory; //文件虚拟路径
            bool isExists = true;
            if (files.Count > 0)
            {
                int count = files.Count;
                #region 循环上传
                // Each file overwrites filePath, url and path, so with several files only the last
                // one's path is returned, and one rejected file ends the whole call with null.
                for (int j = 0; j < count; j++)
                {
                    HttpPostedFile file = files[j];
                    string fileName = file.FileName;     //上传文件名
                    string[] serPath = new string[2];      //文件压缩所需的路径
                    string filetempPath = "";      //文件夹的路径
                    string urltemp = "";       //文件夹虚拟路径
                    string extension = System.IO.Path.GetExtension(fileName).ToLower();    //文件扩展名
                    if (extension.Equals(".zip"))
                    {
                        fileName = System.IO.Path.GetFileName(fileName);
                        // Example: an upload named data.zip gives fileName data and filePath
                        // DataImport\ + ticks + data.zip, with no separator between the tick
                        // number and the name.
                        fileName = fileName.Substring(0, fileName.LastIndexOf("."));
                        filePath = UploadPath + fileName + ".zip";    //文件物理路径
                        // Only the DataImport root, where the archive is written, is ensured here;
                        // the tick folder is not created in this branch.
                        if (!Directory.Exists(appPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
                        {
                            Directory.CreateDirectory(appPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
                        }
                        file.SaveAs(filePath);
                        //根据压缩包的名称创建文件目录
                        filetempPath = UploadPath + "\\" + fileName + "\\";
                        serPath[0] = filePath;
                        // serPath holds the archive to read and the folder to unpack into:
                        // DataImport\ + ticks + \data\ in the example above.
                        serPath[1] = UploadPath + "\\" + fileName + "\\";             
                        try
                        {
                            SolraDex.DataMove.Data.CompressData myzip = new SolraDex.DataMove.Data.CompressData();
                            myzip.UnZip(serPath);                       //文件进行物理解压缩                                 
                        }
                        catch (Exception e)
                        {
                            // An unpacking error ends the call with null and the exception text as
                            // the message; the saved archive stays on disk.
                            mess = e.Message;      //提示错误信息
                            isExists = false;
                            return null;
                        }
                        //构造'url'为压缩包解压后的文件夹，作为虚拟路径
                         url = dateFileDirectory +"/"+ fileName;
                    }
                    #region doc/lrm/lrmx对待
                    else if (extension.Equals(".doc") || extension.Equals(".lrm") || extension.Equals(".lrmx") || extension.Equals(".docx"))
                    {
                        fileName = System.IO.Path.GetFileName(fileName);
                        // Here the tick folder is the parent, so report.doc is saved as
                        // DataImport\ + ticks + \report.doc and the url is just the tick number.
                        filePath = UploadPath + "\\" + fileName;  //文件物理路径
                        filetempPath = UploadPath;
                        urltemp = dateFileDirectory;   //虚拟路径
                        serPath[0] = UploadPath;
                        serPath[1] = UploadPath;
                        if (!Directory.Exists(UploadPath))
                        {
                            Directory.CreateDirectory(UploadPath);
                        }
                        file.SaveAs(filePath);
                        url = urltemp;
                    }
                    #endregion
                    else
                    {
                        // Any other extension rejects the request at once, even if earlier files
                        // in the collection were already saved.
                        mess = "无有效文件";
                        return null;
                    }

                    bool checkResult = false;

                    if (optype == "rmbeditor")
                    {
                        checkResult = true;

                        if (!checkResult) mess = "无有效任免表编辑器文件";
                    }
                    else if (optype == "rmbword")
                    {
                        checkResult = true;

                        if (!checkResult) mess = "无有效任免表word文件";
                    }

                    if (checkResult)
                    {
                        //构造文件虚拟路径:按照文件夹中的第一个子文件夹
                        string[] Directoryfile = Directory.GetDirectories(filetempPath);
                        if (Directoryfile != null && Directoryfile.Length > 0)
                        {
                            // Example: a first subfolder ending in \data\people turns url
                            // ticks/data into ticks/data/people.
                            url += "/" + Directoryfile[0].Substring(Directoryfile[0].LastIndexOf("\\") + 1);
                        }
                        // HtmlEncode escapes characters such as & or < in folder names before the
                        // path goes into the context.
                        path = HttpUtility.HtmlEncode(url);
                    }



                }
                return path;
                #endregion
            }
            else
            {
                // Reached when the request carried no files at all.
                mess = "压缩文件包为空！";
                return null;
            }
        }

        /// <summary>
        /// 转换word文件
        /// </summary>
        /// <param name="fileProperty">文件夹路径</param>
        /// <returns>是否转换成功，不成功返回false</returns>
        private bool OperationWordFile(string fileProperty)
        {
            //文件名queue
            string[] file = Directory.GetFiles(fileProperty, "*.*", SearchOption.AllDirectories)
                .Where<string>(s => s.EndsWith(".doc") || s.EndsWith(".docx"))
                .ToArray();
            // The search covers all subfolders; if no .doc or .docx is found the method returns
            // false.
            if (file.Length > 0)
            {
                bool ok = true;
                for (int i = 0; i < file.Length; i++)
                {
                    // An empty extraction stops the loop and returns false; files converted before
                    // it stay converted and deleted.
                    string content = getAllText(file[i]);   //转换
                    //如果文件内容为空那么结束
                    if (string.IsNullOrEmpty(content))
                    {
                        ok = false;
                        break;
                    }
                    //转码（UFT-8 -> GB2312）与写入
                    StreamWriter sw = new StreamWriter(file[i].Replace(".docx", ".lrm").Replace(".doc", ".lrm"), false, Encoding.GetEncoding(936));
                    sw.Write(content);
                    sw.Close();
                    //删除源文件
                    File.Delete(file[i]);
                }
                return ok;
            }
            return false;
        }

        /// <summary>
        /// 转换lrmx文件
        /// </summary>
        /// <param name="fileProperty">文件夹路径</param>
        /// <returns>是否转换成功，不成功返回false</returns>
        private bool OperationLrmxFile(string fileProperty)
        {
            //文件名queue
            string[] file = Directory.GetFiles(fileProperty, "*.*", SearchOption.AllDirectories)
                .Where<string>(s => s.EndsWith(".lrmx") || s.EndsWith(".lrm"))
                .ToArray();
            // The search also matches .lrm files, which are skipped below, so the method returns
            // true whenever any .lrm or .lrmx exists, even if nothing was converted.
            if (file.Length > 0)
            {
                for (int i = 0; i < file.Length; i++)
                {
                    //排除lrm格式
                    if (System.IO.Path.GetExtension(file[i]) == ".lrm")
                        continue;
                    //解决文件只存在英文字符之时，File.Copy操作出错
                    string newfilePath = System.IO.Path.ChangeExtension(file[i], ".xml");
                    // File.Copy throws if an .xml of the same name already exists, and that
                    // exception leaves the method.
                    File.Copy(file[i], newfilePath);
                    string content = getXmlText(newfilePath);//转换

                    //转码（UFT-8 -> GB2312）与写入
                    StreamWriter sw = new StreamWriter(file[i].Replace(".lrmx", ".lrm"), false, Encoding.GetEncoding(936));
                    sw.Write(content);
                    sw.Close();

                    //删除源文件
                    File.Delete(file[i]);
                    File.Delete(newfilePath);
                }
                return true;
            }
            return false;
        }



        /// <summary>
        /// 读取Xml数据
        /// </summary>
        /// <param name="xmlPath">路径</param>
        private string getXmlText(string xmlPath)
        {
            XmlDocumentTable pXmlDocumentTable = new XmlDocumentTable();
            string content = pXmlDocumentTable.GetXmlData(xmlPath);
            //将字符串首尾多余的引号和“,”字符裁去
            string result = "\"" + content.Trim('"').Trim(',');
            return result;
        }

        private string getAllText(string wordPath)
        {
            byte[] fileBytes = wordConvertByte(wordPath);
            WordDocumentTable pWordDocumentTable = new WordDocumentTable();
            string content = pWordDocumentTable.ExtractTableData(fileBytes, wordPath);
            // Same trimming as getXmlText, but an empty extraction yields an empty string, which
            // OperationWordFile treats as failure.
            if (!string.IsNullOrEmpty(content))
                return "\"" + content.Trim('"').Trim(',');
            else return "";
        }


        //Word转换为Byte数组
        private byte[] wordConvertByte(string wordPath)
        {
            byte[] fileBytes = null;
            FileStream file = null;
            BinaryReader r = null;
            try
            {
                file = new FileStream(wordPath, FileMode.Open);
            }
            catch
            {

            }
            r = new BinaryReader(file);
            // The whole file is read into memory in one call; the cast to Int32 limits it to
            // lengths that fit in an int.
            fileBytes = r.ReadBytes((Int32)(file.Length));
            r.Close();
            file.Close();
            return fileBytes;
        }
    }
}
