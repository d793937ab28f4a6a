/*
 * Finds people in the default data source by name fragment, unit code, or both, and orders them by
 * a01_order. The rows go to "persondt" with sex, a shortened job text and other display columns. A
 * checkbox value of "0" adds further a02.a0255 and bjxa0109 filters.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using NVelocity.Context;
    using System;
    using System.Data;

    internal class QueryGBData : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personInfo = (request["personinfo"] != null) ? request["personinfo"] : "";
            string unitInfo = (request["unitinfo"] != null) ? request["unitinfo"] : "";
            string inServiceCheck = (request["checkbox_bjxA0109"] != null) ? request["checkbox_bjxA0109"] : "";
            personInfo = personInfo.Replace("'", "''");
            unitInfo = unitInfo.Replace("'", "''");
            // condition carries no leading "and", so it follows WHERE directly. It stays empty
            // when both inputs are empty.
            string condition = "";
            if (personInfo != "")
            {
                condition = " (a0101 like '%" + personInfo + "%' or a0102 like '%" + personInfo + "%') ";
            }
            // The branches overwrite each other. When both values are present, the combined text
            // below replaces this unit-only condition.
            if (unitInfo != "")
            {
                condition = "  a02_function.a0201B = '" + unitInfo + "'  ";
            }
            if ((personInfo != "") && (unitInfo != ""))
            {
                condition = "  (a0101 like '%" + personInfo + "%' or a0102 like '%" + personInfo + "%') and  a02_function.a0201B = '" + unitInfo + "' ";
            }
            // This clause begins with "and", so it assumes condition already holds a name or unit
            // test in front of it.
            if ("0" == inServiceCheck)
            {
                condition = condition + " and a02.a0255<>'0' and a01.bjxa0109=1 ";
            }
            // Job text longer than 25 characters is cut to its first 25 characters plus "..."; a
            // 30-character text shows 25 characters and three dots. Joining a02 and a02_function
            // can repeat a person, and DISTINCT folds identical rows back together.
            string cmdText = " select distinct a01.a00 as a00, a01_function.a01_order as a01_order,a01.a0101 as name , a01_a0104_gb22611.dmcpt as sex, case when len(a01_function.A02_A0215_All_MingCe)>25 then left(a01_function.A02_A0215_All_MingCe,25)+'...'else a01_function.A02_A0215_All_MingCe end as zwname, dbo.datefmt1(a01.a0107) as a0107 ,  dbo.a01_a0111b_bjxa0111c_qx(a01.a00)  as bjxa0111c ,a01_function.bjja08_bjja0812_bjja0830 as bjja0830 ,zb02.Dmcpt as workpalce  from a01   left outer join gb22611 a01_a0104_gb22611 on a01.a0104 = a01_a0104_gb22611.dmcod   left join a01_function on a01.a00=a01_function.a00  INNER JOIN a02_function on a02_function.a00=a01.a00 inner  join a02 on a02.a00=a01.a00  left outer join zb02 on zb02.Dmcod=a01.bjxa0118  where  " + condition + " order by a01_order ";
            form.Ctx.Put("persondt", DataSource.ExecuteQuery(cmdText));
            return mapping.FindForward("success");
        }
    }
}
