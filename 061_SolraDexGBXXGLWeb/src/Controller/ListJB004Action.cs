/*
 * Shows one page of JB004 reserve-batch entries, sorted when the request names a sort, and hands
 * the entries, the DAO and the paging data to the template.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;
using NVelocity;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 显示干部后备批次 - 界面层和业务逻辑间的桥梁
    /// </summary>
    public class ListJB004Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ListJB004Action()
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
            // The DAO is also put in the context for the template. The page size on the next line
            // comes from the session value PageSize and must parse as an integer.
            JB004DAO dao = new JB004DAO();
            //每页的记录条数
            int pagesize = Int32.Parse(Convert.ToString(HttpContext.Current.Session["PageSize"]));

            // Without pageno, the query uses page 0.
            int cur_page_no = 0;

            if (request["pageno"] != null)
                cur_page_no = int.Parse(request["pageno"]);

            string sort = request["sort"] ?? "";

            // This is filled by the out parameter of whichever page query runs, then passed to
            // SetPagerData together with the page size and page number.
            int row_count = 0;
            System.Collections.IList dmlist = null;

            // cur_sort echoes the sort now in use, while sort below carries the direction the next
            // click should ask for.
            form.Ctx.Put("cur_sort", sort);
            // With no sort, the unsorted page is read and the next click asks for descending
            // order.
            if (sort == "")
            {
                //根据条件获得结果集
                dmlist = dao.GetPage(cur_page_no, pagesize, out row_count);
                form.Ctx.Put("sort", "desc");
            }
            else
            {
                // The direction toggles: a sort ending in asc makes the next request descending,
                // and any other value makes it ascending. The given sort string is passed to
                // GetPageJB004Sort as it is.
                if (sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");
                else
                    form.Ctx.Put("sort", "asc");
                //根据条件获得结果集
                dmlist = dao.GetPageJB004Sort(cur_page_no, pagesize, out row_count, sort);
            }
            //设置分页
            DataSource.SetPagerData(form, row_count, pagesize, cur_page_no);

            form.Ctx.Put("objects", dmlist); //返回到界面层
            form.Ctx.Put("dao", dao);
            return mapping.FindForward("success");
        }
    }
}
