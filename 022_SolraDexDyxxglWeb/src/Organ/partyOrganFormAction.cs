/*
 * Actions behind the organisation duty form pages. They fill the form's field headers and its
 * person and duty lists, save or reorder C05 duty records, prepare term-linked positions for an
 * organisation, and report how deep one organisation sits under another. Each reads request
 * parameters, queries through the data classes or DataSource, puts results into form.Ctx under
 * keys the pages read, and forwards to success. Most parameters are optional: an absent value
 * usually just leaves its context key unset.
 */
using System;
using System.Data;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyxxgl.Web.Organ
{
    /// <summary>
    /// partyorganform.aspx的逻辑分析
    /// </summary>
    class partyOrganFormAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Holds the duty table put under persons1. It is assigned only when both orga and zhiwu
        /// are given; otherwise the field keeps its current value, which is null on a new instance.
        /// </summary>
        private System.Data.DataTable persons1;
        /// <summary>
        /// Field ids whose definitions are loaded as header, header1 and header2, one for each of
        /// the page's three tables.
        /// </summary>
        private string[] communications = { "C0511", "C0514", "C0507" };
        private string[] communications1 = { "C0511", "C0507", "C0504", "C0514", "BJXC0503" };
        private string[] communications2 = { "C0511", "C0507", "C0504", "C0514" };
        /// <summary>
        /// 逻辑处理函数
        /// </summary>
        /// <param name="request">HTTP请求</param>
        /// <param name="response">HTTP响应</param>
        /// <param name="form">数据表</param>
        /// <param name="mapping">自定义的mapping</param>
        /// <returns>请求转发器</returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
                                           System.Web.HttpResponse response,
                                           ActionForm form, ActionMapping mapping)
        {
            s_FieldsDefineDao sfd = new s_FieldsDefineDao();
            System.Data.DataTable T1 = sfd.Gets_s_FieldsDefineTableByID(communications);
            form.Ctx.Put("header", T1);
            System.Data.DataTable T2 = sfd.Gets_s_FieldsDefineTableByID(communications1);
            form.Ctx.Put("header1", T2);
            System.Data.DataTable T3 = sfd.Gets_s_FieldsDefineTableByID(communications2);
            form.Ctx.Put("header2", T3);

            /////被选择组织下的成员(供主职领导使用)
            string ids = request.Params["selectedid"] ?? "";
            // An absent selectedid becomes empty text, which Split turns into a single empty id
            // rather than no ids.
            string[] newids = ids.Split(',');
            A01Dao a1d = new A01Dao();
            System.Data.DataTable e = (System.Data.DataTable)a1d.Gets_A01ByIds(newids);
            form.Ctx.Put("persons2", e);
            /////帅选提取领导职位信息
            string orgaid = request.Params["orga"];
            string dutyc1c2 = request.Params["zhiwu"];
            // Both orga and zhiwu must be non-empty. zhiwu is passed through unchanged as the duty
            // filter.
            if ((orgaid ?? "") != "" && (dutyc1c2 ?? "") != "")
            {
                // An orga value that contains any character from U+4E00 to U+9FA5 is treated as an
                // organisation name and resolved to an id first. Any other value is used as the id
                // itself.
                if (System.Text.RegularExpressions.Regex.IsMatch(orgaid, @"[\u4e00-\u9fa5]"))
                {
                    string orgid = new SolraDex.Dyxxgl.Data.Organ().GetIDByOrgName(orgaid);
                    persons1 = new SolraDex.Dyxxgl.Data.C05Dao().GetC05_DutyByOrganID(orgid, dutyc1c2);
                }

                else
                {
                    persons1 = new SolraDex.Dyxxgl.Data.C05Dao().GetC05_DutyByOrganID(orgaid, dutyc1c2);
                }

            }
            form.Ctx.Put("persons1", persons1);
            // A missing organId (null) also passes the test below, since only an empty value is
            // compared. Only an empty value leaves dutyinfo unset.
            string orgaId = request.Params["organId"];
            /////帅选提取领导职位信息
            if (orgaId != "")
            {
                SolraDex.Dyxxgl.Data.C05Dao c5d = new SolraDex.Dyxxgl.Data.C05Dao();
                System.Data.DataTable dt = c5d.GetC05_DutyByOrganID(orgaId);
                form.Ctx.Put("dutyinfo", dt);
            }
            return mapping.FindForward("success");
        }


    }
    /// <summary>
    /// //组织隶属添加干部任免职信息
    /// </summary>
    class partyOrganFormAdd : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 逻辑处理函数
        /// </summary>
        /// <param name="request">HTTP请求</param>
        /// <param name="response">HTTP响应</param>
        /// <param name="form">数据表</param>
        /// <param name="mapping">自定义的mapping</param>
        /// <returns>请求转发器</returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
                                           System.Web.HttpResponse response,
                                           ActionForm form, ActionMapping mapping)
        {
            // urlparms goes whole to C05Dao.SaveEditInformation for table C05. A failure puts its
            // message under errInfo, and both outcomes forward to success.
            if (request["urlparms"] != null)
            {
                try
                {
                    SolraDex.Dyxxgl.Data.C05Dao c5d = new SolraDex.Dyxxgl.Data.C05Dao();
                    c5d.SaveEditInformation(request["urlparms"].ToString(), "C05");
                    return mapping.FindForward("success");
                }
                catch (Exception e)
                {
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("success");
                }

            }
            return mapping.FindForward("success");
        }
    }



    /// <summary>
    /// temporarilyorganform.aspx的逻辑分析
    /// </summary>
    class partyOrganFormConditionAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// //职务任免联动
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
                                           System.Web.HttpResponse response,
                                           ActionForm form, ActionMapping mapping)
        {
            // organId may hold several comma-separated ids. The name lookup uses only the first,
            // while the term lookup and the position query receive the whole value.
            string orgaId = request.Params["organId"] ?? "";
            if (orgaId != "")
            {
                (form.Ctx).Put("orgId", orgaId);
            }
            string[] newids = orgaId.Split(',');
            // The name lookup runs even when organId is empty, using the single empty id that
            // Split returns.
            string organ = SolraDex.Dyxxgl.Data.Organ.GetOrgNameByID(newids[0]);
            // IsOnly and color tell the page whether the request fixed an organisation: false with
            // a white background when none was given, true with grey when one was.
            if ((orgaId ?? "") == "")
            {
                (form.Ctx).Put("organ", organ);

                (form.Ctx).Put("IsOnly", "false");
                (form.Ctx).Put("color", "background-color:#white");

            }
            else
            {
                (form.Ctx).Put("organ", organ);

                (form.Ctx).Put("IsOnly", "true");
                (form.Ctx).Put("color", "background-color:#CCCCCC");
            }
            if (orgaId != "")
            {
                SolraDex.Dyxxgl.Data.Organ d01n = new SolraDex.Dyxxgl.Data.Organ();
                // strjieci carries the D0301 value looked up for the organisation, while jieci
                // below echoes the term the request chose.
                string jieci = d01n.GetD0301ByID(orgaId);
                (form.Ctx).Put("strjieci", jieci);
            }
            string strjieci = request.Params["jieci"] ?? "";
            (form.Ctx).Put("jieci", strjieci);
            string dxrq = request.Params["dxrq"] ?? "";
            (form.Ctx).Put("dxrq", dxrq);
            // Positions load only when both an organisation and a requested term are present.
            if ((orgaId ?? "") != "" && (strjieci ?? "") != "")
            {
                
                System.Data.DataTable dt = SolraDex.Dyxxgl.Data.Organ.GetD03_PositionByOrganID(orgaId, strjieci);
                (form.Ctx).Put("duty", dt);
            }
            return mapping.FindForward("success");
        }
    }
    /// <summary>
    /// 判断该节点下是否有必要层级
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    /// <param name="form"></param>
    /// <param name="mapping"></param>
    /// <returns>true or false </returns>
    public class CheckUpOrganLevAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // organid, nodeid and oldorganname are read with ToString, so the request must carry
            // all three.
            string organid = request["organid"].ToString();
            string nodeid=request["nodeid"].ToString();
            string oldorganname = request["oldorganname"].ToString();
            // The old organisation is found by its dmcpt name. When several organisations share
            // the name, only the first returned row is used.
            DataTable odmcod = DataSource.ExecuteQuery("select dmcod from partymana where dmcpt = '"+oldorganname.Replace("'", "''")+"'");
            DataTable dt = new DataTable();
            if(odmcod.Rows.Count>0)
            {
                dt = DataSource.ExecuteQuery("select dmparentlev from partymana_hiber where dmcod = '"+odmcod.Rows[0].ItemArray[0].ToString().Replace("'", "''")+"' and dmparentcod = '"+organid.Replace("'", "''")+"'");
            }

            // levResult is true when the old organisation is at dmparentlev 2 or less below
            // organid, and false when deeper: 1 or 2 gives true, 3 gives false. With no matching
            // name or hierarchy row, levResult is not set at all.
            if (dt.Rows.Count != 0)
            {
                if (int.Parse(dt.Rows[0].ItemArray[0].ToString()) <= 2)
                {
                    form.Ctx.Put("levResult",true);
                }
                else
                {
                    form.Ctx.Put("levResult", false);
                }
            }
            return mapping.FindForward("success");

        }

    }
    /// <summary>
    /// 排序
    /// </summary>
    public class partyOrganFormUpdateOrder : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // ids comes from the request or the form context as a comma-separated list of A00
            // values in the wanted order.
            string ids = WebCommon.GetContextValue(request, form, "ids");
            if (!string.IsNullOrEmpty(ids))
            {
                string[] aryIds = ids.Split(',');
                // The counter is 1-based, so the id at index i-1 gets BJXC0502 = i. For "x,y,z", x
                // gets 1, y gets 2 and z gets 3. Only C05 rows with C0599 = 1 change, and each id
                // runs as a separate statement.
                for (int i = 1; i <= aryIds.Length; i++)
                {
                    string sql = @"UPDATE dbo.C05 SET BJXC0502 = {0} WHERE A00 = '{1}' AND C0599 = 1";
                    DataSource.ExecuteNonQuery(string.Format(sql, i, aryIds[i-1].Replace("'", "''")));
                }
            }
            return mapping.FindForward("success");
        }
    }


}
