/*
 * Compares the field definitions in an uploaded import package's infoStruct.xml with the
 * definitions stored in s_FieldsDefine for the requested table codes, and passes the differences
 * to the view. Execute reads the XML only when its resolved path stays inside the import folder,
 * and merges the s_FieldsDefine rows for every code in A_ids, B_ids and D_ids. It then runs
 * CheckData (package against database) and CheckDataFromB (database against package). Both checks
 * write into the instance arrays arryOption and arryOptionB and append to the shared strUpdate
 * string, so the arrays must be sized to the row counts before either check runs.
 * ReturnToImportData runs the same pair with the tables swapped and reports through the counters
 * intTagA and intTagB.
 */
using System;
using System.Data;
using System.IO;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;

using SolraDex.DataMove.Web;
using ICSharpCode.SharpZipLib.Zip;
using NVelocity;

namespace SolraDex.DataMove.Web.ImportData
{
    class CheckDataAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            //*********************读取INFOSTRUCTXML文件***********************////
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string de_path = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            // When foldername is missing or empty, nothing is put into the context, but the action
            // still forwards to "success".
            if (foldername != null && foldername != "")
            {
                string base_path = de_path;
                // For example, foldername "pkg1" gives
                // ...\ZipFolder\DataImport\pkg1\infoStruct.xml.
                de_path = de_path + foldername + "\\infoStruct.xml";
                DataSet ds = new DataSet();
                DataTable dtStrut = new DataTable();
                try
                {
                    // If the path resolves outside the import folder, dtStrut stays an empty
                    // table, so CheckData loops zero times and arryOption gets length 0.
                    if (IsUnderFolder(de_path, base_path))
                    {
                        ds.ReadXml(de_path, XmlReadMode.Auto);
                        // Only the first table of the inferred DataSet is used as the package's
                        // field list.
                        dtStrut = ds.Tables[0];
                    }
                }
                catch { throw; }

                string A_ids = WebCommon.GetContextValue(form, request, "A_ids");
                string B_ids = WebCommon.GetContextValue(form, request, "B_ids");
                string D_ids = WebCommon.GetContextValue(form, request, "D_ids");

                // Each list is comma separated; an empty string splits into one empty code, which
                // queries for TblCod = ''.
                string[] arys = A_ids.Split(',');
                string[] arysB = B_ids.Split(',');
                string[] arysD = D_ids.Split(',');

                DataTable dt08A = new DataTable();
                try
                {
                    for (int i = 0; i < arys.Length; i++)
                    {
                        // Single quotes are doubled before the code is embedded, and each query's
                        // rows are accumulated into dt08A.
                        dt08A.Merge(DataSource.ExecuteQuery("select TblCod,FldCod,FldTyp,FieldLength from s_FieldsDefine where TblCod = '" + arys[i].ToString().Replace("'", "''") + "'"));

                    }
                    for (int i = 0; i < arysB.Length; i++)
                    {
                        dt08A.Merge(DataSource.ExecuteQuery("select TblCod,FldCod,FldTyp,FieldLength from s_FieldsDefine where TblCod = '" + arysB[i].ToString().Replace("'", "''") + "'"));
                    }
                    for (int i = 0; i < arysD.Length; i++)
                    {
                        dt08A.Merge(DataSource.ExecuteQuery("select TblCod,FldCod,FldTyp,FieldLength from s_FieldsDefine where TblCod = '" + arysD[i].ToString().Replace("'", "''") + "'"));
                    }
                }
                catch { throw; }
                // The arrays are sized here so that slot i in each one matches row i of the table
                // that CheckData or CheckDataFromB walks.
                arryOption = new string[dtStrut.Rows.Count];
                arryOptionB = new string[dt08A.Rows.Count];
                // CheckData runs first, so its entries come first in strUpdate.
                CheckData(dtStrut, dt08A);
                CheckDataFromB(dt08A, dtStrut);
              

                form.Ctx.Put("arryOption", arryOption);
                form.Ctx.Put("arryOptionB", arryOptionB);
                form.Ctx.Put("strUpdate", strUpdate);
            }
            //*********************读取INFOSTRUCTXML文件***********************////

