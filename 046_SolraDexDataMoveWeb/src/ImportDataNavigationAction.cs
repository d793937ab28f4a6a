/*
 * Prepares the selection page for importing an uploaded package. It reads the A, B and D agent
 * lists and an optional ConfigFile.xml from a folder under DataImport, after confirming the folder
 * really lies inside that base. From these it decides which system produced the package. It then
 * asks which table codes the session's system allows in each group and keeps only the package
 * codes that also appear there. The three comma-separated lists, the source system, PersonSingle
 * and FlagTopAllow go into the page context.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;

   
namespace SolraDex.DataMove.Web
{
    class ImportDataNavigationAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSet datA_Agent = new DataSet();
            DataTable dt_A = new DataTable();

            DataSet datB_CheckAgent = new DataSet();
            DataTable dt_B = new DataTable();

            DataSet datD_CheckAgent = new DataSet();
            DataTable dt_D = new DataTable();

            DataSet datConfig = new DataSet();
            string FolderName = WebCommon.GetContextValue(form, request, "foldername");


            string FilePath = ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            string InputDataSystem = "2000";
            // Stays "0" unless the config row has a PersonSingle column.
            string PersonSingle = "0";
            string strTblCodA, strTblCodB, strTblCodD;

            // A missing or empty folder name throws here, uncaught by this method, instead of
            // falling back to "NotOutSystemData".
            if (FolderName != null && FolderName != "")
            {
                string BaseFolder = FilePath;
                FilePath = FilePath + FolderName + "\\";
                try
                {
                    // A name that resolves outside DataImport, such as "..\other", throws into the
                    // outer catch. No agent file is read and the result is "NotOutSystemData".
                    if (!IsInsideFolder(BaseFolder, FilePath))
                    {
                        throw new Exception("没有找到压缩包");
                    }
                    // If any agent file is missing, the outer catch sets "NotOutSystemData".
                    // DataSets already read stay filled and are still filtered below.
                    datA_Agent.ReadXml(FilePath + "A01Info_Agent.xml");//获得人员信息表
                    datB_CheckAgent.ReadXml(FilePath + "B01Info_Agent.xml");//获得组织机构
                    datD_CheckAgent.ReadXml(FilePath + "D01Info_Agent.xml");//获得党员信息
                    // A failure here only marks the data as "NotOutSystemData"; the agent lists
                    // already read are still used.
                    try
                    {
                        datConfig.ReadXml(FilePath + "ConfigFile.xml");//获得打包系统参数
                        if (datConfig.Tables[0].Rows.Count > 0)
                        {
                            InputDataSystem = datConfig.Tables[0].Rows[0]["SystemID"].ToString();
                            // Read only when the column exists; appending "" turns a DBNull value
                            // into an empty string.
                            if (datConfig.Tables[0].Columns.IndexOf("PersonSingle") != -1)
                                PersonSingle = datConfig.Tables[0].Rows[0]["PersonSingle"] + "";
                        }
                        else
                        {
                            InputDataSystem = "NotOutSystemData";

                        }
                    }
                    catch
                    {
                        InputDataSystem = "NotOutSystemData";

                    }
                }
                catch
                {
                    InputDataSystem = "NotOutSystemData";

                }
            }
            else
            {
                throw new Exception("没有找到压缩包");
            }
            form.Ctx.Put("InputDataSystem", InputDataSystem);
            form.Ctx.Put("PersonSingle", PersonSingle);
            // The three queries differ only by group, and group A also takes group C tables. Each
            // keeps tables with iscandel 0 that have at least one field linked to the session's
            // SYSTEM_ID, whose single quotes are doubled before concatenation. A null SYSTEM_ID in
            // the session makes ToString throw.
            string sqlA = "select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = 'A' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString().Replace("'", "''") + "'))  order by grpcod";
            dt_A = DataSource.ExecuteQuery(sqlA);
            string sqlB = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'B' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString().Replace("'", "''") + "'))  order by grpcod";
            dt_B = DataSource.ExecuteQuery(sqlB);//过滤表
            string sqlD = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = 'D' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString().Replace("'", "''") + "'))  order by grpcod";
            dt_D = DataSource.ExecuteQuery(sqlD);
            //过滤
            strTblCodA = "";
            // Intersects package codes with allowed codes, in package row order; aNum ensures only
            // the first match is written without a leading comma. Package A01, A05, A99 against
            // allowed A05, A01 gives "A01,A05". A code repeated on either side appears once per
            // matching pair.
            if (datA_Agent.Tables.Count > 0 && datA_Agent.Tables[0].Rows.Count > 0 && dt_A.Rows.Count > 0)
            {
                int aNum = 0;
                for (int i = 0; i < datA_Agent.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < dt_A.Rows.Count; j++)
                    {

                        string packageTblCod = datA_Agent.Tables[0].Rows[i]["TblCod"].ToString();
                        string systemTblCod = dt_A.Rows[j]["TblCod"].ToString();

                        if (packageTblCod == systemTblCod)
                        {
                            aNum++;
                            if (aNum == 1)
                            {
                                strTblCodA += packageTblCod;
                            }
                            else
                            {
                                strTblCodA = strTblCodA + "," + packageTblCod;
                            }

                        }
                    }
                }
            }

            //过滤
            strTblCodB = "";
            // Same filtering for group B codes.
            if (datB_CheckAgent.Tables.Count > 0 && datB_CheckAgent.Tables[0].Rows.Count > 0 && dt_B.Rows.Count > 0)
            {
                int aNum = 0;
                for (int i = 0; i < datB_CheckAgent.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < dt_B.Rows.Count; j++)
                    {

                        string packageTblCod = datB_CheckAgent.Tables[0].Rows[i]["TblCod"].ToString();
                        string systemTblCod = dt_B.Rows[j]["TblCod"].ToString();

                        if (packageTblCod == systemTblCod)
                        {
                            aNum++;
                            if (aNum == 1)
                            {
                                strTblCodB += packageTblCod;
                            }
                            else
                            {
                                strTblCodB = strTblCodB + "," + packageTblCod;
                            }
                        }
                    }
                }
            }

            //过滤
            strTblCodD = "";
            // Same for group D; an empty agent table or no allowed codes leaves the list empty.
            if (datD_CheckAgent.Tables.Count > 0 && datD_CheckAgent.Tables[0].Rows.Count > 0 && dt_D.Rows.Count > 0)
            {
                int aNum = 0;
                for (int i = 0; i < datD_CheckAgent.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < dt_D.Rows.Count; j++)
                    {

                        string packageTblCod = datD_CheckAgent.Tables[0].Rows[i]["TblCod"].ToString();
                        string systemTblCod = dt_D.Rows[j]["TblCod"].ToString();

                        if (packageTblCod == systemTblCod)
                        {
                            aNum++;
                            if (aNum == 1)
                            {
                                strTblCodD += packageTblCod;
                            }
                            else
                            {
                                strTblCodD = strTblCodD + "," + packageTblCod;
                            }
                        }
                    }
                }
            }
            // Group A's list goes under strTblCod, while B and D go under strTblCodb and
            // strTblCodd. The flag is put as "TRUE" or "FALSE".
            form.Ctx.Put("FlagTopAllow", FlagTopAllow().ToString().ToUpper());
            form.Ctx.Put("foldername", FolderName);
            form.Ctx.Put("strTblCodb", strTblCodB);
            form.Ctx.Put("strTblCodd", strTblCodD);
            form.Ctx.Put("strTblCod", strTblCodA);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Both paths go through Path.GetFullPath, which collapses ".." segments, and the base gets
        /// a trailing separator so a sibling such as DataImportX is not taken as inside. The
        /// comparison ignores case, and the length check rejects the base itself, e.g. folder name
        /// "." resolving back to DataImport\.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullBase += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) && fullPath.Length > fullBase.Length;
        }
        /// <summary>
        /// True when s_Constant has at least one row named Import_IsNot_Parent_Dygl with cvalue 1;
        /// it is queried afresh on each request.
        /// </summary>
        private bool FlagTopAllow()
        {
            string strFlagTopAllow = @"select * from  s_Constant where cname='Import_IsNot_Parent_Dygl' and cvalue=1 ";
            DataTable FlagTopAllowdt = DataSource.ExecuteQuery(strFlagTopAllow);
            if (FlagTopAllowdt.Rows.Count > 0)
            {

                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
