/*
 * Merges two duplicate person records. It reads the two ids and their system types from the
 * request, falling back to the form context, and passes them to the stored procedure S_share_A,
 * which reports which record was kept and which was removed. When the session system_id is "2000",
 * Filter4GB is run on each id against A01 before the merge, and the result for the removed record
 * later decides whether a delete is also sent under system "1011". The kept record's type then
 * decides whether the kept id goes back to the view as updateOne, is reported through
 * ReportConditions.ReportPerson, or both. The context gets result "1" on success or "0" if any
 * step throws, and control forwards to "success" in every case.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Collections;
using DAL.SqlHelper;
using System.Data.SqlClient;
using SolraDex.DataShare.Data;
using DataSource = SolraDex.DataShare.Data.DataSource;
using SolraDex.ezWeb.Log;
using SolraDex.DataShare.Data.Common;
using SolraDex.DataShare.Data.ZuzhiGuanxi;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.DataShare.Web.Person
{
	/// <summary>
	/// Action whose form.Ctx carries both the inputs and the outputs (result, updateOne) read by
	/// the view.
	/// </summary>
	public class SharePersonAction : Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
        {
            // Stays true only when all four inputs (firstid, secondid, firsttype, secondtype) are
            // found in the request or the context; if any is missing, the merge is skipped and no
            // result key is written.
            bool flag = true;
            // Kept record's id, filled from the @Save_A00 output parameter after the procedure
            // runs.
            Guid new_a00 = Guid.Empty;
            // System type of the kept record's side; selects the follow-up in the second switch.
            string type = "";

            // Removed record's id, filled from the @Delete_A00 output parameter.
            Guid delete_a00 = Guid.Empty;
            // System type of the removed record's side; selects which delete branch runs in the
            // first switch.
            string systemid = "";

            // The file name carries a fresh Guid, so each request writes its own log file.
            WriteLog logErr = new WriteLog(HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\DY\\", "错误日志合并人员" + Guid.NewGuid().ToString() + ".txt");
            logErr.WriteLoge("start log");

            // Appending "" turns a missing request value (null) into an empty string, so one == ""
            // test covers both cases; the same fallback to form.Ctx is used for each of the four
            // inputs.
            string firstPerson = request["firstid"] + "";
            if (firstPerson == "")
            {
                firstPerson = (form.Ctx.Get("firstid") + "");
                if (firstPerson == "")
                    flag = false;
            }

            string secondPerson = request["secondid"] + "";
            if (secondPerson == "")
            {
                secondPerson = (form.Ctx.Get("secondid") + "");
                if (secondPerson == "")
                    flag = false;
            }

            string firstType = request["firsttype"] + "";
            if (firstType == "")
            {
                firstType = (form.Ctx.Get("firsttype") + "");
                if (firstType == "")
                    flag = false;
            }

            string secondType = request["secondtype"] + "";
            if (secondType == "")
            {
                secondType = (form.Ctx.Get("secondtype") + "");
                if (secondType == "")
                    flag = false;
            }

            // The session node_id read here is replaced on the next two lines by the string form
            // of new Guid(), and that replacement is what goes into @NodeID.
            string nodeid = HttpContext.Current.Session["node_id"] + "";
            Guid guidempty= new Guid();
            nodeid = guidempty.ToString();
            logErr.WriteLoge("firstPerson：" + firstPerson);
            logErr.WriteLoge("firstType：" + firstType);
            logErr.WriteLoge("secondPerson：" + secondPerson);
            logErr.WriteLoge("secondType：" + secondType);

            //////////////如果是国家局，则公正锁定
            string system_id = HttpContext.Current.Session["system_id"] + "";
            
            // Changed only when system_id is "2000"; true when Filter4GB returned a table for the
            // record that ends up removed.
            bool IsinGB = false;
            // Both stay null unless system_id is "2000", so IsinGB stays false outside that
            // system.
            Hashtable hstable4GBFirst = null, hstable4GBSecond = null;

            // Both ids are checked before the stored procedure runs, while both records still
            // exist; AppVariable.conn is given a new connection first.
            if (system_id == "2000")
            {
                logErr.WriteLoge("Filter4GBbegin：");
                AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                string[] strArray = new string[1] { firstPerson };
                hstable4GBFirst = FunctionTableRelationSend.Filter4GB(strArray, "A01");
                strArray = new string[1] { secondPerson };
                hstable4GBSecond = FunctionTableRelationSend.Filter4GB(strArray, "A01");
                logErr.WriteLoge("Filter4GBover：");
            }

            // When flag is false the whole merge is skipped and result is left unset.
            if (flag)
            {
                try
                {
                    #region Method_1
                    // The Guid constructor throws FormatException for an id that is not a Guid;
                    // the catch below turns that into result "0".
                    SqlParameter prmNodeID = new SqlParameter();
                    prmNodeID.DbType = DbType.Guid;
                    prmNodeID.Direction = ParameterDirection.Input;
                    prmNodeID.ParameterName = "@NodeID";
                    prmNodeID.Value = new Guid(nodeid);

                    SqlParameter prmFirstA00 = new SqlParameter();
                    prmFirstA00.DbType = DbType.Guid;
                    prmFirstA00.Direction = ParameterDirection.Input;
                    prmFirstA00.ParameterName = "@FirstA00";
                    prmFirstA00.Value = new Guid(firstPerson);

                    SqlParameter prmFirstSystem = new SqlParameter();
                    prmFirstSystem.DbType = DbType.String;
                    prmFirstSystem.Direction = ParameterDirection.Input;
                    prmFirstSystem.ParameterName = "@FirstSystem";
                    prmFirstSystem.Value = firstType;

                    SqlParameter prmSecondA00 = new SqlParameter();
                    prmSecondA00.DbType = DbType.Guid;
                    prmSecondA00.Direction = ParameterDirection.Input;
                    prmSecondA00.ParameterName = "@SecondA00";
                    prmSecondA00.Value = new Guid(secondPerson);

                    SqlParameter prmSecondSystem = new SqlParameter();
                    prmSecondSystem.DbType = DbType.String;
                    prmSecondSystem.Direction = ParameterDirection.Input;
                    prmSecondSystem.ParameterName = "@SecondSystem";
                    prmSecondSystem.Value = secondType;

                    // The procedure writes the kept id into @Save_A00 and the removed id into
                    // @Delete_A00; the Guid.Empty values assigned here are replaced by those
                    // outputs.
                    SqlParameter prmNew_A00 = new SqlParameter();
                    prmNew_A00.DbType = DbType.Guid;
                    prmNew_A00.Direction = ParameterDirection.Output;
                    prmNew_A00.ParameterName = "@Save_A00";
                    prmNew_A00.Value = new_a00;

                    SqlParameter prmDelete_A00 = new SqlParameter();
                    prmDelete_A00.DbType = DbType.Guid;
                    prmDelete_A00.Direction = ParameterDirection.Output;
                    prmDelete_A00.ParameterName = "@Delete_A00";
                    prmDelete_A00.Value = delete_a00;

                    SqlParameter[] parameters = new SqlParameter[7] { prmNodeID, prmFirstA00, prmFirstSystem, prmSecondA00, prmSecondSystem, prmNew_A00, prmDelete_A00 };
                    SqlHelper.strConnection = ConfigurationSettings.AppSettings["DBConStr"];
                    // The scalar return value is ignored; only the two output parameters are read
                    // afterwards.
                    SqlHelper.ExecuteScalar(CommandType.StoredProcedure, "S_share_A", parameters);


                    // Reading Value after the call gives the procedure's outputs; if one comes
                    // back as DBNull, ToString gives "" and the Guid constructor throws, ending in
                    // result "0".
                    new_a00 = new Guid(prmNew_A00.Value.ToString());
                    delete_a00 = new Guid(prmDelete_A00.Value.ToString());

                    // Both branches below overwrite type, so this query's value is not used
                    // further; it still runs, and if it throws, the merge ends in result "0".
                    type = SqlHelper.ExecuteScalar(CommandType.Text, "select BJXA0198 from A01 where a00='" + new_a00 + "'").ToString();

                    // Compared as Guids, so the case or format in which firstid was sent does
                    // not affect which branch is taken.
                    if (new_a00 == new Guid(firstPerson))
                    {
                        // Example: if the procedure kept the first record, type = firstType (kept
                        // side) and systemid = secondType (removed side), and IsinGB follows
                        // hstable4GBSecond, the removed record's check.
                        type = firstType;
                        systemid = secondType;
                        if (system_id == "2000")//如果是国家局，则公正锁定
                        {
                            if (hstable4GBSecond != null)
                            {
                                IsinGB = true;
                            }
                            else
                            {
                                IsinGB = false;
                            }
                        }
                    }
                    else
                    {
                        // Mirror case: the second record was kept, so the first record's type and
                        // Filter4GB result govern the removal.
                        type = secondType;
                        systemid = firstType;                        
                        if (system_id == "2000")//如果是国家局，则公正锁定
                        {
                            if (hstable4GBFirst != null)
                            {
                                IsinGB = true;
                            }
                            else
                            {
                                IsinGB = false;
                            }
                        }
                    }

                    logErr.WriteLoge("SaveOne：" + new_a00);
                    logErr.WriteLoge("DeleteOne：" + delete_a00);

              
                    #endregion

                    #region Method_2

                    // The shared AppVariable settings (connection, log path, photo path) are
                    // assigned before the DataSource and ReportConditions calls below.
                    AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                    AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                    AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";
                    string a00 = new_a00.ToString();
                    // Only the removed id is sent for deletion; a00 holds the kept id for the
                    // second switch.
                    string[] a00Array = new string[1] { delete_a00.ToString() };
                    // Defaults to true, so outside system "2000" every guarded send below runs; in
                    // "2000" it follows ObbevikCommon.CheckRuleOfCurrentNode().
                    bool IsObbevikSysUserCheckRule = true;
                    if (system_id == "2000")
                    {
                        IsObbevikSysUserCheckRule = ObbevikCommon.CheckRuleOfCurrentNode();
                    }
                    // DataSource.systemid is static and is switched to "1011" and back to "2000"
                    // inside this switch; the lock makes other code that locks the same type
                    // object wait until the value is restored.
                    lock (typeof(DataSource))
                    switch (systemid)
                    {
                        // Removed side of type "1": a delete goes out under system "1011" only
                        // when IsinGB and the rule check both hold, and the finally puts "2000"
                        // back even if the send throws.
                        case "1":

                            DataSource.systemid = "1011";
                            try
                            {
                                if (IsinGB)//如果是国家局，则公正锁定
                                {
                                    if (IsObbevikSysUserCheckRule)
                                    {
                                        DataSource.obbevikOperation("a01", a00Array[0], EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                                    }
                                }
                            }
                            finally
                            {
                                DataSource.systemid = "2000";
                            }

                            break;

                        // Type "2": a single delete under the current DataSource.systemid, guarded
                        // only by the rule check.
                        case "2":
                            if (IsObbevikSysUserCheckRule)
                            {
                                DataSource.obbevikOperation("a01", a00Array[0], EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                            }
                            break;
                        // Type "3" does both: the IsinGB-guarded send under "1011", then, after
                        // "2000" is restored, a second send of the same delete. Any other systemid
                        // matches no case and sends nothing.
                        case "3":
                            DataSource.systemid = "1011";
                            try
                            {
                                if (IsinGB)//如果是国家局，则公正锁定
                                {
                                    if (IsObbevikSysUserCheckRule)
                                    {
                                        DataSource.obbevikOperation("a01", a00Array[0], EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                                    }
                                }
                            }
                            finally
                            {
                                DataSource.systemid = "2000";
                            }
                            if (IsObbevikSysUserCheckRule)
                            {
                                DataSource.obbevikOperation("a01", a00Array[0], EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                            }
                            break;
                    }

                    // Switches on the kept side's type: "1" returns the kept id as updateOne, "2"
                    // reports it when the rule check passes, "3" does both, and any other value
                    // does neither.
                    switch (type)
                    {
                        case "1"://源人员删除
                            form.Ctx.Put("updateOne", a00.ToString());
                            break;
                        case "2"://目的备案人员删除    如果是备案人员保留目的库的人员主键                           
                            if (IsObbevikSysUserCheckRule)
                            {
                                ReportConditions.ReportPerson(a00);
                            }
                            break;

                        case "3":                            
                            if (IsObbevikSysUserCheckRule)
                            {
                                ReportConditions.ReportPerson(a00);
                            }
                            form.Ctx.Put("updateOne", a00);
                            break;
                    }


                    #endregion


                    // Reached only if every step above completed without throwing.
                    form.Ctx.Put("result", "1");
                    IevLog logger = LogManage.getLogger(typeof(SharePersonAction));
                    // Two audit entries are written: the kept id as a modification and the removed
                    // id as a deletion.
                    logger.DataModify("删除重复人员-->updatePerson:" + new_a00.ToString(), "", "A01", DataOpType.MOD, new_a00.ToString());
                    logger.DataModify("删除重复人员-->deletePerson:" + delete_a00.ToString(), "", "A01", DataOpType.DEL, delete_a00.ToString());
                }
                catch (Exception err)
                {
                    // Only the exception message is logged, to this request's file; the view sees
                    // result "0".
                    logErr.WriteLoge("发生错误：" + err.Message.ToString());
                    form.Ctx.Put("result", "0");
                }
            }
            // The same forward is used whether or not the merge ran; the view tells the outcomes
            // apart by result.
            return mapping.FindForward("success");
        }
	}
}
