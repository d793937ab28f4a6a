/*
 * Lists or reorders the A00 entries attached to one B00V. Without action=order it loads those
 * entries, joined to A01 and A01_function and sorted by their stored pindex, and forwards to list.
 * With action=order it treats the comma-separated A00 request value as the new order. It writes
 * each entry's position into Pindex in a single batch of updates and forwards to info with a
 * result message.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Web;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    ///  【用于虚单位】用于A00列表上移下移
    /// </summary>
    public class B01VitualA00_OrderAction : SolraDex.ezWeb.Controller.Action
    {
        public B01VitualA00_OrderAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String B00V = (request["B00V"] ?? "").Replace("'", "''");
            if (B00V == "") return mapping.FindForward("error"); 
           
            #region  用于虚单位
            string A00 = (request["A00"] ?? "").Replace("'", "''");
            string action = request["action"] ?? "";

            // Split always yields at least one element, so an empty A00 still produces one update,
            // for the value ''.
            string[] strArr = A00.Split(','); ;
            int s = strArr.Length;
            string sql = "";
            string sno = "";

            // The inner select narrows B01Virtual_A00 to this B00V before joining. Only A00 values
            // that also exist in A01 and A01_function are listed.
            string getListStr = " select A01.a00 as A00,A01.A0101 as Pname,A01_function.A02_A0215_All as ZwName from A01 " +
                                " inner join A01_function on A01.A00=A01_function.A00 " +
                                " inner join (select A00,pindex from B01Virtual_A00 where B00V='" + B00V + "') B01VirtualA00 on A01.A00=B01VirtualA00.A00 " +
                                " order by B01VirtualA00.pindex ";

            if (action != "order")
            {
                form.Ctx.Put("DtB01VirtualA00", DataSource.ExecuteQuery(getListStr));
                return mapping.FindForward("list");
            }
            else
            {
                for (int i = 0; i < s; i++)
                {
                    sno = strArr[i].ToString();
                    // The position in the list becomes Pindex: for "p,q,r", p gets 0, q 1 and r 2.
                    // Entries of this B00V that are missing from the list keep their old Pindex.
                    // Values not attached to this B00V update nothing.
                    sql = sql + "update B01Virtual_A00 set Pindex='" + i + "' where B00V='" + B00V + "' and A00='" + sno + "' ;";
                }
                try
                {
                    DataSource.ExecuteNonQuery(sql);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("info", "人员列表排序失败!");
                    return mapping.FindForward("info");
                }

                form.Ctx.Put("info", "完成人员列表排序!");
                return mapping.FindForward("info");
            }

            #endregion

        }
    }
}
