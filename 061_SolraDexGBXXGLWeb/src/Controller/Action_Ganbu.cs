/*
 * Provides web actions that edit and show one JB01 row for the session node, count the people
 * linked to chosen JB01 codes, load the JB03 and BJ015 rows picked in a user's config, and save a
 * user's ClassID and gblbID choices as one XML config value. Each Execute reads request fields,
 * puts results into form.Ctx under fixed keys for the view, and returns a named forward from the
 * mapping. The JB01 update runs in two passes. Without an actionUpdate field it loads the row and
 * forwards to "first". With that field it parses the form, checks for a duplicate, writes with
 * SQL, and then calls ObbevikCommon.DoObbevik with the update handle type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Web;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using Aspose.Words;

using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.GBXXGL.Web.Model;

using System.Web.Security;

using System.Linq;
using SolraDex.DXA.Adapter;
using SolraDex.DXA.Adapter.JalviRex;

using Newtonsoft.Json;

using SolraDex.Security;
using SolraDex.Report.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class UpdateJB01Action : Action
    {
        public UpdateJB01Action()
		{
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string bap_sys_id = request["bap_sys_id"];
            // A missing or empty bap_sys_id goes straight to the error forward, before anything is
            // put in the context.
            if (null == bap_sys_id || "" == bap_sys_id)
            {
                return mapping.FindForward("error");
            }
            else
            {
                form.Ctx.Put("NodeID", UserRight.GetNodeId());
                
                form.Ctx.Put("action", "actionUpdate");
                form.Ctx.Put("datasource", new DataSource());
                JB01DAO dao = new JB01DAO();
                form.Ctx.Put("dao", dao);
                string nodeId = UserRight.GetNodeId();
                // The first request has no actionUpdate field, so the row is loaded by code and
                // node and the edit page is shown. The posted form carries actionUpdate and takes
                // the save branch.
                if (null == request["actionUpdate"])
                {
                    form.Ctx.Put("object", dao.GetJB01(bap_sys_id, nodeId));
                    return mapping.FindForward("first");
                }
                else
                {
                    JB01Form actionForm = form as JB01Form;
                    JB01 office = actionForm.Data;

                    actionForm.ParseRequest(request);
                    //判重名称和代码
                    if (dao.IsExist(office.DmCpt, office.Dmcod,nodeId))
                    {
                        // On a duplicate, the parsed object and the id go back to the view so the
                        // error page can refill the form.
                        form.Ctx.Put("object", office);
                        form.Ctx.Put("id", bap_sys_id);
                        form.Ctx.Put("error", string.Format("已存在名称为{0}的管理处室!",office.DmCpt));
                        return mapping.FindForward("error");
                    }

                    //修改与查询

                    string sqls = "update jb01 set DmCpt='{0}',DmAbr1='{1}',DmHnd='{2}' where Dmcod='{3}' and nodeid='{4}'";
                    // Text values pass through SqlText, which doubles single quotes, so a name
                    // like it's is written into the statement as it''s. The row is matched by
                    // Dmcod and the session node.
                    DataSource.ExecuteNonQuery(string.Format(sqls, SqlText(actionForm.Data.DmCpt), SqlText(actionForm.Data.DmAbr1), SqlText(actionForm.Data.DmHnd), SqlText(actionForm.Data.Dmcod), nodeId));
                    try
                    {
                        // Quotes are removed from the code before it is passed on, as a
                        // one-element array with group JB01, a null third argument and the update
                        // handle type.
                        string[] codes = { office.Dmcod.Replace("'", "") };
                        string grp = "JB01";
                        SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleType = { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.HandleType_Update
                };
                        ObbevikCommon.DoObbevik(codes, grp, null, handleType, "更新干部管理处室:" + grp);
                    }
                    catch (Exception ex)
                    {
                        // An exception from DoObbevik is caught and the action still forwards to
                        // success; the update above has already been written by then.
                        return mapping.FindForward("success");
                    }

                    return mapping.FindForward("success");
                }
            }
        }

        //转义SQL字符串中的单引号
        private static string SqlText(object value)
        {
            // Null gives an empty string. Otherwise each ' becomes '', for example a'b becomes
            // a''b.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }

    public class ViewJB01Action : Action
    {
        public ViewJB01Action()
		{
        }

        /// <summary>
        /// Loads one JB01 row by bap_sys_id and the session node into "object"; a missing or empty
        /// id forwards to error.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = request["bap_sys_id"];
            string nodeId = UserRight.GetNodeId();
            if (null == id || "" == id)
            {
                return mapping.FindForward("error");

            }
            else
            {
                JB01DAO dao = new JB01DAO();
                form.Ctx.Put("dao", dao);
                form.Ctx.Put("object", dao.GetJB01(id, nodeId));
                return mapping.FindForward("success");
            }

        }
               
    }
    /// <summary>
    /// 统计所选管理处室下划转及关联的干部人数
    /// </summary>
    public class GetHuaZhuanJb01Info : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = UserRight.GetNodeId();
            string Dmcod = WebCommon.GetContextValue(form, request, "bap_sys_id");
            // Turns the posted comma list into a quoted IN list: A1,B2 becomes 'A1','B2'. Any '
            // inside a code is doubled first so it stays inside its quotes.
            Dmcod = "'" + Dmcod.Replace("'", "''").Replace(",", "','") + "'";
            // Counts people whose A01_JB01_HuaZhuan_R rows point at those codes in this node with
            // status 0 or 1.
            string transferSql = "select  count(a01.a00) from A01_JB01_HuaZhuan_R ajhr inner join a01 on a01.a00 = ajhr.a00 inner join JB01 on ajhr.Dmcod = JB01.Dmcod where jb01.nodeid='" + nodeid + "' and jb01.dmcod in (" + Dmcod + ") and ajhr.status in ('0','1');";
            // Counts people linked through A01_JB01_R, where the link row must also match the JB01
            // row's node.
            string linkedSql = "select  count(a01.a00) from A01_JB01_R ar inner join a01 on a01.a00 = ar.a00 inner join JB01 on ar.Dmcod = JB01.Dmcod  and ar.nodeid=jb01.nodeid where jb01.nodeid='" + nodeid + "' and jb01.dmcod in (" + Dmcod + ")";
            // COUNT returns a number even when no rows match, so an empty selection parses to 0.
            int transferCount = int.Parse((DataSource.ExecuteScalar(transferSql)).ToString());
            int linkedCount = int.Parse((DataSource.ExecuteScalar(linkedSql)).ToString());
            // Both counts go out under the "error" key as one string, transfer count then linked
            // count split by |, for example 3|12.
            form.Ctx.Put("error", transferCount.ToString() + "|" + linkedCount.ToString());
            return mapping.FindForward("success");
        }
    }


    public class DisplayGanbuAction : Action
    {
        //查询干部身份,干部类别集合
        public static string sql_JB03 = "select * from JB03 where Dmcod in (select configvalue from BAP_userconfig where userid='{0}' and configkey='gbsf') ";
        /// <summary>
        /// Like sql_JB03, this takes the user id as {0}. It selects BJ015 rows whose codes are
        /// among that user's configvalue entries under key gblb, while sql_JB03 uses key gbsf.
        /// </summary>
        public static string sql_BJ015 = "select * from bj015 where dmcod in (select configvalue from bap_userconfig where userid='{0}' and configkey='gblb') ";

        public DisplayGanbuAction() { }

        public override ActionForward Execute(HttpRequest request,
           HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string roleDJ = "";
            string userid = "";

            roleDJ = HttpContext.Current.Session["ROLE_ID"].ToString();
            userid = UserRight.GetUserId();

            // The two result tables go to the view as gbsf and gblb.
            form.Ctx.Put("gbsf", DataSource.ExecuteQuery(string.Format(sql_JB03, userid)));
            form.Ctx.Put("gblb", DataSource.ExecuteQuery(string.Format(sql_BJ015, userid)));
            return mapping.FindForward("success");
        }

    }
    public class ListBAP_Role_Data_Zb910Action : Action
    {
        public ListBAP_Role_Data_Zb910Action() { }

        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            BAP_Role_Data_Zb910DAOMessage dao = new BAP_Role_Data_Zb910DAOMessage();

            BJ015DAO bjDAO = new BJ015DAO();
            IList objects = null;
            objects = bjDAO.GetPage();
            form.Ctx.Put("objects", objects);


            // The session USER_ID is read with ToString, so a missing session value throws before
            // any work is done.
            string userId = HttpContext.Current.Session["USER_ID"].ToString();
            IList resultUserconfig = null;
            Bap_UserconfigDAOMessage userConfigDAO = new Bap_UserconfigDAOMessage();
            resultUserconfig = userConfigDAO.GetBap_UserconfigValueDmcod(userId);
            // Null when the user has no config rows yet.
            DataRow rowUserConfig = resultUserconfig != null && resultUserconfig.Count > 0 ? resultUserconfig[0] as DataRow : null;
            BJ015DAOMessage ByDAOMessage = new BJ015DAOMessage();
            IList ByID = null;
            ByID = ByDAOMessage.GetBJ015Table();

            IList objectsOne = null;
            objectsOne = dao.GetBAP_Role_Data_Zb910();
            // A null field concatenates as empty, so this test is false when ClassID is missing or
            // empty. The save branch runs only when ClassID was posted with a value.
            if (request.Form["ClassID"] + " " != " ")
            {
                string[] classIds = request.Form["ClassID"].ToString().Split(',');
                string classIdText = "";
                for (int i = 0; i < classIds.Length; i++)
                    classIdText = classIdText + classIds[i] + ",";
                // Splitting and rejoining with commas, then cutting the last comma, rebuilds the
                // posted list: 1,2 gives 1,2, and then 1,2 again.
                classIdText = classIdText.Substring(0, classIdText.Length - 1);
                // Both choices are stored as one XML text. For example, gblbID 5 and ClassID 1,2
                // give <root><gblb>5</gblb><gbsf>1,2</gbsf></root>.
                string orgids = "<root><gblb>" + request.Form["gblbID"] + "</gblb><gbsf>" + classIdText + "</gbsf></root>";

                Bap_Userconfig bp_u = new Bap_Userconfig();
                Bap_UserconfigDAOMessage bp = new Bap_UserconfigDAOMessage();
                IList userConfigRows = null;
                userConfigRows = bp.GetBap_UserUserConfigID(userId);
                // When the user has no config row, a new DatabaseSelect row is saved. Otherwise
                // the row named by the first result's UserConfigID is updated with the new value.
                if (userConfigRows.Count == 0)
                {
                    bp_u.Userid = new Guid(userId);
                    bp_u.ConfigKey = "DatabaseSelect";
                    bp_u.ConfigValue = orgids;
                    bp.Save(bp_u);
                }
                else
                {
                    DataRow configRow = userConfigRows[0] as DataRow;
                    bp_u.Userid = new Guid(userId);
                    bp_u.ConfigKey = "DatabaseSelect";
                    bp_u.ConfigValue = orgids;
                    bp.Update(bp_u, new Guid(configRow["UserConfigID"].ToString()));
                }
            }
            //从数据库中读取条件
            Bap_UserconfigDAOMessage pp = new Bap_UserconfigDAOMessage();
            // The stored value is read back after any save, so the view shows what was just
            // written.
            IList userConfigValues = pp.GetBap_UserconfigValue(userId);
            if (userConfigValues.Count > 0)
            {
                // "content" is set only when the user has a stored value.
                form.Ctx.Put("content", userConfigValues[0]);
            }
            form.Ctx.Put("objectsOne", objectsOne);
            // ByID[0] is read without a count check, so GetBJ015Table must return at least one
            // row.
            form.Ctx.Put("getDmcodValue", ByID[0]);
            return mapping.FindForward("success");
        }
    }
}
