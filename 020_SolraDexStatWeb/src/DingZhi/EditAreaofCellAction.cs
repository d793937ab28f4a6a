/*
 * Prepares the area dialog. It copies the selected block's corners, sheet, title cell and template
 * id from the request into the view context, derives the block's row and column counts, and loads
 * the special area types for the dialog's list.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using System.Data;
using System.Collections;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 区域对话框

    /// </summary>
    class EditAreaofCellAction : Action
    {
        public EditAreaofCellAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each missing parameter becomes an empty string, so the view always receives the key.
            string tid = "";
            if (request["tid"] != null)
                tid = request[ "tid" ];
            form.Ctx.Put("tid",tid);

            string startCol;
            if (request["startCol"] != null)
                startCol = request[ "startCol" ];
            else
                startCol = "";
            form.Ctx.Put("startCol",startCol);
            string startRow;
            if (request["startRow"] != null)
                startRow = request[ "startRow" ];
            else
                startRow = "";
            form.Ctx.Put("startRow",startRow);
            string endCol ;
            if (request["endCol"] != null)
                endCol = request[ "endCol" ];
            else
                endCol = "";
            form.Ctx.Put("endCol",endCol);
            string endRow;
            if (request["endRow"] != null)
                endRow = request[ "endRow" ];
            else
                endRow = "";
            form.Ctx.Put("endRow",endRow);
            string sheet ;
            if (request["sheet"] != null)
                sheet = request[ "sheet" ];
            else
                sheet = "";
            form.Ctx.Put("sheet",sheet);
            string titleCol;
            if (request["TitleCol"] != null)
                titleCol = request[ "TitleCol" ];
            else
                titleCol = "";
            form.Ctx.Put("TitleCol",titleCol);
            string titleRow;
            if (request["TitleRow"] != null)
                titleRow = request[ "TitleRow" ];
            else
                titleRow = "";
            form.Ctx.Put("TitleRow",titleRow);
            
            // The count is inclusive and does not depend on order: startRow 2 and endRow 5, or the
            // reverse, give 4. These keys have the same names as the Rnum and Cnum fields
            // CreateAreaAction reads. Empty corner values throw FormatException here.
            form.Ctx.Put("Rnum", Math.Abs(int.Parse(endRow) - int.Parse(startRow)) + 1);
            form.Ctx.Put("Cnum", Math.Abs(int.Parse(endCol) - int.Parse(startCol)) + 1);

            // Types are listed in orderId order, and the first column of each row must parse as an
            // integer.
            string sqlstr = "select TypeId,TypeDesc from Stat_RptSpecialAreaType order by orderId";
            DataTable shuzuO = DataSource.ExecuteQuery(sqlstr);
            ArrayList lists = new ArrayList();
            foreach (DataRow dr in shuzuO.Rows)
            {
                SpecilType st = new SpecilType();
                st.TypeId = int.Parse(dr[0].ToString());
                st.TypeDesc = dr[1].ToString();
                lists.Add(st);
            }
            form.Ctx.Put("SpecialAreaType", lists);

            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// Plain holder for one Stat_RptSpecialAreaType row, which the view reads from the
    /// SpecialAreaType list.
    /// </summary>
    public class SpecilType
    {
        private int typeId;

        public int TypeId
        {
            get { return typeId; }
            set { typeId = value; }
        }
        private string typeDesc;

        public string TypeDesc
        {
            get { return typeDesc; }
            set { typeDesc = value; }
        }
    }
}
