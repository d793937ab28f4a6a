/*
 * Serves the node-period add page. On display, it reads NODE_ID and SYSTEM_ID from the session,
 * loads every row of JB_SystemID into a list of SystemIDclass items and puts all of these in
 * form.Ctx before forwarding to "first". On submit, it saves the parsed Stat_RptNodePeriods object
 * and forwards to "success".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Collections;

namespace SolraDex.Stat.Web.Controller
{
    /// <summary>
    /// Plain holder for one JB_SystemID row, with a numeric id and a display name, so the view can
    /// iterate the system list.
    /// </summary>
    public class SystemIDclass
    {
        private int systemID;
        private string systemName;

        public int SystemID
        {
            get { return systemID; }
            set { systemID = value; }
        }
        public string SystemName
        {
            get { return systemName; }
            set { systemName = value; }
        }


    }
    public class AddStat_RptNodePeriodsAction :  SolraDex.ezWeb.Controller.Action
	{        
		public AddStat_RptNodePeriodsAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Concatenating with "" makes an absent session value an empty string instead of null.
            string nodeID = HttpContext.Current.Session["NODE_ID"] + "";
            string systemID = HttpContext.Current.Session["SYSTEM_ID"] + "";
			Stat_RptNodePeriodsForm theForm = form as Stat_RptNodePeriodsForm;
            Stat_RptNodePeriods sRNP = theForm.Data;
            
            Stat_RptNodePeriodsDAO dao = new Stat_RptNodePeriodsDAO();


            form.Ctx.Put("object", sRNP);
            form.Ctx.Put("action", "actionAdd");
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("dao", dao);


            theForm.ParseRequest(request);
            if (request["actionAdd"] == null)
            {
                form.Ctx.Put("NodeId", nodeID);
                // Only the display path parses SYSTEM_ID, so an empty or non-numeric session value
                // throws here but does not affect a submit.
                form.Ctx.Put("SystemID", int.Parse(systemID));
                #region 查询联合系统需要的数据
                string strSql = "select SystemID,SystemName from JB_SystemID";
                // Rows are read by position: column 0 must parse as an int and column 1 is the
                // name, matching the select order SystemID, SystemName.
                DataTable dt = DataSource.ExecuteQuery(strSql);
                ArrayList sysIDList = new ArrayList();
                foreach (DataRow dr in dt.Rows)
                {
                    SystemIDclass systemClass = new SystemIDclass();
                    systemClass.SystemID = int.Parse(dr[0].ToString());
                    systemClass.SystemName = dr[1].ToString();
                    sysIDList.Add(systemClass);
                }
                form.Ctx.Put("SystemIDList", sysIDList);
                #endregion
                return mapping.FindForward("first");
            }
            else
            {
                dao.Save(sRNP);
                return mapping.FindForward("success");
            }
        }
    }
}
