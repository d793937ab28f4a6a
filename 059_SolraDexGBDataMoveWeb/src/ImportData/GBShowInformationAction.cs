/*
 * Lists the information tables that a data-import folder and the current system have in common,
 * for group A or B. Execute picks A01Info_Agent.xml or B01Info_Agent.xml from grpcod and reads it
 * only if IsUnderFolder confirms the path stays inside the import folder. It then queries the
 * deletable-flag-0 table codes linked to the system ID and keeps the ones also listed in the XML.
 * Each kept entry becomes "TblCod,TableDsc"; the entries are sorted and handed to the view with
 * grpcod and ids.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.OleDb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using NVelocity.Context;

namespace SolraDex.GBDataMove.Web.ImportData
{
    class GBShowInformationAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Any grpcod other than "A" or "B", including null, reads no file, so the resulting
            // array stays empty.
            string grpcod = request["grpcod"];
            string ids = request["ids"];
            string file = "";
            DataSet ds = new DataSet();
            DataTable depetTb = new DataTable();
            string foldername = request["foldername"];
            string ssssss = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            if (grpcod == "A")
            {
                file = "A01Info_Agent.xml";  
                // foldername comes straight from the request and may contain relative segments,
                // which is why the file is read only after IsUnderFolder.
                file = ssssss + foldername + "\\" + file;
                try
                {
                    if (IsUnderFolder(ssssss, file))
                    {
                        ds.ReadXml(file, XmlReadMode.Auto);
                    }
                }
                catch { }
            }
            if (grpcod == "B")
            {
                file = "B01Info_Agent.xml";
                file = ssssss + foldername + "\\" + file;
                try
                {
                    if (IsUnderFolder(ssssss, file))
                    {
                        ds.ReadXml(file, XmlReadMode.Auto);
                    }
                }
                catch { }
            }
            string sysId = "";
            // A non-empty SystemID in the request takes priority over Session["SYSTEM_ID"].
            if (request["SystemID"] != null && request["SystemID"] != "")
            {
                sysId = request["SystemID"];
            }
            else
            {
                sysId = string.Concat(HttpContext.Current.Session["SYSTEM_ID"]);
            }
            // string.Concat turns a null grpcod into "" before quotes are doubled for the SQL
            // literal.
            string sqlGrpcod = string.Concat(grpcod).Replace("'", "''");
            string sqlSysId = sysId.Replace("'", "''");
            string sql = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = '" + sqlGrpcod + "' and tblcod in " +
                "(select distinct tblcod  from s_FieldsDefine where id in " +
                "(select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + sqlSysId + "'))  order by grpcod";  //查询出分组下显示表的表名
            if (grpcod == "A")
            {
                // Group A also takes tables from group 'C' and orders them by TblCod length.
                sql = "select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = '" + sqlGrpcod + "' or grpCod = 'C') and tblcod in " +
                "(select distinct tblcod  from s_FieldsDefine where id in " +
                "(select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + sqlSysId + "'))  order by len(TblCod)";
            }
            depetTb = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
            string[] ss = null;
            int count = 0;
            // The first pass only counts matching TblCod pairs, to size the array filled by the
            // second pass.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && depetTb.Rows.Count > 0)//数据引入和数据导出处列表不一致问题（问题申请单153）
            {
                for (int i = 0; i < depetTb.Rows.Count; i++)
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        string x = ds.Tables[0].Rows[j]["TblCod"].ToString();
                        string ztbcod = depetTb.Rows[i]["TblCod"].ToString();
                        if (ztbcod == x)
                        {
                            count++;
                        }
                    }
                }
            }
            ss = new string[count];
            int k = 0;
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && depetTb.Rows.Count > 0)//数据引入和数据导出处列表不一致问题（问题申请单153）
            {
                for (int i = 0; i < depetTb.Rows.Count; i++)
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        string x = ds.Tables[0].Rows[j]["TblCod"].ToString();
                        string ztbcod = depetTb.Rows[i]["TblCod"].ToString();
                        if (ztbcod == x)
                        {
                            ss[k] = x + "," + ds.Tables[0].Rows[j]["TableDsc"].ToString();
                            k++;
                            // The break keeps just the first XML row that matches each database
                            // table code.
                            break;
                        }
                    }
                }
            }
            form.Ctx.Put("strTag", grpcod);
            form.Ctx.Put("infoIds", ids);
            // Array.Sort reorders the combined strings, so the final order follows the
            // "TblCod,TableDsc" text and not the SQL ORDER BY.
            Array.Sort(ss);
            form.Ctx.Put("strTblCod", ss);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// GetFullPath resolves ".." segments before comparing, so a foldername such as "..\\other"
        /// yields a path outside root and returns false.
        /// </summary>
        private static bool IsUnderFolder(string baseFolder, string file)
        {
            string root = System.IO.Path.GetFullPath(baseFolder);
            // The trailing separator keeps a sibling folder whose name only starts the same, such
            // as DataImportOld, from passing the prefix test.
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            // The prefix comparison ignores case.
            return System.IO.Path.GetFullPath(file).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
