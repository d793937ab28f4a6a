/*
 * Assigns query templates and display templates of one system to a role within the session node.
 * The page gets two lists of system entries, one tagged for query templates and one for display
 * templates. It also gets "HidenData", a comma list of the role's current templates marked with a
 * type prefix. When checkbox fields are posted, it saves the newly checked templates and deletes
 * the unchecked ones through each template DAO. It then rebuilds "HidenData" from the stored state
 * and reports success in "flag_seccess".
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
    class Role_Query_Template_Action : SolraDex.ezWeb.Controller.Action
    {
        #region 分配角色系统栏目内功能

        /// <summary>
        /// 实现Excute接口
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request,
                                                                     System.Web.HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form,
                                                                     SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // The session NODE_ID must exist, because ToString on a missing value throws.
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString(); //当前的节点
            // systemid defaults to "0" when the request has none.
            string systemid = "0";
            bool flag_seccess = false; //指示分配是否成功，将值传到页面判断给出提示信息

            if (request["systemid"] != null)
            {
                systemid = request["systemid"].ToString();
            }
            form.Ctx.Put("systemid", systemid);
            // Both lists come from the same system rows and differ only in their type tag.
            IList displaytemp = GetRootOfDisplay(nodeid, systemid);
            IList Query_Template = GetRootOfQuery_Template(nodeid, systemid);
            form.Ctx.Put("displaytemp", displaytemp);
            form.Ctx.Put("Query_Template", Query_Template);

            if (request["id"] != null)
            {
                #region 初始化
                string roleid = request["id"].ToString();
                // Each display template id gets the prefix "display_TemplateDao" and each query
                // template id gets "Query_TemplateDao". For example, the result is
                // "display_TemplateDao4,Query_TemplateDao9", so one checkbox set can carry both
                // kinds.
                System.Data.DataTable dt =
                    new SolraDex.User.Data.DisplayTemplateDao().GetDisplayTemplateOfRole(nodeid, roleid.ToString());
                string fu_yss_str = "";
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        fu_yss_str = fu_yss_str + "display_TemplateDao" + dt.Rows[i]["displaytemplateid"].ToString() + ",";
                    }
                }

                dt = new SolraDex.User.Data.Query_TemplateDao().GetTemplateOfRole(nodeid, roleid.ToString(), systemid);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        fu_yss_str = fu_yss_str + "Query_TemplateDao" + dt.Rows[i]["TemplateID"].ToString() + ",";
                    }
                }
                // The trailing comma is cut only when at least one id was added; otherwise the
                // string stays empty.
                if (fu_yss_str.IndexOf(',') != -1)
                {
                    fu_yss_str = fu_yss_str.Substring(0, fu_yss_str.Length - 1);
                }

                form.Ctx.Put("HidenData", fu_yss_str);
                System.Collections.IList temp = new System.Collections.ArrayList();
                #endregion
                // Writes happen only when at least one of the three checkbox fields was posted.
                if ((request["function"] != null ||
                    request["oldfunction"] != null ||
                    request["function1"] != null))
                {
                    try
                    {
                        System.Collections.ArrayList list = new System.Collections.ArrayList();

                        if (request["function"] != null) //当查询模板功能为选中时
                        {
                            string[] str = request.Form["function"].ToString().Split(',');
                            list = new System.Collections.ArrayList();
                            for (int i = 0; i < str.Length; i++)
                            {
                                // The prefix is stripped and "=1" is appended, so
                                // "Query_TemplateDao9" becomes "9=1". The list is passed by ref to
                                // the DAO.
                                list.Add(str[i].ToString().Replace("Query_TemplateDao", "") + "=1");
                            }
                            new SolraDex.User.Data.Query_TemplateDao().SaveTemplateOfRole(roleid.ToString(), ref list);
                            if (request["oldfunction"] != null) //当处于编辑或删除过程时，内容如下
                            {
                                list = new System.Collections.ArrayList();
                                string[] oldstr = request.Form["oldfunction"].ToString().Split(',');
                                for (int i = 0; i < oldstr.Length; i++)
                                {
                                    // Deletes only query entries that were checked before and are
                                    // not checked now. For example, old
                                    // "Query_TemplateDao3,Query_TemplateDao9" with new
                                    // "Query_TemplateDao9" deletes "3". The match is exact on the
                                    // full prefixed string.
                                    if (oldstr[i].StartsWith("Query_TemplateDao", StringComparison.Ordinal) && Array.IndexOf(str, oldstr[i]) == -1)
                                    {
                                        list.Add(oldstr[i].ToString().Replace("Query_TemplateDao", "").Replace("display_TemplateDao", ""));
                                    }
                                }
                                new SolraDex.User.Data.Query_TemplateDao().DeleteTemplateOfRole(roleid.ToString(), ref list);
                            }
                        }
                        else //当查询模板功能未被选中时
                        {
                            // With no query boxes posted, every old entry, with both prefixes
                            // stripped, goes to the query template delete. A blank oldfunction
                            // skips the call.
                            if (request["oldfunction"] != null)
                            {
                                list = new System.Collections.ArrayList();
                                if (request.Form["oldfunction"].ToString().Trim() != "")
                                {
                                    string[] oldstr = request.Form["oldfunction"].ToString().Split(',');
                                    for (int i = 0; i < oldstr.Length; i++)
                                    {
                                        list.Add(oldstr[i].ToString().Replace("Query_TemplateDao", "").Replace("display_TemplateDao", ""));
                                    }
                                    new SolraDex.User.Data.Query_TemplateDao().DeleteTemplateOfRole(roleid.ToString(), ref list);
                                }
                            }
                        }


                        if (request["function1"] != null) //当显示模板为选中时
                        {
                            // Display templates follow the same save-then-delete steps, keyed on
                            // the "display_TemplateDao" prefix.
                            string[] str = request.Form["function1"].ToString().Split(',');
                            list = new System.Collections.ArrayList();
                            for (int i = 0; i < str.Length; i++)
                            {
                                list.Add(str[i].ToString().Replace("display_TemplateDao", "") + "=1");
                            }
                            new SolraDex.User.Data.DisplayTemplateDao().SaveTemplateOfRole(roleid.ToString(), ref list);
                            if (request["oldfunction"] != null) //当编辑或删除显示模板功能时作如下操作
                            {
                                list = new System.Collections.ArrayList();
                                string[] oldstr = request.Form["oldfunction"].ToString().Split(',');
                                for (int i = 0; i < oldstr.Length; i++)
                                {
                                    if (oldstr[i].StartsWith("display_TemplateDao", StringComparison.Ordinal) && Array.IndexOf(str, oldstr[i]) == -1)
                                    {
                                        list.Add(oldstr[i].ToString().Replace("Query_TemplateDao", "").Replace("display_TemplateDao", ""));
                                    }
                                }
                                new SolraDex.User.Data.DisplayTemplateDao().DeleteTemplateOfRole(roleid.ToString(), ref list);
                            }
                        }
                        else
                        {
                            // With no display boxes posted, every old entry, of either kind, goes
                            // to the display template delete. This branch has no blank check, so
                            // an empty oldfunction passes a list holding one empty string.
                            if (request["oldfunction"] != null)
                            {
                                list = new System.Collections.ArrayList();
                                string[] oldstr = request.Form["oldfunction"].ToString().Split(',');
                                for (int i = 0; i < oldstr.Length; i++)
                                {
                                    list.Add(oldstr[i].ToString().Replace("Query_TemplateDao", "").Replace("display_TemplateDao", ""));
                                }
                                new SolraDex.User.Data.DisplayTemplateDao().DeleteTemplateOfRole(roleid.ToString(), ref list);
                            }
                        }
                        // The flag is set only after every save and delete finishes. Any exception
                        // leaves it false.
                        flag_seccess = true;
                    }
                    catch
                    {
                        flag_seccess = false;
                    }

                    // The flag is put into the context only when a save was attempted.
                    form.Ctx.Put("flag_seccess", flag_seccess);

                    //重新组织复选框的选中状态
                    fu_yss_str = "";
                    dt = new SolraDex.User.Data.DisplayTemplateDao().GetDisplayTemplateOfRole(nodeid, roleid.ToString());
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            fu_yss_str = fu_yss_str + "display_TemplateDao" + dt.Rows[i]["displaytemplateid"].ToString() + ",";
                        }
                    }

                    dt = new SolraDex.User.Data.Query_TemplateDao().GetTemplateOfRole(nodeid, roleid.ToString(), systemid);
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            fu_yss_str = fu_yss_str + "Query_TemplateDao" + dt.Rows[i]["TemplateID"].ToString() + ",";
                        }
                    }
                    if (fu_yss_str.IndexOf(',') != -1) //去除末尾的逗号
                    {
                        fu_yss_str = fu_yss_str.Substring(0, fu_yss_str.Length - 1);
                    }
                    form.Ctx.Put("HidenData", fu_yss_str);
                }
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取跟节点
        /// </summary>
        /// <param name="systemid"></param>
        /// <returns></returns>
        private System.Collections.IList GetRootOfQuery_Template(string nodeid, string systemid)
        {
            System.Collections.IList list = new System.Collections.ArrayList();
            System.Data.DataTable tb = new SolraDex.User.Data.Query_TemplateDao().GetSystemBySystemID(systemid);
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                JB_SystemID sys = new JB_SystemID();
                sys.SystemID = System.Convert.ToInt32(tb.Rows[i]["SystemID"]);
                sys.SystemName = tb.Rows[i]["SystemName"].ToString();
                sys.Nodeid = new System.Guid(nodeid);
                sys.TypeDispalyOrQuery = "Query_TemplateDao";
                list.Add(sys);
            }
            return list;
        }

        /// <summary>
        /// 获取跟节点
        /// </summary>
        /// <param name="systemid"></param>
        /// <returns></returns>
        private System.Collections.IList GetRootOfDisplay(string nodeid, string systemid)
        {
            System.Collections.IList list = new System.Collections.ArrayList();
            string nodid = HttpContext.Current.Session["NODE_ID"].ToString();
            System.Data.DataTable tb = new SolraDex.User.Data.Query_TemplateDao().GetSystemBySystemID(systemid);
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                JB_SystemID sys = new JB_SystemID();
                sys.SystemID = System.Convert.ToInt32(tb.Rows[i]["SystemID"]);
                sys.SystemName = tb.Rows[i]["SystemName"].ToString();
                sys.Nodeid = new System.Guid(nodeid);
                sys.TypeDispalyOrQuery = "DisplayTemplateDao";
                list.Add(sys);
            }
            return list;
        }

        #endregion
    }
}
