/*
 * Handles a manual reordering page for the user and group tables. It resolves the node, group and
 * location from the session and the request. In SSO mode it also loads the rows to sort through
 * the SSO DAOs. On an Opt=SORT post it writes each posted key's position into the sequence column.
 * In SSO mode that same update script goes to the remote user center service before it runs
 * locally. Every resolved value is put into the view context, and the action forwards to success,
 * or to failure when a name check fails or an update throws.
 */
#region Using Directives

using System.Data;

using NVelocity.Context;

using SolraDex.User.Data;

using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Controller;

using SolraDex.User.Web.Controller.Root;

using System;

#endregion

namespace SolraDex.User.Web.Controller
{

    /// <summary>
    /// 人工排序
    /// </summary>
    public class Order : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 人工排序
        /// </summary>
        /// <param name="request">Request</param>
        /// <param name="response">Response</param>
        /// <param name="form">Form</param>
        /// <param name="mapping">Mapping</param>
        /// <returns></returns>  
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            // Both parameters must be present, because ToString on a missing one throws. They name
            // the table and key column that the sort updates use.
            string tableName = request["tablename"].ToString();
            string keyColumn = request["Keycolumn"].ToString();
            string groupID = "";
            string sso = "";
            string NodeID = "";
            string LocationID = "";
            if (new LogonAction().CheckIsSSOMode())
            {
                sso = "true";
            }
            form.Ctx.Put("isSSOMode", sso);

            // The session node is the default, and a non-empty NodeID in the request overrides it.
            NodeID = System.Web.HttpContext.Current.Session["Node_ID"].ToString();
            if (request["NodeID"] != null && request["NodeID"].ToString() != "")
            {
                NodeID = request["NodeID"].ToString();
            }

            // A NodeID equal to the empty GUID falls back to the session node. Appending "" turns
            // a missing session value into an empty string instead of an exception.
            if (NodeID == "00000000-0000-0000-0000-000000000000")
            {
                NodeID = System.Web.HttpContext.Current.Session["Node_ID"] + "";
            }
            if (request["GroupID"] != null && request["GroupID"].ToString() != "")
            {
                groupID = request["GroupID"].ToString();
            }

            if (request["LocationID"] != null && request["LocationID"].ToString() != "")
            {
                LocationID = request["LocationID"].ToString();
            }

            System.Data.DataTable dt = new DataTable();
            // Only SSO mode loads rows into "dt". The match is lower-cased for bap_user but exact
            // for bap_groups, so "BAP_GROUPS" matches neither and "dt" stays empty.
            if (sso == "true")
            {
                if (tableName.ToLower() == "bap_user")
                {
                    SSOBAP_USERDAO sOBAP_USERDAO = new SSOBAP_USERDAO();
                    dt = sOBAP_USERDAO.GetSortUserList(groupID, NodeID, LocationID);
                }
                else if (tableName == "bap_groups")
                {

                    SSOBAP_GROUPSDAO sOBAP_GROUPSDAO = new SSOBAP_GROUPSDAO();
                    dt = sOBAP_GROUPSDAO.GetSortGroupsAddLocationID(NodeID, LocationID);
                }
                else
                { }

                form.Ctx.Put("dt", dt);
            }

            if (request["Opt"] != null && request["Opt"].ToString().ToUpper() == "SORT")
            {
                int j = 0;
                // Empty entries are dropped, so "a,,b," yields two ids with positions 0 and 1.
                string[] id = request["IDS"].ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string sql = "";
                if (id.Length > 0)
                {
                    try
                    {
                        // Both names are spliced into the statement unquoted, so they must pass
                        // the pattern check before any SQL is built.
                        if (!IsSafeIdentifier(tableName) || !IsSafeIdentifier(keyColumn))
                        {
                            return mapping.FindForward("failure");
                        }

                        // Builds one batch with one UPDATE per id, and j gives the posted order.
                        // For example, IDS "u7,u3" sets sequence 0 for u7 and 1 for u3. Single
                        // quotes in ids are doubled.
                        for (int i = 0; i < id.Length; i++)
                        {
                            sql = sql + "update " + tableName + " set sequence=" + j + " where " + keyColumn + "='" + id[i].Replace("'", "''") + "';";
                            j++;
                        }

                        // The remote call runs first, so if it throws, the local update is skipped
                        // and the catch forwards to failure.
                        if (sso == "true")
                        {
                            SSOWebService.UserCenterService userCenterService = new SSOWebService.UserCenterService();
                            userCenterService.Url = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
                            userCenterService.ExecuteSql(sql);
                        }

                        // "flag" carries the result of running the batch on the local data source.
                        form.Ctx.Put("flag", DataSource.ExecuteSQLCommand(sql));
                    }
                    catch (Exception e)
                    {
                        form.Ctx.Put("error", e.Message);
                        return mapping.FindForward("failure");
                    }
                }
            }

            // These values are echoed back so the page can post the same table, key and scope
            // again.
            form.Ctx.Put("locationid", LocationID);
            form.Ctx.Put("GroupID", groupID);
            form.Ctx.Put("NodeID", NodeID);
            form.Ctx.Put("tablename", tableName);
            form.Ctx.Put("Keycolumn", keyColumn);
            form.Ctx.Put("Datasource", new DataSource());

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Accepts a letter or underscore followed by letters, digits, underscores or dots. For
        /// example, "dbo.BAP_USER" passes and "bap user" fails. Null is tested as empty, which
        /// fails because at least one character is required.
        /// </summary>
        private static bool IsSafeIdentifier(string name)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(name ?? "", @"^[A-Za-z_][A-Za-z0-9_\.]*$");
        }
    }
}
