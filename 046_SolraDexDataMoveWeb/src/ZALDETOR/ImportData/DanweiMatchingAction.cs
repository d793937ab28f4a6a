/*
 * Prepares the unit matching page for an import package. It loads the unit list from B01_Agent.xml
 * in the session's upload folder, adds columns for the import decision and for the local codes and
 * names each unit maps to, and fills them row by row. For each unit it records whether the unit
 * already exists in B01 and whether another node holds it. It also looks up the unit's parent
 * unit, management office and group in the current node's tables. Two node constants decide
 * whether the office and group lookups run, and the flags and the filled table go to the view.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;


using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;


namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class DanweiMatchingAction : SolraDex.ezWeb.Controller.Action
    {
        string path = "B01_Agent.xml";
        /// <summary>
        /// This is read when the action is built, so the session must hold NODE_ID.
        /// </summary>
        string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSet ds = new DataSet();
            DataTable dtable = new DataTable();
            string glcs = request["glcs"] ?? "";
            string glcsDmcpt = request["glcsDmcpt"] ?? "";
            // The management office chosen on the page is sent back to the view and later assigned
            // to every unit.
            form.Ctx.Put("glcs", glcs);
            form.Ctx.Put("glcsDmcpt", glcsDmcpt);
            string filePath = Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            filePath = filePath.Replace("/", "\\");
            string FilePathTemp = SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            if (filePath != null && filePath != "")
            {
                FilePathTemp = FilePathTemp + filePath + "\\" + path;
                try
                {
                    ds.ReadXml(FilePathTemp, XmlReadMode.Auto);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("err", ex.Message.ToString());
                    return mapping.FindForward("success");
                }
            }
            // With no session folder or an empty file there is no table, and the page is shown
            // without unit data.
            if (ds.Tables.Count == 0)
            {
                return mapping.FindForward("success");
            }
            dtable = ds.Tables[0];
            // The loop reads 单位ID, 隶属单位代码, 单位所属管理处室代码 and 单位所属归口代码 from the XML and fills these
            // added columns for each row.
            dtable.Columns.Add("flag", typeof(string));
            dtable.Columns.Add("单位所属管理处室");
            dtable.Columns.Add("单位所属归口");
            dtable.Columns.Add("新隶属单位");
            dtable.Columns.Add("新单位所属管理处室");
            dtable.Columns.Add("新单位所属归口");

            dtable.Columns.Add("新隶属单位代码");
            dtable.Columns.Add("新单位所属管理处室代码");
            dtable.Columns.Add("新单位所属归口代码");
            dtable.Columns.Add("是否覆盖");
            dtable.Columns.Add("disimport");

            string havegk = "true";
            string haveglcs = "true";
            // Each count checks whether this node has the given constant set to 1. A result of
            // zero turns off the matching lookup and the part of the page that goes with it.
            string GKsql = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='88f4c1e8-1313-4b3e-b36e-817a1009d9bc' and nodeid='" + nodeid + "' and cvalue = 1";
            if (Convert.ToInt32(DataSource.ExecuteScalar(GKsql)) == 0)
            {
                havegk = "false";
            }
            string GLCSsql = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='9128AF02-96E5-4DCE-866A-58EB4E5455B2' and nodeid='" + nodeid + "' and cvalue = 1";
            if (Convert.ToInt32(DataSource.ExecuteScalar(GLCSsql)) == 0)
            {
                haveglcs = "false";
            }
            form.Ctx.Put("havegk", havegk);
            form.Ctx.Put("haveglcs", haveglcs);
            // An exception outside the catches around each lookup drops the whole table from the
            // view, but the page still forwards to success.
            try
            {
                foreach (DataRow dr in dtable.Rows)
                {
                    // No B01 row with this id means the unit will be added. Otherwise it will be
                    // overwritten.
                    if (CheckData(dr["单位ID"].ToString()) == 0)
                    {
                        dr["是否覆盖"] = "增加";
                        dr["flag"] = "New_";
                    }
                    else
                    {
                        dr["是否覆盖"] = "覆盖";
                        dr["flag"] = "Update_";
                    }

                    // disimport is true when some other node has a b01_node_r row for this unit
                    // with pk=1.
                    if (CheckCanImport(dr["单位ID"].ToString(), nodeid) == 0)
                    {
                        dr["disimport"] = false;
                    }
                    else
                    {
                        dr["disimport"] = true;
                    }
                    DataTable dt;
                    try
                    {
                        // The parent unit counts only if it is in this node with bjxb0199 = '1'.
                        // On a match, both the new and the old parent name columns get the local
                        // b0101.
                        dt = DataSource.ExecuteQuery("select * from b01 inner join b01_node_r on b01.b00=b01_node_r.b00 and nodeid='" + nodeid + "' and b01.bjxb0199='1' and b01.b00='" + dr["隶属单位代码"].ToString().Replace("'", "''") + "'");
                        if (dt.Rows.Count > 0)
                        {
                            dr["新隶属单位代码"] = dt.Rows[0]["b00"].ToString();
                            dr["新隶属单位"] = dt.Rows[0]["b0101"].ToString();
                            dr["隶属单位"] = dt.Rows[0]["b0101"].ToString();

                        }
                        else
                        {
                            dr["新隶属单位代码"] = "";
                            dr["隶属单位"] = "";
                            dr["新隶属单位"] = "代码无对应项";
                        }
                    }
                    catch
                    {
                        dr["新隶属单位代码"] = "";
                        dr["新隶属单位"] = "代码无对应项";
                        dr["隶属单位"] = "";
                    }

                    // The old office name is looked up in jb01 only for display. The new office
                    // code and name always come from the page's glcs choice, unless the query
                    // throws.
                    if (haveglcs == "true")
                    {
                        try
                        {
                            dt = DataSource.ExecuteQuery("select * from  jb01  where  dmcod='" + dr["单位所属管理处室代码"].ToString().Replace("'", "''") + "' and nodeid='" + nodeid + "'");
                            if (dt.Rows.Count > 0)
                            {
                                dr["新单位所属管理处室代码"] = glcs;
                                dr["新单位所属管理处室"] = glcsDmcpt;
                                dr["单位所属管理处室"] = dt.Rows[0]["dmcpt"].ToString();

                            }
                            else
                            {
                                dr["新单位所属管理处室代码"] = glcs;
                                dr["新单位所属管理处室"] = glcsDmcpt;
                                dr["单位所属管理处室"] = "";
                            }
                        }
                        catch
                        {
                            dr["新单位所属管理处室代码"] = "";
                            dr["新单位所属管理处室"] = "代码无对应项";
                            dr["单位所属管理处室"] = "";

                        }
                    }

                    // Unlike the office, the new group is the one in this node's jb02 with the
                    // same code. With no match it stays empty and shows 代码无对应项.
                    if (havegk == "true")
                    {
                        try
                        {
                            dt = DataSource.ExecuteQuery("select * from  jb02  where  dmcod='" + dr["单位所属归口代码"].ToString().Replace("'", "''") + "' and nodeid='" + nodeid + "'");
                            if (dt.Rows.Count > 0)
                            {
                                dr["新单位所属归口代码"] = dt.Rows[0]["dmcod"].ToString();
                                dr["新单位所属归口"] = dt.Rows[0]["dmcpt"].ToString();

                                dr["单位所属归口"] = dt.Rows[0]["dmcpt"].ToString();

                            }
                            else
                            {
                                dr["新单位所属归口代码"] = "";
                                dr["新单位所属归口"] = "代码无对应项";
                                dr["单位所属归口"] = "";

                            }
                        }
                        catch
                        {
                            dr["新单位所属归口代码"] = "";
                            dr["新单位所属归口"] = "代码无对应项";
                            dr["单位所属归口"] = "";
                        }
                    }
                }
                form.Ctx.Put("DWDataTble", dtable);
                // cCount is the index of the last column.
                form.Ctx.Put("cCount", dtable.Columns.Count - 1);
            }
            catch
            {

            }
            return mapping.FindForward("success");

        }

        private int CheckData(string B00)
        {
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from B01 where B00 = '" + B00.Replace("'", "''") + "'"));

        }

        /// <summary>
        /// Counts b01_node_r rows for the unit with pk=1 under any node other than NodeID.
        /// </summary>
        private int CheckCanImport(string B00, string NodeID)
        {
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from b01_node_r where B00 = '" + B00.Replace("'", "''") + "' and pk=1 and nodeid <> '" + NodeID + "'"));
        }
    }
}
