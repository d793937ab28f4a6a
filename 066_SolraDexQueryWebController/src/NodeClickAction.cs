/*
 * Turns a tree-node click into template parameters for the list view. It collects the clicked node
 * and all its descendants from Z_Node_ZENVEREX_R by recursive lookup and quotes them into an
 * IN-style list. It can also add a quoted list of post grades. It then puts the combined parameter
 * string and the display settings into the view context and forwards to success.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.Query.Web.Controller
{
    public class NodeClickAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request,  System.Web.HttpResponse response,  ezWeb.Action.ActionForm form,  ezWeb.Action.ActionMapping mapping)
        {
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");//分页
            string dataliststyle = QueryWebCommon.GetContextValue(form, request, "dataliststyle");//列表样式
            string tempType = QueryWebCommon.GetContextValue(form, request, "tempType"); //视图类型
            string showclass = QueryWebCommon.GetContextValue(form, request, "showclass"); //class
            string distempid = QueryWebCommon.GetContextValue_GUID(form, request, "displayid"); //其它模板
            string zb09grade = QueryWebCommon.GetContextValue(form, request, "zb09grade");
            string nodeid = QueryWebCommon.GetContextValue(form, request, "nodeid");
            string tid = QueryWebCommon.GetContextValue(form, request, "TemplateID"); //模板
            string nodepara = QueryWebCommon.GetContextValue(form, request, "nodepara");
            string zb09para = QueryWebCommon.GetContextValue(form, request, "zb09para"); //参数
            string tpara="";
            //文件夹条件
            string nodeArray = GetChildNode(nodeid);
            // Turns the comma list into quoted SQL literals with single quotes doubled; ids 5,7
            // become '5','7'.
            nodeArray = "'" + nodeArray.Replace("'", "''").Replace(",", "','") + "'";
            if (nodeArray != "")
            {
                // The node parameter name gets the list appended, so col plus '5','7' gives
                // col='5','7', which becomes the first part of tpara.
                nodepara = nodepara + "=" + nodeArray;
                tpara =  nodepara;
            }
            else
            {
                nodepara = "";
            }
           
            //职务层级条件
            if (zb09grade != "")
            {
                zb09grade = "'" + zb09grade.Replace("'", "''").Replace(",", "','") + "'";
                zb09para = zb09para + "=" + zb09grade;
                // Parts are joined with ^; with the node part above and grades 1,2 under the name
                // g, tpara becomes col='5','7'^g='1','2'.
                tpara = tpara == "" ? zb09para : tpara + "^" + zb09para;
            }
            else
            {
                zb09para = "";
            }

            form.Ctx.Put("tid", tid);
            form.Ctx.Put("temppara", tpara);
            form.Ctx.Put("distempid", distempid);
            form.Ctx.Put("ttype", tempType);
            form.Ctx.Put("psize", pagesize);
            form.Ctx.Put("listform", dataliststyle);
            form.Ctx.Put("listclass", showclass);
            return mapping.FindForward("success");

        }


        /// <summary>
        /// 根据节点获取作为条件的子节点
        /// </summary>
        private string GetChildNode(string nodeid)
        {
            string strNodeid = nodeid;
            // This is a depth-first walk: the node's own id comes first, then each child's subtree
            // in query order. A node 5 with child 7, whose own child is 9, returns 5,7,9, and
            // every node visited costs one query.
            string sql ="select * from Z_Node_ZENVEREX_R where parentid = @parentid";
            DataTable dt =DataSource.ExecuteQuery(sql, CommandType.Text, new SqlParameter[] { new SqlParameter("@parentid", nodeid ?? "") });
            //查询该节点下的子节点
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr=dt.Rows[i];
                    string strnodeid=GetChildNode(dr["NodeID"].ToString());
                  
                    // A child's subtree string is appended only when non-empty, which keeps empty
                    // entries out of the list.
                    strNodeid = strnodeid != "" ? strNodeid + "," + strnodeid : strNodeid;
                }

            }
            return strNodeid;

        }
    }
}
