/*
 * Applies a confirm or cancel decision to a list of persons and then reports the change. Execute
 * copies a non-empty Infomation parameter into the session and passes it to converPara. converPara
 * parses the id list and decision, then runs a batch of A01 updates plus an Execute SYNA01 call
 * for each id, collecting the ids into a comma list. That list feeds a NodeRule for A01, whose
 * result goes to ReportConditions.ReportPerson and FunctionTableRelationSend. Failures in that
 * reporting are swallowed, while a failed update throws out of the action.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using System.Configuration;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class gbToDyAddAction : SolraDex.ezWeb.Controller.Action
    {
     

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if ((request.Params["Infomation"] ?? "") != "")
            {
                // The session copy is overwritten only when a non-empty value is posted, so an
                // empty post keeps the previous one.
                System.Web.HttpContext.Current.Session["Infomation"] = request.Params["Infomation"] ?? "";
            }
            string mycollection = request.Params["Infomation"] ?? "";       //保存页面上的修改
            if (mycollection != "")
            {
                converPara(mycollection);
            }

            return (mapping.FindForward("success"));
        }
        public void converPara(string strInfomation)
        {
            string sql;
            //strInfomation:样式为 人员id:人员id,确认类型,管理单位名称,管理单位id
            string errMsg = "";
            string okMsg = "";
            string Ids = "";
            string msg = "";
            string confirmType = "";
            string guanliandanweiId = "";
            string guanliandanweiName = "";
            string strId = "";
            string strSqls = "";
            string strSql = string.Empty;
            // Infomation has the form ids,type[,name,unitid], with the ids separated by colons.
            // For example, p1:p2,confirm,N,U gives ids p1 and p2, unit name N and unit id U. Fewer
            // than two comma parts, or fewer than four with confirm, throws outside the try.
            string[] arrInfo = strInfomation.Split(',');
            string straa = "";
            straa = arrInfo[0].ToString();
            string[] arrPeronList = straa.Split(':');
            if (arrInfo[1].ToString() == "confirm")
            {
                guanliandanweiId = arrInfo[3].ToString();
                guanliandanweiName = arrInfo[2].ToString();
                confirmType = arrInfo[1].ToString();
            }
            else
            {
                confirmType = arrInfo[1].ToString();
            }
            ArrayList sqlList = new ArrayList();
            for (int i = 0; i < arrPeronList.Length; i++)
            {
                // Empty segments, such as the one after a trailing colon, are skipped.
                if (arrPeronList[i] != "")
                {
                    // confirm writes the unit id to BJXA0111, sets BJXA0198 to 3 and writes the
                    // unit name to BJXA0112. Any other type clears BJXA0111 to empty, sets
                    // BJXA0198 to 1 and sets BJXA0112 to null.
                    if (confirmType == "confirm")
                    {
                        strId = arrPeronList[i];
                        sql = "update dbo.A01 set BJXA0111 = '" + guanliandanweiId.Replace("'", "''") + "'  where A00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);

                        sql = "update dbo.A01 set BJXA0198 = '3' where A00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);

                        sql = "update dbo.A01  set BJXA0111 = '" + guanliandanweiId.Replace("'", "''") + "', BJXA0112 ='" + guanliandanweiName.Replace("'", "''") + "' where A00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);
                    }
                    else
                    {
                        strId = arrPeronList[i];
                        sql = "update dbo.A01 set BJXA0111 = ''  where A00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);

                        sql = "update dbo.A01 set BJXA0198 = '1' where A00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);

                        sql = "update dbo.A01  set BJXA0112 = null  where A00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);
                    }


                    // The SYNA01 call is queued after the updates for the same id, so it runs once
                    // they are applied.
                    sql = "Execute SYNA01 '" + strId.Replace("'", "''") + "'";
                    strSqls = "SYNA01 '" + strId + "'";
                    sqlList.Add(sql);

                    //保存
                    if (sqlList.Count > 0)
                    {
                        for (int j = 0; j < sqlList.Count; j++)
                        {
                            // Statements are joined with ;\n and sent through one ExecuteNonQuery;
                            // sqlList is recreated afterwards for the next id.
                            strSql = strSql + sqlList[j] + ";\n";
                        }
                        DataSource.ExecuteNonQuery(strSql);

                        // Despite its name, errMsg collects every processed id followed by a
                        // comma, such as p1,p2, before it is passed to GetLastSignDelete with the
                        // comma.
                        errMsg = errMsg + strId + ",";
                        okMsg = okMsg + msg + ",";
                        Ids = Ids + strSqls + ",";
                        sqlList = new ArrayList();
                    }
                }
            }
            try
            {
                errMsg = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(errMsg, ",");
                //根据变动生成消息
                SolraDex.DXA.Adapter.JalviRex.AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                SolraDex.DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";

                // The rule is built from the id list for table A01 with to_Modify, after the
                // adapter's static connection, log path and photo path have been set.
                SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule StrRule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(errMsg, "A01", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.to_Modify);
                StrRule.CheckRuleVersion = true;
                string strMessage = StrRule.GetResult();

                ReportConditions.ReportPerson(strMessage);
                // Session keys are case-insensitive, so NODE_ID reads the same entry other actions
                // read as node_id.
                SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend uploadData = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { strMessage }, "A01", new string[] { }, new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.to_Modify }, 1011, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");
            }
            catch (Exception) { }
        }
    }
}
