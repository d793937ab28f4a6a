/*
 * Runs the calculation formulas stored on report templates and writes each resulting cell value
 * into a report data table. A Compute or ComputeNew call finds the templates to process, splits
 * each template's Compt text into single formulas, and passes each formula to
 * ComputeDao.GetComputeNodes. The CellNode list it returns goes through SaveComNodeList to
 * SaveComNode, which replaces any existing row for that cell. Failures in the compute or save step
 * are collected in three message lists in the returned Hashtable rather than thrown, so one bad
 * formula does not stop the others. Only the SQL queries themselves can throw to the caller.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.MeldaLin;

namespace SolraDex.Stat.Web.Util
{
    public class ComUtil
    {
        /// <summary>
        /// Takes the system and node ids from the ASP.NET session, so it must run inside a request.
        /// Results are saved to the per-cid default table.
        /// </summary>
        public Hashtable Compute(string type, string uid, string cid, string gid, string tid) {
            // Convert.ToString turns a missing session entry into "", which never equals "3002".
            // The per-row stored procedure is therefore skipped.
            string SystemID = Convert.ToString(HttpContext.Current.Session["SYSTEM_ID"]);
            string NodeID = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
            return ComputeNew(type, uid, cid, gid, tid, SystemID, NodeID);
        } 
        /// <summary>
        /// Same as the overload above, but every cell is written into the table named by tblName.
        /// </summary>
        public Hashtable Compute(string type, string uid, string cid, string gid, string tid, string tblName) {
            string SystemID = Convert.ToString(HttpContext.Current.Session["SYSTEM_ID"]);
            string NodeID = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
            return ComputeNew(type, uid, cid, gid, tid, tblName, SystemID, NodeID);
        } 
        /// <summary>
        /// A non-empty type selects relation rows by scope: "U" filters by uid only; "C" filters by
        /// uid and cid; "G" adds gid; any other value filters by uid, cid and tid. An empty type
        /// reads only the template matching tid and gid and uses the caller's uid, cid and tid for
        /// every formula.
        /// </summary>
        public Hashtable ComputeNew(string type, string uid, string cid, string gid, string tid, string SystemID, string NodeID) {
            Hashtable retBox = new Hashtable();
            ArrayList comExpDesc = new ArrayList();
            ArrayList comDfnExpDesc = new ArrayList();
            ArrayList comDBExpDesc = new ArrayList();
            ComputeDao comDao = new ComputeDao();
            // The isnull wrapper returns Compt as "" instead of DBNull, so the empty-formula check
            // below works for templates with no formula. The distinct keeps duplicate relation
            // rows from running the same formulas twice.
            string sqlStr = "select distinct R.tid as [Tid],R.uid as [Uid],R.cid as [Cid],R.gid as [Gid],isnull(T.Compt,'') as [Compt] from [Stat_RptTemplates] as T inner join [Stat_RptUnitRptRelate] as R  on T.Tid = R.Tid ";
            if (type != "") {
                if (type == "U") {
                    sqlStr += " where R.uid='" + SqlText(uid) + "'";
                }
                else if (type == "C") {
                    sqlStr += " where R.uid='" + SqlText(uid) + "' and R.cid='" + SqlText(cid) + "'";
                }
                else if (type == "G") {
                    sqlStr += " where R.uid='" + SqlText(uid) + "' and R.cid='" + SqlText(cid) + "' and R.gid='" + SqlText(gid) + "'";
                }
                else {
                    sqlStr += " where R.uid='" + SqlText(uid) + "' and R.cid='" + SqlText(cid) + "' and R.tid='" + SqlText(tid) + "'";
                }

                // This query is outside any try block, so a database error here reaches the caller
                // and no result Hashtable is returned.
                DataTable dt = DataSource.ExecuteQuery(sqlStr);

                if (dt.Rows.Count > 0) {
                    foreach (DataRow dr in dt.Rows) {
                        // Each relation row carries its own uid, cid and tid. These values, not
                        // the parameters, are passed to the compute and save steps.
                        string getuid = dr["Uid"].ToString();
                        string getcid = dr["Cid"].ToString();
                        string getgid = dr["Gid"].ToString();
                        string gettid = dr["Tid"].ToString();
                        string getcompt = dr["Compt"].ToString();

                        // The stored procedure runs for each row before that row's formulas are
                        // evaluated. Any exception from it propagates.
                        if (SystemID == "3002") {  
                            //进度统计系统调
                            ZALDETOR_TLJC_LeiJi( getuid,  getcid,  gettid);
                        }

                        if (getcompt != "") {
                            //处理空格
                            string[] exps = null;
                            // Trims leading and trailing CRLFs, then turns the remaining CRLFs
                            // into bare LFs so one split pattern handles both. For example,
                            // "A=B\r\nC=D\r\n" becomes "A=B\nC=D".
                            if (Regex.IsMatch(Shrink(getcompt), "\\r\\n")) {
                                getcompt = Regex.Replace(Shrink(getcompt), "\\r\\n", "\n");
                            }
                            // Formulas are separated by a newline or '@'. For example,
                            // "A=B\nC=D@E=F" gives three formulas: "A=B", "C=D" and "E=F".
                            exps = Regex.Split(ShrinkN(getcompt), "\\n|@");

                            foreach (string cS in exps) {
                                //执行计算式
                                if (cS != "") {
                                    ArrayList tmp = new ArrayList();
                                    // The compute and save steps have separate try blocks so their
                                    // messages can be told apart. If computing throws, tmp stays
                                    // the empty list and the save step is skipped.
                                    try {
                                        tmp = comDao.GetComputeNodes(cS, getuid, getcid, gettid);
                                    } catch (Exception ex1) {
                                        comExpDesc.Add("计算式" + cS + "中计算阶段出现错误" + ex1.Message + ex1.TargetSite);
                                    }
                                    try {
                                        if (tmp.Count > 0) {
                                            SaveComNodeList(tmp);
                                        }
                                    } catch (Exception ex2) {
                                        comExpDesc.Add("计算式" + cS + "中保存结果阶段出现错误" + ex2.Message + ex2.TargetSite);
                                    }
                                }

                            }

                        } else {
                            //计算式没填写任何内容
                            comDfnExpDesc.Add("tid: (" + tid + ")没有定义计算式");
                        }
                    }
                } else {
                    //如果返回的是数据库关连出现的要素列不存在，或者要素表不存在
                    comDBExpDesc.Add("SQL语句:" + sqlStr + "没有找到相关记录");
                }

            } else {
                // Only the first matching template row is used.
                string sqlStr1 = "select * from [Stat_RptTemplates] where tid='" + SqlText(tid) + "' and gid='" + SqlText(gid) + "'";

                DataTable dt1 = DataSource.ExecuteQuery(sqlStr1);
                if (dt1.Rows.Count > 0) {
                    // On this path every formula is passed to GetComputeNodes, including empty
                    // pieces left by the split.
                    DataRow dr1 = dt1.Rows[0];


                    if (SystemID == "3002") { 
                        //进度统计系统调
                        ZALDETOR_TLJC_LeiJi( uid,  cid,  tid);
                    }

                    string getcompt = dr1["Compt"].ToString();
                    if (getcompt != "") {
                        string[] exps1 = null;
                        if (Regex.IsMatch(Shrink(getcompt), "\\r\\n")) {
                            getcompt = Regex.Replace(Shrink(getcompt), "\\r\\n", "\n");
                        }
                        exps1 = Regex.Split(ShrinkN(getcompt), "\\n|@");

                        foreach (string cS1 in exps1) {
                            ArrayList tmp = new ArrayList();
                            try {
                                tmp = comDao.GetComputeNodes(cS1, uid, cid, tid);
                            } catch (Exception ex1) {
                                comExpDesc.Add("计算式" + cS1 + "中计算阶段出现错误" + ex1.Message + ex1.TargetSite);
                            }
                            try {
                                if (tmp.Count > 0) {
                                    SaveComNodeList(tmp);
                                }
                            } catch (Exception ex2) {
                                comExpDesc.Add("计算式" + cS1 + "中保存结果阶段出现错误" + ex2.Message + ex2.TargetSite);
                            }
                        }
                    } else {
                        comDfnExpDesc.Add("tid: (" + tid + ")没有定义计算式");
                    }
                } else {
                    comDBExpDesc.Add("SQL语句:" + sqlStr + "没有找到相关记录");
                }
            }

            // comDfnExpDesc holds templates with no formula, comExpDesc holds per-formula compute
            // or save errors, and comDBExpDesc holds lookups that matched no rows. Callers read
            // the lists by these exact keys.
            retBox.Add("comDfnExpDesc", comDfnExpDesc);
            retBox.Add("comExpDesc", comExpDesc);
            retBox.Add("comDBExpDesc", comDBExpDesc);
            return retBox;
        }
        /// <summary>
        /// Same flow as the seven-argument ComputeNew, except that cells are saved into tblName.
        /// For any type other than "U", "C" or "G", the filter also includes gid.
        /// </summary>
        public Hashtable ComputeNew(string type, string uid, string cid, string gid, string tid, string tblName, string SystemID, string NodeID) {
            Hashtable retBox = new Hashtable();
            ArrayList comExpDesc = new ArrayList();
            ArrayList comDfnExpDesc = new ArrayList();
            ArrayList comDBExpDesc = new ArrayList();
            ComputeDao comDao = new ComputeDao();
            string sqlStr = "select distinct R.tid as [Tid],R.uid as [Uid],R.cid as [Cid],R.gid as [Gid],isnull(T.Compt,'') as [Compt] from [Stat_RptTemplates] as T inner join [Stat_RptUnitRptRelate] as R  on T.Tid = R.Tid ";
            if (type != "") {
                if (type == "U") {
                    sqlStr += " where R.uid='" + SqlText(uid) + "'";
                }
                else if (type == "C") {
                    sqlStr += " where R.uid='" + SqlText(uid) + "' and R.cid='" + SqlText(cid) + "'";
                }
                else if (type == "G") {
                    sqlStr += " where R.uid='" + SqlText(uid) + "' and R.cid='" + SqlText(cid) + "' and R.gid='" + SqlText(gid) + "'";
                }
                else {
                    sqlStr += " where R.uid='" + SqlText(uid) + "' and R.cid='" + SqlText(cid) + "' and R.gid='" + SqlText(gid) + "' and R.tid='" + SqlText(tid) + "'";
                }

                DataTable dt = DataSource.ExecuteQuery(sqlStr);

                if (dt.Rows.Count > 0) {
                    foreach (DataRow dr in dt.Rows) {
                        string getuid = dr["Uid"].ToString();
                        string getcid = dr["Cid"].ToString();
                        string getgid = dr["Gid"].ToString();
                        string gettid = dr["Tid"].ToString();
                        string getcompt = dr["Compt"].ToString();

                        if (SystemID == "3002") { 
                            //进度统计系统调
                            ZALDETOR_TLJC_LeiJi( getuid,  getcid,  gettid);
                        }

                        if (getcompt != "") {
                            //处理空格
                            string[] exps = null;
                            if (Regex.IsMatch(Shrink(getcompt), "\\r\\n")) {
                                getcompt = Regex.Replace(Shrink(getcompt), "\\r\\n", "\n");
                            }
                            exps = Regex.Split(ShrinkN(getcompt), "\\n|@");

                            foreach (string cS in exps) {
                                //执行计算式
                                if (cS != "") {
                                    ArrayList tmp = new ArrayList();
                                    try {
                                        tmp = comDao.GetComputeNodes(cS, getuid, getcid, gettid);
                                    } catch (Exception ex1) {
                                        comExpDesc.Add("计算式" + cS + "中计算阶段出现错误" + ex1.Message + ex1.TargetSite);
                                    }
                                    try {
                                        if (tmp.Count > 0) {
                                            // tblName is passed through unchanged and concatenated
                                            // into the SQL as written, so the caller supplies any
                                            // brackets it needs.
                                            SaveComNodeList(tmp, tblName);
                                        }
                                    } catch (Exception ex2) {
                                        comExpDesc.Add("计算式" + cS + "中保存结果阶段出现错误" + ex2.Message + ex2.TargetSite);
                                    }
                                }

                            }

                        } else {
                            //计算式没填写任何内容
                            comDfnExpDesc.Add("tid: (" + tid + ")没有定义计算式");
                        }
                    }
                } else {
                    //如果返回的是数据库关连出现的要素列不存在，或者要素表不存在
                    comDBExpDesc.Add("SQL语句:" + sqlStr + "没有找到相关记录");
                }

            } else {
                string sqlStr1 = "select * from [Stat_RptTemplates] where tid='" + SqlText(tid) + "' and gid='" + SqlText(gid) + "'";

                DataTable dt1 = DataSource.ExecuteQuery(sqlStr1);
                if (dt1.Rows.Count > 0) {
                    DataRow dr1 = dt1.Rows[0];


                    if (SystemID == "3002") {
                        //进度统计系统调
                        ZALDETOR_TLJC_LeiJi( uid,  cid,  tid);
                    }

                    string getcompt = dr1["Compt"].ToString();
                    if (getcompt != "") {
                        string[] exps1 = null;
                        if (Regex.IsMatch(Shrink(getcompt), "\\r\\n")) {
                            getcompt = Regex.Replace(Shrink(getcompt), "\\r\\n", "\n");
                        }
                        exps1 = Regex.Split(ShrinkN(getcompt), "\\n|@");

                        foreach (string cS1 in exps1) {
                            ArrayList tmp = new ArrayList();
                            try {
                                tmp = comDao.GetComputeNodes(cS1, uid, cid, tid);
                            } catch (Exception ex1) {
                                comExpDesc.Add("计算式" + cS1 + "中计算阶段出现错误" + ex1.Message + ex1.TargetSite);
                            }
                            try {
                                if (tmp.Count > 0) {
                                    SaveComNodeList(tmp, tblName);
                                }
                            } catch (Exception ex2) {
                                comExpDesc.Add("计算式" + cS1 + "中保存结果阶段出现错误" + ex2.Message + ex2.TargetSite);
                            }
                        }
                    } else {
                        comDfnExpDesc.Add("tid: (" + tid + ")没有定义计算式");
                    }
                } else {
                    comDBExpDesc.Add("SQL语句:" + sqlStr + "没有找到相关记录");
                }
            }

            retBox.Add("comDfnExpDesc", comDfnExpDesc);
            retBox.Add("comExpDesc", comExpDesc);
            retBox.Add("comDBExpDesc", comDBExpDesc);
            return retBox;
        }

        /// <summary>
        /// Stores one computed cell in the table chosen by cid. The value is kept as a whole number
        /// plus V_type, the count of decimal places that were shifted out. Example: 12.34 becomes
        /// Val 1234 with V_type 2. A zero result removes the cell's row and stores nothing.
        /// </summary>
        public void SaveComNode(CellNode o) {

            int row = o.Row;
            int col = o.Col;
            int relRid = o.Relrid;
            string tid = o.Tid;
            string uid = o.Uid;
            string cid = o.Cid;
            double val = o.Val;
            //元尾数
            int val_type = 0;//默认为元

            // The cid is appended to the table name and SqlName doubles any ']' so the name stays
            // inside its brackets. For example, cid "A1" gives [Stat_RptDataA1].
            string tblName = "[Stat_RptData" + SqlName(cid) + "]";
            // The delete always runs first, so recomputing a cell replaces its old row. A result
            // that is now zero leaves no row at all.
            string delStr = "delete from " + tblName + " where uid ='" + SqlText(uid) + "' and tid='" + SqlText(tid) + "' and relrid='" + relRid + "' and rowid='" + row + "' and colid='" + col + "'";

            DataSource.ExecuteNonQuery(delStr);

            if (val != 0) {
                //当小数比较小而取整时，C#会自动会将小数转换为科学计数法，再转换为东的不太精确地类型，无法查出
                if (Regex.IsMatch(val + "", "\\.")) {
                    //尾数
                    val_type = (val + "").Substring((val + "").IndexOf('.') + 1).Length;
                    // Builds the text "12.34*100", which Evaluator multiplies out. Convert.ToInt64
                    // then rounds the product to a whole number, 1234.
                    string expStr = val + "*" + System.Math.Pow(10, Convert.ToDouble(val_type));
                    val = Convert.ToInt64(Evaluator.EvalToDouble(expStr));
                } else {
                    // The value's text has no '.', so it is rounded to a whole number as is and
                    // V_type stays 0.
                    val = Convert.ToInt64(val);
                    val_type = 0;
                }

                // The value is checked again after rounding, so a result that rounds to zero is
                // not inserted.
                if (val != 0) {
                    string instStr = "insert into " + tblName + " (Uid,Tid,RelRid,Rowid,Colid,Val,V_type) values ('" + SqlText(uid) + "','" + SqlText(tid) + "','" + relRid + "','" + row + "','" + col + "','" + val + "','" + val_type + "')";
                    DataSource.ExecuteNonQuery(instStr);
                }
            }//else do nothing now

        }

        /// <summary>
        /// Saves the nodes in list order. Each element is cast to CellNode. If any save throws, the
        /// nodes before it stay saved and the rest are skipped; the calling Compute method records
        /// the error.
        /// </summary>
        public void SaveComNodeList(ArrayList objs) {
            foreach (CellNode o in objs) {
                SaveComNode(o);
            }

        }

        /// <summary>
        /// Same as the overload above, but every node goes into tblName.
        /// </summary>
        public void SaveComNodeList(ArrayList objs, string tblName) {
            foreach (CellNode o in objs) {
                SaveComNode(o, tblName);
            }

        }
       
        /// <summary>
        /// Same scaling and replace-then-insert rules as the per-cid SaveComNode. The target table
        /// is taken verbatim from tblName.
        /// </summary>
        public void SaveComNode(CellNode o, string tblName) {

            int row = o.Row;
            int col = o.Col;
            int relRid = o.Relrid;
            string tid = o.Tid;
            string uid = o.Uid;
            string cid = o.Cid;
            double val = o.Val;
            //元尾数
            int vType = 0;//默认为元

            string delStr = "delete from " + tblName + " where uid ='" + SqlText(uid) + "' and tid='" + SqlText(tid) + "' and relrid='" + relRid + "' and rowid='" + row + "' and colid='" + col + "'";

            DataSource.ExecuteNonQuery(delStr);

            if (val != 0) {
                //当小数比较小而取整时，C#会自动会将小数转换为科学计数法，再转换为东的不太精确地类型，无法查出
                if (Regex.IsMatch(val + "", "\\.")) {
                    //尾数
                    vType = (val + "").Substring((val + "").IndexOf('.') + 1).Length;
                    string expStr = val + "*" + System.Math.Pow(10, Convert.ToDouble(vType));
                    val = Convert.ToInt64(Evaluator.EvalToDouble(expStr));
                } else {
                    val = Convert.ToInt64(val);
                    vType = 0;
                }

                if (val != 0) {
                    string instStr =
                        "insert into " + tblName +
                        " (Uid,Tid,RelRid,Rowid,Colid,Val,V_type) values ('"
                        + SqlText(uid) + "','"
                        + SqlText(tid) + "','"
                        + relRid + "','"
                        + row + "','"
                        + col + "','"
                        + val + "','"
                        + vType + "')";
                    DataSource.ExecuteNonQuery(instStr);
                }
            }//else do nothing now

        }

        /// <summary>
        /// 计算进度统计系统中表的累计
        /// </summary>
        /// <param name="uid">单位编码</param>
        /// <param name="cid">时点编码</param>
        /// <param name="tid">表编码</param>
        public void ZALDETOR_TLJC_LeiJi(string uid, string cid, string tid) {
            // The procedure receives cid first, then uid, then tid, which differs from this
            // method's parameter order.
            string instStr = "exec dbo.ZALDETOR_TLJC_LeiJi '" + SqlText(cid) + "','" + SqlText(uid) + "','" + SqlText(tid) + "'";
            DataSource.ExecuteNonQuery(instStr);
        }


        /// <summary>
        /// Only when the text starts or ends with CRLF, removes every space plus one leading and
        /// one trailing CRLF, then calls itself again. For example, "\r\n\r\nA = B\r\n" becomes
        /// "A=B". Text with no CRLF at either end is returned unchanged, spaces included.
        /// </summary>
        private string Shrink(string obj) {

            if (Regex.IsMatch(obj, "\\r\\n$") || Regex.IsMatch(obj, "^\\r\\n")) {
                obj = Regex.Replace(Regex.Replace(Regex.Replace(obj, " ", string.Empty), "^\\r\\n", string.Empty), "\\r\\n$", string.Empty);
                obj = Shrink(obj);
            }
            return obj;
        }

        /// <summary>
        /// 处理换行前后的换行符
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string ShrinkN(string obj) {

            // Like Shrink, but for bare LF at either end. It removes one leading and one trailing
            // LF and all spaces, then hands the text to Shrink, not back to itself.
            if (Regex.IsMatch(obj, "\\n$") || Regex.IsMatch(obj, "^\\n")) {
                obj = Regex.Replace(Regex.Replace(Regex.Replace(obj, " ", string.Empty), "^\\n", string.Empty), "\\n$", string.Empty);
                obj = Shrink(obj);
            }
            return obj;
        }



        /// <summary>
        /// Always takes the tid-and-gid template path and ignores type. It never calls the stored
        /// procedure, whatever SystemID is, and saves each cell to the per-cid default table.
        /// </summary>
        public Hashtable Compute(string SystemID, string NodeID, string uid, string cid, string gid, string tid, string type) {
            Hashtable retBox = new Hashtable();
            ArrayList comExpDesc = new ArrayList();
            ArrayList comDfnExpDesc = new ArrayList();
            ArrayList comDBExpDesc = new ArrayList();
            ComputeDao comDao = new ComputeDao();
            // The "no rows" message reports this join query text, although only the template query
            // below is run.
            string sqlStr = "select distinct R.tid as [Tid],R.uid as [Uid],R.cid as [Cid],R.gid as [Gid],isnull(T.Compt,'') as [Compt] from [Stat_RptTemplates] as T inner join [Stat_RptUnitRptRelate] as R  on T.Tid = R.Tid ";
            string sqlStr1 = "select * from [Stat_RptTemplates] where tid='" + SqlText(tid) + "' and gid='" + SqlText(gid) + "'";

            DataTable dt1 = DataSource.ExecuteQuery(sqlStr1);
            if (dt1.Rows.Count > 0) {
                DataRow dr1 = dt1.Rows[0];


                string getcompt = dr1["Compt"].ToString();
                if (getcompt != "") {
                    string[] exps1 = null;
                    if (Regex.IsMatch(Shrink(getcompt), "\\r\\n")) {
                        getcompt = Regex.Replace(Shrink(getcompt), "\\r\\n", "\n");
                    }
                    exps1 = Regex.Split(ShrinkN(getcompt), "\\n|@");

                    foreach (string cS1 in exps1) {
                        ArrayList tmp = new ArrayList();
                        try {
                            tmp = comDao.GetComputeNodes(cS1, uid, cid, tid);
                        } catch (Exception ex1) {
                            comExpDesc.Add("计算式" + cS1 + "中计算阶段出现错误" + ex1.Message + ex1.TargetSite);
                        }
                        try {
                            if (tmp.Count > 0) {
                                SaveComNodeList(tmp);
                            }
                        } catch (Exception ex2) {
                            comExpDesc.Add("计算式" + cS1 + "中保存结果阶段出现错误" + ex2.Message + ex2.TargetSite);
                        }
                    }
                } else {
                    comDfnExpDesc.Add("tid: (" + tid + ")没有定义计算式");
                }
            } else {
                comDBExpDesc.Add("SQL语句:" + sqlStr + "没有找到相关记录");
            }

            retBox.Add("comDfnExpDesc", comDfnExpDesc);
            retBox.Add("comExpDesc", comExpDesc);
            retBox.Add("comDBExpDesc", comDBExpDesc);
            return retBox;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal; for example, a'b
        /// becomes a''b. A null value returns null, which concatenates as "".
        /// </summary>
        private static string SqlText(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles ']' so the value stays inside a bracketed SQL identifier.
        /// </summary>
        private static string SqlName(string value) {
            return value == null ? null : value.Replace("]", "]]");
        }


    }
}
