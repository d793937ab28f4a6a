/*
 * Saves a unit record from one packed allinfo string. The string is split into the unit id, node
 * id, parent id and field lists for ZB02, B01, B99 and B04. The action then inserts a new unit
 * through AddB01 or updates an existing one, with every write on one SqlCommand bound to the
 * transaction held in myTrans. Field lists use Ж between fields and ￡ between a name and its
 * value; SqlName checks names, SqlStr quotes values, and the quoted text 'null' becomes SQL NULL.
 * addHiber rebuilds the ancestor rows of the unit and its direct children. After commit the action
 * runs sync, writes a change log from the static Unit log strings, and fills the view with unit
 * types or the child-unit tree.
 */
using System;
using System.Web.SessionState;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using System.Data.SqlClient;
using System.Data;
using log4net;
using System.Text.RegularExpressions;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.ezWeb.Log;
using static SolraDex.DXA.Adapter.JalviRex.EnumCommon;
using SolraDex.ezWeb;
using PersistenceContext = NVelocity.Context.AbstractContext;

namespace SolraDex.Dyxxgl.Web.Unit
{
    using Unit = SolraDex.Dyxxgl.Data.Unit;

    public class UpdateB01Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The transaction of the current save. addHiber reads it for its ancestor queries, so it
        /// must be started before AddB01 or addHiber runs.
        /// </summary>
        public SqlTransaction myTrans;

        #region "修改B01数据"

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string org_id = WebCommon.GetContextValue(form, request, "organId");
            // Any value other than "1" after trimming, including an empty one, counts as 0.
            int flagIsKeyB01 = WebCommon.GetContextValue(form, request, "isKeyB01").Trim() == "1" ? 1 : 0;//获取是否重要B01为1的值

