/*
 * Saves an organization posted as one packed "allinfo" string. It either updates the existing
 * PartyMana and D01 rows or creates a new organization under a fresh GUID, and in both cases
 * rebuilds the organization's PartyMana_Hiber ancestry rows and its D01_B01_R unit links. Execute
 * parses the input and opens a connection and transaction, held in the conn and myTrans fields.
 * The helpers AddD01, addHiber and addDBR build SQL that runs on the same SqlCommand, so they may
 * be called only after myTrans is set. After the commit, the change is pushed through the DXA
 * adapter, and a log entry compares the new field list with the snapshot ShowD01Action left in
 * Organ's static fields.
 */
using System;
using System.Data;
using System.Web;
using System.Resources;
using System.Text.RegularExpressions;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Log;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data.InfoMationAction;
using System.Configuration;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class UpdateD01Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Opened in Execute and committed or rolled back there; addHiber passes it to its reads,
        /// so it must be set before any helper runs.
        /// </summary>
        public SqlTransaction myTrans;

        /// <summary>
        /// Holds the connection that owns myTrans; Execute closes it on both the success path and
        /// the failure path.
        /// </summary>
        public SqlConnection conn;
        /// <summary>
        /// 非数据记录类型的联合党支部的特殊单位类型， 此数据记录类型为D0108
        /// </summary>
        public string JointPartybranchMainUnitId { get; set; }
        /// <summary>
        /// 修改机构
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sqlComm;
            string[] organids;

            string strorganid = "";
            string strd01values = "";
            string strpartymanavalues = "";
            string strParent = "";
            string strnodeid = "";

            DataTable dt;

            // A DataSource is stored in Session["ds"] only the first time in a session; later
            // requests find the existing one.
            if (System.Web.HttpContext.Current.Session["ds"] == null)
            {
                System.Web.HttpContext.Current.Session["ds"] = new DataSource();
            }

            string strnoheader = request["noheader"] ?? "";

            string strgather = request["gather"];
            // Only the exact value "1" puts the gather flag, as the char '1', into the context.
            if (strgather == "1")
            {
                form.Ctx.Put("gather", '1');
            }

            string strUnitIDs = "";
            int i = 0;
            // allinfo comes from the request or, when empty there, from the form context.
            string allinfo = request["allinfo"] ?? "";

            if (allinfo == "")
            {
                allinfo = form.Ctx.Get("allinfo") + "";
            }
            if (allinfo != "")
            {
                // The first character is dropped as a leading separator, so
                // "&organid=A&nodeid=N&..." splits into "key=value" parts.
                allinfo = allinfo.Substring(1, allinfo.Length - 1);
                organids = allinfo.Split('&');
                // Exactly seven parts are accepted; any other count forwards to "error" without
                // touching the database. Of the keys, organid, nodeid, strd01values,
                // strpartymanavalues, parentid, strunitids and JointPartybranchMainUnitId are
                // read, a repeated key overwrites the earlier value, and an unknown key is
                // ignored.
                if (organids.Length == 7)
                {
                    for (i = 0; i < organids.Length; i++)
                    {
                        // Only the text between the first '=' and any second '=' is taken as the
                        // value.
                        string[] childorganinfo = organids[i].Split('=');
                        if (childorganinfo[0] == "organid")
                        {
                            strorganid = childorganinfo[1];
                        }
                        if (childorganinfo[0] == "nodeid")
                        {
                            strnodeid = childorganinfo[1];
                        }

                        if (childorganinfo[0] == "strd01values")
                        {
                            strd01values = childorganinfo[1];
                        }
                        if (childorganinfo[0] == "strpartymanavalues")
                        {
                            strpartymanavalues = childorganinfo[1];
                        }
                        if (childorganinfo[0] == "parentid")
                        {
                            strParent = childorganinfo[1];
                        }
                        if (childorganinfo[0] == "strunitids")
                        {
                            strUnitIDs = childorganinfo[1];
                            // A non-empty unit list is also kept in Session["strUnitIDs"]; an
                            // empty list leaves that session entry as it was and puts an empty
                            // unitid into the context.
                            if (strUnitIDs != "")
                            {
                                form.Ctx.Put("unitid", strUnitIDs);
                                System.Web.HttpContext.Current.Session["strUnitIDs"] = strUnitIDs;
                            }
                            else
                            {
                                form.Ctx.Put("unitid", "");
                            }
                        }
                        if (childorganinfo[0] == "JointPartybranchMainUnitId")
                        {
                            JointPartybranchMainUnitId = childorganinfo[1];
                        }
                    }

                    // BeginTransaction needs an open connection, so DataSource.Connection() is
                    // relied on to return one; every write below goes through cmd, so one commit
                    // or rollback covers all of them.
                    conn = DataSource.Connection();
                    SqlCommand cmd = new SqlCommand();
                    myTrans = conn.BeginTransaction();
                    cmd.Connection = conn;
                    cmd.Transaction = myTrans;
                    string execStr = string.Empty;
                    bool isAdd = false;
                    try
                    {
                        // There are three cases. No id means a new organization, and an id found
                        // in D01 means an update. An id not found in D01 is dropped and a new GUID
                        // is used, so callers must read the final id from the organid context
                        // value.
                        if (strorganid == "")
                        {
                            strorganid = Guid.NewGuid().ToString();
                            AddD01(strorganid, strd01values, strpartymanavalues, strParent, strUnitIDs, strnodeid, cmd);
                            isAdd = true;
                        }
                        else
                        {
                            // This existence check goes through DataSource.ExecuteQuery without
                            // the transaction.
                            sqlComm = "select D00 from D01 where D00='" + SqlText(strorganid) + "'";
                            dt = DataSource.ExecuteQuery(sqlComm);
                            if (dt.Rows.Count > 0)
                            {
                                if (strpartymanavalues != "")
                                {
                                    sqlComm = "update PartyMana set ";

                                    #region 更新原数据

                                    // A field list is a set of items joined by 'Ж', each item
                                    // being "column￡value", so "Dmcpt￡Branch" yields
                                    // [Dmcpt]='Branch'. PartyMana values are always quoted, so the
                                    // text "null" is stored as a string here, unlike in D01 below.
                                    string[] strfds = strpartymanavalues.Split('Ж');
                                    for (i = 0; i < strfds.Length; i++)
                                    {
                                        #region 更新partyMana
                                        string[] arrItemPartyMana = strfds[i].Split('￡');
                                        sqlComm = sqlComm + SqlName(arrItemPartyMana[0]) + "='" + SqlText(arrItemPartyMana[1]) + "',";
                                        #endregion
                                    }
                                    sqlComm = sqlComm.TrimEnd(',') + " where Dmcod='" + SqlText(strorganid) + "';\n ";
                                    sqlComm += "execute dbo.SYNCHANGEDMLEVCOD '" + SqlText(strorganid) + "','D'";

                                    execStr += sqlComm + "\r\n";
                                    #endregion
                                }
                                if (strd01values != "")
                                {
                                    sqlComm = "update D01 set ";

                                    #region 更新原数据

                                    string[] arr = strd01values.Split('Ж');
                                    for (i = 0; i < arr.Length; i++)
                                    {
                                        #region 更新D01
                                        string[] arrItemD01 = arr[i].Split('￡');
                                        // SqlValue lets the literal "null" clear a D01 column;
                                        // each pair is also appended to strLogNewD01 as
                                        // "column,value;" for the change log further down.
                                        sqlComm = sqlComm + SqlName(arrItemD01[0]) + "=" + SqlValue(arrItemD01[1]) + ",";
                                        SolraDex.Dyxxgl.Data.Organ.strLogNewD01 = SolraDex.Dyxxgl.Data.Organ.strLogNewD01 + arrItemD01[0] + "," + arrItemD01[1] + ";";
                                        #endregion
                                    }
                                    sqlComm = sqlComm.TrimEnd(',') + " where D00='" + SqlText(strorganid) + "'";
                                    execStr += sqlComm + "\r\n";
                                    #endregion
                                }

                                //执行对PartyMana_Hiber表的维护
                                sqlComm = "Delete from PartyMana_Hiber where Dmcod ='" + SqlText(strorganid) + "';\n";

                                // The organization's own hierarchy rows are deleted first and
                                // rebuilt by addHiber, and addDBR replaces its unit links; both
                                // only return SQL, which runs together with the rest of execStr.
                                sqlComm = sqlComm + addHiber(strorganid, strParent, cmd) + addDBR(strorganid, strUnitIDs, cmd);
                                execStr += sqlComm + "\r\n";

                                isAdd = false;
                            }
                            else
                            {
                                strorganid = Guid.NewGuid().ToString();
                                AddD01(strorganid, strd01values, strpartymanavalues, strParent, strUnitIDs, strnodeid, cmd);
                                isAdd = true;
                            }
                        }

                        // On the add paths AddD01 has already run its own batch on cmd, so execStr
                        // is empty there and nothing runs twice.
                        if (execStr != string.Empty)
                        {
                            DataSource.ExecuteNonQuery(execStr, cmd);
                        }
                        // executeSyn runs on cmd before the commit, so its work belongs to the
                        // same transaction.
                        SolraDex.Dyxxgl.Data.Common.SynExecute.executeSyn("D01", "D00", strorganid, cmd);
                        myTrans.Commit();
                        conn.Close();

                        // Commas in the id become "','", so a comma-separated id would expand into
                        // several IN values; each link row is added to ids as "d00=b00,".
                        System.Data.DataTable MwUnitDT = DataSource.ExecuteQuery("select * from d01_b01_r where d00 in('" + SqlText(strorganid).Replace(",", "','") + "')");
                        string ids = "";
                        for (int i1 = 0; i1 < MwUnitDT.Rows.Count; i1++)
                        {
                            ids += MwUnitDT.Rows[i1]["d00"].ToString() + "=" + MwUnitDT.Rows[i1]["b00"].ToString() + ",";
                        }
                        ids = DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ids, ",");
                        // 数据传递

                        try
                        {
                            // Failures in this transfer only set errInfo: the database changes are
                            // already committed and the request still ends in "success".
                            DXA.Adapter.JalviRex.EnumCommon.HandleTypes type =0;
                            if (isAdd)
                            {
                                type=DXA.Adapter.JalviRex.EnumCommon.HandleTypes.INSERT;
                            }
                            else
                            {
                                type=DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE;
                            }
                           
                            if (strorganid.Trim().Length > 0)
                            {
                                
                                // The adapter's static connection, log path and photo path are set
                                // again on every call from the DBConStr app setting and the
                                // application's physical path.
                                DXA.Adapter.JalviRex.AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString());
                                DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
                                DXA.Adapter.JalviRex.AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
                                // The rule check always uses the DELETE handle type, whatever
                                // isAdd says. Only when it passes are the unit links sent as a
                                // DELETE of ids, followed by the INSERT or UPDATE operation chosen
                                // above over the five listed tables.
                                SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule nr = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(strorganid, "D01", DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE);
                                nr.CheckRuleVersion = true;
                                if (nr.checkRule())
                                {
                                    DXA.Adapter.JalviRex.SendParaObj obj = new DXA.Adapter.JalviRex.SendParaObj(strnodeid, "", 2000);


                                    obj.FilerFlag = false;
                                    obj.Addtable(new DXA.Adapter.JalviRex.tableSendObj(ids, "d01_b01_r", DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE));
                                    obj.Send();
                                    DataSource.obbevikOperation("d01,partymana,partymana_hiber,d01_node_r,d01_b01_r", strorganid, type, strnodeid, "", false);
                                }
                                
                            }
                        }
                        catch (Exception DXAex)
                        {
                            form.Ctx.Put("errInfo", DXAex.Message);
                        }
                        //执行日志管理功能
                        IevLog evLog = LogManage.getLogger(typeof(UpdateD01Action));
                        DataOpType opType;

                        // A new organization also gets an "add" entry carrying the raw D01 field
                        // string.
                        if (isAdd)
                        {
                            opType = DataOpType.Add;
                            evLog.DataModify(strd01values, "新增组织！", "D01", opType, strorganid);
                        }
                        else
                        {
                            opType = DataOpType.Modify;
                        }

                        // The pattern needs a comma, word characters and a semicolon in a row, as
                        // in "D0101,abc;". A pair such as "D0101,a b;" does not match on its own,
                        // so a comparison entry is written only when at least one new value
                        // consists entirely of word characters.
                        Regex reg = new Regex(@",\w+;");
                        if (reg.IsMatch(SolraDex.Dyxxgl.Data.Organ.strLogNewD01) && SolraDex.Dyxxgl.Data.Organ.strLogNewD01 != "")
                        {
                            //生成修改组织前后纪律信息比较。
                            evLog.DataModify(SolraDex.Dyxxgl.Data.Organ.strLogNewD01, SolraDex.Dyxxgl.Data.Organ.strLogOldD01, "D01", opType, strorganid);
                            SolraDex.Dyxxgl.Data.Organ.strLogNewD01 = "";//恢复初始值。
                        }
                        // The old snapshot is cleared whether or not an entry was written, so a
                        // later update without a fresh ShowD01Action run compares against an empty
                        // string.
                        SolraDex.Dyxxgl.Data.Organ.strLogOldD01 = "";//清空所用变量。
                    }
                    catch (Exception e)
                    {
                        // SqlTransaction.Connection is null once the transaction has been
                        // committed or rolled back. An exception thrown after the commit, during
                        // logging for instance, therefore skips the rollback and the saved data
                        // stays, yet the request still forwards to "error".
                        if (myTrans.Connection != null)
                        {
                            myTrans.Rollback();
                        }

                        conn.Close();
                        form.Ctx.Put("errInfo", e.Message);
                        return mapping.FindForward("error");
                    }
                    // Runs after the connection used for the save is closed; otype is set only
                    // when a row comes back.
                    sqlComm = "select dbo.GetOrgTypeOfJB006('"+SqlText(strorganid)+"') as otype";
                    dt = DataSource.ExecuteQuery(sqlComm);
                    if (dt.Rows.Count > 0)
                    {
                        form.Ctx.Put("otype", dt.Rows[0].ItemArray[0].ToString());
                    }

                    // The context gets the final id, which on the add paths is the newly generated
                    // GUID.
                    form.Ctx.Put("organid", strorganid);

                    form.Ctx.Put("noheader", strnoheader);

                    return mapping.FindForward("success");
                }
                else
                {
                    return mapping.FindForward("error");
                }
            }
            else
            {
                return mapping.FindForward("error");
            }
        }

        /// <summary>
        /// Builds and runs on cmd the batch that (re)creates an organization. It deletes any
        /// PartyMana and D01 rows with that id, inserts both rows from the packed field lists,
        /// links the organization to the node in D01_Node_R, calls synD01, and then appends the
        /// addHiber and addDBR output. The batch runs only when both field lists are non-empty;
        /// otherwise not even the deletes execute. For example, "Dmcpt￡X" gives insert into
        /// PartyMana(Dmcod,[Dmcpt]) values('id','X').
        /// </summary>
        public void AddD01(string strorganid, string strd01value, string strpartymanavalue, string strParent, string strunitids, string strnodeid, SqlCommand cmd)
        {
            string sqlComm;
            string[] organids;

            string strorganidS = strorganid;
            string strpartymanavalueS = strpartymanavalue;
            string strd01valueS = strd01value;
            string strunitidsS = strunitids;
            string strection = "";
            string strvalve = "";
            string strParentS = strParent;
            string strnodeidS = strnodeid;
            int i = 0;

            string execStr = "";

            sqlComm = "delete from PartyMana where Dmcod='" + SqlText(strorganidS) + "'";
            execStr += sqlComm + ";\n";
            sqlComm = "delete from D01 where D00='" + SqlText(strorganidS) + "'";
            execStr += sqlComm + ";\n";
            if (strpartymanavalueS != "" && strd01valueS != "")
            {
                //向PartyMana表中插入公共数据
                sqlComm = "insert into PartyMana(";
                strection = "Dmcod";
                strvalve = "'" + SqlText(strorganidS) + "'";
                organids = strpartymanavalueS.Split('Ж');
                for (i = 0; i < organids.Length; i++)
                {
                    string[] parm = organids[i].Split('￡');
                    strection = strection + "," + SqlName(parm[0]);
                    strvalve = strvalve + ",'" + SqlText(parm[1]) + "'";
                }
                sqlComm = sqlComm + strection + ") values(" + strvalve + ")";
                execStr += sqlComm + ";\n";
                //向PartyMana表中插入公共数据

                //向D01表中插入特有信息
                sqlComm = "insert into D01(";
                strection = "D00";
                strvalve = "'" + SqlText(strorganidS) + "'";
                string[] organids2 = strd01valueS.Split('Ж');
                for (i = 0; i < organids2.Length; i++)
                {
                    string[] parm = organids2[i].Split('￡');
                    strection = strection + "," + SqlName(parm[0]);
                    // D01 values go through SqlValue, so "null" becomes SQL NULL here, while the
                    // PartyMana values above are always quoted.
                    strvalve = strvalve + "," + SqlValue(parm[1]);
                }
                sqlComm = sqlComm + strection + ") values(" + strvalve + ")";

                execStr += sqlComm + ";\n";
                //向D01表中插入特有信息

                //插入D01_node_r表

                sqlComm = "Insert into D01_Node_R(D00,NodeID) Values('" + SqlText(strorganidS) + "','" + SqlText(strnodeidS) + "')";
                execStr += sqlComm + ";\n";

                //智能点
                execStr += "execute synD01 '" + SqlText(strorganidS) + "';\n ";
                execStr += ";\n" + addHiber(strorganidS, strParentS, cmd) + ";\n" + addDBR(strorganidS, strunitidsS, cmd);


                DataSource.ExecuteNonQuery(execStr, cmd);

            }
        }

        /// <summary>
        /// Returns, without executing it, the SQL that rebuilds one organization's PartyMana_Hiber
        /// rows, each row linking it to one ancestor with DmParentLev as the distance. With an
        /// empty parent or the default Guid, a single level-0 row is produced. Otherwise there is a
        /// level-1 row to the direct parent, plus one row for each ancestor of the parent at one
        /// level deeper than the parent's row.
        /// </summary>
        public string addHiber(string strorganid, string strParent, SqlCommand cmd)
        {
            string strorganidS = strorganid; //机构编码
            string strParentS = strParent;   //父类编码
            int iDmlev;
            DataTable dt;
            string strSql;
            string res = string.Empty;

            if (strParentS == "" || strParentS == new Guid().ToString())//添加虚拟父机构编码
            {
                strSql = "insert into PartyMana_Hiber(DmCod,DmParentCod,DmParentLev)  values('" + SqlText(strorganidS) + "','" + new Guid() + "',0)";
                res += strSql + ";\n";
            }
            else
            {
                dt = Data.Unit.GetAllParentCodes(strParentS, "PartyMana_Hiber", "PartyMana", myTrans);

                //添加直接父组织关系--处理过dt查询后
                strSql = "insert into PartyMana_Hiber(DmCod,DmParentCod,DmParentLev) "
                     + "values('" + SqlText(strorganidS) + "','" + SqlText(strParentS) + "',1) ";
                res += strSql + ";\n";

                strSql = "";
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string DmParentCod = dt.Rows[i]["Dmcod"].ToString();
                            iDmlev = System.Convert.ToInt32(dt.Rows[i]["DmParentLev"]);
                            iDmlev++;
                            // The level is raised by one, so a grandparent stored at level 1 for
                            // the parent is inserted at level 2, written as the quoted literal
                            // '2'.
                            strSql = strSql + " insert into PartyMana_Hiber(DmCod,DmParentCod,DmParentLev) values('" + SqlText(strorganidS) + "','"
                                + SqlText(DmParentCod) + "','" + iDmlev + "');\n";
                        }
                        res += strSql;
                    }
                }
            }
            //添加自己的下级组织
            strSql = "select dmcod from partymana_hiber where dmparentcod='" + SqlText(strorganidS) + "' and dmparentlev=1";
            dt = DataSource.ExecuteQuery(strSql, myTrans);
            if (dt.Rows.Count > 0)
            {
                string dmcod = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dmcod = dt.Rows[i].ItemArray[0].ToString();
                    strSql = "Delete from PartyMana_Hiber where Dmcod ='" + SqlText(dmcod) + "';\n";

                    res += strSql + addHiber(dmcod, strorganidS, cmd) + "\n";
                }
            }

            return res;
        }

        /// <summary>
        /// Returns SQL that replaces the organization's D01_B01_R links with the '￡'-separated unit
        /// ids, always ending with a call to synd01_b01_r. Each link gets a new RID. When the
        /// D01_B01_R_R table exists, a flag row is added: IsKeyB01 1 for the unit equal to
        /// JointPartybranchMainUnitId, compared case-insensitively, which also becomes D01.D0114,
        /// and 0 for every other unit. For example, "B1￡B2" with B2 as the main unit gives one
        /// delete, two inserts, flags 0 and 1, and D0114 set to B2.
        /// </summary>
        public string addDBR(string strorganid, string strunitids, SqlCommand cmd)
        {
            string sql = "";

            string[] unitids;

            int i = 0;

            string strorganidS = strorganid;
            string strunitidsS = strunitids;
            string res = string.Empty;
            if (strunitidsS != "")
            {
                sql = sql + " Delete from D01_B01_R where D00='" + SqlText(strorganidS) + "'";
                res += sql + ";\n";

                unitids = strunitidsS.Split('￡');
                for (i = 0; i < unitids.Length; i++)
                {
                    string unitid = unitids[i] ?? "";
                    string RID = Guid.NewGuid().ToString();
                    sql = " insert into D01_B01_R(RID,D00,B00) values('" + RID + "','" + SqlText(strorganidS) + "','" + SqlText(unitid) + "');";
                    //添加创建机构关联单位关系时，如果联合党支部，就将该联合党支部登记到 D01_B01_R_R表,如果关系中B0108代表联合党支部，则为关系 D01 登记直系关联单位 。 
                    if (unitid.ToUpper() == this.JointPartybranchMainUnitId.ToUpper())//添加创建机构关联单位关系时，如果联合党支部，
                    {
                        sql += " IF EXISTS(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID('D01_B01_R_R')  AND type = 'U') " +
                            "BEGIN insert into dbo.D01_B01_R_R  ( RID, IsKeyB01 ) values('" + RID + "',1);" +
                            string.Format("UPDATE dbo.D01 SET D0114 ='{1}' WHERE D00 = '{0}'", SqlText(strorganidS), SqlText(unitid)) +
                            " END";
                    }
                    else
                    {
                        sql += " IF EXISTS(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID('D01_B01_R_R')  AND type = 'U') insert into dbo.D01_B01_R_R  ( RID, IsKeyB01 ) values('" + RID + "',0);";
                    }

                    res += sql + ";\n";
                }
            }
            else
            {
                // An empty unit list produces only the delete of the existing links.
                sql = " Delete from D01_B01_R where D00='" + SqlText(strorganidS) + "'";
            }
            // On the non-empty path the accumulated res replaces sql, so the delete statement is
            // not written twice.
            if (res != string.Empty)
            {
                sql = res;
            }
            sql += ";\nExecute synd01_b01_r @d00='" + SqlText(strorganidS) + "';\n";
            return sql;
        }

        /// <summary>
        /// Null becomes empty and single quotes are doubled, so it's becomes it''s inside a
        /// literal.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Only the exact lowercase text "null" becomes an unquoted NULL; "NULL" or an empty value
        /// stays a quoted string.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == "null" ? "null" : "'" + SqlText(value) + "'";
        }

        /// <summary>
        /// Trims the name and wraps it in brackets, doubling any ']': "a]b" becomes [a]]b].
        /// </summary>
        private static string SqlName(string name)
        {
            return "[" + (name ?? "").Trim().Replace("]", "]]") + "]";
        }

    }
}
