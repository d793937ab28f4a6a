/*
 * Saves the link between a scheme node and its input templates by running a stored procedure whose
 * name is taken from the form context. The request supplies the tab value, node id and B00 string,
 * and the admin node id comes from UserRight. The SQL that selects the node's input templates is
 * not run here; it is sent to the procedure as a text parameter. After the procedure succeeds, the
 * same call is rebuilt as a quoted command string and passed to ObbevikCommon.DoObbevik as a
 * DELETE on B01, whose failures are ignored.
 */
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Data.SqlClient;
using System;
namespace SolraDex.GBXXGL.Web.Controller
{
    class SaveDWDataShareAction : SolraDex.ezWeb.Controller.Action
    {
        public SaveDWDataShareAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string rightvalue = request["RightValue"];//5,6,7 页签值
            string nodeid = request["NodeID"];//当前员工界面的结点id
            string adminnodeid = UserRight.GetNodeId();//管理员对应的角色Id
            //由节点对应的模板获取所有的信息集

            string strInputTemplatesql = "SELECT nr.point_resourcename, pt.RESOURCEID AS inputtemplateid,tin.porder " +
           "FROM S_SCHEME_NODE_R nr INNER JOIN " +
               "(SELECT pr.*, s.NAME AS rname " +
                "FROM S_SCHEME_POINT_RESOURCE_R pr INNER JOIN " +
                    "S_SCHEME_RESOURCE s ON pr.RESOURCEid = s.ID " +
                        "WHERE (pr.POINTID = '3F3B9CCE-2D61-4860-89FB-BB31B97DB585')) pt ON pt.RID = nr.POINT_RESOURCE inner join s_Input_Template tin on " +
                        "tin.inputtemplateid=pt.RESOURCEID " +
                "INNER JOIN (SELECT inputtemplateid FROM s_Input_Template_Group_R WHERE (GroupID IN " +
                        "(SELECT GroupID FROM s_Input_Template_Group WHERE (ParentID = '" + "{2DD11A9E-6845-4336-8783-7E43F42CD1FD}" + "')))) pp on " +
                " pp.inputtemplateid =pt.RESOURCEID WHERE (nr.NODEID = '" + nodeid + "' )";

            string b00Str = request["b00Str"];
            // Appending "" turns a missing context entry into an empty string instead of null.
            string proceduncname = form.Ctx.Get("procname") + "";
            try
            {
                // Both ids must parse as Guids; a null or malformed id throws before the procedure
                // runs, so "success" is never reached.
                SqlParameter[] parms = new SqlParameter[] {
                        new SqlParameter("@RightValue", rightvalue),
                        new SqlParameter("@InputTemplateStr", strInputTemplatesql),
                        new SqlParameter("@AdminNodeID", new Guid(adminnodeid)),
                        new SqlParameter("@NodeID", new Guid(nodeid)),
                        new SqlParameter("@B00Str", b00Str)
                };
                DataSource.ExecuteNonQuery(proceduncname, parms);
                #region 互联互动
                try
                {
                    #region 新方式
                    // Stripping single quotes turns a b00Str such as 'A','B' into the single id
                    // A,B.
                    string[] ids = { b00Str.Replace("'", "") };
                    string tablename = "B01";
                    // Writes the procedure call as text, with its five arguments in the parameter
                    // order above. Embedded quotes are doubled so each value stays inside its
                    // literal, and a null tab value becomes ''.
                    string[] key = { proceduncname + " '" + (rightvalue ?? "").Replace("'", "''") + "','" + strInputTemplatesql.Replace("'", "''") + "','" + adminnodeid + "','" + new Guid(nodeid) + "','" + b00Str.Replace("'", "''") + "'" };
                    DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleTypes = { DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE };
                    ObbevikCommon.DoObbevik(ids, tablename, key, handleTypes, 1, "保存结点与维护模板的关系:" + tablename);
                    #endregion
                }
                catch (Exception)
                {

                }
                #endregion
            }
            catch (Exception E)
            {
                throw E;
            }
            return mapping.FindForward("success");
        }
    }
}
