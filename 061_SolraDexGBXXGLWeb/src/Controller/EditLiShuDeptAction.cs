/*
 * Moves a unit under a new parent unit and rebuilds the zb02_hiber ancestor rows for the unit and
 * its whole subtree. Execute validates the request and rejects a move that would put a unit under
 * itself or under one of its descendants. It copies the new parent's ancestors into the unit's
 * rows with each level raised by one, adds the direct-parent row, sends the rows through
 * SendHiber, updates B01.B0144B and queues a B01 message. EidtParentcod then repeats the copy for
 * each descendant, recursing down the tree.
 */
using System;
using System.Data;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class EditLiShuDeptAction : SolraDex.ezWeb.Controller.Action
    {
        public EditLiShuDeptAction()
        {
        }

        /// <summary>
        /// Set once when the action instance is created, from UserRight.GetNodeId, and used by
        /// every SendHiber call.
        /// </summary>
        public string nodeid = UserRight.GetNodeId();

        public GetKey EditZb02 = new GetKey();

        /// <summary>
        /// 修改单位的隶属部门
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {

            string b00 = string.Empty;
            string action = string.Empty;
            string dmParentCod = string.Empty;

            // depid and action are required; an empty value of either returns the error forward.
            // depid and DmParentCod have their quotes doubled before use in SQL.
            if ((request["depid"] ?? "") != "") b00 = (request["depid"].ToString() ?? "").Replace("'", "''");
            if ((request["action"] ?? "") != "") action = request["action"].ToString() ?? "";
            if ((request["DmParentCod"] ?? "") != "") dmParentCod = (request["DmParentCod"] ?? "").Replace("'", "''");
            if (b00 == "") return mapping.FindForward("error");
            if (action == "") return mapping.FindForward("error");
            // Without DmParentCod nothing changes and the action forwards to success.
            if(dmParentCod!=string.Empty)
            {

            // Making a unit its own parent is rejected; the codes are compared case-insensitively.
            if (b00.ToUpper() == dmParentCod.ToUpper())
            {
                string result2 = "errorCode=-1";
                form.Ctx.Put("error", result2);
                return mapping.FindForward("error");
            }

            // Counts rows in which b00 is an ancestor of the proposed parent at any level. A
            // non-zero count means the move would form a cycle, so it is rejected. If the query
            // throws, cnt stays 0 and the move goes ahead.
            string sqlCount = " SELECT COUNT(*) FROM ZB02_Hiber WHERE DmParentCod = '{0}' AND DmCod = '{1}' ";
            string sql = string.Format(sqlCount, b00, dmParentCod);
            int cnt = 0;
            try
            {
                cnt = Convert.ToInt32(DataSource.ExecuteScalar(sql));

            }
            catch (Exception)
            { }
            if (cnt > 0)
            {
                string result2 = "errorCode=-1";
                form.Ctx.Put("error", result2);
                return mapping.FindForward("error");
            }

            // The new parent's rows are read before the unit's own rows are deleted. Example:
            // parent P has rows (P,Q,1) and (P,R,2), so unit U gets (U,Q,2) and (U,R,3), then
            // (U,P,1) below. Rows at level 0 are not copied.
            DataTable dtDmParentCod = DataSource.ExecuteQuery(string.Format
                ("select * from zb02_hiber where dmcod='{0}'", dmParentCod));
            DataSource.ExecuteNonQuery(string.Format
                ("delete from zb02_hiber where dmcod='{0}'", b00));
            foreach (DataRow dr in dtDmParentCod.Rows)
            {
                if (dr["DmParentLev"].ToString() != "0")
                {
                    DataSource.ExecuteNonQuery(string.Format("insert into zb02_hiber(Dmcod,DmparentCod,DmparentLev)values('{0}','{1}','{2}')", b00, dr["DmParentCod"].ToString().Replace("'", "''"), (int.Parse(dr["DmParentLev"].ToString()) + 1)));
                }
            }
            DataSource.ExecuteNonQuery(string.Format("insert into zb02_hiber(Dmcod,DmparentCod,DmparentLev)values('{0}','{1}','{2}')", b00, dmParentCod, "1"));

            string hiber = string.Empty;
            // SendHiber runs after all of the unit's rows are in place.
            hiber = b00;
            //发送zb02_hiber中的数据到归并节点
            EditZb02.SendHiber(hiber, nodeid);

            // 修改隶属部门
            DataSource.ExecuteNonQuery(string.Format
                ("update b01 set B0144B='{0}' where b00='{1}'", dmParentCod, b00));

                //发送消息
                string[] ty3a01 = new string[] { b00 };
                string a01 = "B01";
                EnumCommon.HandleTypes[] ht = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.add };
                // This DoObbevik overload is called without the numeric argument that the other
                // actions pass.
                ObbevikCommon.DoObbevik(ty3a01, a01,null, ht, "更新隶属单位:" + a01);

                // Descendants are updated after the unit's own rows, because each child copies the
                // rows just written for its parent.
                object aadmi = EidtParentcod(b00);//更新此单位所有子单位的隶属关系

                return mapping.FindForward("success");

            }
            else
            return mapping.FindForward("success");

        }

        /// <summary>
        /// 找到该单位下级的所有子单位
        /// </summary>
        /// <param name="DmCod"></param>
        /// <returns></returns>
        public object EidtParentcod(string DmCod)
        {
            // Selects the direct children of DmCod, which are the rows at parent level 1.
            string sqlunit = "select * from zb02_hiber where DmParentcod ='" + DmCod + "' and DmparentLev='1' ";
            DataTable dtunit = DataSource.ExecuteQuery(sqlunit);
            string sqlori = "";
            string sqlupdate = "";
            if (dtunit.Rows.Count > 0)
            {
                sqlori = string.Format("select * from zb02_hiber where Dmcod='{0}'", DmCod);
                // dtori holds DmCod's freshly rebuilt ancestor rows. Each child's old rows are
                // deleted, then the child gets these rows with level + 1 (level 0 skipped),
                // followed by its direct-parent row pointing to DmCod.
                DataTable dtori = DataSource.ExecuteQuery(sqlori);
                foreach (DataRow dr in dtunit.Rows)
                {

                    string childCod = dr["DmCod"].ToString().Replace("'", "''");
                    DataSource.ExecuteNonQuery(string.Format("delete from zb02_hiber where dmcod='{0}'", childCod));
                    foreach (DataRow drr in dtori.Rows)
                    {
                        if (drr["DmParentLev"].ToString() != "0")
                            DataSource.ExecuteNonQuery(string.Format("insert into zb02_hiber(Dmcod,DmparentCod,DmparentLev)values('{0}','{1}','{2}')", childCod, drr["DmParentCod"].ToString().Replace("'", "''"), (int.Parse(drr["DmParentLev"].ToString()) + 1)));

                    }
                    // For a child, SendHiber is called before its level-1 row to DmCod is
                    // inserted.
                    string hiber = string.Empty;
                    hiber = dr["DmCod"].ToString();
                    //发送zb02_hiber中的数据到归并节点
                    EditZb02.SendHiber(hiber, nodeid);
                    DataSource.ExecuteNonQuery(string.Format("insert into zb02_hiber(Dmcod,DmparentCod,DmparentLev)values('{0}','{1}','{2}')", childCod, DmCod, "1"));
                    // Recursion continues depth-first through the subtree and ends at units
                    // without children; the cycle check in Execute keeps it from looping. The
                    // method always returns null.
                    object add = EidtParentcod(childCod);
                }
                return null;
            }
            else
            {
                return null;
            }
           
        }
    }
}
