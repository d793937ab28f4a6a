/*
 * Prepares imported person records from A01_Agent.xml for a review page. Rows are first filtered
 * by the organisations named in the organs parameter. Each remaining row gets its birth date
 * shortened and is marked new or overwrite depending on whether its 编码 already exists in table
 * a01. It also gets a default management category when needed, and its bjxa0112 is checked against
 * the organisations of the current session node. The annotated rows and their table go to the
 * view, and any failure in that stage leaves the view without them.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.DataMove.Data;
using System.Collections;
using System.Data;
using SolraDex.GBXXGL.Data;
namespace SolraDex.DataMove.Web.ImportData
{
    class PersonMatchingAction : SolraDex.ezWeb.Controller.Action
    {
        string path = "A01_Agent.xml";
        string pathOrgan = "D01_Agent.xml";
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
           
            
            WriteLog log = new WriteLog("person");
            ArrayList orgmatching = new ArrayList();
            // organs must be present: an empty value keeps all rows, and otherwise its
            // comma-separated tokens name the organisation ids to exclude.
            string noorgs = request.Params["organs"];
            string noDates = request.Params["flag"];
            DataSet ds = new DataSet();
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string p = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";
            string importFolder = p;
            log.WriteLoge(p);
            if (foldername != null && foldername != "")
            {
               

                p += foldername + "\\" + path;
                log.WriteLoge("完成后的路径" + p);
                try
                {
                    if (IsUnderFolder(importFolder, p))
                        ds.ReadXml(p, XmlReadMode.Auto);
                    else
                        log.WriteLoge("失败");
                }
                catch
                {
                    log.WriteLoge("失败");
                } 
            }
            // Without a loaded table, the action returns early and puts nothing in the context.
            if (ds.Tables.Count == 0)
                return mapping.FindForward("success");
            DataTable dt = ds.Tables[0];
            // The added columns receive the per-row results below, and the view reads them from
            // this same table.
            dt.Columns.Add("flag",typeof(string));
            dt.Columns.Add("指定新党组织名称",typeof(string));
            dt.Columns.Add("BJXA0111Code",typeof(string));
            dt.Columns.Add("新党员管理分类",typeof(string));
            dt.Columns.Add("是否覆盖", typeof(string));
            
            log.WriteLoge("加列完成");
            
            DataRow[] drs = new DataRow[0];
            // Every path through this block, including the catch, selects all rows.
            if (noorgs.Trim().Length == 0)
            {
                try
                {
                    DataSet a01 = new DataSet();
                    string organFile = importFolder + foldername + "\\" + pathOrgan;
                    if (IsUnderFolder(importFolder, organFile))
                        a01.ReadXml(organFile, XmlReadMode.Auto);
                    if (noDates == "nothave")
                    {
                        drs = dt.Select("");
                    }
                    else 
                    {
                        drs = dt.Select("");
                    }
                }
                catch
                {
                    drs = dt.Select("");
                }
                
            }
            else
            {
                string[] a = noorgs.Split(',');
                foreach (string s in a)
                {
                    // A token's id is the text after its first underscore, or the whole token if
                    // it has none: "New_abc" gives "abc", and "def" gives "def".
                    string[] b = s.Split('_');
                    if (b.Length == 1)
                    {
                        orgmatching.Add(b[0]);
                    }
                    else
                    {
                        orgmatching.Add(b[1]);
                    }
                }
                
                string exps="";
                string exps2 = "";
                for (int i = 0; i < orgmatching.Count; i++)
                {
                    if (i == 0)
                    {
                        // Example: ids "abc" and "def" give bjxa0112 not  in (Convert('abc',
                        // 'System.Guid')) and bjxa0112  not in (Convert('def', 'System.Guid')),
                        // which drops rows assigned to either organisation.
                        exps += "bjxa0112 not  in (Convert('" + orgmatching[i].ToString() + "', 'System.Guid'))";
                        exps2 += "'" + orgmatching[i].ToString() + "'";
                    }
                    else
                    {
                        exps += " and bjxa0112  not in (Convert('" + orgmatching[i].ToString() + "', 'System.Guid'))";
                        exps2 += ",'" + orgmatching[i].ToString() + "'";
                    }
                }
                log.WriteLoge(exps);
                drs = dt.Select(exps);
                log.WriteLoge(drs.Length.ToString());
            }
            try
            {
                WriteLog log2 = new WriteLog( "党组织匹配调式");

                // The rows are edited in place, so the changes appear both in drs and in dt.
                foreach (DataRow dr in drs)
                {
                    try
                    {
                        // A birth date that parses is rewritten as a short date, and one that does
                        // not parse is left as it was.
                        DateTime time = Convert.ToDateTime(dr["出生日期"].ToString());
                        dr["出生日期"] = time.ToShortDateString();
                    }
                    catch
                    {
                    }

                    // A record whose 编码 already exists in a01 is marked "覆盖" with flag "Update_";
                    // otherwise it is marked "增加" with "New_".
                    if (CheckData(dr["编码"].ToString()) == 0)
                    {
                        dr["是否覆盖"] = "增加";
                        dr["flag"] = "New_";
                    }
                    else
                    {
                        dr["是否覆盖"] = "覆盖";
                        dr["flag"] = "Update_";
                    }

                    // An empty 党员管理分类 gets the default "党员" with bjxa0111 "P1", while a filled
                    // value is copied unchanged.
                    if (dr["党员管理分类"].ToString().Trim().Length==0)
                    {
                        dr["新党员管理分类"] = "党员";
                        dr["bjxa0111"] = "P1";
                    }
                    else
                    { 
                        dr["新党员管理分类"]=dr["党员管理分类"].ToString();
                    }
                    if (dr["bjxa0112"].ToString().Trim().Length == 0)
                    {
                        dr["指定新党组织名称"] = "";
                    }
                    else
                    {
                        try
                        {
                            // bjxa0112 must parse as a GUID, and the parsed form is what goes into
                            // the query; a parse failure clears the name and sets bjxa0112 to
                            // Guid.Empty.
                            Guid g = new Guid(dr["bjxa0112"].ToString());

                            DataTable dtOrgan = DataSource.ExecuteQuery("select * from d01 inner join d01_node_r on d01_node_r .d00 = d01.d00  and nodeid= '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "' where d01.d00 ='" + g.ToString() + "'");
                            // The organisation counts as matched only when d01_node_r links it to
                            // the current session node; then the original organisation name is
                            // kept, and otherwise the id is reset to Guid.Empty.
                            if (dtOrgan.Rows.Count > 0)
                            {
                                dr["指定新党组织名称"] = dr["原党组织名称"].ToString();

                            }
                            else
                            {
                                dr["指定新党组织名称"] = "";
                            }
                            if (dr["指定新党组织名称"].ToString().Trim().Length == 0)
                            {
                                dr["bjxa0112"] = Guid.Empty;
                            }
                        }
                        catch
                        {
                            dr["指定新党组织名称"] = "";
                            dr["bjxa0112"] = Guid.Empty;
                        }
                        log2.WriteLoge("指定新党组织名称:" + dr["指定新党组织名称"] + "原党组织名称=" + dr["原党组织名称"].ToString() + "bjxa0112=" + dr["bjxa0112"].ToString());
                    }
                }
                form.Ctx.Put("personDataRow", drs);
                form.Ctx.Put("personDataTble", dt);
            }
            catch
            {
            }
            return mapping.FindForward("success");
        }
        private int CheckData(string a00)
        {
            // Returns how many a01 rows have this a00; single quotes are doubled so the code stays
            // one SQL literal, and null is treated as empty.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from a01 where a00 = '" + (a00 ?? "").Replace("'", "''") + "'"));
        }
        /// <summary>
        /// Returns true only when the resolved path lies under the DataImport folder, and false on
        /// any path error.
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
