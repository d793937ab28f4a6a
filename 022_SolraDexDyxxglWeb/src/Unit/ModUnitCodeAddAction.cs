/*
 * Moves a unit under a new parent and gives it a new code. All writes run in one transaction:
 * b01.b0144b, zb02.dmlevcod, and a rebuild of the unit's rows in zb02_hiber together with those of
 * every unit below it. If sync procedures are configured for ZB02 or B01, they run inside the same
 * transaction. After the commit, the changes to the three tables are sent on through
 * ObbevikCommon.DoObbevik. addHiber reads the shared myTrans field, so it only works while
 * Execute's transaction is open.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using NVelocity.Context;
using NVelocity;
using System.Data.SqlClient;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class ModUnitCodeAddAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Execute assigns this field and addHiber reads it, so that addHiber's reads see rows
        /// written earlier in the same uncommitted transaction.
        /// </summary>
        public SqlTransaction myTrans;
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string urlParms = request["urlParms"] ?? "";
            if (urlParms != "")
            {
                // urlParms needs at least five comma-separated parts. These reads happen before
                // the try block, so an index error is not caught here.
                string[] arrParms = urlParms.Split(',');
                //选定要修改的单位id
                string unitid = arrParms[0].ToString();
                //选定单位的新的隶属单位id
                string unitup = arrParms[1].ToString();
                //选定要修改的单位的新的码
                string unitcode = arrParms[2].ToString();
                //new单位的本位码的前3
                string unitcode0 = arrParms[3].ToString();
                //new单位的本位码的后3
                string unitcode2 = arrParms[4].ToString();
                //拼接成新的单位码
                string unitcodenew = unitcode0 + unitcode2;

                // The unit's previous parent, taken from zb02_hiber before anything is changed.
                string oldUnitup = DataSource.GetNearestParent(unitid, "zb02_hiber");
                //关联单位
                string syn_unitid = "";
                string syn_unitid2 = "";
                string logSql = string.Empty;
                //更新
                SqlConnection myConnection = DataSource.Connection();
                SqlCommand myCommand = new SqlCommand();
                myTrans = myConnection.BeginTransaction();
                myCommand.Connection = myConnection;
                myCommand.Transaction = myTrans;
                try
                {
                    //「更新现有单位到新的隶属单位中」
                    string sql = "update b01 set b0144b ='" + unitup.Replace("'", "''") + "' where b00 ='" + unitid.Replace("'", "''") + "' ";
                    // The three statements are collected into one text separated by ";\n" and run
                    // once on the transactional command.
                    logSql = logSql + sql + ";\n";
                    sql = "update zb02 set dmlevcod ='" + unitcodenew.Replace("'", "''") + "' where dmcod ='" + unitid.Replace("'", "''") + "' ";
                    logSql = logSql + sql + ";\n";
                    // The unit's old ancestor rows are removed so that addHiber can write them
                    // again for the new parent.
                    sql = "Delete from ZB02_Hiber where Dmcod ='" + unitid.Replace("'", "''") + "'";
                    logSql = logSql + sql + ";\n";
                    DataSource.ExecuteNonQuery(logSql, myCommand);
                    //在zb02_hiber中新维护一套关系
                    addHiber(unitid, unitup, myCommand);

                    //执行可能存在的关联单位同步
                    if (SynExecute.isExistSyn("ZB02")) {
                        SynExecute.executeSyn("ZB02", "dmcod", unitid, myCommand, ref syn_unitid2);
                        syn_unitid = syn_unitid + syn_unitid2 + " @dmcod='" + unitid.Replace("'", "''") + "',";
                    }
                    if (SynExecute.isExistSyn("B01")) {
                        // The B0111 key is tried first. If it throws for any reason, the same sync
                        // runs again keyed on B00.
                        try {
                            SynExecute.executeSyn("B01", "B0111", unitid, myCommand, ref syn_unitid2);
                            syn_unitid = syn_unitid + syn_unitid2 + " @B0111='" + unitid.Replace("'", "''") + "',";
                        } catch (Exception) {
                            SynExecute.executeSyn("B01", "B00", unitid, myCommand, ref syn_unitid2);
                            syn_unitid = syn_unitid + syn_unitid2 + " @B00='" + unitid.Replace("'", "''") + "',";
                        }
                    }
                    // The commit happens before notifications are sent. A failure in the
                    // notification block still forwards "success" and keeps the committed change.
                    myTrans.Commit();
                    myConnection.Close();
                    form.Ctx.Put("result", "successed");

                    try
                    {
                        // The arrays line up by position: b01 edit by unitid, zb02 edit by unitid,
                        // and zb02_hiber add keyed as "unitid=parent".
                        string[] _Ids = new string[] { unitid, unitid, unitid + "=" + unitup };
                        string _Tables = "b01,zb02,zb02_hiber";
                        string[] _Columns = DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(syn_unitid,",").Split(',');
                        ObbevikCommon.DoObbevik(_Ids, _Tables, _Columns, new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] {
                                    DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Edit,
                                    DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Edit,
                                    DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Add
                        }, true);
                    }catch(Exception){ return mapping.FindForward("success"); }
                    return mapping.FindForward("success");
                }
                catch (Exception e)
                {
                    // After Commit or Rollback the transaction's Connection becomes null, so a
                    // transaction that is already finished is not rolled back again.
                    if (myTrans.Connection != null)
                    {
                        myTrans.Rollback();
                    }
                    myConnection.Close();
                    return mapping.FindForward("error");
                }
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Writes one zb02_hiber row for each ancestor of strorganid at its level, then rebuilds
        /// every direct child's rows under this unit, recursing through the whole subtree. For
        /// example, if a row returned for the parent has DmParentLev 2, the unit gets that code at
        /// level 3, and the parent itself is written at level 1. The caller must already have
        /// deleted this unit's own rows.
        /// </summary>
        public void addHiber(string strorganid, string strParent,  SqlCommand cmd) {
            string strSql;
            string strorganCodeid = strorganid;
            string strParentCodeid = strParent;
            // When the parent is empty or Guid.Empty, the unit gets a single row with Guid.Empty
            // as parent at level 0.
            if (strParentCodeid == "" || strParentCodeid == Guid.Empty.ToString()) {
                strSql = "insert into zb02_Hiber(DmCod,DmParentCod,DmParentLev)  values('" + strorganCodeid.Replace("'", "''") + "','" + Guid.Empty + "',0)";
                DataSource.ExecuteNonQuery(strSql, cmd);
            } else {
                // Passing myTrans makes the lookup read through the open transaction.
                DataTable dt = Data.Unit.GetAllParentCodes(strParentCodeid,"zb02_Hiber","zb02",myTrans);
                int i;
                strSql = "insert into zb02_Hiber(DmCod,DmParentCod,DmParentLev) values('" + strorganid.Replace("'", "''") + "','" + strParentCodeid.Replace("'", "''") + "',1) ";
                DataSource.ExecuteNonQuery(strSql, cmd);
                if (dt != null) {
                    if (dt.Rows.Count > 0) {
                        for (i = 0; i < dt.Rows.Count; i++) {
                            string strDmcod = dt.Rows[i]["Dmcod"].ToString();
                            int DmParentLev = System.Convert.ToInt32(dt.Rows[i]["DmParentLev"]);
                            DmParentLev++;
                            // The level is written as a quoted string value.
                            strSql = " insert into zb02_Hiber(DmCod,DmParentCod,DmParentLev) values('" + strorganCodeid.Replace("'", "''") + "','" + strDmcod.Replace("'", "''") + "','" + DmParentLev + "')";
                            DataSource.ExecuteNonQuery(strSql, cmd);
                        }
                    }
                }
            }
            // Direct children are the rows that point at this unit at level 1. Each child's rows
            // are deleted and rebuilt with this unit as parent, so their levels shift with the
            // moved unit.
            System.Data.DataTable dt1 = Data.DataSource.ExecuteQuery("select dmcod from zb02_hiber where dmparentcod='" + strorganCodeid.Replace("'", "''") + "' and dmparentlev = 1", myTrans);
            if (dt1.Rows.Count > 0) {
                string strdmcod = "";
                for (int i = 0; i < dt1.Rows.Count; i++) {
                    strdmcod = dt1.Rows[i].ItemArray[0].ToString();
                    strSql = "Delete from zb02_Hiber where Dmcod ='" + strdmcod.Replace("'", "''") + "'";
                    DataSource.ExecuteNonQuery(strSql, cmd);
                    addHiber(strdmcod, strorganCodeid, cmd);
                }
            }

        }
    }
}
