/*
 * Lists the current user's ten most used functions in the current system, ranked by how often
 * their URL appears in the user's operation log. The user ID is substituted as {0} and the system
 * ID as {1} into one SQL text. Only functions the user holds a right to are counted: role rights
 * the user has no personal override for, plus personal rights with RightValue > 0. The system ID
 * read from the session defaults to a fixed value and is written back to the session before the
 * query runs.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 导航列表
    ///</summary>
    public class GgxxglGuideAction : Action
    {
        public GgxxglGuideAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
                   ActionForm form, ActionMapping mapping)
        {
            //最近访问过的记录查询
            string sql = @" select top 10 s_function.functionid,max(s_function.FunctionName) as FunctionName,max(s_function.URL) as URL,count(*) from s_function  inner join BAP_OP_LOG on BAP_OP_LOG.op_name = s_function.url  inner join(select s_function.functionid,s_function_group.systemid from s_function  inner join s_function_group_r on s_function_group_r.functionid=s_function.functionid  inner join s_function_group on s_function_group_r.groupid=s_function_group.groupid and systemid='{1}'  )as tb1 on s_function.functionid=tb1.functionid  inner join ( select a.* ,b.RightValue from s_Function as a,(  select FunctionId,RightValue from BAP_Role_Function_R  where RoleID in (select Role_ID from Bap_User_Role  where user_id = '{0}')  and FunctionId not in (select FunctionId from BAP_User_Function_R  where UserID = '{0}') union select FunctionId,RightValue from BAP_User_Function_R  where UserID = '{0}' and RightValue > 0  ) as b  where a.FunctionId = b.FunctionId  ) as b on s_function.functionID = b.functionID  where BAP_OP_LOG.op_user_id = '{0}'  group by s_function.functionid order by count(*) desc ";
           
            // Concatenating with "" turns a missing session value into an empty string rather than
            // null.
            string userid = System.Web.HttpContext.Current.Session["USER_ID"] + "";
            string nodeId = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string systemid = System.Web.HttpContext.Current.Session["SYSTEM_ID"]+"";
            if (systemid == "") systemid = "1011";
            System.Web.HttpContext.Current.Session["SYSTEM_ID"] = systemid; // entering the module enters its system; the rights SQL reads it

            if (nodeId == "") nodeId = "0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84";//若节点信息为空，则设置为默认值
            
            //获取访问记录列表
            form.Ctx.Put("GuideFunctions", DataSource.ExecuteQuery(string.Format(sql, userid, systemid)));

            return mapping.FindForward("success");
        }
    }
}
