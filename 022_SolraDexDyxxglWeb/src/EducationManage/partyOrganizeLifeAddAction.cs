/*
 * Saves an organization-life record and its attendee rows from two encoded request strings. urlorg
 * is written to BJJD12 first. Then the earlier BJJC07 rows linked to that record are deleted,
 * urlperson is written to BJJC07, and the new BJJC07 rows are stamped with the BJJD12 RecordID.
 * Each string holds records separated by ':', and each record holds name=value pairs separated by
 * ','. A record without a recordid is inserted under a fresh GUID, otherwise it is updated, and a
 * SYN procedure named after the table runs after every record.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data.InfoMationAction;
using SolraDex.Dyxxgl.Data;
using log4net;
using System.Text;
using System.Collections.Generic;
namespace SolraDex.Dyxxgl.Web.EducationManage
{
    /// <summary>
    /// 保存组织生活
    /// </summary>
    class partyOrganizeLifeAddAction : SolraDex.ezWeb.Controller.Action
    {

        private ILog log = LogManager.GetLogger(typeof(partyOrganizeLifeAddAction));
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            bool result = false;
            string recordIDs_BJJD12 = "";
            string recordIDs_BJJC07 = "";
            // Both parameters must be present; otherwise the request forwards to "false" without
            // touching the database.
            if (request["urlorg"] != null && request["urlperson"] != null)
            {
                try
                {
                    // The column check makes this a one-time schema change. Later requests find
                    // BJJD12RecId and skip the ALTER.
                    DataSource.ExecuteNonQuery(" IF NOT EXISTS ( SELECT *  FROM dbo.syscolumns  WHERE  id IN ( OBJECT_ID(N'BJJC07') )  AND name IN ( 'BJJD12RecId' ) )  BEGIN ALTER TABLE  BJJC07 ADD BJJD12RecId  UNIQUEIDENTIFIER NULL; END; ");

                    // recordIDs_BJJD12 receives the comma-joined ids of every saved urlorg record.
                    // More than one record makes it longer than 36 characters, and the link step
                    // then returns false.
                    result = SaveAddNewInformation(request["urlorg"].ToString(), "BJJD12", ref recordIDs_BJJD12);
                    if (!result) return mapping.FindForward("false");


                    // Removing the rows previously linked to this record makes a re-save replace
                    // the attendee list. For a new record, nothing matches.
                    DataSource.ExecuteNonQuery(string.Format("DELETE FROM BJJC07 WHERE BJJD12RecId='{0}'", SqlValue(recordIDs_BJJD12)));

                    result = SaveAddNewInformation(request["urlperson"].ToString(), "BJJC07", ref recordIDs_BJJC07);
                    if (!result)
                    {
                        return mapping.FindForward("false");
                    }

                    // The link step's result is not checked, so success is forwarded either way.
                    result = SaveOrganLife_Person_R(recordIDs_BJJD12, recordIDs_BJJC07);

                    return mapping.FindForward("success");
                }
                catch (Exception ex)
                {
                    // The statements are not wrapped in a transaction, so rows written before the
                    // exception stay in place.
                    log.Error(ex.StackTrace);
                    form.Ctx.Put("errInfo", ex.Message);
                    return mapping.FindForward("false");
                }
            }
            else
            {
                return mapping.FindForward("false");
            }
        }

        /// <summary>
        /// 保存人员与组织生活的关联表
        /// </summary>
        /// <param name="recordIDs_BJJD12">必须是在BJJD12的RecordID</param>
        /// <param name="recordIDs_BJJC07">必须是在BJJC07的RecordID</param>
        /// <returns></returns>
        private bool SaveOrganLife_Person_R(string recordIDs_BJJD12, string recordIDs_BJJC07)
        {
            // Requires exactly one 36-character BJJD12 id and a non-empty list of BJJC07 ids;
            // anything else returns false.
            try
            {
                if (!string.IsNullOrEmpty(recordIDs_BJJD12) && !string.IsNullOrEmpty(recordIDs_BJJC07)
                    && recordIDs_BJJD12.Length == 36)
                {
                    //跟据,分隔
                    string[] personsID = recordIDs_BJJC07.Split(',');
                    StringBuilder sbAdd = new StringBuilder();
                    for (int i = 0; i < personsID.Length; i++)
                    {
                        string personID = personsID[i];
                        // Ids of any other length are skipped, but they still count in the
                        // comparison below.
                        if (personID.Length == 36)
                        {
                            // The UPDATE statements are appended with no separator and sent as one
                            // batch, which T-SQL accepts.
                            sbAdd.Append(string.Format("UPDATE dbo.BJJC07 SET BJJD12RecId = '{0}' WHERE RecordID ='{1}'", SqlValue(recordIDs_BJJD12), SqlValue(personID)));
                        }
                    }
                    if (!string.IsNullOrEmpty(sbAdd.ToString()))
                    {
                        DataSource.ExecuteNonQuery(sbAdd.ToString());
                    }
                    // The linked-row count must equal the number of comma entries. For "g1,g2"
                    // with both updated, 2 equals 2 and the method goes on to return true.
                    int count = (int)DataSource.ExecuteScalar("select count(1) from BJJC07 where BJJD12RecId = '" + SqlValue(recordIDs_BJJD12) + "'");
                    if (count != recordIDs_BJJC07.Split(',').Length)
                    {
                        return false;
                    }                    
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // An exception is logged and then falls through to return true.
                string m = e.Message;
                log.Error(e.StackTrace);
            }
            return true;
        }
        /// <summary>
        /// 批量Ajax处理
        /// </summary>
        /// <returns></returns>
        public bool SaveAddNewInformation(string strInfomation, string tableId, ref string recordIDs)
        {
            // result is never set to false. Failures reach the caller only as exceptions, such as
            // a malformed pair or a failed statement.
            bool result = true;
            if (strInfomation != "")
            {
                // Empty segments are skipped, so a leading, trailing or doubled ':' does no harm.
                // Values cannot contain ':' or ',' because both are separators.
                string[] strinfor = strInfomation.Split(':');
                for (int i = 0; i < strinfor.Length; i++)
                {
                    if (strinfor[i] != "")
                    {
                        Dictionary<string, string> KV = new Dictionary<string, string>();
                        string[] strcoltion = strinfor[i].Split(',');

                        string ackID = "";
                        string message = "";
                        string primaryKeyValue = "";
                        string primaryKey = "";
                        for (int j = 0; j < strcoltion.Length; j++)
                        {
                            // Keys are lowercased. A pair without '=' makes Split('=')[1] throw, a
                            // value containing '=' is cut at the first '=', and a repeated key
                            // makes Dictionary.Add throw.
                            string key = strcoltion[j].ToString().Split('=')[0].ToLower();
                            string value = strcoltion[j].ToString().Split('=')[1];
                            if (key == "recordid")
                            {
                                ackID = value;
                                KV.Add(key, value);
                            }
                            else if (key == "a00" || key == "b00" || key == "d00")
                            {
                                // The last a00, b00 or d00 pair in the record decides the value
                                // passed to the sync procedure.
                                primaryKey = key;
                                primaryKeyValue = value;
                                KV.Add(key, value);
                            }
                            else
                            {
                                KV.Add(key, value);
                            }
                        }

                        // ackID is empty both when recordid is absent and when it is given empty,
                        // and either case means an insert.
                        if (ackID == "")
                        {
                            // A new record has id forced to "9999" and gets a recordid entry, so
                            // Add finds its key field and puts the generated GUID there.
                            ChangeKeyValue(KV, "id", "9999");
                            ChangeKeyValue(KV, "recordid", "");
                            message = Add(tableId, "recordid", KV);
                        }
                        else
                        {
                            message = Update(tableId, "recordid", KV);
                        }
                        // 同步信息
                        ExecProc(tableId, primaryKeyValue);


                        // Ids accumulate comma-joined in record order: "" becomes "g1", then
                        // "g1,g2". The caller must pass an empty string in.
                        recordIDs += (recordIDs == "" ? "" : ",") + message;

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <returns></returns>
        public string Add(string table, string pkField, Dictionary<string, string> pFormKeyAndValue)
        {
            // Each column name is bracketed. Each value is quote-escaped and wrapped in
            // NULLIF(...,''), so empty strings are stored as NULL. The key field's value is always
            // replaced by a new GUID.
            string cmdText = "insert into {0} ({1}) values ({2}) ";

            string colArr = "";
            string valArr = "";
            string uniqueIDENTIFIER = System.Guid.NewGuid().ToString();
            foreach (string key in pFormKeyAndValue.Keys)
            {
                colArr = colArr + SqlName(key) + ",";

                string value = pFormKeyAndValue[key];


                if (key == pkField)
                {
                    value = uniqueIDENTIFIER;
                }

                valArr += string.Format("NULLIF('{0}',''),", SqlValue(value));
            }

            // Removes the trailing comma left by the loop.
            colArr = TrimEnd(colArr, 1);
            valArr = TrimEnd(valArr, 1);

            cmdText = string.Format(cmdText, table, colArr, valArr);
            // An empty dictionary skips the insert but still returns the generated GUID.
            if (colArr != "")
            {
                DataSource.ExecuteNonQuery(cmdText);
            }

            return uniqueIDENTIFIER;
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public string Update(string table, string pkField, Dictionary<string, string> pFormKeyAndValue)
        {
            // Every pair, the record id included, is written as
            // NULLIF(CONVERT(NVARCHAR(MAX),value),''), so empty values become NULL. The row is
            // matched on the key field's given value.
            string cmdText = "update {0} set {1} where {2}='{3}' ";

            string colvalArr = "";
            foreach (string key in pFormKeyAndValue.Keys)
            {
                colvalArr += string.Format("{0}=NULLIF(CONVERT(NVARCHAR(MAX),'{1}'),''),", SqlName(key), SqlValue(pFormKeyAndValue[key]));
            }

            colvalArr = TrimEnd(colvalArr, 1);

            cmdText = string.Format(cmdText, table, colvalArr, pkField, SqlValue(pFormKeyAndValue[pkField]));
            if (colvalArr != "")
            {
                DataSource.ExecuteNonQuery(cmdText);

            }

            //返回主键值
            if (pFormKeyAndValue.ContainsKey(pkField))
            {
                // Returns the caller's own record id, so updated rows keep their existing id in
                // the accumulated list.
                return pFormKeyAndValue[pkField];
            }
            else return "";

        }
        /// <summary>
        /// 同步
        /// </summary>
        public void ExecProc(string table, string value)
        {
            // The procedure name is SYN followed by the table name, so BJJD12 runs EXEC SYNBJJD12
            // with the key value. The value is "" when the record had no a00, b00 or d00 pair.
            string syncCmdText = "EXEC SYN{0} '{1}'";
            syncCmdText = string.Format(syncCmdText, table, SqlValue(value));
            DataSource.ExecuteNonQuery(syncCmdText);
        }
        /// <summary>
        /// 修改或添加键值对：主键
        /// </summary>
        /// <param name="keyValue"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void ChangeKeyValue(Dictionary<string, string> keyValue, string key, string value)
        {
            // Overwrites an existing key or adds a missing one, so it never throws on a duplicate.
            if (keyValue.ContainsKey(key))
            {
                keyValue[key] = value;
            }
            else
            {
                keyValue.Add(key, value);
            }
        }

        public string TrimEnd(string str, int endLength)
        {
            // Returns "" when the string is no longer than endLength. With endLength 1, "a,b,"
            // becomes "a,b" and "," becomes "".
            if (str.Length <= endLength || str == "")
            {
                return "";
            }
            else
            {
                return str.Substring(0, (str.Length - endLength));
            }
        }

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal. A null stays null, and
            // string.Format then renders it as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 转义SQL列名
        /// </summary>
        private static string SqlName(string name)
        {
            // Brackets the name and doubles any ']' so it cannot close the bracket early.
            return "[" + name.Replace("]", "]]") + "]";
        }

    }
}
