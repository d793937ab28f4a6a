/*
 * Takes an uploaded Access .mdb file, saves it under a unique name in the application's
 * datacomeback folder, and reads the year caption and description from its RptYears table over Jet
 * OLE DB. It then checks that the main data source has report periods for that year and node, and
 * it applies a year and system restriction. On success it puts the year, type, ids and the file
 * path into the form context. Every outcome, good or bad, returns the "success" forward, and only
 * the emessage value tells them apart.
 */
using System;
using System.Web;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.IO;
using SolraDex.Stat.Data;
using System.Data;
using SolraDex.Stat.Web.Util;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.OleDb;

namespace SolraDex.Stat.Web.MeldaLin
{
    class DataComeBack : global::SolraDex.ezWeb.Controller.Action
    {
        public DataComeBack()
        { }
        /// <summary>
        /// Reads systemID and nodeID from the request, then checks the upload step by step,
        /// returning early with an error emessage at the first failed check.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            int systemID = Convert.ToInt32(request["systemID"] ?? "");
            string nodeID = request["nodeID"] ?? "";

            string emessage;
            // This check must run before Files[0] is indexed, since that would throw on an empty
            // collection.
            if (request.Files.Count == 0)
            {
                emessage = "请选择文件";
                form.Ctx.Put("emessage", emessage);
                return mapping.FindForward("success");
            }


            HttpPostedFile myFile = request.Files[0];
            // GetFileName keeps only the file-name part of the client-supplied name, and the
            // result is empty when a file field was posted without a file.
            string nameFormPath = Path.GetFileName(myFile.FileName);

            if (nameFormPath == "")
            {
                emessage = "请选择文件";
                form.Ctx.Put("emessage", emessage);
                return mapping.FindForward("success");
            }

            // Only the text after the last dot is compared, so "a.b.MDB" passes; a bare "mdb" also
            // passes, because Split then returns that single element.
            string[] filename = nameFormPath.Split('.');
            if (filename[filename.Length - 1].ToLower() != "mdb")
            {
                emessage = "请选择后缀名为mdb的文件";
                form.Ctx.Put("emessage", emessage);
                return mapping.FindForward("success");
            }

            try
            {
                // GetFileName on nodeID keeps only its last path segment, and the Guid makes each
                // saved name unique, e.g. "N1_2015_<guid>.mdb".
                string tempFormName = Path.GetFileName(nodeID) + "_" + systemID + "_" + Guid.NewGuid() + ".mdb";
                string fileDir = global::SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\datacomeback";

                if (!Directory.Exists(fileDir))
                {
                    SolraDex.BAP.Util.FileUtil.CreateDirectory(fileDir);
                }

                // fileDir is reused from here on as the full path of the saved file.
                fileDir = global::SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\datacomeback\\" + tempFormName;


                if (File.Exists(fileDir))
                {
                    File.Delete(fileDir);
                }

                myFile.SaveAs(fileDir);

                // Each call opens its own connection to the saved file and reads the first
                // RptYears row; an empty table yields "".
                string year = getyear(fileDir).ToString();
                string yearDesc = getYearDesc(fileDir).ToString();

                string newYear = year + yearDesc;
                // The year is matched as a substring of catalog names, with single quotes doubled.
                // An empty year gives LIKE '%%', which matches every name.
                string getyearsql = "select * from stat_RptNodePeriods where pid in (select pid from stat_RptPeriodsCatalog_r where cid in (select cid from stat_RptCatalog where name like '%" + year.Replace("'", "''") + "%'and systemid='" + systemID + "') AND NODEID='" + nodeID.Replace("'", "''") + "')";
                if (DataSource.ExecuteQuery(getyearsql).Rows.Count == 0)
                {
                    // The Data key tags this exception, so the catch block shows its message alone
                    // instead of the generic prefix plus ex.Message.
                    Exception ex = new Exception(); ex.Data["hasC"] = "数据库中没有要导入的年度，请先接收该年度的下发盘！";
                    throw ex;
                }

                // Concatenating with "" turns a missing context value into "", which is handled
                // the same as "true".
                string ip = form.Ctx.Get("isPrivate") + "";
                if (ip == "true" || ip == "")
                {
                    // For system 2015 with year caption "2002", only one fixed nodeID may
                    // continue; any other node throws with the "is2002" key.
                    if (year == "2002" && systemID == 2015)
                    {
                        if (nodeID.ToLower() != "c9b539d6-d7f7-4444-9403-d7b140702464")
                        {
                            Exception ex = new Exception(); ex.Data["is2002"] = "因为涉密问题，不允许导入";
                            throw ex;
                        }
                    }
                }


                form.Ctx.Put("year", year);
                // The type is set only for systems 2015 and 5010; any other system leaves it
                // unset.
                if (systemID == 2015)
                    form.Ctx.Put("type", "党员");
                else if (systemID == 5010)
                    form.Ctx.Put("type", "干部");

                form.Ctx.Put("systemID", systemID);
                form.Ctx.Put("nodeID", nodeID);


                // Backslashes become forward slashes before the path is stored, e.g.
                // "C:\app\x.mdb" becomes "C:/app/x.mdb".
                fileDir = fileDir.Replace("\\".ToCharArray()[0], "/".ToCharArray()[0]);
                form.Ctx.Put("mdbpath", fileDir);
                // "movedata" marks success in emessage and sets this outcome apart from the error
                // texts.
                form.Ctx.Put("emessage", "movedata");

                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                emessage = "导入失败 :";

                // For exceptions without these keys, Data returns null, and null + "" is "", so
                // hasC is checked first, then is2002, then the generic message.
                if (ex.Data["hasC"] + "" != "")
                {
                    emessage = ex.Data["hasC"] + "";
                }
                else if (ex.Data["is2002"] + "" != "")
                {
                    emessage = ex.Data["is2002"] + "";
                }
                else
                {
                    emessage += ex.Message.ToString();
                }
                form.Ctx.Put("emessage", emessage);
                return mapping.FindForward("success");
            }
        }



