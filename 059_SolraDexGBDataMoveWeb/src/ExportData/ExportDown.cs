/*
 * Builds an export package of cadre data in a fresh folder named after the current tick count and
 * hands its relative path to the view. Id lists and table lists come from the request. When
 * a00Strs is given, they are replaced by those person ids plus the A-group tables registered for
 * system 1011. TSsige set to "true" selects the export call that can report an error text, and
 * that text switches the forward to "err".
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL;
using SolraDex.DataMove.Data;

using NVelocity;


using System.Data.SqlClient;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Web;


using System.IO;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class ExportDown : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            String dirPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataExport\\";
            // The tick count gives each request its own folder, and the same dir value prefixes
            // the path returned to the view.
            string dir = DateTime.Now.Ticks + "";
            dirPath = dirPath + "//" + dir + "//";

            string A01_ids = request["A01_ids"] == null ? "" : request["A01_ids"];
            string B01_ids = request["B01_ids"] == null ? "" : request["B01_ids"];
            string D01_ids = request["D01_ids"] == null ? "" : request["D01_ids"];

            string A_ids = request["A_ids"] == null ? "" : request["A_ids"];
            string B_ids = request["B_ids"] == null ? "" : request["B_ids"];
            string D_ids = request["D_ids"] == null ? "" : request["D_ids"];
            string dwName = "干部库";
            string tsSignal = request["TSsige"] == null ? "" : request["TSsige"];
            string typeclass = request["E_typeclass"] == null ? "" : request["E_typeclass"];
            string gwTable = "";
            string a00Strs = request["a00Strs"] == null ? "" : request["a00Strs"];
            // Quotes are stripped so a00Strs is a bare comma list; input of only whitespace counts
            // as empty.
            a00Strs = a00Strs.Replace("'", "").Trim();
            if (a00Strs != null && a00Strs != "")
            {
                // Collects the non-deletable A-group table codes linked to system 1011 and joins
                // them with commas, e.g. rows A01 and A02 give "A01,A02".
                string dtGw = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod " +
                    " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) ";
                DataTable gwTables = SolraDex.DataMove.Data.DataSource.ExecuteQuery(dtGw);
                gwTable = "";
                for (int i = 0; i < gwTables.Rows.Count; i++)
                {
                    gwTable = gwTable == "" ? gwTables.Rows[i]["tblcod"].ToString() : gwTable + "," + gwTables.Rows[i]["tblcod"].ToString();
                }
                if (typeclass.ToLower() == "allgb" && gwTable != "")
                {
                    gwTable = gwTable + ",A01_Node_History";
                }
                
                // A person-id export overrides every list from the request. Only these people and
                // the looked-up tables are exported, and the unit and D lists are cleared.
                A01_ids = a00Strs;
                B01_ids = "";
                D01_ids = "";
                A_ids = gwTable;
                B_ids = "";
                D_ids = "";

            }

            // The a00Strs == "" test stops A01_Node_History from being appended twice, since the
            // branch above already adds it.
            if (typeclass.ToLower() == "allgb" && A_ids != "" && a00Strs == "")
            {
                A_ids = A_ids + ",A01_Node_History";
            }

            ExportFile f = null;
            string fileName = string.Empty ;
            if (tsSignal.ToLower() == "true")
            {
                f = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", dwName,true,true);
                f.Path = dirPath;
                // exportOrganAgent returns the package name and reports any problem through
                // fileName. Line breaks in that text are turned into <br> for the page.
                form.Ctx.Put("path", dir + "/" + f.exportOrganAgent(true,"1",out fileName));
            }
            else
            {
                f = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", dwName, true);
                f.Path = dirPath;
                form.Ctx.Put("path", dir + "/" + f.exportOrganAgent());
            }

            if (fileName != string.Empty)
            {
                form.Ctx.Put("err", fileName.Replace("\r\n", "<br>"));
                return mapping.FindForward("err");
            }
            else
                return mapping.FindForward("success");

        }
    }
}
