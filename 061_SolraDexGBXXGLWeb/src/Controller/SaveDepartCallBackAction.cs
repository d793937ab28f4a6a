/*
 * Moves each selected unit from its current primary node to the current user's node. For every
 * valid id, it records the old pk='1' node, deletes the unit's B01_jb01_r and B01_jb02_r rows for
 * that node, and replaces the node link. It then passes the old and new pairs to DoObbevik for
 * each affected table. An empty DWs forwards to error. A failure in the DoObbevik calls is shown
 * under info, but the view is still success.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.GBXXGL.Data;
using Aspose.Words;
using Aspose.Words.Tables;
using Aspose.Cells;


namespace SolraDex.GBXXGL.Web.Controller
{
    class SaveDepartCallBackAction : SolraDex.ezWeb.Controller.Action
    {
        public SaveDepartCallBackAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string DWs = string.Empty;
            string dwname = string.Empty;
            string nodeid = UserRight.GetNodeId();
            if ((request["DWs"] ?? "") != "")
            {
                DWs = request["DWs"] ?? "";
            }
            if ((request["dwname"] ?? "") != "")
            {
                dwname = request["dwname"] ?? "";
            }
            if (DWs == string.Empty)
            {
                return mapping.FindForward("error");
            }
            // {0} is the unit id and {1} the target node. The two relation deletes must run before
            // the node link is removed, because their subqueries find the old node through the
            // pk='1' row. Also deleting nodeid={1} avoids a duplicate link before the insert.
            string sql = " delete from B01_jb01_r where B00={0} and nodeid in (select nodeid from B01_node_r where B00={0} and pk='1') ; "
                + " delete from B01_jb02_r where B00={0} and nodeid in (select nodeid from B01_node_r where B00={0} and pk='1'); "
                + " delete from B01_node_r where (pk=1 or nodeid='{1}') and b00={0}; insert into b01_node_r(b00,nodeid,pk) values({0},'{1}','1')";
            string[] ids = DWs.Split(',');
            string DelId = string.Empty;
            StringBuilder Outids = new StringBuilder();
            StringBuilder Inids = new StringBuilder();
            for (int i = 0; i < ids.Length; i++)
            {
                // Only a bare number, or a single-quoted run of letters, digits, underscores and
                // hyphens with optional spaces, is accepted; other ids are skipped silently. So 12
                // and 'ab-3' pass, but ab does not.
                if (!Regex.IsMatch(ids[i], @"^\s*('[\w\-]+'|\d+)\s*$"))
                {
                    continue;
                }
                object delObj = DataSource.ExecuteScalar(string.Format("select nodeid from B01_node_r where B00={0} and pk='1'", ids[i].ToString()));
                DelId = delObj == null ? null : delObj.ToString();
                if (DelId != null)
                {
                    // Pairs are written as id=node with quotes stripped, so 'ab-3' on node 7 gives
                    // ab-3=7. Units without a pk='1' link get no old pair.
                    Outids.Append(ids[i].Replace("'", "") + "=" + DelId + ",");
                }
                Inids.Append(ids[i].Replace("'", "") + "=" + nodeid + ",");
                DataSource.ExecuteNonQuery(string.Format(sql, ids[i].ToString(), nodeid));

            }
            try
            {
                // All pairs become one comma-separated string in a single-element array, such as
                // 12=3,15=3.
                string[] ios = new string[] { Outids.ToString().TrimEnd(',') };
                string[] ins = new string[] { Inids.ToString().TrimEnd(',') };
                EnumCommon.HandleTypes[] types = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete };
                ObbevikCommon.DoObbevik(ios, "B01_NODE_R", null, types, "删除单位与原节点关系pk=1:B01_NODE_R");
                ObbevikCommon.DoObbevik(ios, "B01_JB01_R", null, types, "删除单位与原处室关系:B01_JB01_R");
                ObbevikCommon.DoObbevik(ios, "B01_JB02_R", null, types, "删除单位与原归口关系:B01_JB02_R");
                ObbevikCommon.DoObbevik(ins, "B01_NODE_R", null, types, "删除单位与当前节点关系pk=0:B01_NODE_R");
                types = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Insert };
                ObbevikCommon.DoObbevik(ins, "B01_NODE_R", null, types, "回收单位到本节点:B01_NODE_R");
            }
            catch (Exception ex)
            {
                form.Ctx.Put("info", ex.Message);
                return mapping.FindForward("success");
            }
            return mapping.FindForward("success");
        }

    }
}
