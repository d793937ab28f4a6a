/*
 * Decides whether a set of records all belong to a given node and passes the answer to the
 * template as the string "isCurNodeData". The request gives a type code, a run of 36-character ids
 * and a node id. The ids are turned into a quoted IN list, and the type picks which table and
 * node-relation table to join. The flag is raised when the rows matching the node number exactly
 * as many as the ids given. A separate check on the session user in S_NODE_CONSTANT_R can also
 * raise it.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    class CheckIsNotInCurNodeAction : Action
    {
      
       

        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Starts false and is only ever set to true below, never cleared again, so any one
            // passing check decides the result.
            bool isWarns = false;
            string CheckType = request["checktype"] != null ? request["checktype"] : ""; //P,表示干部，U表示单位，O表示机构
            string CheckID = request["checkid"] != null ? request["checkid"] : "";
            string NodeID = request["nodeid"] != null ? request["nodeid"] : "";
            NodeID = NodeID.Replace("'", "''");

            //校验用户是否可增删改数据
            string userID = Convert.ToString(HttpContext.Current.Session["User_ID"]);
            string sl = "";
            int num = 0;
            // Ids are read as fixed 36-character blocks with no separator. For example, 74
            // characters give num = 2, and the last 2 characters are dropped. Fewer than 36
            // characters leave the list empty, so no table check runs.
            if (CheckID.Length >= 36)
            {
                num = (CheckID.Length / 36);
                for (int i = 0; i < num; i++)
                {
                    // Each block is wrapped in quotes with single quotes doubled, giving
                    // 'id1','id2', and the trailing comma is trimmed next.
                    sl += "'" + CheckID.Substring(i * 36, 36).Replace("'", "''") + "',";
                }
                sl = sl.Trim(',');
            }
            CheckID = sl;
            if (CheckType.ToUpper() == "P" && CheckID != "")
            {
                //判断人员是否在本节点的数据中
                DataTable dt = DataSource.ExecuteQuery("select r.nodeid from D01 left join D01_node_R r on D01.D00=r.D00 where D01.D00 in(" + CheckID + ")");
                // Set only when the rows whose nodeid equals NodeID number exactly num. For
                // example, two ids both related to the node give 2 == 2. An id with no relation
                // row gets a null nodeid from the left join and leaves the count short.
                if (dt.Select(@"nodeid='" + NodeID + "'").Length == num)
                {
                    isWarns = true;
                }
            }
            else if (CheckType.ToUpper() == "U" && CheckID != "")
            {
                DataTable dt = DataSource.ExecuteQuery("select r.nodeid from b01 left join b01_node_R r on b01.b00=r.b00 where b01.b00 in(" + CheckID + ")");
                if (dt.Select(@"nodeid='" + NodeID + "'").Length == num)
                {
                    isWarns = true;
                }
            }
            else if (CheckType.ToUpper() == "O" && CheckID != "")
            {
                // The O branch runs the same D01 and D01_node_R join as P, written in lowercase.
                DataTable dt = DataSource.ExecuteQuery("select r.nodeid from d01 left join d01_node_R r on d01.d00=r.d00 where d01.d00 in(" + CheckID + ")");
                if (dt.Select(@"nodeid='" + NodeID + "'").Length == num)
                {
                    isWarns = true;
                }
            }
            else if (CheckType.ToUpper() == "PP" && CheckID != "")
            {
                // PP checks people in a01 through a01_node_R.
                DataTable dt = DataSource.ExecuteQuery("select r.nodeid from a01 left join a01_node_R r on a01.a00=r.a00 where a01.a00 in(" + CheckID + ")");
                if (dt.Select(@"nodeid='" + NodeID + "'").Length == num)
                {
                    isWarns = true;
                }
            }

            //如果不是总管，判断用户是否可修改信息集
            if (WebCommon.IsGuid(userID))
            {
                string isModelOk = Convert.ToString(DataSource.ExecuteScalar(string.Format("select 1 from dbo.S_NODE_CONSTANT_R WHERE ID = '{0}' AND  NODECONSTANTID = '3620F0C0-D66D-411E-BDD8-DACC83155E8B' AND CVALUE = 1 AND NODEID = '{1}'", userID, NodeID)));
                if (isModelOk.Trim() == "1")
                {
                    isWarns = true;
                }
            }




            // The template receives the literal strings "True" or "False", not a boolean.
            if (isWarns)
            {
                form.Ctx.Put("isCurNodeData", "True");
            }
            else
            {
                form.Ctx.Put("isCurNodeData", "False");
            }

            return mapping.FindForward("success");
        }

        #endregion
    }
}
