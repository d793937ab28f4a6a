/*
 * Builds a DataTable of error entries. It finds the log4net "file" appender path in the
 * application's Web.config, copies that file to a temporary file, parses the copy line by line and
 * then deletes it. A line that begins with a timestamp starts a new row with Log_Date, LogClass
 * and LogContent, and any other line is appended to the previous row's content. All three columns
 * are strings, so Execute and GetErrorLogByTime filter Log_Date with string comparisons. FilterLog
 * calls GetAllErrorLog for the ERROR_LOG kind.
 */
using System;
using System.Text;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using ActionMapping = SolraDex.ezWeb.Action.ActionMapping;
using ActionForward = SolraDex.ezWeb.Action.ActionForward;
using ActionForm = SolraDex.ezWeb.Action.ActionForm;
using HttpRequest = System.Web.HttpRequest;
using HttpResponse = System.Web.HttpResponse;

using System.Xml;
using System.Text.RegularExpressions;
using System.IO;

using NVelocity.Context;
using SolraDex.BAP.Util.DB;
using System.Data;


namespace SolraDex.DBLog.Web
{
    class GetErrorLog : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string startDate = request["startDate"] ?? "";
            string endDate = request["endDate"] ?? "";
            string start = request["start"] ?? "";
            string limit = request["limit"] ?? "";

            string errLogdate = "";

            // The whole file is parsed on every request; date bounds are applied afterwards to the
            // in-memory table.
            DataTable dt = GetAllErrorLog();
           
            
            if (startDate != "" || endDate != "")
            {
                if (startDate != "" && endDate != "")

                {
                    errLogdate = "Log_Date >='" + startDate + " 'and Log_Date <= '" + endDate + "'";

                }
                else
                {
                    if (startDate != "")
                    {
                        errLogdate = "Log_Date >='" + startDate + "'";
                    }
                    else
                    {
                        errLogdate = "Log_Date <='" + endDate + "'";
                    }
                }

                // The template gets a DataRow[] when a bound is set and the DataRowCollection
                // otherwise. The Select runs a second time just to count rows, and the same
                // expression yields the same rows.
                form.Ctx.Put("TableErrLog", dt.Select(errLogdate));
                form.Ctx.Put("TblCount", dt.Select(errLogdate).Length);
            }
            else
            {
                form.Ctx.Put("TableErrLog", dt.Rows);
                form.Ctx.Put("TblCount", dt.Rows.Count);
            }



