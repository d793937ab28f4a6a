/*
 * Builds a data export package on request and returns its download path. Execute creates a new
 * folder named after the current tick count, with Photos, Tables and attachment subfolders. It
 * builds a one-row export-info table from s_Constant and the request. CreateXmlFile writes the
 * table XML files, FILEINFO.xml and Constant.xml, copies attachments, and returns the A01 rows
 * through ref. Those rows drive exportPhoto. The folder is zipped, the zip is renamed to .ldgb,
 * .nqgb or .gb according to the type parameter, and the file is encrypted in place by AESEncrypt.
 * The path relative to the web root is then put into the context as "zippath".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolraDex.ezWeb;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Xml;
using System.IO;
using SolraDex.GBXXGL.Web;
using System.Web;
using SolraDex.DataMove.Data;
using DataSource = SolraDex.GBXXGL.DataSource;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class ZENVEREXExportDown : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Request parameters: type ("all", "nqgb" or anything else), a00s (comma-separated person
        /// ids), a0101s, title, SubmittedPerson and SubmittedTel. Missing parameters become empty
        /// strings, so null never reaches the methods below.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String type = (request["type"] ?? "");
            String a00s = (request["a00s"] ?? "");//所有或者需要的部分人员ID

            String a0101s = (request["a0101s"] ?? "");//被审核人员拼接
            String title = (request["title"] ?? "");//保存log

            string _path = Constant.AppPath + "\\modules\\gbxxgl\\ZipFolder\\DataExport\\";//导出文件存放目录 
            // Each request gets its own folder named by DateTime.Now.Ticks, so earlier exports are
            // neither cleared nor overwritten.
            string zipDate = DateTime.Now.Ticks.ToString();
            _path = System.IO.Path.Combine(_path, zipDate); 

            string allfolder = "ForderName";
            string zip_allpath = _path + "\\" + allfolder;

            Directory.CreateDirectory(zip_allpath);
            Directory.CreateDirectory(zip_allpath + "\\Photos");
            Directory.CreateDirectory(zip_allpath + "\\Tables");
            Directory.CreateDirectory(zip_allpath + "\\attachment");

            //组装导出日志
            DataTable dtLast = new DataTable();
            // One-row table that becomes Constant.xml. Its columns start as DBNull until they are
            // filled.
            dtLast.Columns.Add("Version");
            dtLast.Columns.Add("DBUpdateDate");
            dtLast.Columns.Add("SubmittedPerson");
            dtLast.Columns.Add("SubmittedTel");
            DataRow dr = dtLast.NewRow();
            dtLast.Rows.Add(dr);


            GetSystemConstant(ref dtLast);
            // The request values always replace whatever GetSystemConstant read for
            // SubmittedPerson and SubmittedTel, even when the parameters are empty.
            dtLast.Rows[0]["SubmittedPerson"] = (request["SubmittedPerson"] ?? "");
            dtLast.Rows[0]["SubmittedTel"] = (request["SubmittedTel"] ?? "");
            
            DataTable person = new DataTable();
            // type and a00s decide which people are exported. person receives the A01 rows for
            // exportPhoto.
            CreateXmlFile(zip_allpath, ref person, type, a00s, dtLast);
            exportPhoto(Constant.AppPath + "\\照片\\", zip_allpath, person);

            string zipName = "数据导出文件"+ DateTime.Now.Date.ToString("yyyyMMdd") + "";
            CompressData compress = new CompressData();
            // ZipFileMain receives the folder to pack and the target zip path. The zip sits beside
            // ForderName, in the tick folder.
            string[] filenames = { zip_allpath, System.IO.Path.Combine(_path ,zipName+".zip") };
            compress.ZipFileMain(filenames);

            // Blank or whitespace titles skip logging.
            if (!String.IsNullOrEmpty(title.Trim()))
            {
                SaveLog(a00s, a0101s, title.Trim()); //添加log
            }

            string path = "";
            string fileextensions = "";
            bool resultFlag = false;
            // The three branches differ only in extension. Only ".nqgb" changes the AES key inside
            // AESEncrypt, so ".ldgb" and ".gb" are encrypted with the same key.
            if (type.ToLower() == "all")   //所有导出则加密
            {
                if (File.Exists(System.IO.Path.Combine(_path, zipName + ".zip")))
                {
                    File.Move(System.IO.Path.Combine(_path, zipName + ".zip"), System.IO.Path.Combine(_path, zipName + ".ldgb"));
                    File.Delete(System.IO.Path.Combine(_path, zipName + ".zip"));
                }
                path = System.IO.Path.Combine(_path, zipName + ".ldgb");
                // Turns the file path into a web path. For example, AppPath +
                // "\modules\gbxxgl\ZipFolder\DataExport\<ticks>\<zipName>.ldgb" becomes
                // "/modules/gbxxgl/ZipFolder/DataExport/<ticks>/<zipName>.ldgb".
                fileextensions = System.IO.Path.Combine(_path, zipName + ".ldgb").Replace(Constant.AppPath, "").Replace("//", "").Replace(@"\", "/");
                // Encrypts the renamed file and keeps its name, so the path put into the context
                // stays valid. The result of encryption is not checked in this branch.
                this.AESEncrypt(path, ".ldgb");
                form.Ctx.Put("zippath", fileextensions);
            }
            else if(type.ToLower() == "nqgb")
            {
                if (File.Exists(System.IO.Path.Combine(_path, zipName + ".zip")))
                {
                    File.Move(System.IO.Path.Combine(_path, zipName + ".zip"), System.IO.Path.Combine(_path, zipName + ".nqgb"));
                    File.Delete(System.IO.Path.Combine(_path, zipName + ".zip"));
                }
                path = System.IO.Path.Combine(_path, zipName + ".nqgb");
                fileextensions = System.IO.Path.Combine(_path, zipName + ".nqgb").Replace(Constant.AppPath, "").Replace("//", "").Replace(@"\", "/");
                this.AESEncrypt(path, ".nqgb");
                form.Ctx.Put("zippath", fileextensions);
            }
            else
            {
                if (File.Exists(System.IO.Path.Combine(_path, zipName + ".zip")))
                {
                    File.Move(System.IO.Path.Combine(_path, zipName + ".zip"), System.IO.Path.Combine(_path, zipName + ".gb"));
                    File.Delete(System.IO.Path.Combine(_path, zipName + ".zip"));
                }
                path = System.IO.Path.Combine(_path, zipName + ".gb");
                fileextensions = System.IO.Path.Combine(_path, zipName + ".gb").Replace(Constant.AppPath, "").Replace("//", "").Replace(@"\", "/");
                resultFlag = this.AESEncrypt(path, ".gb");
                form.Ctx.Put("zippath", fileextensions);
            }
            
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Same pattern as a plain table export, but the rows are filtered by type and a00s. It
        /// also writes Constant.xml from dtExportInfo. Unlike a rethrowing version, every XML save
        /// error here is swallowed, so a table that fails to save is simply missing from the
        /// package.
        /// </summary>
        public void CreateXmlFile(string filepath, ref DataTable dt_person,string type,string a00s,DataTable dtExportInfo)
        {
            //获取需要导出的表
            DataTable dtTableCols = DataSource.ExecuteQuery(@" SELECT a.TBLCOD AS TBLCOD,a.FLDCOD AS FLDCOD,t.FldTyp,a.porder FROM S_INPUT_OUTPUT_XML a  
                 LEFT JOIN s_FieldsDefine t ON a.FLDCOD = t.FldCod AND a.TBLCOD = t.TblCod
                 ORDER BY TBLCOD,porder ");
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
                        flds = flds + "DATE_FORMAT(" + dr2["FLDCOD"].ToString() + ",'%Y-%m-%d') as " + dr2["FLDCOD"].ToString() + ",";
                    }
                    else
                    {
                        flds = flds + dr2["FLDCOD"].ToString() + ",";
                    }
                }
                flds = flds.TrimEnd(',');

                    if (dr["TBLCOD"].ToString().ToUpper() == "B01")
                    {
                       dt_tab = DataSource.ExecuteQuery("select " + flds + " from " + dr["TBLCOD"].ToString().ToUpper());
                    }
                    else
                    {
                        // "all" exports everyone in A01. Every other type, including "nqgb", is
                        // limited to people with BJXA0109 = '1' who have no DataAudit_BTG record
                        // of an audit type whose type is '1'.
                        if (type.ToLower() == "all")//所有导出
                        {
                            dt_tab = DataSource.ExecuteQuery(" select " + flds + " from " + dr["TBLCOD"].ToString().ToUpper() + " where A00 in (select distinct A00 from A01 ) ");
                        }
                        else
                        {
                            // With no a00s given, the filtered population is exported in full.
                            if (String.IsNullOrEmpty(a00s.Trim()))
                            {
                                dt_tab = DataSource.ExecuteQuery(" select " + flds + " from " + dr["TBLCOD"].ToString().ToUpper() + @" where A00 in 
                                    (
                                        select distinct A00 from A01 
                                           where BJXA0109 = '1' 
                                            and A00 not in (select distinct a.A00 from A01_DataAudit_BTG a 
                                                          inner join DataAudit_Type b on a.type = b.RID where b.type='1' ) 
                                     ) ");
                            }
                            else
                            {
                                // a00s is escaped and passed to Common_split in the same batch.
                                // The select then keeps only ids found in temp_split.col, so it
                                // depends on that call running first. For example, "7,9" keeps at
                                // most persons 7 and 9, and only if they also pass the BJXA0109
                                // and audit filter.
                                dt_tab = DataSource.ExecuteQuery(" call Common_split('" + EscapeSql(a00s.Trim()) + @"',',');  select " + flds + " from " + dr["TBLCOD"].ToString().ToUpper() + @" 
where A00 in (select distinct A00 from A01 where BJXA0109 = '1' 
                                            and A00 not in (select distinct a.A00 from A01_DataAudit_BTG a 
                                                          inner join DataAudit_Type b on a.type = b.RID where b.type='1' ) 
                                     ) 

        and a00 in (select col from temp_split)  ");
                            }
                        }
                    }
                 //包含本人的人员编号
                if(dr["TBLCOD"].ToString().ToUpper()=="A01")
                dt_person = dt_tab;

                // Tables with no matching rows produce no XML file.
                if (dt_tab.Rows.Count > 0)
                {
                    string path = filepath + "\\Tables\\" + dr["TBLCOD"].ToString().ToUpper() + ".xml";
                    XmlDocument xmldoc = new XmlDocument();
                    XmlNode header = xmldoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                    xmldoc.AppendChild(header);
                    XmlNode root = xmldoc.CreateElement("xml");
                    xmldoc.AppendChild(root);
                    XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, "data", null);
                    CreateElement(xmldoc, node, "row", dt_tab);
                    root.AppendChild(node);


                    try
                    {
                        xmldoc.Save(path);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            #region 附件
            DataTable dt = new DataTable();
            // Attachment rows follow the same three-way filter as the tables, so FILEINFO.xml only
            // lists files of exported people. CreateDate is included here.
            if (type.ToLower() == "all")
            {
                dt = DataSource.ExecuteQuery(@"
            SELECT RecordID,A00,ID,b.FileName AS FileName,type AS FileType,b.RelativePath AS Path,b.beizhu,b.CreateDate FROM (
	             SELECT RecordID,A00,ID,'考察材料' AS type FROM A47
	             union
	             SELECT RecordID,A00,ID,'年度考核登记表' AS type FROM A15
	             union
	             SELECT RecordID,A00,ID,'档案专审表' AS type FROM A38B
             )t
             INNER JOIN S_Attachment_File_XID a ON a.XID = t.RecordID
             INNER JOIN s_attachment_file b ON b.FID = a.FID
             WHERE t.A00 IN (select  DISTINCT A00 FROM A01) ");
            }
            else
            {
                if (String.IsNullOrEmpty(a00s.Trim()))
                {
                    dt = DataSource.ExecuteQuery(@"
                    SELECT RecordID,A00,ID,b.FileName AS FileName,type AS FileType,b.RelativePath AS Path,b.beizhu,b.CreateDate FROM (
	                     SELECT RecordID,A00,ID,'考察材料' AS type FROM A47
	                     union
	                     SELECT RecordID,A00,ID,'年度考核登记表' AS type FROM A15
	                     union
	                     SELECT RecordID,A00,ID,'档案专审表' AS type FROM A38B
                     )t
                     INNER JOIN S_Attachment_File_XID a ON a.XID = t.RecordID
                     INNER JOIN s_attachment_file b ON b.FID = a.FID
                     WHERE t.A00 IN (select  DISTINCT A00 FROM A01 where BJXA0109 = '1' 
                     and A00 not in (select distinct a.A00 from A01_DataAudit_BTG a 
                                                          inner join DataAudit_Type b on a.type = b.RID where b.type='1' )  )");
                }
                else
                {
                    dt = DataSource.ExecuteQuery(@"
                    call Common_split('" + EscapeSql(a00s.Trim()) + @"',',');
                    SELECT RecordID,A00,ID,b.FileName AS FileName,type AS FileType,b.RelativePath AS Path,b.beizhu,b.CreateDate FROM (
	                     SELECT RecordID,A00,ID,'考察材料' AS type FROM A47
	                     union
	                     SELECT RecordID,A00,ID,'年度考核登记表' AS type FROM A15
	                     union
	                     SELECT RecordID,A00,ID,'档案专审表' AS type FROM A38B
                     )t
                     INNER JOIN S_Attachment_File_XID a ON a.XID = t.RecordID
                     INNER JOIN s_attachment_file b ON b.FID = a.FID
                     WHERE t.A00 IN (select  DISTINCT A00 FROM A01 where BJXA0109 = '1' 
                                    and A00 not in (select distinct a.A00 from A01_DataAudit_BTG a 
                                                          inner join DataAudit_Type b on a.type = b.RID where b.type='1' )  
                                    )
                            and t.a00 in (select col from temp_split) ");
                }
                
            }

            // Path is removed from the copy written to FILEINFO.xml. dt keeps Path for copying the
            // files.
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
                }
                exportAttachment(filepath, dt);
            }
            #endregion

            //组装导出日志
            string path1 = filepath + "\\Tables\\Constant.xml";
            // Constant.xml holds the single dtExportInfo row. A Version or DBUpdateDate that
            // GetSystemConstant could not find stays DBNull and is left out as an attribute, while
            // empty request values are written as empty attributes.
            XmlDocument xmldoc1 = new XmlDocument();

            XmlNode header1 = xmldoc1.CreateXmlDeclaration("1.0", "utf-8", "yes");
            xmldoc1.AppendChild(header1);
            XmlNode root1 = xmldoc1.CreateElement("xml");
            xmldoc1.AppendChild(root1);
            XmlNode node1 = xmldoc1.CreateNode(XmlNodeType.Element, "data", null);
            CreateElement(xmldoc1, node1, "row", dtExportInfo);
            root1.AppendChild(node1);

            try
            {
                xmldoc1.Save(path1);
            }
            catch (Exception ex)
            {
            }
            // Runs whether or not attachment rows exist. With an empty dt it does nothing.
            // Otherwise it copies the files again over those copied inside the FILEINFO branch,
            // from the same sources.
            exportAttachment(filepath, dt);
        }

        /// <summary>
        /// Each data row becomes a row element with upper-cased attribute names. DBNull values are
        /// omitted.
        /// </summary>
        public void CreateElement(XmlDocument xmlDoc, XmlNode parentNode, string name, DataTable data)
        {
            foreach (DataRow dr_tmp in data.Rows)
            {
                XmlElement element = xmlDoc.CreateElement(name);
                foreach (DataColumn dc in data.Columns)
                {
                    if (dr_tmp[dc.ColumnName].GetType().Name != "DBNull")
                    {
                        element.SetAttribute(dc.ColumnName.ToUpper(), dr_tmp[dc.ColumnName].ToString());
                    }
                }
                parentNode.AppendChild(element);
            }
        }

        /// <summary>
        /// Copies each person's photo by its A0106 name, falling back to "{A00}.jpg". srcpath must
        /// end with a separator. Per-row errors are ignored.
        /// </summary>
        public void exportPhoto(string srcpath, string tarAllpath, DataTable dt)
        {
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string file_newname = "{" + (dt.Rows[i]["A00"]).ToString() + "}" + ".jpg";
                    try
                    {
                        if (File.Exists(srcpath + dt.Rows[i]["A0106"].ToString()))
                        {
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
        /// Copies each existing source file to attachment\&lt;A00&gt;\&lt;FileName&gt;,
        /// overwriting. The same A00 and FileName from different rows collapse into one file.
        /// </summary>
        public void exportAttachment(string tarAllpath, DataTable dt)
        {
            string atObj = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string atSource = Constant.AppPath + "\\Resource" + dt.Rows[i]["Path"].ToString();
                    try
                    {
                        if (File.Exists(atSource))
                        {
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
        /// Writes a DataAudit row to BAP_OP_LOG only when both a00s and a0101s are non-blank.
        /// </summary>
        public void SaveLog(string a00s,string a0101s,string title) 
        {
            //记录导出log
            if (!String.IsNullOrEmpty(a00s.Trim()) && !String.IsNullOrEmpty(a0101s.Trim()))
            {
                //人名处理
                int findIndex = a0101s.IndexOf(",");
                string[] code = a0101s.Split(new char[] { ',' });
                if (findIndex > -1)
                {
                    a0101s = a0101s.Substring(0, findIndex) + "等" + code.Length + "人";
                }

                // a00s is stored as op_old and title as op_new. Both are escaped because they are
                // placed inside quoted literals.
                string sql = @" insert into BAP_OP_LOG (log_id,log_date,log_type,op_name,op_old,op_new)
                                values (uuid(),NOW(),'DataAudit','DataAudit','" + EscapeSql(a00s) + "','" + EscapeSql(title) + "')  ";
                DataSource.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a single-quoted SQL
        /// literal. For example, O'Brien becomes O''Brien and a\b becomes a\\b. null is returned
        /// unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }


        /// <summary>
        /// 获取系统版本及系统升级时间
        /// </summary>
        /// <returns></returns>
        public bool GetSystemConstant(ref DataTable dtSource)
        {
            // Reads four s_Constant values through SolraDex.DataMove.Data.DataSource, not the
            // GBXXGL alias used elsewhere. Row 0 of dtSource must already exist.
            bool result = true;
            string sql_version = " select CValue from s_Constant where CName = 'version' ; ";
            string sql_DBUpdateDate = " select CValue from s_Constant where CName = 'DBUpdateDate' ; ";
            string sql_SubmittedPerson = " select CValue from s_Constant where CName = 'SubmittedPerson' ; ";
            string sql_SubmittedTel = " select CValue from s_Constant where CName = 'SubmittedTel' ;  ";
            try
            {
                DataTable dt_version = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql_version);
                // A missing constant leaves that column untouched. Appending "" turns a DBNull
                // CValue into an empty string.
                if(dt_version.Rows.Count>0)
                dtSource.Rows[0]["Version"] = dt_version.Rows[0]["CValue"] + "";

                DataTable dt_DBUpdateDate = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql_DBUpdateDate); 
                if(dt_DBUpdateDate.Rows.Count>0)
                dtSource.Rows[0]["DBUpdateDate"] = dt_DBUpdateDate.Rows[0]["CValue"] + "";

                DataTable dt_SubmittedPerson = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql_SubmittedPerson);
                if(dt_SubmittedPerson.Rows.Count>0)
                dtSource.Rows[0]["SubmittedPerson"] = dt_SubmittedPerson.Rows[0]["CValue"] + "";

                DataTable dt_SubmittedTel = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql_SubmittedTel);
                if (dt_SubmittedTel.Rows.Count > 0)
                dtSource.Rows[0]["SubmittedTel"] = dt_SubmittedTel.Rows[0]["CValue"] + "";
            }
            catch (Exception ex)
            {
                // Values set before the failing query stay in dtSource.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 加密文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool EncryptData(string filename,string type)
        {
            // The public key is chosen by extension. ".nqgb" uses the second key, and every other
            // type uses the first.
            String oldxml = "<RSAKeyValue><Modulus>n6BvC16/8y9+9crz77hC9pGYt5wQcYOvlrvCRpUlu5by6T15hq23IwzTuluZguGWXFqLpQeDf0c/TQv8ZcaBTD1Y9owbREFhsqdCsZVwlv948FvaeUjZu92DTuHLW9Pp2ti6ahLyxhBl4f7KKgr9LTW1f6+lEj13mI/kFk/fHfs=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            if (type == ".nqgb")
            {
                oldxml = "<RSAKeyValue><Modulus>sCa6HoztCXjKTNhU5Db9P1wZUig5K3b/mD6ZCQGXi5XLR05DJpuU8pnU3Ob13lWdWcFL+C2etDha7pz3ITw0uNakInsGvInMTASm7yRSIBNyBErU9iFXt0v7Bys7XZlaa3VLw1zlts6uB4n9S81+MGUkKkqwz9VTXTTDpqbBfpk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            }

            FileStream fs;
            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            }
            catch
            {
                return false;
            }

            Random ro = new Random();
            // ro.Next(3, 8) returns 3 to 7, so this waits between 30 and 70 ms.
            System.Threading.Thread.Sleep(10 * ro.Next(3, 8));

            // FromXmlString replaces the 1024-bit key generated by the constructor with the public
            // key above.
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
            rsa.FromXmlString(oldxml);
            //加密需要的数据块
            byte[] srcbyte = new byte[64];

            System.Collections.ArrayList eptarr = new System.Collections.ArrayList();

            // Encrypts in 64-byte blocks with PKCS#1 v1.5 padding (false selects it over OAEP).
            // Each ciphertext is as long as the modulus, so the output is larger than the input.
            while (fs.Read(srcbyte, 0, 64) != 0)
            {
                byte[] encryptbyte = rsa.Encrypt(srcbyte, false);
                eptarr.Add(encryptbyte);
            }

            //先移动加密文件指针，使其指向开始的位置，否则导致写文件错误
            fs.Seek(0L, System.IO.SeekOrigin.Begin);
            // After seeking back to the start, the ciphertexts overwrite the file from offset 0.
            // Since they are longer, the file grows past its old end.
            foreach (byte[] b in eptarr)
            {
                fs.Write(b, 0, b.Length);
            }
            fs.Close();
            return true;
        }

        /// <summary>  
        /// Aes加密  
        /// </summary>  
        /// <param name="plainBytes">被加密的明文</param>  
        /// <param name="Key">密钥</param>  
        /// <returns>密文</returns>  
        public static byte[] AESEncrypt(byte[] plainBytes, string Key)
        {
            // Key text is right-padded with spaces to 32 characters and its first 32 UTF-8 bytes
            // become the AES-256 key. For example, "abc" becomes "abc" plus 29 spaces, and longer
            // keys are cut at 32 bytes.
            byte[] _Key = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(Key.PadRight(_Key.Length)), _Key, _Key.Length);
            byte[] _IV = new byte[16];
            // The IV is the first 16 bytes of the same padded text, so a given key always produces
            // the same IV.
            Array.Copy(Encoding.UTF8.GetBytes(Key.PadRight(_Key.Length)), _IV, _IV.Length);

            byte[] encrypted = null;
            System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create();

            // Sizes the stream's starting buffer only. MemoryStream grows if more is written.
            int encryptedDateLength = plainBytes.Length + 64;//64是尽量多的附加字节数，防止溢出  
            try
            {
                using (MemoryStream msEncrypt = new MemoryStream(encryptedDateLength))
                {
                    using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, aesAlg.CreateEncryptor(_Key, _IV), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(plainBytes, 0, plainBytes.Length);
                        // FlushFinalBlock adds the final padding block. With the default PKCS7
                        // padding, a 2048-byte input yields 2064 bytes, because an exact multiple
                        // of 16 still gets a full pad block.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers get null on failure.
                encrypted = null;
            }
            return encrypted;
        }

        /// <summary>
        /// Encrypts the file in place. It writes chunk ciphertexts to a side file, deletes the
        /// original, then renames the side file to the original name. Returns false if either file
        /// cannot be opened or encryption fails.
        /// </summary>
        public bool AESEncrypt(string filename, string type)
        {
            // ".nqgb" selects the second key. ".ldgb", ".gb" and any other type use the first.
            string aeskey = "<AES_KEY_LDGB_PLACEHOLDER>";
            if (type == ".nqgb")
            {
                aeskey = "<AES_KEY_NQGB_PLACEHOLDER>";
            }

            string otherFile;
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();//开启计时器

            FileStream fs, efs;
            // Side file name, for example "x.gb" becomes "x(Encrypt).gb". Replace acts on every
            // occurrence of type in the path.
            otherFile = filename.Replace(type, "(Encrypt)" + type);

            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                efs = new FileStream(otherFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
            }
            catch (Exception ex)
            {
                return false;
            }

            byte[] srcbyte = new byte[2048];

            try
            {
                // Each 2048-byte chunk is encrypted separately with the same key and IV. Each one
                // becomes its own 2064-byte ciphertext, so a reader must decrypt the file chunk by
                // chunk.
                while (fs.Read(srcbyte, 0, 2048) != 0)//按2048字节分块加密
                {
                    // The static byte[] overload is chosen here because srcbyte is a byte array.
                    byte[] encryptbyte = AESEncrypt(srcbyte, aeskey);
                    fs.Flush();//清空fs，目的是继续fs的读
                    

                    efs.Write(encryptbyte, 0, encryptbyte.Length);
                    efs.Flush();//清空efs，目的是前面efs读的结束
                }
                fs.Close();
                efs.Close();
            }
            catch (Exception ex)
            {
                fs.Close();
                efs.Close();
                return false;
            }

            // The original is removed first so that MoveTo can take its name. MoveTo fails if the
            // target still exists.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            FileInfo fi = new FileInfo(otherFile);
            fi.MoveTo(filename);

            TimeSpan timespan = stopWatch.Elapsed;  //获取当前实例测量得出的总时间
            double seconds = timespan.TotalSeconds; //总秒数

            return true;
        }
    }
}
