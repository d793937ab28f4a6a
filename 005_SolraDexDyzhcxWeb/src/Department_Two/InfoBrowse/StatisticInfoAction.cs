/*
 * Department Two version of the statistic display: the same parameter fallbacks, optional
 * recompute and title format as Department One. Here a single switch on the full type picks both
 * the title and the builder. All recomputes call dbo.Dyzhcx2032_ComputeByGroupID, and the date
 * always comes from group code "2032".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Data.LeadAttention.Department_Two;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using SolraDex.Dyzhcx.Data.Organ;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Data.Unit;


namespace SolraDex.Dyzhcx.Web.Department_Two.InfoBrowse
{
    class StatisticInfoAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Organ_ID,Statistic_Type, tempNode_ID, Computed,Statistic_Title,Statistic_Date,Statistic_Info = "",OrgDmAbr;
            OrgDmAbr = "";
            Statistic_Title = "";
            Statistic_Date = "";
            Statistic_Info = "";

            string showType = request["showType"];
            
            //获取系统参数
            Organ_ID    = request["OrganID"]+"";
            Statistic_Type = request["StatisticType"]+""; //指标代码
            tempNode_ID  = request["NodeID"]+ "";
            Computed    = request["computeFlag"] + "";
            if (Computed == "" || Computed == null) Computed = ((string)form.Ctx.Get("computeFlag"))+"";
            if (Organ_ID== "" || Organ_ID == null) Organ_ID = ((string)form.Ctx.Get("OrganID"))+"";
            if (Statistic_Type == "" || Statistic_Type == null) Statistic_Type = ((string)form.Ctx.Get("StatisticType"))+""; //指标代码
            if (tempNode_ID == "" || tempNode_ID == null) tempNode_ID = ((string)form.Ctx.Get("NodeID")) + "";

            // The literal "undefined" is treated like a missing id.
            if (Organ_ID == "" || Organ_ID == null || Organ_ID== "undefined") Organ_ID = "{00000000-0000-0000-0000-000000000000}";
            if (Statistic_Type == null) Statistic_Type = "1";
            //先统计，再查询
            if (Computed == "true")
            {
                //统计
                switch (Statistic_Type)
                {
                    // Recompute runs before the query below, so the info text reflects the freshly
                    // computed group.
                    case "fgqy":
                        DataSource.ExecProcedure("@GroupID", "C92CF5F0-25FF-4888-A106-43B47B14010A", "dbo.Dyzhcx2032_ComputeByGroupID");
                        break;
                    case "gmys":
                        DataSource.ExecProcedure("@GroupID", "A14B2D8C-7AA6-4585-B2B4-4CD6B23C06A9", "dbo.Dyzhcx2032_ComputeByGroupID");
                        break;
                    
                    case "xshzz":
                        DataSource.ExecProcedure("@GroupID", "BCA7C990-170A-4b5f-9950-3AC7621655B8", "dbo.Dyzhcx2032_ComputeByGroupID");
                        break;
                    case "jdsq":
                        DataSource.ExecProcedure("@GroupID", "FD193ACE-948D-419f-8F2C-5C65D40C9FB5", "dbo.Dyzhcx2032_ComputeByGroupID");
                        break;
                    
                    // An unknown type recomputes the same group as "fgqy".
                    default:
                        DataSource.ExecProcedure("@GroupID", "C92CF5F0-25FF-4888-A106-43B47B14010A", "dbo.Dyzhcx2032_ComputeByGroupID");
                        break;
                }
            }


            //统计信息
            OrgDmAbr = Organ.GetOrgDmAbr1ByID(Organ_ID);
            // An unknown or empty type shows the fgqy statistic, matching the recompute default
            // above.
            switch (Statistic_Type)
            {
                case "fgqy":
                    Statistic_Title = "非公企业党建情况";
                    Statistic_Info = fgqyDjQk.Statistic_GetfgqyDjQkInfo(Organ_ID, showType);
                    break;
                case "gmys":
                    Statistic_Title = "规模以上非公企业党建";
                    Statistic_Info = gmysFgQyDj.Statistic_GetgmysFgQyDjInfo(Organ_ID, showType);
                    break;
                case "xshzz":
                    Statistic_Title = "新社会组织党建情况";
                    Statistic_Info = xshZzDjQk.Statistic_GetxshZzDjQkInfo(Organ_ID, showType);
                    break;
                case "jdsq":
                    Statistic_Title = "街道（社区）党建";
                    Statistic_Info = jdSqDj.Statistic_GetjdSqDjInfo(Organ_ID, showType);
                    break;
                
                default:
                    Statistic_Title = "非公企业党建情况";
                    Statistic_Info = fgqyDjQk.Statistic_GetfgqyDjQkInfo(Organ_ID, showType);
                    break;
            }


            // The date is looked up by department code and title text together.
            Statistic_Date = s_LeadAttention_Group.GetStatisticDate("2032", Statistic_Title);
            Statistic_Title = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + OrgDmAbr + " " + Statistic_Title + "（" + Statistic_Date + "）";
            form.Ctx.Put("StatisticTitle", Statistic_Title);
            form.Ctx.Put("StatisticInfo", Statistic_Info);

            return mapping.FindForward("success");
        }
    }
}
