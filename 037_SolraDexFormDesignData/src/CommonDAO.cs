/*
 * Turns a Hashtable of form values into parameterized INSERT, UPDATE and DELETE statements on the
 * table named in the hashtable. It uses s_FieldsDefine metadata to decide which keys become
 * columns and how their values are written. Save chooses Add or Update by whether the PKValue
 * entry is empty, then runs the stored procedure registered for the form in s_Input_Template, then
 * F, which hands the change to FunctionTableRelationSend, and then per-table follow-up work for
 * B01, A01, A02, B09 and D02. The session values SYSTEM_ID and NODE_ID steer many branches. Before
 * sending, several methods assign the static AppVariable.LogPath and AppVariable.conn.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Collections;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using System.Data.SqlClient;
using System.Text;
using SolraDex.DXA.Adapter.JalviRex.DYGL;

namespace SolraDex.FormDesign.Data
{
    /// <summary>
    /// Holds no instance state beyond the constant hashtable keys. Every public method reads
    /// HttpContext.Current.Session, so it only works inside an ASP.NET request that has session
    /// state.
    /// </summary>
    public class CommonDAO
    {
        /// <summary>
        /// Its letters are the same ones that Add and Update compare, as plain strings, against the
        /// FldTyp column of s_FieldsDefine.
        /// </summary>
        public enum FldType
        {
            /// <summary>
            /// 页面上Lable标签
            /// </summary>
            G,

            /// <summary>
            /// 页面上code text
            /// </summary>
            C,

            /// <summary>
            /// 页面上Lable标签
            /// </summary>
            D,

            /// <summary>
            /// 页面上Name text
            /// </summary>
            R
        }

        /// <summary>
        /// Hashtable key whose value is the target table code. That value is bracket-quoted as the
        /// table name and compared case-insensitively to choose the per-table follow-up work.
        /// </summary>
        public const string table = "Table";

        /// <summary>
        /// 为s_ValueList 提供主键，格式为"FieldCode,FieldValue" 表示 FieldCode='' and FieldValue=''
        /// </summary>
        public const string pk = "PK";

        /// <summary>
        /// Hashtable key holding the key values as a comma-separated list, matched by position to
        /// the column list under PK. Save treats a missing or empty value as a new row.
        /// </summary>
        public const string pkValue = "PKValue";

        /// <summary>
        /// Hashtable key holding the form identifier. It is looked up as the url column of
        /// s_Input_Template to find the procedure name that ExecuteSp and GetSp return.
        /// </summary>
        public const string formName = "FormName";

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="ht"></param>
        public void Delete(Hashtable ht)
        {
            // Both session values are read with ToString, so a missing SYSTEM_ID or NODE_ID throws
            // before any row is deleted.
            string system = HttpContext.Current.Session["SYSTEM_ID"].ToString();
            string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();
            // When the table or PK entry is missing, Delete does nothing at all, not even the
            // stored procedure and send steps below.
            if (ht.ContainsKey(table) && ht.ContainsKey(pk))
            {
                List<object> values = new List<object>();
                // Default single-column condition, e.g. PK "A00" with PKValue "x" gives
                // "[A00]=@p0" with values ["x"]. It is replaced below when PK lists more than one
                // column.
                string wherePrimaryKey = QuoteName(ht[pk].ToString()) + "=" + AddParameter(values, string.Concat(ht[pkValue]));
                string[] arrPrimaryKey = ht[pk].ToString().Split(',');
                string[] arrPrimaryKeyValue = ht[pkValue].ToString().Split(',');

                // Composite key: the condition is rebuilt pairing each column with the value at
                // the same index, e.g. PK "A00,RecordID" and PKValue "a,b" give "[A00]=@p0 and
                // [RecordID]=@p1". The values list is cleared first so numbering restarts at @p0.
                // PKValue must have at least as many parts as PK.
                if (arrPrimaryKey.Length > 1)
                {
                    wherePrimaryKey = string.Empty;
                    values.Clear();
                    for (int i = 0; i < arrPrimaryKey.Length; i++)
                    {
                        wherePrimaryKey += QuoteName(arrPrimaryKey[i]) + "=" + AddParameter(values, arrPrimaryKeyValue[i]);
                        if ((i + 1) < arrPrimaryKey.Length)
                        {
                            wherePrimaryKey += " and ";
                        }
                    }
                }
                /**national gb prepare**/
                bool gbruleflag = CheckGBRule(arrPrimaryKey, arrPrimaryKeyValue, ht[table].ToString());

                string deleteSql = "delete from {0} where {1}";
                deleteSql = string.Format(deleteSql, QuoteName(ht[table].ToString()), wherePrimaryKey);
                // The values list is passed in the same order AddParameter filled it, so @p0..@pN
                // line up with the placeholders in the WHERE clause.
                ExecuteSql(deleteSql, values.ToArray());

                //删除工伤预约时进行的相应操作
                if (ht[table].ToString().ToLower() == "d02" && system == "2001")
                {
                    string handletype = "delete";
                    string sql = "exec dbo.SYND02_BJ009 @p0,@p1,@p2 ";
                    ExecuteSql(sql, arrPrimaryKeyValue[2], nodeId, handletype);
                }
                //sync zb02:
                if (ht[table].ToString().ToLower() == "b01")
                {
                    // Deleting a B01 row also removes the zb02 rows whose dmcod equals the first
                    // key value.
                    ExecuteSql("delete from zb02 where dmcod=@p0", arrPrimaryKeyValue[0]);
                    string NodeID = HttpContext.Current.Session["NODE_ID"].ToString();
                    // These static settings are assigned before FunctionTableRelationSend is
                    // constructed, and every sending path in this class repeats the assignment.
                    AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
                    AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
                    string sysid = HttpContext.Current.Session["SYSTEM_ID"] + "";
                    EnumCommon.HandleTypes[] Handles = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete };
                    // Single quotes are stripped from the key value before it is sent.
                    string[] pk = new string[] { arrPrimaryKeyValue[0].Replace("'", "") };
                    // Under SYSTEM_ID 1011 the zb02 deletion is only sent when gbruleflag is true,
                    // and the call carries an extra description argument. Every other system
                    // always sends it.
                    if (sysid == "1011")
                    {
                        if (gbruleflag)
                        {
                       // The object is constructed only for its side effects; the instance is not
                       // kept.
                       new FunctionTableRelationSend(pk, "zb02", null, Handles, int.Parse(sysid), NodeID, null,"维护模版删除ZB02");
                        }
                    }
                    else
                    {
                         new FunctionTableRelationSend(pk, "zb02", null, Handles, int.Parse(sysid), NodeID, null);
                    }
                }
                // For B09, when PKValue has exactly three parts, B09_BJ536_R rows whose RecordID
                // equals the third part are removed, but only if that table exists. Any error is
                // swallowed so the rest of Delete still runs.
                if (ht[table].ToString().ToLower() == "b09")
                {
                    try
                    {
                        string strtemp = ht[pkValue].ToString();
                        string[] strTemp = strtemp.Split(',');
                        string strb09id = "";
                        string strsql = "";
                        if (strTemp.Length == 3)
                        {
                            strb09id = strTemp[2].ToString();
                            strsql = "if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[B09_BJ536_R]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) delete from B09_BJ536_R where RecordID=@p0";
                            ExecuteSql(strsql, strb09id);
                        }
                    }
                    catch
                    {
                    }
                }
                // One-element procedure list handed to F. It is empty when the form has no SynName
                // registered.
                string[] arrSP = new string[1];
                string spName = GetSp(ht[formName].ToString());
                arrSP[0] = spName;

                //综合处删除机构和职务的时候不需要删代码
                string[] tbl_Not_del = new string[] { "A01", "B01" ,"D01"};

                // Array.IndexOf compares the hashtable value with Equals, so the match is exact
                // and case-sensitive, unlike the ToLower checks above. For A01, B01 or D01 the
                // form procedure is skipped.
                if (Array.IndexOf(tbl_Not_del, ht[table]) == -1)
                {

                // ExecuteSp passes only the first key part longer than 25 characters, converted to
                // a Guid, to the form procedure.
                ExecuteSp(ht[formName].ToString(), arrPrimaryKeyValue);
                }

                //如果存在存储过程，执行存储过程
                F(ht, EnumCommon.HandleTypes.Delete, arrSP,gbruleflag);
            }
        }

        /// <summary>
        /// 更新照片
        /// </summary>
        /// <param name="a00"></param>
        public static void updatePicObbevik(string a00)
        {
            // Sends an Edit of the A01 row keyed by a00. Under SYSTEM_ID 1011 the gate is
            // Filter4GB returning a table; otherwise it is NodeRule.checkRule.
            string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
            string sysid = HttpContext.Current.Session["SYSTEM_ID"] + "";
            // Both branches send the same call with the two trailing true flags; only the
            // condition that permits the send differs.
            if (sysid == "1011")
            {
                string[] pk = new string[] { a00 };
                Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(pk, "A01");
                if (ht_gb != null)
                {
                    string[] pkValues = new string[] { a00 };
                    string tables = "A01";

                    EnumCommon.HandleTypes[] Handles = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                    new FunctionTableRelationSend(pkValues, tables, null, Handles, int.Parse(sysid), nodeId, null, "更新照片", true, true);
                }
            }
            else
            {
                NodeRule _nodeRule = new NodeRule(a00, "A01", EnumCommon.HandleTypes.Edit);

                // Set before checkRule is called, so the check runs with version checking switched
                // on.
                _nodeRule.CheckRuleVersion = true;

                if (_nodeRule.checkRule())
                {
                    string[] pkValues = new string[] { a00 };
                    string tables = "A01";

                    EnumCommon.HandleTypes[] Handles = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                    new FunctionTableRelationSend(pkValues, tables, null, Handles, int.Parse(sysid), nodeId, null, "更新照片", true, true);
                }
            }
        }

        /// <summary>
        /// Saves the row described by ht and returns its key values. With an empty PKValue it
        /// inserts through Add, rewrites PK and PKValue to describe the new row, runs the form
        /// procedure, sends an Add through F and does the GbxxglAdd work. Otherwise it runs Update,
        /// which calls GbxxglUpdate, and sends an Edit. Either way it then runs the procedure
        /// registered under the table name. Example: inserting into B01 with B00 "b" and a RecordID
        /// column returns ["b", newGuid].
        /// </summary>
        public string[] Save(Hashtable ht)
        {
            string system = HttpContext.Current.Session["SYSTEM_ID"].ToString();
            string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();

            string[] arrPKValue;
            // string.Concat maps a missing entry and an empty string both to "", so either one
            // means insert.
            if (string.Concat(ht[pkValue], "") == "")
            {
                // Add returns two slots: [0] is the supplied or generated natural key and [1] is
                // the new RecordID GUID, or null when the table has no RecordID.
                arrPKValue = Add(ht);
                // Exact, case-sensitive "A01" check. PK is rebuilt from the non-ID, non-RecordID
                // primary fields, e.g. "A00", and the array is cut to its first element, so the
                // RecordID suffix below is not added.
                if (ht[table].ToString() == "A01")
                {
                    DataTable dt = GetFields(ht[table].ToString());
                    string where = "IsPrim=1 and FldCod<>'ID' and FldCod<>'RecordID'";
                    DataRow[] fields = dt.Select(where);
                    StringBuilder strPK = new StringBuilder();
                    for (int i = 0; i < fields.Length; i++)
                    {
                        strPK.Append(fields[i]["FldCod"].ToString());
                        strPK.Append(",");
                    }
                    arrPKValue = new string[] { arrPKValue[0] };
                    ht[pk] = strPK.ToString().TrimEnd(',');
                }
                // Runs the form procedure before PK and PKValue are rewritten; it only needs the
                // array.
                ExecuteSp(ht[formName].ToString(), arrPKValue);
                string[] arrSP = new string[1];
                string spName = GetSp(ht[formName].ToString());
                arrSP[0] = spName;

                //If primary key doesn't exist, addd the default PK
                if (ht["A00"] != null && !string.IsNullOrEmpty(ht["A00"] + string.Empty))
                {
                    ht[pk] = "A00";
                }
                else if (ht["B00"] != null && !string.IsNullOrEmpty(ht["B00"] + string.Empty))
                {
                    ht[pk] = "B00";
                }
                else if (ht["D00"] != null && !string.IsNullOrEmpty(ht["D00"] + string.Empty))
                {
                    ht[pk] = "D00";
                }
                // A two-slot result gets ",RecordID" appended so the columns pair with the joined
                // values, e.g. PK "B00,RecordID" and PKValue "b,guid". string.Join writes a null
                // slot as an empty trailing element.
                if (arrPKValue.Length == 2)
                {
                    ht[pk] = ht[pk].ToString() + ",RecordID";
                }
                ht[pkValue] = string.Join(",", arrPKValue);

                //If it's a stored procedure, execute the stored procedure, not effected the result of store
                try
                {
                    // Errors from the send are only written to the console, so a failed send does
                    // not undo the insert. Passing true has no effect here because F recomputes
                    // the flag for non-Delete operations.
                    F(ht, EnumCommon.HandleTypes.Add, arrSP,true);
                   }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                }

                // Runs after F, so the relation rows it inserts are written after the main row has
                // been sent.
                GbxxglAdd(ht, arrPKValue);

                // Re-derived from the joined PKValue so the returned array matches what was stored
                // in the hashtable; after an A01 insert it has one element.
                arrPKValue = ht[pkValue].ToString().Split(',');

                //维护工伤预约的相关数据
                if (ht[table].ToString().ToLower() == "d02" && system == "2001")
                {
                    string handletype = "add";
                    string sql = "exec dbo.SYND02_BJ009 @p0,@p1,@p2";
                    ExecuteSql(sql, arrPKValue[1], nodeId, handletype);
                }

            }
            else
            {
                // Update requires the table, PK and PKValue entries. Without them it does nothing,
                // and the following Split throws if PKValue is missing.
                Update(ht);
                arrPKValue = ht[pkValue].ToString().Split(',');

                ExecuteSp(ht[formName].ToString(), arrPKValue);

                string[] arrSP = new string[1];
                string spName = GetSp(ht[formName].ToString());
                arrSP[0] = spName;

                // F recomputes the flag for Edit under SYSTEM_ID 1011, so the literal true only
                // matters for other call patterns.
                F(ht, EnumCommon.HandleTypes.Edit, arrSP, true);

                //维护工伤预约的相关数据
                if (ht[table].ToString().ToLower() == "d02" && system == "2001")
                {
                    string handletype = "update";
                    string sql = "exec dbo.SYND02_BJ009 @p0,@p1,@p2 ";
                    ExecuteSql(sql, arrPKValue[2], nodeId, handletype);
                }
            }
            // Second procedure lookup keyed by the table code rather than the form name. As with
            // the earlier send, a failure is printed and swallowed.
            try
            {
                ExecuteSp(ht[table].ToString(), arrPKValue);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return arrPKValue;
        }

        /// <summary>
        /// 功能单位关系流转
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="handleType"></param>
        /// <param name="Procedure"></param>
        public void F(System.Collections.Hashtable ht, EnumCommon.HandleTypes handleType, string[] Procedure)
        {
            // Both PK and PKValue must be present; a null entry makes ToString throw.
            string prinKeyList = ht[pk].ToString();
            string pkvalue = ht[pkValue].ToString();
            string[] arrPK = prinKeyList.Split(',');
            string[] arrPKvalue = pkvalue.Split(',');
            string tblcod = ht[table].ToString();
            string sysid = HttpContext.Current.Session["SYSTEM_ID"] + string.Empty;
            // With no SYSTEM_ID in session nothing is sent.
            if (string.IsNullOrEmpty(sysid))
            {
                return;
            }
            string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();

            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);

            // Sends every key column and value, the procedure list and a single handle type.
            // int.Parse needs SYSTEM_ID to be numeric.
            new FunctionTableRelationSend(arrPK, arrPKvalue, tblcod, Procedure, new EnumCommon.HandleTypes[] { handleType }, int.Parse(sysid), nodeId, string.Empty);
        }

        /// <summary>
        /// Same send as the three-argument overload, gated for SYSTEM_ID 1011. A Delete is sent
        /// only when the caller's gbruleflag is true. Any other handle type ignores the argument
        /// and uses a fresh CheckGBRule result. Every other system sends unconditionally.
        /// </summary>
        public void F(System.Collections.Hashtable ht, EnumCommon.HandleTypes handleType, string[] Procedure, bool gbruleflag)
        {
            string prinKeyList = ht[pk].ToString();
            string pkvalue = ht[pkValue].ToString();
            string[] arrPK = prinKeyList.Split(',');
            string[] arrPKvalue = pkvalue.Split(',');
            string tblcod = ht[table].ToString();
            string sysid = HttpContext.Current.Session["SYSTEM_ID"] + string.Empty;
            if (string.IsNullOrEmpty(sysid))
            {
                return;
            }
            // Trimmed here, while updatePicObbevik and Delete compare the untrimmed session value.
            if (sysid.Trim() == "1011")
            {
                if (handleType == EnumCommon.HandleTypes.Delete)
                {
                    if (gbruleflag)
                    {
                        string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();
                        AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
                        AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
                        new FunctionTableRelationSend(arrPK, arrPKvalue, tblcod, Procedure, new EnumCommon.HandleTypes[] { handleType }, int.Parse(sysid), nodeId, string.Empty);
                    }
                    // Returns whether or not it sent, so the unconditional send at the end is
                    // never reached for SYSTEM_ID 1011.
                    return;
                }
                else
                {
                    // Recomputed because, on Add and Edit, the key now refers to a row that exists
                    // after the write.
                    gbruleflag = CheckGBRule(arrPK, arrPKvalue, tblcod);
                    if (gbruleflag)
                    {
                        string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();
                        AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
                        AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
                        new FunctionTableRelationSend(arrPK, arrPKvalue, tblcod, Procedure, new EnumCommon.HandleTypes[] { handleType }, int.Parse(sysid), nodeId, string.Empty);
                    }
                    return;
                }
            }

            string node_Id = HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);

            new FunctionTableRelationSend(arrPK, arrPKvalue, tblcod, Procedure, new EnumCommon.HandleTypes[] { handleType }, int.Parse(sysid), node_Id, string.Empty);
        }

        /// <summary>
        /// 增加行
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        private string[] Add(Hashtable ht)
        {
            // Slot 0 carries the natural key and slot 1 the RecordID GUID; Save relies on this
            // two-slot shape.
            string[] arrPKValue = new string[2];
            //如果是自动生成主键，返回主键值
            arrPKValue[0] = string.Concat(ht[pkValue], string.Empty);

            // Without a table entry no INSERT is issued and the two-slot array is returned as it
            // stands.
            if (ht.ContainsKey(table))
            {
                string htKeys = string.Empty;
                string htValues = string.Empty;
                List<object> values = new List<object>();
                // Fallback ID value when no existing row supplies a maximum.
                string dpID = "1";//if use have no dp then default 1
                bool isstr = true;
                string where = string.Empty;
                DataTable dt = GetFields(ht[table].ToString());
                DataRow[] fields = new DataRow[0];
                foreach (string key in ht.Keys)
                {
                    // Control entries are never treated as columns.
                    if (key == pk || key == pkValue || key == table || key == formName)
                    {
                        continue;
                    }
                    isstr = true;
                    where = "FldCod='" + key.Replace("'", "''") + "'";
                    fields = dt.Select(where);
                    // Keys without a matching FldCod row are skipped, so the hashtable may carry
                    // extra entries without effect.
                    if (fields.Length == 0)
                    {
                        continue;
                    }
                    DataRow drField = fields[0];
                    //R代表Refrence指向别的表的FOREIGNKEY，这里类型是int
                    if (drField["FldTyp"].ToString().ToUpper() == "R" || drField["FldTyp"].ToString().ToUpper() == "D")
                    {
                        isstr = false;
                    }
                    if (drField["FldTyp"].ToString().ToUpper() == "C")
                    {
                        isstr = true;
                    }
                    if (drField["FldTyp"].ToString().ToUpper() == "G")
                    {
                        isstr = true;
                    }
                    if (ht[key].ToString() == string.Empty)
                    {
                        isstr = false;
                    }
                    string _tempKey = QuoteName(key);

                    // Guards against a column appearing twice. The bracketed form keeps "[A0]"
                    // from matching inside "[A01]", since the next character there is "1", not
                    // "]".
                    if (htKeys.IndexOf(_tempKey) == -1)//在列字符串里去查是否已经包含了这个字段
                    {
                        htKeys = htKeys + _tempKey + ",";

                        if (isstr)//如果类型是字符串，输入项的值按字符串传入
                        {
                            htValues += AddParameter(values, ht[key].ToString()) + ",";
                        }
                        else//如果类型是Int型，空值写入null,此类型字段为数据库中的外部关联FOREIGNKEY
                        {
                            htValues += (ht[key].ToString() == string.Empty ? "null" : AddParameter(values, ht[key].ToString())) + ",";
                        }
                    }
                }

                where = "FldCod='ID'";
                // Detects an automatic ID column, which is filled last from a MAX query.
                bool hasID = dt.Select(where).Length > 0;//是否有自动[ID]

                where = "FldCod='RecordID'";
                // Detects a RecordID column, which receives a new GUID.
                bool hasRecordID = dt.Select(where).Length > 0;//是否有自动[RecordID]

                where = "IsPrim=1 and FldCod<>'ID' and FldCod<>'RecordID'";
                // The first primary field that is neither ID nor RecordID names the natural key. A
                // supplied value becomes slot 0. If none is supplied and there is no ID or
                // RecordID, the column is added, and when its type is C a new GUID becomes both
                // its value and slot 0.
                fields = dt.Select(where);//非自动[ID]的主键数
                if (fields.Length > 0)
                {
                    DataRow drField = fields[0];
                    if (ht[drField["FldCod"].ToString()] != null)
                    {
                        arrPKValue[0] = ht[drField["FldCod"].ToString()].ToString();
                    }
                    else if (!hasID && !hasRecordID)
                    {
                        string _tempPK = QuoteName(drField["FldCod"].ToString());
                        if (htKeys.IndexOf(_tempPK) == -1)
                        {
                            htKeys += _tempPK + ",";
                            if (drField["FldTyp"].ToString() == "C")
                            {
                                arrPKValue[0] = System.Guid.NewGuid().ToString();
                                htValues = htValues + AddParameter(values, arrPKValue[0]) + ",";
                            }
                        }
                    }
                }

                // Slot 1 and the RecordID column get the same new GUID, which Save later joins
                // into PKValue.
                if (hasRecordID)
                {
                    htKeys += "[RecordID],";
                    arrPKValue[1] = System.Guid.NewGuid().ToString();
                    htValues = htValues + AddParameter(values, arrPKValue[1]) + ",";
                }
                //放到最后(如果有自动序号的话)
                if (hasID)
                {
                    htKeys += "[ID]";
                    where = "IsPrim=1";
                    string order = "FldCod ASC";
                    string PRMKEYnotAuto = dt.Select(where, order)[0]["FldCod"].ToString();

                    string sql2 = "select max([ID])+1 from " + QuoteName(ht[table].ToString()) + " where " + QuoteName(PRMKEYnotAuto) + "=@p0";
                    object dpObj = ExecuteSqlScalar(sql2, ht[PRMKEYnotAuto].ToString());
                    dpID = dpObj.ToString() == string.Empty ? "1" : dpObj.ToString();
                    // The computed number is written into the VALUES text directly rather than as
                    // a parameter.
                    htValues += dpID;
                }

                htKeys = htKeys.TrimEnd(',');
                htValues = htValues.TrimEnd(',');
                // An insert with no columns or values is refused with an exception.
                if (htKeys == string.Empty || htValues == string.Empty)
                {
                    throw new Exception("至少应该包含一个字段!");
                }
                // Example result: "INSERT INTO [B01] ([B00],[B0101],[RecordID]) VALUES
                // (@p0,@p1,@p2)" with the values list bound in the same order.
                string sql = "INSERT INTO {0} ({1}) VALUES ({2})";
                sql = string.Format(sql, QuoteName(ht[table].ToString()), htKeys, htValues);
                ExecuteSql(sql, values.ToArray());
            }

            return arrPKValue;
        }

        //更新行
        /// <summary>
        /// 更新行
        /// </summary>
        /// <param name="ht"></param>
        private void Update(Hashtable ht)
        {
            // All three control entries are required; otherwise the method returns without
            // updating.
            if (ht.ContainsKey(table) && ht.ContainsKey(pk) && ht.ContainsKey(pkValue))
            {
                DataTable dt = GetFields(ht[table].ToString());
                bool isstr = true;
                string where = "";
                string kvString = string.Empty;
                List<object> values = new List<object>();
                foreach (string key in ht.Keys)
                {
                    // B00 is also excluded here, so it is never part of the SET list.
                    if (key == pk || key == pkValue || key == table || key == formName || key == "B00")
                    {
                        continue;
                    }
                    isstr = true;
                    where = "FldCod='" + key.Replace("'", "''") + "'";
                    DataRow[] selField = dt.Select(where);
                    if (selField.Length == 0)
                    {
                        continue;
                    }
                    DataRow drField = selField[0];
                    //Refrence必须是int
                    if (drField["FldTyp"].ToString() == "R")
                    {
                        isstr = false;
                    }
                    if (ht[key].ToString() == string.Empty)
                    {
                        isstr = false;
                    }
                    if (drField["FldTyp"].ToString() == "C")
                    {
                        isstr = true;
                    }

                    // Primary key columns are left out of the SET list; they are only used in the
                    // WHERE clause.
                    if (drField["IsPrim"].ToString() == "1")//主键不能修改
                    {
                        continue;
                    }
                    if (isstr)
                    {
                        kvString = kvString + QuoteName(key) + "=" + AddParameter(values, ht[key].ToString()) + ",";
                    }
                    else
                    {
                        kvString = kvString + QuoteName(key) + "=" + (ht[key].ToString() == string.Empty ? "null" : AddParameter(values, ht[key].ToString())) + ",";
                    }
                }

                kvString = kvString.TrimEnd(',');
                string[] arrPrimaryKey = ht[pk].ToString().Split(',');
                string[] arrPrimaryKeyValue = ht[pkValue].ToString().Split(',');

                // Composite key: the loop runs over the values, pairing each with the column at
                // the same index, e.g. "[B00]=@p2 and [RecordID]=@p3". Numbering continues after
                // the SET parameters because the same list is used.
                if (arrPrimaryKey.Length > 1)
                {
                    where = string.Empty;
                    for (int i = 0; i < arrPrimaryKeyValue.Length; i++)
                    {
                        where += QuoteName(arrPrimaryKey[i]) + "=" + AddParameter(values, arrPrimaryKeyValue[i]);
                        if ((i + 1) < arrPrimaryKeyValue.Length)
                        {
                            where += " and ";
                        }
                    }
                }
                else
                {
                    where = QuoteName(ht[pk].ToString()) + "=" + AddParameter(values, ht[pkValue].ToString());
                }
                where = where.TrimEnd("and ".ToCharArray());

                // Throws when no updatable column remains, e.g. a hashtable holding only key
                // columns.
                if (kvString == string.Empty || where == string.Empty)
                {
                    throw new Exception("至少应该包含一个字段!");
                }
                // Example result: "UPDATE [A01] SET [A0101]=@p0 WHERE [A00]=@p1".
                string sql = "UPDATE {0} SET {1} WHERE {2}";
                sql = string.Format(sql, QuoteName(ht[table].ToString()), kvString, where);
                ExecuteSql(sql, values.ToArray());

                // Runs only after the UPDATE succeeds, so the follow-up work reads the values just
                // written.
                GbxxglUpdate(ht);
            }
        }

        /// <summary>
        /// 获取表名,PK,数据集
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private DataTable GetFields(string tableName)
        {
            // Returns every s_FieldsDefine row for the table; callers use the FldCod, FldTyp and
            // IsPrim columns.
            string sql = "select * from s_FieldsDefine where TblCod=@p0";
            DataTable dt = ExecuteSqlQuery(sql, tableName);
            return dt;
        }

        /// <summary>
        /// 获取表名,PK,数据集
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private string GetSp(string tableName)
        {
            string sqlCheck = "select SynName from s_Input_Template where url=@p0";
            // ExecuteScalar returns null when there is no row, and string.Concat turns that into
            // "", so a form with no registered procedure yields "".
            string procName = string.Concat(ExecuteSqlScalar(sqlCheck, tableName), string.Empty);
            return procName;
        }

        /// <summary>
        /// 执行后台存储过程
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="arr"></param>
        private void ExecuteSp(string tableName, string[] arr)
        {
            //检查存储过程是否存在，存在则执行
            string sqlCheck = "select SynName from s_Input_Template where url=@p0";
            // Same lookup as GetSp; an empty name skips execution.
            string procName = string.Concat(ExecuteSqlScalar(sqlCheck, tableName), "");
            if (procName != string.Empty)
            {
                // Only the first array entry longer than 25 characters is used, converted to a
                // Guid, as the single parameter. For example ["b4c0…full 36-char guid", null]
                // passes that Guid. If no entry qualifies, the array holds a null. A non-GUID
                // string over 25 characters makes the Guid constructor throw.
                object[] _vparam = new object[1];
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i] != null && arr[i].Length > 25 && _vparam[0] == null)
                    {
                        _vparam[0] = new Guid(arr[i]);
                    }
                }
                // Runs against DataSource.Conn on its own connection, outside the ExecuteSql
                // helpers.
                SqlHelper.ExecuteNonQuery(DataSource.Conn, procName, _vparam);
            }
        }
        /// <summary>
        /// 国标信息维护，流转到国保网
        /// </summary>
        /// <param name="ht"></param>
        private void GbxxglUpdate(System.Collections.Hashtable ht)
        {
            // NodeID and nodeId hold the same session value; the first throws if it is missing,
            // the second falls back to "".
            string NodeID = HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
            string sysid = HttpContext.Current.Session["SYSTEM_ID"] + "";
            string nodeId = HttpContext.Current.Session["NODE_ID"] + "";
            //流转机构基本信息
            if (ht[table].ToString().ToLower() == "b01")
            {
                //taget字段存储 勾选导引黄页[BJXB0115] /门户推荐[BJXB0114]
                if (ht.Contains("BJXB0115") || ht.Contains("BJXB0114"))
                {
                    // The B01 relation refresh runs only when at least one of BJXB0115 and
                    // BJXB0114 is non-empty, and it then needs a B00 entry.
                    if (string.Concat(ht["BJXB0115"], "") != "" || string.Concat(ht["BJXB0114"], "") != "")
                    {
                        string b00 = ht["B00"].ToString();
                        string dmcod = string.Concat(ht["BJXB0115"], "");
                        string dmcod2 = string.Concat(ht["BJXB0114"], "");
                        Hashtable ht_gb = null;
                        try
                        {
                            // A Filter4GB error leaves ht_gb null, which suppresses every send in
                            // this block while the local table changes still happen.
                            ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { b00 }, "B01");
                        }
                        catch
                        { }
                        string sql = string.Empty;
                        // Existing B01_JB01_R rows for this unit and node are deleted only when a
                        // new BJXB0115 value is given, so clearing the field leaves the old rows.
                        if (string.Concat(dmcod, "") != "")
                        {
                            sql = "delete from b01_JB01_R where b00=@p0 and nodeid=@p1 ";
                            ExecuteSql(sql, b00, nodeId);
                        }
                        EnumCommon.HandleTypes[] handleType_jb01_del = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete };
                        EnumCommon.HandleTypes[] handleType_jb01_edit = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                        EnumCommon.HandleTypes[] handleType_jb01_add = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add };
                        string[] arrPKValue = new string[] { b00 };
                        //国保相关的更新作为B01的根节点更新，过程是先删除对应关系表，然后修改更新B01之后，再增加对应关系表。
                        if (ht_gb != null)
                        {
                            new FunctionTableRelationSend(arrPKValue, "B01", null, handleType_jb01_edit, int.Parse(sysid), nodeId, null, "更新B01");
                            if (string.Concat(dmcod, "") != "")
                            {
                                new FunctionTableRelationSend(arrPKValue, "B01_JB01_R", null, handleType_jb01_del, int.Parse(sysid), nodeId, null, "更新B01后删除B01_JB01_R");
                            }
                            new FunctionTableRelationSend(arrPKValue, "B01_Node_R", null, handleType_jb01_edit, int.Parse(sysid), nodeId, null, "更新B01后更新B01_Node_R");
                        }
                        if (string.Concat(dmcod, "") != "")
                        {
                            try
                            {
                                // The insert and its send are inside a try, so a failure here is
                                // swallowed and the BJXB0114 handling still runs.
                                sql = "insert into B01_JB01_R (rid,b00,nodeid,dmcod) values (newid(),@p0,@p1,@p2) ";
                                ExecuteSql(sql, b00, nodeId, dmcod);
                                if (ht_gb != null)
                                {
                                    new FunctionTableRelationSend(arrPKValue, "B01_JB01_R", null, handleType_jb01_add, int.Parse(sysid), nodeId, null, "更新B01后增加B01_JB01_R");
                                }
                            }
                            catch
                            {

                            }
                        }




                        // Same delete, send and re-insert pattern for BJXB0114 into B01_JB02_R.
                        if (string.Concat(dmcod2, "") != "")
                        {
                            sql = "delete from B01_JB02_R where b00=@p0 and nodeid=@p1 ";
                            ExecuteSql(sql, b00, nodeId);
                        }
                        if (ht_gb != null && string.Concat(dmcod2, "") != "")
                        {
                            new FunctionTableRelationSend(arrPKValue, "B01_JB02_R", null, handleType_jb01_del, int.Parse(sysid), nodeId, null, "更新B01后删除B01_JB02_R");
                        }
                        if (string.Concat(dmcod2, "") != "")
                        {
                            try
                            {
                                sql = "insert into B01_JB02_R(rid,B00,nodeid,dmcod) values (newid(),@p0,@p1,@p2)";
                                ExecuteSql(sql, b00, nodeId, dmcod2);
                                if (ht_gb != null)
                                {
                                    new FunctionTableRelationSend(arrPKValue, "B01_JB02_R", null, handleType_jb01_add, int.Parse(sysid), nodeId, null, "更新B01后增加B01_JB02_R");
                                }
                            }
                            catch
                            {

                            }
                        }

                    }
                }

            }
            //同时修改国标（zb02）/地方（b01）推送给国家（zb02_hiber）
            if (ht[table].ToString().ToLower() == "b01")
            {
                // Runs for every B01 update whatever the two flags hold. The third key becomes
                // "b00=parent" when zb02_hiber has a level 0 or 1 row for this code, e.g. "X=Y";
                // otherwise it stays the bare B00.
                string burid = ht["B00"].ToString();
                DataTable dt_zb = ExecuteSqlQuery("select * from zb02_hiber where dmcod=@p0 and  (dmparentlev =0 or dmparentlev=1)", burid);
                string type_guid = burid;
                if (dt_zb.Rows.Count > 0)
                {
                    type_guid = type_guid + "=" + dt_zb.Rows[0]["dmparentcod"].ToString();
                }
                // The three keys pair by position with the comma-separated table list
                // "b01,zb02,zb02_hiber", each sent as an Edit.
                string[] pkValues = new string[] { burid, burid, type_guid };
                EnumCommon.HandleTypes[] Handles = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit, EnumCommon.HandleTypes.Edit, EnumCommon.HandleTypes.Edit };
                // Only SYSTEM_ID 1011 marks BJXB0199 and sends; other systems only run the lookup
                // above.
                if (sysid == "1011")
                {
                    string sql1 = "update b01 set BJXB0199='1' where b00=@p0";
                    ExecuteSql(sql1, ht["B00"].ToString());
                    try
                    {
                        Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { burid }, "B01");
                        if (ht_gb != null)
                        {
                            new FunctionTableRelationSend(pkValues, "b01,zb02,zb02_hiber", null, Handles, int.Parse(sysid), nodeId, null, "更新B01后同步b01,zb02,zb02_hiber");
                        }
                    }
                    catch
                    {

                    }
                }
            }

            //流转B09_BJ536_R
            if (ht[table].ToString().ToLower() == "b09" && ht.ContainsKey("BJXB0905"))
            {
                //先删除前面的数据，再重新插入
                try
                {
                    // Takes the record id from the third PKValue part; with any other part count
                    // it stays "".
                    string strtemp = ht[pkValue].ToString();
                    string[] strTemp = strtemp.Split(',');
                    string strb09id = "";
                    if (strTemp.Length == 3)
                    {
                        strb09id = strTemp[2].ToString();
                    }
                    List<object> values = new List<object>();
                    // One batch deletes the old rows and inserts the new ones under one shared
                    // parameter list. The id is bound wrapped in braces for the delete and bare
                    // for the inserts.
                    string strdelsql = "delete from B09_BJ536_R where recordid=" + AddParameter(values, "{" + strb09id + "}") + ";";
                    string recordParam = AddParameter(values, strb09id);
                    if (ht["BJXB0905"].ToString().Length > 0)
                    {
                        // One insert per non-blank code, e.g. "c1,,c2" gives two rows, c1 and c2.
                        string[] strBj236 = ht["BJXB0905"].ToString().Split(',');
                        for (int j = 0; j < strBj236.Length; j++)
                        {
                            if (strBj236[j].Trim() != "")
                            {
                                strdelsql = strdelsql + "insert into B09_BJ536_R values (" + AddParameter(values, Guid.NewGuid().ToString()) + "," + recordParam + "," + AddParameter(values, strBj236[j]) + ");";
                            }
                        }
                    }
                    ExecuteSql(strdelsql, values.ToArray());

                }

                catch { }
            }

            // The codes are read back from the A01 row rather than from ht, so they match what
            // Update just stored. The whole PKValue is used as A00, which assumes a single-part
            // key.
            if (ht[table].ToString().ToLower() == "a01")
            {
                //流转A01的时候同步兼职培训类型(BJXA0110)
                string a00 = ht[pkValue].ToString();
                string sql = "select BJXA0110 from A01 where A00=@p0 ";
                string dmcod = ExecuteSqlScalar(sql, a00).ToString();
                string[] arr = dmcod.Split(',');

                // Every A01_JB03_R row for this person and node is removed, then one row is
                // inserted per comma-separated code.
                sql = "delete from A01_JB03_R where A00=@p0 and nodeid=@p1";
                Hashtable ht_gb = null;
                try
                {
                    // Evaluated before the delete; if it fails, the local rows are still rewritten
                    // but nothing is sent.
                    ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { a00 }, "a01");
                }
                catch { }
                ExecuteSql(sql, a00, nodeId);
                EnumCommon.HandleTypes[] handleType_jb03_del = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete };
                EnumCommon.HandleTypes[] handleType_jb03_edit = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                EnumCommon.HandleTypes[] handleType_jb03_add = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add };
                string[] arrPKValue = new string[] { a00 };
                if (ht_gb != null)
                {
                    new FunctionTableRelationSend(arrPKValue, "A01", null, handleType_jb03_edit, int.Parse(sysid), nodeId, null, "更新A01");
                    new FunctionTableRelationSend(arrPKValue, "A01_JB03_R", null, handleType_jb03_del, int.Parse(sysid), nodeId, null, "更新A01后删除A01_JB03_R");
                    new FunctionTableRelationSend(arrPKValue, "A01_Node_R", null, handleType_jb03_edit, int.Parse(sysid), nodeId, null, "更新A01后更新A01_Node_R");
                }
                if (string.Concat(dmcod.Trim(), "") != "")
                {
                    foreach (string v in arr)
                    {
                        sql = "insert into A01_JB03_R (RID,A00,DmCod,NodeID) values(newid(),@p0,@p1,@p2)";
                        ExecuteSql(sql, a00, v, nodeId);
                        if (ht_gb != null)
                        {
                            new FunctionTableRelationSend(arrPKValue, "A01_JB03_R", null, handleType_jb03_add, int.Parse(sysid), nodeId, null, "更新A01后增加A01_JB03_R");
                        }
                    }
                }
            }

            #region 异地institution
            string institutionTableName = ht[table].ToString().ToLower();
            string sqlNodeConstant = "select Cvalue from s_node_constant_r where nodeconstantid='9128AF02-96E5-4DCE-866A-58EB4E5455B2' and nodeid='{0}' ";
            // Reads a per-node constant; the block below runs only when it is "1" and the table is
            // a01, a02 or b01.
            object nodeConstantValue = DataSource.ExecuteScalar(string.Format(sqlNodeConstant, nodeId));

            //执行门户归集相关数据存储过程(求职信息、录用信息、机构信息).
            //序号 	约束名称 	关系表 	And A00 	关系表字段 	允许UP信息流动类型
            //1 	约束求职信息 		是 	R03T03GX 	2（事后维护，且地方具备对应JB01单位才流动）
            //2 	约束机构信息 	B01_Node_R 	否 		0（地方维护才流动，国家不维护）
            //3 	约束录用信息 		是 	Y01T01GX 	2（事后维护，且地方具备对应JB01单位才流动）
            if (nodeConstantValue != null && nodeConstantValue.ToString() == "1"
                && (institutionTableName == "a02" || institutionTableName == "a01" || institutionTableName == "b01"))
            {
                EnumCommon.HandleTypes[] handleType_edit = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                if (institutionTableName == "a01")
                {
                    // For a01 the whole PKValue must parse as a Guid.
                    string a00ForA01 = ht[pkValue].ToString();

                    SqlParameter[] paramValues = new SqlParameter[] { new SqlParameter("@A00", new Guid(a00ForA01)), new SqlParameter("@NodeID", new Guid(nodeId)) };
                    SqlHelper.ExecuteNonQuery(DataSource.Conn, "gbxxgl_A01_Jb01_R", paramValues);

                    try
                    {
                        Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { a00ForA01 }, "a01");
                        if (ht_gb != null)
                        {
                            string[] pk = new string[] { a00ForA01 };
                            // The procedure call is sent as text with both ids quoted; passing
                            // them through Guid writes them in the standard 36-character form.
                            string[] procedures = new string[] { string.Concat("gbxxgl_A01_Jb01_R '", new Guid(a00ForA01), @"','", new Guid(nodeId), @"'") };
                            new FunctionTableRelationSend(pk, "a01", procedures, handleType_edit, int.Parse(sysid), NodeID, null, "更新A01后gbxxgl_A01_Jb01_R");
                        }
                    }
                    catch { }
                }
                else if (institutionTableName == "a02")
                {
                    // For a02 the first PKValue part is passed as @A00.
                    string b00ForA02 = ht[pkValue].ToString().Split(',')[0];

                    SqlParameter[] paramValues = new SqlParameter[] { new SqlParameter("@A00", new Guid(b00ForA02)), new SqlParameter("@NodeID", new Guid(nodeId)) };
                    SqlHelper.ExecuteNonQuery(DataSource.Conn, "gbxxgl_A01_Jb01_R", paramValues);

                    try
                    {
                        Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { b00ForA02 }, "a01");
                        if (ht_gb != null)
                        {
                            string[] pk = new string[] { b00ForA02 };
                            string[] procedures = new string[] { string.Concat("gbxxgl_A01_Jb01_R '", new Guid(b00ForA02), @"','", new Guid(nodeId), @"'") };
                            new FunctionTableRelationSend(pk, "a01", procedures, handleType_edit, int.Parse(sysid), NodeID, null, "更新A02后gbxxgl_A01_Jb01_R");
                        }
                    }
                    catch { }
                }
                else
                {
                    // For b01 the PKValue is matched against a02_function.a0201B, and the
                    // procedure runs once for each distinct A00 found, with a send per person when
                    // Filter4GB matches.
                    string a0201ForA01 = ht[pkValue].ToString();

                    string sqlA02 = "select distinct A00 from a02_function where a0201B=@p0";
                    DataTable dtA02 = ExecuteSqlQuery(sqlA02, a0201ForA01);
                    string a00ForA01 = "";
                    foreach (DataRow dr in dtA02.Rows)
                    {
                        a00ForA01 = dr["A00"].ToString();
                        SqlParameter[] paramValues = new SqlParameter[] { new SqlParameter("@A00", new Guid(a00ForA01)), new SqlParameter("@NodeID", new Guid(nodeId)) };
                        SqlHelper.ExecuteNonQuery(DataSource.Conn, "gbxxgl_A01_Jb01_R", paramValues);

                        try
                        {
                            Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { a00ForA01 }, "A01");
                            if (ht_gb != null)
                            {
                                string[] pk = new string[] { a00ForA01 };
                                string[] procedures = new string[] { string.Concat("gbxxgl_A01_Jb01_R '", new Guid(a00ForA01), @"','", new Guid(nodeId), @"'") };
                                new FunctionTableRelationSend(pk, "A01", procedures, handleType_edit, int.Parse(sysid), NodeID, null, "更新B01后gbxxgl_A01_Jb01_R");
                            }
                        }
                        catch { }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 国标信息维护，流转到国保网
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="arrPKValue"></param>
        private void GbxxglAdd(System.Collections.Hashtable ht, string[] arrPKValue)
        {
            // Called only after an insert, so relation rows are added without first deleting old
            // ones, unlike GbxxglUpdate.
            string NodeID = HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\";
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
            string sysid = HttpContext.Current.Session["SYSTEM_ID"] + "";
            //key：B01 ; 流转隶属关系和行业,政策类别
            //流转机构基本信息
            if (ht[table].ToString().ToLower() == "b01")
            {
                //taget字段存储 勾选导引黄页[BJXB0115] /门户推荐[BJXB0114]
                if (ht.Contains("BJXB0115") || ht.Contains("BJXB0114"))
                {
                    // Inserts B01_JB01_R and B01_JB02_R rows for whichever of BJXB0115 and
                    // BJXB0114 is non-empty, then sends an Add for each when Filter4GB matches the
                    // unit.
                    if (string.Concat(ht["BJXB0115"], "") != "" || string.Concat(ht["BJXB0114"], "") != "")
                    {
                        string b00 = ht["B00"].ToString();
                        string dmcod = string.Concat(ht["BJXB0115"], "");
                        string dmcod2 = string.Concat(ht["BJXB0114"], "");
                        string nodeId = string.Concat(HttpContext.Current.Session["NODE_ID"], "");
                        string sql = "";
                        if (string.Concat(dmcod, "") != "")
                        {
                            sql = "insert into B01_JB01_R (rid,b00,nodeid,dmcod) values (newid(),@p0,@p1,@p2) ";
                            ExecuteSql(sql, b00, nodeId, dmcod);
                        }
                        if (string.Concat(dmcod2, "") != "")
                        {
                            sql = "insert into B01_JB02_R(rid,B00,nodeid,dmcod) values (newid(),@p0,@p1,@p2)";
                            ExecuteSql(sql, b00, nodeId, dmcod2);
                        }
                        try
                        {
                            Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { b00 }, "B01");
                            if (ht_gb != null)
                            {
                                if (string.Concat(dmcod, "") != "")
                                {
                                    EnumCommon.HandleTypes[] handleType_jb01_add = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add };
                                    string[] arrB00 = new string[] { b00 };
                                    new FunctionTableRelationSend(arrB00, "B01_JB01_R", null, handleType_jb01_add, int.Parse(sysid), nodeId, null, "维护B01后B01_JB01_R");
                                }
                                if (string.Concat(dmcod2, "") != "")
                                {
                                    EnumCommon.HandleTypes[] handleType_jb01_add = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add };
                                    string[] arrB00 = new string[] { b00 };
                                    new FunctionTableRelationSend(arrB00, "B01_JB02_R", null, handleType_jb01_add, int.Parse(sysid), nodeId, null, "维护B01后B01_JB02_R");
                                }

                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }

            //线下维护某条单位后，自动添加到b01_node_r表中：
            #region B01添加完成后将数据插入到关联表b01_node_r

            if (ht[table].ToString().ToLower() == "b01")
            {
                // Every new B01 row gets a b01_node_r row for the current node with pk '1'. This
                // insert is not in a try, so a failure propagates to Save.
                string b00 = ht["B00"].ToString();
                string nodeId = string.Concat(HttpContext.Current.Session["NODE_ID"], "");
                string sql = "insert into b01_node_r(b00,nodeid,pk) values(@p0,@p1,'1')";
                ExecuteSql(sql, b00, nodeId);


                try
                {
                    Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { b00 }, "B01");
                    if (ht_gb != null)
                    {
                        EnumCommon.HandleTypes[] handleType_jb01_add = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add };
                        string[] arrB00 = new string[] { b00 };
                        new FunctionTableRelationSend(arrB00, "b01_node_r", null, handleType_jb01_add, int.Parse(sysid), nodeId, null, "维护B01后b01_node_r");
                    }
                }
                catch
                {

                }
            }
            #endregion
            //同时修改国标（zb02）/地方（b01）推送给国家（zb02_hiber）
            if (ht[table].ToString().ToLower() == "b01")
            {
                // Under SYSTEM_ID 1011 or 1024 the unit is marked with BJXB0199 '1' and, when
                // Filter4GB matches, sent as an Edit for b01 and an Add for zb02 and zb02_hiber.
                if (sysid == "1011" || sysid == "1024")
                {
                    string sql1 = "update b01 set BJXB0199='1' where b00=@p0";
                    ExecuteSql(sql1, ht["B00"].ToString());
                    try
                    {
                        Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { ht["B00"].ToString() }, "B01");
                        if (ht_gb != null)
                        {
                            // The handle order pairs with the key order in pkValues and the table
                            // order in the list string.
                            EnumCommon.HandleTypes[] Handles = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit, EnumCommon.HandleTypes.Add, EnumCommon.HandleTypes.Add };

                            DataTable dt_zb = ExecuteSqlQuery("select * from zb02_hiber where dmcod=@p0 and  (dmparentlev =0 or dmparentlev=1)", ht["B00"].ToString());

                            string type_guid = ht["B00"].ToString();
                            if (dt_zb.Rows.Count > 0)
                            {
                                type_guid = type_guid + "=" + dt_zb.Rows[0]["dmparentcod"].ToString();
                            }

                            string[] pkValues = new string[] { ht["B00"].ToString(), ht["B00"].ToString(), type_guid };
                            new FunctionTableRelationSend(pkValues, "b01,zb02,zb02_hiber", null, Handles, int.Parse(sysid), NodeID, null, "维护B01后b01,zb02,zb02_hiber");
                        }
                    }
                    catch
                    {

                    }
                }
            }

            //增加B09_BJ536_R
            if (ht[table].ToString().ToLower() == "b09" && ht.ContainsKey("BJXB0905"))
            {
                    try
                    {
                        string strtemp = ht[pkValue].ToString();
                        string[] strTemp = strtemp.Split(',');
                        string strb09id = "";
                        // After an insert PKValue has two parts, key and RecordID, so the record
                        // id is the second part here, not the third as in GbxxglUpdate.
                        if (strTemp.Length == 2)
                        {
                            strb09id = strTemp[1].ToString();
                        }
                        // No existing rows are deleted; one B09_BJ536_R row is inserted per
                        // non-blank code, all in one batch.
                        if (strb09id != "" && ht["BJXB0905"].ToString().Length > 0)
                        {
                            string dmcodebj236 = "";
                            List<object> values = new List<object>();
                            string recordParam = AddParameter(values, strb09id);
                            string[] strbj236 = ht["BJXB0905"].ToString().Split(',');
                            for (int j = 0; j < strbj236.Length; j++)
                            {
                                if (strbj236[j].Trim() != "")
                                {
                                    dmcodebj236 = dmcodebj236 + "insert into B09_BJ536_R values (" + AddParameter(values, Guid.NewGuid().ToString()) + "," + recordParam + "," + AddParameter(values, strbj236[j]) + ");";
                                }
                            }
                            ExecuteSql(dmcodebj236, values.ToArray());
                        }
                    }
                    catch { }
            }
            if (ht[table].ToString().ToLower() == "a02")
            {
                if (sysid == "1011" || sysid == "1024")
                {
                    string nodeId = string.Concat(HttpContext.Current.Session["NODE_ID"], "");
                    // The A02 follow-up runs only for one fixed node id, and only under SYSTEM_ID
                    // 1011 or 1024.
                    if (nodeId.ToString().ToLower() == "0a6bda5c-8305-4f5c-b41c-cb0b7157ef84")
                    {
                        // The first slot of the array returned by Add is passed as @A00 and must
                        // parse as a Guid.
                        string p_a00 = arrPKValue[0];
                        SqlParameter[] paramValues = new SqlParameter[] { new SqlParameter("@A00", new Guid(p_a00)), new SqlParameter("@NodeID", new Guid(nodeId)) };
                        SqlHelper.ExecuteNonQuery(DataSource.Conn, "gbxxgl_A01_Jb01_R", paramValues);

                        try
                        {
                            Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { p_a00 }, "A01");
                            if (ht_gb != null)
                            {
                                EnumCommon.HandleTypes[] handleType_edit = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                                string[] pk = new string[] { p_a00 };
                                string[] procedures = new string[] { string.Concat("gbxxgl_A01_Jb01_R '", new Guid(p_a00), @"','", new Guid(nodeId), @"'") };
                                new FunctionTableRelationSend(pk, "a01", procedures, handleType_edit, int.Parse(sysid), nodeId, null, "维护A02后procgbxxgl_A01_Jb01_R");
                            }
                        }
                        catch { }
                    }
                }
            }
            if (ht[table].ToString().ToLower() == "a01")
            {
                if (sysid == "1011" || sysid == "1024")
                {
                    // The SQL from UserRight.GetJB01Right is run to get a code; an empty result
                    // means no A01_JB01_R row in the non-fixed-node branch.
                    string sqlJb01 = UserRight.GetJB01Right();
                    string jb01 = Convert.ToString(DataSource.ExecuteScalar(sqlJb01));
                    string nodeId = string.Concat(HttpContext.Current.Session["NODE_ID"], "");
                    string p_a00 = arrPKValue[0];
                    string sql = "";
                    // One batch links the new person to the current node and marks bjxa0198 '1';
                    // @p0 is used twice.
                    sql = "insert into A01_Node_R (A00,NodeID,pk) values(@p0,@p1,'1') ; update a01 set bjxa0198='1' where a00=@p0 ;";
                    ExecuteSql(sql, p_a00, nodeId);
                    EnumCommon.HandleTypes[] handleType_jb03_add = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Add };
                    EnumCommon.HandleTypes[] handleType_jb03_edit = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Edit };
                    EnumCommon.HandleTypes[] handleType_jb03_del = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete };



                    string[] pk1 = new string[] { p_a00 };
                    try
                    {
                        Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { p_a00 }, "A01");
                        if (ht_gb != null)
                        {
                            new FunctionTableRelationSend(pk1, "A01_Node_R", null, handleType_jb03_add, int.Parse(sysid), nodeId, null, "维护A01后A01_Node_R");
                        }
                    }
                    catch { }
                    if (nodeId.ToString().ToLower() == "0a6bda5c-8305-4f5c-b41c-cb0b7157ef84")
                    {
                        // Copies one dmcod from the current role's bap_role_jb01_r rows into
                        // a01_jb01_r, and only if such a row exists. ROLE_ID must be in session or
                        // ToString throws.
                        sql = "if exists(select top 1 dmcod from bap_role_jb01_r where roleid=@p0 and nodeid=@p1) insert into a01_jb01_r(rid,a00,dmcod,nodeid) select top 1 newid(),@p2,dmcod,nodeid from bap_role_jb01_r where roleid=@p0 and nodeid=@p1 ";

                        ExecuteSql(sql, HttpContext.Current.Session["ROLE_ID"].ToString(), nodeId, p_a00);

                        SqlParameter[] paramValues = new SqlParameter[] { new SqlParameter("@A00", new Guid(p_a00)), new SqlParameter("@NodeID", new Guid(nodeId)) };

                        SqlHelper.ExecuteNonQuery(DataSource.Conn, "gbxxgl_A01_Jb01_R", paramValues);
                        try
                        {
                            Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { p_a00 }, "A01");
                            if (ht_gb != null)
                            {
                                string[] pk = new string[] { p_a00 };
                                string[] procedures = new string[] { string.Concat("gbxxgl_A01_Jb01_R '", new Guid(p_a00), @"','", new Guid(nodeId), @"'") };
                                new FunctionTableRelationSend(pk, "a01", procedures, handleType_jb03_edit, int.Parse(sysid), nodeId, null, "维护A01后procgbxxgl_A01_Jb01_R");
                            }
                        }
                        catch { }
                    }
                    else if (string.Concat(jb01, "") != "")
                    {
                        // Outside the fixed node, the code from GetJB01Right is linked directly
                        // when non-empty.
                        sql = "insert into A01_JB01_R (RID,A00,Dmcod,NodeID) values(newid(),@p0,@p1,@p2) ";
                        ExecuteSql(sql, p_a00, jb01, nodeId);
                        try
                        {
                            Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { p_a00 }, "A01");
                            if (ht_gb != null)
                            {
                                string[] pk = new string[] { p_a00 };
                                string[] procedures = new string[] { string.Concat("gbxxgl_A01_Jb01_R '", new Guid(p_a00), @"','", new Guid(nodeId), @"'") };
                                new FunctionTableRelationSend(pk, "a01", procedures, handleType_jb03_edit, int.Parse(sysid), nodeId, null, "维护A01后procgbxxgl_A01_Jb01_R");
                            }
                        }
                        catch { }
                    }
                    //流转A01的时候同步兼职培训类型(BJXA0110)
                    sql = "select BJXA0110 from A01 where A00=@p0 ";
                    // Same BJXA0110 resync as in GbxxglUpdate: read back, delete all A01_JB03_R
                    // rows for the person and node, reinsert one per code, and send each step when
                    // Filter4GB matches.
                    string dmcod = ExecuteSqlScalar(sql, p_a00).ToString();
                    string[] arr = dmcod.Split(',');
                    sql = "delete from A01_JB03_R where A00=@p0 and nodeid=@p1";
                    Hashtable ht_gb2 = null;
                    try
                    {
                        ht_gb2 = FunctionTableRelationSend.Filter4GB(new string[] { p_a00 }, "A01");
                    }
                    catch { }
                    ExecuteSql(sql, p_a00, nodeId);
                    if (ht_gb2 != null)
                    {
                        new FunctionTableRelationSend(pk1, "A01_JB03_R", null, handleType_jb03_del, int.Parse(sysid), nodeId, null, "维护A01后delA01_JB03_R");
                    }
                    if (string.Concat(dmcod.Trim(), "") != "")
                    {
                        foreach (string v in arr)
                        {
                            sql = "insert into A01_JB03_R (RID,A00,DmCod,NodeID) values(newid(),@p0,@p1,@p2)";
                            ExecuteSql(sql, p_a00, v, nodeId);
                            if (ht_gb2 != null)
                            {
                                new FunctionTableRelationSend(pk1, "A01_JB03_R", null, handleType_jb03_add, int.Parse(sysid), nodeId, null, "维护A01后addA01_JB03_R");
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 检查记录是否符合国保网流转规则
        /// </summary>
        /// <returns></returns>
        private bool CheckGBRule(string[] arrPK, string[] arrPKvalue, string tblcod)
        {
            // Picks the last key column whose trimmed name contains "00" after its first
            // character, e.g. ["A00","RecordID"] gives index 0. A name starting with "00" gives
            // IndexOf 0 and does not count.
            int pknum = -1;//国保网的主键的key
            for (int i = 0; i < arrPK.Length; i++)
            {
                if (arrPK[i].Trim().IndexOf("00") > 0)
                {
                    pknum = i;
                }
            }
            // True only when such a column exists and Filter4GB returns a table for its value. No
            // such column, a null result or any exception gives false.
            if (pknum != -1)
            {
                try
                {
                    // The static connection is set before Filter4GB is called; PKValue must have a
                    // part at the chosen index.
                    AppVariable.conn = new System.Data.SqlClient.SqlConnection(DataSource.Conn);
                    Hashtable ht_gb = FunctionTableRelationSend.Filter4GB(new string[] { arrPKvalue[pknum].ToString() }, tblcod);
                    if (ht_gb != null) return true;
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Bracket-quotes an identifier after trimming it, doubling any closing bracket, e.g. "a]b
        /// " becomes "[a]]b]". A comma list passed whole becomes one identifier, e.g.
        /// "[A00,RecordID]".
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Trim().Replace("]", "]]") + "]";
        }

        private static string AddParameter(List<object> values, object value)
        {
            values.Add(value);
            return "@p" + (values.Count - 1);
        }

        private static SqlCommand BuildCommand(SqlConnection conn, string sql, object[] values)
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// Opens and disposes a new connection per call. Statements from separate calls are not
        /// grouped in one transaction here, so each commits on its own.
        /// </summary>
        private static void ExecuteSql(string sql, params object[] values)
        {
            using (SqlConnection conn = new SqlConnection(DataSource.Conn))
            using (SqlCommand cmd = BuildCommand(conn, sql, values))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when there are no rows, or DBNull when
        /// that value is NULL.
        /// </summary>
        private static object ExecuteSqlScalar(string sql, params object[] values)
        {
            using (SqlConnection conn = new SqlConnection(DataSource.Conn))
            using (SqlCommand cmd = BuildCommand(conn, sql, values))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The adapter opens and closes the connection itself while filling a new DataTable, which
        /// stays usable after disposal.
        /// </summary>
        private static DataTable ExecuteSqlQuery(string sql, params object[] values)
        {
            using (SqlConnection conn = new SqlConnection(DataSource.Conn))
            using (SqlCommand cmd = BuildCommand(conn, sql, values))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

    }
}
