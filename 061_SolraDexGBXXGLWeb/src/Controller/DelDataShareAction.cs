/*
 * Clears the data sharing of the posted persons with other nodes and queues messages for the
 * affected tables. Execute first deletes the persons' info-set modification rows. It then deletes
 * their node, jb01 and jb03 relation rows that belong to nodes other than the current one. Finally
 * it makes one DoObbevik call that pairs the person list with five tables and five handle types.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using System.Net.Sockets;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    class DelDataShareAction : SolraDex.ezWeb.Controller.Action
    {
        public DelDataShareAction()
        {
        }
        /// <summary>
        /// 清除所有干部数据共享
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            // personid is a comma-separated list of a00 keys and must be present, because it is
            // split without a null check. An empty value skips the deletes but still runs the
            // messaging.
            string personid = request["personid"];
            string nodeid = UserRight.GetNodeId();//从干部子集获得所需节点ID
            if (personid != "")
            {
                string inList = "";
                foreach (string id in personid.Split(','))
                {
                    // Each key is trimmed of spaces and surrounding quotes, inner quotes are
                    // doubled, and the result is quoted: " 'P1', P2" gives 'P1','P2'.
                    string safeId = "'" + id.Trim().Trim('\'').Replace("'", "''") + "'";
                    inList = inList == "" ? safeId : inList + "," + safeId;
                }
                // This delete removes the A01_Infoset_Modify_R rows for every node, not only for
                // other nodes.
                string delstr2 = "Delete from A01_Infoset_Modify_R where a00 in (" + inList + ")";
                DataSource.ExecuteNonQuery(delstr2);
                // Three statements run in one batch. Rows of the current node are kept, and
                // A01_Node_R rows with PK 1 are kept as well.
                string delstr = "Delete from A01_Node_R where a00 in(" + inList + ") and nodeid <> '" + nodeid + "' and PK<> 1 Delete from A01_jb01_R where a00 in(" + inList + ") and nodeid <> '" + nodeid + "'  Delete from A01_jb03_R where a00 in(" + inList + ") and nodeid <> '" + nodeid + "' ";
                DataSource.ExecuteNonQuery(delstr);
            }
            //进行消息发送
            try
            {

                //所有相关的子集排序
                string[] persons = new string[] { personid.Replace("'", ""), personid.Replace("'", ""), personid.Replace("'", ""), personid.Replace("'", ""), personid.Replace("'", "") };//要发送的消息人员信息
                // The five person entries, table names and handle types line up by position: A01
                // add, A01_Infoset_Modify_R update, A01_Node_R deleteSub, and A01_jb01_R and
                // A01_jb03_R deleteMain.
                string z2 = "A01,A01_Infoset_Modify_R,A01_Node_R,A01_jb01_R,A01_jb03_R";//要发送消息的表
                EnumCommon.HandleTypes[] allA = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.add, EnumCommon.HandleTypes.update, EnumCommon.HandleTypes.deleteSub, EnumCommon.HandleTypes.deleteMain, EnumCommon.HandleTypes.deleteMain };
                ObbevikCommon.DoObbevik(persons, z2,null,allA, 20, "清除所有干部数据共享:" + z2);
            }
            catch (Exception s2)
            {
                return mapping.FindForward("success");
            }
            return mapping.FindForward("success");
        }
    }
}
