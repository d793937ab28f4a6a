/*
 * Builds a preview table that matches the units in an uploaded B01_Agent.xml against the database
 * before import. Execute reads the folder name from the session, loads the XML into a DataSet and
 * adds result columns to its first table. It then checks two node settings for the current node
 * and, row by row, marks each unit as new or existing, as blocked or not, and resolves its parent
 * unit, management office and 归口 codes through SQL lookups. SqlText escapes every value placed in
 * that SQL. The filled table and flags go into form.Ctx for the view, and every path forwards to
 * "success".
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
    class DanweiMatchingAction : SolraDex.ezWeb.Controller.Action
    {
        private string path = "B01_Agent.xml";

        /// <summary>
        /// Runs when the action object is built, so Session["NODE_ID"] must already be set at that
        /// point; if it is missing, ToString on null throws before Execute is reached.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSet ds = new DataSet();

            DataTable dtExcel = new DataTable();

            // A missing glcs or glcsDmcpt becomes "", and both are echoed back to the view.
            string glcs  = request["glcs"] == null ? "" : request["glcs"];
            string glcsDmcpt  = request["glcsDmcpt"] == null ? "" : request["glcsDmcpt"];
            form.Ctx.Put("glcs", glcs);
            form.Ctx.Put("glcsDmcpt", glcsDmcpt);

            string FilePathname = Convert.ToString(System.Web.HttpContext.Current.Session["FilePathname"]);

            // The session value may use forward slashes, so they are turned into backslashes to
            // match the backslash-joined base path below.
            FilePathname = FilePathname.Replace("/", "\\");
            string file = SolraDex.ezWeb.Constant.AppPath +  "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            
                // When the session path is empty nothing is read, ds has no tables and
                // the action returns before ds.Tables[0] is used.
                if (FilePathname != null && FilePathname != "") 
                {
                    file = file + FilePathname  + "\\" + path;
                    try
                    {
                        // A read failure puts the exception message into "err" and forwards at
                        // once, without the havegk/haveglcs flags or a table.
                        ds.ReadXml(file, XmlReadMode.Auto);
                    }
                    catch (Exception ex)
                    {
                        form.Ctx.Put("err", ex.Message.ToString());
                        return mapping.FindForward("success");
                    }
                }

                if (ds.Tables.Count == 0)
                {
                    return mapping.FindForward("success");
                }

                // Only the first table the XML produces is used; any further tables are ignored.
                dtExcel = ds.Tables[0];

                // These columns hold the match results. DataColumnCollection.Add throws if the XML
                // already has a column of the same name, and this code is outside any try.
                dtExcel.Columns.Add("flag", typeof(string));
                dtExcel.Columns.Add("单位所属管理处室", typeof(string));
                dtExcel.Columns.Add("单位所属归口", typeof(string));
                dtExcel.Columns.Add("新隶属单位", typeof(string));
                dtExcel.Columns.Add("新单位所属管理处室", typeof(string));
                dtExcel.Columns.Add("新单位所属归口", typeof(string));

                dtExcel.Columns.Add("新隶属单位代码", typeof(string));
                dtExcel.Columns.Add("新单位所属管理处室代码", typeof(string));
                dtExcel.Columns.Add("新单位所属归口代码", typeof(string));
                dtExcel.Columns.Add("是否覆盖", typeof(string));
                dtExcel.Columns.Add("disimport", typeof(string));

                string havegk = "true";
                string haveglcs = "true";
                // Counts this node's rows for one node constant with cvalue 1; a count of 0 sets
                // havegk to "false", which skips the 归口 lookup for every row.
                string sqlgk = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='88f4c1e8-1313-4b3e-b36e-817a1009d9bc' and nodeid='" + SqlText(nodeid) + "' and cvalue = 1";
                int cgk = Convert.ToInt32(SolraDex.DataMove.Data.DataSource.ExecuteScalar(sqlgk));
                if (cgk == 0)
                {
                    havegk = "false";
                }

                // Same check for a second node constant; a count of 0 skips the management-office
                // lookup for every row.
                string sqlglcs = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='9128AF02-96E5-4DCE-866A-58EB4E5455B2' and nodeid='" + SqlText(nodeid) + "' and cvalue = 1";
                int cglcs = Convert.ToInt32(SolraDex.DataMove.Data.DataSource.ExecuteScalar(sqlglcs));
                if (cglcs == 0)
                {
                    haveglcs = "false";
                }
                form.Ctx.Put("havegk", havegk);
                form.Ctx.Put("haveglcs", haveglcs);

                try
                {
                    foreach (DataRow dr in dtExcel.Rows)
                    {
                        // CheckData counts B01 rows with this B00 across all nodes; 0 gives
                        // "增加"/"New_", 1 or more gives "覆盖"/"Update_".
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

                        // A count of 0 from CheckCanImport means no other node holds the unit with
                        // pk=1, so disimport is false; any count above 0 sets it to true.
                        if (CheckCanImport(dr["单位ID"].ToString(), nodeid) == 0)
                        {
                            dr["disimport"] = false;
                        }
                        else
                        {
                            dr["disimport"] = true;
                        }

                        try
                        {
                            // Appending "" turns a DBNull or null cell into "", so an empty code
                            // takes the no-match branch without a query.
                            if (dr["隶属单位代码"] + "" != "")
                            {
                                // The parent unit must be linked to the current node and have
                                // bjxb0199 = '1'; if several rows match, only the first is used,
                                // and its name also overwrites the XML's 隶属单位.
                                DataTable dt = DataSource.ExecuteQuery("select * from b01    inner join b01_node_r on b01.b00=b01_node_r.b00 and nodeid='" + SqlText(nodeid) + "' and b01.bjxb0199='1' and b01.b00='" + SqlText(dr["隶属单位代码"]) + "'");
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
                                    // "代码无对应项" is the marker written whenever a code finds no
                                    // match, here and in the office and 归口 branches.
                                    dr["新隶属单位"] = "代码无对应项";
                                }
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

                        if (haveglcs == "true")
                        {

                            try
                            {
                                DataTable dt = DataSource.ExecuteQuery("select * from  jb01  where  dmcod='" + SqlText(dr["单位所属管理处室代码"]) + "' and nodeid='" + SqlText(nodeid) + "'");
                                if (dt.Rows.Count > 0)
                                {
                                    // Whether or not the old code is found, the new office code
                                    // and name always come from the request's glcs and glcsDmcpt;
                                    // the lookup only fills the old office name.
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

                        if (havegk == "true")
                        {
                            try
                            {
                                // Unlike the office branch, the new 归口 code and name come from the
                                // jb02 row that matches the XML code for this node.
                                DataTable dt = DataSource.ExecuteQuery("select * from  jb02  where  dmcod='" + SqlText(dr["单位所属归口代码"]) + "' and nodeid='" + SqlText(nodeid) + "'");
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
                    form.Ctx.Put("DWDataTble", dtExcel);
                    // The value passed is one less than the table's total column count.
                    form.Ctx.Put("cCount", dtExcel.Columns.Count - 1 );
                }
                catch
                {
 
                }

                return mapping.FindForward("success");

        }

        /// <summary>
        /// string.Concat turns null or DBNull into "" and any other object into its string, then
        /// doubles each single quote so the value fits inside a quoted SQL literal; O'Neil becomes
        /// O''Neil.
        /// </summary>
        private static string SqlText(object value)
        {
            return string.Concat(value).Replace("'", "''");
        }

        #region 检查单位是否已有数据
        /// <summary>
        /// 检查单位是否已有数据
        /// </summary>
        /// <param name="B00">单位代码</param>
        /// <returns>数量（大于0时则有相同数据，反之没有）</returns>
        private int CheckData(string B00)
        {
            // The count is not limited to any node, so a unit held by any node counts as existing.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from B01 where B00 = '" + SqlText(B00) + "'"));
        }

        /// <summary>
        /// 检查数据是否可以引入
        /// </summary>
        /// <param name="B00">单位代码</param>
        /// <returns>数量（大于0时则有相同数据，反之没有）</returns>
        private int CheckCanImport(string B00,string NodeID )
        {
            // Counts only links with pk=1 that belong to a node other than NodeID; links owned by
            // the current node are not counted.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from b01_node_r where B00 = '" + SqlText(B00) + "' and pk=1 and nodeid <> '" + SqlText(NodeID) + "'"));
        }
        #endregion
    }


}
