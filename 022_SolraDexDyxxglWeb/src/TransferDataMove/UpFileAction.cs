/*
 * Receives an uploaded zip of transfer-out data, unpacks it into a new folder under DataImport and
 * prepares its XML for import. The tick count and the file's base name are returned as
 * Page_FileName, which GetFileData and ImportPersonAction later take as their file name. updateXml
 * links each person in A01_Agent.xml to an organisation, marks whether one was found, and copies
 * the links into A01.xml.
 */
using System;
using Aspose.Cells;
using System.Data;
using SolraDex.DataMove.Data;
using System.IO;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;


namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class UpFileAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string FileName = "noFile";

            HttpFileCollection HFC = request.Files;
            string appath = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";

            #region 不可删

            // The tick count is appended to the base path with no separator, so it prefixes both
            // the zip name and the folder name.
            string tmpfilename = DateTime.Now.Ticks.ToString();
            appath += tmpfilename;
            #endregion
            // With no file, success is forwarded without Page_FileName.
            if (HFC.Count > 0)
            {
                HttpPostedFile f = HFC[0];
                string filename = f.FileName;
                //取得文件名
                filename = filename.Substring(Math.Max(filename.LastIndexOf("\\"), filename.LastIndexOf("/")) + 1);

                filename = Path.GetFileNameWithoutExtension(filename);

                // For example, ticks 637000 and upload data.zip give DataImport\637000data.zip,
                // unpacked to DataImport\637000\data\.
                FileName = appath + filename + ".zip";
                if (!Directory.Exists(SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\"))
                {
                    Directory.CreateDirectory(SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\");
                }

                f.SaveAs(FileName);
                string[] ss = new string[2];
                ss[0] = FileName;
                ss[1] = appath + "\\" + filename + "\\";
                // An unzip failure is swallowed, and the steps below then run on whatever the
                // folder holds.
                try
                {
                    CompressData cd = new CompressData();
                    cd.UnZip(ss);
                }
                catch (Exception)
                {

                }

                //加载xml
                try
                {
                    // Any exception while CheckAgent reads the folder or updateXml rewrites its
                    // files sets Page_FileName to error instead of the folder name.
                    CheckAgent ca = new CheckAgent(ss[1].ToString());
                    ca.FromXML();
                    updateXml(appath + "\\" + filename + "\\");
                    form.Ctx.Put("Page_FileName", tmpfilename + "/" + filename);


                }
                catch (Exception)
                {
                    form.Ctx.Put("Page_FileName", "error");

                }



            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Works in two passes over A01_Agent.xml. The first checks each non-empty BJXA0112 against
        /// d01.d00: a hit stores d0101 as 原党组织名称, and a miss clears both. The second adds isexsist
        /// if missing, sets TRUE for rows still linked, and otherwise reuses the a01 person's
        /// bjxa0112 when it joins a d01 row with a non-blank d0101, else FALSE. Links are gathered
        /// in byinfo as code=d00 or code= for Update_A01.
        /// </summary>
        private void updateXml(string path)
        {
            //1检查A01_Agent原单位指向
            string byinfo = "";

            DataSet dsAgent = new DataSet();

            dsAgent.ReadXml(path + "A01_Agent.xml", System.Data.XmlReadMode.ReadSchema);

            DataSet dsA01 = new DataSet();
            dsA01.ReadXml(path + "A01.xml", System.Data.XmlReadMode.ReadSchema);

            for (int i = 0; i < dsAgent.Tables[0].Rows.Count; i++)
            {
                if (dsAgent.Tables[0].Rows[i]["BJXA0112"] == System.DBNull.Value || dsAgent.Tables[0].Rows[i]["BJXA0112"].ToString() == "")
                    continue;
                // Single quotes in the value are doubled before the lookup.
                DataTable dt = DataSource.ExecuteQuery("select * from d01 where d00='" + dsAgent.Tables[0].Rows[i]["BJXA0112"].ToString().Replace("'", "''") + "'");
                if (dt.Rows.Count > 0)
                {
                    byinfo += dsAgent.Tables[0].Rows[i]["编码"].ToString() + "=" + dt.Rows[0]["d00"].ToString() + ",";
                    dsAgent.Tables[0].Rows[i]["原党组织名称"] = dt.Rows[0]["d0101"].ToString();;
                    dsAgent.Tables[0].Rows[i]["BJXA0112"] = dt.Rows[0]["d00"].ToString();
                }
                else
                {
                    byinfo += dsAgent.Tables[0].Rows[i]["编码"].ToString() + "=,";
                    dsAgent.Tables[0].Rows[i]["原党组织名称"] = "";
                    dsAgent.Tables[0].Rows[i]["BJXA0112"] = DBNull.Value;

                }
            }
            DataTable t1 = dsAgent.Tables[0];
            if (!t1.Columns.Contains("isexsist"))
            {
                DataColumn dc = new DataColumn("isexsist", typeof(string));
                t1.Columns.Add(dc);
            }
            for (int i = 0; i < t1.Rows.Count; i++)
            {
                if (t1.Rows[i]["BJXA0112"].ToString().Trim().Length > 0)
                {
                    t1.Rows[i]["isexsist"] = "TRUE";
                }
                else
                {
                    // The left join keeps the a01 row even without a matching d01, so dt has rows
                    // while d0101 is blank.
                    DataTable dt = DataSource.ExecuteQuery("select *,d0101,d00 from a01 left join d01 on d01.d00=a01.bjxa0112 where a00 ='" + t1.Rows[i]["编码"].ToString().Replace("'", "''") + "'");
                    if (dt.Rows.Count > 0)
                    {
                        if (dt.Rows[0]["d0101"].ToString().Trim().Length > 0)
                        {
                            byinfo += t1.Rows[i]["编码"].ToString() + "=" + dt.Rows[0]["BJXA0112"].ToString() + ",";
                            t1.Rows[i]["原党组织名称"] = dt.Rows[0]["d0101"].ToString();
                            t1.Rows[i]["BJXA0112"] = dt.Rows[0]["BJXA0112"].ToString();
                            t1.Rows[i]["isexsist"] = "TRUE";
                        }
                        else
                        {
                            byinfo += t1.Rows[i]["编码"].ToString() + "=,";
                            t1.Rows[i]["原党组织名称"] = "";
                            t1.Rows[i]["BJXA0112"] = DBNull.Value;
                            t1.Rows[i]["isexsist"] = "FALSE";
                        }
                    }
                    else
                    {
                        // A person not in a01 gets FALSE but adds nothing to byinfo, so A01.xml
                        // keeps its value for that row.
                        t1.Rows[i]["isexsist"] = "FALSE";
                    }
                }

            }


            // A01_Agent.xml is saved before byinfo goes to Update_A01, which rewrites A01.xml in
            // the same folder.
            dsAgent.WriteXml(path + "A01_Agent.xml", System.Data.XmlWriteMode.WriteSchema);
            SolraDex.DataMove.Data.CommonsMethod.GetLastSignDelete(ref byinfo, ",");
            ImportPersonAction ia = new ImportPersonAction();
            ia.Update_A01(byinfo, path);
        }
    }
}
