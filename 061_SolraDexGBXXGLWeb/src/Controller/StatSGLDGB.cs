/*
 * Prepares the statistics page with the current node's bj074 job-level codes. It selects the bj074
 * codes whose first four characters match values configured for the node. It then packs their
 * captions and codes into a URL-encoded BJ074Names string. That string, the code table, the query
 * parameter list and the request's display settings go into the form context, and the action
 * forwards to "success". BJ074Names is the name under which StatAction reads and URL-decodes its
 * @StrZb09 value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using System.Data; 
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// StatAction 的统计摘要说明。
    /// </summary>
    public class StatSGLDGB : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing statname becomes "" rather than null.
            string statname = (string)request["statname"] == null?"":(string)request["statname"];
            // The value stored as "right" is the person right returned by GetPersonRight, whatever
            // the variable name says.
            string UnitRight = SolraDex.GBXXGL.Web.UserRight.GetPersonRight();
            string loadpara = (string)WebCommon.GetContextValue(form, request, "loadpara");
            string displaytempid = (string)WebCommon.GetContextValue(form, request, "displaytempid");
            string  staturl = (string)WebCommon.GetContextValue(form, request, "staturl");
            string statpara = (string)WebCommon.GetContextValue(form, request, "statpara");  
            string isLoad = (string)WebCommon.GetContextValue(form, request, "isLoad");  
            string stattype = (string)WebCommon.GetContextValue(form, request, "stattype");  
            string rowrule = (string)WebCommon.GetContextValue(form, request, "rowrule");
            string alterrow = (string)WebCommon.GetContextValue(form, request, "alterrow");
            string tjparms = (string)WebCommon.GetContextValue(form, request, "tjparms");
             
            // The inner query collects the node's values for three fixed constant ids. A bj074 row
            // joins when the first four characters of its code equal one of those values.
            string sqlbj074 = "select bj.dmcod,bj.dmcpt from bj074 bj inner JOIN ( "+
                        "SELECT cr.CVALUE  "+
                        "FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON c.ID = cr.NODECONSTANTID "+
                        "WHERE ((c.ID = '{FCFF1119-0F8F-4B19-9150-194D0604EB5C}') OR (c.ID = '{009EF5F6-E644-43EF-9EAB-0554789DB255}') OR (c.ID = '{287302C8-FFA2-4DB9-97AE-8FFE3916F472}')) " +
                        "and cr.nodeid='"+UserRight.GetNodeId()+"' ) AS nodezb09 ON nodezb09.cvalue=left(bj.dmcod,4) "; 
             DataTable dtbj074 = DataSource.ExecuteQuery(sqlbj074); 

             ResourceOption opt = new ResourceOption();
             IList li = opt.GetQueryParaInfo();
             form.Ctx.Put("querypara", li);
             string name = "";
             string bj074Names = "";
             if (dtbj074.Rows.Count > 0)
             {
                 foreach (DataRow item in dtbj074.Rows)
                 {
                     // name builds a quoted, comma-separated code list. For example, codes 0101
                     // and 0102 give "'0101','0102'".
                     name = name == "" ? "'" + Convert.ToString(item["dmcod"]) + "'" : name + ",'" + Convert.ToString(item["dmcod"]) + "'";
                     // Each caption adds "机关事业职级情况:<caption>|;", and after the loop "^" plus the
                     // quoted code list is appended, giving for example
                     // "机关事业职级情况:A|;机关事业职级情况:B|;^'0101','0102'". With no matching rows, bj074Names
                     // stays "".
                     bj074Names = bj074Names + "机关事业职级情况:" + Convert.ToString(item["dmcpt"]) + "|;";
                 }
                 bj074Names = bj074Names + "^" + name;
             }
             form.Ctx.Put("Dmcpts", dtbj074);
             // The value is URL-encoded because it contains quotes, '|', ';' and '^' and is sent
             // back later as a request value.
             form.Ctx.Put("BJ074Names", HttpUtility.UrlEncode(bj074Names));  
             form.Ctx.Put("right", UnitRight); 
             form.Ctx.Put("displaytempid", displaytempid);
             form.Ctx.Put("staturl", staturl);
             form.Ctx.Put("statpara", statpara);
             form.Ctx.Put("isLoad", isLoad); 
             form.Ctx.Put("stattype", stattype);
             form.Ctx.Put("rowrule", rowrule);
             form.Ctx.Put("alterrow", alterrow);
             form.Ctx.Put("tjparms", tjparms);
             form.Ctx.Put("statname", statname);
            return mapping.FindForward("success");
        }
    }
}
