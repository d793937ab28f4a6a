/*
 * Confirms or cancels a list of units in B01 and then reports the change. Execute stores a
 * non-empty Infomation parameter in the session and passes it to converPara. Each id gets an
 * update of BJXB0198 followed by an Execute SYNB01 call. The processed ids are collected into a
 * comma list for a NodeRule over B01, whose result goes to ReportConditions.ReportUnit and
 * FunctionTableRelationSend. Errors there are swallowed, while a failed update throws out of the
 * action.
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
    public class gbUnitToDyAddAction : SolraDex.ezWeb.Controller.Action
    {


        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if ((request.Params["Infomation"] ?? "") != "")
            {
                // The session copy changes only when a non-empty value is posted.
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
            //strInfomation:样式为 单位id:单位id,确认类型
            string errMsg = "";
            string okMsg = "";
            string Ids = "";
            string msg = "";
            string confirmType = "";
            string strId = "";
            string strSqls = "";
            string strSql = string.Empty;
            string[] arrInfo = strInfomation.Split(',');                                   //需要保存或确认的单位id
            // The type is always the second comma part, and no unit name or id follows; for
            // example, u1:u2,confirm handles u1 and u2. A value without a comma throws here,
            // outside the try.
            confirmType = arrInfo[1].ToString();
            string straa = "";
            straa = arrInfo[0].ToString();
            string[] arrPeronList = straa.Split(':');
            ArrayList sqlList = new ArrayList(); 
            for (int i = 0; i < arrPeronList.Length; i++)
            {
                if (arrPeronList[i] != "")
                {
                    // confirm sets BJXB0198 to 1; any other type sets it to 0.
                    if (confirmType == "confirm")
                    {
                        strId = arrPeronList[i];
                        sql = "update dbo.B01 set BJXB0198 = '1'  where B00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);

                    }
                    else
                    {
                        strId = arrPeronList[i];
                        sql = "update dbo.B01 set BJXB0198 = '0'  where B00 = '" + strId.Replace("'", "''") + "'";
                        sqlList.Add(sql);



                    }
                    // SYNB01 is queued after the flag update for the same id, and both are sent in
                    // one batch below.
                    sql = "Execute SYNB01 '" + strId.Replace("'", "''") + "'";
                    strSqls = "SYNB01 '" + strId + "'";
                    sqlList.Add(sql);


                    if (sqlList.Count > 0)
                    {
                        for (int j = 0; j < sqlList.Count; j++)
                        {
                            strSql = strSql + sqlList[j] + ";\n";
                        }
                        DataSource.ExecuteNonQuery(strSql);
                        // errMsg collects each processed id followed by a comma, for example
                        // u1,u2, before the trailing sign is handled by GetLastSignDelete.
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

                // The rule is built for table B01 from the id list, after the adapter's static
                // connection, log path and photo path have been assigned again.
                SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule StrRule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(errMsg, "B01", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.to_Modify);
                StrRule.CheckRuleVersion = true;
                string strMessage = StrRule.GetResult();

                ReportConditions.ReportUnit(strMessage);
                // NODE_ID is read from the session. A missing entry throws and is swallowed by the
                // catch, like any other reporting failure, while the B01 updates stay applied.
                SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend uploadData = new SolraDex.DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { strMessage }, "B01", new string[] { }, new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.to_Modify }, 1011, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), "");

            }
            catch (Exception e) { }
        }
    }
}
