/*
 * Merges two duplicate unit records in the same way as the person merge, using S_share_B over B01,
 * with two extra steps. Before merging, it counts zb02_hiber rows in which either unit is the
 * direct parent of the other, and if any exist it stops with a "*"-prefixed message instead of
 * merging. After the deletes, the kept unit's type picks a target system code, and
 * FunctionTableRelationSend is given an Initial action that calls SynB01_Change_B00 with the kept
 * and removed ids. That action is created once for a four-character code and twice, for 2000 and
 * 1011, otherwise. Results reach the view through the form context keys result and updateOne.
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

namespace SolraDex.DataShare.Web.Unit
{
	/// <summary>
	/// Action whose form.Ctx carries both the inputs and the outputs (result, updateOne) read by
	/// the view.
	/// </summary>
	public class ShareUnitAction : Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
        {
            // Stays true only when all four inputs are found in the request or the context;
            // otherwise nothing is merged and result is not written.
            bool flag = true;
            Guid new_b00 = Guid.Empty;
            string type = "";

            Guid delete_b00 = Guid.Empty;
            string systemid = "";

            // Log file named as in the person merge, with a fresh Guid for each request.
            WriteLog logErr = new WriteLog(HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\DY\\", "错误日志合并人员" + Guid.NewGuid().ToString() + ".txt");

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

            // As in the person merge, the session node_id is replaced by the string form of new
            // Guid() before it is used for @NodeID.
            string nodeid = HttpContext.Current.Session["node_id"] + "";
            Guid guidempty = new Guid();
            nodeid = guidempty.ToString();
            //////////////如果是国家局，则公正锁定
            bool IsObbevikSysUserCheckRule = true;
            // Here the rule check is taken at the start, from the session key "SYSTEM_ID", while
            // the Filter4GB branch below reads "system_id".
            if (HttpContext.Current.Session["SYSTEM_ID"] + "" == "2000")
            {
                IsObbevikSysUserCheckRule = ObbevikCommon.CheckRuleOfCurrentNode();
            }
            
            ////////////////如果是国家局，则公正锁定
            string system_id = HttpContext.Current.Session["system_id"] + "";
            // Changed only when system_id is "2000"; true when Filter4GB returned a table for the
            // unit that ends up removed.
            bool IsinGB = false;
            Hashtable hstable4GBFirst = null, hstable4GBSecond = null;

            // Each id is filtered against B01 before the merge, while both units still exist.
            if (system_id == "2000")
            {
                AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                string[] strArray = new string[1] { firstPerson };
                hstable4GBFirst = FunctionTableRelationSend.Filter4GB(strArray, "B01");
                strArray = new string[1] { secondPerson };
                hstable4GBSecond = FunctionTableRelationSend.Filter4GB(strArray, "B01");

            }

            // When flag is false the whole merge is skipped and result is left unset.
            if (flag)
            {
                try
                {

                    // A separate connection for the hierarchy check; the finally closes it whether
                    // or not the query throws.
                    SqlConnection cnn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);

                    cnn.Open();

                    // AND binds tighter than OR, so this counts rows where first sits directly
                    // under second or second directly under first. Example: a row with dmcod =
                    // first and dmparentcod = second gives 1, which blocks the merge.
                    string sqlStr = "select count(*) from zb02_hiber where dmcod=@firstid and dmparentcod=@secondid or dmcod=@secondid and dmparentcod=@firstid";
                    SqlCommand comm = cnn.CreateCommand();
                    comm.CommandText = sqlStr;
                    comm.Parameters.AddWithValue("@firstid", firstPerson);
                    comm.Parameters.AddWithValue("@secondid", secondPerson);
                    object obj;
                    try
                    {
                        obj = comm.ExecuteScalar();
                    }
                    finally
                    {
                        cnn.Close();
                    }
                    // The early return leaves a "*"-prefixed message as the result.
                    if (obj.ToString() != "0")
                    {
                        form.Ctx.Put("result", "*不能合并有上下级关系的两个单位!");
                        return mapping.FindForward("success");
                    }

                    #region Method_1
                    // Same parameter set as the person merge, with B00 names for S_share_B; an id
                    // that is not a Guid throws here and ends in result "0".
                    SqlParameter prmNodeID = new SqlParameter();
                    prmNodeID.DbType = DbType.Guid;
                    prmNodeID.Direction = ParameterDirection.Input;
                    prmNodeID.ParameterName = "@NodeID";
                    prmNodeID.Value = new Guid(nodeid);

                    SqlParameter prmFirstA00 = new SqlParameter();
                    prmFirstA00.DbType = DbType.Guid;
                    prmFirstA00.Direction = ParameterDirection.Input;
                    prmFirstA00.ParameterName = "@FirstB00";
                    prmFirstA00.Value = new Guid(firstPerson);

                    SqlParameter prmFirstSystem = new SqlParameter();
                    prmFirstSystem.DbType = DbType.String;
                    prmFirstSystem.Direction = ParameterDirection.Input;
                    prmFirstSystem.ParameterName = "@FirstSystem";
                    prmFirstSystem.Value = firstType;

                    SqlParameter prmSecondA00 = new SqlParameter();
                    prmSecondA00.DbType = DbType.Guid;
                    prmSecondA00.Direction = ParameterDirection.Input;
                    prmSecondA00.ParameterName = "@SecondB00";
                    prmSecondA00.Value = new Guid(secondPerson);

                    SqlParameter prmSecondSystem = new SqlParameter();
                    prmSecondSystem.DbType = DbType.String;
                    prmSecondSystem.Direction = ParameterDirection.Input;
                    prmSecondSystem.ParameterName = "@SecondSystem";
                    prmSecondSystem.Value = secondType;

                    // The procedure writes the kept id into @Save_B00 and the removed id into
                    // @Delete_B00; the values assigned here are replaced by those outputs.
                    SqlParameter prmNew_A00 = new SqlParameter();
                    prmNew_A00.DbType = DbType.Guid;
                    prmNew_A00.Direction = ParameterDirection.Output;
                    prmNew_A00.ParameterName = "@Save_B00";
                    prmNew_A00.Value = new_b00;

                    SqlParameter prmDelete_A00 = new SqlParameter();
                    prmDelete_A00.DbType = DbType.Guid;
                    prmDelete_A00.Direction = ParameterDirection.Output;
                    prmDelete_A00.ParameterName = "@Delete_B00";
                    prmDelete_A00.Value = delete_b00;

                    SqlParameter[] parameters = new SqlParameter[7] { prmNodeID, prmFirstA00, prmFirstSystem, prmSecondA00, prmSecondSystem, prmNew_A00, prmDelete_A00 };
                    SqlHelper.strConnection = ConfigurationSettings.AppSettings["DBConStr"];
                    // The scalar return value is ignored; only the output parameters are read
                    // afterwards.
                    SqlHelper.ExecuteScalar(CommandType.StoredProcedure, "S_share_B", parameters);


                    // A DBNull output gives "" from ToString, which makes the Guid constructor
                    // throw and ends in result "0".
                    new_b00 = new Guid(prmNew_A00.Value.ToString());
                    delete_b00 = new Guid(prmDelete_A00.Value.ToString());

                    // Joins BJXB0198 and BJXB0199 into one string, with NULL counted as 0; for
                    // example, 1 and NULL give "10".
                    type = SqlHelper.ExecuteScalar(CommandType.Text, "select convert(varchar(100),isNull(BJXB0198,0))+convert(varchar(100),isNull(BJXB0199,0)) from B01 where b00='" + new_b00 + "'").ToString();

                    // Maps "10" to "2", "01" to "1" and "11" to "3"; any other string, such as
                    // "00", stays as it is.
                    switch (type)
                    {
                        case "10":
                            type = "2";
                            break;
                        case "01":
                            type = "1";
                            break;
                        case "11":
                            type = "3";
                            break;
                    }

                    // Compared as Guids, as in the person merge. Either branch sets type again
                    // from the request types.
                    if (new_b00 == new Guid(firstPerson))
                    {
                        // The first unit was kept, so the second unit's type and Filter4GB result
                        // govern the delete.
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
                        // Mirror case: the second unit was kept, so the first unit's type and
                        // check apply.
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



                    // The lock guards the static DataSource.systemid while it is set to "1011".
                    // The finally puts "2000" back for types "1" and "3" even if a send throws,
                    // which the resets inside those cases would not do on an exception.
                    lock (typeof(DataSource))
                    {
                    try
                    {
                    switch (systemid)
                    {
                        // Deletes name table B01 and delete_b00; for type "1" only the
                        // IsinGB-guarded send under "1011" runs.
                        case "1":
                            DataSource.systemid = "1011";
                            if (IsinGB)//如果是国家局，则公正锁定
                            {
                                if (IsObbevikSysUserCheckRule)
                                {
                                    DataSource.obbevikOperation("B01", delete_b00.ToString(), EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                                }
                            }
                            DataSource.systemid = "2000";

                            break;

                        // Type "2": one delete under the current DataSource.systemid, guarded only
                        // by the rule check.
                        case "2":
                            if (IsObbevikSysUserCheckRule)
                            {
                                DataSource.obbevikOperation("B01", delete_b00.ToString(), EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                            }
                            break;
                        // Type "3" sends the IsinGB-guarded delete under "1011", then, after
                        // "2000" is restored, a second delete guarded only by the rule check.
                        case "3":
                            DataSource.systemid = "1011";
                            if (IsinGB)//如果是国家局，则公正锁定
                            {
                                if (IsObbevikSysUserCheckRule)
                                {
                                    DataSource.obbevikOperation("B01", delete_b00.ToString(), EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                                }
                            }
                            DataSource.systemid = "2000";
                            if (IsObbevikSysUserCheckRule)
                            {
                                DataSource.obbevikOperation("B01", delete_b00.ToString(), EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"] + "", "", false);
                            }
                            break;
                    }
                    }
                    finally
                    {
                        if (systemid == "1" || systemid == "3")
                        {
                            DataSource.systemid = "2000";
                        }
                    }
                    }
                    // Target system for the relation change: "1011", "2000", or "10112000" for
                    // both; it stays empty when type matches no case.
                    string systemType = "";
                    switch (type)
                    {
                        // The branches here are the reverse of the person merge: "1" reports the
                        // kept unit and "2" returns it as updateOne.
                        case "1"://源单位删除
                            if (IsObbevikSysUserCheckRule)
                            {
                                ReportConditions.ReportUnit(new_b00.ToString());
                            }
                            systemType = "1011";
                            break;
                        case "2"://目的备案单位删除    如果是备案单位保留目的库的单位主键
                            form.Ctx.Put("updateOne", new_b00.ToString());
                            systemType = "2000";
                            break;

                        case "3":
                            if (IsObbevikSysUserCheckRule)
                            {
                                ReportConditions.ReportUnit(new_b00.ToString());
                            }
                            form.Ctx.Put("updateOne", new_b00.ToString());
                            systemType = "10112000";
                            break;
                    }

                    string[] b00Array = new string[1] { new_b00.ToString() };
                    // The single command handed to FunctionTableRelationSend calls
                    // SynB01_Change_B00 with the kept id and then the removed id, and is paired
                    // with the Initial handle type in htArray.
                    string[] strArray1 = new string[1] { "SynB01_Change_B00 '" + new_b00.ToString() + "','" + delete_b00 + "'" };
                    EnumCommon.HandleTypes[] htArray = new EnumCommon.HandleTypes[1] { EnumCommon.HandleTypes.Initial };

                    // Length 4 means one system code, which is parsed and used once. "10112000"
                    // and an empty systemType both take the else branch, which uses 2000 and 1011.
                    if (systemType.Length == 4)
                    {
                        if (IsObbevikSysUserCheckRule)
                        {
                            // Only the constructor is called; the objects are not used afterwards.
                            FunctionTableRelationSend sendobj = new FunctionTableRelationSend(b00Array, "b01", strArray1, htArray, System.Int32.Parse(systemType), HttpContext.Current.Session["node_id"] + "", "", false);
                        }
                    }
                    else
                    {
                        if (IsObbevikSysUserCheckRule)
                        {
                            FunctionTableRelationSend sendobj = new FunctionTableRelationSend(b00Array, "b01", strArray1, htArray, 2000, HttpContext.Current.Session["node_id"] + "", "", false);
                            FunctionTableRelationSend sendobj2 = new FunctionTableRelationSend(b00Array, "b01", strArray1, htArray, 1011, HttpContext.Current.Session["node_id"] + "", "", false);
                        }
                    }


                    // Reached only if the check, the merge, the deletes and the relation sends all
                    // completed without throwing.
                    form.Ctx.Put("result", "1");
                    IevLog logger = LogManage.getLogger(typeof(ShareUnitAction));
                    // Two audit entries are written: the kept unit as a modification and the
                    // removed unit as a deletion.
                    logger.DataModify("删除重复单位-->updateUnit:" + new_b00.ToString(), "", "B01", DataOpType.MOD, new_b00.ToString());
                    logger.DataModify("删除重复单位-->deleteUnit:" + delete_b00.ToString(), "", "B01", DataOpType.DEL, delete_b00.ToString());

                    #endregion
                }
                catch (Exception err)
                {
                    // Only the exception message is logged; the view sees result "0".
                    logErr.WriteLoge("发生错误：" + err.Message.ToString());
                    form.Ctx.Put("result", "0");
                }
            }


            // Same forward for every outcome; the view reads result, which is "1", "0", a "*"
            // message, or unset.
            return mapping.FindForward("success");
        }
	}
}
