/*
 * Changes a unit's reporting state based on the request type. GetNewState turns the type into a
 * state code, and SubmitUtil applies it with CheHui, Chexiao or Update. For fahui, the target node
 * is found from Uid: a local target is updated directly; otherwise the request goes through
 * FahuiToObbevik and the local state becomes 7. The resulting text goes into the context as
 * result, with the success forward.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Web.Util;
using NVelocity.Context;

namespace SolraDex.Stat.Web
{
    public class UpdateStateAction : SolraDex.ezWeb.Controller.Action
    {
        public UpdateStateAction()
        {            
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each parameter is read with ToString outside the try, so a missing type, Uid, Cid,
            // Gid or Tid throws before any state changes.
            string type = request["type"].ToString().ToLower();
            string Uid = request["Uid"].ToString();
            string Cid = request["Cid"].ToString();
            string Gid = request["Gid"].ToString();
            string Tid = request["Tid"].ToString();

            string state = "";
            state = GetNewState(type);

            SubmitUtil su = new SubmitUtil();

            // nodeid is read from SystemID and passed to IsCurNodeLocal and FahuiToObbevik.
            string nodeid=new SolraDex.Stat.Web.Util.SysUtil().SystemID;

            string ret = "";
            try
            {
                if (type == "chehui")
                {
                    ret = su.CheHui(Uid, state);
                }//撤销
                else if (type == "chexiao")
                {
                    ret = su.Chexiao(Uid, state);
                }//撤消
                else if (type == "fahui")//发回
                {
                    string curNodeId = new SolraDex.Stat.Web.Util.SysUtil().NodeID;
                    //目的ID
                    string destNodeID = SolraDex.Stat.Web.Util.SysUtil.GetNodeIDByUid(Uid);

                  
                    // A destination handled by this node is updated in place with the fahui state
                    // 5.
                    if(SolraDex.Stat.Web.Util.SysUtil.IsCurNodeLocal(nodeid,destNodeID))
                    {
                        ret = su.Update(Uid, state);
                    }
                    else//后面已经转发下级了，不止一级
                    {
                        try
                        {
                            string newState = SolraDex.Stat.Web.Util.SysUtil.GetCurStateByTopUid(Uid);
                            // The current state by top Uid goes along with the request; only a
                            // true result sets the local state to 7.
                            if (su.FahuiToObbevik(Uid, Cid, curNodeId, destNodeID, nodeid, DataSource.GetConnStr(), newState))
                            {
                                string updateStateRet = su.Update(Uid, "7");
                                ret = updateStateRet;
                            }
                            else
                            {
                                ret = "发回失败，错误的方法是FahuiToObbevik";
                            }
                        }
                        catch (Exception ex)
                        {
                            string smsg = string.Empty + ex.Data["MyErr"];
                            if (smsg == "")
                            {
                                smsg = ex.Message;
                            }
                            ret = smsg;
                        }
                    }
                }
                else
                {
                    ret = su.Update(Uid, state);
                }
            }
            catch (Exception ex)
            {
                // Joins the MyErr entry with the exception message, so both appear when MyErr is
                // set.
                ret = string.Empty + ex.Data["MyErr"] + ex.Message;
            }
            form.Ctx.Put("result", ret);
            return mapping.FindForward("success");
        }

        //把type转换为状态码
        private string GetNewState(string type)
        {
            // Mapping: chexiao and shenhezhong give 3, chehui gives 1, shenhe gives 4, fahui gives
            // 5, and anything else gives 1. For example, shenhe gives 4 and is applied by Update.
            string newstate = "";
            if (type == "chexiao")
            {
                newstate = "3";
            }
            else if (type == "chehui")
            {
                newstate = "1";//提交
            }
            else if (type == "shenhezhong")
            {
                newstate = "3";
            }
            else if (type == "shenhe")
            {
                newstate = "4";
            }
            else if (type == "fahui") //发回重填
            {
               newstate= "5";
            }
            else
            {
               newstate = "1";
            }
            return newstate;
        }
    }
}
