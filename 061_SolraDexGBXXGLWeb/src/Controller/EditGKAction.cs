/*
 * Adds, edits or deletes an entry of a guikou code table chosen by the request, and keeps its
 * companion table with the _hiber suffix in step; that companion holds each entry's parent code
 * and depth. The type field picks the branch. add inserts into JB04 or JB05 plus the _hiber row.
 * edit updates name, abbreviation and mnemonic plus parent and depth. del removes codes that
 * nothing still uses. Free-text values have single quotes doubled and table names go through
 * QuoteName before they are spliced into SQL. Add and edit get the new depth from GetDmParentLev,
 * and add gets the new InpFrq from checkHaved.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using NVelocity;
using SolraDex.GBXXGL.Data;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 修改归口信息
    /// </summary>
    public class EditGKAction : SolraDex.ezWeb.Controller.Action
    {
        public EditGKAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string tbl = request["tbl"] ?? "";                   //归口所在表名
            string type = request["type"] ?? "";                 //类型 add、edit
            string gktype = request["gktype"] ?? "";             //归口类型
            // Doubling single quotes turns a value such as ab'c into ab''c, which the quoted
            // literals below read back as ab'c.
            string Dmcod = (request["Dmcod"] ?? "").Replace("'", "''");               //归口ID
            string Dmcpt = (request["Dmcpt"] ?? "").Replace("'", "''");               //归口名称
            string DmAbr1 = (request["DmAbr1"] ?? "").Replace("'", "''");             //归口简称
            string DmHnd = (request["DmHnd"] ?? "").Replace("'", "''");               //助记符
            string ParentDmcod = (request["ParentDmcod"] ?? "").Replace("'", "''");   //父级归口ID
            string suoshudept = (request["suoshudept"] ?? "").Replace("'", "''");                   //所属单位key，只有JB05时才有所属部门
            // GKCode is used only by the del branch, where it names the tables to delete from and
            // is passed to getSqlString.
            string GKCode = request["GKCode"] ?? "";
            string sql = "";
            string sql1 = "";

            if (type == "add")     // 新增归口
            {
                // This is computed before the duplicate check; a parent with no _hiber row gives
                // depth 0.
                string DmParentLev = GetDmParentLev(tbl, ParentDmcod); //父级层数，默认为父级层数加1
                // An empty result means Dmcod already exists. Otherwise it is the next InpFrq to
                // store, for example 8 when the largest existing InpFrq is 7.
                string checkresult = checkHaved(tbl, Dmcod);    //是否已存在的验证方法，如果不存在则返回InpFrq，否则返回""
                if (checkresult != "")
                {
                    // Only JB04 gets its own statement; every other tbl value falls to the branch
                    // that inserts into JB05.
                    if (tbl == "JB04")
                    {
                        sql = @"INSERT INTO dbo.JB04
                                ( Dmcod ,
                                  DmGrp ,
                                  DmCpt ,
                                  DmLevCod ,
                                  DmAbr1 ,
                                  DmAbr2 ,
                                  InpAbr ,
                                  DmHnd ,
                                  InpFrq ,
                                  YesPrv ,
                                  Attribute ,
                                  IsCanUse ,
                                  ParentCod ,
                                  GKType
                                )
                        VALUES  ( N'{1}' , -- Dmcod - nvarchar(49)
                                  N'{0}' , -- DmGrp - nvarchar(20)
                                  N'{2}' , -- DmCpt - nvarchar(60)
                                  N'{1}' , -- DmLevCod - nvarchar(54)
                                  N'{3}' , -- DmAbr1 - nvarchar(20)
                                  N'{3}' , -- DmAbr2 - nvarchar(20)
                                  N'{3}' , -- InpAbr - nvarchar(20)
                                  N'{4}' , -- DmHnd - nvarchar(15)
                                  {5} , -- InpFrq - int
                                  1 , -- YesPrv - tinyint
                                  0 , -- Attribute - tinyint
                                  1 , -- IsCanUse - bit
                                  NULL , -- ParentCod - nvarchar(50)
                                  NULL  -- GKType - nvarchar(50)
                                );";
                        sql1 = @"INSERT INTO dbo.JB04_hiber
                                                ( dmcod, DmParentCod, DmParentLev )
                                        VALUES  ( N'{1}', -- dmcod - nvarchar(32)
                                                N'{6}', -- DmParentCod - nvarchar(32)
                                                {7}  -- DmParentLev - tinyint
                                                )";

                        // The entry insert and its _hiber insert are joined into one batch and
                        // sent in a single ExecuteNonQuery call.
                        sql += sql1;


                        // Placeholders reuse arguments: {1} fills both Dmcod and DmLevCod, {3}
                        // fills all three abbreviation columns, and tbl itself becomes DmGrp.
                        sql = string.Format(sql,
                            tbl.Replace("'", "''"),    //0
                            Dmcod,  //1
                            Dmcpt,  //2
                            DmAbr1, //3
                            DmHnd,  //4
                            checkresult, //5
                            ParentDmcod, //6
                            DmParentLev  //7
                            );
                    }
                    else//(JB05)
                    {
                        sql = @"INSERT INTO dbo.JB05
                                            ( Dmcod ,
                                              DmGrp ,
                                              DmCpt ,
                                              DmLevCod ,
                                              DmAbr1 ,
                                              DmAbr2 ,
                                              InpAbr ,
                                              DmHnd ,
                                              InpFrq ,
                                              YesPrv ,
                                              Attribute ,
                                              IsCanUse ,
                                              JB01 ,
                                              GKType
                                            )
                                    VALUES  ( N'{0}' , -- Dmcod - nvarchar(49)
                                              N'JB05' , -- DmGrp - nvarchar(20)
                                              N'{1}' , -- DmCpt - nvarchar(60)
                                              N'{0}' , -- DmLevCod - nvarchar(54)
                                              N'{2}' , -- DmAbr1 - nvarchar(20)
                                              N'{2}' , -- DmAbr2 - nvarchar(20)
                                              N'{2}' , -- InpAbr - nvarchar(20)
                                              N'{3}' , -- DmHnd - nvarchar(15)
                                              {4} , -- InpFrq - int
                                              1 , -- YesPrv - tinyint
                                              0 , -- Attribute - tinyint
                                              1 , -- IsCanUse - bit
                                              N'{7}' , -- JB01 - nvarchar(20)
                                              NULL  -- GKType - nvarchar(50)
                                            );";
                        sql1 = @"INSERT INTO dbo.JB05_hiber
                                                ( dmcod, DmParentCod, DmParentLev )
                                        VALUES  ( N'{0}', -- dmcod - nvarchar(32)
                                                    N'{5}', -- DmParentCod - nvarchar(32)
                                                    {6}  -- DmParentLev - tinyint
                                                    );";
                        sql += sql1;

                        // Unlike the JB04 statement, this one fixes DmGrp to JB05 and stores
                        // suoshudept, the owning unit key, in the JB01 column.
                        sql = string.Format(sql,
                            Dmcod,               //0
                            Dmcpt,               //1
                            DmAbr1,              //2
                            DmHnd,               //3
                            checkresult,         //4
                            ParentDmcod,         //5
                            DmParentLev,         //6
                            suoshudept           //7
                            );
                    }

                    DataSource.ExecuteNonQuery(sql);
                }
                else
                {

                    // The duplicate message is written straight into the response and the action
                    // still forwards to success, so the caller must read the text to tell the
                    // outcome.
                    response.Write("已存在归口ID为\"" + HttpUtility.HtmlEncode(Dmcod) + "\"的归口");
                    return mapping.FindForward("success");
                }

                return mapping.FindForward("success");
            }
            else if (type == "edit") // 编辑归口
            {
                // Only JB05 rows carry the owning unit, so only this statement also updates jb01.
                // Both variants rewrite the parent code and recompute the depth from the new
                // parent.
                if (tbl == "JB05")
                {
                    string newDmParentLev = GetDmParentLev(tbl, ParentDmcod);
                    sql = "UPDATE  dbo.{6}\r\n                                SET     DmCpt = '{0}' ,\r\n                                        DmAbr1 = '{1}' ,\r\n                                        DmHnd = '{2}',\r\n                                        jb01='{7}'\r\n                                WHERE   Dmcod = '{3}';";//更改dmparentcod的值，更新部门
                    sql1 = "UPDATE  dbo.{8}\r\n                                    SET     DmParentCod = '{4}' ,\r\n                                            DmParentLev = {5}\r\n                                    WHERE   Dmcod = '{3}'";
                    sql += sql1;

                    sql = string.Format(sql,
                           Dmcpt,  //0 归口名称
                           DmAbr1, //1 归口缩写
                           DmHnd,  //2 助记符
                           Dmcod,   //3 归口ID
                           ParentDmcod,    //4 父级归口ID
                           newDmParentLev,  //5 父级层数
                           QuoteName(tbl), //6
                           suoshudept,    //7 更改部门，最终取出下级归口后需要更改
                           QuoteName(tbl + "_hiber") //8
                           );
                }
                else
                {
                    string newDmParentLev = GetDmParentLev(tbl, ParentDmcod);
                    sql = "UPDATE  dbo.{6}\r\n                                SET     DmCpt = '{0}' ,\r\n                                        DmAbr1 = '{1}' ,\r\n                                        DmHnd = '{2}'\r\n                                WHERE   Dmcod = '{3}';";//更改dmparentcod的值，更新部门
                    sql1 = "UPDATE  dbo.{7}\r\n                                    SET     DmParentCod = '{4}' ,\r\n                                            DmParentLev = {5}\r\n                                    WHERE   Dmcod = '{3}'";
                    sql += sql1;

                    sql = string.Format(sql,
                           Dmcpt,  //0 归口名称
                           DmAbr1, //1 归口缩写
                           DmHnd,  //2 助记符
                           Dmcod,   //3 归口ID
                           ParentDmcod,    //4 父级归口ID
                           newDmParentLev,  //5 父级层数
                           QuoteName(tbl), //6
                           QuoteName(tbl + "_hiber") //7
                           );
                }
                // The entry update and the _hiber update run as one batch. A Dmcod that matches no
                // row changes nothing, and the action still forwards to success.
                DataSource.ExecuteNonQuery(sql);
                return mapping.FindForward("success");
            }
            else if (type == "del")
            {
                sql = "";
                string temp = "";
                // Dmcod and ParentDmcod are parallel comma lists, so the t-th parent goes with the
                // t-th code.
                string[] aStr = ParentDmcod.Split(',');
                string[] cStr = Dmcod.Split(',');
                string wereString = "";
                DanweiPaixuByGuikouAction dpxAction = new DanweiPaixuByGuikouAction();
                for (int t = 0; t < cStr.Length; t++)
                {
                    if (!String.IsNullOrEmpty(cStr[t].Trim()))
                    {
                        if (String.IsNullOrEmpty(aStr[t].Trim()))
                        {
                            // Any row returned by the query that
                            // DanweiPaixuByGuikouAction.getSqlString builds for this code counts
                            // as a use of the code and blocks the delete.
                            wereString = dpxAction.getSqlString(GKCode, "GuiKou2", cStr[t], "");
                        }
                        else
                        {
                            wereString = dpxAction.getSqlString(GKCode, "GuiKou2", cStr[t], "");
                        }
                        DataTable dt = getTableBySql(wereString);
                        if (dt.Rows.Count > 0)
                        {
                            // One blocked code is enough: temp becomes 1 and no statement runs,
                            // including the deletes already gathered for codes that were free.
                            temp = "1";
                        }
                        else
                        {
                            // Each free code appends a pair of deletes, one for the entry and one
                            // for its _hiber row, and the whole string is formatted again. Earlier
                            // pairs already hold their values, so only the new placeholders
                            // change.
                            sql += "delete from  dbo.{0} \r\n                                WHERE   Dmcod = '{1}';\r\n                           delete from  dbo.{2} \r\n                                WHERE   Dmcod = '{1}' ;";
                            sql = string.Format(sql, QuoteName(GKCode),  //0
                                    cStr[t], //1
                                    QuoteName(GKCode + "_hiber") //2
                                    );
                        }
                    }
                }
                if (temp != "1")
                {
                    DataSource.ExecuteNonQuery(sql);
                }
                // The page reads temp to tell a blocked delete (1) from a completed one (empty).
                form.Ctx.Put("temp", temp);
                return mapping.FindForward("deletesuccess");
            }
            else
                return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns the query result, or null when the query throws, so callers get null instead of
        /// the exception.
        /// </summary>
        public DataTable getTableBySql(String strSql)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DataSource.ExecuteQuery(strSql);
            }
            catch (Exception ex)
            {
                dt = null;
            }

            return dt;
        }



        /// <summary>
        /// 是否存在进行冲突，不存在则同意，选择新增最大的InpFrq返回，存在则返回""
        /// </summary>
        /// <param name="tbl"></param>
        /// <param name="Dmcod"></param>
        /// <returns></returns>
        public string checkHaved(string tbl, string Dmcod)
        {
            // Two queries run here: the first looks for Dmcod in tbl, and the second reads the
            // largest InpFrq plus one.
            string result = "";
            string strSql = "select * from {0} where Dmcod = '{1}'";
            strSql = string.Format(strSql, QuoteName(tbl), Dmcod);
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count != 0)
            {
                return result;
            }

            strSql = "SELECT MAX(InpFrq) + 1 AS max FROM {0}";
            strSql = string.Format(strSql, QuoteName(tbl));
            dt = DataSource.ExecuteQuery(strSql);
            // MAX over an empty table gives NULL, so the first entry of a table gets InpFrq 1.
            if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
            {
                result = dt.Rows[0][0].ToString();
            }
            else
            {
                result = "1";
            }

            return result;

        }

        /// <summary>
        /// Reads the parent's DmParentLev from the tbl_hiber table and adds one, so a child of a
        /// depth-1 parent gets 2. A parent code with no _hiber row, including an empty one, yields
        /// 0.
        /// </summary>
        public string GetDmParentLev(string tbl, string ParentDmcod)     //获取父级归口的DmParentLev，并返回
        {
            string result = "";
            string strSql = "";
                strSql = "select DmParentLev + 1 AS newDmParentLev from {0} where Dmcod = '{1}'";
                strSql = string.Format(strSql, QuoteName(tbl + "_hiber"), ParentDmcod);
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                result = dt.Rows[0][0].ToString();
            }
            else
            {
                result = "0";
            }
            return result;
        }

        /// <summary>
        /// 将表名用方括号括起，用于拼接SQL语句
        /// </summary>
        private static string QuoteName(string name)
        {
            // Closing brackets are doubled, so a name like a]b becomes [a]]b], which SQL Server
            // reads as the single identifier a]b.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    }
}
