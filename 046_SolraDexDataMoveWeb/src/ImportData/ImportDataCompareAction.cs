/*
 * Compares an uploaded import package with the database. It resolves a package folder under the
 * application's DataImport directory and bulk-loads the GUID keys from three XML files into
 * scratch tables. It then counts A01 people whose organization is listed in the imported
 * organization file but whose own key is absent from the imported person file. Execute creates the
 * scratch tables, calls Organ_Unit_Person_XmlToDB, which runs XmlWriteToDB once per file, then
 * stores the count and drops the tables in finally. Failures are logged and turned into an alert
 * message, and the catch also forwards to "success".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;



namespace SolraDex.DataMove.Web.ImportData
{
    class ImportDataCompareAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Collects user-facing messages; it is only appended to when no package folder is given.
        /// </summary>
        String Mag = "";
        WriteLog log = new WriteLog("导入数据对比");
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string Folder = WebCommon.GetContextValue(form, request, "filePath");
                string fullpath = ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
                string DataImportFiles = "A01.xml";
                string DataImportFiles_UNIT = "B01.xml";
                string DataImportFiles_Organ = "D01.xml";
                log.WriteLoge("接受参数（压缩包名字）:Forlder=" + Folder);
                // Turns forward slashes into backslashes so the relative name joins the
                // backslash-based base path, e.g. "pkg/sub" becomes "pkg\sub".
                Folder = Folder.Replace('/', '\\');
                if (Folder != null && Folder != "")
                {
                    // Rejects names such as "..\other" that resolve outside the DataImport base;
                    // the ArgumentException is handled by the catch below.
                    if (!IsUnderFolder(fullpath, fullpath + Folder))
                    {
                        throw new ArgumentException("filePath");
                    }
                    fullpath = fullpath + Folder;
                }
                // With no folder name, fullpath stays the DataImport base itself and processing
                // still continues from there.
                if (Folder == "" || Folder == null)
                {
                    Mag = Mag + "没有找到压缩文件<br />";
                    log.WriteLoge("异常：没有找到压缩文件");
                }
                // Each scratch table is created only when missing and has one uniqueidentifier
                // column named after the key that its XML mapping writes.
                DataSource.ExecuteNonQuery("IF NOT EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('DataImport_A00_XmlTemp') AND type='U') " +
                                          "CREATE TABLE DataImport_A00_XmlTemp(A00 UNIQUEIDENTIFIER);" +
                                          "IF NOT EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('DataImport_B00_XmlTemp') AND type='U') " +
                                          "CREATE TABLE DataImport_B00_XmlTemp(B00 UNIQUEIDENTIFIER); " +
                                          "IF NOT EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('DataImport_D00_XmlTemp') AND type='U') " +
                                          "CREATE TABLE DataImport_D00_XmlTemp(D00 UNIQUEIDENTIFIER)");
                // Must run after the tables exist, because bulk copy needs its destination table.
                Organ_Unit_Person_XmlToDB(fullpath, DataImportFiles, DataImportFiles_UNIT, DataImportFiles_Organ);
                // The left join leaves inA01 null for people missing from the person file, and
                // ISNULL turns that into '' so the WHERE keeps only them. Example: org d1 is in
                // the D file, A01 holds p1 and p2 in d1, and the A file lists only p1, giving 1.
                // string.Concat turns a null scalar into "".
                string personChangedCount = string.Concat(DataSource.ExecuteScalar("select COUNT(A01.A00) from dbo.A01 INNER JOIN dbo.DataImport_D00_XmlTemp InD01 ON InD01.D00 = A01.BJXA0112 " +
                                    "LEFT  JOIN dbo.DataImport_A00_XmlTemp inA01 ON inA01.A00 = A01.A00 " +
                                    "WHERE ''=ISNULL(CAST(inA01.A00 AS NVARCHAR(36)),'')"));
                form.Ctx.Put("personChangedCount", personChangedCount);
            }
            catch (Exception e)
            {
                log.WriteLoge("出现异常在:" + e.Message.ToString());
                form.Ctx.Put("AlertMessage", "导入数据对比失败!");
                // Failure still forwards to "success"; the page tells the cases apart by
                // AlertMessage, and the finally block runs before returning.
                return mapping.FindForward("success");
            }
            finally
            {
                // The tables are created only when missing, so leftover rows would add to the next
                // count. Dropping them here, whether or not a step above throws, gives the next run
                // empty tables.
                DataSource.ExecuteNonQuery("IF EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('DataImport_A00_XmlTemp') AND type='U')" +
                                       " drop TABLE DataImport_A00_XmlTemp; " +
                                       "IF EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('DataImport_B00_XmlTemp') AND type='U')" +
                                       " drop TABLE DataImport_B00_XmlTemp; " +
                                       "IF EXISTS(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('DataImport_D00_XmlTemp') AND type='U')" +
                                       " drop TABLE DataImport_D00_XmlTemp ");
            }
            return mapping.FindForward("success");

        }

        /// <summary>
        /// Both paths are made absolute and given a trailing separator so that a sibling such as
        /// "DataImport2" does not pass as inside "DataImport". The base folder itself counts as
        /// inside. The comparison ignores case.
        /// </summary>
        private static bool IsUnderFolder(string baseFolder, string path)
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(sep))
            {
                basePath += sep;
            }
            string target = Path.GetFullPath(path);
            if (!target.EndsWith(sep))
            {
                target += sep;
            }
            return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 解压单位人员部门信息XML文件，并导入到数据库
        /// </summary>
        private static void Organ_Unit_Person_XmlToDB(String fullpath, String personXml, String unitXml, String organXml)
        {
            //解压部门信息XML文件，并导入到临时数据库
            string destTblName = "DataImport_D00_XmlTemp";
            // Each file gets one mapping, copying its key column to the same-named column of its
            // scratch table.
            List<ColumnMappingModel> listMapColName = new List<ColumnMappingModel>();
            listMapColName.Add(new ColumnMappingModel("D00", "D00"));
            XmlWriteToDB(fullpath, organXml, destTblName, listMapColName);

            //解压单位信息XML文件，并导入到数据库
            destTblName = "DataImport_B00_XmlTemp";
            listMapColName = new List<ColumnMappingModel>();
            listMapColName.Add(new ColumnMappingModel("B00", "B00"));
            XmlWriteToDB(fullpath, unitXml, destTblName, listMapColName);

            //解压人员信息XML文件，并导入到数据库
            destTblName = "DataImport_A00_XmlTemp";
            listMapColName = new List<ColumnMappingModel>();
            listMapColName.Add(new ColumnMappingModel("A00", "A00"));
            XmlWriteToDB(fullpath, personXml, destTblName, listMapColName);
        }

        /// <summary>
        /// 批量插入XML文件到数据库表
        /// </summary>
        /// <param name="fullpath">文件路径</param>
        /// <param name="personXml">XML文件名</param>
        /// <param name="destTblName">表名</param>
        /// <param name="listMapColName">XML文件Schema和数据库源列名映射关系</param>
        private static void XmlWriteToDB(String fullpath, String personXml, string destTblName, List<ColumnMappingModel> listMapColName)
        {
            // A missing file is skipped without error and its table stays empty. With no D file
            // the count is 0; with no A file, every person in a listed organization is counted.
            if (System.IO.File.Exists(fullpath + "\\" + personXml))
            {
                //读取XML文件到临时表
                DataSet ds = new DataSet();
                // ReadSchema applies an inline schema if the file has one, so column types come
                // from it.
                ds.ReadXml(fullpath + "\\" + personXml, XmlReadMode.ReadSchema);

                if (ds != null && ds.Tables.Count > 0)
                {
                    using (SqlConnection sourceConnection = DataSource.Connection())
                    {
                        // The connection is opened only if DataSource.Connection hands it back
                        // closed.
                        if (sourceConnection.State != ConnectionState.Open)
                        {
                            sourceConnection.Open();
                        }
                        // 拷贝XML数据到数据库指定表
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sourceConnection))
                        {
                            bulkCopy.DestinationTableName = destTblName;
                            //TimeOut设置
                            bulkCopy.BulkCopyTimeout = 900;

                            // BulkCopyTimeout is in seconds, so the limit is 15 minutes. A batch
                            // size this large usually sends all rows in one batch.
                            bulkCopy.BatchSize = 500000;
                            for (int i = 0; i < listMapColName.Count; i++)
                            {
                                ColumnMappingModel colMap = listMapColName[i];
                                // Mappings go by column name, and unmapped XML columns are not
                                // copied.
                                bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(colMap.SourceColumnName, colMap.DestinationColumnName));
                            }
                            // Only the first table read from the XML is copied.
                            bulkCopy.WriteToServer(ds.Tables[0]);
                        }
                        sourceConnection.Close();
                    }
                }

            }

        }


        /// <summary>
        /// XML写入数据库表列映射对象
        /// </summary>
        public class ColumnMappingModel
        {

            private string _SourceColumnName;
            private string _DestinationColumnName;
            public string SourceColumnName
            {
                get { return _SourceColumnName; }
                set { _SourceColumnName = value; }
            }
            public string DestinationColumnName
            {
                get { return _DestinationColumnName; }
                set { _DestinationColumnName = value; }
            }

            /// <summary>
            /// Sets the values through the properties; the parameter names only shadow the backing
            /// fields.
            /// </summary>
            public ColumnMappingModel(string _SourceColumnName, string _DestinationColumnName)
            {
                SourceColumnName = _SourceColumnName;
                DestinationColumnName = _DestinationColumnName;
            }

        }
    }
}
