/*
 * Generates a Word document for one person from the gz_gzkp data file and returns its name for
 * display. promType must be non-empty, but its value is not otherwise used. The person's current
 * A32 row chooses between the gz_gwygzkp and gz_sygzkp templates. Rendering and file creation
 * reuse showGBGZReportAction's GetDataSource and GetNotExistWordReport.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb;
using System.Web;

namespace SolraDex.Report.Web.GBGZ
{
    class showGZKPAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string A00 = request["id"] ?? "";
            string promType = request["promType"] ?? "";
            if (promType == "")
            { 
                form.Ctx.Put("result", "无人员信息");
                return mapping.FindForward("errPage");

            }
            // Reads BJXA3259 from a row whose a3264 is 1 or null, using the raw ID. If no row is
            // found, the result is an empty string, which selects the gz_sygzkp template.
            string personType = string.Concat(ProjectDataSource.ExecuteScalar("select BJXA3259 from a32 where a00='" + A00.Replace("'", "''") + "' and    isnull( a3264,1)=1 ")); 
            string templatename = "";
            if (personType == "1" || personType == "2")
            {
                templatename = "gz_gwygzkp";
            }
            else
            {
                templatename = "gz_sygzkp";
            }
            VelocityContext vt = new VelocityContext();
            // The mapped ID is used for rendering and generation; only the lookup above used the
            // raw one.
            A00 = ProjectDataSource.synA00(A00);
            vt.Put("id", A00);
            vt.Put("personType", personType);
            showGBGZReportAction sv = new showGBGZReportAction();
            try
            {
                String dataSource = sv.GetDataSource(vt,"gz_gzkp");
                string guid = sv.GetNotExistWordReport(dataSource, A00, templatename);
                form.Ctx.Put("guid", guid);
                form.Ctx.Put("fileName", guid);
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", ex.Message);
                return mapping.FindForward("errPage");
            }
        }

       
    }

  
}
