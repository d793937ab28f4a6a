/*
 * Prepares the batch-edit page for training records in either table A11 or BJJA62. It loads the
 * batch-editable field definitions for the session's system, the distinct years available in the
 * chosen table, and the input templates the user's node may use. All three are placed in the
 * template context together with the table code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class JYBatchReworkAction : SolraDex.ezWeb.Controller.Action
    {
        public JYBatchReworkAction()
        {

        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tablecod = request["tablecod"] ?? "";
            string Classsql = "";
            // Without a tablecod parameter the page defaults to A11.
            if (tablecod == "")
            {
                tablecod = "A11";
            }
            string groupValues = UserRight.GetFieldsRight();
            string system_id = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + string.Empty;
            System.Collections.IList headlist = new System.Collections.ArrayList();
            // Only fields flagged IsBatchEdit for the current SYSTEM_ID and table are taken, in
            // porder order. The rows form the column headers, under the key headdl.
            string sql = "select s_fieldsdefine.*,sfs.porder as porder from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs.IsBatchEdit=1 and systemid ='" + system_id + "'" +
                "where tblcod='" + tablecod.Replace("'", "''") + "'order by porder ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            foreach (DataRow r in dt.Rows)
            {
                headlist.Add(r);
            }
            // Any code other than A11 reads its years from BJJA62.BJJA6201, newest first.
            if (tablecod == "A11")
            {
                Classsql = "select distinct year (a1107) as year from a11 order by year desc";
            }
            else
            {
                Classsql = "select distinct year (BJJA6201) as year from BJJA62 order by year desc";
            }

            DataTable getclassdt = DataSource.ExecuteQuery(Classsql);
            // The node id from UserRight limits the templates to those linked to that node through
            // the scheme resource tables. Only templates for A11 or BJJA62 are returned, ordered
            // by table.
            string node_id=  UserRight.GetNodeId();
            //新添加的根据用户权限显示数据集字段及值
            string rightclsql = "SELECT sit.* FROM dbo.S_SCHEME_RESOURCE  ssr " +
                              " INNER JOIN dbo.s_Input_Template sit  ON sit.InputTemplateID = ssr.ID " +
                              "INNER JOIN dbo.S_SCHEME_POINT_RESOURCE_R sprr ON sprr.RESOURCEID = ssr.ID "+
                              "INNER JOIN dbo.S_SCHEME_NODE_R snr ON snr.POINT_RESOURCE = sprr.RID "+
                              "WHERE  sit.TblCod IN ('A11','BJJA62') AND snr.Nodeid='"+node_id +"' ORDER BY sit.TblCod";
            DataTable sourceDt = DataSource.ExecuteQuery(rightclsql);
            form.Ctx.Put("sourceDt", sourceDt);
            form.Ctx.Put("getclassdt", getclassdt);
            form.Ctx.Put("tablename", tablecod);
            form.Ctx.Put("headdl", headlist);

            return mapping.FindForward("success");
        }
    }
}
