/*
 * Sorts the comma-separated person ids from the strA00s request field into groups by querying the
 * DBConStrGZW database. Ids matched by the first or second query go to one group, ids matched by
 * the third go to a second group, and the names of the rest are only reported. It then calls
 * CreateConnToSGGB, runs one import procedure per non-empty group, and calls exportPhone with
 * every submitted id. The result message goes into form.Ctx under "strA00s", and the action
 * forwards to "success".
 */
using System;
using System.Web;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class GzwRenyuanImportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strA00s = request["strA00s"] == null ? "" : request["strA00s"];
            string strRemoteServer = ConfigurationSettings.AppSettings["GZWRemoteServer"];
            //公务员数据库链接          
            string strGWYConn =ConfigurationSettings.AppSettings["DBConStrGZW"];
            SqlConnection myConn = new SqlConnection(strGWYConn);
            string strRemoteLogin="";
            string strRuser="";
            string strRpwd="";
            string GBDBName="";
            // When present, the setting needs four comma-separated parts. The first three feed
            // CreateConnToSGGB, and the fourth is the @strDBName passed to both import procedures.
            if(strRemoteServer!=null)
            {
                strRemoteLogin=strRemoteServer.Split(',')[0];
                strRuser=strRemoteServer.Split(',')[1];
                strRpwd=strRemoteServer.Split(',')[2];
                GBDBName=strRemoteServer.Split(',')[3];
            }
            // strA00_a and strA00_b collect ids for the two import procedures, strA01Name collects
            // the names of matched people, and strA00 collects names, not ids, of people matched
            // by none of the three queries.
            string strSQL = "";
            string strA00 = "";
            string strA00_a = "";
            string strA00_b = "";
            string strA01Name = "";

            string[] strA00Array = strA00s.Split(',');
            DataTable dt = new DataTable();
            #region 判断人员是否在省管待转名单中
            for (int i = 0; i < strA00Array.Length; i++)
            {
                // Only entries made of digits with optional surrounding whitespace are used,
                // because the entry is concatenated into the SQL. Other entries are skipped and
                // appear in no list or message: for "12, 34,abc", "12" and " 34" are kept and
                // "abc" is dropped.
                if (!Regex.IsMatch(strA00Array[i], @"^\s*\d+\s*$"))
                    continue;
                strSQL = "SELECT DISTINCT a01.a00,a01.a0101,dbo.B00_convertTable6.newCode "
                        + "FROM a01 INNER JOIN a02 ON a01.a00=a02.a00 and A02.A0215 in ('T13A','431A') INNER JOIN dbo.B00_convertTable6 ON a02.a0201b=dbo.B00_convertTable6.oldCode "
                        + "where a01.a00=" + strA00Array[i];
                // Each id has its own try, so an error on one id leaves it out of every list while
                // the loop goes on. If the final query finds no A01 row, Rows[0] throws and lands
                // in this catch.
                try
                {
                    dt = DataSource.ExecuteQuery(strSQL, myConn);
                    if (dt.Rows.Count > 0)
                    {
                        if (strA00_a == "")
                            strA00_a = strA00Array[i];
                        else
                            strA00_a = strA00_a + "," + strA00Array[i];


                        // Names are joined with a full-width comma, while the id lists use an
                        // ASCII comma because they are passed on as procedure arguments.
                        if (strA01Name == "")
                            strA01Name = dt.Rows[0]["a0101"].ToString();
                        else
                            strA01Name = strA01Name + "，" + dt.Rows[0]["a0101"].ToString();

                    }
                    else
                    {
                        // Second test: a 434Q or 402A row mapped through B00_convertTable14,
                        // excluding anyone who also has a T13A or 431A row mapped through that
                        // table. A match joins the same group as the first query.
                        strSQL = "SELECT * "
                                 + "FROM a01 INNER JOIN a02 ON a01.a00=a02.a00 INNER JOIN dbo.B00_convertTable14 ON a02.a0201b=dbo.B00_convertTable14.oldCode "
                                 + "where A02.A0215 in ('434Q','402A') and A01.a00 not in (select distinct A01.A00 from A01 inner join A02 on A01.a00=A02.a00 where A02.a0201b in (select oldcode from b00_converttable14) and A02.A0215 in ('T13A','431A'))  and a01.a00=" + strA00Array[i];
                        dt = DataSource.ExecuteQuery(strSQL, myConn);
                        if (dt.Rows.Count > 0)
                        {
                            if (strA00_a == "")
                                strA00_a = strA00Array[i];
                            else
                                strA00_a = strA00_a + "," + strA00Array[i];
                            if (strA01Name == "")
                                strA01Name = dt.Rows[0]["a0101"].ToString();
                            else
                                strA01Name = strA01Name + "，" + dt.Rows[0]["a0101"].ToString();
                        }
                        else
                        {
                            // Third test: a mapping through B00_convertTable49 for a person in
                            // neither exclusion set. The sets are T13A/431A rows in table 6 and
                            // rows with any of the four codes in table 14. Only this query feeds
                            // strA00_b.
                            strSQL = "SELECT DISTINCT a01.a00,a01.a0101,dbo.B00_convertTable49.newCode "
                                    + "FROM a01 INNER JOIN a02 ON a01.a00=a02.a00 INNER JOIN dbo.B00_convertTable49 ON a02.a0201b=dbo.B00_convertTable49.oldCode "
                                    + "WHERE a01.a00 NOT IN (select distinct A01.A00 from A01 inner join A02 on A01.a00=A02.a00 where A02.a0201b in (select oldcode from b00_converttable6) and A02.A0215 in ('T13A','431A') "
                                    + "union "
                                    + "select distinct A01.A00 from A01 inner join A02 on A01.a00=A02.a00 where A02.a0201b in (select oldcode from b00_converttable14) and A02.A0215 in ('434Q','402A','T13A','431A') ) "
                                    + "and a01.a00=" + strA00Array[i];
                            dt = DataSource.ExecuteQuery(strSQL, myConn);
                            if (dt.Rows.Count > 0)
                            {
                                if (strA00_b == "")
                                    strA00_b = strA00Array[i];
                                else
                                    strA00_b = strA00_b + "," + strA00Array[i];
                                if (strA01Name == "")
                                    strA01Name = dt.Rows[0]["a0101"].ToString();
                                else
                                    strA01Name = strA01Name + "，" + dt.Rows[0]["a0101"].ToString(); 
                            }
                            else {
                                // Reached only when none of the three queries matched, and it
                                // fetches the name for the not-imported part of the message.
                                strSQL = "select A01.A00,A01.A0101 from A01 where A01.A00=" + strA00Array[i];
                                dt = DataSource.ExecuteQuery(strSQL, myConn);

                                if (strA00 == "")
                                    strA00 = dt.Rows[0]["a0101"].ToString();
                                else
                                    strA00 = strA00 + "，" + dt.Rows[0]["a0101"].ToString(); 
                            }
                            
                        }
                    }
                }
                catch (Exception ex) {
                    string m = ex.Message;
                }
            }
               
            #endregion
            //公务员人员信息
            SqlParameter[] prmImportPersonInfo = 
            {
                new SqlParameter("@strA00s",strA00_a), 
                new SqlParameter("@strDBName",GBDBName)                 
            };
            //参公人员信息
            SqlParameter[] prmImportPersonInfo2 =
            {
                 new SqlParameter("@strA00s",strA00_b), 
                new SqlParameter("@strDBName",GBDBName)
            };
            //链接远程服务器
            SqlParameter[] prmConnServer = 
            {
                new SqlParameter("@RemoteLogin",strRemoteLogin),
                new SqlParameter("@Ruser",strRuser),
                new SqlParameter("@Rpwd",strRpwd)                
            };            
            // CreateConnToSGGB runs first. An exception in any later step, including exportPhone,
            // replaces the whole message with the failure text, even after imports that already
            // ran.
            try
            {
                //链接远程服务器           
                SolraDex.GBXXGL.DataSource.ExecuteNonQuery("CreateConnToSGGB", prmConnServer);
                //公务员信息
                if (strA00_a != "")
                    SolraDex.GBXXGL.DataSource.ExecuteNonQuery("ImportPersonInfoToSGGB_29_C", prmImportPersonInfo);
                //参公人员信息
                if (strA00_b != "")
                    SolraDex.GBXXGL.DataSource.ExecuteNonQuery("ImportPersonInfoToSGGB_31_c", prmImportPersonInfo2);
                // This passes the raw request list, so photos are fetched for every submitted id,
                // including ones that were skipped or not imported.
                exportPhone(strA00s);
                string strMessage = "";
                // The not-imported names come first, then the imported names with the success
                // suffix. For example, one unmatched and two matched people give both parts in one
                // message.
                if(strA00 !="")      
                    strMessage = strA00+"为市管干部，不需要导入。   " ;
                if (strA01Name != "")
                    strMessage = strMessage + strA01Name + " 信息导入成功！";
                // The plain success text is used only when both name lists are empty, for example
                // when every entry failed the digit check.
                if (strMessage != "")                
                    form.Ctx.Put("strA00s", strMessage);
                else
                    form.Ctx.Put("strA00s", "导入成功！");
                             
            }
            catch (Exception ex)
            {
                string m=  ex.Message;
                form.Ctx.Put("strA00s", "导入失败！！");
            }
            
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Looks up the given ids in A01 and downloads each row's P0192A file from the GZWPicPath
        /// prefix into the local photo folder, skipping any download that fails.
        /// </summary>
        public void exportPhone(string strA00)
        {
            #region 照片
            string strPhotoData = ConfigurationSettings.AppSettings["GZWPicPath"];
            //创建WebClient实例myWebClient
            System.Net.WebClient myWebClient = new System.Net.WebClient();

            // Remote and local paths are built by plain concatenation, so GZWPicPath must already
            // end with a separator for the file name to join correctly.
            string photoPath =  SolraDex.ezWeb.Constant.AppPath+"\\"+"照片\\";
            DataTable dtOrigin = new DataTable();
            try
            {
                string strGWYConn = ConfigurationSettings.AppSettings["DBConStrGZW"];
                SqlConnection myConn = new SqlConnection(strGWYConn);
                // The whole list must be digit entries separated by commas, otherwise no query
                // runs. "12, 34" passes, while "12,abc" or an empty string downloads nothing.
                if (Regex.IsMatch(strA00, @"^\s*\d+\s*(,\s*\d+\s*)*$"))
                {
                    string strSQL = "select * from a01 where a00 in (" + strA00 + ")";
                    dtOrigin = DataSource.ExecuteQuery(strSQL, myConn);
                }
            }
            catch
            {
                
            }
            // If the query failed or was skipped, dtOrigin stays the empty table created above and
            // no download is attempted.
            if (dtOrigin.Rows.Count > 0)
            {

                for (int i = 0; i < dtOrigin.Rows.Count; i++)
                {
                    //照片
                    string photo = dtOrigin.Rows[i]["P0192A"].ToString();

                    //远程照片路径

                    string aeumPath = strPhotoData + photo;
                    //本地照片路径
                    string localPath =  photoPath + photo;
                    // Each download has its own try, so one missing photo does not stop the rest.
                    try
                    {
                        myWebClient.DownloadFile(aeumPath, localPath);
                    }
                    catch(Exception ex)
                    {
                        string m=ex.Message;
                    }

                }
            }
           #endregion
        }
                
    }
}
