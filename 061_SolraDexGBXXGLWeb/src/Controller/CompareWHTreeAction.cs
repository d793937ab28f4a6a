/*
 * Supplies the child nodes of a two-level document-number tree that the view loads node by node.
 * Execute reads the node type and base type and puts the list from GetSubNode into the context.
 * The root expands to two fixed type nodes, and each type node expands to document numbers read
 * from the matching A02 table.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    internal class CompareWHTreeAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // This GetContextValue overload takes the request before the form.
            string nodetype = WebCommon.GetContextValue(request, form, "nodetype");
            string basetype = WebCommon.GetContextValue(request, form, "basetype");

            IList nodes = GetSubNode(nodetype, basetype);
            form.Ctx.Put("nodes", nodes);

            return mapping.FindForward("success");
        }

        //////////////
        //树函数列表//
        //////////////

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <returns>返回子节点列表</returns>
        public IList GetSubNode(string nodetype, string basetype)
        {
            IList nodes = new ArrayList();
            // A nodetype other than "Root" or "WHType" returns an empty list.
            switch (nodetype)
            {
                case "Root": nodes = (GetRootSub()); break;
                case "WHType": nodes = (GetSubWH(basetype)); break;
            }

            return nodes;
        }
        /// <summary>
        /// 获取根节点下的子节点
        /// </summary>
        /// <returns>文号类型列表</returns>
        private IList GetRootSub()
        {
            // ZS and BZ are the two basetype values that GetSubWH tells apart. These nodes are
            // built with true, while the number nodes below them are built with false.
            CompareWHTree zs = new CompareWHTree("WHType", "ZS", "ZS", "正式库文号", true);
            CompareWHTree bz = new CompareWHTree("WHType", "BZ", "BZ", "标准库文号", true);
            IList nodes = new ArrayList();
            nodes.Add(zs);
            nodes.Add(bz);
            return nodes;
        }

        /// <summary>
        /// 获得包含该文号类型的文号
        /// </summary>
        /// <param name="basetype"></param>
        /// <returns></returns>
        private IList GetSubWH(string basetype)
        {
            // ZS reads A02, joined to a01 and limited by a01.bjxa0110 like '%01%'. Any other
            // basetype reads Bap_compare_A02 with no extra join or filter.
            string atable = basetype == "ZS" ? "A02" : "Bap_compare_A02";
            string atb2 = basetype == "ZS" ? " left join a01 on a02.a00=a01.a00 " : "";
            string condition2 = basetype == "ZS" ? " and a01.bjxa0110 like '%01%'  " : "";
            // Takes a0245 and a0267 values with the fixed prefix whose dates (a0243, a0265) fall
            // within 365 days of today. It strips two characters and trims each value, then finds
            // the opening and closing positions of two bracket families. From these it takes a
            // 4-character year and the code after the year, and rebuilds newwh as
            // prefix-year-code. For example, "京委[2015]12" has bindex 3 and eindex 8, which gives
            // year 2015, code 12 and newwh 京委-2015-12. Rows sort by year, then numeric code,
            // descending; a code containing 、 sorts by its first part.
            string sql = @"select '京委'+(case when whyear<>'' then '-'+whyear else '' end)+(case when whcode<>'' then '-'+whcode else '' end) as newwh,oldwh, (case when whyear='' then 0 else convert(int,whyear) end) as wyear, (case when whcode='' then 0 when charindex('、',whcode,0)>0 then convert(int,substring(whcode,0,charindex('、',whcode,0))) else convert(int,whcode) end) as wcode from 
( 
select wh,oldwh,(case when len(wh)=4 and bindex+bindex2=0 then left(wh,4) when bindex>0 and eindex>=bindex+4 then substring(wh,bindex+1,4) 
 when bindex2>0 and eindex2>=bindex2+4 then substring(wh,bindex2+1,4) else '' end) as whyear,(case when len(wh)=4 and bindex+bindex2=0 then '' when bindex>0 and eindex=bindex+5 and eindex=len(wh) then '' when bindex>0 and eindex=bindex+5 and eindex<len(wh) then substring(wh,eindex+1,len(wh)-eindex) 
 when bindex>0 and eindex>bindex+5 then 
 substring(wh,bindex+5,eindex-bindex-5) when bindex2>0 and eindex2=bindex2+5 and eindex=len(wh) then '' when bindex2>0 and eindex2=bindex2+5 and eindex2<len(wh) then substring(wh,eindex2+1,len(wh)-eindex2) 
 when bindex2>0 and eindex2>bindex2+5 then 
 substring(wh,bindex2+5,eindex2-bindex2-5) else '' end) as whcode 
from ( 
 select wh,oldwh,charindex('[',wh,0)+charindex('【',wh,0) as bindex,charindex('〔',wh,0)+charindex('（',wh,0) as bindex2
 ,charindex(']',wh,0)+charindex('】',wh,0) as eindex,charindex('〕',wh,0)+charindex('）',wh,0) as eindex2
from 
( 
select distinct replace(replace(rtrim(ltrim(a0245)),'号',''),'好','') wh,a0245 as oldwh from " + atable + atb2 + @" where a0245 like '京委%' and datediff(day,a0243,getdate())<=365 " + condition2 + @"
union 
select distinct replace(replace(rtrim(ltrim(a0267)),'号',''),'好','') wh,a0267 as oldwh from " + atable + atb2 + @" where a0267 like '京委%' and datediff(day,a0265,getdate())<=365 " + condition2 + @"
) t
) t1
) t2 order by wyear desc,wcode desc";
            IList nodes = new ArrayList();
            try
            {
                DataTable objdt = DataSource.ExecuteQuery(sql);
                if (objdt.Rows.Count > 0)
                {
                    for (int i = 0; i < objdt.Rows.Count; i++)
                    {
                        DataRow dr = objdt.Rows[i];
                        // Appending "" turns a DBNull field into an empty string.
                        string oldWH = dr["oldwh"] + "";
                        string newWH = dr["newwh"] + "";

                        CompareWHTree wh_node = new CompareWHTree("WH", basetype, oldWH, newWH, false);
                        nodes.Add(wh_node);
                    }
                }
            }
            catch (Exception)
            {
            }
            // If the query throws, the exception is swallowed and an empty list is returned.
            return nodes;
        }
    }
}
