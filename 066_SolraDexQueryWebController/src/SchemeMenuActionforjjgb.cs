/*
 * Builds the menu page for one scheme point, or the default tool menu and query parameters when no
 * point is given. For a point, it puts the point's resources, a roleright flag for the current
 * user and a person-check review id into the context. One specific point id switches the forward
 * to "reportsuccess". Node constants are always put, and the forward is "success" unless a forward
 * value is passed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;
using System.Data;
using System;

namespace SolraDex.Query.Web.Controller
{
    class SchemeMenuActionforjjgb : SolraDex.ezWeb.Controller.Action
    {

        /**
         * 构造方法
         */
        public SchemeMenuActionforjjgb()
        {
        }


        public override ActionForward Execute(
            HttpRequest request, HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {           
            string pointid = QueryWebCommon.GetContextValue(form,request,"pointid");
            // The null coalescing keeps the empty check below working if the lookup returns null.
            string forward = QueryWebCommon.GetContextValue(form, request, "forward")??"";
            if (forward == "")
            {
                forward = "success";
            }
            ResourceOptionForjjgb opt = new ResourceOptionForjjgb();
            if (pointid != "")
            {

                IList list = opt.GetPointResource(pointid);
                form.Ctx.Put("pointresource", list);

                //------判断是否有审核权限
                string userid = UserRight.GetUserId();
                // Rows link the current user's roles to one function id. roleright becomes "1" as
                // soon as any such row has RightValue 1; otherwise it stays "0", also when no row
                // matches.
                string sql = @"select * from BAP_Role_Function_R rf 
                                left join BAP_USER_ROLE ur on  ur.role_ID = rf.roleid 
                                where rf.functionid ='068E492B-E21A-45A4-800A-4011B0A84C8F'
                                and ur.user_ID = '" + userid + "'";
                DataTable functionRelDt = DataSource.ExecuteQuery(sql);
                string roleright = "0";
                if (functionRelDt.Rows.Count > 0)
                {
                    foreach (DataRow dr in functionRelDt.Rows)
                    {
                        if (dr["RightValue"] + "" == "1")
                        {
                            roleright = "1";
                            break;
                        }
                    }
                }
                form.Ctx.Put("roleright", roleright);
                // Unlike the node-filtered lookup in S_Review_Action, this takes a personcheck
                // review from any node; appending "" makes a null result an empty string.
                string sql1 = "select Reviewid from s_review where personcheck=1";
                string pccheck = DataSource.ExecuteScalar(sql1)+"";
                form.Ctx.Put("pccheck", pccheck);
                //跳转报表统计的页面
                if (pointid == "D52657EB-3773-4CAA-86C5-B2B6312CB34F")
                {
                    forward = "reportsuccess";
                }

            }
            else
            {
                IList list = opt.GetDefaultMenu();
                form.Ctx.Put("ToolMenu", list);

                IList list1 = opt.GetQueryParaInfo();
                form.Ctx.Put("querypara", list1);
            }

            NodeContant nc = NodeConstantOption.GetCurrentNodeContant();
            form.Ctx.Put("nodeconstant",nc);
            return mapping.FindForward(forward);
        }
    }  

}