            return mapping.FindForward("success");
        }
        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments are collapsed before the prefix
        /// test. For example, foldername "..\x" resolves to ...\ZipFolder\x\infoStruct.xml, which
        /// is not under ...\DataImport\, so the method returns false. The trailing separator keeps
        /// a sibling such as "DataImport2" from counting as inside, and the comparison ignores
        /// case.
        /// </summary>
        private static bool IsUnderFolder(string filePath, string baseFolder)
        {
            string root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string[] arryOption = null;
        private string[] arryOptionB = null;
        /// <summary>
        /// Holds "table=field=code" entries joined by commas, built up by both checks.
        /// </summary>
        private string strUpdate = "";
        /// <summary>
        /// intTagA counts rows flagged by CheckData and intTagB counts rows flagged by
        /// CheckDataFromB. They are never reset, so they accumulate across calls on the same
        /// instance.
        /// </summary>
        private int intTagA = 0;
        private int intTagB = 0;

        /// <summary>
        /// The arrays must already be allocated. Any exception from the checks, including one from
        /// an unallocated array or an unparsable FieldLength, is caught with nothing further done.
        /// The method then returns true only when both counters are nonzero.
        /// </summary>
        public bool ReturnToImportData(DataTable dt1, DataTable dt2)
        {
            //开始匹配
            try
            {
                CheckDataFromB(dt1, dt2);
                CheckData(dt2, dt1);
            }
            catch
            {
            }
            if (!(intTagA == 0 || intTagB == 0))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// For each row of dt1, looks for a row of dt2 with the same FldCod and TblCod. A row with
        /// no such partner gets code 4; a row with a partner gets an empty entry.
        /// </summary>
        public void CheckDataFromB(DataTable dt1, DataTable dt2)
        {
             for (int i = 0; i < dt1.Rows.Count; i++)
             {
                 int intIndex = 0;
                 string strFldCodA = dt1.Rows[i]["FldCod"].ToString();
                 string strTblCodA = dt1.Rows[i]["TblCod"].ToString();

                 string strFldTypA = dt1.Rows[i]["FldTyp"].ToString();

                 // FieldLength must parse as an int, otherwise int.Parse throws.
                 int intFieldLengthA = int.Parse(dt1.Rows[i]["FieldLength"].ToString());
                 string strFldCodB = "";
                 string strTblCodB = "";
                 for (int j = 0; j < dt2.Rows.Count; j++)
                 {
                     strFldCodB = dt2.Rows[j]["FldCod"].ToString();
                     strTblCodB = dt2.Rows[j]["TblCod"].ToString();
                     if (strFldCodA == strFldCodB && strTblCodB == strTblCodA)
                     {
                         intIndex = 0;
                         break;
                     }
                     // The flag is set to 4 after every non-matching row and reset only by a
                     // match. If dt2 is empty the loop never runs, intIndex stays 0, and every row
                     // counts as matched.
                     intIndex = 4;
                 }

                 string arryopt;
                 if (intIndex == 4)
                 {
                     // For example, field A0101 of table A01, type varchar, length 20 gives
                     // "A0101,A01,varchar, ,20, ,4". The blank slots stand where CheckData puts
                     // the other side's type and length.
                     arryopt = strFldCodA + "," + strTblCodA + "," + strFldTypA + ", ," + intFieldLengthA + ", ," + intIndex;
                     arryOptionB[i] = arryopt;
                     // Entries from this method carry a trailing space, unlike those from
                     // CheckData.
                     if(strUpdate.Length==0){
                         strUpdate = strUpdate + strTblCodA + "=" + strFldCodA + "=" + intIndex + " ";
                     }else{
                         strUpdate = strUpdate + "," + strTblCodA + "=" + strFldCodA + "=" + intIndex + " ";
                     }
                     
                     intTagB++;
                 }
                 else
                 {
                      arryopt = "";
                      arryOptionB[i] = arryopt;
                 }

             }
        }

        /// <summary>
        /// For each row of dt1, scans dt2 for the same FldCod and TblCod. The result codes are: 0
        /// when type and length agree, 3 when the type differs, 2 when only the length differs, and
        /// 1 when no row has that name and table.
        /// </summary>
        public void CheckData(DataTable dt1, DataTable dt2)
        {
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                string str = "";
                int intIndex = 0;
                string strFldCodA = dt1.Rows[i]["FldCod"].ToString();
                string strTblCodA = dt1.Rows[i]["TblCod"].ToString();
                string strFldTypA = dt1.Rows[i]["FldTyp"].ToString();

                int intFieldLengthA = int.Parse(dt1.Rows[i]["FieldLength"].ToString());
                string strFldCodB="";
                string strTblCodB ="";
                string strFldTypB = "";
                int intFieldLengthB = 0;

                for(int j = 0; j < dt2.Rows.Count; j++)
                {
                    strFldCodB = dt2.Rows[j]["FldCod"].ToString();
                    strTblCodB = dt2.Rows[j]["TblCod"].ToString();

                    strFldTypB = dt2.Rows[j]["FldTyp"].ToString();

                    // Every dt2 row's FieldLength is parsed before the names are compared, so one
                    // bad length in dt2 aborts the whole check.
                    intFieldLengthB = int.Parse(dt2.Rows[j]["FieldLength"].ToString());
                    if (strFldCodB != strFldCodA)
                    {
                      // A name mismatch only marks the row and keeps scanning; the value stays 1
                      // unless a later row matches.
                      intIndex = 1;
                    }
                    else if (strTblCodB != strTblCodA)
                    {
                      intIndex = 1;
                    }
                    else
                    {
                        // The type is checked before the length, so a field that differs in both
                        // gets code 3.
                        if (strFldTypA != strFldTypB)
                        {
                             intIndex = 3;
                             break;
                        }

                        if (intFieldLengthA != intFieldLengthB)
                        {
                             intIndex = 2;
                             break;
                        }
                        else
                        {
                             intIndex = 0; 
                             break;
                        }
                    }
                }

                // With an empty dt2 the inner loop never runs, and the row counts as matched.
                if (intIndex == 0)
                {
                    str = "";
                }
                else
                {
                    // For code 1, strFldTypB and intFieldLengthB hold the last scanned dt2 row.
                    // Example for code 3: "A0101,A01,varchar,int,20,4,3".
                    str = strFldCodA + "," + strTblCodA + "," + strFldTypA + "," + strFldTypB + "," + intFieldLengthA + "," + intFieldLengthB + "," + intIndex;
                    if (strUpdate.Length == 0) {
                        strUpdate = strUpdate + strTblCodA + "=" + strFldCodA + "=" + intIndex;
                    } else {

                        strUpdate = strUpdate + "," +strTblCodA + "=" + strFldCodA + "=" + intIndex;
                    }
                 
                    intTagA++;
                }
                arryOption[i] = str;


            }
        }
    }
}
