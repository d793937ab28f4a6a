/*
 * Prepares the GB import navigation page from the package folder named in the session. It checks
 * that B01_Agent.xml holds rows and flags btperson when it does not. It then reads the A01 and B01
 * info lists from the package and keeps only the table codes enabled for the session's system.
 * Both code lists and the HTML-encoded folder name go to the template, and any read or query
 * failure puts its message into err and ends at the success forward.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class ImportGBDataNavigationAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
           
            DataSet ds = new DataSet();
            DataTable dt1 = new DataTable();

            DataSet ds2 = new DataSet();
            DataTable dt2 = new DataTable();
            string folderName = Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            DataSet dsBtperson = new DataSet();
            DataTable dtBtperson = new DataTable();
            // glcs and glcsDmcpt default to empty strings and are passed straight back to the
            // template.
            string str1 = request["glcs"] != null ? request["glcs"] : "";
            string str2 = request["glcsDmcpt"] != null ? request["glcsDmcpt"] : "";
            form.Ctx.Put("glcs", str1);
            form.Ctx.Put("glcsDmcpt", str2);
            string btpersonxml = "B01_Agent.xml";
            string path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            if (folderName != null && folderName != "")
            {
                // Only this read turns forward slashes in the folder name into backslashes; the
                // A01 and B01 info reads below use the folder name as stored.
                path = path + (HttpContext.Current.Session["FilePathname"].ToString()).Replace("/","\\")+ "\\" + btpersonxml;

                try
                {

                    dsBtperson.ReadXml(path, System.Data.XmlReadMode.Auto);
                }
                catch (Exception ee)
                {
                    form.Ctx.Put("err",ee.Message.ToString());
                    return mapping.FindForward("success");
                }
            }
            // With no folder in the session, or a file that yields no table, the empty table is
            // used instead, so btperson is set whenever there are no agent rows.
            dtBtperson = dsBtperson.Tables.Count > 0 ? dsBtperson.Tables[0] : dtBtperson;
            if (!(dtBtperson.Rows.Count != 0))
            {
                string btperson = "btperson";
                form.Ctx.Put("btperson", btperson);

            }


           path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
           try
           {
               if (folderName != null && folderName != "")
               {
                   path = path + folderName + "\\";

                   // A missing info file is skipped, leaving its DataSet with no tables, and that
                   // later yields an empty code list rather than an error.
                   if (System.IO.File.Exists(path + "A01Info_Agent.xml"))
                       ds.ReadXml(path + "A01Info_Agent.xml", System.Data.XmlReadMode.Auto);

                   if (System.IO.File.Exists(path + "B01Info_Agent.xml"))
                       ds2.ReadXml(path + "B01Info_Agent.xml", System.Data.XmlReadMode.Auto);
               }
               else
               {
                   // A missing folder is reported through the catch below, which appends the same
                   // text again to the message.
                   throw new Exception("没有找到压缩包");
               }
           }
           catch(System.Exception ee)
           {
               form.Ctx.Put("err", ee.Message.ToString()+"没有找到压缩包");
               return mapping.FindForward("success");
           }
                       
           string sqlA01 = "";
           string sqlB01 = "";

           try
           {
               // Both queries need SYSTEM_ID in the session. They list the A or B group tables
               // with iscandel 0 that have at least one field assigned to that system.
               sqlA01 += "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'A' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString().Replace("'", "''") + "'))  order by grpcod";
               dt1 = DataSource.ExecuteQuery((sqlA01));
               sqlB01 += "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'B' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString().Replace("'", "''") + "'))  order by grpcod";
               dt2 = DataSource.ExecuteQuery((sqlB01));

           }
           catch(System.Exception ee)
           {
               form.Ctx.Put("err",ee.Message.ToString());
               return mapping.FindForward("success");
           }
           string strTblCod = "";
           if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dt1.Rows.Count > 0)
           {
               int numberA = 0;
               // Intersects the package's TblCod list with the enabled tables, keeping package
               // order and joining matches with commas. Example: package A01,A02,A05 against
               // enabled A01,A05 gives A01,A05; a code listed twice in either list appears once
               // for each matching pair.
               for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
               {
                   for (int j = 0; j < dt1.Rows.Count; j++)
                   {
                       string strCodA = ds.Tables[0].Rows[i]["TblCod"].ToString();
                       string strCodAImportList = dt1.Rows[j]["TblCod"].ToString();
                       if (strCodA == strCodAImportList)
                       {
                           numberA = numberA + 1;
                           if (numberA == 1)
                               strTblCod += strCodA;
                           else
                               strTblCod += "," + strCodA;

                       }
                   }
               }

           }
           string strTblCodB = "";
           if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0 && dt2.Rows.Count > 0)
           {
               // Same intersection for the B group, using the B01 info list.
               int numberB = 0;
               for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
               {
                   for (int j = 0; j < dt2.Rows.Count; j++)
                   {
                       string strCodB = ds2.Tables[0].Rows[i]["TblCod"].ToString();
                       string strCodBImportList = dt2.Rows[j]["TblCod"].ToString();
                       if (strCodB == strCodBImportList)
                       {
                           numberB = numberB + 1;
                           if (numberB == 1)
                               strTblCodB += strCodB;
                           else
                               strTblCodB += "," + strCodB;

                       }
                   }
               }

           }
           form.Ctx.Put("strTblCodb", strTblCodB);
           form.Ctx.Put("strTblCod", strTblCod);
           // The folder name is HTML-encoded before it reaches the template; an empty session
           // value becomes an empty string.
           form.Ctx.Put("foldername",HttpUtility.HtmlEncode(folderName));

           return mapping.FindForward("success");

        }
    }
}
