/*
 * Removes units from the data sharing set up for roles. For the posted comma-separated unit ids it
 * deletes their rows from B01_Infoset_Modify_R, then from B01_Node_R and B01_jb01_R for every role
 * other than the current one. It then reports the four deletions to ObbevikCommon.DoObbevik. Every
 * path ends by forwarding to "success".
 */
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System;
namespace SolraDex.GBXXGL.Web.Controller
{
    class DelDWDataShareAction : SolraDex.ezWeb.Controller.Action
    {
        public DelDWDataShareAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string strdwid = request["dwid"];

            string strnodeid = UserRight.GetNodeId();

            // Only an empty string skips the deletes. A missing parameter gives null, and Replace
            // below then throws.
            if (strdwid != "")
            {
                // Quotes are stripped and each id is trimmed, so " a, b" becomes 'a','b'.
                string strdwidSql = "'" + string.Join("','", strdwid.Replace("'", "").Split(',').Select(s => s.Trim())) + "'";

                //从B01_Infoset_Modify_R中删除指定的单位
                string strSqlB01InfosetModifyR = "Delete from B01_Infoset_Modify_R where b00 in (" + strdwidSql + ")";
                DataSource.ExecuteNonQuery(strSqlB01InfosetModifyR);

                //从B01_Node_R中删除指定的单位,可能已经授权给了管理员 
                string strSql = "Delete from B01_Node_R where b00 in(" + strdwidSql + ") and nodeid <> '" + strnodeid + "' and PK<> 1 " +
                " Delete from B01_jb01_R where b00 in(" + strdwidSql + ") and nodeid <> '" + strnodeid + "' ";
                DataSource.ExecuteNonQuery(strSql);
                #region 互联互动
                try
                {
                    #region 新方式
                    // There is one entry per table in tablename, in the same order as handleTypes.
                    // Each entry holds the whole id list with quotes removed.
                    string[] ids = { strdwid.Replace("'", ""), strdwid.Replace("'", ""), strdwid.Replace("'", ""), strdwid.Replace("'", "") };
                    string tablename = "B01,B01_Infoset_Modify_R,B01_Node_R,B01_jb01_R";
                    DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handleTypes = { DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE, DXA.Adapter.JalviRex.EnumCommon.HandleTypes.ROWDELETE, DXA.Adapter.JalviRex.EnumCommon.HandleTypes.BUSIROW, DXA.Adapter.JalviRex.EnumCommon.HandleTypes.BUSIROWDELETE };
                    ObbevikCommon.DoObbevik(ids, tablename, null, handleTypes, 20, "删除结点与单位维护模板的关系:" + tablename);
                    #endregion
                }
                catch (Exception)
                {
                    // A failure here still ends in "success", and the deletes above stay in
                    // effect.
                    return mapping.FindForward("success");
                }
                #endregion
            }
            return mapping.FindForward("success");
        }
    }
}
