/*
 * Gathers the data for one page: the bj015 and jb03 code lists, a fixed set of s_infsetdefine
 * definitions, the user node's nodeType, a template path constant and an Isv flag. Each goes into
 * the form context before forwarding to "success".
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class OutputPDAMainAction:Action
    {
        public OutputPDAMainAction()
		{
		}

        public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
            //收入科目
            string sql = "select * from bj015 order by dmcod";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);


            string nodeid = UserRight.GetNodeId();
            string jb03right = UserRight.GetNodeHaveJb03();
            string right = UserRight.GetJB03Right();
          

            //支出科目
            string sqlzb9102 = "SELECT * FROM jb03 inner join (" + right + ") jr on jr.dmcod = jb03.dmcod where nodeid = '" + EscapeSql(nodeid) + "'  ORDER BY jb03.dmcod";
            System.Data.DataTable zb9102 = DataSource.ExecuteQuery(sqlzb9102);
            //台账格式
            string sqlinf = "select * from s_infsetdefine where tblcod in ('a02','BJJA16','BJJA08','A14Z2','A14Z3','A06','A37','A36')";
            System.Data.DataTable infDt = DataSource.ExecuteQuery(sqlinf);
   

            //获取节点属性
            string sql1 = "select nodeType from Z_Node_ZENVEREX_R where NodeID = '" + EscapeSql(nodeid) + "'";
            // Appending "" turns a null scalar into an empty string; the template path below is
            // handled the same way and stored lowercased.
            string nodeType = DataSource.ExecuteScalar(sql1) + "";

             string templatepath = DataSource.ExecuteScalar("select cvalue from s_constant  where cname ='PDATEMPLATE'") + "";

             string Isv = "0";
             string nodecs = NodeConstantOption.GetConstantValue("88f4c1e8-1313-4b3e-b36e-817a1009d9bc");//按分类
             string nodexb = NodeConstantOption.GetConstantValue("9128af02-96e5-4dce-866a-58eb4e5455b2");//按性质
             // Isv is "1" only when both node constants equal "1", otherwise "0".
             if (nodecs == "1" && nodexb == "1") Isv = "1";
             
            form.Ctx.Put("Isv", Isv);
            form.Ctx.Put("jb03right", jb03right);
            form.Ctx.Put("infDt", infDt);
            form.Ctx.Put("bj015Dt", dt);
            form.Ctx.Put("zb910Dt", zb9102);

            form.Ctx.Put("nodeType", nodeType);
            form.Ctx.Put("TemplatePath", templatepath.ToLower());

            return mapping.FindForward("success");

		}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null becomes "" and single quotes are doubled.
            return (value ?? "").Replace("'", "''");
        }
    }
}
