/*
 * Exports statistics for the session's current node as a zip archive. It reads the node name,
 * builds five queries keyed by output name, and hands them to BakNewData. BakNewData writes each
 * result, with its schema, as an XML file into a folder named by date and node name, then zips
 * that folder. The zip name and the collected error text go into the context for the view.
 */
using System;
using System.Data;
using SolraDex.Dyzhcx.Data;
using System.Collections;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using System.Web;
using System.Web.SessionState;
using System.IO;
using log4net;

namespace SolraDex.Dyzhcx.Web.DataManage
{
    public class GetNewData:SolraDex.ezWeb.Controller.Action
    {
        public GetNewData()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Doubling quotes lets the id sit inside the SQL literals below. A session without
            // NODE_ID throws here.
            string curr_nodeid = HttpContext.Current.Session["NODE_ID"].ToString().Replace("'", "''");
            string sql_nodename = "select name,parentID from z_nodetree where nodeid='" + curr_nodeid + "'";
            DataTable dt_nodename = DataSource.ExecuteQuery(sql_nodename);
            // Row 0 must exist: an unknown node id makes this indexer throw.
            string nodename = dt_nodename.Rows[0][0].ToString();
            string parentID = dt_nodename.Rows[0][1].ToString();
            string sql_NodeTree = "select * from z_nodetree where nodeid='" + curr_nodeid + "'";
            // In T-SQL, nodeid='...' in a select list is an alias, so each row carries a nodeid
            // column holding the current node id.
            string sql_d01 = "select nodeid='" + curr_nodeid + "',ItemKey,sum(StatisticValues) as statisticValues from s_LeadAttention_D01  where d00 in"
                + "(select a.d00 from d01 as a, d01_node_r as b where a.d00 = b.d00 and nodeid='" + curr_nodeid + "')"
                + "group by ItemKey";
            string sql_p3 = "select nodeid='" + curr_nodeid + "',ItemKey,sum(StatisticValues) as statisticValues from s_LeadAttention_A01_P3 where nodeid ='" + curr_nodeid + "' group by ItemKey";
            string sql_p2 = "select nodeid='" + curr_nodeid + "',ItemKey,sum(StatisticValues) as statisticValues from s_LeadAttention_A01_P2 "
                + " where d00 in"
                + "(select a.d00 from d01 as a, d01_node_r as b where a.d00 = b.d00 and nodeid='" + curr_nodeid + "')"
                + "group by ItemKey";
            string sql_p1 = "select nodeid='" + curr_nodeid + "',ItemKey,sum(StatisticValues) as statisticValues from s_LeadAttention_A01_P1"
                + " where d00 in"
                + "(select a.d00 from d01 as a, d01_node_r as b where a.d00 = b.d00 and nodeid='" + curr_nodeid + "')"
                + "group by ItemKey";
            // Each key becomes a file name (key + ".xml") inside the export folder, and each value
            // is the query for that file.
            Hashtable dataHash = new Hashtable();
            dataHash["s_LeadAttention_Input_NodeTree"] = sql_NodeTree;
            dataHash["s_LeadAttention_Input_D01"] = sql_d01;
            dataHash["s_LeadAttention_Input_A01_P3"] = sql_p3;
            dataHash["s_LeadAttention_Input_A01_P2"] = sql_p2;
            dataHash["s_LeadAttention_Input_A01_P1"] = sql_p1;
            string zipname=getName(nodename);
            string errInfo;
            // The returned path is not used here; only the error text reaches the view.
            BakNewData(dataHash ,zipname, out errInfo);
            form.Ctx.Put("zip_name", zipname);
            form.Ctx.Put("errInfo", errInfo);
            return mapping.FindForward("success");
        }



        public static string getName(string nodename)
        {
            DateTime dt_now = DateTime.Now;

            // Month and day are not zero-padded, so names can collide: month 11 with day 1 and
            // month 1 with day 11 both produce "111" after the year.
            string filename = dt_now.Year.ToString() + dt_now.Month.ToString() + dt_now.Day.ToString() + "(党内综合查询_" + nodename + ")";

            return filename;
        }

        /// <summary>
        /// Returns "" on success and the exception message on failure, so a caller can concatenate
        /// the results and get only the errors. Writing goes through the table's DataSet; a table
        /// without one throws, and that exception is turned into its message.
        /// </summary>
        public static string Data2XML(string cSql, string cPath)
        {
            try
            {
                DataTable dataTable = DataSource.ExecuteQuery(cSql);//得到数据

                dataTable.DataSet.WriteXml(cPath, XmlWriteMode.WriteSchema);

                // cPath is with file extension
                // Get the filename according the string cPath's
                // end sub string  as what we want

                string[] arrName;
                string sTableName;
                arrName = cPath.Split(Path.DirectorySeparatorChar.ToString().ToCharArray());

                sTableName = arrName[arrName.Length - 1].Replace(".xml", "");

            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
            return "";
        }



        /// <summary>
        /// Returns the zip path and reports problems through errInfo rather than by throwing. A
        /// failure in Directory.CreateDirectory still propagates to the caller.
        /// </summary>
        public static string BakNewData(Hashtable sqlHash, string zipname, out string errInfo)
        {
            ILog logger = LogManager.GetLogger("SolraDex.Dyzhcx.Web");

            string str_path=Constant.AppPath + "modules\\dyzhcx\\dataZIP\\creat";
            string zip_path = Constant.AppPath + "modules\\dyzhcx\\dataZIP\\creat";

            // Trailing backslashes and spaces are trimmed before joining, so exactly one separator
            // comes before the folder name.
            string savePath = str_path.TrimEnd(new char[] { '\\', ' ' }) + "\\" + zipname + "数据打包\\";
            System.IO.Directory.CreateDirectory(savePath);


            string fileNames = "";
            string ppp = "";

            // A Hashtable enumerates Values in the same order as Keys, so advancing both
            // enumerators together keeps each query paired with its file name.
            IEnumerator myEnumerator = sqlHash.Keys.GetEnumerator();
            IEnumerator sEnumerator = sqlHash.Values.GetEnumerator();
            while (myEnumerator.MoveNext())
            {

                sEnumerator.MoveNext();
               fileNames= fileNames+Data2XML(sEnumerator.Current.ToString(), savePath + myEnumerator.Current.ToString() + ".xml");

            }

            try
            {
                // The archive goes next to the export folder and takes the folder's name with
                // ".zip".
                string zip_file = savePath.TrimEnd(new char[] { '\\', ' ' }) + ".zip";
                ZipUtil.ServerDir = str_path;
                ZipUtil.ZipFolder(savePath.TrimEnd(new char[] { '\\', '/', ' ' }), zip_file.TrimEnd(new char[] { '\\', '/', ' ' }));

                // This path is rebuilt only when zipping did not throw; otherwise the unchanged
                // base folder path is returned.
                zip_path = "\\" + zip_path.Trim (new char [2]{'\\',' '}) + "\\" + zipname + ".zip";
            }
            catch (Exception er)
            {
                fileNames = fileNames + "ZipWrong";
                ppp = ppp + er.Message;
            }
            // Both strings are logged at Error level on every call, including when they are empty.
            logger.Error(fileNames);
            logger.Error(ppp);
            // errInfo holds the per-file error messages, then "ZipWrong" and the zip exception
            // message if zipping failed. It is empty when everything succeeded.
            errInfo = fileNames + ppp;
            return zip_path;
        }
    }
}
