/*
 * Deletes one or more JB01 management-office records for the current node, with their codes
 * arriving comma-separated in bap_sys_id. A code is removed only when B01_JB01_R has no row for it
 * under this node and its stored Attribute is not 0; codes that fail either test are skipped. A
 * status code goes to the template as temp. The codes actually removed are reported through
 * ObbevikCommon.DoObbevik with the DELETE handle type before the request forwards to success.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 方法名：DeleteJB01Action
    /// 作用：删除管理处室的Action类
    /// 
    /// </summary>
    public class DeleteJB01Action : ezWeb.Controller.Action
    {
        public DeleteJB01Action()
        {
        }
        /// <summary>
        /// 方法名：Execute
        /// 作 用：继承ezweb.controller.action.execute 执行删除管理处室的操作
        /// 参 数：request http请求
        ///        response http响应
        ///	       form action form 对象
        ///	       mapping action mapping映射关系
        /// 返回值：actionForward页面转向后 对象
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            String dmcod = request["bap_sys_id"];
            // A missing or empty id goes straight to the error forward without touching the
            // database.
            if (dmcod == null || dmcod == "")
                return mapping.FindForward("error");


            JB01DAO dao = new JB01DAO();
            // The placeholders are the code and the node id; each code has its single quotes
            // doubled before formatting.
            string sql_admin = "select * from B01_JB01_R where Dmcod='{0}' and nodeid='{1}'";
            //查看具有“非固有”属性的管理处室时，需判断对应的管理处室是否存在对应的单位（只有需判断对应管理处室是非空的时候）
            JB01 jb01New;
            // temp values: 1 means linked rows exist, 0 means no links, and 2 means the record was
            // kept because its Attribute is 0 (set on the multi-code path only). deleted collects
            // the removed codes joined by commas.
            string temp = "";
            string deleted = "";
            DataTable dt = null;
            string nodeid = UserRight.GetNodeId();
            if (dmcod.IndexOf(",") >= 0)
            {
                String[] strarray = dmcod.Split(',');

                // Each code is tested on its own and temp is overwritten on each pass, so after
                // the loop it reflects only the last code. Example: for "A,B", where A is linked
                // and B is unlinked with Attribute 3, A is skipped, B is deleted, deleted is "B",
                // and temp ends as "0".
                for (int i = 0; i < strarray.Length; i++)
                {

                    //查看具有“非固有”属性的管理处室时，需判断对应的管理处室是否存在对应的单位（只有需判断对应管理处室是非空的时候）
                    dt = DataSource.ExecuteQuery(string.Format(sql_admin, strarray[i].Replace("'", "''"), nodeid));
                    if (dt.Rows.Count > 0)
                        temp = "1";
                    else
                        temp = "0";
                    if (temp == "0")
                    {
                        jb01New = dao.GetJB01(strarray[i], nodeid);
                        // An Attribute of 0 protects a record from deletion.
                        if (jb01New.Attribute != 0)
                        {
                            dao.Delete(strarray[i], nodeid);
                            deleted += (deleted == "" ? "" : ",") + strarray[i];
                        }
                        else
                            temp = "2";
                    }


                }
            }
            else
            {
                dt = DataSource.ExecuteQuery(string.Format(sql_admin, dmcod.Replace("'", "''"), nodeid));
                if (dt.Rows.Count > 0)
                    temp = "1";
                else
                    temp = "0";
                // On this single-code path, an Attribute of 0 leaves temp at 0 rather than setting
                // it to 2.
                if (temp == "0")
                {
                    jb01New = dao.GetJB01(dmcod, nodeid);
                    if (jb01New.Attribute != 0)
                    {
                        dao.Delete(dmcod, nodeid);
                        deleted = dmcod;
                    }

                }
            }
            form.Ctx.Put("temp", temp);
            // The if governs the whole try/catch, so nothing is reported when no code was removed.
            if (deleted != "")
            try
            {
                // All removed codes travel as one comma-joined string in a single-element array,
                // for example {"B,C"}. A failure here is swallowed and the forward is still
                // success.
                string[] dmCods ={ deleted.Replace("\'", "") };
                string dataset = "JB01";
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] types ={ SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE};

                ObbevikCommon.DoObbevik(dmCods, dataset, null, types, "删除干部管理处室:" + dataset);
            }
            catch (Exception)
            {
                return mapping.FindForward("success");
            }

            return mapping.FindForward("success");

        }
    }
}
