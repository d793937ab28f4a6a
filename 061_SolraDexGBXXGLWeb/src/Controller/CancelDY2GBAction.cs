/*
 * Resets the sharing flag on units or persons. With isdw "1" it sets bjxb0199 to 0 in b01,
 * matching on b00. Otherwise it sets bjxa0198 to 2 in a01, matching on a00. The outcome text goes
 * into the form context as "error". A DELETE notice for the same ids is then passed to
 * ObbevikCommon.DoObbevik, and any failure there is ignored.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 取消从党员系统共享过来的数据(V5.0.2)
    /// </summary>
    public class CancelDY2GBAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string isDw = WebCommon.GetContextValue(request, form, "isdw");
            string idList = WebCommon.GetContextValue(request, form, "IDList");
            string bjCondition = isDw == "1" ? " set bjxb0199=0 " : " set bjxa0198=2 ";
            string strTable = isDw == "1" ? "b01" : "a01";
            string strKey = isDw == "1" ? "b00" : "a00";

            idList = idList.TrimEnd(',');
            // Turns "x,y," into 'x','y' for the IN list. The trailing comma goes first, quotes
            // inside ids are doubled, and each comma becomes ',' between quoted values.
            idList = "'" + idList.Replace("'", "''").Replace(",", "','") + "'";

            string strSql = "update " + strTable + bjCondition + " where " + strKey + " in (" + idList + ")";
            string error = "操作成功";
            try
            {
                DataSource.ExecuteNonQuery(strSql);
            }
            catch (Exception e)
            {
                // When the update fails, its exception message replaces the default text. The
                // action still forwards to "success".
                error = e.Message;
            }
            form.Ctx.Put("error", error);
            #region 互联互动
            try
            {
                // All quotes are stripped again, so ids holds a single comma-separated string such
                // as x,y rather than one element per id.
                string[] ids = { idList.Replace("'", "") };
                string tablename = strTable;
                string[] key2 = null;
                DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleTypes = { DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE };
                ObbevikCommon.DoObbevik(ids, tablename, key2, handleTypes,  "取消从党员系统共享人员或单位" + tablename);
            }
            catch (Exception)
            {

            }
            #endregion
            return mapping.FindForward("success");
        }
    }
}
