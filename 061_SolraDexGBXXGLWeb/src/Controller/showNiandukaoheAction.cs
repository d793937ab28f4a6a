/*
 * Manages a person's annual assessment records in A15 and the summary text A1501 in A01, choosing
 * the action from the type parameter. show lists the records with their ZB18 captions together
 * with the stored summary. add, delete and update change one A15 row and forward to "add".
 * calculateA1501 rebuilds the summary from the two latest records, while saveA1501 and getA1501
 * write or read it directly; these three forward to "info". An unknown or missing type does
 * nothing and forwards to "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class showNiandukaoheAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string A00 = request["A00"] ?? "";
            string type = request["type"] ?? "";
            // A new RecordID is generated on every request, but only add uses it.
            string RecordID = System.Guid.NewGuid().ToString();
            if (type == "show")
            {
                // Records with an empty A1502 are left out, and the rest are listed newest first
                // by A1502.
                string sql = @"SELECT RecordID,A1502,A1517,ZB18.DmCpt AS A1517_value
                            FROM a15
                            LEFT JOIN ZB18 ON ZB18.Dmcod = A15.A1517
                            WHERE a00='{0}' and isnull( A1502,'') <> ''
                            ORDER BY A1502 DESC;";
                sql = string.Format(sql, SqlEscape(A00));
                DataTable out_data = DataSource.ExecuteQuery(sql);
                //模型
                form.Ctx.Put("data", out_data);
                //A1501
                string A1501 = DataSource.ExecuteScalar(@"SELECT ifnull(A1501,'') from A01 where a00 = '" + SqlEscape(A00) + @"';")+"";
                form.Ctx.Put("A1501", A1501);

                form.Ctx.Put("A00", A00);
            }
            else if (type == "add")
            {
                string A1502 = request["A1502"] ?? "";
                string A1517 = request["A1517"] ?? "";
                // The next ID is the person's highest A15 id plus one. With no records max()
                // yields null, the scalar becomes an empty string, and ID starts at 0.
                string sql = @"select max(id)+1 from a15 where a00='" + SqlEscape(A00) + @"';";
                string ID = DataSource.ExecuteScalar(sql) + "";
                if (ID == "")
                {
                    ID = "0";
                }
                sql = @" INSERT INTO A15
                         ( ID ,A00 ,A1517 ,A1502 ,RecordID )
                        VALUES  ( {0} ,'{1}' , '{2}' ,'{3}' ,'{4}')";
                // ID comes from the query above and goes in unquoted, and RecordID is a GUID, so
                // only the posted values are escaped.
                sql = string.Format(sql, ID, SqlEscape(A00), SqlEscape(A1517), SqlEscape(A1502), RecordID);
                DataSource.ExecuteNonQuery(sql);
                form.Ctx.Put("A00", A00);
                return mapping.FindForward("add");

            }
            else if (type == "delete")
            {
                string RecordIDd = request["RecordID"] ?? "";
                // Deletes by RecordID alone; A00 only decides which person the page returns to.
                string sql = @"delete FROM A15 where RecordID='" + SqlEscape(RecordIDd) + @"';";
                DataSource.ExecuteNonQuery(sql);
                form.Ctx.Put("A00", A00);
                return mapping.FindForward("add");
            }
            else if (type == "update")
            {
                
                string RecordIDd = request["RecordID"] ?? "";
                string A1502 = request["A1502"] ?? "";
                string A1517 = request["A1517"] ?? "";
                string sql = @"update  A15 set A1502='" + SqlEscape(A1502) + @"' ,A1517='" + SqlEscape(A1517) + @"' where RecordID='" + SqlEscape(RecordIDd) + @"';";
                DataSource.ExecuteNonQuery(sql);
                form.Ctx.Put("A00", A00);
                return mapping.FindForward("add");
            }
            else if (type == "calculateA1501")
            {
                // Recomputes and stores the summary; the text returned becomes info, and the
                // refreshed list is put into the context as data.
                string info = updateA1501(form, A00);
                form.Ctx.Put("info", info);
                return mapping.FindForward("info");
            }
            else if (type == "saveA1501")
            {
                string A1501 = WebCommon.GetContextValue(form, request, "A1501");
                bool info = Save_A1501(A00, A1501);
                form.Ctx.Put("info", info);
                return mapping.FindForward("info");
            }
            else if (type == "getA1501")
            {
                string info = Get_A1501(A00);
                form.Ctx.Put("info", info);
                return mapping.FindForward("info");
            }


            return mapping.FindForward("success");
        }

        /// <summary>
        /// 根据考核等级在A01表中修改A1501的值
        /// </summary>
        /// <param name="form"></param>
        /// <param name="A00"></param>
        /// <returns></returns>
        private static string updateA1501(SolraDex.ezWeb.Action.ActionForm form, string A00)
        {
            string A1501 = "";
            string sql = @"SELECT A1502,ZB18.DmCpt AS A1517_value
                         FROM a15
                         LEFT JOIN ZB18 ON  ZB18.Dmcod = A15.A1517
                         WHERE a00='{0}' and isnull( A1502,'') <> ''
                         ORDER BY A1502 DESC
                         LIMIT 0,2 ;";
            sql = string.Format(sql, SqlEscape(A00));
            DataTable dt = DataSource.ExecuteQuery(sql);
            //计算年度考核情况并更新A1501
            if (dt.Rows.Count == 2)
            {
                // Rows arrive newest first, so row 1 is the earlier year and row 0 the later one.
                // Equal grades are named once for both years, while different grades get one
                // clause for each year.
                string year1 = dt.Rows[1][0] + "";
                string dengji1 = dt.Rows[1][1] + "";
                string year2 = dt.Rows[0][0] + "";
                string dengji2 = dt.Rows[0][1] + "";
                if (dengji1 == dengji2)
                {
                    A1501 = year1 + "年、" + year2 + "年年度考核均为" + dengji1 + "。";
                }
                else
                {
                    A1501 = year1 + "年年度考核为" + dengji1 + "," + year2 + "年年度考核为" + dengji2 + "。";
                }
            }
            else if (dt.Rows.Count == 1)
            {
                // With one record the summary names that year only. With none A1501 stays empty,
                // and the update below clears the stored summary.
                string year1 = dt.Rows[0][0] + "";
                string dengji1 = dt.Rows[0][1] + "";

                A1501 = year1 + "年年度考核为" + dengji1 + "。";
            }
            sql = @"Update A01 set A1501='{1}' where A01.A00 = '{0}';";
            sql = string.Format(sql, SqlEscape(A00), SqlEscape(A1501));
            DataSource.ExecuteNonQuery(sql);

            //返回值 刷新列表
            sql = @"SELECT RecordID,A1502,A1517,ZB18.DmCpt AS A1517_value
                            FROM a15
                            LEFT JOIN ZB18 ON ZB18.Dmcod = A15.A1517
                            WHERE a00='{0}' and isnull( A1502,'') <> ''
                            ORDER BY A1502 DESC;";
            sql = string.Format(sql, SqlEscape(A00));
            dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("data", dt);
            return A1501;
        }
        /// <summary>
        /// 保存考核结果-人员维护
        /// </summary>
        /// <param name="stra00"></param>
        /// <param name="strA1501"></param>
        /// <returns></returns>
        public bool Save_A1501(string stra00, string strA1501)
        {
            bool isSuccess = true;
            // A failed update returns false instead of throwing, while an id that matches no row
            // still returns true.
            string sql = @" update a01 set A1501 = '" + SqlEscape(strA1501) + @"' where a00 = '" + SqlEscape(stra00) + @"' ";
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch
            {
                isSuccess = false;
            }
            return isSuccess;
        }
        /// <summary>
        /// 获取考核结果-人员维护
        /// </summary>
        /// <param name="a00"></param>
        /// <returns></returns>
        public string Get_A1501(string a00)
        {
            string A1501 = "";
            string sql = @" select A1501 from a01 where a00 = '" + SqlEscape(a00) + @"' ";
            A1501 = (DataSource.ExecuteScalar(sql)).ToString();
            return A1501;
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
