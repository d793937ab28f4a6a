/*
 * Copies the BJJB60 fields BJJB6001 and BJJB6010–BJJB6016, and the B02 field BJXB0271, from one
 * source unit (b00) to every unit listed in dwid, then logs each field whose value changed. For
 * each target it reads the old values, runs one update batch, reads the new values and compares
 * them pair by pair. The changed pairs become one batch of JiBenQingKuang.InsertLog statements.
 * The old* and new* fields carry the values between these steps and are shared across loop
 * iterations. All entries of one request share a single timestamp and a single GUID block id, and
 * a running counter keeps each entry's id distinct.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class JiBenQingKuangApplyToAllSave: SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Values read back after the update, compared one to one with the old* fields below.
        /// </summary>
        private string newBJJB6001 = "";
        private string newBJXB0271 = "";
        private string newBJJB6010 = "";
        private string newBJJB6011 = "";
        private string newBJJB6012 = "";
        private string newBJJB6013 = "";
        private string newBJJB6014 = "";
        private string newBJJB6015 = "";
        private string newBJJB6016 = "";

        /// <summary>
        /// Values read before the update. They are assigned only when a row exists, so for a target
        /// without a BJJB60 or B02 row they keep whatever the previous target left in them.
        /// </summary>
        private string oldBJJB6001 = "";
        private string oldBJXB0271 = "";
        private string oldBJJB6010 = "";
        private string oldBJJB6011 = "";
        private string oldBJJB6012 = "";
        private string oldBJJB6013 = "";
        private string oldBJJB6014 = "";
        private string oldBJJB6015 = "";
        private string oldBJJB6016 = "";

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获得操作的单位的集合  dwid

            string sSlider = request["dwid"] != null ? request["dwid"] : "";
            // The source unit whose values are copied. It is assigned to a UNIQUEIDENTIFIER
            // variable in the batch below, so it has to be a GUID string.
            string contentB00 = request["b00"] != null ? request["b00"] : "";
            DataTable dt = null;
            // Taken once, so every log entry written by this request carries the same time.
            string dtnow = DateTime.Now.ToString();
            string ssBlock = System.Guid.NewGuid().ToString();//<==数据区块标识，用于区分“一次整体修改”，慎用！

            //基本情况


            //获得单位id集合
            if (sSlider.Length > 0)
            {
                //生成单位数组
                string[] SliderArr = sSlider.Split(',');


                string dwB00 = "";
                string seletSql = "";

                JiBenQingKuang jb = new JiBenQingKuang();
                // Counter for the entry ids. It rises once per target and once per logged change,
                // so ids never repeat within the request. Example: with two targets and two
                // changes on the first, the first target sets n to 1, its entries get 2 and 3, and
                // the second target starts at 4.
                int n = 0;

                foreach (string dwid in SliderArr)
                {
                    dwB00 = dwid.ToString();
                    n++;

                    #region 更新之前的数据

                    //BJJB60
                    seletSql = "SELECT BJJB6001,BJJB6010,BJJB6011,BJJB6012,BJJB6013,BJJB6014,BJJB6015,BJJB6016 FROM BJJB60 WHERE B00='{0}'";
                    seletSql = string.Format(seletSql, dwB00.Replace("'", "''"));
                    dt = DataSource.ExecuteQuery(seletSql);
                    // Only the first row is read, so a unit is treated as having at most one
                    // BJJB60 row.
                    if (dt.Rows.Count > 0)
                    {
                        oldBJJB6001 = dt.Rows[0][0].ToString();
                        oldBJJB6010 = dt.Rows[0][1].ToString();
                        oldBJJB6011 = dt.Rows[0][2].ToString();
                        oldBJJB6012 = dt.Rows[0][3].ToString();
                        oldBJJB6013 = dt.Rows[0][4].ToString();
                        oldBJJB6014 = dt.Rows[0][5].ToString();
                        oldBJJB6015 = dt.Rows[0][6].ToString();
                        oldBJJB6016 = dt.Rows[0][7].ToString();
                    }

                    //查询出单位或文件的BJXB0271
                    seletSql = "SELECT BJXB0271 FROM B02  WHERE B00='{0}'";
                    seletSql = string.Format(seletSql, dwB00.Replace("'", "''"));
                    dt = DataSource.ExecuteQuery(seletSql);
                    if (dt.Rows.Count > 0)
                    {
                        oldBJXB0271 = dt.Rows[0][0].ToString();
                    }
                    #endregion

                    #region 执行“sql1”

                    // Each column is set from a scalar subquery on the source row. If the source
                    // has no row, the subqueries yield NULL and the target's columns are cleared.
                    // If the target has no row, the UPDATE matches nothing and the target stays as
                    // it was. Both tables are updated in one batch.
                    string sql1 = @"DECLARE  @b00 UNIQUEIDENTIFIER 
                            set @b00='{0}'
                        UPDATE BJJB60 SET
                            BJJB6001 = (SELECT BJJB6001 FROM BJJB60 WHERE B00=@b00),
                            BJJB6010 = (SELECT BJJB6010 FROM BJJB60 WHERE B00=@b00),
                            BJJB6011 = (SELECT BJJB6011 FROM BJJB60 WHERE B00=@b00),
                            BJJB6012 = (SELECT BJJB6012 FROM BJJB60 WHERE B00=@b00),
                            BJJB6013 = (SELECT BJJB6013 FROM BJJB60 WHERE B00=@b00),
                            BJJB6014 = (SELECT BJJB6014 FROM BJJB60 WHERE B00=@b00),
                            BJJB6015 = (SELECT BJJB6015 FROM BJJB60 WHERE B00=@b00),
                            BJJB6016 = (SELECT BJJB6016 FROM BJJB60 WHERE B00=@b00)
                        FROM dbo.BJJB60  WHERE  B00 ='{1}'
                        UPDATE b02 SET   BJXB0271 = (SELECT BJXB0271 FROM B02    WHERE B00=@b00)  
                          FROM dbo.B02 WHERE  B00 ='{1}'";

                    // {0} is the source and {1} is the current target. Quotes are doubled so each
                    // id stays a well-formed literal.
                    sql1 = string.Format(sql1, contentB00.Replace("'", "''"), dwB00.Replace("'", "''"));
                    DataSource.ExecuteNonQuery(sql1);
                    #endregion


                    #region 更新之后的数据

                    // Reading back after the update shows what the database actually stored.
                    // Because DBNull.ToString() gives an empty string, a column that is NULL both
                    // before and after compares as unchanged.
                    seletSql = "SELECT BJJB6001,BJJB6010,BJJB6011,BJJB6012,BJJB6013,BJJB6014,BJJB6015,BJJB6016 FROM BJJB60 WHERE B00='{0}'";
                    seletSql = string.Format(seletSql, dwB00.Replace("'", "''"));
                    dt = DataSource.ExecuteQuery(seletSql);
                    if (dt.Rows.Count > 0)
                    {
                        newBJJB6001 = dt.Rows[0][0].ToString();
                        newBJJB6010 = dt.Rows[0][1].ToString();
                        newBJJB6011 = dt.Rows[0][2].ToString();
                        newBJJB6012 = dt.Rows[0][3].ToString();
                        newBJJB6013 = dt.Rows[0][4].ToString();
                        newBJJB6014 = dt.Rows[0][5].ToString();
                        newBJJB6015 = dt.Rows[0][6].ToString();
                        newBJJB6016 = dt.Rows[0][7].ToString();
                    }

                    //查询出单位或文件的BJXB0271
                    seletSql = "SELECT BJXB0271 FROM B02  WHERE B00='{0}'";
                    seletSql = string.Format(seletSql, dwB00.Replace("'", "''"));
                    dt = DataSource.ExecuteQuery(seletSql);
                    if (dt.Rows.Count > 0)
                    {
                        newBJXB0271 = dt.Rows[0][0].ToString();
                    }

                    //插入日志
                    string strSql = "";

                    #region 如模板操作
                    // Each differing pair appends one InsertLog statement and advances n first, so
                    // the entry id is "n_block", for example "2_<guid>". Unchanged fields add
                    // nothing.
                    if (oldBJXB0271 != newBJXB0271)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJXB0271, newBJXB0271, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6001 != newBJJB6001)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6001, newBJJB6001, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6010 != newBJJB6010)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6010, newBJJB6010, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6011 != newBJJB6011)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6011, newBJJB6011, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6012 != newBJJB6012)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6012, newBJJB6012, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6013 != newBJJB6013)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6013, newBJJB6013, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6014 != newBJJB6014)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6014, newBJJB6014, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6015 != newBJJB6015)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6015, newBJJB6015, dtnow, n + "_" + ssBlock);
                    }
                    if (oldBJJB6016 != newBJJB6016)
                    {
                        n++;
                        strSql += jb.InsertLog(dwB00, oldBJJB6016, newBJJB6016, dtnow, n + "_" + ssBlock);
                    }

                    // All entries for this target are sent in one call, and a target with no
                    // changes sends nothing.
                    if (strSql.Length > 0)
                    {
                        DataSource.ExecuteNonQuery(strSql);
                    }
                    #endregion

                    #endregion
                }
            }

            // Forwards to "success" even when dwid is empty and nothing was updated.
            return mapping.FindForward("success");
        }

    }
}