            return mapping.FindForward("success");


        }
        /// <param name="input">表名</param>
        public  string TrimTableName(string input)
        {
            // Removes every run of word characters followed by a dot. For example "dbo.BAP_OP_LOG"
            // becomes "BAP_OP_LOG" and "a.b.c" becomes "c".
            string tablename = System.Text.RegularExpressions.Regex.Replace(input, @"\w+\.", "");
            
            return tablename;
        }


        /// <summary>
        /// 解析字符串为Guid类型
        /// </summary>
        public Guid Guid(string guid)
        {
            // A null or empty string yields a new random Guid rather than Guid.Empty. Any other
            // text must be in a valid Guid format, or the constructor throws FormatException.
            if (string.IsNullOrEmpty(guid))
            {
                return System.Guid.NewGuid();
            }
            else
            {
                return new Guid(guid);
            }
        }

        /// <summary>
        /// Returns the parsed entries sorted newest first. If no log file path is configured, the
        /// returned table has no columns.
        /// </summary>
        public static DataTable GetAllErrorLog()
        {
            ///读取错误日志文件名
            string logFilePath = "";
            string webPath = Constant.AppPath + "Web.config";
            string tempLogFilePath = "";
            XmlDocument webConfigDoc = new XmlDocument();

            DataTable dt = new DataTable("ErrorLog");

            try
            {
                // A failed load is ignored here and leaves the XmlDocument empty.
                webConfigDoc.Load(webPath);
            }
            catch (Exception ex)
            {

            }


            int count = webConfigDoc.ChildNodes.Count;
            // The configuration root is taken to be the document's second child node, which is the
            // case when Web.config begins with an XML declaration.
            foreach (XmlNode node in webConfigDoc.ChildNodes[1].ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                        if (node.Name.ToLower() == "log4net")
                        {
                            XmlNodeList nodeList = node.SelectNodes("appender/param");

                            foreach (XmlNode forNode in nodeList)
                            {

                                if (forNode.NodeType == XmlNodeType.Element)
                                {
                                    // Every appender param named "file" (case-insensitive)
                                    // overwrites logFilePath, so with several appenders the last
                                    // one found wins.
                                    if (forNode.Attributes["name"].Value.ToString().ToLower() == "file")
                                    {
                                        logFilePath = forNode.Attributes["value"].Value;

                                    }


                                }
                            }

                        }
                }
            }
            
            //字段类型转换为string类型

            if (logFilePath != "")
            {
                try
                {
                    tempLogFilePath = Constant.AppPath + "tempError.txt";
                    // Parsing reads a copy rather than the live file. If the configured file does
                    // not exist, no copy is made and the reader below fails, which lands in the
                    // catch.
                    if (File.Exists(logFilePath))
                    {
                        File.Delete(tempLogFilePath);
                        File.Copy(logFilePath, tempLogFilePath);
                    }
                    DataColumn dc = new DataColumn("Log_Date");
                    dc.DataType = typeof(string);
                    dt.Columns.Add(dc);

                    dc = new DataColumn("LogClass");
                    dc.DataType = typeof(string);
                    dt.Columns.Add(dc);

                    
                    dc = new DataColumn("LogContent");               
                    dc.DataType = typeof(string);
                    dt.Columns.Add(dc);


                    using (TextReader txtR = new StreamReader(tempLogFilePath, System.Text.Encoding.Default))
                    {
                        string dataline = "";
                        int rowCount = 0;
                        while ((dataline = txtR.ReadLine()) != null)
                        {
                            // Single and double quotes are removed from each line before parsing,
                            // so stored values never contain them.
                            dataline=dataline.Replace("'", "").Replace("\"", "");

                            //1.判断日志文件每行的格式
                            Regex regex = new Regex(@"^\s*(\d{4})-(\d{1,2})-(\d{1,2})\s*(\d{1,2}):(\d{1,2}):(\d{1,2}),(\d{3})*");
                            Match match = regex.Match(dataline);
                            if (match.Captures.Count != 0)
                            {
                                
                                // Example: "T ERROR Foo.Bar [(null)] <(null)> msg" gives LogClass
                                // "Foo.Bar", the text between "ERROR" and the marker, and
                                // LogContent "msg", the text after the marker with backslashes
                                // doubled. If either marker is missing, Substring throws and
                                // parsing stops in the catch.
                                int index1 = dataline.IndexOf("ERROR");
                                int index2 = dataline.IndexOf("[(null)] <(null)>");


                                DataRow dr = dt.NewRow();
                                dr["Log_Date"] = match.Captures[0].Value;
                                dr["LogClass"] = dataline.Substring(index1 + "ERROR".Length, index2 - "ERROR".Length - index1 ).Trim();
                                dr["LogContent"] = dataline.Substring(index2 + "[(null)] <(null)>".Length ).Replace("\\","\\\\").Trim();

                                dt.Rows.Add(dr);
                                rowCount = dt.Rows.Count;
                            }
                            else
                            {
                                // A continuation line is appended to the last added row. A
                                // continuation before any timestamped line reads index -1, which
                                // throws and ends parsing.
                                DataRow LastrowValue = dt.Rows[rowCount - 1];
                                LastrowValue["LogContent"] += dataline;
                            }
                        }

                    }

                }
                catch (Exception ex)
                {                    
                    // On any failure the rows collected so far are returned unsorted. The finally
                    // block still deletes the temporary copy.
                    return dt;
                }
                finally
                {
                    if (File.Exists(tempLogFilePath))
                    {
                        File.Delete(tempLogFilePath);
                    }
                }

            }

            // "1=1" selects every row, sorted by the Log_Date string in descending order. The rows
            // are imported into a clone so the returned table's own row order is newest first.
            DataRow[] drs = dt.Select("1=1", " Log_Date desc");
            DataTable dttemp = dt.Clone();
            foreach (DataRow dr in drs)
            {
                dttemp.ImportRow(dr);
            }
            return dttemp;
        }


        public static DataTable GetErrorLogByTime(string startDate, string endDate)
        {
            DataTable dt;
                // Both bounds must be non-empty. Otherwise an empty DataTable with no columns is
                // returned.
                if (startDate != "" & endDate != "")
                {
                    string errLogdate = "Log_Date >='" + startDate + " 'and Log_Date <= '" + endDate + "'";
                    DataTable SourDt = GetAllErrorLog();
                    dt = SourDt.Clone();
                    DataRow[] drs= SourDt.Select(errLogdate);
                    foreach (DataRow dr in drs)
                    {
                        dt.NewRow();
                        dt.ImportRow(dr);
                    }
                    return dt;
                }
                else
                {
                    return new DataTable();
                }

        }


    }

}
