/*
 * Exports a unit's report data as a zip of XML files that can be downloaded. When ischild is
 * "true", Execute first refuses the export if any Stat_RptUnitSubmit row submitted by the uid has
 * a State other than "4". Otherwise SetXmlAndZip builds a time-stamped working directory named
 * after the unit and writes one XML file with schema for each table in the list. It then zips that
 * directory and returns the zip path. Execute reduces the path to its file name under
 * /modules/stat/doc/ and puts it in the view context.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.IO;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using NVelocity.Context;



namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// DownloadSDAction 的摘要说明。
    /// </summary>
    class DownloadSDAction : SolraDex.ezWeb.Controller.Action
    {
        public DownloadSDAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string uid = request["uid"];
            string cid = request["cid"];
            string ischild = request["ischild"];
            string msg = "";
            string filepath = "";
            string retpath = "";
            string nodeID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            if (ischild == "true")
            {
                string sql = "select * from Stat_RptUnitSubmit where submitUid = '" + (uid + "").Replace("'", "''") + "'";
                DataTable dt1 = DataSource.ExecuteQuery(sql);
                // The export stops at the first submitted row whose State is not "4" and puts
                // "false" as filePath. When no rows exist, the export goes ahead.
                if (dt1.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt1.Rows)
                    {
                        if (dr["State"] + "" != "4")
                        {
                            retpath = "false";
                            form.Ctx.Put("filePath", retpath);
                            return mapping.FindForward("success");
                        }
                    }
                }
            }
            // Brackets in cid are doubled because cid becomes part of bracketed table names.
            string safeCid = (cid + "").Replace("]", "]]");
            try
            {
                // The plain names choose special filters in SetXmlAndZip. The bracketed cid tables
                // fall to its general branch, which filters on uid.
                string[] tablename = { "Stat_RptUnits", "Stat_RptUnitRptRelate", "[Stat_RptData" + safeCid + "]", "[Stat_RptPostil" + safeCid + "]", "[Stat_RptComment" + safeCid + "]", "[Stat_RptCheckState" + safeCid + "]", "Stat_RptUnits_Hiber" };

                filepath = this.SetXmlAndZip(uid, ischild, ref tablename);
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            // Only a non-empty path from SetXmlAndZip fills the context. After an exception,
            // filepath stays empty and the view receives neither value.
            if (filepath != "")
            {

                if (msg != "") retpath = msg;
                // Only the last backslash-separated segment is kept. For example,
                // "...\modules\stat\doc\UnitA_t_d.zip" becomes "/modules/stat/doc/UnitA_t_d.zip".
                string[] strFilePath = filepath.Split('\\');
                int len = strFilePath.Length - 1;
                filepath = "/modules/stat/doc/" + strFilePath[len];
                form.Ctx.Put("retmessage", retpath);
                form.Ctx.Put("filePath", filepath);
            return mapping.FindForward("success");


            }

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 生成XML文件，并且压缩打包返回生成的压缩文件路径
        /// </summary>
        /// <param name="filename">单位ID</param>
        /// <param name="tablename">需要导出的视图或者表名</param>
        /// <returns></returns>
        public string SetXmlAndZip(string filename, string isChild, ref string[] tablename)
        {
            #region 组织数据
            // filename is the unit uid. Its quotes are doubled once here, and the result is reused
            // in every query below.
            filename = (filename + "").Replace("'", "''");
            string sql = "select RptName from Stat_RptUnits where Uid = '" + filename + "'";
            string unitname = DataSource.ExecuteScalar(sql) + "";
            string Dir = SolraDex.ezWeb.Constant.AppPath + @"modules\stat\doc\" + unitname;
            // The folder suffix is "_" plus the current time with colons changed to '-', then "_"
            // plus the period description.
            string xmlname = "_" + DateTime.Now.ToString().Replace(':', '-') + "_";
            string nodeID = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string systemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + ""; 
            string pid = System.Web.HttpContext.Current.Session["CurrentPid"] + "";
            string childUIDstr = "";
            string descresql = "select description from stat_rptNodePeriods where pid in (select pid from stat_rptUnits_Periods_R where uid='" + filename + "')";
            string description = DataSource.ExecuteScalar(descresql).ToString();
            xmlname += description;//加入时间段后缀
            // In child mode this fragment follows "in" and ends with "or A.uid=...". The filter
            // therefore also keeps the unit's own rows, and every query that uses it must alias
            // its table as A. Otherwise the fragment is a subquery that returns the uid only when
            // it belongs to the session's period.
            if (isChild == "true")
            {
                childUIDstr = "(  select u.uid from STAT_RPTUNITS as u " +
                   " left join Stat_RptUnits_Hiber as H on U.uid=H.dmcod and H.dmparentcod='" + filename + "' " +
                   " left join Stat_RptUnitSubmit on Stat_RptUnitSubmit.uid = U.uid " +
                   " where H.dmcod is not null and U.uid in (select uid from Stat_RptUnits_Periods_R " +
                   " where pid ='" + pid + "' ) " +
                 " or U.uid in (select uid from Stat_RptUnitSubmit as B where B.submitUid='" + filename + "' ) " +//获取所填报的上级单位
                   " ) or A.uid='" + filename + "'";
            }
            else
            {
                childUIDstr = "(select u.uid from STAT_RPTUNITS as u " +
                   " where u.uid in (select uid from Stat_RptUnits_Periods_R" +
                   " where pid = '"+pid+"') and u.uid = '"+filename +"')";

            }
            // Any existing folder with the same name is removed before it is recreated, so only
            // the tables exported now end up in the zip.
            Dir += xmlname;
            int lenValue = 0;
            //删除临时目录下相应的临时文件
            if (System.IO.Directory.Exists(Dir))
            {
                System.IO.Directory.Delete(Dir, true);
            }
            //创建临时目录
            SolraDex.BAP.Util.FileUtil.CreateDirectory(Dir);
            //设置临时目录为读写等属性
            DirectoryInfo diSub = new DirectoryInfo(Dir);
            diSub.Attributes = FileAttributes.Normal;
            System.IO.File.SetAttributes(Dir, FileAttributes.Normal);
            //获取传递过来的需要导出的表视图名称数组的长度
            lenValue = tablename.Length;

            //循环表视图名称数组
            for (int k = 0; k < lenValue; k++)
            {  //获取对应表视图中uid为传递过来值的所有数据
                string wheresql = "";
                // The branch is chosen by exact lowercase name, so the bracketed cid table names
                // always reach the final else.
                if (tablename[k].ToLower() == "stat_rptunits")
                {
                    //单位管理数据
                    if (isChild == "false")
                    {
                        wheresql = "select A.* from " + tablename[k] + " A left join Stat_RptUnits_Periods_R as B on A.uid = B.uid where A.Uid = '" + filename + "' and B.nodeid='" + nodeID + "'";
                    }
                    else
                    {
                        wheresql = " select A.* from stat_rptunits A where A.uid in" + childUIDstr;
                    }

                }
                else if (tablename[k].ToLower() == "stat_rptunits_periods_r")
                {
                    //单位时间段相关数据
                    if (isChild == "false")
                    {
                        wheresql = "select * from stat_rptunits_periods_r  where uid = '" + filename + "' and nodeid ='" + nodeID + "'";
                    }
                    else
                    {
                        wheresql = "select * from stat_rptunits_periods_r A where A.uid in " + childUIDstr;

                    }
                }
                else if (tablename[k].ToLower() == "stat_rptunits_hiber") 
                {
                    //统计单位的树形数据，这其中包括了，上级单位填报时填报下级单位的情况
                    //还有就是本单位的树形数据，为了在导入时，可以及时的刷新到主库的树形数
                    //据中。
                    if (isChild == "false") 
                    {
                        // Outside child mode, only the unit's own hierarchy row is exported, and
                        // only when the unit is in the session's period and node.
                        wheresql = "select H.* from Stat_RptUnits_Hiber as H WHERE  H.DMCOD IN (SELECT UID FROM STAT_RPTunits where uid in (select uid from Stat_RptUnits_Periods_R as R " +
                                    " where R.PID='" + pid + "' and R.nodeid ='" + nodeID + "') and H.Dmcod = '" + filename + "') ";
                    }
                    else 
                    {
                        // In child mode, hierarchy rows are exported for every unit in the period
                        // and node, plus the rows for units that submitted to this uid, subject to
                        // the dmparentcod condition.
                        wheresql = "select H.* from Stat_RptUnits_Hiber as H WHERE  H.DMCOD IN (SELECT UID FROM STAT_RPTunits where uid in (select uid from Stat_RptUnits_Periods_R as R " +
                              " where R.PID='" + pid + "' and R.nodeid ='" + nodeID + "'))" +
                              "OR H.DMCOD IN (SELECT UID FROM STAT_RptUNITSUBMIT WHERE SUBMITUID='"+filename+"' and H.dmparentcod <> '00000000-0000-0000-0000-000000000000') ";
                    }
                  
                }
                else if (tablename[k].ToLower() == "stat_rptunitrptrelate")
                {
                    //单位加入其他上级单位的表格关联信息
                    wheresql = "select * from Stat_RptUnitRptRelate A where A.uid in " + childUIDstr;

                }
                else
                {
                    wheresql = "select * from " + tablename[k] + " A where A.uid in " + childUIDstr;

                }
                // The returned table must belong to a DataSet, because the DataSet is what writes
                // the XML.
                DataTable dt = DataSource.ExecuteQuery(wheresql);

                //获取该表格的所有数据集
                DataSet myds = dt.DataSet;
                //获得数据集的xml
                string xmlStr = myds.GetXml();
                //创建xml文件
                string s = SolraDex.ezWeb.Constant.AppPath + @"modules\stat\doc\" + unitname + xmlname + "\\" + tablename[k] + ".xml";
                // The schema is written with the data, and each file is named after its table,
                // brackets included.
                myds.WriteXml(s, XmlWriteMode.WriteSchema);


            }
            string zippath = SolraDex.ezWeb.Constant.AppPath + @"modules\stat\doc\" + unitname + xmlname + ".zip";
            // ZipUtil is configured through its static ServerDir, so ServerDir must be set before
            // ZipFolder is called.
            ZipUtil.ServerDir = SolraDex.ezWeb.Constant.AppPath + @"modules\stat\doc\" + unitname + xmlname + "\\";
            ZipUtil.ZipFolder(SolraDex.ezWeb.Constant.AppPath + @"modules\stat\doc\" + unitname + xmlname, zippath);
            return zippath;
        }
    #endregion
    }
}
