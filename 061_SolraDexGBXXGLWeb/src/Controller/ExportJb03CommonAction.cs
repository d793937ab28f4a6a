/*
 * Copies selected shared code-table entries from jb03_common into jb03 for the current user's
 * node. Execute reads a comma-separated list of codes, gets the node id from UserRight, and for
 * each code appends one insert-or-update statement to a single SQL batch. The batch runs in one
 * call at the end. Update values come from JB03_CommonDAO, while the insert copies columns from
 * jb03_common inside SQL.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using System;
    using SolraDex.ezWeb;
    using SolraDex.ezWeb.Action;
    using SolraDex.GBXXGL.Data;

    using SolraDex.ezWeb.Controller;
    using System.Text;



    /// <summary>
    /// 根据选择的代码表标识 放入所选的代码
    /// </summary>
    public class ExportJb03CommonAction : SolraDex.ezWeb.Controller.Action
    {
        public ExportJb03CommonAction()
        { }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string pare = string.Empty;
            if ((request["jb03Commons"] ?? "") != "")
            {
                pare = request["jb03Commons"] ?? "";
            }
            // A missing or empty jb03Commons ends the action here and sends a message to the error
            // page.
            if (pare == string.Empty)
            {
                form.Ctx.Put("info", "没有选择代码表！");
                return mapping.FindForward("error");
            }
            string Nodeid = UserRight.GetNodeId();
            // Entries are not trimmed, so "A1, B2" yields the code " B2" with a leading space.
            string[] jb03Arr = pare.Split(','); 
          
            StringBuilder sqlStr = new StringBuilder();

            string sql2 = "if not exists(select * from jb03 where nodeid='{0}' and dmcod='{1}') "
                + " insert into jb03(dmcod,nodeid,dmGrp,dmcpt,DmLevcod,Dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse,iscommon) "
                + " select '{1}' as dmcod,'{0}' as nodeid,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse,'1' as iscommon"
                + " from jb03_common where dmcod='{1}' ";

            // This text is appended right after sql2, so the else binds to its if. Each code
            // becomes one statement: an insert when the node has no row for that code, otherwise
            // an update of the existing row. Both branches mark the row as common.
            string sql1 = " else update jb03 set dmcpt='{2}',dmlevcod='{3}',dmabr1='{4}',dmabr2='{5}',inpabr='{6}',dmhnd='{7}',inpfrq='{8}',iscommon=1 "
                + " where dmcod='{1}' and nodeid='{0}'";
            JB03_Common jb03Instance = new JB03_Common();
            JB03_CommonDAO jb03CommDAO=new JB03_CommonDAO();

         
            for (int j = 0; j < jb03Arr.Length; j++)
            {
                sqlStr.Append(string.Format(sql2,Nodeid,SqlText(jb03Arr[j].ToString())));  
                jb03Instance = jb03CommDAO.GetJB03_Common(jb03Arr[j].ToString());
                sqlStr.Append(string.Format(sql1,Nodeid,SqlText(jb03Arr[j].ToString()), SqlText(jb03Instance.DmCpt), 
                                            SqlText(jb03Instance.DmLevCod), SqlText(jb03Instance.DmAbr1),SqlText(jb03Instance.DmAbr2), SqlText(jb03Instance.InpAbr),
                                            SqlText(jb03Instance.DmHnd), SqlText(jb03Instance.InpFrq)));
            }
                try
                {
                    DataSource.ExecuteNonQuery(sqlStr.ToString());
                   
                }
                catch (Exception er)
                {
                    // A failed batch still forwards to success, with only the error message left
                    // in info for the page.
                    form.Ctx.Put("info", er.Message);
                }
            return mapping.FindForward("success");
        }

        private static string SqlText(object value)
        {
            // Null becomes an empty string, and single quotes are doubled so the value stays
            // inside its SQL quotes.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
