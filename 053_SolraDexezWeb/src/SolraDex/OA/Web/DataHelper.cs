/*
 * Puts zero-based paging values into an action form's context so templates can render page links.
 */
using SolraDex.ezWeb.Action;

namespace SolraDex.OA.Web {
    public  class DataHelper {
        public DataHelper() {

        }

        /// <summary>
        /// pageLast is the page count and is at least 1: total 25 with pagesize 10 gives 3. With
        /// pageno 2 it puts currentPageno 3, prePageno 1, no nextPageno and pageLast 2. A pagesize
        /// of 0 with a positive total throws DivideByZeroException.
        /// </summary>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno) {
            int pageLast = 1;
            if (total > pagesize) pageLast = total % pagesize == 0 ? total / pagesize : total / pagesize + 1;
            form.Ctx.Put("currentPageno", (pageno + 1));
            if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageLast - 1) form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageLast);
            form.Ctx.Put("pageLast", (pageLast - 1));
            form.Ctx.Put("pageno", pageno);
            form.Ctx.Put("total", total);
        }
    }
}
