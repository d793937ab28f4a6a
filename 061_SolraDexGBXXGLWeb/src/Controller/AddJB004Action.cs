/*
 * Adds one reserve-batch entry of group JB004. The first request only shows the entry form. A
 * request carrying actionAdd validates the posted entry and saves it through JB004DAO. The
 * template context gets the entry, the action name, a DataSource and the DAO before any branch, so
 * every forward target can use them. An entry is refused when its Dmcod or its DmCpt already
 * exists.
 */
using System;
using System.Web;
using NVelocity;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 增加干部后备批次
    /// </summary>
    public class AddJB004Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AddJB004Action()
        {          
        }

        /// <summary>
        /// 自定义的方法，该方法将被Struts的Action类调用
        /// </summary> 
        /// <param name="request">HttpRequest，请求对象，客户端的请求信息被封装在该对象中，通过它才能了解到客户希望做什么</param>
        /// <param name="response">HttpResponse，应答对象，服务器端的响应信息被封装在该对象中,通过它才能为客户提供应答</param>
        /// <param name="form">ActionForm，表单对象（就是本类中的Data属性指向的那个对象），用法<jsp:useBean>的功能</param>
        /// <param name="mapping">ActionMapping，Action映射，通过它的findForward方法可以跳转到其他页面</param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            JB004Form myForm = (JB004Form)form;
            JB004 jb = myForm.Data;
            JB004DAO dao = new JB004DAO();
            // This is read before the branches, although only the save uses it; the value is
            // stored unchanged as the new entry's InpFrq.
            int maxInpFrq = dao.GetMaxInpFrq();

            form.Ctx.Put("object", jb);
            form.Ctx.Put("action", "actionAdd");
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("dao", dao);

            // The duplicate checks and the save below read jb, the object taken from Data above,
            // so they rely on ParseRequest filling that same object.
            myForm.ParseRequest(request);
            //----------------------------------------------
            if (request["actionAdd"] == null)
            {
                // Without the actionAdd field the request is treated as opening the empty form,
                // and nothing is checked or saved.
                return mapping.FindForward("first");
            }
            //----------------------------------------------
            if (dao.IsExistDmcod(jb.Dmcod))
            {
                form.Ctx.Put("error", string.Format("已存在ID为{0}的后备批次!", jb.Dmcod));
                return mapping.FindForward("error");
            }
            //----------------------------------------------
            if (dao.IsExist(jb.DmCpt))
            {
                form.Ctx.Put("error", string.Format("已存在名称为{0}的后备批次!", jb.DmCpt));
                return mapping.FindForward("error");
            }
            //----------------------------------------------
            jb.DmGrp = "JB004";
            jb.DmLevCod = jb.Dmcod;
            jb.DmAbr2 = jb.DmAbr1;
            jb.InpAbr = jb.DmAbr1;
            jb.InpFrq = maxInpFrq;
            jb.YesPrv = 1;
            jb.Attribute = 7;
            jb.IsCanUse = true;
            dao.Save(jb); //保存
            return mapping.FindForward("success");
        }
    }
}
