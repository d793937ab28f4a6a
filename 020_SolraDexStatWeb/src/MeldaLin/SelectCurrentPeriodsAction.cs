/*
 * Lets the session's node choose the period it works on. With no Pid in the request it lists the
 * node's available periods through the DAO and forwards to "success". With a Pid it replaces the
 * node's row in Stat_RptNodeState so that this period becomes current, then forwards to "second".
 */
using System;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	///	时期选择
	/// </summary>
	class SelectCurrentPeriodsAction : SolraDex.ezWeb.Controller.Action
	{
        public SelectCurrentPeriodsAction()
        { 
        
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
          //根据nodeid,systemid查所有填报的Periods

            string NodeId = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
            string SystemID = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);

            #region  加载时期
            // The request decides the mode: an absent Pid shows the list, and a present Pid, even
            // an empty one, saves a choice.
            if (request["Pid"]==null)
            {                                                                                                                      
                Stat_RptNodePeriodsDAO dao = new Stat_RptNodePeriodsDAO();

                IList ls = null;

                ls= dao.GetPage(NodeId, SystemID); 

                form.Ctx.Put("objects", ls);
                form.Ctx.Put("dao", dao);
            }
            #endregion
            else  //选择时期
            {  
               
                string currentPeriod = request["Pid"].Replace("'", "''");

                // Deleting first leaves at most one current-period row per node and system after
                // the insert. SystemID is written without quotes, so it must be numeric.
                string sql = "delete from Stat_RptNodeState where NodeId='" + NodeId + "' and SystemID=" + SystemID;
                DataSource.ExecuteNonQuery(sql);

                // The insert lists no columns, so the values must follow the table's column order:
                // system, node, then period.
                sql = "insert into Stat_RptNodeState values(" + SystemID + ",'" + NodeId + "','" + currentPeriod + "')";
                DataSource.ExecuteNonQuery(sql);

                return mapping.FindForward("second");

            }

            return mapping.FindForward("success");
        }
    }
}
