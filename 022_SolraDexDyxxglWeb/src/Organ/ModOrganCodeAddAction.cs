/*
 * Gives an organisation a new parent (d0127) and a new level code inside one SQL transaction. It
 * updates d01 and partymana, rebuilds the organisation's partymana_hiber ancestor rows and,
 * recursively, those of its descendants. It then writes optional log-table snapshots, runs sync
 * hooks and dbo.SYNCHANGEDMLEVCOD, and commits. After the commit, DoObbevik receives the
 * accumulated LogModStr, and any failure there is ignored. The myTrans field links Execute and
 * addHiber, so addHiber must run only after Execute has begun the transaction.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using System.Data;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using System.Web;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class ModOrganCodeAddAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Set in Execute, and passed by addHiber to its reads (GetAllParentCodes and ExecuteQuery)
        /// alongside the command that carries the writes.
        /// </summary>
        public SqlTransaction myTrans;
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // urlParms is a comma-separated list read by position: organisation id, new parent
            // code, a date, then two parts that are joined into the new dmlevcod.
            string urlparams = request["urlParms"].ToString() == null ? "" : request["urlParms"].ToString();
            if (urlparams != "")
            {
                // Fewer than five items makes the indexing below throw, before any transaction is
                // opened.
                string[] urlparamsArr = urlparams.Split(',');
                string organid = urlparamsArr[0].ToString().Replace("'", "''");
                string organcode = urlparamsArr[1].ToString().Replace("'", "''");
                string organgetDate = urlparamsArr[2].ToString();
                string organreason = urlparamsArr[3].ToString().Replace("'", "''");
                string organreasonNo = urlparamsArr[4].ToString().Replace("'", "''");
                // For example, reason "AB" and number "12" give "AB12", which is written to
                // partymana.dmlevcod.
                string organApprovalCode = organreason + organreasonNo;

                string Logstr = "";
                string LogModStr = "";
                string sParentId = "";

                SqlConnection connection = DataSource.Connection();
                SqlCommand command = new SqlCommand();
                //开启事务并在执行相关操作时将myTrans传递给每个方法实例
                myTrans = connection.BeginTransaction();
                command.Connection = connection;
                command.Transaction = myTrans;
                try
                {
                    sParentId = DataSource.GetNearestParent(organid, "partymana_hiber");
                    // One batch sets the new parent in d01.d0127 and the new code in
                    // partymana.dmlevcod. It also deletes the organisation's old ancestor rows, so
                    // addHiber can insert fresh ones without duplicates.
                    string sql = "update d01 set d0127 ='" + organcode + "' where d00 ='" + organid + "'; ";
                    sql = sql + "update partymana set dmlevcod ='" + organApprovalCode + "' where dmcod ='" + organid + "'; ";
                    sql = sql + "Delete from partymana_Hiber where Dmcod ='" + organid + "'; ";
                    DataSource.ExecuteNonQuery(sql, command);

                    // Must follow the delete above. The rows of child organisations that point at
                    // organid are untouched by that delete, and addHiber uses them to find the
                    // subtree.
                    addHiber(organid, organcode, command);
                    // Each optional log table gets a copy of the row as it stands after the
                    // changes, tagged BSID 2 with the current user and time. A table that does not
                    // exist is skipped.
                    if(SimpleFunction.ifTableExists("log_partymana"))
                    {
                        sql="INSERT INTO dbo.log_partymana (BSID, Operater, LogDate, dmcod, dmcpt, dmksrq, dmparentcod, dmchact, dmparentcod_init, dmlev, dmlevcod, dmspell, NodeID) select 2,'"+(CommUtil.getUser() + "").Replace("'", "''")+"',getdate(),dmcod, dmcpt, dmksrq, dmparentcod, dmchact, dmparentcod_init, dmlev, dmlevcod, dmspell, NodeID from partymana where dmcod='" + organid + "'";
                        DataSource.ExecuteNonQuery(sql, command); 
                    }
                    if (SimpleFunction.ifTableExists("log_d01"))
                    {
                        sql = "INSERT INTO dbo.log_d01 ( BSID ,Operater ,LogDate ,D00 ,D0101 ,D0102 ,D0103 ,D0104 ,D0105 ,D0106 ,D0107 ,D0108, D0109 ,D0110 ,D0111 ,D0112 ,D0113 ,D0114 ,D0115 ,D0116 ,D0117 ,D0118 ,D0119 ,D0120 ,D0121 ,D0122 ,D0123 ,D0124 ,D0125 ,D0126 ,D0127 ,D0128 ,D0129 ,D0130 ,D0131 ,D0132 ,D0133 ,D0134 ,D0135 ,D0136 ,D0137 ,D0138 ,D0139 ,D0140 ,D0141 ,D0142 ,D0143 ,D0144 ,D0145 ,D0146 ,D0147 ,D0151 ,NodeID ) select 2,'" + (CommUtil.getUser() + "").Replace("'", "''") + "',getdate(),D00 ,D0101 ,D0102 ,D0103 ,D0104 ,D0105 ,D0106 ,D0107 ,D0108, D0109 ,D0110 ,D0111 ,D0112 ,D0113 ,D0114 ,D0115 ,D0116 ,D0117 ,D0118 ,D0119 ,D0120 ,D0121 ,D0122 ,D0123 ,D0124 ,D0125 ,D0126 ,D0127 ,D0128 ,D0129 ,D0130 ,D0131 ,D0132 ,D0133 ,D0134 ,D0135 ,D0136 ,D0137 ,D0138 ,D0139 ,D0140 ,D0141 ,D0142 ,D0143 ,D0144 ,D0145 ,D0146 ,D0147 ,D0151 ,NodeID from d01 where d00='" + organid + "'";
                        DataSource.ExecuteNonQuery(sql, command); 
                    }
                    if (SimpleFunction.ifTableExists("log_partymana_hiber"))
                    {
                        sql = "INSERT INTO dbo.Log_Partymana_Hiber ( BSID, Operater, LogDate,DmCod, DmParentCod, DmParentLev ) select 2,'" + (CommUtil.getUser() + "").Replace("'", "''") + "',getdate(),DmCod, DmParentCod, DmParentLev from partymana_hiber where dmcod='" + organid + "'";
                        DataSource.ExecuteNonQuery(sql, command); 
                    }

                    // LogModStr collects a ';'-separated record of the work done, which is later
                    // split into the statement list for the index step.
                    LogModStr = "组织对象码修改:" + organid + ";组织对象名称:" + organApprovalCode + ";";

                    if (SynExecute.isExistSyn("PARTYMANA"))
                    {
                        SynExecute.executeSyn("PARTYMANA", "dmcod", organid, command, ref Logstr);
                        LogModStr = LogModStr + Logstr + " @dmcod='" + organid + "';";
                    }
                    // The D01 sync is first keyed on D0111. If that throws, it is repeated keyed
                    // on D00.
                    if (SynExecute.isExistSyn("D01"))
                    {
                        try
                        {
                            SynExecute.executeSyn("D01", "D0111", organid, command, ref Logstr);
                            LogModStr = LogModStr + Logstr + " @D0111='" + organid + "';";
                        }
                        catch (Exception)
                        {
                            SynExecute.executeSyn("D01", "D00", organid, command, ref Logstr);
                            LogModStr = LogModStr + Logstr + " @D00='" + organid + "';";
                        }
                    }
                    // Runs last among the data changes, with 'D', inside the same transaction, and
                    // is recorded in LogModStr.
                    sql = "execute dbo.SYNCHANGEDMLEVCOD '" + organid + "','D'";
                    DataSource.ExecuteNonQuery(sql, command);
                    LogModStr = LogModStr + "dbo.SYNCHANGEDMLEVCOD '" + organid + "','D';";
                    // The commit comes before the close, and the index step below runs only after
                    // a successful commit.
                    myTrans.Commit();
                    connection.Close();
                    form.Ctx.Put("result", "successed");
                }
                catch (Exception)
                {
                    // SqlTransaction.Connection is null once the transaction has completed, so
                    // Rollback is called only while it is still pending.
                    if (myTrans.Connection != null)
                    {
                        myTrans.Rollback();
                    }
                    connection.Close();
                    return mapping.FindForward("error");
                }
                try
                {
                    // The three ids pair by position with the three tables and the three UPDATE
                    // handle types.
                    string[] modParams = { organid, organid, organid + "=" + organcode };
                    string tables = "d01,partymana,partymana_Hiber";
                    // LogModStr is passed through CommonsMethod.GetLastSignDelete with "," and
                    // then split on ';' into one entry per recorded statement.
                    string[] sqlZxs = CommonsMethod.GetLastSignDelete(LogModStr, ",").Split(';');
                    // Exceptions from the index step are swallowed, so the committed change still
                    // returns "success".
                    ObbevikCommon.DoObbevik(modParams, tables, sqlZxs, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.UPDATE, EnumCommon.HandleTypes.UPDATE, EnumCommon.HandleTypes.UPDATE }, true);
                }
                catch (Exception)
                {
                }

            }
            // An empty urlParms also reaches here and returns "success" with no database change.
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 组织变更的同时维护partymana_hiber及虚线对象表
        /// </summary>
        /// <param name="strorganid"></param>
        /// <param name="strParent"></param>
        public void addHiber(string strorganid, string strParent, SqlCommand cmd)
        {

            // Writes organid's ancestor rows. With no parent it writes one level-0 row whose
            // parent is Guid.Empty. Otherwise it writes a level-1 row for the direct parent, plus
            // one row for each row of dt, using that row's Dmcod at DmParentLev + 1.
            string strSql;
            string organid = strorganid;
            string parentCode = strParent;
            string tmpString = string.Empty;
            int i;
            // An empty parentCode and the Guid.Empty string are handled the same way.
            if (parentCode == "" || parentCode == Guid.Empty.ToString())
            {
                strSql = "insert into PartyMana_Hiber(DmCod,DmParentCod,DmParentLev)  values('" + organid + "','" + Guid.Empty + "',0)";
                DataSource.ExecuteNonQuery(strSql, cmd);
            }
            else
            {
                // For example, a dt row with DmParentLev 1 produces a row for organid at level 2.
                DataTable dt = Data.Unit.GetAllParentCodes(parentCode, "PartyMana_Hiber", "PartyMana", myTrans);

                strSql = "insert into PartyMana_Hiber(DmCod,DmParentCod,DmParentLev)  values('" + organid + "','" + parentCode + "',1) ";
                DataSource.ExecuteNonQuery(strSql, cmd);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            string parentcod = dt.Rows[j]["Dmcod"].ToString().Replace("'", "''");
                            i = Convert.ToInt32(dt.Rows[j]["DmParentLev"]);
                            i++;
                            strSql = " insert into PartyMana_Hiber(DmCod,DmParentCod,DmParentLev) values('" + organid + "','" + parentcod + "','" + i + "')";
                            // The inserts are collected into one batch separated by ";\n" and
                            // executed once.
                            tmpString = tmpString + strSql + ";\n";
                        }
                        DataSource.ExecuteNonQuery(tmpString, cmd);
                    }
                }
            }
            // Each direct child (a level-1 row pointing at organid) has its rows deleted and
            // rebuilt by a recursive call with organid as the parent. That call in turn reaches
            // the grandchildren, so the whole subtree picks up the new ancestry. The query runs
            // after organid's own rows are rewritten, so children see the new chain.
            DataTable dtThisOrgan = DataSource.ExecuteQuery("select dmcod from partymana_hiber where dmparentcod='" + organid + "' and dmparentlev=1", myTrans);
            if (dtThisOrgan.Rows.Count > 0)
            {
                string tempCod = "";
                for (int j = 0; j < dtThisOrgan.Rows.Count; j++)
                {
                    tempCod = dtThisOrgan.Rows[j].ItemArray[0].ToString().Replace("'", "''");
                    strSql = "Delete from PartyMana_Hiber where Dmcod ='" + tempCod + "'";
                    DataSource.ExecuteNonQuery(strSql, cmd);
                    addHiber(tempCod, organid, cmd);
                }
            }

        }
       

    }
}
