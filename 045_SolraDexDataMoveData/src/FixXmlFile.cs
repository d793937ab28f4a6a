/*
 * Rewrites two data files of an import package when its ConfigFile.xml has SystemID 1014 and both
 * GbjyStartTime and GbjyEndTime columns. The constructor reads the config and the A11 and BJJA62
 * XML tables and gathers their A00 ids. It keeps only the ids found in a01 and deletes those
 * people's matching database rows inside the window. It then overwrites A11.xml and BJJA62.xml
 * with only the rows whose span lies inside the window. XMLDataTable supplies each table and
 * substitutes an empty table shaped like the database table when a file is missing. Outcomes reach
 * callers only through NeedFix, Persons, GBJYTime and Erro.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;

namespace SolraDex.DataMove.Data
{
    public class FixXmlFile
    {
        /// <summary>
        /// Folder holding the package XML files. XMLDataTable joins it to a file name with a
        /// backslash, and ToXmlFile joins it with Path.Combine.
        /// </summary>
        private string path = "";//XML文件地址
        /// <summary>
        /// Turns true as soon as the config has both window columns, before the window values are
        /// checked. It therefore stays true even when Erro is set afterwards.
        /// </summary>
        private bool needFix = false;//是否需要补录，干部教育模块
        /// <summary>
        /// 是否需要补录
        /// </summary>
        public bool NeedFix
        {
            get { return needFix; }
            set { needFix = value; }
        }
        /// <summary>
        /// Comma-separated A00 ids from the package that also exist in a01. It is set only after
        /// that lookup and otherwise stays empty.
        /// </summary>
        private string persons = "";//需要修改的人员ID
        public string Persons
        {
            get { return persons; }
            set { persons = value; }
        }
        /// <summary>
        /// Empty text means no failure was recorded. Each early return in the constructor sets a
        /// message first, but an exception caught by the outer handler adds none.
        /// </summary>
        public string Erro="";//发生错误时，抛出错误
        /// <summary>
        /// Start and end joined by '=', each in DateTime's default current-culture text. It is
        /// assigned before the order check, so it is filled even when start is after end.
        /// </summary>
        private string _GBJYTime = "";
        public string GBJYTime
        {
            get { return _GBJYTime; }
            set { _GBJYTime = value; }
        }
        /// <summary>
        /// Every exception is absorbed by the outer catch. If ConfigFile.xml is absent,
        /// XMLDataTable returns null and reading its Rows throws into that handler, which leaves
        /// NeedFix false and Persons empty.
        /// </summary>
        public FixXmlFile(string path, WriteLog log)
        {
            try
            {
                this.path = path;
                DataTable ConfigFile = XMLDataTable(this.path, "ConfigFile");
                if (ConfigFile.Rows.Count > 0)
                {
                    // Only a first config row whose SystemID text is exactly 1014 leads to any
                    // further reading; any other value leaves every property at its default.
                    if (ConfigFile.Columns.Contains("SystemID") && ConfigFile.Rows[0]["SystemID"].ToString()=="1014")
                    {
                        log.SetFileName("干部教育数据导入");
                        if (ConfigFile.Columns.Contains("GbjyStartTime") && ConfigFile.Columns.Contains("GbjyEndTime"))
                        {
                            needFix = true;
                            // A missing A11.xml or BJJA62.xml comes back as an empty table with
                            // the database columns, so the loops below find no rows.
                            DataTable dt_a11 = XMLDataTable(this.path, "A11");
                            DataTable dt_bjja62 = XMLDataTable(this.path, "BJJA62");
                            DataTable dt = null;
                            string Persons = "";

                            if (ConfigFile.Rows[0]["GbjyStartTime"].ToString() == "")
                            {
                                Erro = "ConfigFile.xml文件中起始时间不能为空";
                                return;
                            }
                            if (ConfigFile.Rows[0]["GbjyEndTime"].ToString() == "")
                            {
                                Erro = "ConfigFile.xml文件中终止时间不能为空";
                                return;
                            }
                            // Convert.ToDateTime parses under the current culture. Text that does
                            // not parse throws into the outer handler and leaves Erro unset.
                            DateTime GbjyStartTime = Convert.ToDateTime(ConfigFile.Rows[0]["GbjyStartTime"]);
                            DateTime GbjyEndTime = Convert.ToDateTime(ConfigFile.Rows[0]["GbjyEndTime"]);
                            GBJYTime = GbjyStartTime + "=" + GbjyEndTime;
                            if (GbjyStartTime > GbjyEndTime)
                            {
                                Erro = "ConfigFile.xml文件中起始时间不能大于终止时间";
                                return;
                            }

                            // Builds a comma-separated list of distinct A00 values from both
                            // tables. The duplicate test compares whole comma-separated ids, so an
                            // id contained in one already listed, such as 12 after 123, is still added.
                            if (dt_a11.Rows.Count > 0)
                            {
                                for (int i = 0; i < dt_a11.Rows.Count; i++)
                                {
                                    string a00 = dt_a11.Rows[i]["A00"].ToString();
                                    if (("," + Persons + ",").IndexOf("," + a00 + ",") < 0)
                                    {
                                        Persons = Persons == "" ? a00 : Persons + "," + a00;
                                    }
                                }
                            }
                            if (dt_bjja62.Rows.Count > 0)
                            {
                                for (int i = 0; i < dt_bjja62.Rows.Count; i++)
                                {
                                    string a00 = dt_bjja62.Rows[i]["A00"].ToString();
                                    if (("," + Persons + ",").IndexOf("," + a00 + ",") < 0)
                                    {
                                        Persons = Persons == "" ? a00 : Persons + "," + a00;
                                    }
                                }
                            }
                            if (Persons == "")
                            {
                                Erro = "数据包没有数据";
                                log.WriteLoge("数据包没有数据");
                                return;
                            }

                            string str_erro = "";
                            // Keeps only ids that have a row in a01, in the order the query
                            // returns them. The ref argument collects name:id pairs for those
                            // rows.
                            Persons = CheckIsUpdatePersons(Persons,ref str_erro);
                            this.persons = Persons;
                            if (Persons == "" || Persons == null)
                            {
                                Erro = "库中没有人员的基本信息集";
                                log.WriteLoge("库中没有人员的基本信息集");
                                return;
                            }
                            // Cuts both tables down to rows whose start and end both lie inside
                            // the window. These filtered tables are what later replace the package
                            // files.
                            dt = FixXmlFileFromTime(dt_a11, GbjyStartTime, GbjyEndTime, "A1107", "A1111", true);//干部经历在时间段中的直接调整
                            DataTable dt2 = FixXmlFileFromTime(dt_bjja62, GbjyStartTime, GbjyEndTime, "BJJA6201", "BJJA6202", true);//培训情况在时间段中的直接调整

                            // Removes existing records of these people whose span falls entirely
                            // inside the window and whose BJXA1120 or BJJA6205 is set, so the
                            // re-imported rows do not duplicate them. Dates are embedded as
                            // culture-invariant yyyy-MM-dd HH:mm:ss text.
                            string strDelA11 = "delete from a11 where a00 in ('" + Persons.Replace("'", "''").Replace(",", "','") + "') and a1107>='" + GbjyStartTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "' and a1111<='" + GbjyEndTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "' and BJXA1120 is not null";
                            string strDelBJJA62 = "delete from BJJA62 where a00 in ('" + Persons.Replace("'", "''").Replace(",", "','") + "') and BJJA6201>='" + GbjyStartTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "' and BJJA6202<='" + GbjyEndTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "' and BJJA6205 is not null";
                            // The deletes run before any file is rewritten, so a failed delete
                            // leaves both XML files as they were. The SQL is logged only after
                            // both statements succeed.
                            try
                            {
                                DataSource.ExecuteNonQuery(strDelA11);
                                DataSource.ExecuteNonQuery(strDelBJJA62);
                                log.WriteLoge("删除A11的SQL:" + strDelA11);
                                log.WriteLoge("删除BJJA62的SQL:" + strDelBJJA62);
                            }
                            catch (Exception ex)
                            {
                                Erro = "删除库中人员时失败";
                                return;
                            }
                            // Overwrites A11.xml with the filtered rows and an inline schema. A
                            // false result only skips the success log line.
                            if (ToXmlFile(dt, this.path, "A11.xml"))
                            {
                                log.WriteLoge("补录A11.xml成功");
                            }
                            if (ToXmlFile(dt2, this.path, "BJJA62.xml"))
                            {
                                log.WriteLoge("补录BJJA62.xml成功");
                            }
                        }
                        else
                        {
                            log.WriteLoge("ConfigFile.xml里没有GbjyStartTime，GbjyEndTime字段");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// 修改在时间段内的数据
        /// </summary>
        /// <param name="dt">带修改的表</param>
        /// <param name="starttime">起始时间</param>
        /// <param name="endtime">终止时间</param>
        /// <param name="startfield">起始时间字段名</param>
        /// <param name="endfield">终止时间字段名</param>
        /// <param name="isBetween">是否位于时间段中间</param>
        /// <returns></returns>
        private DataTable FixXmlFileFromTime(DataTable dt, DateTime starttime, DateTime endtime, string startfield, string endfield, bool isBetween)
        {
            // Clone copies the columns but no rows, so the result starts empty with dt's shape.
            DataTable dt_temp = new DataTable();
            dt_temp = dt.Clone();
            if (dt.Rows.Count > 0)//当数据包中有数据时
            {
                // The filter embeds both dates in their default current-culture text and sorts the
                // matches by startfield. Take a window from 2020-01-01 to 2020-12-31. With
                // isBetween true, a row running 2020-03-01 to 2020-05-01 is kept and one running
                // 2019-11-01 to 2020-02-01 is dropped. With false, a row is kept when it starts at
                // or before the window start or ends at or after the window end.
                DataRow[] drs = isBetween ? dt.Select(startfield + " >= '" + starttime + "' and " + endfield + " <= '" + endtime + "'", startfield) : dt.Select(startfield + " <= '" + starttime + "' or " + endfield + " >= '" + endtime + "'", startfield);
                for (int i = 0; i < drs.Length; i++)
                {
                    dt_temp.ImportRow(drs[i]);
                }
            }
            return dt_temp;
        }
        /// <summary>
        /// 将两个datatable拼接在一起
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="sortfield">排序字段名</param>
        /// <returns></returns>
        private DataTable ToNewDataTable(DataTable dt1, DataTable dt2, string sortfield)
        {
            DataTable dt_temp = new DataTable();
            // The result holds all dt1 rows followed by all dt2 rows in a copy of dt1's schema.
            dt_temp = dt1.Clone();
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                dt_temp.ImportRow(dt1.Rows[i]);
            }
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                dt_temp.ImportRow(dt2.Rows[i]);
            }
            DataRow[] drs = dt_temp.Select("1=1", sortfield);
            return dt_temp;
        }
        /// <summary>
        /// 将三个datatable拼接在一起
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="dt3"></param>
        /// <param name="sortfield">排序字段名</param>
        /// <returns></returns>
        private DataTable ToNewDataTable(DataTable dt1, DataTable dt2, DataTable dt3, string sortfield)
        {
            DataTable dt_temp = new DataTable();
            // Works like the two-table overload, with dt3's rows appended last.
            dt_temp = dt1.Clone();
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                dt_temp.ImportRow(dt1.Rows[i]);
            }
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                dt_temp.ImportRow(dt2.Rows[i]);
            }
            for (int i = 0; i < dt3.Rows.Count; i++)
            {
                dt_temp.ImportRow(dt3.Rows[i]);
            }
            DataRow[] drs = dt_temp.Select("1=1", sortfield);
            return dt_temp;
        }
        /// <summary>
        /// 将datatable写入XML文件
        /// </summary>
        private bool ToXmlFile(DataTable dt, string path, string xmlname)
        {
            bool success = false;
            try
            {
                // WriteSchema stores the column definitions inline so that ReadXml can restore
                // them. Any exception becomes a false result.
                dt.WriteXml(Path.Combine(path, xmlname), XmlWriteMode.WriteSchema);
                success = true;
            }
            catch
            {
                return false;
            }
            return success;
        }
        private DataTable XMLDataTable(string path, string xmlfilename)
        {
            try
            {
                if (File.Exists(this.path + "\\" + xmlfilename + ".xml"))
                {
                    DataSet ds_1 = new DataSet();
                    ds_1.ReadXml(path + "\\" + xmlfilename + ".xml", XmlReadMode.Auto);
                    return ds_1.Tables[0];
                }
                else
                {
                    // ConfigFile has no database table to fall back on, so a missing config yields
                    // null.
                    if (xmlfilename.ToLower() == "configfile")
                        return null;
                    // The where 1<>1 condition returns no rows but still carries the table's
                    // columns, giving an empty table in place of the missing file.
                    DataTable dt1 = DataSource.ExecuteQuery("select * from " + xmlfilename + " where 1<>1");
                    ToXmlFile(dt1, this.path, xmlfilename);
                    return dt1;
                }
            }
            catch (Exception ex)
            {
                Erro = "数据包文件格式错误";
                return null;
            }

        }
        private string CheckIsUpdatePersons(string a00s, ref string a00a0101s)
        {
            string A00s = "";
            if (a00s.Length > 0)
            {
                // Single quotes are doubled first, then the commas are turned into quoted
                // separators. For example, 12,34 becomes in('12','34'). Empty input skips the
                // query and returns empty text.
                string sql = "select a00,a0101 from a01 where a00 in('" + a00s.Replace("'", "''").Replace(",", "','") + "')";
                DataTable dt1 = DataSource.ExecuteQuery(sql);
                if (dt1.Rows.Count > 0)
                {
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        A00s = A00s == "" ? dt1.Rows[i]["A00"].ToString() : A00s + "," + dt1.Rows[i]["A00"].ToString();
                        a00a0101s = a00a0101s == "" ? (dt1.Rows[i]["a0101"].ToString() + ":" + dt1.Rows[i]["A00"].ToString()) : a00a0101s + "," + dt1.Rows[i]["a0101"].ToString() + ":" + dt1.Rows[i]["A00"].ToString();
                    }
                }
            }
            return A00s;
        }
        private void getLogByDT(DataTable dt,WriteLog log)
        {
            // Logs one comma-joined line of column names, then one comma-joined line per row built
            // from each value's ToString text. DBNull values print as empty.
            string collumns = "";
            foreach (DataColumn dc in dt.Columns)
            {
                if (collumns == "")
                {
                    collumns = dc.ColumnName;
                }
                else
                {
                    collumns = collumns + "," + dc.ColumnName;
                }
            }
            log.WriteLoge(collumns);
            foreach (DataRow dr in dt.Rows)
            {
                string strvalue = "";
                foreach (object o in dr.ItemArray)
                {
                    if (strvalue == "")
                    {
                        strvalue = o.ToString();
                    }
                    else
                    {
                        strvalue = strvalue + "," + o.ToString();
                    }
                }
                log.WriteLoge(strvalue);
            }
        }
    }
}
