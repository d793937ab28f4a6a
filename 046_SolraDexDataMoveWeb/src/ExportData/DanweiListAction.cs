/*
 * Builds the flattened unit list for the unit list page. Execute regroups the requested organ ids,
 * loads the units under them as level-0 rows, and hands each to Traverse. Traverse walks every
 * unit's descendants depth-first through GetB01sByParentAndNode, filtered by the session's node
 * id. CheckListContain keeps a unit code from being added twice. The result reaches the template
 * as datadanwei.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Controller;
using System.Collections;
using System.Data;
using NVelocity.Context;

namespace SolraDex.DataMove.Web.ExportData
{
    class DanweiListAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Read when the action is constructed, so the session must already hold NODE_ID; if the
        /// key is missing, ToString throws before Execute runs.
        /// </summary>
        string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();  
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = WebCommon.GetContextValue(form, request, "ids");
            string idsThen = WebCommon.GetContextValue(form, request, "idsThen");
            ids = DataMove.Data.D01.ExDoOrganID(ids, idsThen); //根据是否下属组织是否选择 对组织id进行重组
            IList data = new ArrayList();
            // When no organ ids remain, nothing is put in the context, so the template gets no
            // datadanwei value at all.
            if (ids != null && ids != "")
            {
                DataTable dt = DataMove.Data.B01.GetB01sByOrgan(ids);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        DataMove.Data.B01 b01 = new DataMove.Data.B01();
                        b01.Dmcod = dr["b00"].ToString();
                        b01.Dmcpt = dr["B0101"].ToString();
                        b01.ParentID = dr["dmparentcod"].ToString();
                        b01.DmLevCod = dr["DmLevCod"].ToString();
                        b01.DmParentLev = 0;
                        // HasChild stores the number of direct children as a string, such as "3"
                        // or "0", at the cost of one extra query per row.
                        b01.HasChild = DataMove.Data.B01.GetB01sByParentAndNode(dr["b00"].ToString(),nodeid).Rows.Count.ToString();  //数据多相互取值影响性能
                        if(!CheckListContain(data,b01)){
                            data.Add(b01);
                        }
                        // This recursion also runs for a unit that was already listed, so a shared
                        // subtree is walked again; its rows are still filtered by
                        // CheckListContain.
                        Traverse(dr["b00"].ToString(), ref data, 0);
                    }
                }
                form.Ctx.Put("datadanwei", data);
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 遍历单位代码
        /// </summary>
        /// <param name="dmcod">单位代码</param>
        /// <param name="all">List集合</param>
        /// <param name="level">单位层级代码</param>
        private void Traverse(string dmcod,ref IList all,int level){
            DataTable dt = DataMove.Data.B01.GetB01sByParentAndNode(dmcod,nodeid);
            if (dt.Rows.Count > 0)
            {
                // Level rises once per depth, not per row: for A with child B with child C, A gets
                // 0 from Execute, B gets 1 and C gets 2.
                level++;
                foreach (DataRow dr in dt.Rows)
                {
                    DataMove.Data.B01 b01 = new DataMove.Data.B01();
                    b01.Dmcod = dr["b00"].ToString();
                    b01.Dmcpt = dr["B0101"].ToString();
                    b01.ParentID = dr["dmparentcod"].ToString();
                    b01.DmLevCod = dr["DmLevCod"].ToString();
                    b01.HasChild = DataMove.Data.B01.GetB01sByParentAndNode(dr["b00"].ToString(),nodeid).Rows.Count.ToString();  //数据多相互取值影响性能
                    b01.DmParentLev = level;
                    if(!CheckListContain(all,b01)){
                        all.Add(b01);
                    }
                    Traverse(dr["b00"].ToString(), ref all, level);
                }
            }
        }

        /// <summary>
        /// 用于判返回的数据是否存在重复
        /// </summary>
        /// <param name="list"></param>
        /// <param name="b01"></param>
        /// <returns></returns>
        private bool CheckListContain(IList list,B01 b01)
        {
            bool Flag = false;
            foreach(B01 B01Obj in list)
            {
                // Codes are compared upper-cased and trimmed, so "ab01 " matches "AB01". The loop
                // scans the whole list without stopping early.
                if (B01Obj.Dmcod.ToUpper().Trim() == b01.Dmcod.ToUpper().Trim()) {
                    Flag = true;
                }
            }
            return Flag;
        }
    }
}
