/*
 * Moves a set of person records (a00 values) from the current node to a target node and then sends
 * the matching changes on. Comma-separated persons and nodeid come from the request, and missing
 * or malformed input leads to the "error" forward. One batched delete script runs first, then one
 * insert that gives the target node rows with pk '1'. After that, delete and add notices keyed as
 * "a00=node" pairs go through ObbevikCommon. Once the SQL has run, the outcome text is put under
 * "info" and "success" is returned.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Text;
using System.Text.RegularExpressions;
using SolraDex.GBXXGL.Data;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 设置节点主键为第一次导入的
    /// </summary>
    public class SavePerson2NodeAction : Action
    {

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="request">HttpRequest</param>
        /// <param name="response">HttpResponse</param>
        /// <param name="form">ActionForm</param>
        /// <param name="mapping">ActionMapping</param>
        /// <returns>ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
            ActionMapping mapping)
        {
            string persons = string.Empty;
            string toNodeID = string.Empty;
            if ((request["persons"] ?? "") != "")
                persons = request["persons"] ?? "";
            if ((request["nodeid"] ?? "") != "")
                toNodeID = request["nodeid"] ?? "";

            // A missing or empty parameter stops here, before any database work.
            if (toNodeID == string.Empty || persons == string.Empty)
                return mapping.FindForward("error");

            string[] personArr = persons.Split(',');
            foreach (string person in personArr)
            {
                // Each token may hold only letters, digits, underscore or hyphen, with an optional
                // single quote at each end. Any other token, including an empty one from a
                // trailing comma, rejects the whole request.
                if (!Regex.IsMatch(person, @"^'?[0-9A-Za-z_\-]+'?$"))
                    return mapping.FindForward("error");
            }
            string insertSql = string.Empty;
            StringBuilder sqlInsert = new StringBuilder();
            StringBuilder sqlDelete = new StringBuilder();
            //当前节点
            string nodeid = UserRight.GetNodeId();
            // Doubling single quotes lets these values sit inside the quoted SQL literals below.
            string safeToNodeID = toNodeID.Replace("'", "''");
            string safeNodeID = (nodeid ?? "").Replace("'", "''");
            for (int i = 0; i < personArr.Length; i++)
            {
                sqlDelete.Append(string.Format(@"delete from a01_jb01_r where a00={0} and nodeid='{2}' ;  delete from a01_jb03_r where a00={0} and nodeid='{2}'  delete from a01_node_r where a00={0} and (nodeid='{1}' or nodeid='{2}' );  update a01_node_r set pk='0' where nodeid='{2}' and a00={0};  delete from A01_Infoset_Modify_R where a00={0} and nodeid='{2}'  ", personArr[i], safeToNodeID, safeNodeID));
                // Only the last select leaves out "union", so the statement ends cleanly. For
                // persons 12,34 this gives "select 12 … union select 34 …". Plain union also drops
                // duplicate rows.
                if (i == personArr.Length - 1)
                    sqlInsert.Append("select " + personArr[i] + " as a00,'" + safeToNodeID + "' as nodeid,'1' as pk ");
                else
                    sqlInsert.Append("select " + personArr[i] + " as a00,'" + safeToNodeID + "' as nodeid,'1' as pk " + "union ");
            }
            if (sqlDelete.ToString() != "")
                DataSource.ExecuteNonQuery(sqlDelete.ToString());
            if (sqlInsert.ToString() != "")
                DataSource.ExecuteNonQuery("insert into a01_node_r " + sqlInsert.ToString());


            //*********************************通知下级节点，检查数据是否已经更新
            try
            {
                string[] a00s = new string[] { persons.Replace("'", "") };
                // Quotes are stripped and each person is paired with the target node. For
                // "'12','34'" and N5, "12,34," becomes "12=N5,34=N5," and then "12=N5,34=N5".
                string[] pk000001s = new string[] { ((persons.Replace("'", "") + ",").Replace(",", "=" + toNodeID + ",").TrimEnd(',')) };
                // Same pairing as above, but with the current node, for the notices about
                // relations taken away from it.
                string[] pk00000s = new string[] { ((persons.Replace("'", "") + ",").Replace(",", "=" + nodeid + ",").TrimEnd(',')) };

                DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] types = new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete };

                //处室
                ObbevikCommon.DoObbevik(pk00000s, "A01_JB01_R", null, types, "删除当前A00与处室关系:A01_JB01_r");

                //归口
                ObbevikCommon.DoObbevik(pk00000s, "A01_JB03_R", null, types, "删除当前A00与归口关系:A01_JB02_r");

                //删除当前节点 下A00与节点的关系
                ObbevikCommon.DoObbevik(pk00000s, "A01_NODE_R", null, types, "删除当前操作节点与A00关系A01_node_r");

                //收集到的、重新导入的，更新个码表中各种A00与各级节点的关联 
                ObbevikCommon.DoObbevik(pk000001s, "A01_NODE_R", null, types, "删除下发到的节点与A00关系:A01_node_r");

                //共享模板
                ObbevikCommon.DoObbevik(pk000001s, "A01_Infoset_Modify_R", null, types, "下级节点与共享模板关系:A01_Infoset_Modify_R");
                
                //改成添加

                types = new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Add };
                // The Add notice goes out only after every Delete notice has been sent.
                ObbevikCommon.DoObbevik(pk000001s, "A01_NODE_R", null, types, "下发单位到下级节点:A01_NODE_R");
            }
            catch (Exception e)
            {
                // A notification failure still returns "success", carrying the exception text as
                // info. The database changes already made are not undone here.
                form.Ctx.Put("info", e.Message);
                return mapping.FindForward("success");
            }
            form.Ctx.Put("info", "下发成功!");
            return mapping.FindForward("success");
        }
    }
}
