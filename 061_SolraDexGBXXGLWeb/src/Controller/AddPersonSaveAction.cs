/*
 * Saves a newly added person from a posted form and logs the addition. Execute splits the posted
 * Table and Fields values into parallel lists and calls DoSaveAction for each table; DoSaveAction
 * gathers the posted values and hands them to DoSave, which builds one INSERT from the column
 * metadata that GetFields reads from s_FieldsDefine. Once the A01 row is written, GbxxglAdd adds
 * the node, JB01, JB03 and A29 rows and notifies FunctionTableRelationSend. Last, two bap_op_log
 * rows are written in one batch. The A00 key, generated when none is posted, ties every row
 * together, and the session keys NODE_ID, SYSTEM_ID, USER_ID and USER_NAME are read from
 * HttpContext.Current.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary> 保存全部添加人员信息
    /// </summary>
    internal class AddPersonSaveAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Every table is saved before the log rows are written. fieldGroup[i] is paired with
        /// tables[i], so Fields needs at least as many '*' groups as Table has '|' entries, or the
        /// loop throws IndexOutOfRangeException.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string A00 = QueryWebCommon.GetContextValue(form, request, "A00");
            string Table = QueryWebCommon.GetContextValue(form, request, "Table");
            string Fields = QueryWebCommon.GetContextValue(form, request, "Fields");

            string A2907 = QueryWebCommon.GetContextValue(form, request, "A2907");//年
            string A2911 = QueryWebCommon.GetContextValue(form, request, "A2911");//统计类别码
            string A2911_hidden = QueryWebCommon.GetContextValue(form, request, "A2911_hidden");//统计类别名称

            // Concatenating with "" turns a missing session value into an empty string instead of
            // throwing.
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";

            string jpgImagePath = "";//A01 添加

            // With no posted A00, a new GUID becomes the key for every table and jpgImagePath
            // stays empty. With a posted key such as "ab-12", the path is "{AB-12}.jpg".
            if ((A00 ?? "") == "")
            {
                A00 = System.Guid.NewGuid().ToString();
            }
            else
            {
                jpgImagePath = "{" + A00.ToUpper() + "}.jpg";
            }

            //保存下数据信息
            string[] tables = Table.Split('|');
            // For example, Table "A01|A29" with Fields "A0101|A0104*A2907" saves A0101 and A0104
            // into A01 and A2907 into A29.
            string[] fieldGroup = Fields.Split('*');//每个表要保存的字段组
            for (int i = 0; i < tables.Length; i++)
            {
                DoSaveAction(request, fieldGroup[i], tables[i], A00);

                // This runs after A01's own save, because GbxxglAdd updates the a01 row by a00 and
                // that row has to exist. The table name is matched without regard to case.
                if (tables[i].ToString().ToLower().Equals("a01"))
                {
                    GbxxglAdd(A00, jpgImagePath, A2911_hidden, A2907);
                }
            }
            //记录新增日志信息
            string OP_NEW = QueryWebCommon.GetContextValue(form, request, "OP_NEW");//记录对应的主键 新增值
            // The IP is read through GetContextValue under the name UserHostAddress, not from
            // request.UserHostAddress.
            string OP_USERIP = QueryWebCommon.GetContextValue(form, request, "UserHostAddress");//操作人的IP
            string OP_DATE = DateTime.Now.ToString();//操作日期
            string OP_USER_ID = System.Web.HttpContext.Current.Session["USER_ID"] + "";//操作人ID
            string BAPSystem = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";//应用子系统ID
            string OP_USER_NAME = System.Web.HttpContext.Current.Session["USER_NAME"] + "";//操作人姓名
            string sql = "";

            string log_id1 = System.Guid.NewGuid().ToString();//记录日志ID
            // Placeholder {8} puts A00 into OP_PK_VALUE. Only the text values go through
            // EscapeSql; OP_USER_ID, nodeid and BAPSystem are inserted as they are.
            string sql1 = " insert into bap_op_log(LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,OP_NEW,OP_USER_NAME,OP_USER_ID,OP_CLASS,USERIP,nodeid,systemid) "
                    + "select '{0}', '{1}', 'database', 'add', 'form', 'A01','{8}', '{2}', '{3}', '{4}', 'SolraDex.Commons.BaseAction','{5}','{6}','{7}' ";
            sql1 = string.Format(sql1, log_id1, OP_DATE, EscapeSql(OP_NEW), EscapeSql(OP_USER_NAME), OP_USER_ID, EscapeSql(OP_USERIP), nodeid, BAPSystem, EscapeSql(A00));

            // Records the A29 values as name=value pairs joined by '&'. The values are not
            // URL-encoded.
            string OP_NEW2 = "Table=A29&PK=&PKValue=&A2907=" + A2907 + "&A2911=" + A2911 + "&A2911_hidden=" + A2911_hidden;
            string log_id2 = System.Guid.NewGuid().ToString();//记录日志ID
            string sql2 = " insert into bap_op_log(LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,OP_NEW,OP_USER_NAME,OP_USER_ID,OP_CLASS,USERIP,nodeid,systemid) "
                    + "select '{0}', '{1}', 'database', 'add', 'form', 'A29','{8}', '{2}', '{3}', '{4}', 'SolraDex.Commons.BaseAction','{5}','{6}','{7}' ";
            sql2 = string.Format(sql2, log_id2, OP_DATE, EscapeSql(OP_NEW2), EscapeSql(OP_USER_NAME), OP_USER_ID, EscapeSql(OP_USERIP), nodeid, BAPSystem, EscapeSql(A00));

            // Both inserts are joined with a space and run as a single ExecuteNonQuery batch.
            sql = sql1 + " " + sql2;
            SolraDex.GBXXGL.DataSource.ExecuteNonQuery(sql);

            return mapping.FindForward("success");
        }

        #region          

        /// <summary>
        /// 执行数据的添加动作
        /// </summary>
        public void DoSaveAction(HttpRequest request, string fields, string table,string A00)
        {
            // Each code names a form field. The form holds either the code itself or the code plus
            // "_hidden".
            string[] fieldCodes = fields.Split('|');//要保存的字段码
            Hashtable ht = new Hashtable(fieldCodes.Length + 1);
            ht.Add("Table", table);

            for (int i = 0; i < fieldCodes.Length; i++)
            {
                // Codes that already contain "_hidden" are skipped, because the hidden companion
                // is looked up through the base code below. "_" is a placeholder that carries no
                // field.
                if (fieldCodes[i].IndexOf("_hidden") != -1) continue;
                if (fieldCodes[i] == "_") continue;
                // A blank posted A00 is left out, so DoSave falls back to its A00 parameter.
                if ((
                    fieldCodes[i].ToString() == "A00" &&
                    (request.Form[fieldCodes[i]] ?? "") == ""
                    )) continue;
                // If neither the field nor its "_hidden" companion was posted, the code is
                // dropped.
                if (request.Form[fieldCodes[i] + "_hidden"] == null && request.Form[fieldCodes[i]] == null) continue;
                // The "_hidden" value wins over the visible one. Hashtable.Add throws
                // ArgumentException if a code repeats, for example "A0101|A0101".
                ht.Add(fieldCodes[i], request.Form[fieldCodes[i] + "_hidden"] == null ? request.Form[fieldCodes[i]] : request.Form[fieldCodes[i] + "_hidden"]);
            }

            // A row is saved only when at least one value other than Table is non-blank after
            // trimming. A table whose fields are all empty gets no row.
            bool flag = false;
            foreach (DictionaryEntry d in ht)
            {
                if (d.Value.ToString().Trim() != "" && d.Key.ToString().ToLower() != "table")
                {
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                DoSave(ht, A00);
            }
        }

        /// <summary>
        /// Returns the key used as element 0, and the new RecordID GUID as element 1, which stays
        /// null when the table has no RecordID.
        /// </summary>
        public string[] DoSave(Hashtable ht, string A00)
        {
            string[] newGuids = new string[2];
            newGuids[0] = A00;
            string strSqlFields = string.Empty;
            string strSqlValues = string.Empty;
            string strSqlSet = string.Empty;
            string nextId = "1";
            bool flag = true;
            string filterString = string.Empty;

            // Each metadata row describes one column through FldCod, FldTyp and IsPrim.
            DataTable dt = GetFields(ht["Table"].ToString());
            System.Data.DataRow[] drs = new System.Data.DataRow[0];

            foreach (string s in ht.Keys)
            {
                if (s == "Table") continue;
                flag = true;
                filterString = "FldCod='" + EscapeSql(s) + "'";
                drs = dt.Select(filterString);

                // Posted codes that are not columns of the table are ignored.
                if (drs.Length == 0) continue;

                DataRow dr = drs[0];
                // flag picks how the value is written. R and D types, and any empty value, go
                // through the null-or-quoted path. For example, "" becomes "null," and "O'Brien"
                // becomes "'O''Brien',".
                if (dr["FldTyp"].ToString().ToUpper() == "R" || dr["FldTyp"].ToString().ToUpper() == "D")
                {
                    flag = false;
                }
                if (dr["FldTyp"].ToString().ToUpper() == "C")
                {
                    flag = true;
                }
                if (dr["FldTyp"].ToString().ToUpper() == "G")
                {
                    flag = true;
                }
                if (ht[s].ToString() == string.Empty)
                {
                    flag = false;
                }
                string newfield = "[" + s + "]";
                // The bracketed-name check stops a column from being listed twice.
                if (strSqlFields.IndexOf(newfield) == -1)
                {
                    strSqlFields = strSqlFields + "[" + s + "],";
                    strSqlSet = strSqlSet + "[" + s + "]=";
                    if (flag)
                    {
                        if (dr["FldTyp"].ToString().ToUpper() == "G")
                        {
                            strSqlValues += ht[s].ToString() == string.Empty ? "null" : "'" + EscapeSql(ht[s].ToString()) + "',";
                            strSqlSet += ht[s].ToString() == string.Empty ? "null" : "'" + EscapeSql(ht[s].ToString()) + "',";
                        }
                        else
                        {
                            strSqlValues = strSqlValues + "'" + EscapeSql(ht[s].ToString()) + "',";
                            strSqlSet = strSqlSet + "'" + EscapeSql(ht[s].ToString()) + "',";
                        }
                    }
                    else
                    {
                        strSqlValues += ht[s].ToString() == string.Empty ? "null" : "'" + EscapeSql(ht[s].ToString()) + "'";
                        strSqlValues += ",";
                        strSqlSet += ht[s].ToString() == string.Empty ? "null" : "'" + EscapeSql(ht[s].ToString()) + "'";
                        strSqlSet += ",";
                    }
                }
            }
            // An ID column gets a counter value computed at the end. A RecordID column gets a
            // fresh GUID.
            filterString = "FldCod='ID'";
            bool isIdentity = dt.Select(filterString).Length != 0;
            filterString = "FldCod='RecordID'";
            bool isPrimaryKeyRecordID = dt.Select(filterString).Length != 0;
            // Picks the first primary-key column other than ID and RecordID.
            filterString = "IsPrim=1 and FldCod<>'ID' and FldCod<>'RecordID'";
            drs = dt.Select(filterString);
            if (drs.Length != 0)
            {
                DataRow dr = drs[0];
                // A posted key value becomes the returned key.
                if (ht[dr["FldCod"].ToString()] != null)
                {
                    newGuids[0] = ht[dr["FldCod"].ToString()].ToString();
                }
                else
                {
                    // Only when the table has neither ID nor RecordID is a missing key column
                    // filled in: a C-type key other than A00 gets a new GUID, and A00 gets the A00
                    // parameter.
                    if (!(isIdentity || isPrimaryKeyRecordID))
                    {
                        string newfield = "[" + dr["FldCod"] + "]";
                        if (strSqlFields.IndexOf(newfield) == -1)
                        {
                            strSqlFields = strSqlFields + "[" + dr["FldCod"] + "],";
                            strSqlSet = strSqlSet + "[" + dr["FldCod"] + "]= ";
                            if (dr["FldTyp"].ToString() == "C" && dr["FldCod"].ToString() != "A00")
                            {
                                newGuids[0] = System.Guid.NewGuid().ToString();
                                strSqlValues = strSqlValues + "'" + newGuids[0] + "',";
                                strSqlSet = strSqlSet + "'" + newGuids[0] + "',";
                            }
                            //解决A01插入时a00=''
                            if (dr["FldCod"].ToString() == "A00")
                            {
                                strSqlValues = strSqlValues + "'" + EscapeSql(A00) + "',";
                                strSqlSet = strSqlSet + "'" + EscapeSql(A00) + "',";
                            }
                        }
                    }
                }
            }
            // If the table has an A00 column that has not been listed yet, A00 is added at the end
            // with the caller's key.
            filterString = "FldCod='A00'";
            //特殊字段A00没有做主键时，不会插入到数据库
            if (dt.Select(filterString).Length != 0)
            {
                //该表有A00字段时
                if (strSqlFields.IndexOf("A00") == -1)
                {
                    strSqlFields += "[A00],";
                    strSqlValues = strSqlValues + "'" + EscapeSql(A00) + "',";
                }
            }

            // The RecordID GUID is generated here and returned in newGuids[1].
            if (isPrimaryKeyRecordID)
            {
                strSqlFields += "[RecordID],";
                newGuids[1] = System.Guid.NewGuid().ToString();
                strSqlValues = strSqlValues + "'" + newGuids[1] + "',";
            }
            // [ID] goes last without a trailing comma, so nextId must be the last value. It is
            // max(ID)+1 over the rows that share the first primary key by FldCod order. For
            // example, existing IDs 1 and 2 give 3. With no rows, max is NULL, the scalar's text
            // is empty, and nextId is "1".
            if (isIdentity)
            {
                strSqlFields += "[ID]";
                filterString = "IsPrim=1";
                string sort = "FldCod ASC";
                string primarykeyfield = dt.Select(filterString, sort)[0]["FldCod"].ToString();
                string sql = "";
                if (primarykeyfield == "A00")
                {
                    sql = "select max([ID])+1 from " + ht["Table"] + " where " + primarykeyfield + "='" + EscapeSql(A00) + "'";
                }
                else
                {
                    // This needs the key column among the posted values; otherwise
                    // ht[primarykeyfield] is null and ToString throws.
                    sql = "select max([ID])+1 from " + ht["Table"] + " where " + primarykeyfield + "='" + EscapeSql(ht[primarykeyfield].ToString()) + "'";
                }
                object o = SolraDex.GBXXGL.DataSource.ExecuteScalar(sql);
                nextId = o.ToString() == string.Empty ? "1" : o.ToString();
                strSqlValues += nextId;
            }
            // Strips the trailing comma left by each appended column or value.
            strSqlFields = strSqlFields.TrimEnd(',');
            strSqlValues = strSqlValues.TrimEnd(',');
            if (strSqlFields == string.Empty || strSqlValues == string.Empty) throw new Exception("至少应该包含一个字段!");

            // Without ID or RecordID, the delete also removes existing rows with this A00, so the
            // insert replaces them. Otherwise "1<>1" matches nothing and only the insert has any
            // effect.
            string filterAdd = "";
            if (!isPrimaryKeyRecordID && !isIdentity)
            {
                filterAdd = "or A00='" + EscapeSql(A00) + "'";
            }

            string sqlCmd = "delete from {0} where 1<>1  {3} ";
            sqlCmd += " INSERT INTO {0} ({1}) VALUES ({2})";
            sqlCmd = string.Format(sqlCmd, ht["Table"], strSqlFields, strSqlValues, filterAdd);
            DataSource.ExecuteNonQuery(sqlCmd);
            return newGuids;
        }        

        #endregion

        #region A01 add
        /// <summary>
        /// BJXA0106 receives the image path built in Execute, which is empty for a generated key.
        /// </summary>
        private void GbxxglAdd(string A00, string BJXA0106, string A2911_hidden, string A2907)
        {
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string BAPSystem = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";

            //人员默认编号
            string jb01Id = UserRight.GetJB01Right();//分管用户范围
            string jb01code = Convert.ToString(DataSource.ExecuteScalar(jb01Id));

            string sql = "";
            // One batch links the person to the node with pk '1', sets BJXA0106 and bjxa0198 on
            // a01, runs synA01, and inserts A29 using the category name (A2911_hidden) and the
            // year.
            sql = "insert into A01_Node_R (A00,NodeID,pk) values('{0}','{1}','1') ; update a01 set BJXA0106='{2}',bjxa0198='1' where a00='{0}' ; exec synA01 '{0}' ; INSERT INTO A29(A00,A2911,A2907) values('{0}','{3}','{4}')";
            sql = string.Format(sql, EscapeSql(A00), nodeid, EscapeSql(BJXA0106), EscapeSql(A2911_hidden), EscapeSql(A2907));



            DataSource.ExecuteNonQuery(sql);
            #region 插号
            EnumCommon.HandleTypes[] a4New = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.AFTERDEL };
            EnumCommon.HandleTypes[] a4Edit = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.AFTEREDIT };
            EnumCommon.HandleTypes[] a4Del = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.AFTERADD };
            string[] idsGb = new string[] { A00 };
            // When Filter4GB returns a table, a FunctionTableRelationSend is built only for what
            // its constructor does; the object is not kept. Any exception is swallowed so the save
            // goes on.
            try
            {
                System.Collections.Hashtable filterHst = FunctionTableRelationSend.Filter4GB(new string[] { A00 }, "A01");
                if (filterHst != null)
                {
                    FunctionTableRelationSend funcJob20A02 = new FunctionTableRelationSend(idsGb, "A01_Node_R", null, a4Del, int.Parse(BAPSystem), nodeid, null, "维护A01后A01_Node_R");
                }
            }
            catch { }
            #endregion
            // The JB01 link is written only when the scalar returned a code.
            if ((jb01code ?? "") != "")
            {
                sql = "insert into A01_JB01_R (RID,A00,Dmcod,NodeID) values(newid(),'{0}','{1}','{2}') ";
                DataSource.ExecuteNonQuery(string.Format(sql, EscapeSql(A00), jb01code, nodeid));
                #region 插号
                try
                {
                    System.Collections.Hashtable filterHst = FunctionTableRelationSend.Filter4GB(new string[] { A00 }, "A01");
                    if (filterHst != null)
                    {
                        // new Guid throws FormatException when A00 or nodeid is not a GUID. The
                        // catch below absorbs it, so only this notification is skipped.
                        string[] paramGb = new string[] { "gbxxgl_A01_Jb01_R '" + new Guid(A00) + "','" + new Guid(nodeid) + "'" };
                        FunctionTableRelationSend funcGb = new FunctionTableRelationSend(idsGb, "a01", paramGb, a4Edit, int.Parse(BAPSystem), nodeid, null, "维护A01后procgbxxgl_A01_Jb01_R");
                    }
                }
                catch { }
                #endregion
            }
            // BJXA0110 holds a comma-separated list, and each entry becomes one DmCod row in
            // A01_JB03_R.
            sql = "select BJXA0110 from A01 where A00='{0}' ";
            string strDwnodeids = DataSource.ExecuteScalar(string.Format(sql, EscapeSql(A00))).ToString();
            string[] aryDwNodeId = strDwnodeids.Split(',');

            //删除原有信息
            sql = "delete from A01_JB03_R where A00='{0}' and nodeid='{1}'";
            //插号删除
            System.Collections.Hashtable filterHstD = null;
            // Filter4GB is called before the delete. Only this lookup is guarded; the
            // notifications after the delete and inserts are not inside a try.
            try
            {
                filterHstD = FunctionTableRelationSend.Filter4GB(new string[] { A00 }, "A01");
            }
            catch { }
            // The person's rows for this node are removed first, so the list is rewritten rather
            // than merged.
            DataSource.ExecuteNonQuery(string.Format(sql, EscapeSql(A00), nodeid));
            if (filterHstD != null)
            {
                FunctionTableRelationSend funcDel = new FunctionTableRelationSend(idsGb, "A01_JB03_R", null, a4New, int.Parse(BAPSystem), nodeid, null, "维护A01后delA01_JB03_R");
            }
            // For example, "N1,N2" inserts two rows. Entries are not trimmed, so "N1, N2" stores "
            // N2".
            if ((strDwnodeids.Trim() ?? "") != "")
            {
                foreach (string s in aryDwNodeId)
                {
                    sql = "insert into A01_JB03_R (RID,A00,DmCod,NodeID) values(newid(),'{0}','{1}','{2}')";
                    DataSource.ExecuteNonQuery(string.Format(sql, EscapeSql(A00), EscapeSql(s), nodeid));
                    //插号添加
                    if (filterHstD != null)
                    {
                        FunctionTableRelationSend funcAdd = new FunctionTableRelationSend(idsGb, "A01_JB03_R", null, a4Del, int.Parse(BAPSystem), nodeid, null, "维护A01后addA01_JB03_R");
                    }
                }

            }
        }
        #endregion
        #region 
        /// <summary>
        /// Returns every metadata row for the table; DoSave reads FldCod, FldTyp and IsPrim from
        /// them.
        /// </summary>
        public DataTable GetFields(string tableName)
        {
            string sqlCmd = "select * from s_FieldsDefine where TblCod='{0}'";
            sqlCmd = string.Format(sqlCmd, EscapeSql(tableName));
            DataTable dt = SolraDex.GBXXGL.DataSource.ExecuteQuery(sqlCmd);
            return dt;
        }

        /// <summary>
        /// Doubles each single quote, so "O'Brien" becomes "O''Brien". A null value is returned as
        /// null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

    }
}