            string allInfo;
            string[] splitInfo;
            string strunitid = "";//单位信息ID
            string strnodeid = "";//区域ID
            string strB01values = "";
            string strB99values = "";
            string strzb02values = "";
            string strB04values = "";
            string strParent = "";
            if (System.Web.HttpContext.Current.Session["ds"] == null)
            {
                System.Web.HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
            }
            allInfo = request["allinfo"] == null ? "" : request["allinfo"];
            // Falls back to the allinfo already in the form context; a null from Get becomes an
            // empty string through the concatenation.
            if (allInfo == "") allInfo = ((PersistenceContext)form.Ctx).Get("allinfo") + "";
            if (allInfo != "")
            {
                // The first character is dropped, so the string must start with a separator, e.g.
                // "&unitid=U&nodeid=N..." becomes "unitid=U&nodeid=N...".
                allInfo = allInfo.Substring(1, allInfo.Length - 1);
                splitInfo = allInfo.Split('&');
                // Exactly seven &-separated parts are required, and any other count goes to the
                // error forward. Keys must match exactly, including the mixed-case strB04Values,
                // and unknown keys are ignored. A value that contains = keeps only its text before
                // the second =.
                if (splitInfo.Length == 7)
                {
                    for (int i = 0; i < splitInfo.Length; i++)
                    {
                        string[] spliti = splitInfo[i].Split('=');
                        if (spliti[0] == "unitid")
                        {
                            strunitid = spliti[1];
                        }
                        if (spliti[0] == "nodeid")
                        {
                            strnodeid = spliti[1];
                        }
                        if (spliti[0] == "strb01values")
                        {
                            strB01values = spliti[1];
                        }
                        if (spliti[0] == "strb99values")
                        {
                            strB99values = spliti[1];
                        }
                        if (spliti[0] == "strzb02values")
                        {
                            strzb02values = spliti[1];
                        }
                        if (spliti[0] == "strB04Values")
                        {
                            strB04values = spliti[1];
                        }
                        if (spliti[0] == "parentid")
                        {
                            strParent = spliti[1];
                        }
                    }

                    // BeginTransaction is called directly on the returned connection, so it must
                    // already be open; every write below goes through cmd so that it joins
                    // myTrans.
                    SqlConnection cn = DataSource.Connection();
                    SqlCommand cmd = new SqlCommand();
                    this.myTrans = cn.BeginTransaction();
                    cmd.Connection = cn;
                    cmd.Transaction = myTrans;
                    bool flagAdd;
                    string sql;
                    try
                    {
                        // An empty unit id means a new unit, and so does an id with no B01 row. In
                        // both cases a fresh GUID replaces it, so a supplied but unknown id is
                        // never kept.
                        if (strunitid == "")
                        {
                            strunitid = System.Guid.NewGuid().ToString();
                            AddB01(strunitid, strzb02values, strB01values, strB99values, strB04values, strParent, strnodeid, cmd);
                            flagAdd = true;
                        }
                        else
                        {
                            sql = "select B00 from B01 where B00='" + SqlStr(strunitid) + @"'";
                            // The existence check runs inside myTrans, on the same connection as
                            // the writes.
                            DataTable TmpTable = DataSource.ExecuteQuery(sql, myTrans);
                            if (TmpTable.Rows.Count > 0)
                            {
                                if (strzb02values != "")
                                {
                                    sql = "update ZB02 set ";
                                    // Each field is name￡value, e.g. "dmcpt￡Office" becomes
                                    // dmcpt='Office'. A field without ￡ has no element at index 1,
                                    // which throws and rolls back the whole save.
                                    string[] tmpStr1 = strzb02values.Split('Ж');
                                    for (int i = 0; i < tmpStr1.Length; i++)
                                    {
                                        string[] fldValues = tmpStr1[i].Split('￡');
                                        sql = sql + SqlName(fldValues[0]) + "='" + SqlStr(fldValues[1]) + "',";
                                    }
                                    sql = sql.TrimEnd(',') + " where Dmcod='" + strunitid + "'";
                                    // Only the exact value null, which the loop has quoted,
                                    // becomes SQL NULL; 'NULL' in any other case stays as text.
                                    sql = sql.Replace("'null'", "null");
                                    DataSource.ExecuteNonQuery(sql, cmd);
                                    if (SynExecute.isExistSyn("ZB02"))
                                    {
                                        SynExecute.executeSyn("ZB02", "dmcod", strunitid, cmd);
                                    }
                                }
                                if (strB01values != "")
                                {
                                    sql = "update B01 set ";
                                    string[] tmpStr1 = strB01values.Split('Ж');
                                    for (int i = 0; i < tmpStr1.Length; i++)
                                    {
                                        string[] fldValues = tmpStr1[i].Split('￡');
                                        sql = sql + SqlName(fldValues[0]) + "='" + SqlStr(fldValues[1]) + "',";
                                        // Each B01 field is appended as name,value; to the static
                                        // Unit.strLogNewB01, which the log step after commit
                                        // reads.
                                        Unit.strLogNewB01 += (fldValues[0] + "," + fldValues[1] + ";");
                                    }
                                    sql = sql.TrimEnd(',') + " where B00='" + strunitid + "'";
                                    sql = sql.Replace("'null'", "null");
                                    DataSource.ExecuteNonQuery(sql, cmd);
                                    if (strB04values != "")
                                    {
                                        // If a B04 row flagged B0499=1 already exists, it is
                                        // updated in place; otherwise AddB04 inserts a new flagged
                                        // row.
                                        bool IsCurUnitInfo = IsExistBS1("B04", "B0499", strunitid);
                                        if (IsCurUnitInfo)
                                        {
                                            UpdateB04BS(strunitid, strB04values, cmd);
                                        }
                                        else
                                        {
                                            string sqlkaipi = AddB04(strunitid, strB04values, cmd);
                                            if (!string.IsNullOrEmpty(sqlkaipi))
                                            {
                                                DataSource.ExecuteNonQuery(sqlkaipi);
                                            }
                                        }
                                    }
                                }
                                // The unit's ancestor rows are deleted and rebuilt from strParent
                                // in one batch, even when no field values were sent. Through
                                // addHiber's recursion, this also rewrites the chains of the
                                // unit's children.
                                sql = "Delete from ZB02_Hiber where Dmcod ='" + strunitid + "';\n";
                                sql += addHiber(strunitid, strParent, cmd);
                                DataSource.ExecuteNonQuery(sql, cmd);
                                // B99 is written last, and only when B99 values were sent.
                                ModifyB99(strunitid, strB99values, cmd);
                                flagAdd = false;
                            }
                            else//否则当做添加处理
                            {
                                strunitid = System.Guid.NewGuid().ToString();
                                AddB01(strunitid, strzb02values, strB01values, strB99values, strB04values, strParent, strnodeid, cmd);
                                flagAdd = true;
                            }
                        }
                        // The commit covers every write made through cmd; the sync and log steps
                        // below run after it and cannot undo the save.
                        myTrans.Commit();
                        cn.Close();

                        if (SynExecute.isExistSyn("B01"))
                        {
                            try
                            {
                                // A failed B01 sync is tried once more; if the retry also throws,
                                // the outer catch ends in the error forward.
                                SynExecute.executeSyn("B01", "B00", strunitid);
                            }
                            catch (Exception)
                            {
                                SynExecute.executeSyn("B01", "B00", strunitid);
                            }

                        }
                        //同步处理
                        try
                        {
                            HandleTypes handType;
                            // A new unit has no previous record, so the old-value log text is
                            // cleared.
                            if (flagAdd)
                            {
                                handType = HandleTypes.Add;
                                Unit.strLogOldB01B99 = "";
                            }
                            else
                            {
                                handType = HandleTypes.Modify;
                            }

                            // Records the change for the listed tables under the unit's node. If
                            // this throws, success is returned at once, skipping the change log,
                            // the unit types and the tree below.
                            DataSource.obbevikOperation("b01,b99,zb02,zb02_hiber,b01_node_r", strunitid, handType, strnodeid,"",true);
                        }
                        catch (Exception)
                        {
                            return mapping.FindForward("success");
                        }
                        DataOpType opType;
                        if (flagAdd)
                        {
                            opType = DataOpType.Add;
                        }
                        else
                        {
                            opType = DataOpType.Modify;
                        }
                        IevLog log = LogManage.getLogger(typeof(UpdateB01Action));
                        // The pattern needs at least one name,value; entry whose value is made
                        // only of word characters; "B0101,Office;" matches but "B0101,;" does not,
                        // so a log holding only empty values is not written.
                        Regex reg = new Regex(@",\w+;");

                        // The static log text is cleared only when it is written, so text that was
                        // not written stays for the next save.
                        if (reg.IsMatch(Unit.strLogNewB01) && Unit.strLogNewB01 != "")
                        {
                            log.DataModify(Unit.strLogNewB01, Unit.strLogOldB01B99, "B01", opType, strunitid);
                            Unit.strLogNewB01 = "";
                        }
                        if (reg.IsMatch(Unit.strLogNewB99) && Unit.strLogNewB99 != "")
                        {
                            log.DataModify(Unit.strLogNewB99, Unit.strLogOldB01B99, "B99", opType, strunitid);
                            Unit.strLogNewB99 = "";

                        }
                        // The shared old-value text is cleared after every save, whether or not
                        // anything was logged.
                        Unit.strLogOldB01B99 = "";
                    }
                    catch (Exception err)
                    {
                        // After Commit or Rollback the transaction's Connection is null, so
                        // Rollback runs only for failures before the commit; either way the
                        // message is put in error and the error forward is taken.
                        if (myTrans.Connection != null)
                        {
                            myTrans.Rollback();
                        }
                        cn.Close();
                        ((PersistenceContext)form.Ctx).Put("error", err.Message);
                        return mapping.FindForward("error");
                    }

                    //保存成功后，获取机构属性，供前台判断机构是否是团委或工会是否可用
                    sql = "select dbo.GetUnitTypeOfJB005('" + strunitid + @"') as utype";

                    // The unit types are read after the transaction has ended, so these queries
                    // see the committed data.
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        ((PersistenceContext)form.Ctx).Put("utype", dt.Rows[0].ItemArray[0].ToString());
                    }
                    sql = "select dbo.GetUnitType('" + strunitid + @"') as utype";

                    dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        ((PersistenceContext)form.Ctx).Put("utypeall", dt.Rows[0].ItemArray[0].ToString());
                    }

