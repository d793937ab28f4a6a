/*
 * Shows one statistic indicator for an organisation. Each parameter is read from the request,
 * falling back to the context when the request value is empty. When computeFlag is "true", a
 * stored procedure first recomputes the indicator's group. The last two characters of the type
 * (df, dz or jc) choose a family, and within it the full type chooses the title and the builder
 * for the info text. The title is then prefixed with spaces and the organisation abbreviation, and
 * suffixed with a statistic date, before both values go to the context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Data.LeadAttention.Department_One;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using SolraDex.Dyzhcx.Data.Organ;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Data.Unit;


namespace SolraDex.Dyzhcx.Web.Department_One.InfoBrowse
{
    class StatisticInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Organ_ID,Statistic_Type, tempNode_ID, Computed,Statistic_Title,Statistic_Date,Statistic_Info = "",OrgDmAbr, strStatistic_Type;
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
            // A request value wins, and the context is consulted only when the request parameter
            // is absent or empty.
            if (Computed == "" || Computed == null) Computed = ((string)form.Ctx.Get("computeFlag"))+"";
            if (Organ_ID== "" || Organ_ID == null) Organ_ID = ((string)form.Ctx.Get("OrganID"))+"";
            if (Statistic_Type == "" || Statistic_Type == null) Statistic_Type = ((string)form.Ctx.Get("StatisticType"))+""; //指标代码
            if (tempNode_ID == "" || tempNode_ID == null) tempNode_ID = ((string)form.Ctx.Get("NodeID")) + "";

            // The literal "undefined" is treated like a missing id and replaced with the fixed
            // all-zero GUID literal.
            if (Organ_ID == "" || Organ_ID == null || Organ_ID== "undefined") Organ_ID = "{00000000-0000-0000-0000-000000000000}";
            if (Statistic_Type == null) Statistic_Type = "1";
            //先统计，再查询
            if (Computed == "true")
            {
                //统计
                switch (Statistic_Type)
                {
                    // Each known type recomputes its own group through
                    // dbo.Dyzhcx2031_ComputeByGroupID. Any other type, including an empty one,
                    // falls to the default, which runs a different procedure,
                    // dbo.Dyzhcx_ComputeByGroupID.
                    case "dzzsz_df":
                        DataSource.ExecProcedure("@GroupID", "87004B8C-5F1A-4055-8E02-7D7E83A996D4", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "wyhzc_df":
                        DataSource.ExecProcedure("@GroupID", "ED110D69-6846-4264-A001-C413FDA97D09", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "ldbz_df":
                        DataSource.ExecProcedure("@GroupID", "480EFBEF-254D-4207-83FB-D9657B191C93", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "kddnmz_df":
                        DataSource.ExecProcedure("@GroupID", "8079A139-D83E-4b20-A0C0-C53FAAB8E3D3", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;


                    case "dzsz_dz":
                        DataSource.ExecProcedure("@GroupID", "FCFE053E-E91B-4330-83C1-C58CC48C6289", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "dzcy_dz":
                        DataSource.ExecProcedure("@GroupID", "B007B401-9C06-4240-B29C-0FA1B6D81E29", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "ldbz_dz":
                        DataSource.ExecProcedure("@GroupID", "E49C6574-D18C-4c32-9504-F80666657CF9", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;



                    case "dzzsz_jc":
                        DataSource.ExecProcedure("@GroupID", "FFE5AF36-CCA1-4af0-879A-52463BDE24A1", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "wyhzc_jc":
                        DataSource.ExecProcedure("@GroupID", "E0010737-8B7E-4ae0-95D7-6909BFD25331", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    case "ldbz_jc":
                        DataSource.ExecProcedure("@GroupID", "D8BABAF4-3EA8-4200-8079-91882279955B", "dbo.Dyzhcx2031_ComputeByGroupID");
                        break;
                    
                    default:
                        DataSource.ExecProcedure("@GroupID", "C6E831C2-19AA-48A3-BE4B-88CF34EE02E6", "dbo.Dyzhcx_ComputeByGroupID");
                        break;
                }
            }




            // The abbreviation is used only in the final title.
            OrgDmAbr = Organ.GetOrgDmAbr1ByID(Organ_ID);
            strStatistic_Type = "";
            if (Statistic_Type !="")
            {
                // Takes the family suffix: "ldbz_dz" gives "dz". A one-character type throws here.
                // An empty type matches no family, so title and info stay "".
                strStatistic_Type=Statistic_Type.Substring(Statistic_Type.Length-2,2);
            }
            // A type that ends in "df" but is not listed, such as "abc_df", falls to the default
            // and shows the party organisation setup statistic.
            if (strStatistic_Type=="df")
            {
                switch(Statistic_Type)
                {
                    case "dzzsz_df":
                        Statistic_Title = "北京市党组织设置";
                        Statistic_Info = dzzsz_df.Statistic_GetdfdzzInfo(Organ_ID, showType);
                        break;
                    case "wyhzc_df":
                        Statistic_Title = "地方委员会管理";
                        Statistic_Info = wyhzc_df.Statistic_GetdfwyhInfo(Organ_ID, showType);
                        break;
                    case "ldbz_df":
                        Statistic_Title = "地方领导班子民主生活会";
                        Statistic_Info = ldbz_df.Statistic_GetdfldbzInfo(Organ_ID, showType);
                        break;
                    case "kddnmz_df":
                        Statistic_Title = "扩大党内民主情况";
                        Statistic_Info = kddnmz_df.Statistic_GetdfkdInfo(Organ_ID, showType);
                        break;
                    default:
                        Statistic_Title = "北京市党组织设置";
                        Statistic_Info = dzzsz_df.Statistic_GetdfdzzInfo(Organ_ID, showType);
                        break;
                }
            }
            if (strStatistic_Type=="dz")
            {
                switch(Statistic_Type)
                {
                    case "dzsz_dz":
                        Statistic_Title = "党组设置";
                        Statistic_Info = dzsz_dz.Statistic_GetdzszInfo(Organ_ID, showType);
                        break;
                    case "dzcy_dz":
                        Statistic_Title = "党组成员";
                        Statistic_Info = dzcy_dz.Statistic_GetdzcyInfo(Organ_ID, showType);
                        break;
                    case "ldbz_dz":
                        Statistic_Title = "党组领导班子民主生活会";
                        Statistic_Info = ldbz_dz.Statistic_GetdzmzshhInfo(Organ_ID, showType);
                        break;
                    default:
                        Statistic_Title = "党组设置";
                        Statistic_Info = dzsz_dz.Statistic_GetdzszInfo(Organ_ID, showType);
                        break;
                }
            }
            if (strStatistic_Type=="jc")
            {
                switch(Statistic_Type)
                {
                    case "dzzsz_jc":
                        Statistic_Title = "基层党组织设置";
                        Statistic_Info = dzzsz_jc.Statistic_GetjcdzzszInfo(Organ_ID, showType);
                        break;
                    case "wyhzc_jc":
                        Statistic_Title = "基层委员会管理";
                        Statistic_Info = wyhzc_jc.Statistic_GetjcwyhglInfo(Organ_ID, showType);
                        break;
                    case "ldbz_jc":
                        Statistic_Title = "基层领导班子民主生活会";
                        Statistic_Info = ldbz_jc.Statistic_GetjcldbzshhInfo(Organ_ID, showType);
                        break;
                    default:
                        Statistic_Title = "基层党组织设置";
                        Statistic_Info = dzzsz_jc.Statistic_GetjcdzzszInfo(Organ_ID, showType);
                        break;
                }
            }

            // The date source is chosen by comparing title text, so changing this title string
            // also changes which date is shown.
            if (Statistic_Title == "地方委员会管理")
            {
                Statistic_Date = DateTime.Now.ToShortDateString();//换届情况由外部数据库获取
            }
            else
            {
                // "2031" is the same code that appears in the recompute procedure name above.
                Statistic_Date = s_LeadAttention_Group.GetStatisticDate("2031", Statistic_Title);
            }
            // The result looks like seven &nbsp; entities, then the abbreviation, a space, the
            // title and the date in full-width parentheses. For example, abbreviation X, title
            // 党组设置 and date D give "…X 党组设置（D）".
            Statistic_Title = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + OrgDmAbr + " " + Statistic_Title + "（" + Statistic_Date + "）";
            form.Ctx.Put("StatisticTitle", Statistic_Title);
            form.Ctx.Put("StatisticInfo", Statistic_Info);

            return mapping.FindForward("success");
        }
    }
}
