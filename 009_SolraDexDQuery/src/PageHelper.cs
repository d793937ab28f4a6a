/*
 * Reads the page size from the request, turns a row total into pager values in form.Ctx, and cuts
 * one page of rows out of a DataRowCollection. Page numbers are zero-based throughout, and only
 * currentPageno is shown one-based.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using System.Collections;
using System.Data;
using SolraDex.DQuery.Util;
using NVelocity;
using System.Web;

namespace SolraDex.DQuery
{
    class PageHelper
    {
        public static int GetPageSize(HttpRequest request,SolraDex.ezWeb.Action.ActionForm form)
        {
            // A non-empty value is echoed into the context so the view keeps it. Int32.Parse
            // throws on non-numeric text, and the default of 15 is never stored.
            String pagesize = QUtil.GetWebPara(request, form, "pagesize");
            if ((pagesize ?? "")!="")
            {            
                form.Ctx.Put("pagesize", pagesize);
                return Int32.Parse(pagesize);
            }else
                return 15;
        }

        public static void SetPagerData(SolraDex.ezWeb.Action.ActionForm form,int total,int pagesize, int pageno)
        {
            int pageCount = 1;
            // This is ceiling division: total 31 with pagesize 15 gives 2 remainder 1, so 3 pages.
            // A total of 0 stays at 1 page.
            if (total > pagesize)
                pageCount = (total % pagesize == 0 ? total/pagesize : total/pagesize+1);
            
            form.Ctx.Put("currentPageno", pageno + 1);

            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);

            // On the last page nextPageno is -1 rather than absent. prePageno is only set when a
            // previous page exists.
            if (pageno < pageCount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            else
                form.Ctx.Put("nextPageno", -1);


            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);

            form.Ctx.Put("total", total);
        }

        public static Object GetPage(int size,int pageno,DataRowCollection lists)
        {
            IList results = new ArrayList(); 
            // The loop starts at row pageno*size and takes at most size rows, stopping early at
            // the end of the list. With size 15 and pageno 2 it takes rows 30 to 44.
            for (int i=pageno*size; i-pageno*size < size && i<lists.Count; i++)
            {
                results.Add(lists[i]);
            }
            return results;
        }
    }
}
