/*
 * Exports a set of database tables, photos and attachment files into a fresh backup folder. The
 * folder lives under BakFolder and is named after the rootb00 value in s_constant. Execute first
 * empties and recreates the folder with its Photos, Tables and attachment subfolders. It then
 * calls CreateXmlFile, which writes one XML file per configured table plus FILEINFO.xml and copies
 * the attachments. CreateXmlFile also hands back the A01 rows by reference, and exportPhoto uses
 * them to copy photos. When all of that succeeds, the rootb00 constant is deleted and
 * proc_deleteall is run, so that step is reached only after a complete export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Xml;
using System.IO;
using SolraDex.GBXXGL.Web;
using System.Web;
using System.IO.Compression;
using System.Diagnostics;
using SolraDex.DataMove.Data;
using DataSource = SolraDex.GBXXGL.DataSource;

namespace SolraDex.GBDataMove.Web.ExportData
{
    /// <summary>
    /// Controller action. Its helper methods share no fields and pass data only through their
    /// parameters.
    /// </summary>
    class DWQHExportDown : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns the "success" forward when every step completes. Any exception, including a
        /// missing rootb00 row making ExecuteScalar return null, puts its message into the context
        /// as "err" and returns the "err" forward.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string root = "";   
            try
            {
                // The value becomes the folder name, so each root value gets its own export
                // directory under BakFolder.
                root = DataSource.ExecuteScalar("select CValue from s_constant where CName = 'rootb00' ").ToString(); //获取根指针

                string _path = Constant.AppPath + "\\BakFolder\\" + root;// 导出文件存放目录  
                
                //先删除，再新建
                if (Directory.Exists(_path))
                {
                    // DeleteDir removes the contents of a folder but keeps the folder itself, so
                    // each subfolder is emptied here.
                    DWQHExportDown.DeleteDir(_path + "\\Photos");
                    DWQHExportDown.DeleteDir(_path + "\\Tables");
                    DWQHExportDown.DeleteDir(_path + "\\attachment");
                    // Emptying _path last also deletes the now-empty Photos, Tables and attachment
                    // folders, along with anything else left in the root.
                    DWQHExportDown.DeleteDir(_path);
                }
                
                // CreateDirectory does nothing for a folder that still exists, so these calls
                // guarantee all four folders are present before any file is written.
                Directory.CreateDirectory(_path);
                Directory.CreateDirectory(_path + "\\Photos");
                Directory.CreateDirectory(_path + "\\Tables");              
                Directory.CreateDirectory(_path + "\\attachment");

                DataTable person = new DataTable();
                
                // person is replaced inside CreateXmlFile by the A01 result. If the configuration
                // has no A01 table, it stays an empty table with no columns.
                CreateXmlFile(_path,ref person);
                // Must run after CreateXmlFile, because it reads the A00 and A0106 columns of the
                // A01 rows.
                exportPhoto(Constant.AppPath + "\\照片\\", _path, person);

                // Runs only when nothing above has thrown, so a failed export keeps the root
                // constant and its data.
                DataSource.ExecuteNonQuery("delete from s_constant where CName = 'RootB00'; call proc_deleteall;");

                return mapping.FindForward("success");
            }
            catch (Exception exp)
            {
                // No partially written files are removed here.
                form.Ctx.Put("err", exp.Message.ToString());
                return mapping.FindForward("err");
            }
        }
        /// <summary>
        /// Reads the table and field list from S_INPUT_OUTPUT_XML and queries each table. Tables
        /// with rows are written to Tables\&lt;TBLCOD&gt;.xml. A01 is returned through dt_person.
        /// Attachment metadata is then written to FILEINFO.xml, and the attachment files are
        /// copied.
        /// </summary>
        public void CreateXmlFile(string filepath, ref DataTable dt_person)
        {
            //获取需要导出的表
            DataTable dtTableCols = DataSource.ExecuteQuery(@" SELECT a.TBLCOD AS TBLCOD,a.FLDCOD AS FLDCOD,t.FldTyp,a.porder FROM S_INPUT_OUTPUT_XML a  
                 LEFT JOIN s_FieldsDefine t ON a.FLDCOD = t.FldCod AND a.TBLCOD = t.TblCod
                 ORDER BY TBLCOD,porder ");
            // The rows are sorted by TBLCOD and porder, so this distinct list gives each table
            // once. Each table's fields are then picked up in porder sequence.
            DataTable dtTables = dtTableCols.DefaultView.ToTable(true, "TBLCOD");

            DataTable dt_tab = new DataTable();
            foreach (DataRow dr in dtTables.Rows)
            {
                DataRow[] drs = dtTableCols.Select("TBLCOD='" + dr["TBLCOD"].ToString() + "'");
                string flds = "";
                foreach (DataRow dr2 in drs)
                {
                    if (dr2["FldTyp"].ToString().ToUpper() == "T")
                    {
                        // Date fields are formatted but keep their own name. For A0107 of type T,
                        // the text becomes "DATE_FORMAT(A0107,'%Y-%m-%d') as A0107," so the XML
                        // attribute name does not change.
                        flds = flds + "DATE_FORMAT(" + dr2["FLDCOD"].ToString() + ",'%Y-%m-%d') as " + dr2["FLDCOD"].ToString() + ",";
                    }
                    else
                    {
                        flds = flds + dr2["FLDCOD"].ToString() + ",";
                    }
                }
                flds = flds.TrimEnd(',');


                // B01 is exported whole. Every other table is limited to rows whose A00 appears in
                // A01.
                if (dr["TBLCOD"].ToString().ToUpper() == "B01")
                {
                    dt_tab = DataSource.ExecuteQuery("select " + flds + " from " + dr["TBLCOD"].ToString().ToUpper());
                }
                else
                {
                    dt_tab = DataSource.ExecuteQuery(" select " + flds + " from " + dr["TBLCOD"].ToString().ToUpper() + " where A00 in (select distinct A00 from A01 ) ");
                }

                //包含本人的人员编号
                if (dr["TBLCOD"].ToString().ToUpper() == "A01")
                    dt_person = dt_tab;

                // A table that returns no rows gets no XML file at all, rather than an empty one.
                if (dt_tab.Rows.Count > 0)
                {
                    string path = filepath + "\\Tables\\" + dr["TBLCOD"].ToString().ToUpper() + ".xml";
                    XmlDocument xmldoc = new XmlDocument();
                    // Produces <xml><data><row .../>...</data></xml> with a standalone utf-8
                    // declaration. Every file in this export uses the same shape.
                    XmlNode header = xmldoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                    xmldoc.AppendChild(header);
                    XmlNode root = xmldoc.CreateElement("xml");
                    xmldoc.AppendChild(root);
                    XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, "data", null);
                    CreateElement(xmldoc, node, "row", dt_tab);
                    root.AppendChild(node);
                    try
                    {
                        // A save failure is rethrown, which aborts the whole export in Execute.
                        xmldoc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            #region 附件处理
            //查询附件
            DataTable dt = new DataTable();
            dt = DataSource.ExecuteQuery(@"
            SELECT RecordID,A00,ID,b.FileName AS FileName,type AS FileType,b.RelativePath AS Path,b.beizhu FROM (
	             SELECT RecordID,A00,ID,'考察材料' AS type FROM A47
	             union
	             SELECT RecordID,A00,ID,'年度考核登记表' AS type FROM A15
	             union
	             SELECT RecordID,A00,ID,'档案专审表' AS type FROM A38B
             )t
             INNER JOIN S_Attachment_File_XID a ON a.XID = t.RecordID
             INNER JOIN s_attachment_file b ON b.FID = a.FID
             WHERE t.A00 IN (select  DISTINCT A00 FROM A01 ) ");

            // FILEINFO.xml leaves out the server-side RelativePath. The original dt keeps it,
            // because exportAttachment needs it to find the source files.
            DataTable table_no_path = dt.Copy();
            if (table_no_path.Rows.Count > 0)
            {
                table_no_path.Columns.Remove("Path");
                string path = filepath + "\\Tables\\FILEINFO.xml";
                XmlDocument xmldoc = new XmlDocument();
                XmlNode header = xmldoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                xmldoc.AppendChild(header);
                XmlNode root = xmldoc.CreateElement("xml");
                xmldoc.AppendChild(root);
                XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, "data", null);
                CreateElement(xmldoc, node, "row", table_no_path);
                root.AppendChild(node);

                try
                {
                    xmldoc.Save(path);
                }
                catch (Exception ex)
                {
                    throw;
                }
                // Called only when attachment rows exist.
                exportAttachment(filepath, dt);
            }
            #endregion
        }

        /// <summary>
        /// Turns each row into one element named name, with one attribute per column and the column
        /// name in upper case. Values are written with ToString.
        /// </summary>
        public void CreateElement(XmlDocument xmlDoc, XmlNode parentNode, string name, DataTable data)
        {
            foreach (DataRow dr_tmp in data.Rows)
            {
                XmlElement element = xmlDoc.CreateElement(name);
                foreach (DataColumn dc in data.Columns)
                {
                    // DBNull columns are left out rather than written as empty attributes. An
                    // absent attribute therefore means NULL, while an empty attribute means an
                    // empty string.
                    if (dr_tmp[dc.ColumnName].GetType().Name != "DBNull")
                    {
                        element.SetAttribute(dc.ColumnName.ToUpper(), dr_tmp[dc.ColumnName].ToString());
                    }
                }
                parentNode.AppendChild(element);
            }
        }

        /// <summary>
        /// srcpath is joined to the file name without a separator, so it must end with a backslash.
        /// Each row's failure is swallowed, so one bad photo does not stop the rest.
        /// </summary>
        public void exportPhoto(string srcpath, string tarAllpath, DataTable dt)
        {
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Fallback name built from the person id. For A00 = 12, it is "{12}.jpg".
                    string file_newname = "{" + (dt.Rows[i]["A00"]).ToString() + "}" + ".jpg";
                    try
                    {
                        if (File.Exists(srcpath + dt.Rows[i]["A0106"].ToString()))
                        {
                            // The photo keeps its A0106 name in the export. An existing file of
                            // the same name is overwritten.
                            File.Copy(srcpath + dt.Rows[i]["A0106"].ToString(), tarAllpath + "\\Photos\\" + dt.Rows[i]["A0106"].ToString(), true);
                        }
                        else
                        {
                            if (File.Exists(srcpath + file_newname))
                            {
                                File.Copy(srcpath + file_newname, tarAllpath + "\\Photos\\" + file_newname, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

        }

        /// <summary>
        /// Copies each attachment from AppPath\Resource plus its RelativePath into
        /// attachment\&lt;A00&gt;\&lt;FileName&gt;. Source files that are missing are skipped, and
        /// copy errors are swallowed.
        /// </summary>
        public  void exportAttachment(string tarAllpath, DataTable dt)
        {
            string atObj = "";//目标路径
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string atSource = Constant.AppPath + "\\Resource" + dt.Rows[i]["Path"].ToString();
                    try
                    {
                        if (File.Exists(atSource))
                        {
                            // Files are grouped in one folder per person. Two rows with the same
                            // A00 and FileName end up as one file, and the later row wins.
                            atObj = tarAllpath + "\\attachment\\" + dt.Rows[i]["A00"].ToString() + "\\";
                            if(!Directory.Exists(atObj))
                                Directory.CreateDirectory(atObj);
                            File.Copy(atSource, atObj +dt.Rows[i]["FileName"].ToString(), true);
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static bool DeleteDir(string strPath)
        {
            try
            {
                // Trimming lets a path with stray spaces still match an existing directory.
                strPath = strPath.Trim().ToString();
                if (System.IO.Directory.Exists(strPath))
                {
                    // Subfolders are deleted recursively and files one by one, which leaves
                    // strPath itself in place and empty.
                    string[] strDirs = System.IO.Directory.GetDirectories(strPath); //获取指定路径下的文件夹
                    string[] strFiles = System.IO.Directory.GetFiles(strPath); //获取指定路径下的文件

                    foreach (string strDir in strDirs)
                    {
                        //删除文件夹
                        System.IO.Directory.Delete(strDir, true);
                    }
                    foreach (string strFile in strFiles)
                    {
                        //删除文件
                        System.IO.File.Delete(strFile);
                    }
                }
                // Also returns true when the directory does not exist. It returns false only when
                // an exception occurs, for example on a file held open.
                return true;
            }
            catch (Exception ex) //文件打开时删除会出异常
            {
                Debug.Write(ex.Message.ToString());

                return false;
            }
        }
    }
}
