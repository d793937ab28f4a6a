/*
 * Merges annotation text from a set of child units into rows for a parent unit. collectPostils
 * keeps one row per cell position, and collectTemplatesExpDatas keeps one row per ordered entry.
 * Each routine deletes the parent's existing rows and reads the children's rows sorted by position
 * and unit order. It joins runs of rows that share a position, inserts one row per run, and
 * flushes the last run after the loop. A second pass then reformats each stored value according to
 * a per-position flag. The helpers parse values as lines of §-separated columns, an optional unit
 * prefix ending in #, and $-separated segments, adding numbers where a flag asks for totals.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace SolraDex.Stat.Web.MeldaLin.CollectPostil
{
    public class Collect
    {
        /// <summary>
        /// ChildUnit goes as-is into an IN list, so it must already be a comma-separated list of
        /// quoted unit ids. Cells are keyed by (relrid,rowid,colid), and rows arrive sorted by
        /// those keys and then Uorder, so children are merged in unit order.
        /// </summary>
        public static void collectPostils(String uid, String cid, String tid, string ChildUnit)
        {
            uid = SqlText(uid);
            tid = SqlText(tid);
            // Removing the parent's rows first makes the routine rerunnable: each call rebuilds
            // the parent's annotations for this template.
            string strSql = "delete from [Stat_RptPostil"+cid+"] where Uid='"+uid+"' and Tid = '"+tid+"'";
            DataSource.ExecuteNonQuery(strSql);

            // The old* values hold the key of the cell currently being accumulated in pos; all
            // zeros means no cell has been seen yet.
            int oldrrel = 0;
            int oldrow = 0;
            int oldcol = 0;

            int relrid = 0;
            int rowid = 0;
            int colid = 0;

            string pos = "";
            string strpos = "";
            string tempUName = "";
            string tempUnit = "";
           
            bool NewLine = false;
             string rptName = "";
             // The parent's report name labels the summed line produced for flag 3 in the second
             // pass.
             rptName = DataSource.ExecuteScalar("select rptname from stat_rptUnits where uid='" + uid + "'").ToString();
           
            strSql = "select U.Uid as Uid,U.rptName as unitName, Tid,RelRid,rowid,colid,val as postil,isnull(valTitle,'') as valTitle from ";
            // Only rows of the listed child units are read; Uorder from stat_rptUnits decides the
            // order in which children appear inside each merged text.
            strSql += "[Stat_RptPostil" + cid + "] P inner join ( select * from stat_rptUnits where uid in (" + ChildUnit + ")) U on U.uid=P.uid where tid='" + tid + "'";
            strSql += " order by Tid,RelRid,rowid,colid,Uorder";
            DataTable dt2 = DataSource.ExecuteQuery(strSql);
            foreach (DataRow dr in dt2.Rows)
            { 
                // Keys are parsed as ints so they can be written unquoted into the INSERT
                // statements below.
                relrid=int.Parse(dr["relrid"].ToString());
                rowid = int.Parse(dr["rowid"].ToString());
                colid = int.Parse(dr["colid"].ToString());

                // Seeds the current key from the first row so that row joins a run instead of
                // triggering a flush.
                if (oldrrel == 0 & oldrow == 0 & oldcol == 0)
                {
                    oldrrel = relrid;
                    oldrow = rowid;
                    oldcol = colid;
                }

                // Same key as the current run: this child's text is added to pos. Otherwise the
                // else branch stores pos for the old key and starts a new run.
                if ((oldrrel == relrid) & (oldrow == rowid) & (oldcol == colid))
                {
                    // First text of the run: pos is built from this row alone.
                    if (pos == "")
                    {
                        strpos = dr["postil"].ToString();

                        // Text containing # counts as already prefixed: the part before the first
                        // # is a unit name and is replaced by this child's unitName, e.g. 'A#§1§2'
                        // from child B becomes 'B#§1§2'. Replace swaps every occurrence of that
                        // prefix. An empty prefix keeps the text, with CRLF turned into CR.
                        if ((strpos.IndexOf("#")!=-1))
                        {
                            tempUName = strpos.Substring(0, strpos.IndexOf("#"));
                            if (tempUName != "")
                            {
                                pos = strpos.Replace(tempUName, dr["unitName"].ToString());
                            }
                            else
                            {
                                strpos = strpos.Replace("\r\n", "\r");
                                pos = strpos;
                            }
                        }
                        else
                        {
                            // $-separated text holds one segment per sub-part; each segment other
                            // than 'null' gets the child's name and a full-width colon, e.g.
                            // 'x$null' from B becomes 'B：x$null'.
                            if ((strpos.IndexOf("$") != -1))
                            {
                                string[] strpos_Ssplit = strpos.Split('$');
                                for (int k = 0; k <= strpos_Ssplit.Length - 1; k++)
                                {
                                    if (strpos_Ssplit[k].ToString() == "null")
                                    {
                                        pos = pos + strpos_Ssplit[k].ToString() + "$";
                                    }
                                    else
                                    {
                                        pos = pos + dr["unitName"].ToString() + "："+strpos_Ssplit[k].ToString() + "$";
                                    }
                                }
                                // Drops the trailing $ added after the last segment.
                                pos = pos.Substring(0, pos.Length - 1);
                            }
                            else
                            {
                                // Plain text gets the child's name and # as prefix, e.g. '5' from
                                // B becomes 'B#5'.
                                pos = dr["unitName"].ToString() + "#"+ strpos ;
                            }
                        }
                        // Only the first row of a run supplies valTitle.
                        tempUnit = dr["valTitle"].ToString();
                    }
                    else
                    {
                        // Later texts in the same run are added on a new line, using the same
                        // three formats as the first text.
                        strpos = dr["postil"].ToString();

                        if ((strpos.IndexOf("#")!=-1))
                        {
                            tempUName = strpos.Substring(0, strpos.IndexOf("#"));
                            if (tempUName != "")
                            {
                                pos = pos + "\r\n" + strpos.Replace(tempUName, dr["unitName"].ToString());
                            }
                            else
                            {
                                strpos = strpos.Replace("\r\n", "\r");
                                pos = pos + "\r\n" + strpos;
                            }
                        }
                        else
                        {
                            if ((strpos.IndexOf("$") != -1))
                            {
                                // Segments are merged position by position: segment k of pos, a
                                // line break, then this child's segment k. pos must have at least
                                // as many $-segments as strpos, since rfdpos_Ssplit is indexed by
                                // k. E.g. pos 'A：x$null' plus 'y$z' from B gives
                                // 'A：x\r\nB：y$null\r\nB：z'.
                                string[] rfdpos_Ssplit = pos.Split('$');
                                string[] strpos_Ssplit = strpos.Split('$');
                                string newpos = "";
                                for (int k = 0; k <= strpos_Ssplit.Length - 1; k++)
                                {
                                    if (strpos_Ssplit[k].ToString() == "null")
                                    {
                                        newpos = newpos + rfdpos_Ssplit[k].ToString() + "\r\n" + strpos_Ssplit[k].ToString() + "$";
                                    }
                                    else
                                    {
                                        newpos = newpos + rfdpos_Ssplit[k].ToString() + "\r\n" + dr["unitName"].ToString() + "："+ strpos_Ssplit[k].ToString() + "$";
                                    }
                                }
                                pos= newpos.Substring(0, newpos.Length - 1);
                            }
                            else
                            {
                                pos = pos + "\r\n" + dr["unitName"].ToString() + "#" + strpos;
                            }
                        }
                    }
                }
                else
                {
                    // The key changed: the finished run is written under the previous key, then a
                    // new run starts from this row.
                    if (pos != "")
                    {
                        // Text holding § or $ is stored together with its valTitle; other text is
                        // stored without a title.
                        if (pos.IndexOf('§') >= 0)
                        {
                            NewLine = true;
                        }
                        else if (pos.IndexOf('$') >= 0)
                        {
                            NewLine = true;
                        }
                        else
                        {
                            NewLine = false;
                        }

                        if (NewLine)
                        {
                            strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val,valTitle) values('" + uid + "','" + tid + "'," + oldrrel + "," + oldrow + "," + oldcol + ",'" + SqlText(pos) + "','" + SqlText(tempUnit) + "')";
                        }
                        else
                        {
                            strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val) values('" + uid + "','" + tid + "'," + oldrrel + "," + oldrow + "," + oldcol + ",'" + SqlText(pos) + "')";
                        }
                        try
                        {
                            DataSource.ExecuteNonQuery(strSql);
                        }
                        catch (Exception e)
                        {
                            // The failing SQL is attached to the exception's Data, but the
                            // exception is not rethrown, so the loop continues with the next cell.
                            e.Data["myErr"] = strSql;
                        }
                    }
                    strSql = "";
                    pos = "";
                    oldrrel = relrid;
                    oldrow = rowid;
                    oldcol = colid;

                    // Starts the new run with the same formats as the first-row branch, except
                    // that a # with an empty prefix keeps CRLF unchanged here.
                    strpos = dr["postil"].ToString();
                    if ((strpos.IndexOf("#") != -1))
                    {
                        tempUName = strpos.Substring(0, strpos.IndexOf("#"));
                        if (tempUName == "")
                        {
                            pos = strpos;
                        }
                        else
                        {
                            pos = strpos.Replace(tempUName, dr["unitName"].ToString());
                        }
                    }
                    else
                    {
                        if ((strpos.IndexOf("$") != -1))
                        {
                            string[] rfdpos_Ssplit = strpos.Split('$');
                            for (int k = 0; k <= rfdpos_Ssplit.Length - 1; k++)
                            {
                                if (rfdpos_Ssplit[k].ToString() == "null")
                                {
                                    pos = pos + rfdpos_Ssplit[k].ToString() + "$";
                                }
                                else
                                {
                                    pos = pos + dr["unitName"].ToString() + "："+ rfdpos_Ssplit[k].ToString() + "$";
                                }
                            }
                            pos = pos.Substring(0, pos.Length - 1);
                        }
                        else
                        {
                            pos = dr["unitName"].ToString() + "#" + strpos;
                        }
                    }
                    tempUnit = dr["valTitle"].ToString();

                }
            }

            //插入最后一条
            if (pos != "")
            {
                // After the loop the last run is still in pos and is written the same way; unlike
                // inside the loop, a failing insert here propagates to the caller.
                if (pos.IndexOf('§')>=0)
                {
                    NewLine = true;
                }
                else if (pos.IndexOf('$') >= 0)
                {
                    NewLine = true;
                }
                else
                {
                    NewLine = false;
                }
                if (NewLine)
                {
                    strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val,valTitle) values('" + uid + "','" + tid + "'," + oldrrel + "," + oldrow + "," + oldcol + ",'" + SqlText(pos) + "','" + SqlText(tempUnit) + "')";
                }
                else
                {
                    strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val) values('" + uid + "','" + tid + "'," + oldrrel + "," + oldrow + "," + oldcol + ",'" + SqlText(pos) + "')";
                }
                DataSource.ExecuteNonQuery(strSql);
            }

            //更新填写类型为1,2,3,4,5,6的批注

            string sql = "select * from [Stat_RptPostil" + cid + "] where Uid='" + uid + "' and Tid = '" + tid + "'";
                
             // Second pass: re-reads the rows just inserted and reshapes each value by the flag
             // set for that cell in Stat_RptCellPostil. A missing or null flag reads as 0, and
             // then the row's value is left as it is.
             DataTable dtt = DataSource.ExecuteQuery(sql);
             int flag = 0;
             string _str = "";
             if (dtt.Rows.Count > 0)
             {
                 foreach (DataRow dr in dtt.Rows)
                 {
                     string tempSql = "select isnull(flag,0) from Stat_RptCellPostil where  Tid = '"+ tid +"' and relrid='"+ dr["relrid"] +"' and rowid='"+ dr["rowid"] +"' and colid='"+ dr["colid"] +"'";
                     string val = dr["val"].ToString();
                     flag = Convert.ToInt32(DataSource.ExecuteScalar(tempSql));
                     // Flags 1 and 2 replace the second §-field of every line with its line
                     // number; see UpdatePostilTypeOneOrTwo.
                     if (flag == 1 || flag == 2)
                     {
                         val = UpdatePostilTypeOneOrTwo(val);
                         _str = "update [Stat_RptPostil" + cid + "] set val = '" + SqlText(val) + "' where Uid='" + uid + "' and Tid = '" + tid + "' and relrid='" + dr["relrid"] + "' and rowid='" + dr["rowid"] + "' and colid='" + dr["colid"] + "'";
                     }
                     if (flag == 3)
                     {
                         // Flag 3 collapses all lines into one summed line labelled with the
                         // parent's rptName.
                         val = ToOneRow(val, rptName);
                         _str = "update [Stat_RptPostil" + cid + "] set val = '" + SqlText(val) + "' where Uid='" + uid + "' and Tid = '" + tid + "' and relrid='" + dr["relrid"] + "' and rowid='" + dr["rowid"] + "' and colid='" + dr["colid"] + "'";
                     }
                     if (flag == 4)
                     {
                         // Flag 4 joins lines with a full-width semicolon, turns '#§' into a
                         // full-width colon and prefixes the parent's name, e.g. 'A#§1\r\nB#§2'
                         // for parent P becomes 'P#：A：1；B：2'.
                         val = rptName + "#：" + val.Replace("\r\n", "；").Replace("\r", "").Replace("\n", "").Replace("#§","：");
                         _str = "update [Stat_RptPostil" + cid + "] set val = '" + SqlText(val) + "' where Uid='" + uid + "' and Tid = '" + tid + "' and relrid='" + dr["relrid"] + "' and rowid='" + dr["rowid"] + "' and colid='" + dr["colid"] + "'";
                     }
                     if (flag == 5)
                     {
                         // Flag 5 joins lines with a full-width semicolon and drops any stray CR
                         // or LF.
                         val = val.Replace("\r\n", "；").Replace("\r", "").Replace("\n", "");
                         _str = "update [Stat_RptPostil" + cid + "] set val = '" + SqlText(val) + "' where Uid='" + uid + "' and Tid = '" + tid + "' and relrid='" + dr["relrid"] + "' and rowid='" + dr["rowid"] + "' and colid='" + dr["colid"] + "'";
                     }
                     if (flag == 6)
                     {
                         // Flag 6 sums the space-separated cells column-wise; see MoreToMoreRow.
                         val = MoreToMoreRow(val);
                         _str = "update [Stat_RptPostil" + cid + "] set val = '" + SqlText(val) + "' where Uid='" + uid + "' and Tid = '" + tid + "' and relrid='" + dr["relrid"] + "' and rowid='" + dr["rowid"] + "' and colid='" + dr["colid"] + "'";
                     }
                     if (_str != "")
                     {
                         DataSource.ExecuteNonQuery(_str);
                     }
                 }
             }
           
        }


        /// <summary>
        /// Same merge as collectPostils, but entries are keyed by a single OrderId instead of a
        /// cell position, and the title column is always written. The reformat flags come from
        /// Stat_RptTemplatesExpDfn. Values may also carry ※-separated counters, which are added
        /// together rather than only concatenated.
        /// </summary>
        public static void collectTemplatesExpDatas(String uid, String cid, String tid, string ChildUnit)
        {

            // 999 serves as the no-entry-yet marker for oldOrderId.
            int oldOrderId = 999;

            int orderId = 999;

            uid = SqlText(uid);

            tid = SqlText(tid);

            #region 变量赋值

            string strTableName = "[Stat_RptTemplatesExpData" + cid + "]";

            string strunit = "";

            string strtitle = "";

            string strpostill = "";

            string singleVal = "";

            #endregion

            #region 先删后增
            // Deleting the parent's rows first lets the routine be run again for the same unit and
            // template.
            string strSql = "delete from {0} where Uid='{1}' and Tid = '{2}'";

            strSql = string.Format(strSql, strTableName, uid, tid);

            DataSource.ExecuteNonQuery(strSql);
            #endregion

            #region 一些数据准备

            string sql = "select rptname from stat_rptUnits where uid='{0}'";

            sql = string.Format(sql, uid);

            // Appending an empty string turns a null scalar into an empty name instead of
            // throwing.
            string rptName = DataSource.ExecuteScalar(sql) + "";

            #endregion

            #region 查找所有数据

            // Sorting by OrderId then Uorder groups each entry's child rows together in unit
            // order, which the run detection below relies on.
            strSql = "select U.Uid as Uid,U.rptName as unitName,Tid,OrderId,val,isnull(valTitle,'') as valTitle from {0} P inner join ( select * from stat_rptUnits where uid in ({1})) U on U.uid=P.uid where tid='{2}' order by Tid,OrderId,Uorder";

            strSql = string.Format(strSql, strTableName, ChildUnit, tid);
    
            DataTable dtAllInfo = DataSource.ExecuteQuery(strSql);

            #endregion


            foreach (DataRow dr in dtAllInfo.Rows)
            {
                // Example: rows with OrderId 1,1,2 form runs {1,1} and {2}; the switch to 2 writes
                // run 1 and starts run 2.
                orderId = int.Parse(dr["OrderId"].ToString());

                if (oldOrderId == 999)
                {  
                    oldOrderId = orderId;
                }

                if (oldOrderId == orderId)
                {
                    singleVal = dr["val"].ToString();

                    // Empty values neither start nor extend an entry's text.
                    if (singleVal != "")
                    {
                        if (strpostill == "")
                        {
                            #region 如果批注内容为空

                            if (singleVal.IndexOf("#") > -1)
                            {
                                strunit = singleVal.Substring(0, singleVal.IndexOf("#"));

                                // A value with both # and $ is treated as $-segments, and
                                // GetPostil4OneUnit labels each segment with the unit name.
                                if (singleVal.IndexOf("$") > -1)
                                {
                                    strpostill = GetPostil4OneUnit(strpostill, singleVal, dr);
                                }
                                else
                                {
                                    if (strunit != "")
                                    {
                                        strpostill = singleVal.Replace(strunit, dr["unitName"].ToString());
                                    }
                                    else
                                    {
                                        singleVal = singleVal.Replace("\r\n", "\r");

                                        strpostill = singleVal;
                                    }
                                }
                            }
                            else
                            {
                                if (singleVal.IndexOf("$") > -1)
                                {
                                    strpostill = GetPostil4OneUnit(strpostill, singleVal, dr);
                                }
                                else
                                {
                                    string tempunit = dr["unitName"].ToString();

                                    // strpostill is empty in this branch, so a non-empty unit name
                                    // is never found and the '#：' prefix is added. An empty
                                    // unitName makes IndexOf return 0, which keeps the bare value.
                                    if (strpostill.IndexOf(tempunit) == -1)
                                    {
                                        strpostill = dr["unitName"].ToString() + "#：" + singleVal;
                                    }
                                    else
                                    {
                                        strpostill = singleVal;
                                    }
                                }
                            }

                            // The title comes from the first non-empty value of the entry.
                            strtitle = dr["valTitle"].ToString();

                            #endregion
                        }
                        else
                        {
                            #region 如果批注内容不为空
                            if ((singleVal.IndexOf("#") != -1))
                            {
                                strunit = singleVal.Substring(0, singleVal.IndexOf("#"));

                                if ((singleVal.IndexOf("$") != -1))
                                {
                                    // For later values, $-segments are merged position by position
                                    // with the accumulated text by GetPostil4MoreUnits.
                                    strpostill = GetPostil4MoreUnits(strpostill, singleVal, dr);
                                }
                                else if (singleVal.IndexOf("※TKΨ") > -1)
                                {
                                    // Values with the ※TKΨ marker are summed field by field by
                                    // GetPostil4Flag1, and other ※ values by GetPostil4Count. The
                                    // ※TKΨ test must come first because such values also contain
                                    // ※.
                                    strpostill = GetPostil4Flag1(strpostill, singleVal);
                                }
                                else if (singleVal.IndexOf("※") > -1)
                                {
                                    strpostill = GetPostil4Count(strpostill, singleVal);
                                }
                                else
                                {
                                    if (strunit != "")
                                    {
                                        strpostill = strpostill + "\r\n" + singleVal.Replace(strunit, dr["unitName"].ToString());
                                    }
                                    else
                                    {
                                        singleVal = singleVal.Replace("\r\n", "\r");

                                        strpostill = strpostill + "\r\n" + singleVal;
                                    }
                                }
                            }
                            else
                            {
                                if ((singleVal.IndexOf("$") != -1))
                                {
                                    strpostill = GetPostil4MoreUnits(strpostill, singleVal, dr);
                                }
                                else if (singleVal.IndexOf("※TKΨ") > -1)
                                {
                                    strpostill = GetPostil4Flag1(strpostill, singleVal);
                                }
                                else if (singleVal.IndexOf("※") > -1)
                                {
                                    strpostill = GetPostil4Count(strpostill, singleVal);
                                }
                                else
                                {
                                    string tempunit = dr["unitName"].ToString();

                                    // The unit prefix is added only when the unit's name does not
                                    // yet appear anywhere in the accumulated text.
                                    if (strpostill.IndexOf(tempunit) == -1)
                                    {
                                        strpostill = strpostill + "\r\n" + dr["unitName"].ToString() + "#：" + singleVal;
                                    }
                                    else
                                    {
                                        strpostill = strpostill + "\r\n" + singleVal;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    #region 保存数据
                    // OrderId changed: the finished entry is stored under oldOrderId, and a failed
                    // insert is recorded in the exception's Data without stopping the loop.
                    if (strpostill != "")
                    {
                        strSql = "insert into {0} (uid,tid,orderid,val,valTitle) values('{1}','{2}',{3},'{4}','{5}')";

                        strSql = string.Format(strSql, strTableName, uid, tid, oldOrderId, SqlText(strpostill), SqlText(strtitle));

                        try
                        {
                            DataSource.ExecuteNonQuery(strSql);
                        }
                        catch (Exception e)
                        {
                            e.Data["myErr"] = strSql;
                        }

                    }
                    
                    #endregion

                    #region 一些赋值及初始化
                    strSql = "";

                    strpostill = "";


                    oldOrderId = orderId;

                    // Starts the next entry from this row. Unlike the first-row branch, an empty
                    // prefix before # keeps CRLF here.
                    singleVal = dr["val"].ToString();

                    if (singleVal != "")
                    {
                        #region 赋值
                        if ((singleVal.IndexOf("#") != -1))
                        {
                            strunit = singleVal.Substring(0, singleVal.IndexOf("#"));

                            if ((singleVal.IndexOf("$") != -1))
                            {
                                strpostill = GetPostil4OneUnit(strpostill, singleVal, dr);
                            }
                            else if (singleVal.IndexOf("※TKΨ") > -1)
                            {
                                strpostill = GetPostil4Flag1(strpostill, singleVal);
                            }
                            else if (singleVal.IndexOf("※") > -1)
                            {
                                strpostill = GetPostil4Count(strpostill, singleVal);
                            }
                            else
                            {
                                if (strunit != "")
                                {
                                    strpostill = singleVal.Replace(strunit, dr["unitName"].ToString());
                                }
                                else
                                {
                                    strpostill = singleVal;
                                }
                            }
                        }
                        else
                        {
                            if ((singleVal.IndexOf("$") != -1))
                            {
                                strpostill = GetPostil4OneUnit(strpostill, singleVal, dr);
                            }
                            else if (singleVal.IndexOf("※TKΨ") > -1)
                            {
                                strpostill = GetPostil4Flag1(strpostill, singleVal);
                            }
                            else if (singleVal.IndexOf("※") > -1)
                            {
                                strpostill = GetPostil4Count(strpostill, singleVal);
                            }
                            else
                            {
                                string tempunit = dr["unitName"].ToString();

                                if (strpostill.IndexOf(tempunit) == -1)
                                {
                                    strpostill = dr["unitName"].ToString() + "#：" + singleVal;
                                }
                                else
                                {
                                    strpostill = singleVal;
                                }
                            }
                        }

                        strtitle = dr["valTitle"].ToString();

                        #endregion
                    }
                    #endregion

                }
            }//循环结束

            //有数据需要保存
            if (strpostill != "")
            {
                // orderId equals oldOrderId here, since the last row either matched it or set it.
                strSql = "insert into {0} (uid,tid,orderid,val,valTitle) values('{1}','{2}',{3},'{4}','{5}')";

                strSql = string.Format(strSql, strTableName, uid, tid, orderId, SqlText(strpostill), SqlText(strtitle));

                try
                {
                    DataSource.ExecuteNonQuery(strSql);
                }
                catch (Exception e)
                {
                    e.Data["myErr"] = strSql;
                }
            }



            #region 特殊处理表的格式

            //更新填写类型为1,2,3,4,5,6,7的批注
           
            string tempSql = "select * from {0} where Uid='{1}' and Tid = '{2}'";

            tempSql = string.Format(tempSql, strTableName, uid, tid);
            
             // Second pass: each stored entry is reshaped according to the flag in
             // Stat_RptTemplatesExpDfn for its tid and orderid. A missing flag reads as 0, and the
             // value is then written back as read.
             DataTable dtt = DataSource.ExecuteQuery(tempSql);
             int flag = 0;
             string _str = "";
             if (dtt.Rows.Count > 0)
             {
                 foreach (DataRow dr in dtt.Rows)
                 {
                     // Convert.ToString turns a database null into an empty string.
                     string val = Convert.ToString(dr["val"]);
                     string orderid = Convert.ToString(dr["orderid"]);                   
                     string sqlflag = "select isnull(flag,0) from Stat_RptTemplatesExpDfn where  Tid = '{0}' and orderid='{1}'";
                     sqlflag = string.Format(sqlflag, tid, orderid);
                     flag = Convert.ToInt32(DataSource.ExecuteScalar(sqlflag));
                     
                    if (flag == 1 || flag == 2)
                     {
                         val = UpdatePostilTypeOneOrTwo(val);
                     }
                     else if (flag == 3)
                     {
                         val = ToOneRow(val, rptName);
                     }
                     else if (flag == 4)
                     {
                         // Flag 4 joins lines with ∮ and turns '#§' into '：', without the
                         // parent-name prefix used in collectPostils.
                         val = val.Replace("\r\n", "∮").Replace("\r", "")
                             .Replace("\n", "").Replace("#§", "：");
                     }
                     else if (flag == 5)
                     {
                         // Flag 5 removes 'null' after line breaks, joins lines with ∮ and
                         // collapses runs of ∮, e.g. 'a\r\nnull\r\nb' becomes 'a∮b'.
                         val = val.Replace("\r\nnull", "\r\n")
                             .Replace("\r\n", "∮").Replace("\r", "").Replace("\n", "");
                         while (val.IndexOf("∮∮") > -1)
                         {
                             val = val.Replace("∮∮", "∮");
                         }
                     }
                     else if (flag == 6)
                     {
                         val = MoreToMoreRow(val);
                     }
                     else if (flag == 7)
                     {
                         // Flag 7 adds up matching lines of each unit block; see SumMultiRow.
                         val = SumMultiRow(val);
                     }
                     
                     // Every stored row is rewritten, including flag-0 rows, whose value is
                     // written back unchanged.
                     _str = "update {0} set val = '{1}' where Uid='{2}' and Tid = '{3}' and orderid='{4}'";

                     _str = string.Format(_str, strTableName, SqlText(val), uid, tid, orderid);

                     if (_str != "")
                     {
                         DataSource.ExecuteNonQuery(_str);
                     }

                 }
             }

            #endregion

        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted T-SQL literal. Null stays
        /// null, which string concatenation then renders as empty.
        /// </summary>
        static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 合并多行
        /// </summary>
        /// <param name="tempval"></param>
        /// <returns></returns>
        static string SumMultiRow(string tempval)
        {
            // Expects the lines to be grouped into equal blocks, one block per unit. Line i of the
            // result is the field-by-field sum of line i across all blocks.
            string strNewVal = "";
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            // Every line break becomes Ʊ and runs of Ʊ collapse, so blank lines disappear before
            // the split.
            tempval = tempval.Replace("\r\n", "Ʊ").Replace("\r", "Ʊ");
            while (tempval.IndexOf("ƱƱ") != -1)
            {
                tempval = tempval.Replace("ƱƱ", "Ʊ");
            }
            string[] sArray = tempval.Split('Ʊ');
            int sLen = 0;
            int sRow = 0;
            // The first pass collects distinct unit names from lines with exactly one #. sLen
            // takes the §-field count of the last such line.
            for (int i = 0; i < sArray.Length; i++)
            {
                string[] sArrayTemp = sArray[i].Split('#');
                if (sArrayTemp.Length == 2)
                {
                    string s_unitName = sArrayTemp[0];
                    sLen = sArrayTemp[1].Split('§').Length;//每行的数量
                    if (!lst.Contains(s_unitName))
                    {
                        lst.Add(s_unitName);
                    }
                }
            }
            if (lst.Count != 0)
            {
                // Lines per block, e.g. 6 lines from 2 units give sRow 3; integer division drops
                // any remainder.
                sRow = sArray.Length / lst.Count;
            }

            //加和前的矩阵
            String[,] strNewArray = new String[sRow, sLen];
            //源数据的矩阵
            String[,] strOldArray = new String[sArray.Length, sLen];

            // Each unit line is split on § into strOldArray, so column 0 holds the 'name#' part.
            for (int i = 0; i < sArray.Length; i++)
            {
                string[] sArrayTemp = sArray[i].Split('#');
                if (sArrayTemp.Length == 2)
                {
                    string[] sArray2 = sArray[i].Split('§');
                    int j = 0;
                    while (j < sArray2.Length)
                    {
                        strOldArray[i, j] = sArray2[j];

                        j++;
                    }

                }
            }
            //现将单位#加到矩阵中，
            for (int i = 0; i < sRow; i++)
            {
                // Unit j's copy of row i sits at line i + j*sRow. Column 0 becomes a bare '#',
                // column 1 is copied from the first block, and columns from 2 on are added as
                // integers. A field that fails to parse is skipped, leaving the running sum, e.g.
                // A#§x§1 and B#§x§4 give #§x§5.
                for (int j = 0; j < lst.Count; j++)
                {
                    for (int k = 0; k < sLen; k++)
                    {
                        if (k == 0)
                        {
                            strNewArray[i, k] = "#";
                        }
                        else if (k == 1)
                        {
                            strNewArray[i, k] = strOldArray[i, k];
                        }
                        else
                        {
                            int val1 = 0;
                            int val2 = 0;
                            try
                            {
                                if (strNewArray[i, k] == null)
                                {
                                    strNewArray[i, k] = "0";
                                }
                                val1 = int.Parse(strOldArray[i + j * sRow, k]);
                                val2 = int.Parse(strNewArray[i, k]) + val1;
                                strNewArray[i, k] = val2 + "";
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }


            // Rows are joined with CRLF, with no trailing break.
            for (int i = 0; i < sRow; i++)
            {
                for (int k = 0; k < sLen; k++)
                {
                    if (k == 0)
                    {
                        strNewVal += strNewArray[i, k];
                    }
                    else
                    {
                        strNewVal = strNewVal + "§" + strNewArray[i, k];
                    }
                }

                if (i != sRow - 1)
                {
                    strNewVal += "\r\n";
                }
            }
            return strNewVal;
        }





        /// <summary>
        /// Merges a new $-segmented value into accumulated text, segment by segment. Only the new
        /// value's segment count decides the result length. A plain segment gets the unit name and
        /// '：' unless it already names the unit or is 'null', '∮' or empty. The old segment is kept
        /// above it unless the old one is 'null' or '∮'. A TKΨ segment is summed field by field
        /// with the old one, e.g. 'TKΨ1Ψ2' and 'TKΨ3Ψ4' give 'TKΨ4Ψ6'.
        /// </summary>
        static string GetPostil4MoreUnits(string strval, string strTemp, DataRow dr)
        {
            string[] sArray = strval.Split('$');
            string[] sTemp = strTemp.Split('$');
            string sVal = "";
            string sUnit = dr["unitName"].ToString();
            for (int i = 0; i < sTemp.Length; i++)
            {
                string sTempVal = sTemp[i].ToString();
                //处理744版本单元格内的换行
                while (sTempVal.IndexOf("∮∮") > -1)
                {
                    sTempVal = sTempVal.Replace("∮∮", "∮");
                }
                if (sTempVal.IndexOf("TKΨ") == 0)//处理合并有※TKΨ这类情况
                {
                    string sSinVal = i < sArray.Length ? sArray[i].ToString() : "";
                    string[] sArr = sSinVal.Split('Ψ');
                    string[] sArrTemp = sTempVal.Split('Ψ');
                    for (int j = 1; j < sArrTemp.Length; j++)
                    {
                        int valGet = 0;
                        int valSet = 0;
                        int.TryParse(sArr[j], out valGet);
                        int.TryParse(sArrTemp[j], out valSet);
                        if (j == 1)
                        {
                            sVal += "TKΨ" + (valGet + valSet);
                        }
                        else
                        {
                            sVal += "Ψ" + (valGet + valSet);
                        }
                    }
                    sVal = sVal + "$";
                }
                else
                {
                    if (sTempVal.IndexOf(sUnit) == -1 && sTempVal != "null" && sTempVal != "∮" && sTempVal != "")
                    {
                        sTempVal = sUnit + "：" + sTempVal;
                    }
                    // A position missing from the accumulated text counts as empty.
                    string sSinVal = i < sArray.Length ? sArray[i].ToString() : "";
                    //处理744版本单元格内的换行
                    while (sSinVal.IndexOf("∮∮") > -1)
                    {
                        sSinVal = sSinVal.Replace("∮∮", "∮");
                    }
                    if (sSinVal == "null" || sSinVal == "∮")
                    {
                        sVal = sVal + sTempVal + "$";
                    }
                    else
                    {
                        sVal = sVal + sSinVal + "\r\n" + sTempVal + "$";
                    }
                }
            }
            // sTemp always has at least one segment, so sVal ends with a $ to strip.
            strval = sVal.Substring(0, sVal.Length - 1);
            return strval;
        }
        /// <summary>
        /// Labels each $-segment of one value with the unit name and appends the segments to
        /// strval, joined by $. TKΨ segments and segments that already name the unit, or are
        /// 'null', '∮' or empty, pass through unchanged apart from collapsing runs of ∮. Every
        /// caller passes an empty strval, e.g. 'x$null' for unit B gives 'B：x$null'.
        /// </summary>
        static string GetPostil4OneUnit(string strval, string strTemp, DataRow dr)
        {
            string[] sTemp = strTemp.Split('$');
            string sUnit = dr["unitName"].ToString();
            for (int i = 0; i < sTemp.Length; i++)
            {
                string sTempVal = sTemp[i].ToString();
                //处理744版本单元格内的换行
                while (sTempVal.IndexOf("∮∮") > -1)
                {
                    sTempVal = sTempVal.Replace("∮∮", "∮");
                }
                if (sTempVal.IndexOf("TKΨ") == 0)//处理合并有※TKΨ这类情况
                {
                }
                else
                {
                    if (sTempVal.IndexOf(sUnit) == -1 && sTempVal != "null" && sTempVal != "∮" && sTempVal != "")
                    {
                        sTempVal = sUnit + "：" + sTempVal;
                    }
                }

                strval = strval + sTempVal + "$";
            }
            strval = strval.Substring(0, strval.Length - 1);
            return strval;
        }
        /// <summary>
        /// Merges two values of the form 'text※a※b': the texts are stacked on two lines and the
        /// counters added, e.g. 'X※1※2' and 'Y※3※4' give 'X\r\nY※4※6'. An empty side contributes
        /// empty text and zeros. A non-empty side needs at least three ※ fields, and ToInt turns an
        /// unparsable counter into 0.
        /// </summary>
        static string GetPostil4Count(string strval, string strTemp)
        {
            int cnum = 0;
            int htNum = 0;
            string sVal = "";
            string sTemp = "";

            int number = 0;
            int num = 0;
            int tnum = 0;
            int tnum2 = 0;

            if (strval != "")
            {
                string[] sArray = strval.Split('※');
                sVal = sArray[0];
                number = ToInt(sArray[1]);
                num = ToInt(sArray[2]);

            }
            if (strTemp != "")
            {
                string[] sArrayTemp = strTemp.Split('※');
                sTemp = sArrayTemp[0];
                tnum = ToInt(sArrayTemp[1]);
                tnum2 = ToInt(sArrayTemp[2]);

            }
            cnum = number + tnum;
            htNum = num + tnum2;
            strval = sVal + "\r\n" + sTemp + "※" + cnum + "※" + htNum;
            return strval;
        }
        /// <summary>
        /// Merges ※TKΨ values: the leading texts are stacked on two lines and the Ψ-separated
        /// numbers are summed, e.g. 'X※TKΨ1Ψ2' and 'Y※TKΨ3Ψ4' give 'X\r\nY※TKΨ4Ψ6'. An empty
        /// accumulated value returns the new value unchanged, and an empty new value yields an
        /// empty result.
        /// </summary>
        static string GetPostil4Flag1(string strVal, string strTemp)
        {
            string scVal = "";
            string stVal = "";
            string sVal = "";
            string dVal = "";
            if (strVal != "")
            {
                string[] sArrayC = strVal.Split('※');
                scVal = sArrayC[0];
                if (strTemp != "")
                {
                    string[] sArrayT = strTemp.Split('※');
                    stVal = sArrayT[0];
                    sVal = scVal + "\r\n" + stVal;
                    for (int i = 1; i < sArrayC.Length; i++)
                    {
                        string dCell = "";
                        string[] clls = sArrayC[1].Split('Ψ');

                        string[] clls2 = sArrayT[1].Split('Ψ');
                        for (int j = 1; j < clls.Length; j++)
                        {
                            int c1 = 0;
                            int c2 = 0;
                            int.TryParse(clls[j], out c1);
                            int.TryParse(clls2[j], out c2);
                            if (j == 1)
                            {
                                dCell = dCell + "TKΨ" + (c1 + c2);
                            }
                            else
                            {
                                dCell = dCell + "Ψ" + (c1 + c2);
                            }
                        }
                        dVal = dVal + "※" + dCell;
                    }
                }
                sVal += dVal;
            }
            else
            {
                sVal = strTemp;
            }
            return sVal;
        }
        /// <summary>
        /// Parses the text form of o as an int. Null becomes an empty string, and any parse failure
        /// gives 0, e.g. '12' gives 12 and 'x' gives 0.
        /// </summary>
        public static int ToInt(object o)
        {
            try
            {
                return int.Parse(o + "");
            }
            catch (Exception)
            {
                return 0;
            }
        }

        //===1，2
        public static string UpdatePostilTypeOneOrTwo(string tempval)
        {
            // Replaces the second §-field of each line with its 1-based line number, e.g.
            // 'A#§9§5\r\nB#§9§7' becomes 'A#§1§5\r\nB#§2§7'. A leading CRLF is dropped first so
            // the numbering starts at the first real line.
            if (tempval.StartsWith("\r\n"))
            {
                tempval = tempval.Substring(2);
            }

            // All spaces are removed and doubled separators collapse once, so a single blank line
            // does not take a number.
            string[] tempArray = tempval.Replace("\r\n\r\n", "Ʊ")
                                        .Replace("\r\n", "Ʊ")
                                        .Replace("\r", "Ʊ")
                                        .Replace("\n", "Ʊ")
                                        .Replace("\r", "Ʊ")
                                        .Replace("\n", "Ʊ")
                                        .Replace(" ", "")
                                        .Replace("<\br>", "Ʊ").Replace("ƱƱ", "Ʊ").Split('Ʊ');

            string TPostil = "";

            for (int j = 0; j < tempArray.Length; j++)
            {
                string category = tempArray[j];
                string[] array3 = category.Split('§');
                for (int i = 0; i < array3.Length; i++)
                {
                    if (i == 1)
                    {
                        int k = j + 1;
                        TPostil = TPostil + k + "§";
                    }
                    else
                    {
                        TPostil = TPostil + array3[i] + "§";
                    }
                }
                // Each line loses its trailing § and gets CRLF; the final CRLF is cut after the
                // loop.
                TPostil = TPostil.Substring(0, TPostil.Length - 1) + "\r\n";
            }
            TPostil = TPostil.Substring(0, TPostil.Length - 2);
            return TPostil;
        }




        //=== 3
        public static string ToOneRow(string str, string strUnitName)
        {
            // Sums all lines column by column into one line labelled strUnitName, e.g.
            // 'A#§1§2\r\nB#§3§4' with 'P' gives 'P#§4§6'. Each line first loses everything up to
            // its first §, which is the unit prefix; a line without § is kept whole.
            string strNewVal = "";
            // The fixed buffer limits input to 2000 lines of 100 columns.
            string[,] temp = new string[2000, 100];

            // Unlike UpdatePostilTypeOneOrTwo, spaces become separators here, and a lone CR is
            // removed before LF is mapped.
            string[] sArray = str.Replace("\r\n\r\n", "Ʊ").Replace("\r\n", "Ʊ")
                                    .Replace("\r", "").Replace("\n", "Ʊ").Replace("\r", "Ʊ")
                                    .Replace("\n", "Ʊ").Replace(" ", "Ʊ").Replace("<\br>", "Ʊ").Replace("ƱƱ", "Ʊ").Split('Ʊ');
            int urow = 0;
            int ucol = 0;
            urow = sArray.Length;//计算行数
            for (int i = 0; i < (sArray.Length); i++)
            {
                string sTemp = sArray[i];
                sTemp = sTemp.Substring(sTemp.IndexOf("§") + 1);

                string[] sArray1 = sTemp.Split('§');

                // ucol ends as the column count of the last line, so sums cover only that many
                // columns.
                ucol = sArray1.Length;//计算列数
                int j = 0;
                while (j < sArray1.Length)
                {
                    temp[i, j] = sArray1[j];
                    j++;
                }
            }
           
                //对每列进行求和
                for (int i = 0; i < urow; i++)//行
                {
                    int j = 0;
                    while (j < ucol)//列
                    {
                        try
                        {
                            if (i == 0)
                            {
                                temp[0, j] = temp[0, j];
                            }
                            else
                            {
                                // Empty cells are skipped: an empty total takes the next non-empty
                                // value, and a non-empty total ignores empty ones. A non-integer
                                // value, or a null slot from a shorter line, clears the total to
                                // empty through the catch, after which a later value starts it
                                // again.
                                if (temp[0, j] != "")
                                {
                                    if (temp[i, j] != "")
                                    {
                                        temp[0, j] = (int.Parse(temp[0, j]) + int.Parse(temp[i, j])) + "";
                                    }
                                    else
                                    {
                                        temp[0, j] = temp[0, j];
                                    }
                                }
                                else
                                {
                                    if (temp[i, j] != "")
                                    {
                                        temp[0, j] = temp[i, j];
                                    }
                                    else
                                    {
                                        temp[0, j] = "";
                                    }
                                }
                            }
                        }
                        catch
                        {
                            temp[0, j] = "";
                        }
                        j++;
                    }
                }


                //合计的行生成新的值
                strNewVal = "";
                for (int j = 0; j < ucol; j++)
                {
                    strNewVal = strNewVal + "§" + temp[0, j];
                }
                strNewVal = strNewVal.Substring(1);
                // The label and '#§' are prepended so the result has the same shape as an input
                // line.
                strNewVal = strUnitName + "#§" + strNewVal;

           
            return strNewVal;
        }


        /// <summary>
        /// Splits each line on spaces into cells. For each cell position, it stacks that cell from
        /// every line and sums the stack with ToOneRow, which drops everything up to a cell's first
        /// §. The result has one line per position, e.g. '#§1 #§2\r\n#§3 #§4' gives '#§4\r\n#§6'.
        /// </summary>
        public static string MoreToMoreRow(string tempval)
        {
            string strNewVal = "";
            int ucol = 0;
            int urow = 0;
            string[] category1 = tempval.Replace("\r\n", "Ʊ").Split('Ʊ');
            urow = category1.Length;
            //=====现将每行分解到数组
            string[,] temp = new string[2000, 100];
            for (int j = 0; j < category1.Length; j++)
            {

                string category2 = category1[j];
                // Double spaces are reduced once and CR becomes a space before splitting; ucol is
                // taken from the last line.
                string[] category3 = category2.Replace("  ", " ").Replace("\r", " ").Split(' ');
                ucol = category3.Length;
                int i = 0;
                while (i < category3.Length)
                {
                    temp[j, i] = category3[i];
                    i++;
                }
            }
            //==保存转置后的临时数组
            for (int i = 0; i < ucol; i++)
            {
                string temp3 = "";
                for (int j = 0; j < urow; j++)
                {

                    if (temp3 != "")
                    {
                        temp3 = temp3 + "\r\n" + "单位" + temp[j, i];
                    }
                    else
                    {
                        temp3 = "单位" + temp[j, i];
                    }
                }
                // The fixed label is added so ToOneRow sees a prefixed line, then every occurrence
                // of the label is removed from the summed result.
                temp3 = ToOneRow(temp3, "单位").Replace("单位", "");
                if (strNewVal == "")
                {
                    strNewVal += temp3;
                }
                else
                {
                    strNewVal = strNewVal + "\r\n" + temp3;
                }
            }


            return strNewVal;

        }

    }
}
