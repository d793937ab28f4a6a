/*
 * Prepares the Excel template for a page. It looks up the template name for templateID, writes the
 * stored file bytes to modules\report\doc\<name>.xls, and then copies a fixed Book1.xls workbook
 * into the same folder. Only the name Book1 and PersonList are passed on to the view.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using NVelocity;

using System.Drawing.Imaging;
using System.Data;

namespace SolraDex.Report.Web
{
    /// <summary>
    /// 根据模板编号取出模板文件，并准备Excel工作簿
    /// </summary>
    class DefaultAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {   
            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // templateID and PersonList must be present, or ToString throws.
            String templateid = request["templateID"].ToString();
            String PersonList = request["PersonList"].ToString();
            System.Data.SqlClient.SqlDataAdapter myEncoders =
                new System.Data.SqlClient.SqlDataAdapter("select McName from s_Output_McTemplates where McId =@templateid", conn);
            myEncoders.SelectCommand.Parameters.AddWithValue("@templateid", templateid);
            System.Data.DataSet myDataset = new System.Data.DataSet();
            myEncoders.Fill(myDataset, "McName");
            System.Data.DataTable myTable = myDataset.Tables["McName"];
            // A templateID with no row throws here, before any file is touched.
            String templatename = myTable.Rows[0][0].ToString();
            String fileName = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" + templatename + ".xls";
            System.Data.SqlClient.SqlDataAdapter myEncoders1 =
                new System.Data.SqlClient.SqlDataAdapter("select FileData from s_System_Files where FileName  like  @fileName", conn);
            // The LIKE pattern matches stored names that start with the template name followed by
            // "$"; only the first match is used, and any % or _ in the name acts as a wildcard.
            myEncoders1.SelectCommand.Parameters.AddWithValue("@fileName", templatename + "$%");
            System.Data.DataSet myDataset1 = new System.Data.DataSet();
            myEncoders1.Fill(myDataset1, "FileData");
            System.Data.DataTable myTable1 = myDataset1.Tables["FileData"];
            // The cast requires a non-null binary value, and a missing file row throws at Rows[0].
            byte[] by = (byte[])myTable1.Rows[0][0];
            // An empty stored file leaves any existing copy in place; otherwise the old file is
            // deleted and rewritten.
            if (by.Length > 0)
            {
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
                System.IO.FileStream FileWStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
                FileWStream.Write(by, 0, by.Length);
                FileWStream.Close();
            }
            // From here on templatename is the fixed workbook Book1, which is copied fresh from
            // modules\report on every request; Copy needs the target to be absent, hence the
            // delete.
            templatename = "Book1";
            fileName = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" + templatename + ".xls";
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);
            String sourcefile = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\" + templatename + ".xls";
            System.IO.File.Copy(sourcefile, fileName);
            // The view receives Book1 as templateName, not the name read from the database.
            form.Ctx.Put("templateName", templatename);
            form.Ctx.Put("PersonList", PersonList);
            return mapping.FindForward("success");
        }
    }
}
