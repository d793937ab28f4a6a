/*
 * Saves a new display order for the units under the selected node, then syncs the change and
 * writes an operation log entry. "orders" holds 1-based original positions in their new sequence.
 * It is applied only when it has exactly as many entries as the current node list. Each unit gets
 * its new index as its sort code through ZB02Dao. One stored-procedure call per unit is then
 * passed to ObbevikCommon.DoObbevik. Finally the old and new orders are logged.
 */
using System;
using System.Collections;
using System.Web;

using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;


namespace SolraDex.GBXXGL.Web.Controller
{
    public class MoveUpDownAction : Action
    {
        public MoveUpDownAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
                   ActionForm form, ActionMapping mapping)
        {
            // For example "2,1,3" means the unit that was second is now first.
            string orders = HttpUtility.UrlDecode(request["orders"]);//id,sort

            string direction = request["direction"];

            string unitsId = WebCommon.GetContextValue(request, form, "unitsId");
            string dwid = WebCommon.GetContextValue(request, form, "dwid");
            string utype = WebCommon.GetContextValue(request, form, "utype");
            string treetype = WebCommon.GetContextValue(request, form, "treetype");//层级树类型

            string gktype = WebCommon.GetContextValue(request, form, "gktype");//归口类型

            GetTreeNode getTreeNode = new GetTreeNode();

            if (treetype == "")
            {
                treetype = getTreeNode.GetNodeType();
            }

            string unitids = "";
            String Unit = "";
            String bsUnit = "";

            if ((orders ?? "") != "")
            {


                ZB02Dao dao = new ZB02Dao();
                IList list = getTreeNode.GetAllNode(unitsId, utype, dwid, treetype, gktype);
                string[] result = orders.Split(',');//选中的值进行拆分

                string nodeid = UserRight.GetNodeId();

                // A length mismatch, e.g. the list changed since the page loaded, skips the
                // reorder entirely.
                if (list.Count > 0 && result.Length == list.Count)
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        string s = result[i];
                        if ((s != ""))
                        {
                            // Positions are 1-based, so "2" selects list[1].
                            int value = int.Parse(s) - 1;

                            GetTreeNode.NewOrgTree o = (GetTreeNode.NewOrgTree)list[value];//赋予引用变量o 当在循环里输入 result=0,1,2时，就从list 中找到编码是 0，1，2的学校了
                            string tmpDmcod = o.DmCod;
                            string tmpDmcpt = o.DmCpt;

                            // With orders "2,1,3": list[1] gets sort code 0, list[0] gets 1, and
                            // list[2] gets 2.
                            ZB02 zb02 = new ZB02(tmpDmcod, i);
                            dao.updateInpfrq(gktype, nodeid, unitsId, zb02, tmpDmcod);


                            unitids = unitids == "" ? tmpDmcod : unitids + "," + tmpDmcod;

                            // pnode is the unit that sat at position i before the move. It records
                            // the old order, while o records the new one.
                            GetTreeNode.NewOrgTree pnode = (GetTreeNode.NewOrgTree)list[i];//pnode 原位置节点
                            string bp_dmcod = pnode.DmCod;
                            string bp_dmcpt = pnode.DmCpt;
                            int bp_porder = i + 1;
                            // Both strings use the entry format ";B00,code|porder,n|B0101,name".
                            // bsUnit lists the new order and Unit lists the old order for the same
                            // positions.
                            bsUnit = bsUnit + ";B00," + tmpDmcod + "|porder," + bp_porder + "|B0101," + tmpDmcpt;
                            Unit = Unit + ";B00," + bp_dmcod + "|porder," + bp_porder + "|B0101," + bp_dmcpt;
                        }
                    }
                }
            }


            #region 增加数据机构
            try
            {
                // The whole comma-joined ID list is passed as a single key, with quotes removed.
                string[] keys = new string[] { unitids.Replace("'", "") };
                string table = "ZB02";
                string[] sqls = unitids.Split(',');
                for (int i = 0; i < sqls.Length; i++)
                {
                    // Builds one stored procedure call per unit code, each quoted as a literal.
                    sqls[i] = "UDPerOrderByUnit '" + sqls[i].ToString() + "'";
                }
                EnumCommon.HandleTypes[] ts = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.Update };
                ObbevikCommon.DoObbevik(keys, table, sqls, ts, "单位排序功能:" + table);
            }
            catch (Exception) { return mapping.FindForward("success"); }
            #endregion



            #region 添加到操作日志中
            try
            {

                HttpRequest Req = System.Web.HttpContext.Current.Request;
                // The client IP is taken from X-Forwarded-For first, then REMOTE_ADDR, then
                // UserHostAddress.
                string ipAddress = Req.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(ipAddress))
                {
                    ipAddress = Req.ServerVariables["REMOTE_ADDR"];
                }
                if (string.IsNullOrEmpty(ipAddress))
                {
                    ipAddress = Req.UserHostAddress;
                }

                // SYSTEM_ID and USER_ID must be in the session. If either is missing, an exception
                // is thrown here and swallowed below, so no log row is written.
                int systemid = int.Parse(System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString());
                //插入操作日志
                string userName = System.Web.HttpContext.Current.Session["USER_NAME"] + "";

                string nodeID = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
                string user_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
                string strInsert = @"insert into bap_op_log
	                                (LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,
                                    OP_OLD,OP_NEW,OP_USER_NAME,OP_USER_ID,OP_CLASS,USERIP,nodeid,systemid) 
                                   values
	                                ('{0}', '{1}', 'paixu', 'update', 'form', 'ZB02', 
                                     '{2}', '{3}','{4}', '{5}', '{6}','SolraDex.GBXXGL.Web.Controller.MoveUpDownAction','{7}','{8}','{9}')";

                // Placeholders in order: a new GUID, the current time, the key (dwid, or unitsId
                // when dwid is empty), old order, new order, user name, user ID, IP, node and
                // system. String values are quote-escaped.
                strInsert = string.Format(strInsert, System.Guid.NewGuid(), System.DateTime.Now.ToString(), EscapeSql((dwid == "") ? unitsId : dwid), EscapeSql(Unit), EscapeSql(bsUnit), EscapeSql(userName), EscapeSql(user_id), EscapeSql(ipAddress), EscapeSql(nodeID), systemid);

                DataSource.ExecuteNonQuery(strInsert);
            }
            catch (Exception)
            {
            }
            #endregion

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal. Null
            // passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        private static SolraDex.DBLog.Web.CommonLog logger = new SolraDex.DBLog.Web.CommonLog();
    }

}
