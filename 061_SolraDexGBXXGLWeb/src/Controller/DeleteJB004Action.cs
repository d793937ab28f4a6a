/*
 * Deletes one or several JB004 entries whose ids arrive comma-separated in bap_sys_id, then
 * forwards to success. Each id is loaded first and deleted only when its Attribute is not 0.
 * Entries with Attribute 0 stay in place and no error is reported for them. A missing or empty id
 * list forwards to error instead.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using NVelocity;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
	/// <summary>
	/// 删除干部后备批次的Action
	/// </summary>
	public class DeleteJB004Action : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public DeleteJB004Action()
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
            string ids = request["bap_sys_id"];
            if ((ids ?? "") == "")
                return mapping.FindForward("error");
            //----------------------------------------------
            JB004DAO DAO = new JB004DAO();
            //----------------------------------------------
            if (ids.IndexOf(",") > 0)
            {
                string[] arrid = ids.Split(',');
                JB004 JB004;
                for (int t = 0; t < arrid.Length; t++)
                {
                   
                        JB004 = DAO.GetJB004(arrid[t]);
                        if (JB004.Attribute != 0)
                        {
                            DAO.Delete(arrid[t]);

                        }
                   
                }
            }
            else
            {
                // A single id, with no comma after its first character, is loaded and checked the
                // same way as one list entry.
                JB004 JB004 = DAO.GetJB004(ids);
                if (JB004.Attribute != 0)
                    DAO.Delete(ids);
            }
            //------------------------------------------
            return mapping.FindForward("success");
		}

        
	}
}
