/*
 * Imports people transferred out, from a folder that UpFileAction unpacked under DataImport.
 * Execute writes the organisation choices sent in bjxa0112 into A01.xml and then A01_Agent.xml,
 * and stops while any A01_Agent row has an empty 原党组织名称. It then splits the file's person codes
 * into those already in a01 and new ones, and passes the folder, the table list from getTable and
 * both code lists to ImportEngine.ImportOutOfSystem. Update_A01 and Update_A01_aAgent are public
 * so GetFileData and UpFileAction can reuse them on the same files.
 */
using System;
using Aspose.Cells;
using System.Data;
using SolraDex.DataMove.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;


namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class ImportPersonAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// This is the root of the extracted import folders; Execute appends the request's filename
        /// and a backslash.
        /// </summary>
        private string path = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string filename = WebCommon.GetContextValue(form, request, "filename");
            // A filename with a .. segment, split on either slash, ends the request with result
            // false.
            if (Array.IndexOf(filename.Split('\\', '/'), "..") >= 0)
            {
                form.Ctx.Put("result", false);
                return mapping.FindForward("success");
            }
            string fullpath = path + filename + "\\";

            string bjxa0112Info = WebCommon.GetContextValue(form, request, "bjxa0112");
            bool flag = Update_A01(bjxa0112Info, fullpath);
            // Runs only when A01.xml was written, and the combined flag decides whether the import
            // goes ahead.
            if (flag)
                flag = Update_A01_aAgent(bjxa0112Info, fullpath);
            string A00Ids = getA00Ids(bjxa0112Info, true);
            string A00Ids2 = getA00Ids(bjxa0112Info, false);
            if (flag)
            {
                // A row with an empty 原党组织名称 makes this false, which reaches the page as result
                // SHORT rather than true or false.
                if (Check_A01_Agent(fullpath))
                {

                    // GetRuleTable returns null for an empty rule, so dt1 is null here.
                    DataTable dt1 = GetRuleTable("");
                    string inserta00str = "";
                    string updatea00str = "";
                    GetInfoFromFile(fullpath, ref inserta00str, ref updatea00str);

                    // Each run writes to a log named with the current tick count, first the new
                    // codes and then the existing ones.
                    WriteLog wl = new WriteLog("人员调出导入" + DateTime.Now.Ticks.ToString());
                    wl.WriteLoge(inserta00str);
                    wl.WriteLoge(updatea00str);
                    flag = ImportEngine.ImportOutOfSystem(fullpath, dt1, getTable(fullpath), updatea00str, inserta00str, wl, "", "", "", "");
                    form.Ctx.Put("result", flag);
                }
                else
                    form.Ctx.Put("result", "SHORT");
            }
            else
                form.Ctx.Put("result", flag);

            return mapping.FindForward("success");
        }
        /// <summary>
        /// Sorts every 编码 in A01_Agent.xml by whether a01 already has a row with that a00, running
        /// one query per row. For example, codes 1, 2 and 3 with only 2 in a01 give updatea00 2 and
        /// inserta00 1 and 3, each comma-joined. Both ref strings are reset first.
        /// </summary>
        private void GetInfoFromFile(string path, ref string inserta00, ref string updatea00)
        {
            DataSet ds = new DataSet();
            inserta00 = "";
            updatea00 = "";
            ds.ReadXml(path + ("A01_Agent.xml"), System.Data.XmlReadMode.ReadSchema);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataTable dt = DataSource.ExecuteQuery("select  * from a01 where a00='" + ds.Tables[0].Rows[i]["编码"].ToString().Replace("'", "''") + "'");
                if (dt.Rows.Count > 0)
                {
                    updatea00 += ds.Tables[0].Rows[i]["编码"].ToString() + ",";

                }
                else
                {
                    inserta00 += ds.Tables[0].Rows[i]["编码"].ToString() + ",";
                }
            }
            SolraDex.DataMove.Data.CommonsMethod.GetLastSignDelete(ref updatea00, ",");
            SolraDex.DataMove.Data.CommonsMethod.GetLastSignDelete(ref inserta00, ",");
        }
        /// <summary>
        /// Collects the first part of each comma-separated id=value=flag entry whose third part is
        /// TRUE when isexsist is true, or FALSE when it is false, ignoring case. For example,
        /// 1=a=TRUE,2==false with isexsist false gives 2. Entries with a blank id are skipped, and
        /// a non-blank id with fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        private string getA00Ids(string byInfo, bool isexsist)
        {
            string[] bys = byInfo.Split(new char[] { ',' });
            string A00Ids = "";
            if (bys.Length > 0)
            {
                for (int i = 0; i < bys.Length; i++)
                {
                    string a00Id = bys[i].Split(new char[] { '=' })[0];
                    if (a00Id.Trim().Length > 0)
                    {
                        if (bys[i].Split(new char[] { '=' })[2].ToUpper() == "TRUE" && isexsist)
                        {
                            A00Ids+=a00Id+",";
                            
                        }
                        if (bys[i].Split(new char[] { '=' })[2].ToUpper() == "FALSE" && !isexsist)
                        {
                            A00Ids+=a00Id+",";
                        }
                    }
                }
                

            }
            SolraDex.DataMove.Data.CommonsMethod.GetLastSignDelete(ref A00Ids,",");
            return A00Ids;


        }
       

        /// <summary>
        /// Builds a comma-joined list of the TblCod values in A01Info_Agent.xml that the query also
        /// returns: tables with iscandel 0, grpCod A or C, and a field linked to the session's
        /// SYSTEM_ID. The list follows the file's row order and keeps duplicates. For example, file
        /// rows A01, B05, A06 against a query returning A01 and A06 give A01,A06. An empty file or
        /// query gives an empty string.
        /// </summary>
        private string getTable(string fullpath)
        {
            DataSet t11 = new DataSet();
            t11.ReadXml(fullpath + ("A01Info_Agent.xml"), System.Data.XmlReadMode.Auto);
            string sql = "select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = 'A' or grpCod = 'C') "
            + "and tblcod in " +
            "(select distinct tblcod  from s_FieldsDefine where id in " +
            "(select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"] + "'))  " + "order by grpcod";
            DataTable DT2 = DataSource.ExecuteQuery(sql);
            string ID = "";
            if (t11.Tables.Count > 0 && t11.Tables[0].Rows.Count > 0 && DT2.Rows.Count > 0)
            {
                int NowValue = 0;
                for (int i = 0; i < t11.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < DT2.Rows.Count; j++)
                    {
                        string baseid = t11.Tables[0].Rows[i]["TblCod"].ToString();
                        string sysid = DT2.Rows[j]["TblCod"].ToString();
                        if (baseid == sysid)
                        {
                            NowValue += 1;
                            // NowValue counts matches so that only the first one is written
                            // without a leading comma.
                            if (NowValue == 1)
                            {
                                ID += baseid;
                            }
                            else
                            {
                                ID += "," + baseid;
                            }
                        }

                    }
                }
            }

            return ID;

        }

        #region 更新原单位信息A01

        /// <summary>
        /// Applies comma-separated code=org entries to A01_Agent.xml. For each entry, the first row
        /// whose 编码 equals the code gets bjxa0112 set to org, or to Guid.Empty when org is blank.
        /// When partymana has a row with dmcod equal to org, its dmcpt becomes 原党组织名称. Parts after
        /// the second are ignored, so id=org=TRUE entries work too. Returns false only when writing
        /// the file back fails.
        /// </summary>
        public bool Update_A01_aAgent(string byInfo, String fullpath)
        {
            DataSet ds = new DataSet();
            try
            {
                // A failed read is swallowed and leaves ds with no tables; the loop is then
                // skipped and the empty DataSet is still written back.
                ds.ReadXml(fullpath + "\\A01_Agent.xml", System.Data.XmlReadMode.ReadSchema);
            }
            catch { }
            string[] bys = null;
            if (byInfo != "" || byInfo != null)
            {
                string obj = byInfo;
                bys = obj.Split(new char[] { ',' });
            }
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < bys.Length; j++)
                    {
                        string[] obj = bys[j].Split(new char[] { '=' });

                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            if (obj[0] == ds.Tables[0].Rows[i]["编码"].ToString())
                            {
                                if (obj[1].Trim().Length == 0)
                                {
                                    ds.Tables[0].Rows[i]["bjxa0112"] = System.Guid.Empty;
                                }
                                else
                                {
                                    ds.Tables[0].Rows[i]["bjxa0112"] = obj[1];
                                    if (obj[1].Trim().Length > 0)
                                    {
                                        DataTable Partyorg = DataSource.ExecuteQuery("select * from partymana where dmcod='" + obj[1].Replace("'", "''") + "'");

                                        if (Partyorg.Rows.Count > 0)
                                        {
                                            ds.Tables[0].Rows[i]["原党组织名称"] = Partyorg.Rows[0]["dmcpt"].ToString();
                                        }
                                    }

                                }
                                // Only the first row with the code is changed, so a duplicated 编码
                                // keeps its later rows as they were.
                                break;
                            }
                        }
                    }
                }
            }


            try
            {
                ds.WriteXml(fullpath + "\\A01_Agent.xml", System.Data.XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }

        }
        #endregion

        #region 检查数据是否存在未修改数据
        /// <summary>
        /// Returns false when any row of A01_Agent.xml has 原党组织名称 equal to an empty string, and
        /// true otherwise. If the file cannot be read, the exception is swallowed and Tables[0]
        /// then throws, because no table was loaded.
        /// </summary>
        public bool Check_A01_Agent(string fullpath)
        {
            DataSet ds = new DataSet();
            try
            {
                ds.ReadXml(fullpath + "\\A01_Agent.xml", System.Data.XmlReadMode.ReadSchema);

            }
            catch { }




            if (ds.Tables[0].Select("原党组织名称 =''", "").Length > 0)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region 更新原单位信息A01
        /// <summary>
        /// Matches rows the same way as Update_A01_aAgent, but on A01.xml keyed by the a00 column,
        /// and looks up no organisation name. The first matching row gets the entry's value as
        /// bjxa0112, or Guid.Empty when the value is blank. For example, 1001=X,1002= links 1001 to
        /// X and sets 1002 to Guid.Empty.
        /// </summary>
        public bool Update_A01(string byInfo, String fullpath)
        {
            DataSet ds = new DataSet();
            try
            {
                // A failed read is swallowed, so ds is written back with no tables.
                ds.ReadXml(fullpath + "\\A01.xml", System.Data.XmlReadMode.ReadSchema);

            }
            catch { }
            string[] bys = null;
            if (byInfo != "" || byInfo != null)
            {
                string obj = byInfo;
                bys = obj.Split(new char[] { ',' });
            }
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < bys.Length; j++)
                    {
                        string[] obj = bys[j].Split(new char[] { '=' });

                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            if (obj[0] == ds.Tables[0].Rows[i]["a00"].ToString())
                            {
                                if (obj[1].Trim().Length == 0)
                                {
                                    ds.Tables[0].Rows[i]["bjxa0112"] = System.Guid.Empty;
                                }
                                else
                                {
                                    ds.Tables[0].Rows[i]["bjxa0112"] = obj[1];
                                }
                                break;
                            }
                        }
                    }
                }
            }


            try
            {
                ds.WriteXml(fullpath + "\\A01.xml", System.Data.XmlWriteMode.WriteSchema);
                return true;
            }
            catch
            {
                return false;
            }

        }
        #endregion

        /// <summary>
        /// Turns comma-separated tblcod=fldcod=flag=defined entries into a Rule table with those
        /// four string columns, one row per entry; e.g. A01=A0101=1=x gives one row. A blank rule
        /// returns null, and an entry with fewer than four parts throws IndexOutOfRangeException.
        /// </summary>
        private DataTable GetRuleTable(string rule)
        {
            if (rule.Trim().Length == 0)
                return null;

            string[] contextStr = rule.Split(new char[] { ',' });

            //table
            DataTable dt = new DataTable("Rule");

            //tblcod
            DataColumn dc = new DataColumn("tblcod", typeof(string));
            dt.Columns.Add(dc);

            //fldcod
            dc = new DataColumn("fldcod", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("flag", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("defined", typeof(string));
            dt.Columns.Add(dc);

            for (int i = 0; i < contextStr.Length; i++)
            {
                string[] obj = contextStr[i].Split(new char[] { '=' });

                DataRow dr = dt.NewRow();
                dr[0] = obj[0];
                dr[1] = obj[1];
                dr[2] = obj[2];
                dr[3] = obj[3];
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }

}
