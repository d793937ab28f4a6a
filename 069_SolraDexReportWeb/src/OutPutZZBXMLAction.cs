/*
 * Exports personnel data as an XML rowset. Execute builds a UNION query of person ids (a00) under
 * each requested unit and its sub-units. CreateZZBXML then walks the table ids listed in a
 * template XML, queries GWY_Zenverex_<id>_tbl for those persons, and appends z:row elements to a
 * temp file in batches. The file is copied into a guid folder, zipped and streamed to the
 * response. The helper methods run a FOR XML query on their own connection and replace photo file
 * names in table A57 with base64 content.
 */
using System;
using System.Text;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using System.Xml;
using SolraDex.Report.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Report.Web
{
    class OutPutZZBXMLAction : Action
    {
        static Object ctx = new Object();

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = request["ids"] ?? "";
            string[] keys = ids.Split(',');
            string SQL = string.Empty;
            // For example, ids "1,2" give two SELECTs joined by "union", which also removes
            // persons found under both units. The result is used as an IN subquery.
            for (int i = 0; i < keys.Length; i++)
            {
                if (i == 0)
                {
                    SQL = "SELECT a00 FROM jb_zb02_a01_r WHERE jb_zb02_b00 IN (select  * from  unitAndchirdsids('" + keys[i].Replace("'", "''") + "')) ";
                }
                else
                {
                    SQL = SQL + "union SELECT a00 FROM jb_zb02_a01_r WHERE jb_zb02_b00 IN (select  * from  unitAndchirdsids('" + keys[i].Replace("'", "''") + "')) ";
                }
            }
            string outputGuid = Guid.NewGuid().ToString();//报表文件名
            string destPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + outputGuid + ".xml";
            string sourcePath = Constant.AppPath + "modules\\report\\doc\\zenverexXml\\zzbxmldata.xml";
            // A false result aborts the request with the destination path in the message.
            if (!CreateZZBXML(SQL, sourcePath, destPath, ids))
            {
                throw new System.ApplicationException("CreateZZBXML failed: " + destPath);
            }
            if (!Directory.Exists(Constant.AppPath + "modules\\report\\doc\\temp\\" + outputGuid))
            {
                Directory.CreateDirectory(Constant.AppPath + "modules\\report\\doc\\temp\\" + outputGuid);
            }
            string outputFile = Constant.AppPath + "modules\\report\\doc\\temp\\" + outputGuid + ".zip";
            string serverpath = Constant.AppPath + "modules\\report\\doc\\temp\\" + outputGuid + "\\";
            if (File.Exists(destPath))
            {
                File.Copy(destPath, serverpath + outputGuid + ".xml");
            }

            try
            {
                string serverDirectory = Constant.AppPath + "modules\\report\\doc\\temp\\" + outputGuid + "\\";
                string sourceFolder = serverDirectory.Substring(0, (serverDirectory.Length - 1));
                ZipUtil.ServerDir = serverDirectory;
                ZipUtil.ZipFolder(sourceFolder, outputFile);
            }
            catch
            {

            }

            response.Buffer = true;
            response.Clear();
            response.WriteFile(outputFile);
            response.Flush();
            response.End();
            return mapping.FindForward("success");
           
        }
        /// <summary>
        /// Writes the rowset header, then for each table an rs:Table element with its z:row
        /// children, then the closing tags. Any exception returns false and leaves a partial file.
        /// </summary>
        private bool CreateZZBXML(string strPersonSql, string sourcepath, string destpath, string ids)
        {

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(sourcepath);
                XmlNode rootNode = xmldoc.DocumentElement; //先选取根元素  
                // Table ids are the id attributes of the children of the root's first child; every
                // non-comment child must carry one.
                XmlNodeList root = rootNode.FirstChild.ChildNodes; //选取第一个子元素 （要修改的元素的父元素）  
                if (File.Exists(destpath))
                {
                    File.Delete(destpath);
                }
                File.WriteAllText(destpath, "<?xml version='1.0' encoding='gb2312'?>\r\n<xml xmlns:s='表结构标识' xmlns:a='属性标识' xmlns:rs='数据项目' xmlns:z='行记录'>\r\n\t<rs:data>", Encoding.GetEncoding("gb2312"));

                foreach (XmlNode nd in root)   //循环得到的节点（一次一个元素）  
                {
                    if (nd.NodeType == XmlNodeType.Comment)  //结点为批注的时候就直接忽略  
                    {
                        continue;
                    }
                    string tablename = nd.Attributes["id"].Value;
                    string SQL = "GWY_Zenverex_" + tablename + "_tbl";  //拼SQL 
                    string strSql = string.Empty;
                    string personid = string.Empty;


                    string tableFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + tablename + ".xml";
                    File.AppendAllText(destpath, "<rs:Table id='" + tablename + "'>");
                    // Any id containing "B" reads the whole B01 table unfiltered. Other ids are
                    // filtered to the selected persons. For example, "A01" queries
                    // GWY_Zenverex_A01_tbl where A0000 is in the person query. The query runs only
                    // if the table exists.
                    if (tablename.IndexOf("B") > -1)
                    {
                        strSql = "IF(SELECT OBJECT_ID('GWY_Zenverex_B01_tbl')) IS NOT NULL select * from GWY_Zenverex_B01_tbl";
                    }
                    else
                    {
                        strSql = "IF(SELECT OBJECT_ID('" + SQL + "')) IS NOT NULL select distinct * from {0} where A0000 in ({1})";
                        strSql = string.Format(strSql, SQL, strPersonSql);
                    }
                    DataTable dtperson = DataSource.ExecuteQuery(strSql);
                    try
                    {
                        string destFilePath = "";
                        for (int i = 0; i < dtperson.Rows.Count; i++)
                        {
                            StringBuilder stringbuilder = new StringBuilder();

                            for (int j = 0; j < dtperson.Columns.Count; j++)
                            {
                                // Empty and DBNull values are left out. Other values are escaped
                                // with SecurityElement.Escape and written as attributes named by
                                // the column caption.
                                if ((dtperson.Rows[i][j].ToString() ?? "") != "")
                                {
                                    string ssss = System.Security.SecurityElement.Escape(dtperson.Rows[i][j].ToString());
                                    stringbuilder.Append(" " + dtperson.Columns[j].Caption.ToString() + "=\"" + ssss + "\" ");
                                }

                            }
                            if (stringbuilder.ToString() != "")
                            {
                                if (destFilePath == "")
                                {
                                    destFilePath = "<z:row " + stringbuilder.ToString() + "/>";
                                }
                                else
                                {
                                    destFilePath = destFilePath + "\r\n<z:row " + stringbuilder.ToString() + "/>";
                                }

                            }
                            // Buffered rows are appended when i is 0, 500, 1000 and so on, so the
                            // first row is written alone and later rows in blocks of 500.
                            if (i % 500 == 0)
                            {
                                FileStream fileStream = null;
                                try
                                {
                                    fileStream = new FileStream(destpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                    File.AppendAllText(destpath, destFilePath, Encoding.GetEncoding("gb2312"));
                                    destFilePath = "";
                                    fileStream.Close();

                                }
                                catch (Exception ex)
                                {
                                    throw;
                                }
                            }

                        }

                        // Appends whatever rows remain after the last block.
                        if (destFilePath != "")
                        {
                            FileStream fileStream = null;
                            try
                            {
                                fileStream = new FileStream(destpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                File.AppendAllText(destpath, destFilePath, Encoding.GetEncoding("gb2312"));
                                destFilePath = "";
                                fileStream.Close();

                            }
                            catch (Exception ex)
                            {
                                throw;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error inside a table returns at once, without closing the table or
                        // data elements.
                        return false;
                    }
                    File.AppendAllText(destpath, " </rs:Table>");
                }
                File.AppendAllText(destpath, "	</rs:data></xml>");
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Opens its own connection from DBConStr, expects a FOR XML query, and returns the inner
        /// text of the first node of the loaded result. Failures are rethrown as
        /// ApplicationException with the SQL as the message, and the connection is always closed.
        /// </summary>
        public string ExecuteXmlReader(string sql)
        {
            string strReturnStr = string.Empty;
            string strCon = ConfigurationSettings.AppSettings["DBConStr"];
            SqlConnection conn = new SqlConnection(strCon);
            conn.Open();
            try
            {
                SqlCommand myCommand = new SqlCommand(sql, conn);
                System.Xml.XmlReader reader = myCommand.ExecuteXmlReader(); //sql为select 语句
                strReturnStr = reader.Value;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(reader);
                strReturnStr = xmldoc.FirstChild.InnerText.ToString();
                reader.Close();
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(sql, ex);
            }
            finally
            {
                conn.Close();
            }
            return strReturnStr;
        }
        private bool AddpersonPhoto(string destpath)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                System.IO.File.SetAttributes(destpath, FileAttributes.Normal);
                xmldoc.Load(destpath);
                XmlNode rootNode = xmldoc.DocumentElement; //先选取根元素  
                XmlNodeList root = rootNode.FirstChild.ChildNodes; //选取第一个子元素 （要修改的元素的父元素）  
                foreach (XmlNode nd in root)   //循环得到的节点（一次一个元素）  
                {
                    if (nd.NodeType == XmlNodeType.Comment)  //结点为批注的时候就直接忽略  
                    {
                        continue;
                    }


                    // Only the A57 table is changed. Each row whose A5701 names an existing photo
                    // file gets that attribute replaced by the file's base64 text, and rows
                    // without a file keep the name.
                    if (nd.Attributes["id"].Value.ToUpper() == "A57")
                    {
                        foreach (XmlNode node1 in nd.ChildNodes)
                        {
                            XmlElement xe1 = (XmlElement)node1;//将子节点类型转换为XmlElement类型
                            string A0000 = xe1.GetAttribute("A0000");//根据属性名称获得对应的属性值

                            if (xe1.GetAttribute("A5701") != "")
                            {
                                string strPersonPath = xe1.GetAttribute("A5701");
                                string strPhotoFilePath = Constant.AppPath + ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"] + "\\" + strPersonPath;
                                string photobystr = string.Empty;
                                if (File.Exists(strPhotoFilePath))
                                {
                                    photobystr = GetpicString(strPhotoFilePath);
                                    xe1.Attributes["A5701"].Value = photobystr;
                                }
                            }
                        }
                    }
                }
                // The whole document is saved back over destpath; any error returns false.
                xmldoc.Save(destpath);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the entire file and base64-encodes it with line breaks inserted every 76
        /// characters.
        /// </summary>
        public static string GetpicString(string filePath)
        {
            Encoding code = Encoding.ASCII;
            FileStream f = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(f);
            byte[] ss = r.ReadBytes((int)f.Length);
            string Base64 = Convert.ToBase64String(ss, 0, ss.Length, Base64FormattingOptions.InsertLineBreaks);
            return Base64;
        }

    }
}