        /// <summary>
        /// Returns the Caption of the first RptYears row, or "" if the table is empty, and closes
        /// the connection it opened.
        /// </summary>
        public string getyear(string unmdbPath)
        {
            string year = "";
            string sql = "select * from RptYears";
            OleDbConnection sqlconn = GetOldConn(unmdbPath);
            DataTable dt = ExecuteQuery(sql, sqlconn);
            if (dt.Rows.Count > 0)
            {
                year = dt.Rows[0]["Caption"].ToString();
            }
            dt.Clear();
            sqlconn.Close();
            return year;
        }
        /// <summary>
        /// Works the same way as getyear but reads the Description column.
        /// </summary>
        public string getYearDesc(string unmdbPath)
        {
            string year = "";
            string sql = "select * from RptYears";
            OleDbConnection sqlconn = GetOldConn(unmdbPath);
            DataTable dt = ExecuteQuery(sql, sqlconn);
            if (dt.Rows.Count > 0)
            {
                year = dt.Rows[0]["Description"].ToString();
            }
            dt.Clear();
            sqlconn.Close();
            return year;
        }

        /// <summary>
        /// Builds the table's columns from the reader's schema rows (nullability, auto-increment,
        /// name, type, read-only, unique, and length for strings), then copies each row by column
        /// position. A column marked unique with repeated values would make Rows.Add throw.
        /// </summary>
        private DataTable GetDataTableFromDataReader(OleDbDataReader reader)
        {
            DataTable schemaTable = reader.GetSchemaTable();
            DataColumn[] columns = new DataColumn[schemaTable.Rows.Count];
            for (int i = 0; i < schemaTable.Rows.Count; i++)
            {
                DataColumn column = new DataColumn();
                column.AllowDBNull = (bool)schemaTable.Rows[i]["AllowDBNull"];
                column.AutoIncrement = (bool)schemaTable.Rows[i]["IsAutoIncrement"];
                column.ColumnName = (string)schemaTable.Rows[i]["ColumnName"];
                // The schema's DataType holds a full type name such as "System.Int32", which
                // Type.GetType resolves.
                column.DataType = Type.GetType(schemaTable.Rows[i]["DataType"].ToString());
                if (column.DataType == Type.GetType("System.String"))
                {
                    column.MaxLength = (int)schemaTable.Rows[i]["ColumnSize"];
                }
                column.ReadOnly = (bool)schemaTable.Rows[i]["IsReadOnly"];
                column.Unique = (bool)schemaTable.Rows[i]["IsUnique"];
                columns[i] = column;
            }
            DataTable dataTable = new DataTable();
            dataTable.Columns.AddRange(columns);
            while (reader.Read())
            {
                DataRow row = dataTable.NewRow();
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    row[i] = reader[i];
                }
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }

        /// <summary>
        /// The helper reads the reader to its end; closing the connection is left to the caller.
        /// </summary>
        public DataTable ExecuteQuery(string sql, OleDbConnection sqlconn)
        {
            DataTable dataTable = null;
            OleDbCommand sqlcmd = new OleDbCommand(sql, sqlconn);
            OleDbDataReader reader = sqlcmd.ExecuteReader();
            dataTable = GetDataTableFromDataReader(reader);
            return dataTable;
        }

        /// <summary>
        /// Creates a new connection with the Jet 4.0 provider, using the given path as the data
        /// source. A new connection starts closed, so Open always runs, and the caller must close
        /// it.
        /// </summary>
        public OleDbConnection GetOldConn(string strDBName)
        {
            OleDbConnection oldConn = null;
            oldConn = new OleDbConnection();
            string connString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data source= " + strDBName;
            oldConn.ConnectionString = connString;
            if (oldConn.State.ToString().ToLower().Equals("closed"))
            {
                oldConn.Open();
            }
            return oldConn;
        }
    }

}
