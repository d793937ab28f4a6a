/*
 * Paging helpers: a fixed page size, context values for a pager built from a 0-based page number,
 * and slicing of a row collection into one page.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyzhcx.Web.Util
{
    public class PageHelper
    {
        public static int GetPageSize()
        {
            return 15;
        }
        
     
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            int pageCount = 1;
            // Ceiling division: total 31 with pagesize 15 gives 3 pages. A total of pagesize or
            // less, including 0, gives 1 page.
            if (total > pagesize)
                pageCount = (total%pagesize == 0) ? (total/pagesize) : (total/pagesize + 1);

            // Shown to users 1-based; "prePageno" and "nextPageno" are set only when such a page
            // exists.
            form.Ctx.Put("currentPageno", pageno + 1);
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageCount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount-1);
            //从0开始 从0开始
            form.Ctx.Put("pageno", pageno);
            
            form.Ctx.Put("total", total);
        }

       public static Object GetPage(int size, int pageno, DataRowCollection lists)
        {
            IList l = new ArrayList();
            // Copies at most size rows starting at pageno*size: size 15, pageno 2 gives rows
            // 30–44. A page past the end gives an empty list.
            for (int i = pageno*size; (i - pageno*size < size) && i < lists.Count; i++)
            {
                l.Add(lists[i]);
            }
            return l;
        }
      
    }
}
