using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.DXA.Adapter.JalviRex;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Log;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;


namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// Holds no instance state; the only shared state it touches is the session and Person's static
    /// log fields.
    /// </summary>
    public class UpdateA01Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }
            // "noheader" is only passed through to the view; "gather" only sets a char '1' flag in
            // the context.
            string noheader = request["noheader"] ?? "";
            string gather = request["gather"] ?? "";

            if (gather != "")
            {
                form.Ctx.Put("gather", '1');
            }

            // The payload is taken from the request first, then from the form context, so a
            // forward from another action can supply it.
            String AllInfo = request["allinfo"] ?? "";
            if (AllInfo == "")
            {
                AllInfo = form.Ctx.Get("allinfo") + "";
            }
            if (AllInfo != "")
            {
                // Maps the listed characters to the middle dot '·' before parsing, so both forms
                // are stored the same way.
                AllInfo = AllInfo.Replace("�", "·").Replace("•", "·");
                // Drops the first character, so the payload must start with one character before
                // its first pair.
                AllInfo = AllInfo.Substring(1, AllInfo.Length - 1);
                string[] objectInfos = AllInfo.Split('&');
                // The same error forward is used for an empty payload and for one that splits into
                // exactly 1000 pieces.
                if (objectInfos.Length != 1000)
                {
                    string personid = "";
                    string nodeid = "";
                    string organid = "";
                    string organname = "";
                    string stra01values = "";
                    string stra37values = "";
                    string stra39values = "";
                    string strC02Values = "";
                    string strbjja99values = "";
                    string strbjja98values = "";
                    // "P1" unless a non-empty strbjja98values arrives, which makes it "P4". It is
                    // passed to AddA01s as its flag and shown as "pclass".
                    string ETypeInSystem = "P1";
                    string strsuperxuelivalues = "";
                    string strsuperxueweivalues = "";
                    string strsuperzhichengvalues = "";
                    string strBJJC09Values = "";
                    // true means a new record was added and false an existing one was updated;
                    // every path that reaches the logging sets it.
                    bool flag;
                    
                    // Keys are compared case-sensitively, and when a key repeats the last value
                    // wins. A piece with no '=' is ignored unless it equals a key name, in which
                    // case reading index 1 throws.
                    for (int index = 0; index < objectInfos.Length; index++)
                    {
                        String[] strfieldAndValue = objectInfos[index].Split('=');
                        personid = GetStrfieldAndValue(personid, strfieldAndValue, "personid");
                        nodeid = GetStrfieldAndValue(nodeid, strfieldAndValue, "nodeid");
                        organid = GetStrfieldAndValue(organid, strfieldAndValue, "organid");
                        organname = GetStrfieldAndValue(organname, strfieldAndValue, "organname");
                        stra01values = GetStrfieldAndValue(stra01values, strfieldAndValue, "stra01values");
                        stra37values = GetStrfieldAndValue(stra37values, strfieldAndValue, "stra37values");
                        stra39values = GetStrfieldAndValue(stra39values, strfieldAndValue, "stra39values");
                        strC02Values = GetStrfieldAndValue(strC02Values, strfieldAndValue, "strc02values");
                        strbjja99values = GetStrfieldAndValue(strbjja99values, strfieldAndValue, "strbjja99values");
                        strsuperxuelivalues = GetStrfieldAndValue(strsuperxuelivalues, strfieldAndValue, "strsuperxuelivalues");
                        strsuperxueweivalues = GetStrfieldAndValue(strsuperxueweivalues, strfieldAndValue, "strsuperxueweivalues");
                        strsuperzhichengvalues = GetStrfieldAndValue(strsuperzhichengvalues, strfieldAndValue, "strsuperzhichengvalues");
                        strBJJC09Values = GetStrfieldAndValue(strBJJC09Values, strfieldAndValue, "strBJJC09Values");
                        if (strfieldAndValue[0] == "strbjja98values")
                        {
                            strbjja98values = strfieldAndValue[1];
                            if (strbjja98values != "")
                            {
                                ETypeInSystem = "P4";
                            }
                        }
                    }
                    // cmd carries both the connection and the transaction, so every statement the
                    // Add/Update helpers run through it commits or rolls back together.
                    SqlConnection conn = DataSource.Connection();
                    SqlCommand cmd = new SqlCommand();
                    SqlTransaction trans = conn.BeginTransaction();
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                    // Lets the outer catch tell failures after the commit apart from those before
                    // it.
                    bool committed = false;
                    try
                    {
                        // An empty personid always means an add under a new GUID.
                        if (personid == "")
                        {
                            personid = System.Guid.NewGuid().ToString();
                            AddA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strbjja98values, strC02Values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, strBJJC09Values, nodeid, organid, ETypeInSystem, cmd);
                            flag = true;
                        }
                        else
                        {
                            //先判断数据库中是否已经存在此条记录如果不存在了则作为一条新记录插入
                            try
                            {
                                // This lookup runs through DataSource.ExecuteQuery without cmd, so
                                // it is not part of the transaction.
                                string lookupSql = "select A00 from A01 where A00='" + SqlText(personid) + "'";
                                DataTable dt = DataSource.ExecuteQuery(lookupSql);
                                if (dt.Rows.Count > 0)//修改操作
                                {
                                    UpdateA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strbjja98values, strC02Values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, strBJJC09Values, nodeid, organid, cmd);
                                    flag = false;
                                }
                                else//增加操作
                                {
                                    // The add path uses a fresh GUID, not the id that was sent,
                                    // and the view receives that new id.
                                    personid = System.Guid.NewGuid().ToString();
                                    AddA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strbjja98values, strC02Values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, strBJJC09Values, nodeid, organid, ETypeInSystem, cmd);
                                    flag = true;
                                }
                            }
                            catch (Exception erro)
                            {
                                // Rolls back and closes before the error forward, so nothing
                                // written through cmd stays.
                                form.Ctx.Put("errInfo", erro.Message.ToString());
                                if (trans.Connection != null)
                                {
                                    trans.Rollback();
                                }
                                conn.Close();
                                return mapping.FindForward("error");
                            }
                        }
                        // These values are put before the commit, so the error path may also see
                        // them.
                        form.Ctx.Put("personid", personid);
                        form.Ctx.Put("organid", organid);
                        form.Ctx.Put("organname", organname);
                        form.Ctx.Put("pclass", ETypeInSystem);
                        form.Ctx.Put("noheader", noheader);

                        // Once Commit succeeds, the transaction's Connection is null, so the
                        // rollback in the outer catch is skipped for later failures.
                        trans.Commit();
                        committed = true;
                        conn.Close();
                        // whether the member's A01 row is stored (an add with no A01 value given writes none)
                        form.Ctx.Put("stored", Person.IsExistData("A01", personid));

                        //判断有无体育会系统前修改体育会单表的信息
                        if (DataSource.ExecuteQuery("select * from master.dbo.sysdatabases where name='fssm'").Rows.Count == 1)
                        {
                            // Reads the committed values back by id. If an add wrote no A01 row,
                            // Rows[0] throws, and the outer catch forwards to "success" because
                            // the data is already committed.
                            DataTable sdt = DataSource.ExecuteQuery("select a0101,a0104,a0107 from a01 where a00='" + SqlText(personid) + "'");
                            // Appending "" turns a null or DBNull scalar into an empty string.
                            string mobileID = DataSource.ExecuteScalar("select a3707c from a37 where a3799=1 and a00='" + SqlText(personid) + "'") + "";
                            string partyMana = DataSource.ExecuteScalar("select bjxa0111 from a01 where a00='" + SqlText(personid) + "'") + "";
                            string indexInParty = DataSource.ExecuteScalar("select a0102 from a01 where a00='" + SqlText(personid) + "'") + "";
                            string sql = string.Empty;
                            // An existing SMA01 row gets the A01 fields and mobileid; note that
                            // {3} is a00 and {4} is a0102 in this format string.
                            if (DataSource.ExecuteQuery("select a00 from fssm.dbo.SMA01 where a00='" + SqlText(personid) + "'").Rows.Count > 0)
                            {
                                sql = string.Format("update fssm.dbo.SMA01 set a0101='{0}',a0104='{1}',a0107='{2}' ,a0102='{4}' where a00='{3}'", SqlText(sdt.Rows[0]["a0101"]), SqlText(sdt.Rows[0]["a0104"]), SqlText(sdt.Rows[0]["a0107"]), SqlText(personid), SqlText(indexInParty));

                                sql += " ; update fssm.dbo.SMA01 set mobileid='" + SqlText(mobileID) + "' where a00='" + SqlText(personid) + "';";
                            }
                            else
                            {
                                // A new SMA01 row is inserted only when organid is neither empty
                                // nor the text "null"; otherwise sql stays empty and nothing is
                                // written.
                                if ((organid + "") != "" && (organid + "") != "null")//党支部非空时
                                {
                                // Placeholder {7} fills a0102 and {5} fills BJXA0112; the argument
                                // order does not follow the column order.
                                sql = string.Format("insert into fssm.dbo.SMA01(a00,a0101,a0102,a0104,a0107,mobileID,SMA0105,Pindex,BJXA0112,BJXA0111) VALUES('{0}','{1}','{7}','{2}','{3}','{4}','1','1','{5}','{6}')", SqlText(personid), SqlText(sdt.Rows[0]["a0101"]), SqlText(sdt.Rows[0]["a0104"]), SqlText(sdt.Rows[0]["a0107"]), SqlText(mobileID), SqlText(organid), SqlText(partyMana), SqlText(indexInParty));
                                // partymana comes from the database function
                                // dbo.D01_D0104_FullName applied to organid.
                                sql += " ; update fssm.dbo.SMA01 set partymana=(select dbo.D01_D0104_FullName('" + SqlText(organid) + "')) where a00='" + SqlText(personid) + "';";
                                }
                            }
                            if (sql != string.Empty)
                            {
                                DataSource.ExecuteNonQuery(sql);
                            }
                         }
                        // Runs after the commit, so an exception here forwards to "error" while
                        // the saved data remains.
                        try
                        {
                            EnumCommon.HandleTypes handleType;
                            if (flag)
                            {
                                handleType = EnumCommon.HandleTypes.Add;
                            }
                            else
                            {
                                handleType = EnumCommon.HandleTypes.Update;
                            }
                            // The first argument lists the tables involved; the call gets the
                            // member id, the add/update type and the node id.
                            DataSource.obbevikOperation("a01,a37,a39,bjja99,bjja98,a06,a01_node_r", personid, handleType, nodeid, "", true);
                        }
                        catch (Exception erro)
                        {
                            form.Ctx.Put("errInfo", erro.Message.ToString());
                            
                            return mapping.FindForward("error");
                        }
                        ezWeb.Log.DataOpType opType;
                        // On an add there are no previous values, so the old-value strings are
                        // cleared first and the log entries show no old data.
                        if (flag)
                        {
                            opType = DataOpType.Add;
                            SolraDex.Dyxxgl.Data.Person.Person.strLogOldA01 = "";
                            SolraDex.Dyxxgl.Data.Person.Person.strLogOldA37 = "";
                            SolraDex.Dyxxgl.Data.Person.Person.strLogOldA39 = "";
                            SolraDex.Dyxxgl.Data.Person.Person.strLogOldBJJA99 = "";
                            SolraDex.Dyxxgl.Data.Person.Person.strLogOldBJJA98 = "";
                            SolraDex.Dyxxgl.Data.Person.Person.strLogOldA06 = "";
                        }
                        else
                            opType = DataOpType.Update;
                        // Each table is logged only when its new-value string contains a ",word;"
                        // fragment. Both strings of a logged table are then reset so the next
                        // request starts empty; strings for unlogged tables are left unchanged.
                        IevLog logger = LogManage.getLogger(typeof(UpdateA01Action));
                        Regex r = new Regex(",\\w+;");
                        if (r.IsMatch(Person.strLogNewA01)&&Person.strLogNewA01!="")
                        {
                            logger.DataModify(Person.strLogNewA01, Person.strLogOldA01, "A01", opType, personid);
                            Person.strLogNewA01 = "";
                            Person.strLogOldA01 = "";
                        }
                        if (r.IsMatch(Person.strLogNewA37)&&Person.strLogNewA37!="")
                        {
                            logger.DataModify(Person.strLogNewA37, Person.strLogOldA37, "A37", opType, personid);
                            Person.strLogNewA37 = "";
                            Person.strLogOldA37 = "";
                        }
                        if (r.IsMatch(Person.strLogNewA39)&&Person.strLogNewA39!="")
                        {
                            logger.DataModify(Person.strLogNewA39, Person.strLogOldA39, "A39", opType, personid);
                            Person.strLogNewA39 = "";
                            Person.strLogOldA39 = "";
                        }
                        if (r.IsMatch(Person.strLogNewBJJA99)&&Person.strLogNewBJJA99!="")
                        {
                            logger.DataModify(Person.strLogNewBJJA99, Person.strLogOldBJJA99, "BJJA99", opType, personid);
                            Person.strLogNewBJJA99 = "";
                            Person.strLogOldBJJA99 = "";
                        }
                        if (r.IsMatch(Person.strLogNewBJJA98)&&Person.strLogNewBJJA98!="")
                        {
                            logger.DataModify(Person.strLogNewBJJA98, Person.strLogOldBJJA98, "BJJA98", opType, personid);
                            Person.strLogNewBJJA98 = "";
                            Person.strLogOldBJJA98 = "";
                        }
                        if (r.IsMatch(Person.strLogNewA06)&&Person.strLogNewA06!="")
                        {
                            logger.DataModify(Person.strLogNewA06, Person.strLogOldA06, "A06", opType, personid);
                            Person.strLogNewA06 = "";
                            Person.strLogOldA06 = "";
                        }
                        return mapping.FindForward("success");
                    }
                    catch (Exception erro)
                    {
                        // Records the message in every case, but forwards to "success" when the
                        // commit has already happened.
                        form.Ctx.Put("errInfo", erro.Message.ToString());
                        if (trans.Connection != null)
                        {
                            trans.Rollback();
                        }
                        conn.Close();
                        return mapping.FindForward(committed ? "success" : "error");
                    }
                }
                else
                {
                    form.Ctx.Put("errInfo", "参数获取失败");
                    return mapping.FindForward("error");
                }
            }
            else
            {
                form.Ctx.Put("errInfo", "参数获取失败");
                return mapping.FindForward("error");
            }
        }

        /// <summary>
        /// Makes a value safe to place inside a single-quoted SQL literal by doubling its quotes;
        /// null becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return (value + "").Replace("'", "''");
        }

        /// <summary>
        /// Returns the pair's value when its key matches and otherwise keeps the current value, so
        /// the caller can test every key against every pair.
        /// </summary>
        private static string GetStrfieldAndValue(string value, string[] strfieldAndValue,string key)
        {
            if (strfieldAndValue[0] == key)
            {
                value = strfieldAndValue[1];
            }
            return value;
        }

        /// <summary>
        /// Builds one SQL batch and runs it through cmd. It deletes any A01 row with this id,
        /// appends the statements returned by Person's Add* builders, links the person to nodeid in
        /// A01_Node_R, and runs SynA01. When stra01values is empty only the delete (and the P4
        /// procedure) runs, so no A01 row is stored.
        /// </summary>
        public void AddA01s(string personid, string stra01values, string stra37values, string stra39values, string strbjja99values, string strbjja98values, string strC02Values, string strsuperxuelivalues, string strsuperxueweivalues, string strsuperzhichengvalues, string strBJJC09Values, string nodeid, string organid, string flag, SqlCommand cmd)
        {
            string strSql;
            // Execute always passes a freshly generated GUID here.
            strSql = "delete from A01 where A00='" + personid + "';\n";
            if (stra01values != "")
            {
                strSql = strSql + Person.AddA01(personid, stra01values, flag, organid, cmd) + ";\n";
                strSql = strSql + Person.AddA37(personid, stra37values, cmd) + ";\n";
                strSql = strSql + Person.AddBJJC09(personid, strBJJC09Values, cmd) + ";\n";
                strSql = strSql + Person.AddA39(personid, stra39values, cmd) + ";\n";
                strSql = strSql + Person.AddBJJA99(personid, strbjja99values, cmd) + ";\n";
                strSql = strSql + Person.AddBJJA98(personid, strbjja98values, cmd) + ";\n";
                strSql = strSql + Person.AddSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd) + ";\n";
                strSql = strSql + Person.AddSuperZhicheng(personid, strsuperzhichengvalues, cmd) + ";\n";
                strSql = strSql + Person.AddC02(personid, strC02Values, cmd) + ";\n";
                strSql = strSql + "Insert into A01_Node_R(A00,NodeID,PK) Values('" + SqlText(personid) + "','" + SqlText(nodeid) + "',1)";
                strSql += "\n exec SynA01  '" + personid + "'";
            }
            // "P4" adds the Dyxxgl_Update_MovePartyData procedure for the new id, whether or not
            // the A01 statements were added.
            if (flag == "P4")
            {
                strSql+= "\n exec [Dyxxgl_Update_MovePartyData] '" + personid + "'";
            }
            DataSource.ExecuteNonQuery(strSql, cmd);
            // Gives the person the next bjxa0113 number among A01 rows with the same bjxa0112. For
            // example, a current maximum of 7 gives 8, and no rows give 0+1 = 1. Only the literal
            // text "null" skips this step; an empty organid does not.
            if ((organid + "") != "null")
            {
                int newVal = int.Parse(DataSource.ExecuteScalar("select isnull(max(bjxa0113),0) from a01  where a01.bjxa0112='" + SqlText(organid) + "'", cmd).ToString()) + 1;
                DataSource.ExecuteNonQuery("update a01 set bjxa0113='" + newVal + "' where a00='" + personid + "'", cmd);
            }
        }

        /// <summary>
        /// Updates A01 in place, then handles each related group that has a value. Groups that
        /// already have a row are updated at once; for groups without one, the Add* SQL is
        /// collected in strSql and run as one batch through cmd at the end. BJJC09 is the
        /// exception: its insert runs immediately.
        /// </summary>
        public void UpdateA01s(string personid, string stra01values, string stra37values, string stra39values, string strbjja99values, string strbjja98values, string strC02Values, string strsuperxuelivalues, string strsuperxueweivalues, string strsuperzhichengvalues, string strBJJC09Values, string nodeid, string organid, SqlCommand cmd)
        {
            bool isExist;
            string strSql = string.Empty;
            Person.UpdateA01(personid, stra01values, cmd,organid);
            if (stra37values != "")
            {
                // IsExistBS1 looks for the flagged row of the table, and IsExistData for any row
                // of the person. Only the C02 check is given cmd.
                isExist = Person.IsExistBS1("A37", "A3799", personid);
                if (isExist)
                {
                    Person.UpdateA37BS(personid, stra37values, cmd);
                }
                else
                {
                    strSql = "\n" + strSql + "\n" + Person.AddA37(personid, stra37values, cmd);
                }
            }
            if (strBJJC09Values != "")
            {
                 isExist = Person.IsExistBS1("BJJC09", "BJJC0999", personid);
                if (isExist)
                {
                    Person.UpdateBJJC09BS(personid, strBJJC09Values, cmd);
                }
                else
                {
                    string strInsertQuery = Person.AddBJJC09(personid, strBJJC09Values, cmd);
                    if (!string.IsNullOrEmpty(strInsertQuery))
                    {
                        DataSource.ExecuteNonQuery(strInsertQuery, cmd);
                    }
                }
            }
            if (stra39values != "")
            {
                isExist = Person.IsExistData("A39", personid);
                if (isExist)
                {
                    Person.UpdateA39(personid, stra39values, cmd);
                }
                else
                {
                    strSql = strSql + "\n" + Person.AddA39(personid, stra39values, cmd);
                }
            }
            if (strbjja99values != "")
            {
                isExist = Person.IsExistData("BJJA99", personid);
                if (isExist)
                {
                    Person.UpdateBJJA99(personid, strbjja99values, cmd);
                }
                else
                {
                    strSql = "\n" + strSql + "\n" + Person.AddBJJA99(personid, strbjja99values, cmd);
                }
            }
            if (strbjja98values != "")
            {
                isExist = Person.IsExistData("BJJA98", personid);
                if (isExist)
                {
                    Person.UpdateBJJA98(personid, strbjja98values, cmd);
                }
                else
                {
                    strSql = "\n" + strSql + "\n" + Person.AddBJJA98(personid, strbjja98values, cmd);
                }
            }
            // Education and degree share BJJA08. Whether to update or insert depends only on the
            // BJJA0812 check.
            if (strsuperxuelivalues != ""|| strsuperxueweivalues!="")
            {
                bool isExistSuperXueli = Person.IsExistBS1("BJJA08", "BJJA0812", personid);
                bool isExistSuperXuewei = Person.IsExistBS1("BJJA08", "BJJA0834", personid);
                if (isExistSuperXueli)
                {
                    Person.UpdateSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd);
                }
                else
                {
                    strSql = "\n" + strSql + "\n" + Person.AddSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd);
                }
            }
            if (strsuperzhichengvalues != "")
            {
                isExist = Person.IsExistBS1("A06", "A0699", personid);
                if (isExist)
                {
                    Person.UpdateSuperZhicheng(personid, strsuperzhichengvalues, cmd);
                }
                else
                {
                    strSql = "\n" + strSql + "\n" + Person.AddSuperZhicheng(personid, strsuperzhichengvalues, cmd);
                }
            }
            if (!string.IsNullOrEmpty(strC02Values))
            {
                isExist = Person.IsExistData("C02", personid, cmd);
                if (isExist)
                {
                    Person.UpdateC02(personid, strC02Values, cmd);
                }
                else
                {
                    strSql = "\n" + strSql + "\n" + Person.AddC02(personid, strC02Values, cmd);
                }
            }
            // strSql stays empty when every group was updated in place or had no value, and then
            // no batch is run.
            if ((strSql + "") != "")
            {
                DataSource.ExecuteNonQuery(strSql, cmd);
            }
        }
    }
}
