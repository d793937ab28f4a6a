/*
 * Creates a JB02 record for the current node. A request without an actionAdd parameter only fills
 * the view context and forwards to "first". A submitted request parses the form into the JB02
 * object and rejects a Dmcod or DmCpt already used in the node. It then fills the fixed fields and
 * saves the record. Finally it passes the new code to ObbevikCommon.DoObbevik with an ADD handle
 * type, and forwards to "success" whether or not that call throws.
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
    public class AddJB02Action : SolraDex.ezWeb.Controller.Action
    {
        public AddJB02Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            JB02Form myForm = form as JB02Form;
            JB02 obj = myForm.Data;
            JB02DAO jb02Dao = new JB02DAO();
            string strNodeId = UserRight.GetNodeId();
            // The node's current maximum is used unchanged as the new record's InpFrq when it is
            // saved.
            int InpFrq = jb02Dao.GetMaxInpFrq(strNodeId);//获取最大排序
            
            JB02DAO doJB02DAO = new JB02DAO();

            form.Ctx.Put("NodeID", UserRight.GetNodeId());
            form.Ctx.Put("object", obj);
            form.Ctx.Put("action", "actionAdd");
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("dao", doJB02DAO);

            // The duplicate checks and field assignments below read obj after this parse.
            myForm.ParseRequest(request);

            if (request["actionAdd"] == null)
            {
                return mapping.FindForward("first");
            }

            // The code is checked before the name, so a request that clashes on both reports only
            // the code.
            if (doJB02DAO.IsExistDmcod(obj.Dmcod,strNodeId))
            {
                form.Ctx.Put("error", string.Format("已存在ID为{0}的归口!", obj.Dmcod));
                return mapping.FindForward("error");
            }
            if (doJB02DAO.IsExist(obj.DmCpt, strNodeId))
            {
                form.Ctx.Put("error", string.Format("已存在名称为{0}的归口!", obj.DmCpt));
                return mapping.FindForward("error");
            }            
            // Derived fields: DmLevCod mirrors Dmcod, and DmAbr2 and InpAbr both copy DmAbr1; e.g.
            // DmAbr1 "ab" gives DmAbr2 = InpAbr = "ab".
            obj.DmGrp="JB02";
            obj.DmLevCod = obj.Dmcod;
            //助记符
            obj.DmAbr2 = obj.DmAbr1;
            obj.InpAbr = obj.DmAbr1;
            obj.InpFrq = InpFrq;
            obj.YesPrv = 1;
            // Attribute 7 is non-zero, so DeleteJB02Action will allow deleting records added here.
            obj.Attribute = 7;
            obj.IsCanUse = true;           
            doJB02DAO.Save(obj);
            try
            {
                // Single quotes are stripped from the code before it is passed on.
                string[] str = { obj.Dmcod.Replace("'", "") };
                string TableNames = "JB02";
                JalviRex.EnumCommon.HandleTypes[] types = { JalviRex.EnumCommon.HandleTypes.ADD };
                ObbevikCommon.DoObbevik(str, TableNames, null, types, "添加归口:" + TableNames);
            }
            catch (Exception ex)
            {
                // A failure here does not undo Save; the user still reaches success.
                return mapping.FindForward("success");
            }
            return mapping.FindForward("success");
        }
        
    }
}
