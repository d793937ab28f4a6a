/*
 * Provides web actions that add, delete, list, edit and view JB03 rows of the session node, sync
 * the ZB910 codes linked to a BJ015 code, and run two stored procedures over a list of person ids.
 * Add and update use a two-pass form. A request without actionAdd or actionUpdate shows the page.
 * A posted one checks for a duplicate name, writes, and then calls ObbevikCommon.DoObbevik with
 * the matching handle type, returning success even if that call fails. Delete checks each code
 * against A01_JB03_R and the row's Attribute before removing it. The two procedure actions join
 * per-person results into one string of three parts split by $.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.DXA.Adapter;
using SolraDex.DXA.Adapter.JalviRex;
using System.Data;
using System.Data.SqlClient;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class AddJB03Action : Action
    {
        public AddJB03Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            JB03Form actionForm = form as JB03Form;
            JB03 jb03 = actionForm.Data;
            JB03DAO dao = new JB03DAO();
            form.Ctx.Put("object", jb03);
            form.Ctx.Put("action", "actionAdd");
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("dao", dao);

            JB03DAO ZBController = new JB03DAO();

            string guid = UserRight.GetNodeId();
            // The next code and the InpFrq value are fetched on every request, including the first
            // display, but are used only when saving.
            string dm = ZBController.GetMaxDmcod(guid);
            int maxValue = ZBController.GetMaxInpFrq(guid);

            form.Ctx.Put("NodeID", UserRight.GetNodeId());
            // ParseRequest runs before the actionAdd check, so posted values are parsed on both
            // passes.
            actionForm.ParseRequest(request);          
            // Without actionAdd the empty add page is shown and nothing is saved.
            if (null == request["actionAdd"])
            {
                return mapping.FindForward("first");
            }
            else
            {
                //判重名称
                if (dao.IsExist(jb03.DmCpt,guid))
                {
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的干部类别!", jb03.DmCpt));
                    return mapping.FindForward("error");
                }
                             
                // The new row gets the code from GetMaxDmcod as both Dmcod and DmLevCod, and group
                // JB03. DmAbr1 is copied into DmAbr2 and InpAbr. The fixed values are Attribute 7,
                // YesPrv 1, usable and not common.
                jb03.Dmcod = dm;
                // Guid.Parse throws when the session node id is not a GUID, so the row is not
                // saved in that case.
                jb03.NodeID = System.Guid.Parse(guid);
                jb03.DmGrp = "JB03";
                jb03.DmAbr2 = jb03.DmAbr1;
                jb03.InpAbr = jb03.DmAbr1;
                jb03.DmLevCod = dm;
                jb03.InpFrq = maxValue;
                // Attribute 7 is not 0, so rows added here pass the Attribute check in
                // DeleteJB03Action and can be deleted.
                jb03.Attribute = 7;
                jb03.YesPrv = 1;
                jb03.IsCanUse = true;
                jb03.IsCommon = false;
                dao.Save(jb03);
                try
                {
                    // DoObbevik runs only after Save has returned. It gets the new code with
                    // quotes removed and the add handle type.
                    string[] codes = { jb03.Dmcod.Replace("'", "") };
                    string grp = "JB03";
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleType = { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.HandleType_Add
                };
                    ObbevikCommon.DoObbevik(codes, grp, null, handleType, "添加干部身份:" + grp);
                }
                catch (Exception ex)
                {
                    // A failure in DoObbevik is caught and the action still forwards to success,
                    // because the row is already saved.
                    return mapping.FindForward("success");
                }

                return mapping.FindForward("success");
            }
        }
    }

    public class DeleteJB03Action : Action
    {
        public DeleteJB03Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string bap_sys_id = request["bap_sys_id"];
            if (null == bap_sys_id || "" == bap_sys_id)
            {
                return mapping.FindForward("error");
            }
            else
            {
                JB03DAO dao = new JB03DAO();
                A01_JB03_RDAO jb03Dao = new A01_JB03_RDAO();
                JB03 jb03;
                string temp1 = "";
                List<string> deletedCodes = new List<string>();
                string nodeId = UserRight.GetNodeId();
                // A comma in bap_sys_id means several codes. The list is then read from
                // request.Form, so a multi-code id must be posted as a form field.
                if (bap_sys_id.IndexOf(",") >= 0)
                {
                    string[] boxvalue = request.Form["bap_sys_id"].ToString().Split(',');
                    for (int i = 0; i < boxvalue.Length; i++)
                    {
                        // CheckDmcod returning "1" leaves that code undeleted and sets temp to the
                        // string "1" for the view.
                        temp1 = jb03Dao.CheckDmcod(boxvalue[i], nodeId);
                        if (temp1 == "1")
                        {
                            // temp keeps only the last value set in the loop. With code A in use
                            // and then code B with Attribute 0, the view sees '2'.
                            form.Ctx.Put("temp", temp1);
                        }
                        else
                        {
                            jb03 = dao.GetJB03(boxvalue[i], nodeId);
                            // A row with Attribute 0 is kept and temp is set to the char '2'. Any
                            // other Attribute lets the row be deleted, and its code is recorded
                            // for DoObbevik.
                            if (jb03.Attribute != 0)
                            {
                                dao.Delete(boxvalue[i], nodeId);
                                deletedCodes.Add(boxvalue[i]);
                            }
                            else
                                form.Ctx.Put("temp", '2');
                        }
                    }
                }
                else
                {
                    // The single-code path runs the same checks as the loop, on bap_sys_id itself.
                    temp1 = jb03Dao.CheckDmcod(bap_sys_id, nodeId);
                    if (temp1 == "1")
                    {
                        form.Ctx.Put("temp", temp1);
                    }
                    else
                    {
                        jb03 = dao.GetJB03(bap_sys_id, nodeId);
                        if (jb03.Attribute != 0)
                        {
                            dao.Delete(bap_sys_id, nodeId);
                            deletedCodes.Add(bap_sys_id);
                        }
                        else
                            form.Ctx.Put("temp", '2');
                    }     
                }
                try
                {
                    // Only the deleted codes are sent, as one comma list, and nothing is sent when
                    // nothing was deleted.
                    if (deletedCodes.Count > 0)
                    {
                    // With codes A1 and B2 deleted, codes holds the one string "A1,B2", with any '
                    // removed.
                    string[] codes = { string.Join(",", deletedCodes.ToArray()).Replace("'", "") };
                    string grp = "JB03";
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleType = { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.HandleType_Delete
                };
                    ObbevikCommon.DoObbevik(codes, grp, null, handleType, "删除干部身份:" + grp);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in DoObbevik is caught and the action still forwards to success;
                    // the deletes have already run.
                    return mapping.FindForward("success");
                }
                return mapping.FindForward("success");
            }
        }
    }
    //干部类别设置
    public class GanbuClassSetAction : Action
    {
        public GanbuClassSetAction()
        { }

        /// <summary>
        /// Makes the ZB910 links of one BJ015 code match the posted ClassID list. Codes already
        /// linked are kept, new codes are saved, and links not posted are deleted. Nothing happens
        /// when Dmcod is empty.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Dmcod = request["Dmcod"] ?? "";
            string temp = "";
            if (Dmcod != "")
            {
                BJ015_ZB910DAO vdao = new BJ015_ZB910DAO();
                // new Guid throws when NodeID is missing or not a GUID. It is read only when Dmcod
                // is set.
                Guid nodeId = new Guid(request["NodeID"]);
                // unitsList starts as every current link for Dmcod. After the loop it holds only
                // the links whose code was not posted.
                IList unitsList = vdao.GetByClassID(Dmcod);

                form.Ctx.Put("Dmcod", Dmcod);
                string[] str1 = request.Form["ClassID"].ToString().Split(',');
                for (int i = 0; i < str1.Length; i++)
                {
                    bool isExisted = false;
                    BJ015_ZB910 deleteObject = new BJ015_ZB910();
                    // Example: with links 1,2,3 and ClassID 2,4, link 2 is found and dropped from
                    // the list and 4 is saved. That leaves 1 and 3 to be deleted below.
                    foreach (BJ015_ZB910 object1 in unitsList)
                    {
                        if (object1.Zb910Dmcod.ToString() == str1[i])
                        {
                            isExisted = true;
                            deleteObject = object1;
                            break;
                        }
                    }

                    // The match is removed only after the foreach has exited by break, so the list
                    // is not changed while it is being enumerated.
                    if (isExisted)
                        unitsList.Remove(deleteObject);
                    else
                    {
                        BJ015_ZB910 class1 = new BJ015_ZB910();
                        class1.Zb910Dmcod = str1[i];
                        class1.BJ015Dmcod = Dmcod;
                        // New links take the node from the request's NodeID, not from the session.
                        class1.Zb910NodeID = nodeId;
                        vdao.Save(class1);
                    }
                }

                foreach (BJ015_ZB910 object1 in unitsList)
                {
                    // Each leftover link is deleted by its BJ015 code, ZB910 code and node.
                    vdao.Delete(object1.BJ015Dmcod.ToString(),object1.Zb910Dmcod.ToString(),object1.Zb910NodeID);
                }

                
            }

            return mapping.FindForward("success"); 
        }
    }


    public class ListJB03Action : Action
    {
        public ListJB03Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            JB03DAO dao = new JB03DAO();
            // 设置页码
            string len = request["pageSize"] ?? "";

            // pageSize defaults to 15 and pageNo to 0. A non-numeric pageSize, pageno or pageIndex
            // makes int.Parse throw.
            int pageSize = 15;
            if (len != "")
            {
                pageSize = int.Parse(request["pageSize"] ?? "");
            }
            int pageNo = 0;
            if (null != request["pageno"])
                pageNo = int.Parse(request["pageno"] ?? "");
            // pageIndex is read after pageno, so it wins when both are sent: pageno=2 with
            // pageIndex=5 gives page 5.
            if (null != request["pageIndex"])
                pageNo = int.Parse(request["pageIndex"] ?? "");
            string sort = request["sort"] ?? ""; ;
            int totalCount = 0;
            IList list = null;

            string temp = request["temp"] ?? "";
            // A non-empty temp from the request is passed back to the view unchanged.
            if (temp != "")
                form.Ctx.Put("temp", temp);
            string Dmcod = request["Dmcod"] ?? "";

            form.Ctx.Put("NodeID", UserRight.GetNodeId());

            DataTable allRows = new DataTable();
            string rowCount = "";

            form.Ctx.Put("cur_sort", sort);

            string nodeid = UserRight.GetNodeId();
            // Without sort, the node's page comes from GetPage, and "count" holds the row count of
            // the whole JB03 table, not filtered by node. With sort, "count" stays empty.
            if (sort == "")
            {                
                list = dao.GetPage(pageNo, pageSize, ref totalCount, nodeid);
                allRows = DataSource.ExecuteQuery("SELECT * FROM JB03");
                rowCount = allRows.Rows.Count.ToString();
                form.Ctx.Put("sort", "desc");
            }
            else
            {
                // "sort" is the direction for the next click. A current value ending in asc, such
                // as "DmCpt asc", makes it desc; anything else makes it asc. With no sort at all
                // it is desc.
                if (sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");
                else
                    form.Ctx.Put("sort", "asc");
                
                list = dao.GetPageJB03Sort(pageNo, pageSize, ref totalCount, sort,nodeid);
            }

            // totalCount has been filled through the ref argument of the page call, and the pager
            // data is built from it with the same size and page number.
            DataSource.SetPagerData(form, totalCount, pageSize, pageNo);
            form.Ctx.Put("objects", list);
            form.Ctx.Put("dao", dao);
            form.Ctx.Put("Dmcod", Dmcod);
            form.Ctx.Put("count", rowCount);

            return mapping.FindForward("success");
        }
    }

    public class UpdateJB03Action : Action
    {
        public UpdateJB03Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string bap_sys_id = request["bap_sys_id"];
            if (null == bap_sys_id || "" == bap_sys_id)
            {
                return mapping.FindForward("error");
            }

            form.Ctx.Put("action", "actionUpdate");
            form.Ctx.Put("datasource", new DataSource());
            JB03DAO dao = new JB03DAO();
            form.Ctx.Put("dao", dao);
            form.Ctx.Put("NodeID", UserRight.GetNodeId());

            string nodeid = UserRight.GetNodeId();
            // The first request loads the row by code and node and shows the edit page. The posted
            // form with actionUpdate takes the save branch.
            if (null == request["actionUpdate"])
            {
                JB03 object1 = dao.GetJB03(bap_sys_id, nodeid);
                form.Ctx.Put("object", object1);
                return mapping.FindForward("first");
            }
            else
            {
                JB03Form actionForm = form as JB03Form;
                JB03 object1 = actionForm.Data;

                actionForm.ParseRequest(request);
                //判重名称
                if (dao.IsExist(object1.DmCpt,object1.Dmcod,nodeid))
                {                    
                    // On a duplicate name, the parsed object and the id go back so the error page
                    // can refill the form.
                    form.Ctx.Put("object", object1);
                    form.Ctx.Put("id", bap_sys_id);
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的干部类别!", object1.DmCpt));
                    return mapping.FindForward("error");
                }
                
                // Only DmCpt, DmAbr1 and DmHnd change. The row is found by Dmcod and the session
                // node, and the text values pass through SqlText.
                string sql = "update jb03 set DmCpt='{0}',DmAbr1='{1}',DmHnd='{2}' where Dmcod='{3}' and nodeid='{4}'";
                DataSource.ExecuteNonQuery(string.Format(sql, SqlText(actionForm.Data.DmCpt), SqlText(actionForm.Data.DmAbr1), SqlText(actionForm.Data.DmHnd), SqlText(actionForm.Data.Dmcod), nodeid));
                try
                {
                    string[] codes = { object1.Dmcod.Replace("'", "") };
                    string grp = "JB03";
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleType = { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.HandleType_Update
                };
                    // DoObbevik gets the code with quotes removed, group JB03 and the update
                    // handle type.
                    ObbevikCommon.DoObbevik(codes, grp, null, handleType, "更新干部身份:" + grp);
                }
                catch (Exception ex)
                {
                    // A failure in DoObbevik is caught and the action still forwards to success,
                    // because the update has already run.
                    return mapping.FindForward("success");
                }

                return mapping.FindForward("success");
            }            
        }

        //转义SQL字符串中的单引号
        private static string SqlText(object value)
        {
            // Null gives an empty string. Otherwise each ' is doubled, so a'b becomes a''b.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
    //获取当前信息
    public class ViewJB03Action : Action
    {
        public ViewJB03Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The ?? turns a missing id into an empty string, so the check below sends both cases
            // to error.
            string id = request["bap_sys_id"] ?? "";
            if (null == id || "" == id)
            {
                return mapping.FindForward("error");

            }
            else
            {
                JB03DAO dao = new JB03DAO();
                form.Ctx.Put("dao", dao);
                string nodeid = UserRight.GetNodeId();
                JB03 object1 = dao.GetJB03(id, nodeid);
                form.Ctx.Put("object", object1);
                return mapping.FindForward("success");
            }
        }
    }
    class BanLiTuiXiuAction : Action
    {
        public BanLiTuiXiuAction()
        { }

        /// <summary>
        /// personid is split on commas, and GBXXGL_JYCZ_TuiXiu runs once per id with the same time,
        /// document number, user, node and client address. A missing personid makes Split throw.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string personid = request["personid"];
            string tuixiutime = request["tuixiutime"];
            string pizhunwenhao = request["pizhunwenhao"];
            string user_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            // op_old and nodeid are both read from the session's NODE_ID.
            string op_old = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            string localIP = System.Web.HttpContext.Current.Request.UserHostAddress;
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            DataTable rows = null;
            string errorString = "";
            string okString = "";
            string errorExceptionString = "";
            string[] personIdList = personid.Split(',');
            try
            {
                for (int i = 0; i < personIdList.Length; i++)
                {
                    SqlParameter[] parms = new SqlParameter[] {
                        new SqlParameter("@personid",personIdList[i])
                        , new SqlParameter ("@tuixiutime",tuixiutime),
                    new SqlParameter("@pizhunwenhao",pizhunwenhao),
                    new SqlParameter("@op_user_id",user_id),
                    new SqlParameter("@op_old",op_old),
                    new SqlParameter("@userip",localIP),
                    new SqlParameter("@nodeid",nodeid)
                    };
                    rows = DataSource.ExecuteQuery("GBXXGL_JYCZ_TuiXiu", parms, 10000);
                    // The first cell of the first result row decides the outcome. "1" adds the
                    // person id to okString; any other value adds that value to errorString. A
                    // result with no rows throws.
                    if (rows.Rows[0][0].ToString() != "1")
                    {
                        errorString = errorString + rows.Rows[0][0].ToString() + ",";
                    }
                    else
                    {
                        okString = okString + personIdList[i] + ",";
                    }
                }
            }
            catch (Exception ex)
            {
                errorExceptionString = ex.ToString();
                // The exception is rethrown, so no result is put into the context when any call
                // fails.
                throw ex;
            }
            // Example: id 11 succeeds and id 12 returns 0, giving "11,$0,$". The three parts are
            // split by $, and each list ends with a comma.
            string result = okString + "$" + errorString + "$" + errorExceptionString;
            form.Ctx.Put("result", result);
            return mapping.FindForward("success");

        }
    }
    class KaiChuAction : Action
    {
        public KaiChuAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string personid = request["personid"];
            string pizhuntime = request["pizhuntime"];
            string pizhunwenhao = request["pizhunwenhao"];
            string user_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string op_old = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            string localIP = System.Web.HttpContext.Current.Request.UserHostAddress;
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            DataTable rows = null;
            string errorString = "";
            string okString = "";
            string errorExceptionString = "";
            string[] personIdList = personid.Split(',');
            try
            {
                for (int i = 0; i < personIdList.Length; i++)
                {
                    SqlParameter[] parms = new SqlParameter[] {
                    new SqlParameter("@personid",personIdList[i])
                    ,new SqlParameter("@pizhuntime",pizhuntime),
                    new SqlParameter("@pizhunwenhao",pizhunwenhao),
                    new SqlParameter("@op_user_id",user_id),
                    new SqlParameter("@op_old",op_old),
                    new SqlParameter("@userip",localIP),
                    new SqlParameter("@nodeid",nodeid)
                    };
                    rows = DataSource.ExecuteQuery("GBXXGL_JYCZ_KaiChu", parms, 10000);
                    // A first cell of "1" counts as success for that person id; any other value is
                    // collected as an error code.
                    if (rows.Rows[0][0].ToString() != "1")
                    {
                        errorString = errorString + rows.Rows[0][0].ToString() + ",";
                    }
                    else
                    {
                        okString = okString + personIdList[i] + ",";
                    }
                }
            }
            catch (Exception ex)
            {
                errorExceptionString = ex.ToString();
                // The exception is rethrown, so the result string is built only when every call
                // returned.
                throw ex;
            }
            // The result has three parts split by $: the ok ids, the error codes, and an exception
            // text that stays empty here.
            string result = okString + "$" + errorString + "$" + errorExceptionString;
            form.Ctx.Put("result", result);
            return mapping.FindForward("success");

        }
    }
}
