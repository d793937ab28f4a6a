/*
 * Builds analysis data for a group of people chosen by a query that an earlier page stored in
 * session "shujufenxiSql" as XML with sql/select, sql/join and sql/where parts. The group can be
 * narrowed to the people checked in the grid. getA00s runs that query and returns its first column
 * as a quoted, comma-separated A00 list. For type "chartdata" the list goes to a stored procedure,
 * and the first result table is forwarded to "chart" as "dtdata". Otherwise each StringSql entry
 * of shujufenxi.data.xml is run with the list and put into the context under its own name. An
 * empty list forwards to "success" with no data.
 */
using System;
using System.Web;
using SolraDex.GBXXGL.Data;
using System.Xml;
using System.Data;
using SolraDex.GBXXGL.Web.Controller;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.ezWeb;
using MySql.Data.MySqlClient;



namespace SolraDex.GBXXGL.Web.tongjifenxi
{
    class ShuJuFenXi : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            string checkedPersons = request["checkedPersons"] == null ? "" : request["checkedPersons"];//表格选中的人员
            string type = request["type"] == null ? "" : request["type"];//请求类型：chartdata为图表数据请求，其他则按之前
            string innerJoinsql = "";
            string uniteRight = "";

            // The two ref strings receive the composed SQL and the unit right text.
            string A00s = getA00s(nodeid, ref innerJoinsql, ref uniteRight, checkedPersons);

            string strjoin = "";
            //获取数据
            DataTable dt_Analysis = new DataTable();
            DataTable dt = new DataTable();
            // The list is empty when the session holds no query, or when the query returns no
            // rows.
            if (A00s.Length > 0)
            {
                if (type == "chartdata")
                {
                    GetDataByProcedure_NQGB(A00s, ref dt);
                    form.Ctx.Put("dtdata", dt);
                    return mapping.FindForward("chart");
                }
                else
                {
                    GetDataByProcedure(A00s, ref dt_Analysis, form);
                    form.Ctx.Put("dtAnalysis", dt_Analysis);

                    return mapping.FindForward("success");
                }
            }
            else
                return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns "" unless the session query exists and returns at least one row. The first
        /// column of each row is used as the A00.
        /// </summary>
        private string getA00s(string nodeid, ref string innerJoinsql, ref string uniteRight, string checkedPersons)
        {
            String condiA00 = "";
            if (HttpContext.Current.Session["shujufenxiSql"] != null)
            {
                XmlDocument xml = new XmlDocument();
                // A null resolver means no external resources are fetched while the session XML is
                // parsed.
                xml.XmlResolver = null;
                xml.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + HttpContext.Current.Session["shujufenxiSql"] + "");
                XmlNode xmlnodesel = xml.SelectSingleNode("sql/select");
                // Each of select, join and where must exist and have a child node. Otherwise this
                // throws, and there is no handler in this class.
                string sqlselect = xmlnodesel.ChildNodes[0].InnerText;
                XmlNode xmlnodejoin = xml.SelectSingleNode("sql/join");
                String sqljoin = xmlnodejoin.ChildNodes[0].InnerText;
                XmlNode xmlnodewhere = xml.SelectSingleNode("sql/where");
                String sqlwhere = xmlnodewhere.ChildNodes[0].InnerText;
                if (checkedPersons != "")
                {
                    // Checked persons arrive comma-separated and are escaped as one string before
                    // the commas become quote separators. For example, "A,B" becomes "and a01.a00
                    // in ('A','B')".
                    sqlwhere += "and a01.a00 in ('" + EscapeSqlValue(checkedPersons).Replace(",", "','") + "')";
                }

                DataTable dtTemp2 = new DataTable();
                innerJoinsql = "{0} {1} {2}";
                uniteRight = UserRight.GetUnitRight();
                // The three parts are joined with single spaces and run as one query.
                innerJoinsql = string.Format(innerJoinsql, sqlselect, sqljoin, sqlwhere);
                dtTemp2 = DataSource.ExecuteQuery(innerJoinsql);
                if (dtTemp2.Rows.Count > 0)
                {
                    for (int i = 0; i < dtTemp2.Rows.Count; i++)
                    {
                        // For rows X and Y the loop yields "X','Y','". Cutting the last two
                        // characters and adding a leading quote gives "'X','Y'".
                        condiA00 += dtTemp2.Rows[i][0] + "','";
                    }
                    condiA00 = condiA00.Length > 0 ? "'" + condiA00.Substring(0, condiA00.Length - 2) : "";
                }
            }


            return condiA00;

        }

        private void GetDataByProcedure(string A00s, ref DataTable dt_Analysis, ActionForm form)
        {
            DataTable dt = new DataTable();
            //读取分析统计的展示xml
            string shujufenxi_dataxml = AppDomain.CurrentDomain.BaseDirectory +
                @"modules\gbxxgl\view\Query\tongjifenxi\shujufenxi.data.xml";
            XmlDocument shujufenxi_doc = new XmlDocument();
            shujufenxi_doc.Load(shujufenxi_dataxml);
            XmlNode datasource = shujufenxi_doc.SelectSingleNode("/datasource");
            XmlNode xmlNodeName, xmlNodeSql;
            string ModuleName = "";
            string Module_SQL = "";
            // Comment nodes and any element other than StringSql are skipped.
            foreach (XmlNode node in datasource.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {//注释处理，略过
                }
                else if (node.Name == "StringSql")
                {
                    xmlNodeName = node.SelectSingleNode("name");
                    xmlNodeSql = node.SelectSingleNode("sql");
                    ModuleName = xmlNodeName.InnerText;
                    Module_SQL = xmlNodeSql.InnerText;
                    // The {0} in each configured SQL receives the quoted list. Each result table
                    // is stored in the context under the text of its name element.
                    form.Ctx.Put(ModuleName, DataSource.ExecuteQuery(string.Format(Module_SQL, A00s)));
                }

            }
        }

        private void GetDataByProcedure_NQGB(string A00s, ref DataTable dt_data)
        {
            DataTable dt = new DataTable();
            // The quotes are stripped, so the procedure receives a plain list such as "X,Y".
            A00s = A00s.Replace("'", "");
            MySqlParameter[] para ={
                         new MySqlParameter("@A00s", A00s)
                        };
            DataSet ds = DataSource.ExecuteQueryDs("Proc_Tongjifenxi_NQGB", CommandType.StoredProcedure, para);
            // When the procedure returns no result set, dt_data keeps the empty table the caller
            // passed in.
            if (ds.Tables.Count > 0)
            {
                dt_data = ds.Tables[0];
            }
        }

        private static string EscapeSqlValue(string value)
        {
            // Backslashes are doubled first and then single quotes, so O'B\ becomes O''B\\. Null
            // stays null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

    }
}
