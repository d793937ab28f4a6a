/*
 * Lists which information tables of an imported package can be shown for a function group.
 * Depending on grpcod (A, B or D), it reads the matching Info_Agent XML from the upload folder. It
 * then queries the table codes configured for that group and for the session's system, and keeps
 * those that also appear in the XML. The result is an array of "TblCod,TableDsc" strings in query
 * order, passed to the view together with the group and the ids.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;
using SolraDex.DataMove.Data;
using NVelocity;
namespace SolraDex.DataMove.Web.ImportData
{
    class ShowInformationAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 信息显示
        /// </summary>
        /// <param name="request">页面的request</param>
        /// <param name="response">页面的response</param>
        /// <param name="form">页面的form</param>
        /// <param name="mapping">页面的mapping</param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string strTag = WebCommon.GetContextValue(form, request, "grpcod");//功能分类


            // ids is passed to the view unchanged as infoIds.
            string ids = WebCommon.GetContextValue(form, request, "ids");//唯一信息索引集
            string filename = "";

            DataSet datasetinf = new DataSet();
            DataTable dt1;
            string folder = WebCommon.GetContextValue(form, request, "foldername");
            string path = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";
            string sqlquery;
            // Any grpcod other than "A", "B" or "D" reads no file, so the array ends up empty.
            if (strTag == "A")
            {
                filename = "A01Info_Agent.xml";
                filename = path + folder + @"\" + filename;
                try
                {
                    if (IsUnderFolder(path, filename))
                        datasetinf.ReadXml(filename, XmlReadMode.Auto);

                }
                catch
                {
                }

            }
            else if (strTag == "B")
            {
                filename = "B01Info_Agent.xml";
                filename = path + folder + @"\" + filename;
                try
                {
                    if (IsUnderFolder(path, filename))
                        datasetinf.ReadXml(filename, XmlReadMode.Auto);
                }
                catch
                {
                }

            }
            else if (strTag == "D")
            {
                filename = "D01Info_Agent.xml";
                filename = path + folder + @"\" + filename;
                try
                {
                    if (IsUnderFolder(path, filename))
                        datasetinf.ReadXml(filename, XmlReadMode.Auto);
                }
                catch
                {
                }

            }
            // Single quotes in grpcod are doubled before it goes into the SQL, and the session
            // must hold SYSTEM_ID.
            string safeTag = (strTag ?? "").Replace("'", "''");
            sqlquery = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = '" + safeTag + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'))  order by grpcod";
            // Group D is ordered by the length of TblCod, group A also takes group C tables with
            // the same ordering, and other groups are ordered by grpcod.
            if (strTag == "D")
                sqlquery = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = '" + safeTag + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'))  order by len(TblCod)";
            if (strTag == "A")
                sqlquery = "select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = '" + safeTag + "' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'))  order by len(TblCod)";

            dt1 = DataSource.ExecuteQuery( sqlquery);
            string[] strTblCod = null;
            int nCount = 0;//配置表数量
            // The first pass counts every pair of a configured code and an XML row with the same
            // TblCod, and that count sizes the array.
            if ((datasetinf.Tables.Count > 0) && (datasetinf.Tables[0].Rows.Count > 0) && (dt1.Rows.Count > 0))
            {
                for (int j = 0; j < dt1.Rows.Count; j++)
                {
                    for (int i = 0; i < datasetinf.Tables[0].Rows.Count; i++)
                    {
                        string strXMLTblCod = datasetinf.Tables[0].Rows[i]["TblCod"].ToString();
                        string strTableTblCod = dt1.Rows[j]["TblCod"].ToString();
                        if (strTableTblCod == strXMLTblCod)
                        {
                            nCount++;
                        }
                        else
                        {

                        }

                    }
                }
            }

            strTblCod = new string[nCount];
            int nIndex = 0;
            // The second pass fills one entry per configured code from the first matching XML row.
            // If the XML repeats a code, the count exceeds the filled entries: configured A01 and
            // A02 with XML rows A02, A01 and A01 counts 3 but fills only the A01 and A02 entries,
            // leaving the last entry null.
            if ((datasetinf.Tables.Count > 0) && (datasetinf.Tables[0].Rows.Count > 0) && (dt1.Rows.Count > 0))
            {
                for (int j = 0; j < dt1.Rows.Count; j++)
                {

                    for (int i = 0; i < datasetinf.Tables[0].Rows.Count; i++)
                    {

                        string strXMLTblCod = datasetinf.Tables[0].Rows[i]["TblCod"].ToString();
                        string strTableTblCod = dt1.Rows[j]["TblCod"].ToString();
                        if (strTableTblCod == strXMLTblCod)
                        {
                            // Each entry is the TblCod and the TableDsc joined by a comma, and the
                            // entries follow the order of the configured codes.
                            strTblCod[nIndex] = strXMLTblCod + "," + datasetinf.Tables[0].Rows[i]["TableDsc"].ToString();
                            ++nIndex;
                            break;
                        }
                        else
                        {

                        }
                    }
                }
            }
            form.Ctx.Put("strTag", strTag);
            form.Ctx.Put("infoIds", ids);
            form.Ctx.Put("strTblCod", strTblCod);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Returns true only when the resolved path lies under the DataImport folder; the trailing
        /// separator keeps a sibling folder with a longer name from passing, and path errors give
        /// false.
        /// </summary>
        private static bool IsUnderFolder(string baseFolder, string filePath)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(baseFolder);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    root += System.IO.Path.DirectorySeparatorChar;
                return System.IO.Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
