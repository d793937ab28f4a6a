/*
 * Prepares the page for setting join links between the tables of a display template. Execute reads
 * the chosen table codes from the query string and turns each distinct code into an entry naming
 * A01 or B01 as source and the table as target, with descriptions. It puts that list, the
 * template's group and the full stored link table into the form context for the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;
using SolraDex.Commons.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 设置表与表之间的联接关系
    /// </summary>
    public class SetTableLinkInfAction : Action
    {
        /// <summary>
        /// 设置表与表之间的联接关系
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            IList tableList = new ArrayList();
            //联接关系实体
            s_TableLinkInf infBll = new s_TableLinkInf();
            //联接关系数据库操作

            s_TableLinkInfDAO infDal = new s_TableLinkInfDAO();

            DataTable tableLinkDB = new DataTable();

            //表的人员基本信息集的定义
            s_InfsetDefine infset = new s_InfsetDefine();

            //基本信息集的数据库操作
            s_InfsetDefineDAO infsetDAO = new s_InfsetDefineDAO();

            BAP_QUERY_DISPLAY_TEMPLATE display = new BAP_QUERY_DISPLAY_TEMPLATE();
            BAP_QUERY_DISPLAY_TEMPLATEDAO displayDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            // "allTblCod" holds table codes separated by '@'; the part before the first '@' is
            // skipped.
            string allTable = request.QueryString["allTblCod"] ?? "";
            string tbl = "";

            Hashtable table = new Hashtable();
            StringBuilder str = new StringBuilder();


            //定义一个记录集,用来存储客户选择表时选择的源表与目标表的相关信息
            IList arrayList = new ArrayList();

            string gridId = HttpContext.Current.Session["displayTemplateId"] + "";

            // Without a display template id in session, nothing is put in the context and the view
            // is still forwarded to "success".
            if (gridId != "")
            {
                display = displayDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(gridId);

                string groupId = display.GroupId.ToString();

                string[] allTB = allTable.Split('@');

                for (int counter = 1; counter < allTB.Length; counter++)
                {
                    tbl = allTB[counter].ToString();
                    // Duplicate codes are skipped through the hashtable.
                    if (!table.ContainsKey(tbl))
                    {
                        BAP_QUERY_TBLLINKINF_TEMP tempInf = new BAP_QUERY_TBLLINKINF_TEMP();
                        // Codes starting with "A" other than A01 get A01 as source, and codes
                        // starting with "B" other than B01 get B01. A01, B01 and codes with other
                        // first letters add no entry. Example: "@A05@B02@A05@A01" yields A01→A05
                        // and B01→B02, each described from its information-set definition.
                        if ((tbl.Substring(0, 1) == "A") & (tbl != "A01"))
                        {
                            infset = infsetDAO.Gets_InfsetDefine(tbl);
                            tempInf.SrcTblCod = "A01";
                            tempInf.SrcTblDsc = "人员基本信息集";
                            tempInf.DesTblCod = tbl;
                            tempInf.DesTblDsc = infset.TableDsc.ToString();
                            arrayList.Add(tempInf);

                        }
                        if ((tbl.Substring(0, 1) == "B") & (tbl != "B01"))
                        {
                            infset = infsetDAO.Gets_InfsetDefine(tbl);
                            tempInf.SrcTblCod = "B01";
                            tempInf.SrcTblDsc = "单位基本信息集";
                            tempInf.DesTblCod = tbl;
                            tempInf.DesTblDsc = infset.TableDsc.ToString();
                            arrayList.Add(tempInf);
                        }
                        table.Add(tbl, tbl);
                    }
                }

                // The full stored link table is passed, whatever tables were chosen.
                tableLinkDB = infDal.Gets_TableLinkInfTable();

                form.Ctx.Put("groupId", groupId);
                form.Ctx.Put("infsetList", arrayList);
                form.Ctx.Put("tableLinkDB", tableLinkDB);
            }

            return mapping.FindForward("success");
        }
    }
}
