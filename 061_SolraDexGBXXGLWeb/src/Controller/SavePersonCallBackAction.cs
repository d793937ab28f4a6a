/*
 * Moves each selected person from the current primary node to the current user's node, mirroring
 * the unit callback but on a01 tables. For each valid id, it looks up the old pk='1' node and
 * deletes the A01_jb01_r and A01_jb03_r rows for that node. It then replaces the a01_node_r links
 * with one pk=1 link to the user's node, all in one batch per id. The collected pairs go to
 * DoObbevik per table, with the Delete calls first and the Insert last.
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
    class SavePersonCallBackAction : SolraDex.ezWeb.Controller.Action
    {
        public SavePersonCallBackAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string personId = string.Empty;
            string personName = string.Empty;
            string nodeid = UserRight.GetNodeId();
            if ((request["persons"] ?? "") != "")
            {
                personId = request["persons"] ?? "";
            }
            if ((request["personname"] ?? "") != "")
            {
                personName = request["personname"] ?? "";
            }
            if (personId == String.Empty)
            {
                return mapping.FindForward("error");
            }
            // The relation deletes come first, because their subqueries rely on the pk='1' row
            // that the third statement removes. Deleting nodeid={1} as well keeps the following
            // insert from duplicating a link.
            string sql = "delete from A01_jb01_r where A00={0} and nodeid in (select nodeid from A01_node_r where A00={0} and pk='1') ; "
                + " delete from A01_jb03_r where A00={0} and nodeid in (select nodeid from A01_node_r where A00={0} and pk='1'); "
                + " delete from a01_node_r where (pk=1 or nodeid='{1}') and a00={0} ; insert into a01_node_r(a00,nodeid,pk) values({0},'{1}','1')";
            string[] ids = personId.Split(',');
            string DelId = string.Empty;
            StringBuilder Outids = new StringBuilder();
            StringBuilder Inids = new StringBuilder();
            for (int i = 0; i < ids.Length; i++)
            {
                // Accepts only a bare number or a single-quoted word of letters, digits,
                // underscores and hyphens; any other id is skipped without error.
                if (!Regex.IsMatch(ids[i], @"^\s*('[\w\-]+'|\d+)\s*$"))
                {
                    continue;
                }
                // Convert.ToString turns a null scalar into an empty string, so persons without a
                // pk='1' link are left out of the old pairs.
                DelId = Convert.ToString(DataSource.ExecuteScalar(string.Format("select nodeid from a01_node_r where a00={0} and pk='1'", ids[i].ToString())));
                if (!string.IsNullOrEmpty(DelId))
                {
                    Outids.Append(ids[i].Replace("'", "") + "=" + DelId + ",");
                }
                Inids.Append(ids[i].Replace("'", "") + "=" + nodeid + ",");
                // Each id runs its own batch right away, so ids earlier in the list are already
                // moved if a later one throws here.
                DataSource.ExecuteNonQuery(string.Format(sql, ids[i].ToString(), nodeid));

            }
            try
            {
                // When no id had an old link, ios holds a single empty string rather than an empty
                // array.
                string[] ios = new string[] { Outids.ToString().TrimEnd(',') };
                string[] ins = new string[] { Inids.ToString().TrimEnd(',') };
                EnumCommon.HandleTypes[] types = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Delete };
                ObbevikCommon.DoObbevik(ios, "A01_NODE_R", null, types, "删除a00与原nodeid关系:A01_NODE_R");
                ObbevikCommon.DoObbevik(ios, "A01_JB01_R", null, types, "删除a00与原jb01关系:A01_JB01_R");
                ObbevikCommon.DoObbevik(ios, "A01_JB03_R", null, types, "删除a00与原jb03关系:A01_JB03_R");
                ObbevikCommon.DoObbevik(ins, "A01_NODE_R", null, types, "增加人员与当前节点关系:A01_NODE_R");
                types = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Insert };
                ObbevikCommon.DoObbevik(ins, "A01_NODE_R", null, types, "回收人员到本节点:A01_NODE_R");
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
