/*
 * Edits a JB02 record of the current node identified by Dmcod. Without actionUpdate it loads the
 * record and forwards to "first". On submission it parses the request into the form's JB02 and
 * stops with an error when IsExist(DmCpt, Dmcod, node) reports a clash. Otherwise it updates only
 * DmCpt, DmAbr1 and DmHnd with direct SQL. The code is then passed to ObbevikCommon.DoObbevik as
 * MODIFY, and success is returned either way.
 */
using System;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;
using JalviRex = SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class UpdateJB02Action : SolraDex.ezWeb.Controller.Action
    {
        public UpdateJB02Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string strDmcod = request["Dmcod"] ?? "";
            // Without a Dmcod neither the edit form nor the update can proceed.
            if (strDmcod == "")
                return mapping.FindForward("error");

            form.Ctx.Put("action", "actionUpdate");
            form.Ctx.Put("datasource", new DataSource());
            JB02DAO doJB02DAO = new JB02DAO();
            form.Ctx.Put("dao", doJB02DAO);
            form.Ctx.Put("NodeID", UserRight.GetNodeId());

            string strNodeId = UserRight.GetNodeId();

            if (request["actionUpdate"] == null)
            {
                JB02 jB02 = doJB02DAO.GetJB02(strDmcod,strNodeId);
                form.Ctx.Put("object", jB02);
                return mapping.FindForward("first");
            }

            JB02Form myForm = form as JB02Form;
            JB02 obj = myForm.Data;
            //// 首先解析Request请求到Object对象中
            myForm.ParseRequest(request);

            // On a clash, the parsed object and the requested Dmcod are put back into the context
            // along with the error message.
            if (doJB02DAO.IsExist(obj.DmCpt,obj.Dmcod ,strNodeId))
            {
                form.Ctx.Put("object", obj);
                form.Ctx.Put("id", strDmcod);
                form.Ctx.Put("error", string.Format("已存在名称为{0}的归口!", obj.DmCpt));
                return mapping.FindForward("error");
            }

            // The where clause uses the Dmcod parsed from the form, not the Dmcod query value
            // checked above; InpFrq and the other columns stay untouched. Quotes are doubled, and
            // a null value becomes an empty string through the + "" concatenation.
            string strUpdateSql = "update jb02 set DmCpt='{0}',DmAbr1='{1}',DmHnd='{2}' where Dmcod='{3}' and nodeid='{4}'";
            DataSource.ExecuteNonQuery(string.Format(strUpdateSql, (myForm.Data.DmCpt + "").Replace("'", "''"), (myForm.Data.DmAbr1 + "").Replace("'", "''"), (myForm.Data.DmHnd + "").Replace("'", "''"), (myForm.Data.Dmcod + "").Replace("'", "''"), strNodeId));

            try
            {
                string[] str = { obj.Dmcod.Replace("'", "") };
                string TableNames = "JB02";
                JalviRex.EnumCommon.HandleTypes[] types = { JalviRex.EnumCommon.HandleTypes.MODIFY };
                ObbevikCommon.DoObbevik(str, TableNames, null, types, "更新归口:" + TableNames);
            }
            catch (Exception ex)
            {
                return mapping.FindForward("success");
            }

            return mapping.FindForward("success");
        }
    }
}
