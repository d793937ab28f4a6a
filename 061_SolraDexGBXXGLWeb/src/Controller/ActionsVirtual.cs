/*
 * Three controller actions for virtual units (B01Virtual): a sortable paged list, an edit action
 * that both loads and saves, and a single-record view. Each one reads request parameters, limits
 * its queries to the node id from UserRight, puts its results into form.Ctx for the view, and
 * returns a named forward. The update action is called twice per edit. The first call has no
 * actionUpdate parameter and loads the record and the candidate units. The second call has
 * actionUpdate and saves the name, the two dimension codes and the member unit list.
 */
using System;
using System.Web;
using System.Collections;
using SolraDex.ezWeb.Config;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// ListB01VirtualAction 的摘要说明。
    /// </summary>
    public class ListB01VirtualAction : ezWeb.Controller.Action
    {
        public ListB01VirtualAction()
        {
        }

        /// <summary>
        /// 获取当前页面的所有单位
        /// PostParams:pageno--用于分页的页码
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            B01VirtualDAO dao = new B01VirtualDAO();
            // The session must already hold PageSize. If it is missing, ToString throws; if it is
            // not numeric, int.Parse throws.
            int pageSize = int.Parse(HttpContext.Current.Session["PageSize"].ToString());
            int curPageno = 0;

            // Page 0 is used when no pageno is posted. A non-numeric pageno throws
            // FormatException.
            if (request["pageno"] != null)
                curPageno = int.Parse(request["pageno"] ?? "");

            string sort = request["sort"] ?? "";
            int total = 0;
            IList dts = null;
            form.Ctx.Put("cur_sort", sort);
            string strNodeID = UserRight.GetNodeId();

            // The sort stored back into the context is the direction for the next click. With no
            // sort, the next click is "desc". A sort ending in "asc" gives "desc", and any other
            // sort gives "asc".
            if (sort == "")
            {

                //添加虚单位
                dts = dao.GetPage(curPageno, pageSize, ref total, strNodeID);
                form.Ctx.Put("sort", "desc");
            }
            else
            {
                //排序虚单位
                if (sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");
                else
                    form.Ctx.Put("sort", "asc");
                // The sort value is passed through unchanged, so it carries both the column and
                // the direction.
                dts = dao.GetPageB01VirtualSort(curPageno, pageSize, ref total, sort, strNodeID);

            }

            //共用分页代码
            DataSource.SetPagerData(form, total, pageSize, curPageno);

            // The view reads the rows from "objects". The pager values were already set from
            // total, which GetPage or GetPageB01VirtualSort filled by ref.
            form.Ctx.Put("objects", dts);
            return mapping.FindForward("success");
        }

    }

    /// <summary>
    /// UpdateB01VirtualAction 的摘要说明。
    /// </summary>
    public class UpdateB01VirtualAction : ezWeb.Controller.Action
    {
        public UpdateB01VirtualAction()
        {
        }

         /// <summary>
        /// 更新虚单位
        /// PostParams:B00V--B01Virtual主键;JB01Dmcod--高管维度；JB02Dmcod--管理维度；B00--单位编码；Name--虚单位名
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Lists the units the user may see that are linked to both the given JB01 code and the
            // given JB02 code within the node. Rows are ordered by JB02.inpFrq and then
            // Zb02.InpFrq. GetB01JB01JB02Action builds the same query.
            string strSql = " select distinct B01.B00 as B00,B01.B0101 as DmCpt,B01.B0104 as DmAbr1,JB02.inpFrq,Zb02.InpFrq from b01 " +
                " inner join (" + UserRight.GetUnitRight() + ") unitright on b01.b00 = unitright.b00 " +
                " inner join B01_jb01_r on B01_JB01_r.B00=B01.B00 and B01_JB01_r.Dmcod='{0}'" +
                " inner join B01_JB02_R on B01_JB02_r.B00=B01.B00 and B01_JB02_r.Dmcod='{1}'" +
                " inner join zb02 on B01.b00=Zb02.Dmcod" +
                " inner join JB02 on B01_JB02_R.Dmcod=Jb02.Dmcod and  JB02.nodeid='{2}'" +
                "order by JB02.inpFrq,Zb02.InpFrq";
            string B00V = request["B00V"] ?? "";
            // B00V identifies the record in both modes, so an empty value stops here with the
            // error forward.
            if (B00V == "") return mapping.FindForward("error");
            form.Ctx.Put("action", "actionUpdate");
            string strDeleteAction = request["deleteAction"] ?? "";
            B01VirtualDAO b01VirtualDAO = new B01VirtualDAO();
            string strNodeID = UserRight.GetNodeId();
            form.Ctx.Put("NodeID", UserRight.GetNodeId());

            // This runs after action was set to "actionUpdate", so a non-empty deleteAction
            // replaces that flag with "actiondelete".
            if (strDeleteAction != "")
                form.Ctx.Put("action", "actiondelete");

            // With no actionUpdate parameter, the action only loads data for the form and forwards
            // to "first".
            if (request["actionUpdate"] == null)
            {

                B01Virtual b01Virtual = b01VirtualDAO.GetById(B00V);
                B01Virtual_B00DAO b01Virtual_B00DAO = new B01Virtual_B00DAO();
                string strJB01DmCpt = "select Dmcpt from JB01 where dmcod='{0}' and nodeid='{1}'";
                string strJB02DmCpt = "select Dmcpt from JB02 where dmcod='{0}' and nodeid='{1}'";

                // Appending "" turns a null code into an empty string before quotes are doubled,
                // so the value stays inside its SQL literal.
                string sqlJB01Dmcod = (b01Virtual.JB01Dmcod + "").Replace("'", "''");
                string sqlJB02Dmcod = (b01Virtual.JB02Dmcod + "").Replace("'", "''");
                form.Ctx.Put("JB01DmCpt", DataSource.ExecuteScalar(string.Format(strJB01DmCpt, sqlJB01Dmcod, strNodeID)));
                form.Ctx.Put("JB02DmCpt", DataSource.ExecuteScalar(string.Format(strJB02DmCpt, sqlJB02Dmcod, strNodeID)));
                form.Ctx.Put("object", b01Virtual);
                // Supplies the units currently linked to this virtual unit, so the form can mark
                // them.
                form.Ctx.Put("BV_B00Dt", b01Virtual_B00DAO.GetB01Virtual_B00Table(b01Virtual.B00V.ToString()));
                // Supplies the candidate units for the record's stored JB01/JB02 pair, using the
                // same query as GetB01JB01JB02Action.
                form.Ctx.Put("DtB01", DataSource.ExecuteQuery(string.Format(strSql, sqlJB01Dmcod, sqlJB02Dmcod, strNodeID)));
                return mapping.FindForward("first");
            }
            else
            {
                string JB01Dmcod = request["JB01Dmcod"] ?? "";
                string JB02Dmcod = request["JB02Dmcod"] ?? "";
                string B00 = request["B00"] ?? "";
                string Name = request["Name"] ?? "";
                // All posted text is quote-doubled before it goes into the SQL strings below.
                string sqlB00V = B00V.Replace("'", "''");
                JB01Dmcod = JB01Dmcod.Replace("'", "''");
                JB02Dmcod = JB02Dmcod.Replace("'", "''");
                B00 = B00.Replace("'", "''");
                Name = Name.Replace("'", "''");


                // Counts other virtual units in this node that have the same name. The record
                // itself is excluded by b00v, so keeping the current name passes the check.
                int rawCount = int.Parse((DataSource.ExecuteScalar(string.Format("select count(*) from B01Virtual where name='{0}' and nodeid='{1}' and b00v<>'{2}'", Name, strNodeID, sqlB00V))).ToString());
                if (rawCount > 0)
                {
                    form.Ctx.Put("info", "不能存在相同虚单位名称!");
                    return mapping.FindForward("success");
                }

                string strUpdate = "update B01Virtual set name='{0}',JB01Dmcod='{1}',JB02Dmcod='{2}',Pindex='{3}',nodeid='{4}' where B00V='{5}'";


                // Pindex is always written as "1". This update runs on its own, before the member
                // rebuild below and outside its try block.
                DataSource.ExecuteNonQuery(string.Format(strUpdate, Name, JB01Dmcod, JB02Dmcod, "1", strNodeID, sqlB00V));

                // The member list is fully replaced. All links for this B00V are deleted, then the
                // new set is inserted in the same batch.
                string strB01Virtual_B00 = " delete from B01Virtual_B00 where B00V='" + sqlB00V + "' ;"  +
                    "insert into B01Virtual_B00 ";
               
	            // A single code becomes one select. An empty B00 also goes this way and inserts
	            // one row with an empty b00.
	            if(B00.IndexOf(",") == -1)
	            {
                    strB01Virtual_B00 += " select '" + sqlB00V + "' as B00V,'" + B00 + "' as b00";
	            }
	            else
	            {
	                // For example, B00 "a,b" builds "select 'v' as B00V,'a' as b00 union select
	                // 'v' as B00V,'b' as b00". Because union drops duplicate rows, "a,a" inserts
	                // only once.
	                string[] arrB00 = B00.Split(',');
	                for (int j = 0; j < arrB00.Length; j++)
	                {
	                    if (j < 1)
	                        strB01Virtual_B00 += " select '" + sqlB00V + "' as B00V,'" + arrB00[j] + "' as b00 ";
	                    else
	                        strB01Virtual_B00 += " union select '" + sqlB00V + "' as B00V,'" + arrB00[j] + "' as b00 ";
	                }
	            }
                try
                {
                    DataSource.ExecuteNonQuery(strB01Virtual_B00);
                }
                catch (Exception)
                {
                    // A failure here only replaces the message. The B01Virtual update above has
                    // already run and is not undone in this method.
                    form.Ctx.Put("info", "更新虚单位失败!");
                    return mapping.FindForward("success");
                }
                form.Ctx.Put("info", "更新虚单位成功!");

                return mapping.FindForward("success");
            }
        }

    }

     /// <summary>
    /// ViewB01VirtualAction 的摘要说明。
    /// </summary>
    public class ViewB01VirtualAction : ezWeb.Controller.Action
    {
        public ViewB01VirtualAction()
        {
        }

        /// <summary>
        /// 获取一个虚单位信息
        /// PostParams:bap_sys_id--虚单位主键
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The key arrives as bap_sys_id, not B00V.
            string b00v = request["bap_sys_id"] ?? "";
            if (b00v == "") return mapping.FindForward("error");

            B01VirtualDAO b01VirtualDAO = new B01VirtualDAO();
            string strNodeID = UserRight.GetNodeId();
            // The DAO itself is placed into the context so the view can make further calls on it.
            form.Ctx.Put("dao", b01VirtualDAO);
            B01Virtual b01Vitual = b01VirtualDAO.GetB01Virtual(b00v,strNodeID);
            form.Ctx.Put("object", b01Vitual);
            return mapping.FindForward("success");
        }
    }


}
