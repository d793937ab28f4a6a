/*
 * Takes an uploaded zip of report data and imports it for the first top-level reporting unit of
 * the session's current period. If isOld is "New", the zip is saved and unpacked, its year is
 * checked, and each XML table is loaded through LeadOutTemplateInfoAction.UpdateDB2 inside one SQL
 * transaction. Any other isOld value hands the saved zip to ImportOldDataClass.G_ImportData
 * instead. Every outcome, success or failure, is reported to the view through the "emessage"
 * context entry and the same "success" forward. The session must already hold NODE_ID, SYSTEM_ID
 * and CurrentPid.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;

using SolraDex.ezWeb;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Web.Util;

using System.Collections;
using JbImportData;
using SolraDex.Stat.Web.DingZhi;
using NVelocity.Context;


namespace SolraDex.Stat.Web.MeldaLin
{
	class AcceptDataAction : Action
	{
		public AcceptDataAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form,ActionMapping mapping)
		{			
            string message = "";
            string Uid = request["Uid"]??"";
            string Cid = request["Cid"]??"";
            string isOld = request["isOld"]??"";
            string gkdmcod = request["gkdmcod"]??"";
            // Appending "" turns a missing session value into an empty string instead of null, and
            // the same holds for SYSTEM_ID below.
            string NodeId = System.Web.HttpContext.Current.Session["NODE_ID"]+"";
            string systemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"]+"";//接收前需要选择系统


            AbstractContext context = (AbstractContext)form.Ctx;
            context.Put("SystemId",systemID);
            // The JB02 rows for the current node are handed to the view as GKDt, whatever the rest
            // of the request does.
            string strplsql = "select * from JB02 where NodeId='" + NodeId + "'";
            DataTable dt = DataSource.ExecuteQuery(strplsql);
            context.Put("GKDt",dt);

            string searchSql = "SELECT * FROM STAT_RPTUNITS A LEFT JOIN STAT_RPTUNITS_HIBER B "
                + "ON A.UID=B.DMCOD WHERE 1=1 AND B.DMPARENTCOD='00000000-0000-0000-0000-000000000000' "
                + "AND A.UID IN(select uid from stat_rptunits_periods_r where pid ='" + System.Web.HttpContext.Current.Session["CurrentPid"] + "') " +
                "order by uorder ";
            //默认改为第一个  //用户Uid
            DataTable unitDt = DataSource.ExecuteQuery(searchSql);
            // Without any unit bound to the current period there is nothing to import into, so the
            // request stops here.
            if (unitDt.Rows.Count == 0)
            {
                context.Put("emessage", "当前期次没有报送单位");
                return mapping.FindForward("success");
            }
            // The first unit in uorder becomes the target of the import and is passed to both
            // import paths.
            string strUid = unitDt.Rows[0]["Uid"]+"";
            string strCid = System.Web.HttpContext.Current.Session["CurrentPid"]+"";
            string Cidd = "";
            //如果没有上传文件,就提示
            if(request.Files.Count==0)
            {
                message = "请选择文件";
                context.Put("emessage",message);
				return mapping.FindForward("success");
            }
            else
            {
                HttpPostedFile files = request.Files[0];
                string fileNameWithoutPath = System.IO.Path.GetFileName(files.FileName);//不带路径的文件名称
                if (fileNameWithoutPath == "")
                {
                    message = "请选择文件";
                    context.Put("emessage", message);
                    return mapping.FindForward("success");
                }
                else
                {
                    // The extension is everything after the last dot. For "data.zip", index is 4
                    // and Substring(5, 3) gives "zip". A name without a dot gives index -1, so the
                    // whole name is compared.
                    int index = fileNameWithoutPath.LastIndexOf('.');
                    string extionName = fileNameWithoutPath.Substring(index + 1, fileNameWithoutPath.Length - index - 1);
                    if (extionName.ToLower() != "zip")
                    {
                        message = "请选择后缀名为zip的文件";
                        context.Put("emessage", message);
                        return mapping.FindForward("success");
                    }
                    else
                    {
                        LeadOutTemplateInfoAction leadOutTemplateInfoAction = new LeadOutTemplateInfoAction();

                        // The connection is opened only in the "New" branch. The old-data branch
                        // uses only its connection string.
                        SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);  //得到数据连接串
                        #region 生成xml方式
                        if (isOld == "New")
                        {
                            try
                            {
                                //得到文件名不带扩展名的字符串，作为文件夹的名称
                                string floderName = fileNameWithoutPath.Replace(".zip", "");
                                // The folder is named after the zip without ".zip", so "data.zip"
                                // unpacks into AcceptData\data. Replace is case-sensitive, so a
                                // name ending in ".ZIP" passes the check above but keeps its
                                // extension in the folder name.
                                string physicFloderPath = SolraDex.ezWeb.Constant.AppPath + "modules\\stat\\doc\\AcceptData\\" + floderName + "";
                                if (!System.IO.Directory.Exists(physicFloderPath))
                                {
                                    SolraDex.BAP.Util.FileUtil.CreateDirectory(physicFloderPath);
                                }
                                string savePath = System.IO.Path.Combine(SolraDex.ezWeb.Constant.AppPath, "modules\\stat\\doc\\AcceptData");
                                savePath = System.IO.Path.Combine(savePath, fileNameWithoutPath);
                                // The zip is stored beside its folder in AcceptData and then
                                // unpacked into that folder.
                                files.SaveAs(savePath);

                                //把文件合成成一个目录
                                leadOutTemplateInfoAction.UnZipFile(savePath, physicFloderPath);

                                string xmlName = "";
                                // Only files directly in the folder are listed. Subfolders inside
                                // the zip are not searched.
                                string[] myFileNames = System.IO.Directory.GetFiles(physicFloderPath);
                                ArrayList myArrayList = new ArrayList();
                                for (int i = 0; i < myFileNames.Length; i++)
                                {
                                    // Splitting on both separators and taking the last piece gives
                                    // the bare file name, which is lower-cased with ".xml" removed
                                    // to get the table name.
                                    string[] tmpArray = myFileNames[i].Split('\\', '/');
                                    int leng = tmpArray.Length - 1;
                                    string name = tmpArray[leng].ToLower().Replace(".xml", "");
                                    // The stat_rptunits file is held back here and inserted at
                                    // position 0 below, so it is always the first file processed.
                                    // If the zip has no such file, an empty string takes that
                                    // slot.
                                    if (name == "stat_rptunits")
                                    {
                                        xmlName = myFileNames[i];
                                    }

                                    else if (name == "stat_rptunitrptrelate")
                                    {
                                        DataSet dataSet = new DataSet();
                                        dataSet.ReadXml(myFileNames[i], XmlReadMode.InferSchema);//InferSchema根据数据推断架构
                                        DataTable dataTable = dataSet.Tables[0];
                                        // The year (Cid) comes from the first row of the relate
                                        // file. If that file is absent, Cidd stays empty and
                                        // matches only an empty Cid parameter.
                                        Cidd = dataTable.Rows[0]["Cid"]+"";
                                        myArrayList.Add(myFileNames[i]);
                                    }
                                    else
                                    {
                                        myArrayList.Add(myFileNames[i]);
                                    }
                                }
                                myArrayList.Insert(0,xmlName);
                                // Data for a year other than the requested Cid is rejected before
                                // anything is written.
                                if (Cidd != Cid)
                                {
                                    message = "接收数据的年度错误，接收失败！";
                                    context.Put("emessage", message);
                                    return mapping.FindForward("success");
                                }
                                else
                                {
                                    // All table loads share one command and one transaction, so
                                    // the import is committed or rolled back as a whole.
                                    conn.Open();
                                    SqlCommand exe = conn.CreateCommand();
                                    SqlTransaction tx = conn.BeginTransaction();
                                    exe.Connection = conn;
                                    exe.Transaction = tx;
                                    try
                                    {

                                        for (int fileIndex = 0; fileIndex < myArrayList.Count; fileIndex++)
                                        {
                                            string[] tmpArray = myArrayList[fileIndex].ToString().Split('\\', '/');
                                            int leng = tmpArray.Length - 1;
                                            string name = tmpArray[leng].ToLower().Replace(".xml", "");
                                            // These two tables are left untouched by this import.
                                            if (name != "stat_rptunitsubmit" && name != "stat_rptunits_periods_r")
                                            {
                                                // Each XML file is written under the target unit,
                                                // the gkdmcod parameter, the current period and the
                                                // node.
                                                leadOutTemplateInfoAction.UpdateDB2(conn, exe, name, myArrayList[fileIndex] + "", strUid, gkdmcod, strCid, NodeId);
                                            }
                                        }
                                        tx.Commit(); 

                                    }
                                    catch (Exception er)
                                    {
                                        // When a load fails, the transaction is rolled back and
                                        // the error is shown. If the rollback itself throws, its
                                        // message is shown instead.
                                        try
                                        { 
                                            tx.Rollback();
                                            context.Put("emessage", er.Message);
                                            return mapping.FindForward("success");
                                        }
                                        catch(Exception ee)
                                        {
                                            context.Put("emessage", ee.Message);
                                            return mapping.FindForward("success");
                                        }
                                    }
                                    finally
                                    {
                                        // The connection is closed here even when the catch block
                                        // has already returned.
                                        conn.Close();
                                    }

                                    // Only for system 2015: once the import is committed, a
                                    // UnitType of 1 is changed to 2 for the target unit.
                                    if (systemID == "2015")
                                    {
                                        //如果是2015年,则判断是否有调剂单位
                                        string strType = "select UnitType from stat_rptunits where Uid = '" + strUid + "'";
                                        string UnitType = DataSource.ExecuteQuery(searchSql).Rows[0]["UnitType"] + "";
                                        if (UnitType == "1")
                                        {
                                            //说明引用单位是正常的且调剂的,即要变为调剂过来的单位2
                                            string strU = "update stat_rptunits set UnitType = 2 " +
                                                    "where Uid = '" + strUid + "'";
                                            DataSource.ExecuteNonQuery(strU);
                                        }
                                    }
                                }
                            }
                            catch (Exception er)
                            {
                                context.Put("emessage", er.Message);
                                return mapping.FindForward("success");
                            }
                        }
                        #endregion
                        #region 旧数据方式
                        else
                        {
                            //旧方式
                            JbImportData.ImportOldDataClass jicl = new ImportOldDataClass();
                            // The OLE DB provider settings are prefixed to the SQL connection
                            // string to form the DSN for the old importer.
                            string dsn ="Provider=SQLOLEDB.1;Persist Security Info=false;"+ conn.ConnectionString;//这里格式要求如此,否则会出错
                            // The old importer receives the current period id from the session,
                            // not the year read in the new path.
                            string strdysj = strCid;
                            string path = System.IO.Path.Combine(System.IO.Path.Combine(SolraDex.ezWeb.Constant.AppPath, "modules\\stat\\doc\\acceptData"), fileNameWithoutPath);
                            // The old path needs a template year. The check comes before the file
                            // is saved, so nothing is written without one.
                            if (Cid == "")
                            {
                                context.Put("emessage", "请选择模板");
                                return mapping.FindForward("success");
                            }
                            else
                            {
                                try
                                {
                                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                                    files.SaveAs(path);
                                    // All arguments are passed by ref. A false return is reported
                                    // as a failed import, and exceptions are reported by their
                                    // message.
                                    bool Isimport = jicl.G_ImportData(ref strdysj, ref NodeId, ref systemID, ref Cid, ref dsn, ref path, ref strUid);
                                    if (!Isimport)
                                    {
                                        context.Put("emessage", "数据接收失败");
                                        return mapping.FindForward("success");
                                    }
                                }
                                catch (Exception er)
                                {
                                    context.Put("emessage", er.Message);
                                    return mapping.FindForward("success");
                                }
                            }
                        }
                        #endregion
                        // Reached only when neither branch has returned early, so this message
                        // means the import went through.
                        context.Put("emessage", "数据接收成功");
                        return mapping.FindForward("success");
                    }
                }
            }
        }
    }
}
