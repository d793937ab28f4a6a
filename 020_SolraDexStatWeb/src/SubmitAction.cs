/*
 * Performs the submission chosen on the send page. Type S calls SubmitUtil.Submit, D produces a
 * file through Download and returns its path, and any other type forwards the data to the parent
 * node through SubmitToObbevik and then sets the unit state to 6. For systemID 2015 it first
 * checks whether the unit has child or submitting units; this sets isBeiJin and passes isAll on as
 * uploadType. Messages and the file path go into form.Ctx, and the forward is named after the
 * type.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Web.Util;
using NVelocity.Context;

namespace SolraDex.Stat.Web
{
    public class SubmitAction : SolraDex.ezWeb.Controller.Action
    {
        public SubmitAction()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string retm = string.Empty;
            // A missing Uid or Cid stays null here.
            string Uid = (string)request["Uid"];
            string Cid = (string)request["Cid"];


            SysUtil sysUtil = new SysUtil();
            string nodeId = sysUtil.NodeID;
            string systemID = sysUtil.SystemID;
            string osname = sysUtil.SysName;

            string tableName = SysUtil.GetNodeTableName(systemID);
            
            // Upper-casing lets s and S match. This line runs before the try, so a request without
            // type ends in an exception rather than a message.
            string type = request["type"].ToString().ToUpper();

            bool isBeiJin = false;
            //请求是否是全部提交
            string str_isAll = request["isAll"] ?? "";
            /*上传类型:
             *0表示健康部分缺项
             *1表示全部上传
             *2表示出差不在本地
             * */
            string uploadType ="";

            try
            {                
                SubmitUtil su = new SubmitUtil();
                MyDataSource msource = new MyDataSource();
                msource.sqlConnection = DataSource.GetConnStr();

                #region 新报表系统判断是否下级单位已经初次提交给我了
                if (systemID == "2015")
                {
                    // Both parts use Uid as {0}: units whose parent code is Uid, plus units that
                    // submitted to Uid.
                    string dxsql = @"select dmcod from Stat_RptUnits_Hiber where DmParentCod='{0}' union select uid from Stat_RptUnitSubmit where SubmitUid='{0}'";
                    dxsql = string.Format(dxsql, (Uid ?? "").Replace("'", "''"));
                    DataTable xdt = DataSource.ExecuteQuery(dxsql);
                    if (xdt.Rows.Count > 0)
                    {
                        isBeiJin = true;
                        //只有下级单位初次提交给我了，才让用户去选择是否全部提交等操作
                        uploadType = str_isAll;

                        #region 撤销自采数据和下级上报数据

                        // isAll 2 keeps uploadType 2 but sets isBeiJin back to false. With no
                        // child rows, isBeiJin stays false and uploadType stays empty.
                        if (str_isAll == "2")//如果是出差不在本地还需要对单位进行判断
                        {
                            isBeiJin = false;
                        }
                        #endregion
                    }
                }
                #endregion

                if (type == "S")
                {
                    retm = su.Submit(Uid, Cid, isBeiJin, nodeId, systemID, tableName, msource);
                    form.Ctx.Put("retmessage", retm);//初次提交成功并进行一次自动校核
                }
                else if (type == "D")
                {
                    string filePath = su.Download(Uid, Cid, isBeiJin, nodeId, systemID, tableName, msource,uploadType);
                    form.Ctx.Put("filePath", filePath);
                }
                else//转发到直联单位
                {
                    //状态值，这个值很重要，它标志着单位在父家中表示的状态，这个状态值，我们要传过去
                    //并才父家重置这个状态值

                    string newState = SolraDex.Stat.Web.Util.SysUtil.GetCurStateByTopUid(Uid);
                    string curnodeid = nodeId;
                    string parentnodeid = SolraDex.Stat.Web.Util.SysUtil.GetParentNodeID(SolraDex.Stat.Web.Util.SysUtil.GetNodeTableName(systemID), curnodeid);
                    try
                    {
                        // The state read by top Uid travels with the data to the parent node. Only
                        // a successful send updates the local state to 6, and UpdateObbevik
                        // returning success gives 成功.
                        if (su.SubmitToObbevik(Uid, Cid, curnodeid, parentnodeid, systemID, DataSource.GetConnStr(), newState))
                        {
                            string updateStateRet = su.UpdateObbevik(Uid, "6");
                            if(updateStateRet=="success")
                            {
                                retm = "成功";
                            }
                            else
                            {
                                retm = updateStateRet;
                            }
                        }
                        else
                        {
                            retm = "提交失败";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Joins the MyErr and MyErrSql entries of ex.Data. When both are absent
                        // the text is empty, and ex.Message is used instead.
                        string smsg = string.Empty + ex.Data["MyErr"] + ex.Data["MyErrSql"] ?? "";
                        if (smsg == "")
                        {
                            smsg = ex.Message;
                        }
                        retm = smsg;
                    }
                    form.Ctx.Put("retmessage", retm);
                }  
            }
            catch (Exception ex)
            {
                retm = string.Empty + ex.Data["MyErr"] + ex.Data["MyErrSql"] ?? "";
                if (retm == "")
                {
                    retm = ex.Message;
                }
          
                form.Ctx.Put("retmessage", retm);
            }
            // The forward always matches type, so errors are reported on that type's page, and a
            // type such as Z needs its own mapping.
            return mapping.FindForward(type);
        }
    }

}
