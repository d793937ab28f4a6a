/*
 * Handles a request that assigns a comma-separated list of A00 values to a scheme node. It reads
 * RightValue, NodeID and A00Str from the request and takes the procedure name from the form
 * context. It then calls that procedure once per batch of at most ten values. After each batch it
 * hands the matching call text to ObbevikCommon.DoObbevik with a SaveRelation handle type, and it
 * finally forwards to "success".
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using System;
    using SolraDex.ezWeb;
    using SolraDex.ezWeb.Controller;
    using SolraDex.ezWeb.Action;
    using System.Data.SqlClient;
    using System.Text;
    using SolraDex.DXA.Adapter.JalviRex;
    using SolraDex.GBXXGL.Data;


    class SaveDataShareAction : SolraDex.ezWeb.Controller.Action
    {
        public SaveDataShareAction()
        { }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string RightValue = request["RightValue"];
      
            string NodeID = request["NodeID"];
            // This query is never run here: it is sent as the @InputTemplateStr string argument,
            // with any quotes in NodeID doubled so the literal stays closed.
            string inputtemplatesql = "SELECT nr.point_resourcename, pt.RESOURCEID AS inputtemplateid,tin.porder"
                         + " FROM S_SCHEME_NODE_R nr INNER JOIN "
                        + "(SELECT pr.*, s.NAME AS rname "
                        + "FROM S_SCHEME_POINT_RESOURCE_R pr INNER JOIN "
                        + "S_SCHEME_RESOURCE s ON pr.RESOURCEid = s.ID WHERE (pr.POINTID = '3F3B9CCE-2D61-4860-89FB-BB31B97DB585')) pt ON pt.RID = nr.POINT_RESOURCE"
                        + " inner join s_Input_Template tin on tin.inputtemplateid=pt.RESOURCEID"
                        + " INNER JOIN (SELECT inputtemplateid FROM s_Input_Template_Group_R WHERE (GroupID IN (SELECT GroupID"
                        + " FROM s_Input_Template_Group WHERE (ParentID = '{A8772331-A3A3-4298-940B-4537CA9F03DE}')))) pp"
                        + " on  pp.inputtemplateid =pt.RESOURCEID"
                        + " WHERE (nr.NODEID = '" + (NodeID ?? "").Replace("'", "''") + "' )";

            string A00Str = request["A00Str"];
            // Appending "" turns a missing context value into an empty string rather than null.
            string procame = form.Ctx.Get("procname") + "";
            string[] a00arr = (A00Str ?? "").Split(',');
            // Ceiling division into batches of ten, for example 23 values give (23+9)/10 = 3
            // batches covering indexes 0-9, 10-19 and 20-22.
            int n = (a00arr.Length + 9) / 10;
            // An empty or missing A00Str returns before any database work, even though Split would
            // have produced one empty element.
            if ((A00Str == null) || (A00Str == ""))
            {
                return mapping.FindForward("success");
            }
            else
            {
                try
                {
                    for (int t = 1; t < n + 1; t++)
                    {
                        StringBuilder sqlstr = new StringBuilder();
                        // The bound stops at the array end, so the last batch may be shorter but
                        // is never empty.
                        for (int i = (t - 1) * 10; (i < t * 10) && (i < a00arr.Length); i++)
                            sqlstr = sqlstr.Append(a00arr[i].ToString() + ",");
                        // Drops the trailing comma, so "a,b," becomes "a,b".
                        string a00Arr = sqlstr.ToString().Substring(0, sqlstr.Length - 1);
                        SqlParameter[] para_sql ={new SqlParameter("@RightValue", RightValue),
                                new SqlParameter("@InputTemplateStr", inputtemplatesql),
                                new SqlParameter("@NodeID", new Guid(NodeID)),
                                new SqlParameter("@A00Str", a00Arr)
                                };
                        SolraDex.GBXXGL.DataSource.ExecuteNonQuery(procame, para_sql);

                        //自动报送
                        try
                        {
                            string[] names = { A00Str.Replace("'", "") };
                            string infoset = "A01";
                            // Repeats the procedure call as quoted SQL text, doubling embedded
                            // quotes, so DoObbevik receives the same arguments as the executed
                            // call.
                            string[] InServices = { procame + " '" + (RightValue ?? "").Replace("'", "''") + "','" + inputtemplatesql.Replace("'", "''") + "','" + new Guid(NodeID) + "','" + a00Arr.Replace("'", "''") + "'" };
                            EnumCommon.HandleTypes[] handleTypes = { EnumCommon.HandleTypes.SaveRelation };
                            ObbevikCommon.DoObbevik(names, infoset, InServices, handleTypes, 20, "人员节点分配:" + infoset);

                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Batches already run are not undone here, because the code opens no
                    // transaction.
                    throw ee;
                }
               
                return mapping.FindForward("success");
            }
        }
    }
}
