/*
 * Exports the selected people as one .lrmx XML file each and streams the result back as a
 * download. The comma-separated a00 ids are looked up in a01, sorted by A0101, and the first name
 * plus the row count form the folder label and the download name. Each person is loaded with
 * Person.GetPersonFromDataBase, serialized with ObjectToXML, and saved under a timestamped folder
 * beside the web root. A single file is sent as is; several files are first zipped by
 * FileCompress. The response is flushed and closed before the success forward is returned.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Web;

using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.BAP.Util;




namespace SolraDex.GBXXGL.Web.Controller
{
    class ExportPerson30 : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string _guid = Guid.NewGuid().ToString();
            Person _person = new Person();
            string _nowDate, _nowDateTime, _a01IDs, _A00s, _fileName, _a0101;

            // The long date text depends on the server culture. The time parts are appended with
            // 时/分/秒 and no zero padding, so 9:05:07 becomes "9时5分7秒". This keeps folder names
            // distinct per second.
            _nowDate = System.DateTime.Now.Date.ToLongDateString();
            _nowDateTime = _nowDate + System.DateTime.Now.Hour + "时" + System.DateTime.Now.Minute + "分" + System.DateTime.Now.Second + "秒";
            // A missing A01_ids30 parameter becomes an empty string, and the whole export is then
            // skipped.
            _a01IDs = request["A01_ids30"] ?? "";
            _A00s = "";
            _fileName = "";
            _a0101 = "";

            if (_a01IDs != "")
            {
                // Each id is wrapped as a quoted SQL literal, with embedded quotes doubled first;
                // for example "x,y" becomes "'x','y'" for the IN list.
                _A00s = "'" + _a01IDs.Replace("'", "''").Replace(",", "','") + "'";

                //根据 A00 查询A0101
                string _sql = "select a00, A0101 from a01 where a00 in (" + _A00s + ") order by A0101 ";

                // Ordering by A0101 makes row 0 the alphabetically first name, which is the name
                // used in the label and the file name.
                System.Data.DataTable _a0101s = DataSource.ExecuteQuery(_sql);
                if (_a0101s.Rows.Count > 0)
                {
                    // For one row the label is 导出数据(Name); for three rows it is 导出数据(Name等3人). The
                    // middle-dot characters • and · are removed from the name in both cases.
                    int _row = _a0101s.Rows.Count;
                    //如果导出的的数据是1条，则不需打印（1人）字样
                    if (_row == 1)
                    {
                        _a0101 = "导出数据(" + _a0101s.Rows[0]["A0101"].ToString().Replace("•", "").Replace("·", "") + ")";
                        _fileName = _a0101s.Rows[0]["A0101"].ToString().Replace("•", "").Replace("·", "");
                    }
                    else
                    {
                        _a0101 = "导出数据(" + _a0101s.Rows[0]["A0101"].ToString().Replace("•", "").Replace("·", "") + "等" + _row + "人)";
                        _fileName = _a0101s.Rows[0]["A0101"].ToString().Replace("•", "").Replace("·", "") + "等" + _row + "人";
                    }
                    
                    //设计文件路径
                    //添加到指定目录下
                    string path = "TempFile\\ExportRMFile\\" + _nowDateTime + _a0101;
                    string WebRootPath = SolraDex.ezWeb.Constant.AppPath;

                    // One trailing separator is dropped so that LastIndexOfAny finds the separator
                    // before the last folder name rather than the final character. For example,
                    // "D:\site\web\" becomes "D:\site" and the export goes to
                    // D:\site\TempFile\ExportRMFile\....
                    if (WebRootPath.EndsWith("\\") || WebRootPath.EndsWith("/"))
                    {
                        WebRootPath = WebRootPath.Substring(0, WebRootPath.Length - 1);
                    }
                    WebRootPath = WebRootPath.Substring(0, WebRootPath.LastIndexOfAny(new char[] { '\\', '/' }));
                    String executablePath = System.IO.Path.Combine(WebRootPath, path);
                    if (!Directory.Exists(executablePath))
                    {
                        Directory.CreateDirectory(executablePath);
                    }
                    string A00 = "";
                    Person person = new Person();
                    int index = 0;
                    string filename = "";
                    // Collects the full path of every .lrmx written, and decides below between a
                    // zip and a single-file download.
                    ArrayList _arrayList = new ArrayList();//存放成功add到特定文件夹下的文件
                    for (int i = 0; i < _a0101s.Rows.Count; i++)
                    {
                        A00 = _a0101s.Rows[i]["a00"].ToString();
                        person = Person.GetPersonFromDataBase(A00);
                        string tempName = person.XingMing;
                        if (person.XingMing != "")
                        {
                            tempName = tempName.Replace("•", "").Replace("·", "");
                            // A name already used in this folder gets a numeric suffix; two people
                            // called Wang give Wang.lrmx, then Wang_1.lrmx. The counter is shared
                            // across the loop and is reset only when a name is free.
                            if (!File.Exists(executablePath + "\\" + tempName + ".lrmx"))
                            {
                                index = 0;
                                filename = "";
                            }
                            else
                            {
                                index += 1;
                                filename = "_" + index;
                            }
                            // Creating and closing the stream leaves an empty file at the target
                            // path, which XmlDocument.Save then overwrites.
                            FileStream fileStream = new FileStream(executablePath + "\\" + tempName + filename + ".lrmx", FileMode.Create);
                            fileStream.Close();
                        }
                        XmlDocument _xmlDoc = person.ObjectToXML();
                        String savePath = executablePath + "\\" + tempName + filename + ".lrmx";
                        _xmlDoc.Save(savePath);
                        _arrayList.Add(savePath);//未压缩文件路径

                    }

                    String filePath = "";
                    string _fName = "";

                    if (_arrayList.Count > 0)
                    {
                        // With more than one file, everything is compressed into one zip whose
                        // server name starts with a new GUID, so repeated exports do not collide.
                        if (_arrayList.Count > 1)
                        {
                            ZipUtil.ServerDir = System.IO.Path.Combine(WebRootPath, "TempFile\\ExportRMFile\\");
                            filePath = System.IO.Path.Combine(WebRootPath, "TempFile\\ExportRMFile\\" + _guid + _nowDate + _a0101 + ".zip");
                            SolraDex.Report.Web.Controller.WordReport.FileCompress _fileCompress = new SolraDex.Report.Web.Controller.WordReport.FileCompress();
                            _fileCompress.Compress(_arrayList, filePath);

                            // The client sees the readable label, such as "Name等3人.zip", rather
                            // than the GUID-based server name.
                            _fName = _fileName + ".zip";
                        }
                        else if (_arrayList.Count == 1)
                        {
                            // A single export is sent uncompressed under its own .lrmx file name.
                            filePath = _arrayList[0].ToString();
                            FileInfo _fileInfo = new FileInfo(filePath);
                            _fName = _fileInfo.Name;
                        }
                        //这里处理未识别（file）存储的文件的name， encode or replace
                        string _browserName = request.Browser.Browser;
                        // For every browser except Firefox, the UTF-8 bytes of the name are
                        // URL-encoded so the Chinese characters survive in the header. Firefox
                        // gets the raw name.
                        if (_browserName != "Firefox")
                        {
                            _fName = HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(_fName));
                        }
                        response.AddHeader("Content-Disposition", "attachment;filename=" + _fName);
                        response.ContentType = "application/octet-stream;charset=UTF-8";
                        // The file is written to the response, then Flush and Close end the
                        // request before the success forward is returned.
                        response.WriteFile(filePath);
                        response.Flush();
                        response.Close();
                    }
                }
            }
            return mapping.FindForward("success");
        }
    }
}
