/*
 * Prepares the dialog for placing values on the cover description page. Execute reads uid, cid and
 * gid and restores the catalog's .cll cover template to disk if it is missing. It then builds the
 * cell list with turnCoverDscPosList, so cover-definition fields are read from Stat_RptDscCoverDfn
 * rather than Stat_RptCoverDfn. The list goes into the context as unitInfoList, or error is set
 * when building failed. The class carries its own static copies of the quoting, file-restoring and
 * list-building helpers, and calls here resolve to these.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi.Cover
{
    /// <summary>
    /// 封面说明显示位置保存Action
    /// </summary>
    class dlgCoverDscAction : Action
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public dlgCoverDscAction()
        {
        }

        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Ids absent from the request stay empty strings; an empty uid drops unit-table cells
            // from the list.
            string uid = "";
            if (request["uid"] != null)
                uid = request["uid"];
            string cid = "";
            if (request["cid"] != null)
                cid = request["cid"];
            string gid = "";
            if (request["gid"] != null)
                gid = request["gid"];

            //确保封面模板文件存在
            string templatepath = AppPath +"modules\\Stat\\doc\\CoverTemp\\" + cid + ".cll";
            // Must run before the view opens the template, e.g. cid C01 needs
            // ...\CoverTemp\C01.cll.
            keepCellFileExist(templatepath, cid);

            //取得一份表内容
            ArrayList list = new ArrayList();
            // An empty list still goes into the context; only a null result, which signals an
            // exception during building, sets error.
            list = turnCoverDscPosList(uid, cid, gid);
            if (list != null)
            {
                form.Ctx.Put("unitInfoList", list);
            }
            else
            {
                form.Ctx.Put("error", "error");
            }

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Null passes through; otherwise each ' becomes '' so the value stays inside the
            // quoted literal.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 确保路径指向的文件存在
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileId"></param>
        public static void keepCellFileExist(string filePath, string fileId)
        {
            // Existing files are left untouched. A missing catalog row or an empty blob leaves the
            // file absent, and no error is raised.
            if (!File.Exists(filePath))
            {
                string strSql = "select fileCellData from Stat_RptCatalog_Files where fileId = '" + SqlText(fileId) + "'";
                DataTable dt = DataSource.ExecuteQuery(strSql);
                if (dt.Rows.Count > 0)
                {
                    Int32 lenght = ((byte[])dt.Rows[0][0]).Length;
                    if (lenght != 0)
                    {
                        byte[] fileBuffer = (byte[])dt.Rows[0][0];

                        // Creates or truncates the target and writes all stored bytes.
                        FileStream fs_server = new FileStream(filePath, System.IO.FileMode.Create);
                        fs_server.Write(fileBuffer, 0, fileBuffer.Length);
                        fs_server.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 以UID\CID\GID预览
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="Cid"></param>
        /// <param name="Gid"></param>
        /// <returns></returns>
        public static ArrayList turnCoverPosList(string Uid, string Cid, string Gid)
        {
            // Reads cover-definition fields from Stat_RptCoverdfn. turnCoverDscPosList below
            // differs only in reading them from Stat_RptDscCoverDfn.
            string strSql = "select [Dsc],[TblName],[FldName],[PosCol],[PosRow],[PosSheet] from [Stat_RptCoverPos] where [Cid]='" + SqlText(Cid) + "'";
            DataTable dataTable = DataSource.ExecuteQuery(strSql);
            ArrayList arylstPos = new ArrayList();

            try
            {
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        CellGe Cell = new CellGe();
                        Cell.ACol = Convert.ToInt32(dr["PosCol"]);
                        Cell.ARow = Convert.ToInt32(dr["PosRow"]);
                        Cell.ASheet = Convert.ToInt32(dr["PosSheet"]);
                        Cell.Description = dr["TblName"].ToString() + "表" + dr["FldName"].ToString() + "字段";
                        string strSqlTemp = "";
                        // Tests run in order on the lowercased table name, so the first matching
                        // substring decides the source table.
                        if (dr["TblName"].ToString().ToLower().IndexOf("rptcoverdfn") != -1)//从 封面表中取值
                        {
                            strSqlTemp = "select [" + dr["FldName"] + "] from [Stat_RptCoverdfn] where [Cid]='" + SqlText(Cid) + "' and [Gid]='" + SqlText(Gid) + "'";
                        }
                        else if (dr["TblName"].ToString().ToLower().IndexOf("rptunits") != -1)//从报表单位表中取
                        {
                            // With no uid, the unit cell is skipped and not added to the list.
                            if (Uid != "")
                            {
                                strSqlTemp = "select [" + dr["FldName"] + "] from [Stat_RptUnits] where [Uid]='" + SqlText(Uid) + "'";
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else if (dr["TblName"].ToString().ToLower().IndexOf("rptcatalog") != -1)//从报表目录表中取
                        {
                            strSqlTemp = "select [" + dr["FldName"] + "] from [Stat_RptCatalog] where [Cid]='" + SqlText(Cid) + "'";
                        }
                        else//没有对表名做定义
                        {
                        }
                        DataTable dataTableTemp = DataSource.ExecuteQuery(strSqlTemp);
                        if (dataTableTemp.Rows.Count > 0)
                        {
                            // A DateTime value is shown as year 年 month 月 without the day; month
                            // 07 becomes 7.
                            if (dataTableTemp.Rows[0][0].GetType().ToString() == "System.DateTime")
                            {
                                string str_year = DateTime.Parse(dataTableTemp.Rows[0][0].ToString()).ToString("yyyy");
                                string str_month = DateTime.Parse(dataTableTemp.Rows[0][0].ToString()).ToString("MM");
                                if (str_month.Substring(0, 1) == "0")
                                {
                                    str_month = str_month.Substring(1, 1);
                                }
                                Cell.TheValue = str_year + "年" + str_month + "月";
                            }
                            else
                            {
                                Cell.TheValue = dataTableTemp.Rows[0][0].ToString();
                            }
                        }
                        else
                        {
                            Cell.TheValue = "";
                        }

                        arylstPos.Add(Cell);
                    }
                }
                return arylstPos;
            }
            catch (Exception)
            {
                // Any exception inside the loop returns null in place of the partial list.
                return null;
            }
        }
        /// <summary>
        /// 以UID\CID\GID预览
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="Cid"></param>
        /// <param name="Gid"></param>
        /// <returns></returns>
        public static ArrayList turnCoverDscPosList(string Uid, string Cid, string Gid)
        {
            // Each position row for the catalog yields one cell, in query order. Column, row and
            // sheet are converted to integers, and a non-numeric value throws, making the method
            // return null.
            string strSql = "select [Dsc],[TblName],[FldName],[PosCol],[PosRow],[PosSheet] from [Stat_RptCoverPos] where [Cid]='" + SqlText(Cid) + "'";
            DataTable dataTable = DataSource.ExecuteQuery(strSql);
            ArrayList arylstPos = new ArrayList();

            try
            {
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        CellGe Cell = new CellGe();
                        Cell.ACol = Convert.ToInt32(dr["PosCol"]);
                        Cell.ARow = Convert.ToInt32(dr["PosRow"]);
                        Cell.ASheet = Convert.ToInt32(dr["PosSheet"]);
                        Cell.Description = dr["TblName"].ToString() + "表" + dr["FldName"].ToString() + "字段";
                        string strSqlTemp = "";
                        // Cover-definition fields here come from Stat_RptDscCoverDfn for this cid
                        // and gid. That is the row CoverPosAction creates with the group name plus
                        // 说明 as its title.
                        if (dr["TblName"].ToString().ToLower().IndexOf("rptcoverdfn") != -1)//从 封面表中取值
                        {
                            strSqlTemp = "select [" + dr["FldName"] + "] from [Stat_RptDscCoverDfn] where [Cid]='" + SqlText(Cid) + "' and [Gid]='" + SqlText(Gid) + "'";
                        }
                        else if (dr["TblName"].ToString().ToLower().IndexOf("rptunits") != -1)//从报表单位表中取
                        {
                            // Unit fields need a uid; without one the loop moves on and no cell is
                            // produced.
                            if (Uid != "")
                            {
                                strSqlTemp = "select [" + dr["FldName"] + "] from [Stat_RptUnits] where [Uid]='" + SqlText(Uid) + "'";
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else if (dr["TblName"].ToString().ToLower().IndexOf("rptcatalog") != -1)//从报表目录表中取
                        {
                            strSqlTemp = "select [" + dr["FldName"] + "] from [Stat_RptCatalog] where [Cid]='" + SqlText(Cid) + "'";
                        }
                        else//没有对表名做定义
                        {
                        }
                        DataTable dataTableTemp = DataSource.ExecuteQuery(strSqlTemp);
                        // No matching row leaves the cell blank rather than skipping it.
                        if (dataTableTemp.Rows.Count > 0)
                        {
                            // The runtime type name decides formatting. DateTime gives year 年
                            // month 月 with one leading zero trimmed, e.g. month 01 becomes 1; any
                            // other value uses its ToString text.
                            if (dataTableTemp.Rows[0][0].GetType().ToString() == "System.DateTime")
                            {
                                string str_year = DateTime.Parse(dataTableTemp.Rows[0][0].ToString()).ToString("yyyy");
                                string str_month = DateTime.Parse(dataTableTemp.Rows[0][0].ToString()).ToString("MM");
                                if (str_month.Substring(0, 1) == "0")
                                {
                                    str_month = str_month.Substring(1, 1);
                                }
                                Cell.TheValue = str_year + "年" + str_month + "月";
                            }
                            else
                            {
                                Cell.TheValue = dataTableTemp.Rows[0][0].ToString();
                            }
                        }
                        else
                        {
                            Cell.TheValue = "";
                        }

                        arylstPos.Add(Cell);
                    }
                }
                return arylstPos;
            }
            catch (Exception)
            {
                // A caught exception discards every cell built so far.
                return null;
            }
        }

    }
 }
