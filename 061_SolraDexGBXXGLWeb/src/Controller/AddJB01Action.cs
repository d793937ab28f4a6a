/*
 * Handles the add form for a JB01 management-office record. A request without an actionAdd
 * parameter only shows the blank form, and a request carrying it saves the record. On every
 * request it first reads the next code and next order number for the current node from JB01DAO,
 * and puts the form's JB01 object, the DAO and a DataSource into the template context. On save it
 * rejects a duplicate name, fills the derived fields, writes the record, and then reports the new
 * code through ObbevikCommon.DoObbevik.
 */
using System;
using NVelocity.Context;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Controller;
using System.Net.Mail;
using log4net;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.ezWeb.Action;
using NVelocity.App;
using NVelocity;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 方法名：AddJB01Action
    /// 作用：添加管理处室的Action类
    /// 
    /// </summary>
    public class AddJB01Action : ezWeb.Controller.Action
    {
        public AddJB01Action()
        {
        }
        /// <summary>
        /// 方法名：Execute
        /// 作 用：继承ezweb.controller.action.execute 执行添加管理处室的操作
        /// 参 数：request http请求
        ///        response http响应
        ///	       form action form 对象
        ///	       mapping action mapping映射关系
        /// 返回值：actionForward页面转向后 对象
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // The mapping must supply a JB01Form; with any other form type the as cast gives null
            // and the next line cannot read Data.
            JB01Form jb01Form = form as JB01Form;
            JB01 jb01 = jb01Form.Data;
            JB01DAO dao = new JB01DAO();
            // The code and order number are fetched before the request is parsed, on every
            // request, including the first display, though only the save path uses them.
            String nodeid = UserRight.GetNodeId();
            //获取管理处室编号
            String dmcod = dao.GetMaxDmcod(nodeid);
            //获取顺序号
            int inpfrq = dao.GetMaxInpFrq(nodeid);
            //NVelocity赋值
            form.Ctx.Put("NodeID", UserRight.GetNodeId());
            form.Ctx.Put("object", jb01);
            form.Ctx.Put("action", "actionAdd");
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("dao", dao);

            //传参
            jb01Form.ParseRequest(request);
            //当第一次进入页面加载时
            if (request["actionAdd"] == null)
            {
                // First visit: the form was not submitted with actionAdd, so only the entry page
                // is shown and nothing is written.
                return mapping.FindForward("first");
            }
            //最后执行保存
            else
            {
                // Names are unique per node: a DmCpt already used under this nodeid sends the user
                // to the error page, with the name placed in the message.
                if (dao.IsExist(jb01.DmCpt, nodeid))
                {
                    form.Ctx.Put("error", String.Format("已存在名称为{0}的管理处室!", jb01.DmCpt));
                    return mapping.FindForward("error");
                }
                // The new code doubles as the level code, and DmAbr1 is copied into DmAbr2 and
                // InpAbr, so one abbreviation fills all three.
                jb01.Dmcod = dmcod;
                jb01.DmAbr2 = jb01.DmAbr1;
                jb01.InpAbr = jb01.DmAbr1;
                jb01.DmLevCod = dmcod;
                jb01.InpFrq = inpfrq;
                // Every new record gets group JB01, Attribute 7, YesPrv 1 and is enabled;
                // DeleteJB01Action only removes records whose Attribute is not 0, so these records
                // stay deletable.
                jb01.DmGrp = "JB01";
                jb01.Attribute = 7;
                jb01.YesPrv = 1;
                jb01.IsCanUse = true;
                dao.Save(jb01);

                try
                {
                    // The notification carries one code with single quotes stripped and the Add
                    // handle type. A failure here is caught and the user still lands on success,
                    // because the record is already saved.
                    string[] dmCods = { jb01.Dmcod.Replace("\'", "") };
                    string dataset = "JB01";
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] types ={ SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Add};

                    ObbevikCommon.DoObbevik(dmCods, dataset, null, types, "干部管理处室设置:" + dataset);
                }
                catch (Exception)
                {
                    return mapping.FindForward("success");
                }



                return mapping.FindForward("success");
            }

        }
    }
}
