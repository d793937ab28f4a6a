/*
 * Builds the list of JB03 entries that the current user may use at their node and passes it to the
 * view as "dtjb03". The node's type is read from z_nodetree first, because a node of type "1" has
 * entry "08" filtered out. The remaining rows are joined to the user's JB03 right query, limited
 * to usable rows and ordered by inpfrq.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using NVelocity;
using SolraDex.GBXXGL.Web;
using System.Web.SessionState;//用这个命名空间方便读取Session

namespace SolraDex.Query.Web.Controller
{
    public class GetUserRightJB03Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = UserRight.GetNodeId();
            string sql = "select nodetype from z_nodetree where nodeid='" + nodeid + "'";
            // Appending "" turns a null or DBNull scalar into an empty string, so a node missing
            // from z_nodetree gets an empty type and keeps entry 08.
            string nodetype = DataSource.ExecuteScalar(sql) + "";

            string dmcodControl = " and jb03.dmcod<>'08' ";//不显示工作流太复杂了，
            //根据权限决定是不是有工作流的操作权限

            string right = UserRight.GetJB03Right();
            // The right string is placed inline as a derived table, so it must be a complete
            // SELECT that returns a dmcod column.
            sql = "select Jb03.Dmcod,Jb03.Dmcpt from Jb03 inner join (" + right + ") as jr on jr.dmcod=jb03.dmcod where jb03.NodeID='" + nodeid + "' and IsCanUse=1 ";
            sql= nodetype == "1" ? sql + dmcodControl : sql; //是市局登陆的就不可以创建工作流

            sql = sql + " order by jb03.inpfrq ";

            DataTable dt = DataSource.ExecuteQuery(sql);
            // 将查询结果添加到velocity引擎上下文中
            form.Ctx.Put("dtjb03", dt);
            string success = "success";
            return mapping.FindForward(success);
        }
    }
}
