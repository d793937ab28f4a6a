/*
 * Accepts a single uploaded XML file and stores it in its own tick-named folder. It rewrites the
 * file so its first table carries a RecordID column, then renames the file after that table. The
 * folder name and the new file name are kept in the session for the following steps. Missing or
 * non-XML uploads change nothing and still lead to success.
 */
using System;
using System.Web.SessionState;
using System.Xml;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.IO;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Web;

namespace  SolraDex.GBDataMove.Web.ImportData
{
    class LoadFileAction2:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //定义文件名
            string fileFullName = "noFile";
            //判断是否有文件
            HttpFileCollection _files = request.Files;
            //构造取得临时文件的路径
            string _allPathOri = Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            string fileNameSession = DateTime.Now.Ticks.ToString();
            // fileFullName starts as the tick folder. Only a posted file whose extension is .xml,
            // in any letter case, is saved; anything else returns success untouched.
            fileFullName = _allPathOri + fileNameSession;
            //判断是否有文件在上传
            if (_files.Count > 0 && Path.GetExtension(_files[0].FileName).ToLower() == ".xml")
            {
                //获取得到一个被上传的文件信息
                HttpPostedFile _onePostedFile = _files[0];
                //取得传入时的文件名：固定下来
                string _fileOriginName = _onePostedFile.FileName;
                _fileOriginName = _fileOriginName.Substring(_fileOriginName.LastIndexOf(@"\") + 1);
                _fileOriginName = Path.GetFileName(_fileOriginName);
                // Unlike the zip upload, the file goes into a subfolder: ticks 638000 and
                // people.xml give ...\DataImport\638000\people.xml.
                fileFullName = fileFullName + @"\" + _fileOriginName;
                //保存在临时文件夹下
                if (!Directory.Exists(Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\" + fileNameSession))
                    Directory.CreateDirectory(Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\" + fileNameSession);
                _onePostedFile.SaveAs(fileFullName);
                string Name = ReNameFile(fileFullName);
                // Only the tick folder is stored here. PersonMatchingAction appends A01_Agent.xml
                // to it, so it finds this upload only when the first table is named A01_Agent.
                HttpContext.Current.Session["FilePathname"] = fileNameSession;  //解决机构人员IE11下两个同名文件无法区分
                HttpContext.Current.Session["FileName"] = Name;  //解决机构人员IE下的兼容问题
                //将实例化的对象传递到页面上
                form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(fileNameSession));
          
            }
            return mapping.FindForward("success");
        }
        private string ReNameFile(string filepath)
        {
            DataSet ds = new DataSet();
            // DTDs are ignored and no resolver is set, so external entities are not loaded while
            // reading.
            using (XmlReader reader = XmlReader.Create(filepath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                ds.ReadXml(reader, System.Data.XmlReadMode.Auto);
            }
            // Only the first table is kept, and a document with no tables makes Tables[0] throw.
            System.Data.DataTable dt = ds.Tables[0];
            //新增RecordID列  因系统要求xml文件里必须有recordid列
            dt.Columns.Add("RecordID", typeof(Guid));
            dt.WriteXml(filepath, System.Data.XmlWriteMode.WriteSchema);
            string newName = dt.TableName.ToString() + ".xml";
            // Rejects a table name that carries path characters, so the renamed file stays in the
            // same folder.
            if (Path.GetFileName(newName) != newName)
            {
                throw new InvalidDataException("Invalid table name: " + dt.TableName);
            }
            // Keeps the folder with its trailing backslash. The extra separator added next still
            // yields a path inside that folder.
            string s = filepath.Substring(0,filepath.LastIndexOf(@"\")+1);
            s = s + @"\" + newName;
            File.Move(filepath, s);
            return newName; 
        }

    }
}
