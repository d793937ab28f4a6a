using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Log;
using System.Text.RegularExpressions;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;


namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    /// <summary>
    /// 文件名： 修改和新增党员信息ACTION类.
    /// 时间： 2006-06-28
    /// 描述： 修改和新增党员信息.
    /// </summary>
    public class UpdateA01Action : ezWeb.Controller.Action
    {
        #region Action创建的地方
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string stra01value = "";
            string[] arrA01value;

            System.Data.SqlClient.SqlConnection conn;
            SqlCommand cmd;
            SqlTransaction Tran;
            string personid = "";
            string nodeid = "";
            string organid = "";
            string organname = "";
            string stra01values = "";
            string stra37values = "";
            string stra39values = "";
            string strbjja99values = "";
            string strsuperxuelivalues = "";
            string strsuperxueweivalues = "";
            string strsuperzhichengvalues = "";

            // Passed only to AddA01s and on to Person.AddA01.
            string flag = "P2";

            bool isAdd;
            EnumCommon.HandleTypes handType;

            DataOpType optype;
            DataTable dt;

            if (System.Web.HttpContext.Current.Session["ds"] == null)
            {
                System.Web.HttpContext.Current.Session["ds"] = new DataSource();
            }

            string noHeader = request["noheader"] == null ? "" : request["noheader"];
            string gather = request["gather"] == null ? "" : request["gather"];

            if (gather != "")
            {
                // Any non-empty gather value stores the char '1' under "gather".
                form.Ctx.Put("gather", '1');
            }

            // The request value wins, and the form context is read only when the request has none.
            stra01value = request["allinfo"] == null ? "" : request["allinfo"];

            if (stra01value == "")
            {
                stra01value = form.Ctx.Get("allinfo") + "";
            }

            if (stra01value != "")
            {
                // Both replacements map to the middle dot '·' before splitting, so the replaced
                // characters never reach the value strings.
                stra01value = stra01value.Replace("�", "·").Replace("•", "·");

                // Drops the first character, so "&personid=x&nodeid=y" becomes
                // "personid=x&nodeid=y" and the first pair's name can match.
                stra01value = stra01value.Substring(1, stra01value.Length - 1);

                //stra01values使用&符号分割
                arrA01value = stra01value.Split('&');

                // A split giving exactly 3215 parts goes to the "error" forward; any other count
                // is parsed.
                if (arrA01value.Length != 3215)
                {
                    int count = 0;
                    while (count < arrA01value.Length)
                    {
                        // Pairs are matched by exact name. Unknown names are ignored, a repeated
                        // name keeps its last value, and only the text up to a second '=' is kept
                        // as the value.
                        string[] n = arrA01value[count].Split('=');
                        if (n[0] == "personid")
                        {
                            personid = n[1];
                        }
                        if (n[0] == "nodeid")
                        {
                            nodeid = n[1];
                        }
                        if (n[0] == "organid")
                        {
                            organid = n[1];
                        }
                        if (n[0] == "organname")
                        {
                            organname = n[1];
                        }
                        if (n[0] == "stra01values")
                        {
                            stra01values = n[1];
                        }
                        if (n[0] == "stra37values")
                        {
                            stra37values = n[1];
                        }
                        if (n[0] == "stra39values")
                        {
                            stra39values = n[1];
                        }
                        if (n[0] == "strbjja99values")
                        {
                            strbjja99values = n[1];
                        }
                        if (n[0] == "strsuperxuelivalues")
                        {
                            strsuperxuelivalues = n[1];
                        }
                        if (n[0] == "strsuperxueweivalues")
                        {
                            strsuperxueweivalues = n[1];
                        }
                        if (n[0] == "strsuperzhichengvalues")
                        {
                            strsuperzhichengvalues = n[1];
                        }

                        count++;

                    }

                    // Only these three are quote-doubled because they are placed in SQL literals
                    // here and in AddA01s/UpdateA01s; organname only goes to the context.
                    personid = personid.Replace("'", "''");
                    nodeid = nodeid.Replace("'", "''");
                    organid = organid.Replace("'", "''");

                    conn = DataSource.Connection();
                    cmd = new SqlCommand();
                    // The command is bound to this transaction, so every Person call given cmd
                    // runs inside it. Queries made without cmd, such as the one at 346, are not
                    // given this transaction.
                    Tran = conn.BeginTransaction();
                    cmd.Connection = conn;
                    cmd.Transaction = Tran;
                    // Set after the commit, so a failure in the later steps still returns
                    // "success" because the data is already stored.
                    bool committed = false;

                    try
                    {
                        // An empty id means a new person. A posted id with no A01 row also gets a
                        // new GUID instead of the posted one, which is why the id put into the
                        // context at 361 is the one actually used.
                        if (personid == "")
                        {
                            personid = System.Guid.NewGuid().ToString();

                            AddA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, nodeid, organid, flag, cmd);
                            isAdd = true;
                        }
                        else
                        {
                            string sql = "select A00 from A01 where A00='" + personid + "'";
                            dt = DataSource.ExecuteQuery(sql);
                            if (dt.Rows.Count > 0)
                            {
                                UpdateA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, nodeid, organid, cmd);
                                isAdd = false;
                            }
                            else
                            {
                                personid = System.Guid.NewGuid().ToString();

                                AddA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, nodeid, organid, flag, cmd);
                                isAdd = true;
                            }
                        }

                        form.Ctx.Put("personid", personid);
                        form.Ctx.Put("organid", organid);
                        form.Ctx.Put("organname", organname);
                        form.Ctx.Put("noheader", noHeader);

                        // The commit and close come before the fssm copy, the report and the
                        // logging, so failures there cannot undo the saved record.
                        Tran.Commit();
                        committed = true;
                        conn.Close();
                        // whether the person's A01 row is stored (an add with no A01 value given writes none)
                        form.Ctx.Put("stored", Person.IsExistData("A01", personid));

                        #region 为三民同步数据 Fssm

                        //判断公安同步数据库是否存在
                        if (SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select * from master.dbo.sysdatabases where name='fssm'").Rows.Count == 1)
                        {
                            //取出将要添加人的基本信息
                            DataTable dtStra = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select a0101,a0104,a0107 from a01 where a00='" + personid + "'");
                            // Appending "" turns a missing value into an empty string, so a person
                            // with no A37 row where a3799=1 gets an empty mobileid.
                            string mbid = (SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar("select a3707c from a37 where a3799=1 and a00='" + personid + "'") + "").Replace("'", "''");
                            string bjrzc = (SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar("select bjxa0111 from a01 where a00='" + personid + "'") + "").Replace("'", "''");
                            string sjxm = (SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar("select a0102 from a01 where a00='" + personid + "'") + "").Replace("'", "''");
                            string insertsql = "";
                            //如果公安数据里存在该人员，进行更新
                            if (SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select a00 from fssm.dbo.SMA01 where a00='" + personid + "'").Rows.Count > 0)
                            {
                                // Placeholder {3} is personid and {4} is sjxm. If the person has
                                // no A01 row, Rows[0] throws, and the catch still returns
                                // "success" because the commit already happened.
                                insertsql = string.Format("update fssm.dbo.SMA01 set a0101='{0}',a0104='{1}',a0107='{2}' ,a0102='{4}' where a00='{3}'", dtStra.Rows[0]["a0101"].ToString().Replace("'", "''"), dtStra.Rows[0]["a0104"].ToString().Replace("'", "''"), dtStra.Rows[0]["a0107"].ToString().Replace("'", "''"), personid, sjxm);
                                //修改照片标识
                                insertsql += " ; update fssm.dbo.SMA01 set mobileid='" + mbid + "' where a00='" + personid + "';";
                            }
                            else//如果公安数据里不存在该人员,插入
                            {
                                // The arguments map out of order: {7} sjxm goes to a0102, {5}
                                // organid to BJXA0112 and {6} bjrzc to BJXA0111, while SMA0105 and
                                // Pindex are fixed at '1'.
                                insertsql = string.Format("insert into fssm.dbo.SMA01(a00,a0101,a0102,a0104,a0107,mobileID,SMA0105,Pindex,BJXA0112,BJXA0111) VALUES('{0}','{1}','{7}','{2}','{3}','{4}','1','1','{5}','{6}')", new object[]
                                                                                                    {
                                                                                                        personid,
                                                                                                        dtStra.Rows[0]["a0101"].ToString().Replace("'", "''"),
                                                                                                        dtStra.Rows[0]["a0104"].ToString().Replace("'", "''"),
                                                                                                        dtStra.Rows[0]["a0107"].ToString().Replace("'", "''"),
                                                                                                        mbid,
                                                                                                        organid,//组织部id
                                                                                                        bjrzc,//党员身份
                                                                                                        sjxm//a0102曾用名
                                                                                                    }
                                    );
                                // A second statement in the same batch fills partymana from
                                // dbo.D01_D0104_FullName for the organid.
                                insertsql+=" ; update fssm.dbo.SMA01 set partymana=(select dbo.D01_D0104_FullName('"+organid+"')) where a00='"+personid+"';";//修改人员管理单位
                            }
                            if(insertsql != string.Empty)
                            {
                                SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(insertsql);
                            }
                        }

                        #endregion

                        //上报消息在事务外进行
                        try
                        {
                            if (isAdd)
                            {
                                handType = EnumCommon.HandleTypes.Add;
                            }
                            else
                            {
                                handType = EnumCommon.HandleTypes.Update;
                            }

                            // When reporting fails, "success" is returned and the logging below is
                            // skipped, so the static log strings are not cleared on that path.
                            DataSource.obbevikOperation("a01,a37,a39,bjja99,a06,a01_node_r", personid, handType, nodeid, "", true);
                        }
                        catch (Exception)
                        {
                            //发送消息失败也当作成功，不做下面的日志记录
                            return mapping.FindForward("success");
                        }

                        if (isAdd)
                        {
                            // An add has no earlier values, so the old-value strings are reset and
                            // the log shows only new data.
                            optype = DataOpType.Insert;
                            Person.strLogOldA01 = "";
                            Person.strLogOldA37 = "";
                            Person.strLogOldA39 = "";
                            Person.strLogOldBJJA99 = "";
                            Person.strLogOldA06 = "";
                        }
                        else
                        {
                            optype = DataOpType.Modify;
                        }

                        #region 日志记录

                        IevLog log = LogManage.getLogger(typeof(UpdateA01Action));
                        // The pattern requires a comma, word characters and a semicolon. For
                        // example, "A0101,x;" matches, while "" or "A0101,;" does not.
                        Regex rx = new Regex(@",\w+;");

                        // Each table is logged only when its new string matches. Both of its
                        // strings are then cleared, because they are static and would otherwise be
                        // logged again by a later request.
                        if (rx.IsMatch(Person.strLogNewA01) && Person.strLogNewA01 != "")
                        {
                            log.DataModify(Person.strLogNewA01, Person.strLogOldA01, "A01", optype, personid);
                            Person.strLogNewA01 = "";
                            Person.strLogOldA01 = "";
                        }

                        if (rx.IsMatch(Person.strLogNewA37) && Person.strLogNewA37 != "")
                        {
                            log.DataModify(Person.strLogNewA37, Person.strLogOldA37, "A37", optype, personid);
                            Person.strLogNewA37 = "";
                            Person.strLogOldA37 = "";
                        }

                        if (rx.IsMatch(Person.strLogNewA39) && Person.strLogNewA39 != "")
                        {
                            log.DataModify(Person.strLogNewA39, Person.strLogOldA39, "A39", optype, personid);
                            Person.strLogNewA39 = "";
                            Person.strLogOldA39 = "";
                        }

                        if (rx.IsMatch(Person.strLogNewBJJA99) && Person.strLogNewBJJA99 != "")
                        {
                            log.DataModify(Person.strLogNewBJJA99, Person.strLogOldBJJA99, "BJJA99", optype, personid);
                            Person.strLogNewBJJA99 = "";
                            Person.strLogOldBJJA99 = "";
                        }

                        if (rx.IsMatch(Person.strLogNewA06) && Person.strLogNewA06 != "")
                        {
                            log.DataModify(Person.strLogNewA06, Person.strLogOldA06, "A06", optype, personid);
                            Person.strLogNewA06 = "";
                            Person.strLogOldA06 = "";
                        }

                        #endregion

                        return mapping.FindForward("success");

                    }
                    catch (Exception)
                    {
                        // SqlTransaction.Connection is null after a commit or rollback, so no
                        // rollback is tried once the data is committed.
                        if (Tran.Connection != null)
                        {
                            Tran.Rollback();
                        }
                        conn.Close();
                        return mapping.FindForward(committed ? "success" : "error");

                    }
                }
                else
                {
                    // Reached only when the split gave exactly 3215 parts.
                    return mapping.FindForward("error");
                }
            }
            else
            {
                // Reached when neither the request nor the context held any "allinfo" value.
                return mapping.FindForward("error");
            }
        }

        #region 新增人员(全修改)
        /// <summary>
        /// Builds one SQL batch that begins by deleting any A01 row for the id. When stra01values
        /// is non-empty, it appends the SQL returned by each Person Add* call, an A01_Node_R link
        /// with PK 1 and an exec of SynA01. The batch runs on cmd, inside the caller's transaction.
        /// With an empty stra01values only the delete runs and every other value string is ignored,
        /// so nothing is stored; the "stored" flag set after the commit reflects this.
        /// </summary>
        public void AddA01s(string personid, string stra01values, string stra37values, string stra39values, string strbjja99values, string strsuperxuelivalues, string strsuperxueweivalues, string strsuperzhichengvalues, string nodeid, string organid, string flag, SqlCommand cmd)
        {
            string strpersonA01SQL = "delete from A01 where A00='" + personid + "'";

            if (stra01values != "")
            {
                strpersonA01SQL = strpersonA01SQL + Person.AddA01(personid, stra01values, flag, organid, cmd) + ";\n";
                strpersonA01SQL = strpersonA01SQL + Person.AddA37(personid, stra37values, cmd) + ";\n";
                strpersonA01SQL = strpersonA01SQL + Person.AddA39(personid, stra39values, cmd) + ";\n";
                strpersonA01SQL = strpersonA01SQL + Person.AddBJJA99(personid, strbjja99values, cmd) + ";\n";
                strpersonA01SQL = strpersonA01SQL + Person.AddSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd) + ";\n";
                strpersonA01SQL = strpersonA01SQL + Person.AddSuperZhicheng(personid, strsuperzhichengvalues, cmd) + ";\n";
                strpersonA01SQL = strpersonA01SQL + "Insert into A01_Node_R(A00,NodeID,PK) Values('" + personid + "','" + nodeid + "',1)";
                //添加A01同步
                strpersonA01SQL += "\n exec SynA01  '" + personid + "'";
            }

            DataSource.ExecuteNonQuery(strpersonA01SQL, cmd);

        }
        #endregion

        #region 修改人员(全修改)
        /// <summary>
        /// Always updates A01 and updates each other table only when its value string is non-empty.
        /// A table that already has a row is updated in place on cmd. A table without one has its
        /// Add SQL appended to a batch that runs last on the same cmd. The existence checks are not
        /// given cmd, so they do not see uncommitted changes made earlier in this transaction.
        /// </summary>
        public void UpdateA01s(string personid, string stra01values, string stra37values, string stra39values, string strbjja99values, string strsuperxuelivalues, string strsuperxueweivalues, string strsuperzhichengvalues, string nodeid, string organid, SqlCommand cmd)
        {
            bool isExist;
            string strpersonA01SQL = string.Empty;
            Person.UpdateA01(personid, stra01values, cmd, organid);
            if (stra37values != "")
            {
                isExist = Person.IsExistBS1("A37", "A3799", personid);
                if (isExist)
                {
                    Person.UpdateA37BS(personid, stra37values, cmd);
                }
                else
                {
                    // The extra "\n" separators are only whitespace between the appended
                    // statements.
                    strpersonA01SQL = "\n" + strpersonA01SQL + "\n" + Person.AddA37(personid, stra37values, cmd);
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
                    strpersonA01SQL = strpersonA01SQL + "\n" + Person.AddA39(personid, stra39values, cmd);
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
                    strpersonA01SQL = "\n" + strpersonA01SQL + "\n" + Person.AddBJJA99(personid, strbjja99values, cmd);
                }
            }

            if (strsuperxuelivalues != "" || strsuperxueweivalues != "")
            {
                // Whether education data is updated or added depends only on the BJJA0812 check.
                bool isExistxueli = Person.IsExistBS1("BJJA08", "BJJA0812", personid);

                bool isExistxuewei = Person.IsExistBS1("BJJA08", "BJJA0834", personid);

                if (isExistxueli)
                {
                    Person.UpdateSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd);
                }
                else
                {
                    strpersonA01SQL = "\n" + strpersonA01SQL + "\n" + Person.AddSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd);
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
                    strpersonA01SQL = "\n" + strpersonA01SQL + "\n" + Person.AddSuperZhicheng(personid, strsuperzhichengvalues, cmd);
                }
            }

            // The batch runs only when at least one table needed an insert.
            if (strpersonA01SQL + "" != "")
            {
                DataSource.ExecuteNonQuery(strpersonA01SQL, cmd);
            }

        }
        #endregion
        #endregion Action创建的地方

    }
}
