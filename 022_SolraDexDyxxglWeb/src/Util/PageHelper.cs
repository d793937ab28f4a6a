/*
 * Paging helpers for ezWeb views. GetPageSize returns a fixed page size of 15. SetPagerData
 * publishes page counters into the form context using zero-based page numbers. GetPage cuts one
 * page of rows from a DataRowCollection.
 */
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using System.Collections;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Util
{
    public class PageHelper
    {
        /// <summary>
        /// 获取每页查询记录数据
        /// </summary>
        public static int GetPageSize()
        {
            return 15;
        }
        /// <summary>
        /// 设置页面数据
        /// </summary>
        /// <param name="total">记录总数</param>
        /// <param name="pagesize">每页记录数</param>
        /// <param name="pageno">当前页码</param>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            int pageCount = 1;//页总数

            // Ceiling division. For example, a total of 31 with page size 15 gives 3 pages. A
            // total of 0, or any total up to the page size, leaves 1.
            if (total > pagesize)
                pageCount = total % pagesize == 0 ? (total / pagesize) : (total / pagesize + 1);

            // currentPageno is one-based for display, while pageno and pageLast stay zero-based.
            form.Ctx.Put("currentPageno", pageno + 1);

            // prePageno and nextPageno are only set when that neighbouring page exists.
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);

            if (pageno < pageCount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);

            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);
            form.Ctx.Put("total", total);
        }

        /// <summary>
        /// 将table转化为arraylist用与ezWeb
        /// </summary>
       public static object GetPage(int size, int pageno, DataRowCollection lists)
        {
            IList results = new ArrayList();
            // Starts at pageno*size and stops after size rows or at the end of the collection. For
            // example, size 15 and pageno 2 give rows 30 to 44; a page past the end gives an empty
            // list.
            for (int i = pageno * size; i - pageno * size < size && i < lists.Count; i++)
            {
                results.Add(lists[i]);
            }
            return results;
        }
    }
}
