/*
 * Serves the lookups behind moving a party organisation under a new parent. A posted type chooses
 * one of three paths: check and load the organisation being moved, check and load the chosen new
 * parent, or load a linked unit. Each path doubles single quotes in its ids, runs scalar SQL
 * queries and puts the results into form.Ctx under fixed keys for the view. A check method must
 * pass before its matching loader runs; on failure it leaves a message under checkerror instead.
 * Node rules are judged against the session's NODE_ID, so the session must already hold it.
 */
using System;
using System.Data;
using SolraDex.Dyxxgl.Data;

using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.Dyxxgl.Web.Organ
{
    class OrganMoveGetValuesAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Always forwards to success. The view tells the outcomes apart by which context keys are
        /// set: checkerror for a failed check, or the value keys written by a loader.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Without a posted type nothing is looked up. The id field, and bqyid for the new
            // type, are read with ToString, so these posts expect those fields to be present.
            if (request.Form["type"] != null)
            {
                switch (request.Form["type"].ToString())
                {
                    case "old":
                        // For old, id is the organisation being moved. Its details load only if it
                        // passes the three ownership and sharing checks.
                        if (checkOldOrganCanUse(request.Form["id"].ToString(), form))
                            getOldValues(request.Form["id"].ToString(), form);
                        break;
                    case "new":
                        // For new, id is the candidate new parent and bqyid is the organisation
                        // being moved. Both go to the check and then to the loader.
                        if (checkNewOrganCanUse(request.Form["id"].ToString(), request.Form["bqyid"].ToString(), form))
                            getNewValues(request.Form["id"].ToString(), request.Form["bqyid"].ToString(), form);
                        break;
                    case "changeunit":
                        // changeunit runs no check and loads the node and parent of the unit given
                        // in id.
                        getChangeUnitValues(request.Form["id"].ToString(), form);
                        break;
                    default:
                        break;
                }
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 检查组织可用性
        /// </summary>
        /// <param name="oldid">当前选中id</param>
        /// <param name="form">表单</param>
        /// <returns></returns>
        public static bool checkOldOrganCanUse(string oldid,ActionForm form)
        {
            // Quotes are doubled because the id is pasted into SQL string literals below; a null
            // id becomes empty text. The checks run in order and stop at the first failure: the
            // organisation must not belong to the session's own node, must belong to one of its
            // child nodes, and its legal unit must not be a shared cadre unit.
            oldid = (oldid ?? "").Replace("'", "''");
            // Rejects an organisation whose node is exactly NODE_ID. Organisations of the current
            // node itself cannot be moved through this feature.
            if (DataSource.ExecuteScalar2("select nodeid from d01_node_r where d00='" + oldid + "'").ToString() == HttpContext.Current.Session["NODE_ID"].ToString())
            {
                form.Ctx.Put("checkerror", "所选组织为本节点管理的组织,不能使用组织迁移功能");
                return false;
            }
            else if (DataSource.ExecuteScalar2("select d00 from d01_node_r where nodeid in (select nodeid from z_nodetree_partyhiber where parentNodeid='" + HttpContext.Current.Session["NODE_ID"].ToString() + "') and d00 ='" + oldid + "'").ToString() == "")
            {
                // Reached when no child node listed under NODE_ID in z_nodetree_partyhiber owns
                // this organisation, that is, when the query comes back empty.
                form.Ctx.Put("checkerror", "所选组织不是本节点所属下级节点的组织，不能使用组织迁移功能");
                return false;
            }
            else if (DataSource.ExecuteScalar2("select b01.b0101 from d01_b01_r,b01 where b01.b00=d01_b01_r.b00 and b01.bjxb0198=1 and b01.bjxb0199=1 and d00='" + oldid + "'").ToString() != "")
            {
                // The same query runs again to fetch the unit name b0101 for the message. It names
                // the linked b01 unit that has both bjxb0198 and bjxb0199 equal to 1.
                string info=DataSource.ExecuteScalar2("select b01.b0101 from d01_b01_r,b01 where b01.b00=d01_b01_r.b00 and b01.bjxb0198=1 and b01.bjxb0199=1 and d00='" + oldid + "'").ToString();
                form.Ctx.Put("checkerror", "所选组织对应法人单位有干部共享的单位'" + info + "'，请删除与其对应关系或取消其共享");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// 检查新上级组织可用性
        /// </summary>
        /// <param name="newparentid">新上级组织id</param>
        /// <param name="bqyid">被迁移组织</param>
        /// <param name="form"></param>
        /// <returns></returns>
        public static bool checkNewOrganCanUse(string newparentid,string bqyid,ActionForm form)
        {
            // Both ids are quote-doubled for the SQL below. The new parent must sit on NODE_ID or
            // one of its child nodes, must not share a node with the organisation being moved, and
            // must not have d0121 equal to 631 or 632. The first rule that fails writes checkerror
            // and returns false.
            newparentid = (newparentid ?? "").Replace("'", "''");
            bqyid = (bqyid ?? "").Replace("'", "''");
            if (DataSource.ExecuteScalar2("select nodeid from d01_node_r where d00='" + newparentid + "' and (nodeid in(select nodeid from dbo.Z_NodeTree_PartyHiber where parentnodeid = '" + HttpContext.Current.Session["NODE_ID"].ToString() + "') or nodeid ='" + HttpContext.Current.Session["NODE_ID"].ToString() + "')").ToString() == "")
            {
                form.Ctx.Put("checkerror", "所选新上级组织不是本节点及其下级节点管理的组织,请重新选择");
                return false;
            }
            else if (DataSource.ExecuteScalar2("select nodeid from d01_node_r where d00='" + newparentid + "' and nodeid=(select nodeid from d01_node_r where d00='" + bqyid + "')").ToString() != "")
            {
                // Reached when the new parent's node equals the node of bqyid, so the move would
                // not change the node.
                form.Ctx.Put("checkerror", "所选新上级组织与被迁移组织在同一节点，请重新选择");
                return false;
            }
            else if (DataSource.ExecuteScalar2("select d00 from d01 where d00 = '" + newparentid + "' and (d0121='631' or d0121='632')").ToString() != "")
            {
                // Reached when d01 holds the new parent with a d0121 of 631 or 632.
                form.Ctx.Put("checkerror", "所选新上级组织为党支部或联合党支部，请重新选择");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// 取得迁移旧组织基础信息
        /// </summary>
        /// <param name="oldid">迁移旧组织id</param>
        /// <param name="form"></param>
        public static void getOldValues(string oldid,ActionForm form)
        {
            // Each value comes from an independent scalar query on the quote-doubled id. The
            // oldparent and oldparentnode queries both take the ancestor at dmparentlev 1 in
            // partymana_hiber: the first returns that ancestor's dmcpt, the second the name of its
            // node.
            oldid = (oldid ?? "").Replace("'", "''");
            string oldparent = DataSource.ExecuteScalar2("select dmcpt from partymana p inner join partymana_hiber ph on ph.dmparentcod=p.dmcod where ph.dmparentlev=1 and ph.dmcod='" + oldid + "'").ToString();
            string oldnode = DataSource.ExecuteScalar2("select name from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + oldid + "'").ToString();
            string oldunit = DataSource.ExecuteScalar2("select zb02.dmcpt from d01_b01_r r left join zb02 on zb02.dmcod=r.b00 where r.d00='" + oldid + "'").ToString();
            string oldparentnode = DataSource.ExecuteScalar2("select name from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00=(select p.dmcod from partymana p inner join partymana_hiber ph on ph.dmparentcod=p.dmcod where ph.dmparentlev=1 and ph.dmcod='" + oldid + "')").ToString();
            // The three counts cover members whose bjxa0112 is the organisation itself, or any
            // organisation that lists it as dmparentcod in partymana_hiber. They are split by
            // bjxa0111 values p1, p2 and p3 and passed on as text.
            string underorganp1 = DataSource.ExecuteScalar2("select count(a00) from a01 where (bjxa0112 in(select dmcod from partymana_hiber where dmparentcod = '" + oldid + "') or bjxa0112 = '" + oldid + "') and bjxa0111='p1' ").ToString();
            string underorganp2 = DataSource.ExecuteScalar2("select count(a00) from a01 where (bjxa0112 in(select dmcod from partymana_hiber where dmparentcod = '" + oldid + "') or bjxa0112 = '" + oldid + "') and bjxa0111='p2' ").ToString();
            string underorganp3 = DataSource.ExecuteScalar2("select count(a00) from a01 where (bjxa0112 in(select dmcod from partymana_hiber where dmparentcod = '" + oldid + "') or bjxa0112 = '" + oldid + "') and bjxa0111='p3' ").ToString();


            // The view reads these keys: oldparentorgan, oldnode, oldunit, oldparentnode and
            // underorganp1 to underorganp3.
            form.Ctx.Put("oldparentorgan", oldparent);
            form.Ctx.Put("oldnode",oldnode);
            form.Ctx.Put("oldunit", oldunit);
            form.Ctx.Put("oldparentnode", oldparentnode);
            form.Ctx.Put("underorganp1", underorganp1);
            form.Ctx.Put("underorganp2", underorganp2);
            form.Ctx.Put("underorganp3", underorganp3);
        }

        /// <summary>
        /// 取得迁移到新组织基础信息
        /// </summary>
        /// <param name="newid">迁移到新组织id</param>
        /// <param name="form"></param>
        public static void getNewValues(string newid,string bqyid,ActionForm form)
        {
            newid = (newid ?? "").Replace("'", "''");
            bqyid = (bqyid ?? "").Replace("'", "''");
            // dt1 collects the distinct organisations attached to the moved organisation's node or
            // to any node whose parent is that node. dt2 collects the moved organisation and every
            // organisation under it in partymana_hiber.
            DataTable dt1 = DataSource.ExecuteQuery("select distinct d00 as organs from d01_node_r where nodeid in (select znp.nodeid from partymana p left join d01_node_r dr on dr.d00= p.dmcod left join z_nodetree_partyhiber znp on znp.parentNodeid=dr.nodeid or znp.nodeid=dr.nodeid where p.dmcod = '" + bqyid + "') order by organs");
            DataTable dt2 = DataSource.ExecuteQuery("select distinct dmcod as organs from partymana_hiber where dmparentcod = '" + bqyid + "' or dmcod = '" + bqyid + "' order by organs");
            string nodename = "";
            string nodenamevalue = "";
            // Equal row counts choose the moved organisation's own node; otherwise the new
            // parent's node is used. For example, an organisation with three descendants gives dt2
            // four rows; if its node and child nodes hold four organisations, the node of bqyid is
            // kept.
            if (dt1.Rows.Count == dt2.Rows.Count)
            {
                //新上级党委节点
                nodename = DataSource.ExecuteScalar2("select name from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + bqyid + "'").ToString();
                nodenamevalue = DataSource.ExecuteScalar2("select r.nodeid from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + bqyid + "'").ToString();
            }
            else
            {
                //新上级党委节点
                nodename = DataSource.ExecuteScalar2("select name from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + newid + "'").ToString();
                nodenamevalue = DataSource.ExecuteScalar2("select r.nodeid from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + newid + "'").ToString();
            }
            //新机关
            string unitname = DataSource.ExecuteScalar2("select p.dmcpt from d01_b01_r r inner join zb02 p on p.dmcod=r.b00 where r.d00='" + bqyid + "'").ToString();
            string unitnamevalue = DataSource.ExecuteScalar2("select p.dmcod from d01_b01_r r inner join zb02 p on p.dmcod=r.b00 where r.d00='" + bqyid + "'").ToString();
            //新上级节点
            string parentnodename = DataSource.ExecuteScalar2("select name from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + newid + "'").ToString();
            string parentnodevalue = DataSource.ExecuteScalar2("select r.nodeid from d01_node_r r inner join z_nodetree z on z.nodeid=r.nodeid where d00='" + newid + "'").ToString();

            // Each name is stored together with a matching value key that holds the code behind
            // it.
            form.Ctx.Put("newnode", nodename);
            form.Ctx.Put("newnodevalue", nodenamevalue);
            form.Ctx.Put("newunit", unitname);
            form.Ctx.Put("newunitvalue", unitnamevalue);
            form.Ctx.Put("newparentnode", parentnodename);
            form.Ctx.Put("newparentnodevalue", parentnodevalue);
        }

        /// <summary>
        /// 取得联动经费保障基础信息
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="form"></param>
        public static void getChangeUnitValues(string uid,ActionForm form)
        {
            // The quote-doubled uid is a unit code. dwnodename is looked up with the node id found
            // first, so these two queries must stay in this order.
            uid = (uid ?? "").Replace("'", "''");
            string dwnodevalue = DataSource.ExecuteScalar2("select nodeid from b01_node_r where b00='" + uid + "'").ToString();
            string dwnodename = DataSource.ExecuteScalar2("select name from z_nodetree where nodeid='" + dwnodevalue + "'").ToString();
            // Both parent queries use the unit's zb02_hiber rows at dmparentlev 0 or 1. One
            // returns the parent code dmparentcod; the other joins zb02 on that parent code and
            // returns its dmcpt name.
            string parentvalue = DataSource.ExecuteScalar2("select zh.dmparentcod from zb02 z left join zb02_hiber zh  on z.dmcod=zh.dmcod where (zh.dmparentlev=0 or zh.dmparentlev=1) and  zh.dmcod='" + uid + "'").ToString();
            string parent = DataSource.ExecuteScalar2("select z.dmcpt from zb02 z left join zb02_hiber zh  on z.dmcod=zh.dmparentcod where (zh.dmparentlev=0 or zh.dmparentlev=1) and  zh.dmcod='" + uid + "'").ToString();
            // These are stored under newunit keys, separate from the newunit and newunitvalue keys
            // that getNewValues fills.
            form.Ctx.Put("newunitnode", dwnodename);
            form.Ctx.Put("newunitnodevalue", dwnodevalue);
            form.Ctx.Put("newunitparent", parent);
            form.Ctx.Put("newunitparentvalue", parentvalue);
        }
    }
}
