/*
 * Runs the data-check listing for a user group and renders it both as a table and as XML for
 * export. Execute finds the user's group and lists the groups linked to one fixed function: all of
 * them for two fixed admin groups, otherwise only the user's own. An admin may switch groups
 * through dmcod. Execute then loads that group's check view, merges its rows with GetShowTable and
 * serialises the result with CDataToXml. GetShowTable changes and returns the table it is given,
 * so "infoTable" and "partTable" refer to the same merged table.
 */
using System;
using System.Xml;
using System.Text;
using System.Data;
using System.IO;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{

    class partsCheckAction : Action
    {
        /// <summary>
        /// 数据体检
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        #region 体检主程序
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // dmcod and type default to "" when they are absent.
            string dmcod = request["dmcod"] != null ? request["dmcod"] : "";

            string type = request["type"] != null ? request["type"] : "";
            reCheckClass.iniCheckJob();
            string userid = UserRight.GetUserId();
            string nodeid = UserRight.GetNodeId();

            string sqlzb = "select groupId from BAP_USER where user_ID = '" + userid + "' and nodeID = '" + nodeid + "'";
            // Convert.ToString turns a missing row or a null group into "", so groupid is never
            // null and the ToUpper below does not throw.
            string groupid = System.Convert.ToString(DataSource.ExecuteScalar(sqlzb));

            // Lists the distinct groups that have at least one user holding a role mapped to one
            // fixed function id, matched on both group id and node.
            string sql = "select distinct bap_groups.*  from bap_groups  inner join (  select bap_user.nodeid ,bap_user.groupid  from bap_user  inner join bap_user_role on bap_user.user_id = bap_user_role.user_id  inner join bap_role_function_r on bap_user_role.role_id =bap_role_function_r.roleid  and bap_role_function_r.functionid ='F29A3D58-D407-49EC-BC46-C3C18768247D'  ) a on a.groupid = bap_groups.groupid and a.nodeid = bap_groups.nodeid";
            // Two fixed group ids count as super admin. ToUpper makes the comparison insensitive
            // to the case of the stored id.
            bool superAdmin = groupid.ToUpper() == "543AA8D6-8E20-428F-A7FF-91F20974BBC4" || groupid.ToUpper() == "3B0A4F60-2083-4F5A-9C44-87CFC1A24E8B";
            if (!superAdmin)//超级管理员
            {
                // Non-admins see only their own group in the list.
                sql = sql + " where bap_groups.groupid = '" + groupid + "'";
            }
            sql += " order by sequence";
            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("jb01dt", dt);
            // Only super admins can switch the checked group through dmcod. "all" maps to one of
            // the admin group ids, and any other value is taken as a group id. Non-admins always
            // get their own group.
            if (dmcod != "" && superAdmin)
            {
                if (dmcod == "all")
                {
                    groupid = "543AA8D6-8E20-428F-A7FF-91F20974BBC4";
                }
                else
                {
                    groupid = dmcod;
                }
            }
            string perid = ""; ;

            BAP_DataCheck_ListDAO dataCheckDao = new BAP_DataCheck_ListDAO();
            DataTable tableSource = dataCheckDao.getPatrsView(groupid);
            // GetShowTable merges rows in place, so tableSource is changed as well.
            DataTable table = GetShowTable(tableSource);
            string excelxml = CDataToXml(table);
            // Strips entity fragments and the '|', '&' and '$' separators that GetShowTable wrote
            // into the xml column. It also renames the errdsc element for the export, so
            // "<errdsc>x</errdsc>" becomes "<错误描述>x</错误描述>".
            excelxml = excelxml.Replace("&lt;br&gt", "").Replace("&amp", "").Replace("|", "").Replace("&", "").Replace("$", "").Replace("errdsc>", "错误描述>");
            DataTable errdsc = new DataTable();
            foreach (DataRow dr in tableSource.Rows)
            {
                // Builds a quoted list of ids with a trailing comma, such as "'1','2',". The comma
                // is cut below before descriptions are fetched. With no rows, errdsc stays an
                // empty table.
                perid = perid + "'" + dr["errRecordid"].ToString() + "',";
            }
            if (perid != "")
            {
                perid = perid.Substring(0, perid.Length - 1);
                errdsc = dataCheckDao.getErrorDsc(perid);
            }

            form.Ctx.Put("excelXml", excelxml);
            form.Ctx.Remove("partTable");
            form.Ctx.Remove("errDsc");
            form.Ctx.Put("infoTable", tableSource);
            form.Ctx.Put("partTable", table);
            form.Ctx.Put("errDsc", errdsc);
            string forwarding = "";
            // Only type "other" forwards to "other". Every other value, including "", forwards to
            // "success".
            if (type == "other")
            {
                forwarding = type;
            }
            else
            {
                forwarding = "success";
            }
            return mapping.FindForward(forwarding);
        }

        #endregion

        /// <summary>
        /// DATATABLE转化成XML
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public string CDataToXml(DataTable dt)
        {
            // Writes the table through DataTable.WriteXml into a memory stream as UTF-16, then
            // reads the bytes back and decodes them into a string. A null table gives "".
            if (dt != null)
            {
                MemoryStream ms = null;
                XmlTextWriter xmlWriteText = null;
                try
                {
                    ms = new MemoryStream();
                    //设置编码格式为Unicode 
                    xmlWriteText = new XmlTextWriter(ms, System.Text.Encoding.Unicode);
                    dt.WriteXml(xmlWriteText);
                    int count = (int)ms.Length;
                    byte[] bt = new byte[count];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(bt, 0, count);
                    //使用Unicode编码格式 
                    UnicodeEncoding utf8 = new UnicodeEncoding();
                    //返回生成到XML文件DOM的内容 
                    string returnValue = utf8.GetString(bt).Trim();
                    return returnValue;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (xmlWriteText != null)
                    {
                        xmlWriteText.Close();
                        ms.Close();
                        ms.Dispose();
                    }
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 表格内容转成Xml格式的数据
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetShowTable(DataTable dt)
        {
            // Merges runs of adjacent rows that share an a00 value into the first row of each run,
            // then fills every remaining row's xml column with a summary string. The table passed
            // in is changed and returned. It needs a00, errRecordid, part, etype, job, errdsc,
            // TemplateID, name and xml columns, and rows with the same a00 are merged only when
            // they are adjacent.
            int i = dt.Rows.Count;
            string tablename = "";
            string perid = "";
            string part = "";
            // The loop walks from the last row up, so row j is folded into row j-1 and then
            // deleted. A run of three rows therefore ends in its first row, and a deletion never
            // shifts a row still to be visited.
            for (int j = i - 1; j >= 0; j--)
            {
                string rubbish = "";
                // At j == 0 these variables keep what was read for row 0 at j == 1, so the
                // comparison below holds for row 0 whenever there are two or more rows. With a
                // single row, tablename stays "".
                if (j > 0)
                {
                    tablename = dt.Rows[j - 1]["a00"] + "";
                    perid = dt.Rows[j - 1]["errRecordid"] + "";
                    part = dt.Rows[j - 1]["part"] + "";
                }
                if (tablename == dt.Rows[j]["a00"] + "")
                {
                    if (j != 0)
                    {
                        // Row j counts as a different record when its id, which may already be a
                        // comma list from an earlier merge, does not contain row j-1's id.
                        if (!dt.Rows[j]["errRecordid"].ToString().Contains(perid))
                        {
                            // For example, row j-1 with part P0, job A, etype 1 and row j with
                            // part P1, job B, etype 2 end as one row. It has part "P0,<br>P1", job
                            // "任：A,<br>免：B", errRecordid "r0,r1" and errdsc "E0,<br>E1".
                            DataRow dr = dt.Rows[j - 1];
                            dr["part"] = dr["part"] + ",<br>" + dt.Rows[j]["part"];
                            // Rows with etype "1" are tagged 任：, and all others 免：. A blank job or
                            // one reading "人员离退" becomes "人员离退". A job that is already tagged is
                            // left as it is, so no job is tagged twice.
                            rubbish = dt.Rows[j]["etype"].ToString() == "1" ? "任：" : "免：";
                            if (dt.Rows[j]["job"].ToString().Trim() == "人员离退" || dt.Rows[j]["job"].ToString().Trim() == "")
                            {
                                dt.Rows[j]["job"] = "人员离退";
                            }
                            else if (!dt.Rows[j]["job"].ToString().Contains("免：") && !dt.Rows[j]["job"].ToString().Contains("任："))
                            {
                                dt.Rows[j]["job"] = rubbish + dt.Rows[j]["job"];
                            }
                            dr = dt.Rows[j - 1];
                            dr["job"] = dr["job"] + ",<br>" + dt.Rows[j]["job"];
                            dr = dt.Rows[j - 1];
                            dr["errRecordid"] = dr["errRecordid"] + "," + dt.Rows[j]["errRecordid"];
                            dr = dt.Rows[j - 1];
                            dr["errdsc"] = dr["errdsc"] + ",<br>" + dt.Rows[j]["errdsc"];
                            // Row j-1's own first job is tagged here. The appended piece already
                            // carries a tag, and that tag would stop the tagging check when row
                            // j-1 is visited next.
                            rubbish = dt.Rows[j - 1]["etype"].ToString() == "1" ? "任：" : "免：";
                            dt.Rows[j - 1]["job"] = rubbish + dt.Rows[j - 1]["job"];
                        }
                        else
                        {
                            // For the same record, row j's part, job and id replace row j-1's. The
                            // descriptions are joined with "<br>" rather than ",<br>", so they
                            // stay one piece when the xml column is split later.
                            rubbish = dt.Rows[j]["etype"].ToString() == "1" ? "任：" : "免：";
                            if (dt.Rows[j]["job"].ToString().Trim() == "人员离退" || dt.Rows[j]["job"].ToString().Trim() == "")
                            {
                                dt.Rows[j]["job"] = "人员离退";
                            }
                            else if (!dt.Rows[j]["job"].ToString().Contains("免：") && !dt.Rows[j]["job"].ToString().Contains("任："))
                            {
                                dt.Rows[j]["job"] = rubbish + dt.Rows[j]["job"];
                            }
                            dt.Rows[j - 1]["part"] = dt.Rows[j]["part"];
                            dt.Rows[j - 1]["job"] = dt.Rows[j]["job"];
                            dt.Rows[j - 1]["errRecordid"] = dt.Rows[j]["errRecordid"];
                            DataRow dr = dt.Rows[j - 1];
                            dr["errdsc"] = dr["errdsc"] + "<br>" + dt.Rows[j]["errdsc"];
                        }
                        // TemplateID values are joined in both cases, for example "t0,t1".
                        DataRow dr1 = dt.Rows[j - 1];
                        dr1["TemplateID"] = dr1["TemplateID"] + "," + dt.Rows[j]["TemplateID"];
                        // Row j is marked deleted here. After AcceptChanges below it is gone from
                        // Rows, and because the loop runs downward, indexes below j are
                        // unaffected.
                        dt.Rows[j].Delete();
                    }
                    else
                    {
                        // The first row of a run is tagged the same way as the rows merged into
                        // it.
                        rubbish = dt.Rows[j]["etype"].ToString() == "1" ? "任：" : "免：";
                        if (dt.Rows[j]["job"].ToString().Trim() == "人员离退" || dt.Rows[j]["job"].ToString().Trim() == "")
                        {
                            dt.Rows[j]["job"] = "人员离退";
                        }
                        else if (!dt.Rows[j]["job"].ToString().Contains("免：") && !dt.Rows[j]["job"].ToString().Contains("任："))
                        {
                            dt.Rows[j]["job"] = rubbish + dt.Rows[j]["job"];
                        }
                    }
                }
                else
                {
                    // A row whose a00 differs from the row above only gets a tag. A blank job
                    // becomes "人员离退".
                    rubbish = dt.Rows[j]["etype"].ToString() == "1" ? "任：" : "免：";
                    if (!dt.Rows[j]["job"].ToString().Contains("免：") && !dt.Rows[j]["job"].ToString().Contains("任："))
                    {
                        if (dt.Rows[j]["job"].ToString().Trim()=="")
                        {
                            dt.Rows[j]["job"] = "人员离退";
                        }
                        else
                        {
                            string s = dt.Rows[j]["job"].ToString();
                            dt.Rows[j]["job"] = rubbish + dt.Rows[j]["job"];
                            string ss = dt.Rows[j]["job"].ToString();
                        }
                    }
                }
            }
            // Commits the deletions, so the second pass sees only the merged rows.
            dt.AcceptChanges();
            foreach (DataRow item in dt.Rows)
            {
                string tableNameToRecordid = item["name"] + "|";
                string otherall = "";
                // job and part are split on ',' and errdsc on ",<br>", and the pieces are paired
                // by index. part and job therefore need at least as many pieces as errdsc has.
                string[] rubbish = item["job"].ToString().Split(',');
                string[] part2 = item["part"].ToString().Split(',');
                string[] msg = item["errdsc"].ToString().Split(new string[] { ",<br>" }, StringSplitOptions.None);
                if (msg.Length != 0)
                {
                    for (int j = 0; j < msg.Length; j++)
                    {
                        string part3 = part2[j];
                        string job3 = rubbish[j];
                        if (part3.Contains("<br>"))
                        {
                            part3 = part3.Replace("<br>", "");
                        }
                        if (job3.Contains("<br>"))
                        {
                            job3 = job3.Replace("<br>", "");
                        }
                        // Each piece becomes "&" + part + job + "$" + description + "<br>", with
                        // any "<br>" left in part and job removed. For the merged example above
                        // with name N, the xml column holds "N|&P0任：A$E0<br>&P1免：B$E1<br>".
                        string otherall1 = part3 + job3;
                        otherall = otherall + "&" + otherall1 + "$" + msg[j] + "<br>";
                    }
                }
                else
                {
                    otherall = item["part"] + "  " + item["job"] + "$" + item["errdsc"];
                }
                tableNameToRecordid = tableNameToRecordid + otherall;

                item["xml"] = tableNameToRecordid;
            }
            return dt;
        }
    }
}
