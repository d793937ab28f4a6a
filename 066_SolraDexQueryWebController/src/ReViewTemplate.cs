/*
 * Prepares the query-template selection page for a review. It reads a list of category code
 * values, defaulting to two, and loads the child categories under those codes together with the
 * templates linked to each. It groups them into two lists in the form context: rylist for
 * GuDingChaXun categories and xhlist for all others. In edit mode it also loads the existing
 * review's name and template ids. Any exception stops the remaining work silently, and the page is
 * still forwarded to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.Query.Data;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace SolraDex.Query.Web.Controller
{
    class ReViewTemplate : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            string option = QueryWebCommon.GetContextValue(request, form, "option");
            string codevalue = QueryWebCommon.GetContextValue(request, form, "codevalue");
            // An empty codevalue falls back to the two built-in code values.
            codevalue = codevalue == "" ? "'GuDingChaXun','gbxxgl_YeWuXinXiShenHe'" : codevalue;
            string[] codevaluelist = codevalue.Split(',');
            for (int k = 0; k < codevaluelist.Length; k++)
            {
                // Each item is trimmed, stripped of surrounding single quotes, given doubled inner
                // quotes and quoted again; for example the input "GuDingChaXun, 'x'" becomes
                // 'GuDingChaXun','x'. The quoted form serves both the SQL IN list and the
                // DataTable filters below.
                codevaluelist[k] = "'" + codevaluelist[k].Trim().Trim('\'').Replace("'", "''") + "'";
            }
            codevalue = string.Join(",", codevaluelist);
            //<3>   取出所有与本节点相关的调查表
            string nodeid = GBXXGL.Web.UserRight.GetNodeId();
            string sql = "";
            try
            {
                //常用和定制调查表
                sql = "select distinct c.codename,c.codeid,c.pindex,p.codevalue,(case p.codevalue when 'GuDingChaXun' then 1 else 2 end) as codevalueindex from bap_ct_query_template_type c " +
                                " inner join(select codeid,codevalue from bap_ct_query_template_type where codevalue in (" + codevalue + ") and systemid='1011') p on p.codeid=c.parentid " +
                                " order by codevalueindex,c.pindex";
                // Returns child categories whose parent code value is in the list with system id
                // '1011'. GuDingChaXun children come first (codevalueindex 1), then the rest, each
                // ordered by pindex.
                DataTable dt = (DataSource.ExecuteQuery(sql));


                // subjosb lists the scheme resources of type '0004' attached at the fixed point
                // for the current node; their value1 is matched to template ids below.
                string subjosb = "SELECT nr.PORDER, pss.RESOURCEID, pss.NAME,pss.value1 FROM S_SCHEME_NODE_R AS nr " +
                "INNER JOIN (SELECT s.NAME, ps.RID, ps.POINTID, ps.RESOURCEID,s.value1 FROM S_SCHEME_RESOURCE AS s INNER JOIN " +
                "(SELECT RID, POINTID, RESOURCEID FROM S_SCHEME_POINT_RESOURCE_R WHERE (POINTID = '42b07eea-19b8-441f-8873-dec8ab786544')) AS ps ON ps.RESOURCEID = s.ID AND s.TYPE = '0004') AS pss ON pss.RID = nr.POINT_RESOURCE WHERE     (nr.NODEID = '" + nodeid + "') ";

                 // The first union branch takes templates grouped under GuDingChaXun categories,
                 // limited to those named by subjosb, with isremind fixed at 0. The second takes
                 // templates under gbxxgl_YeWuXinXiShenHe categories with groupid 'a' that have a
                 // s_input_template_xh_r row for the same category. It reads isremind from that
                 // row, defaulting to 0.
                 sql = "select tt.codeid,t.templateid,t.templatename,t.template_desc,t.maintable,t.mainfield ,t.pindex as porder, 0 as isremind " +
                      "from bap_query_template t  " +
                      "inner join( " +
                            "select distinct c.codeid,gr.querytemplateid from bap_ct_query_template_type c " +
                            " inner join(select codeid,codevalue from bap_ct_query_template_type where codevalue='GuDingChaXun' and systemid='1011') p on p.codeid=c.parentid " +
                            "inner join  bap_query_template_group_r gr on gr.groupid=c.codeid " +
                            ") tt on t.templateid=tt.querytemplateid " +
                                 " inner join (" + subjosb + ") tr on tr.value1=t.templateid " +
                      "union " +
                      "select tt2.codeid,t2.templateid,t2.templatename,t2.template_desc,t2.maintable,t2.mainfield ,t2.pindex as porder,isnull(xhr.isremind,0) as isremind " +
                      "from bap_query_template t2  " +
                      "inner join( " +
                            "select distinct c2.codeid,gr2.querytemplateid from bap_ct_query_template_type c2 " +
                            " inner join(select codeid,codevalue from bap_ct_query_template_type where codevalue='gbxxgl_YeWuXinXiShenHe' and systemid='1011') p2 on p2.codeid=c2.parentid " +
                            "inner join  bap_query_template_group_r gr2 on gr2.groupid=c2.codeid " +
                            ") tt2 on t2.templateid=tt2.querytemplateid  and t2.groupid='a' " +
                                 "  inner join s_input_template_xh_r xhr on xhr.codeid=tt2.codeid and xhr.xhtemplateid=tt2.querytemplateid " +
                     "order by codeid,porder ";

                DataTable subdt = (DataSource.ExecuteQuery(sql));
                
                // rylist and xhlist reach the context only when at least one category row exists.
                if (dt.Rows.Count > 0)
                {
                    IList rylist = new ArrayList();
                    IList xhlist = new ArrayList();
                    for (int j = 0; j < codevaluelist.Length; j++)
                    {
                        // Categories are handled in the order of the code value list, and each
                        // quoted item is used directly as the filter literal, e.g.
                        // codevalue='GuDingChaXun'.
                        DataRow[] drrows = dt.Select("codevalue=" + codevaluelist[j], " pindex asc");
                        // The comparison includes the quotes added above; every item other than
                        // 'GuDingChaXun' goes to xhlist.
                        IList type = codevaluelist[j] == "'GuDingChaXun'" ? rylist : xhlist;
                        if (drrows.Length > 0)
                        {
                            for (int i = 0; i < drrows.Length; i++)
                            {
                                string codeid = drrows[i]["codeid"] + "";
                                string codename = drrows[i]["codename"] + "";
                                // Each category becomes a two-element list: the category object,
                                // then a list of its templates in porder order. A category without
                                // templates leaves list2 empty and is skipped.
                                IList list2 = new ArrayList();
                                DataRow[] drsub = subdt.Select("codeid='" + codeid + "'", " porder asc ");
                                if (drsub.Length > 0)
                                {
                                    BAP_CT_QUERY_TEMPLATE_TYPE type1 = new BAP_CT_QUERY_TEMPLATE_TYPE();
                                    // new Guid and int.Parse throw on malformed column text, which
                                    // ends all remaining work through the catch below.
                                    type1.CodeID = new Guid(codeid);
                                    type1.CodeName = codename;
                                    list2.Add(type1);
                                    IList list3 = new ArrayList();
                                    for (int j1 = 0; j1 < drsub.Length; j1++)
                                    {
                                        BAP_QUERY_TEMPLATE type2 = new BAP_QUERY_TEMPLATE();
                                        string isremind = drsub[j1]["isremind"] + "";
                                        type2.TemplateID = new Guid(drsub[j1]["templateid"] + "");
                                        type2.TemplateName = drsub[j1]["templatename"] + "";
                                        type2.MainTable = drsub[j1]["maintable"] + "";
                                        type2.MainField = drsub[j1]["mainfield"] + "";
                                        type2.Template_Desc = drsub[j1]["template_desc"] + "";
                                        type2.IsRemind = int.Parse(isremind);
                                        list3.Add(type2);
                                    }
                                    list2.Add(list3);
                                }
                                if (list2.Count > 0)
                                {
                                    type.Add(list2);
                                }
                            }
                        }
                    }
                    form.Ctx.Put("rylist", rylist);
                    form.Ctx.Put("xhlist", xhlist);
                }

                // Editing needs option "edit" and a non-empty reviewid. The first row from
                // GetListNoPage is read as a DataRow, and nothing is put when it returns no rows.
                if (option == "edit" && reviewid != "")
                {
                    S_Review_Action ra = new S_Review_Action();
                    int index = 0;
                    string ReviewName = "", TemplateId = "", xhtemplateid="";
                    IList list = ra.GetListNoPage(reviewid);
                    if (list.Count > 0)
                    {
                        DataRow dr = (DataRow)list[0];
                        ReviewName = dr["Name"] + "";
                        TemplateId = dr["TemplateId"] + "";
                        xhtemplateid = dr["xhtemplateid"] + "";
                        form.Ctx.Put("reviewid", reviewid);
                        form.Ctx.Put("reviewname", ReviewName);
                        form.Ctx.Put("templateid", TemplateId);
                        form.Ctx.Put("xhtemplateid", xhtemplateid);
                        form.Ctx.Put("option", "edit");
                    }

                }


            }
            catch (Exception)
            {

            }

            // Reached whether or not an exception occurred, so the page may render with only part
            // of its context.
            return mapping.FindForward("success");
        }
    }
}