                    //直接查询下级单位树
                    string organsunit = request["organsunit"];
                    // organsunit=1 sends the saved unit's data to the organsunit forward instead
                    // of success, and the unitid context entry is then not set.
                    if (organsunit != null)
                    {
                        if (request["organsunit"].ToString() == "1")
                        {
                            dt = Unit.GetUnitByID(strunitid, strnodeid);
                            ((PersistenceContext)form.Ctx).Put("Units", dt);
                            // When organId is a GUID, the unit is linked to that D01 record once.
                            // Its key-unit flag is stored in D01_B01_R_R if that table exists, and
                            // a key unit is also written into D01.D0114.
                            if (WebCommon.IsGuid(org_id))
                            {
                                DataSource.ExecuteNonQuery(string.Format(@"
	            IF NOT EXISTS(SELECT 1 FROM dbo.D01_B01_R WHERE D00 = '{0}' and B00 = '{1}') 
	             INSERT INTO dbo.D01_B01_R
  	            ( RID, D00, B00 )
	            select newid(),'{0}','{1}'", org_id, strunitid));

                                // The flag row is deleted and inserted again, so saving with a
                                // different isKeyB01 replaces the old flag instead of adding a
                                // second one.
                                DataSource.ExecuteNonQuery(string.Format(@"
        IF EXISTS (SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID('D01_B01_R_R') AND type = 'U')
        BEGIN
            DELETE FROM dbo.D01_B01_R_R WHERE RID IN (SELECT RID FROM dbo.D01_B01_R WHERE D00 = '{0}' AND B00 ='{1}');
            INSERT INTO dbo.D01_B01_R_R
  		        ( RID, IsKeyB01 ) SELECT top 1 RID,{2} FROM dbo.D01_B01_R WHERE D00 ='{0}' AND B00 = '{1}'
        END
                        ", org_id, strunitid, flagIsKeyB01));
                                if (flagIsKeyB01 == 1)
                                { 
                                    DataSource.ExecuteNonQuery(string.Format(@"
	            UPDATE dbo.D01 SET D0114 ='{1}' WHERE D00 = '{0}'
	          ", org_id, strunitid));
                                }
                            }
                            return mapping.FindForward("organsunit");
                        }
                    }
                    ((PersistenceContext)form.Ctx).Put("unitid", strunitid);

                    string header = request["header"] == null ? "" : request["header"];


                    return mapping.FindForward("success");
                }
                else
                {
                    // Reached when allinfo did not split into seven parts.
                    return mapping.FindForward("error");
                }
            }
            else
            {
                return mapping.FindForward("error");
            }
        }

        #region "添加B01数据"
        /// <summary>
        /// Collects one SQL batch in strHistory and runs it on cmd. The batch first deletes any
        /// ZB02, B01 and s_SystemID_B01_R rows for the id. It then inserts ZB02 and, only when B01
        /// values were sent, B01, the system link row, the addHiber ancestor rows and B01_Node_R.
        /// If strzb02value is empty, only the three deletes run and no unit row is created.
        /// </summary>
        public void AddB01(string strunitid, string strzb02value, string strB01value,
            string strB99value, string strB04values, string strParent, string strnodeid, SqlCommand cmd)
        {
            string sql = "";
            string[] splitInfo, splitFld;
            String strunitid1 = strunitid, strzb02value1 = strzb02value, strB01value1 = strB01value, strB99value1 = strB99value;
            string fldNames = "";
            string fldValues = "";
            string strParent1 = strParent, strnodeid1 = strnodeid;
            int i;
            string dmcpt = "";
            String strHistory = string.Empty;

            sql = "delete from ZB02 where Dmcod='" + strunitid1 + "'";
            strHistory += sql + ";\n";
            sql = "delete from B01 where B00='" + strunitid1 + "'";
            strHistory += sql + ";\n";
            sql = "delete from s_SystemID_B01_R where B00='" + strunitid1 + "'";
            strHistory += sql + ";\n";
            if (strzb02value1 != "")
            {
                sql = "insert into ZB02(";
                fldNames = "Dmcod";
                // fldValues keeps an open quote: each field adds "','value" and the final "')"
                // closes it, so Dmcod X with dmcpt Office becomes values('X','Office').
                fldValues = "'" + strunitid1 + "";
                splitInfo = strzb02value1.Split('Ж');
                for (i = 0; i < splitInfo.Length; i++)
                {
                    splitFld = splitInfo[i].Split('￡');
                    if (splitFld[0].ToLower() == "dmcpt")
                    {
                        dmcpt = splitFld[1];
                    }
                    fldNames = fldNames + "," + SqlName(splitFld[0]);
                    fldValues = fldValues + "','" + SqlStr(splitFld[1]);
                }
                sql = sql + fldNames + ") values(" + fldValues + "')";
                strHistory += sql + ";\n";
                if (SynExecute.isExistSyn("ZB02"))
                {
                    // The SQL text returned by executeSynSQL is appended, so it runs in the same
                    // batch after the ZB02 insert.
                    strHistory += ";\n" + SynExecute.executeSynSQL("ZB02", "dmcod", strunitid, cmd);
                }

                if (strB01value1 != "")
                {
                    sql = "insert into B01(";
                    fldNames = "B00,BJXB0198";
                    // Every new B01 row gets BJXB0198 set to 1, ahead of the sent fields.
                    fldValues = "'" + strunitid1 + "','1";
                    splitInfo = strB01value1.Split('Ж');
                    for (i = 0; i < splitInfo.Length; i++)
                    {
                        splitFld = splitInfo[i].Split('￡');
                        fldNames = fldNames + "," + SqlName(splitFld[0]);
                        fldValues = fldValues + "','" + SqlStr(splitFld[1]);
                        Unit.strLogNewB01 += (splitFld[0] + "," + splitFld[1] + ";");
                    }
                    sql = sql + fldNames + ") values(" + fldValues + "')";
                    sql = sql.Replace("'null'", "null");
                    strHistory += sql + ";\n";

                    if (SynExecute.isExistSyn("B01"))
                    {
                    }
                    sql = "insert into s_SystemID_B01_R(rid,systemid,b00,nodeid)" +
                     "values('" + System.Guid.NewGuid().ToString() + "',";
                    // The link row always uses system id 2000 and the caller's node id.
                    sql += "'2000','" + strunitid + "','" + SqlStr(strnodeid) + "')";

                    strHistory += sql + ";\n";
                    strHistory += ";\n" + addHiber(strunitid1, strParent1, cmd);
                    sql = @"Insert into B01_Node_R(B00,NodeID,PK) Values('" + strunitid1 + "','" + SqlStr(strnodeid1) + "',1)";
                    sql = sql.Replace("'null'", "null");
                    strHistory += ";\n" + sql + ";\n";
                    if (SynExecute.isExistSyn("B99"))
                    {
                        strHistory += ";\n" + SynExecute.executeSynSQL("B99", "B00", strunitid, cmd);
                    }
                    try
                    {
                        // If building the B01 sync SQL throws, it is requested once more; a second
                        // failure propagates and rolls back the save.
                        strHistory += ";\n" + SynExecute.executeSynSQL("B01", "B00", strunitid, cmd);
                    }
                    catch (Exception)
                    {
                        strHistory += ";\n" + SynExecute.executeSynSQL("B01", "B00", strunitid, cmd);
                    }
                }
            }
            // Runs everything collected so far. AddB04 below runs its own insert, and its returned
            // text is only appended to strHistory, which is not run again.
            DataSource.ExecuteNonQuery(strHistory, cmd);
            if (!string.IsNullOrEmpty(strB04values))
            {
                strHistory += ";\n" + AddB04(strunitid, strB04values, cmd);
            }
            // B99 is written only when values were sent; its log text goes to Unit.strLogNewB99.
            if (!string.IsNullOrEmpty(strB99value))
            {
                ModifyB99(strunitid1, strB99value1, cmd);
            }
        }

        /// <summary>
        /// Returns SQL text, without running it, that inserts the ZB02_Hiber rows for strunitid.
        /// The parent becomes a level-1 row, and each row that Unit.GetAllParentCodes returns for
        /// the parent is copied with its DmParentLev plus one; a returned row (G, 1) becomes (U, G,
        /// 2). The text also rebuilds the rows of the unit's direct children under it.
        /// </summary>
        public string addHiber(string strunitid, string strParent, SqlCommand cmd)
        {

            string strParent1 = strParent, StrUnitId1 = strunitid;
            int nLev;

            DataTable dt, dt1;
            string strHistory = string.Empty, sql;
            if (strParent1 == "" || strParent1 == System.Guid.Empty.ToString())
            {
                strParent1 = System.Guid.Empty.ToString();
                // A top-level unit gets one level-0 row pointing at the empty GUID, and the early
                // return skips the child rebuild below.
                sql = @"insert into ZB02_Hiber(DmCod,DmParentCod,DmParentLev)  values('" + StrUnitId1 + "','" + System.Guid.Empty + "',0)";
                return sql;
            }
            // This runs inside myTrans, so the field must already hold the open transaction.
            dt = Unit.GetAllParentCodes(strParent1, "ZB02_Hiber", "ZB02", myTrans);
            sql = "insert into ZB02_Hiber(DmCod,DmParentCod,DmParentLev) values('" + StrUnitId1 + @"','" + SqlStr(strParent1) + "',1) ";
            strHistory += sql + ";\n";

            if (dt != null)
            {
                if (dt.Rows.Count != 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        String strValue = dt.Rows[i]["Dmcod"].ToString();
                        nLev = Convert.ToInt32(dt.Rows[i]["DmParentLev"]);

                        nLev++;
                        sql = " insert into ZB02_Hiber(DmCod,DmParentCod,DmParentLev) values('" + StrUnitId1 + "','" + strValue + "','" + nLev + "')";
                        strHistory += sql + ";\n";

                    }
                }
            }

            // Direct children are read from the rows as they are now, before any returned SQL
            // runs. Each child's rows are deleted and rebuilt by a recursive call with this unit
            // as parent, and that call handles the grandchildren in the same way.
            dt1 = DataSource.ExecuteQuery("select dmcod from zb02_hiber where dmparentcod='" + StrUnitId1 + "' and dmparentlev = 1"
                                            , myTrans);
            if (dt1.Rows.Count > 0)
            {
                string strUnitId2 = "";
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    strUnitId2 = dt1.Rows[i].ItemArray[0].ToString();
                    sql = "Delete from zb02_Hiber where Dmcod ='" + strUnitId2 + "'";
                    strHistory += sql + ";\n" + addHiber(strUnitId2, StrUnitId1, cmd) + "\n";
                }
            }

            return strHistory;
        }
        /// <summary>
        /// Updates the unit's B99 row if one exists and inserts it otherwise, using the same
        /// name￡value format and appending each field to Unit.strLogNewB99. An empty list does
        /// nothing, not even the sync.
        /// </summary>
        public void ModifyB99(string strunitid, string srb99values, SqlCommand cmd)
        {
            string sql = "";
            DataTable dt;
            string[] splitInfo, splitFld;
            string strunitid1 = strunitid, strb99value1 = srb99values;
            string fldNames = "";
            string fldValues = "";

            if (strb99value1 != "")
            {
                sql = "select * from B99 where B00='" + strunitid1 + @"'";
                // The existence check runs through cmd.Transaction, on the same connection and
                // transaction as the writes.
                dt = DataSource.ExecuteQuery(sql, cmd.Transaction);
                if (dt.Rows.Count > 0)
                {
                    sql = "update B99 set ";
                    splitInfo = strb99value1.Split('Ж');
                    for (int i = 0; i < splitInfo.Length; i++)
                    {
                        splitFld = splitInfo[i].Split('￡');
                        sql = sql + SqlName(splitFld[0]) + "='" + SqlStr(splitFld[1]) + "',";
                        Unit.strLogNewB99 += (splitFld[0] + "," + splitFld[1] + ";");
                    }
                    sql = sql.TrimEnd(',') + " where B00='" + strunitid1 + "'";
                    sql = sql.Replace("'null'", "null");
                    DataSource.ExecuteNonQuery(sql, cmd);
                }
                else
                {
                    sql = "insert into B99 (";
                    fldNames = "B00";
                    fldValues = "'" + strunitid1 + "";
                    splitInfo = strb99value1.Split('Ж');
                    for (int i = 0; i < splitInfo.Length; i++)
                    {
                        splitFld = splitInfo[i].Split('￡');
                        fldNames = fldNames + "," + SqlName(splitFld[0]);
                        fldValues = fldValues + "','" + SqlStr(splitFld[1]);
                        Unit.strLogNewB99 += (splitFld[0] + "," + splitFld[1] + ";");
                    }
                    sql = sql + fldNames + ") values(" + fldValues + "')";
                    sql = sql.Replace("'null'", "null");
                    DataSource.ExecuteNonQuery(sql, cmd);
                }


                if (SynExecute.isExistSyn("B99"))
                {
                    SynExecute.executeSyn("B99", "B00", strunitid, cmd);
                }
            }

        }

        /// <summary>
        /// Inserts one B04 row for the unit, with B0499=1 and an ID one above the unit's current
        /// maximum, but only when at least one sent value is neither empty nor the text null. The
        /// insert and the sync run here on cmd, and the returned string is always empty.
        /// </summary>
        public static string AddB04(string unitId, string strB04values, SqlCommand cmd)
        {
            String strSql = "";

            string fldName = "", fldValue = "";
            string[] splitInfo, splitFld;
            int i = 0;
            bool flagExistData = false;
            if (strB04values != "")
            {
                strSql = "insert into B04(";
                fldName = "B00,ID";
                // For a unit whose highest B04 ID is 3, the new row gets 4; a unit with no rows
                // gets 1.
                fldValue = "'" + unitId + "','" + GetMaxID("B04", unitId) + "";
                splitInfo = strB04values.Split('Ж');
                for (i = 0; i < splitInfo.Length; i++)
                {
                    splitFld = splitInfo[i].Split('￡');
                    fldName = fldName + "," + SqlName(splitFld[0]);
                    fldValue = fldValue + "','" + SqlStr(splitFld[1]);

                    // If every value is empty or null, strSql stays the bare prefix, which the
                    // check below treats as nothing to insert.
                    if (splitFld[1] != "" && splitFld[1] != "null")
                    {
                        flagExistData = true;
                    }
                }
                if (flagExistData)
                {
                    strSql = strSql + fldName + ",recordid,B0499) values(" + fldValue + "','" + System.Guid.NewGuid().ToString() + "',1)";
                    strSql = strSql.Replace("'null'", "null");
                }
            }
            if (strSql != "insert into B04(")
            {
                DataSource.ExecuteNonQuery(strSql, cmd);
                if (SynExecute.isExistSyn("B04"))
                {
                    SynExecute.executeSyn("B04", "B00", unitId, cmd);
                }
                return "";
            }
            return "";

        }
        /// <summary>
        /// Returns the highest ID under that B00 plus one; isNull turns the max of no rows into 0,
        /// so the first ID is 1.
        /// </summary>
        public static int GetMaxID(string tblName, string personid)
        {
            string sql = "";
            DataTable dt;
            int flag = 0;

            sql = "select isNull(max(ID),'0') from " + tblName + " where B00='" + personid + "'";
            dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                flag = Convert.ToInt32(dt.Rows[0].ItemArray[0]) + 1;
            }
            else
            {
                flag = 1;
            }
            return flag;
        }
        /// <summary>
        /// Updates only the unit's B04 rows flagged B0499=1 with the sent values, then runs the B04
        /// sync on the same command.
        /// </summary>
        public static void UpdateB04BS(string unitId, string strB04values, SqlCommand cmd)
        {
            string strSql = "";
            string[] splitInfo, splitFld;
            int i = 0;

            if (strB04values != "")
            {
                strSql = "update B04 set ";
                string[] tmpStr1 = strB04values.Split('Ж');
                for (i = 0; i < tmpStr1.Length; i++)
                {
                    splitInfo = tmpStr1[i].Split('￡');
                    strSql = strSql + SqlName(splitInfo[0]) + "='" + SqlStr(splitInfo[1]) + "',";
                }
                strSql = strSql.TrimEnd(',') + " where B00='" + unitId + "' and B0499=1";
                strSql = strSql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strSql, cmd);
                if (SynExecute.isExistSyn("B04"))
                {
                    SynExecute.executeSyn("B04", "B00", unitId, cmd);
                }
            }

        }
        /// <summary>
        /// True when tblName has at least one row with fldBS=1 for the unit. The table and column
        /// names are placed into the SQL as given, and the callers here pass fixed names.
        /// </summary>
        public static bool IsExistBS1(string tblName, string fldBS, string personid)
        {
            String strSql = "";
            strSql = "select * from " + tblName + " where " + fldBS + "=1 and B00='" + personid + "'";
            DataTable dtUnit = DataSource.ExecuteQuery(strSql);
            if (dtUnit.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }
        private static string SqlStr(string value)
        {
            // Doubles single quotes so that a value stays inside its '...' literal, e.g. it's
            // becomes it''s; null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }
        private static string SqlName(string name)
        {
            // Field names come from the request, so only letters, digits and underscores are
            // accepted. Anything else, or null, throws ArgumentException, which during a save
            // rolls the transaction back.
            if (name == null || !Regex.IsMatch(name, @"^\w+$"))
            {
                throw new ArgumentException("Invalid field name: " + name);
            }
            return name;
        }
        #endregion
        #endregion
    }
}
