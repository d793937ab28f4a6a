/*
 * Maintains a person's posts in A02: showing, loading one post, adding, editing, deleting,
 * reordering and an audit check, with the action chosen by the request's "type". Each write keeps
 * two orders current: A0223, the person's post order, and A0225, the person's order within an
 * organisation. It then refreshes A01_ORDER, either directly or through
 * DanWeiSortAction.UpdateA01OrderByB00, runs the SYNA02_Function procedure and reloads the list
 * with ShowPosts. updateA0201B separately rebuilds the person's summary text of main posts in
 * A01.A0201B and logs the old and new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Security;
using System.Data;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
using SolraDex.GBXXGL.Web.ZZBLDGB;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 添加，删除记录Action。
    /// </summary>
    public class editXianRenZhiWuAction : Action
    {
        /// <summary>
        /// 执行添加，删除记录Action。
        /// </summary>
        /// <param name="actionMapping">与此Form相关联的ActionMapping</param>
        /// <param name="actionForm">提交此请求的Action</param>
        /// <param name="request">Http请求</param>
        /// <param name="response">返回结果</param>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing values become empty strings; a type value that no branch handles goes
            // straight to the "success" forward.
            string strA00 = request["A00"] ?? "";
            string strType = request["type"] ?? "";
            if (strType == "show")
            {
                ShowPosts(strA00, form);
            }
            else if (strType == "click")
            {
                string strRecordID = request["RecordID"] ?? "";
                // This loads a single post by RecordID with the same columns as ShowPosts. hidRid
                // then carries the RecordID back to the page for a later update.
                string strSql = @"SELECT 
                               a02.a0201b,b01.B0101,A0201C,A0217,A0255,ZB14.DmCpt as A0255_cpt,
                                A0219,ZB42.DmCpt as A0219_cpt,DateFmt1(A0243) as A0243 ,ID,RECORDID,
                                A0273,ZB161.DmCpt as A0273_cpt,A0245
                                FROM A02
                                left join b01 on a02.a0201b=b01.b00
                                left join ZB14 on a02.a0255=ZB14.dmcod
                                left join ZB42 on a02.A0219=ZB42.dmcod   
                                left join ZB161 on a02.A0273=ZB161.dmcod 
                                WHERE RecordID ='{0}';";
                strSql = string.Format(strSql, EscapeSql(strRecordID));
                DataTable dt = DataSource.ExecuteQuery(strSql);
                form.Ctx.Put("data", dt);
                string strA0201B = DataSource.ExecuteScalar("SELECT isnull(A0201B,'') from A01 where a00 = '" + EscapeSql(strA00) + "';") + "";
                form.Ctx.Put("A0201B", strA0201B);
                form.Ctx.Put("A00", strA00);
                form.Ctx.Put("hidRid", strRecordID);
                return mapping.FindForward("show");
            }
            else if (strType == "add")
            {
                string strA0201B = request["A0201B_hidden"] ?? "";
                string strA0201C = request["A0201C"] ?? "";
                string strA0217 = request["A0217"] ?? "";
                string strA0255 = request["A0255"] ?? "";
                string strA0219 = request["A0219"] ?? "";
                string strA0243 = request["A0243"] ?? "";
                string strA0245 = request["A0245"] ?? "";
                string strA0273 = request["A0273"] ?? "";

                // The new post goes last in the person's order: existing values 1 to 3 give 4, and
                // no posts give 1.
                string strSql = " select ifnull(Max(A0223),0)+1 from A02 where a00='" + EscapeSql(strA00) + "';";
                string A0223 = DataSource.ExecuteScalar(strSql) + "";//strA0223 主要职务显示顺序
                // Counts the person's main posts (A0255 = '1') that have a non-empty organisation;
                // "0" marks this as the person's first main post.
                string strCurrentOrg = DataSource.ExecuteScalar("SELECT COUNT(recordid) from a02 where IFNULL(A0201B,'')!='' and a0255='1' and a00='" + EscapeSql(strA00) + "';") + "";
                string strA0225 = "";//strA0225 机构内部显示顺序

                // For a first main post, the person is placed last in the organisation at that
                // organisation's maximum A0225 plus 1.
                if (strCurrentOrg == "0") //该人员无主职（为首次添加主职）
                {
                    strA0225 = DataSource.ExecuteScalar("select ifnull(Max(A0225),0)+1 from A02 where A0201b='" + EscapeSql(strA0201B) + "';") + "";//获取该机构人员最大内部显示顺序+1   
                }
                else //有主职
                {
                    // When the person already holds a main post, their existing highest A0225 in
                    // this organisation is reused, so all of their posts there share one
                    // in-organisation order.
                    strSql = "select Max(A0225) from a02 where A00 ='" + EscapeSql(strA00) + "' and A0201b='" + EscapeSql(strA0201B) + "';";
                    DataTable dtMax = DataSource.ExecuteQuery(strSql);
                    if (dtMax.Rows.Count == 0)
                    {
                        strA0225 = DataSource.ExecuteScalar("select ifnull(Max(A0225),0)+1 from A02 where A0201b='" + EscapeSql(strA0201B) + "';") + "";//获取该机构人员最大内部显示顺序+1
                    }
                    else
                    {
                        // MAX without GROUP BY returns a null cell when the person has no post in
                        // this organisation, and that case also falls back to the organisation
                        // maximum plus 1.
                        if (dtMax.Rows[0][0] + "" == "")
                        {
                            strA0225 = DataSource.ExecuteScalar("select ifnull(Max(A0225),0)+1 from A02 where A0201b='" + EscapeSql(strA0201B) + "';") + "";//获取该机构人员最大内部显示顺序+1
                        }
                        else
                        {
                            strA0225 = dtMax.Rows[0][0] + "";//该人员在当前A02中最大显示顺序
                        }
                    }
                }
                // A seven-character value such as 2020.05 becomes 2020.05.01 and is stored. Any
                // other length leaves A0243 out of the insert.
                if (strA0243.Length == 7)
                {
                    strA0243 = strA0243 + ".01";
                    // ID receives the same value as A0225. A0223 and A0225 come from the database
                    // scalars above and are inserted without escaping.
                    strSql = @" INSERT INTO A02( RecordID,A00 ,A0201B ,A0201C ,A0217 ,A0255,A0219,A0245,A0273,A0243,A0223,A0225,ID )
                        VALUES  (uuid() ,'" + EscapeSql(strA00) + "' ,'" + EscapeSql(strA0201B) + "' , '" + EscapeSql(strA0201C) + "' ,'" + EscapeSql(strA0217) + "' ,'" + EscapeSql(strA0255) + "','" + EscapeSql(strA0219) + "',  '" + EscapeSql(strA0245) + "','" + EscapeSql(strA0273) + "','" + EscapeSql(strA0243) + "','" + A0223 + "','" + strA0225 + "','" + strA0225 + "')";
                }
                else
                {
                    strSql = @" INSERT INTO A02( RecordID,A00 ,A0201B ,A0201C ,A0217 ,A0255,A0219,A0245,A0273,A0223,A0225,ID )
                        VALUES  (uuid() ,'" + EscapeSql(strA00) + "' ,'" + EscapeSql(strA0201B) + "' , '" + EscapeSql(strA0201C) + "' ,'" + EscapeSql(strA0217) + "' ,'" + EscapeSql(strA0255) + "','" + EscapeSql(strA0219) + "',  '" + EscapeSql(strA0245) + "','" + EscapeSql(strA0273) + "','" + A0223 + "','" + strA0225 + "','" + strA0225 + "')";
                }
                DataSource.ExecuteNonQuery(strSql);

                //第一次添加主职时，更新a01order value值
                if (strCurrentOrg == "0"&&strA0201B!="")
                {
                    //获取机构排序
                    string strSqlB00Order = "SELECT b01_ORDER from b01 where b00='" + EscapeSql(strA0201B) + "';";
                    strSqlB00Order = DataSource.ExecuteScalar(strSqlB00Order) + "";
                    strSqlB00Order = strSqlB00Order.PadLeft(10, '0');
                    strA0225 = strA0225.PadLeft(10, '0');
                    strSql = "UPDATE a01 SET A01_ORDER='0000000000-0000000000-{1}-{2}' where A00='{0}';";
                    strSql = string.Format(strSql, EscapeSql(strA00), strSqlB00Order, strA0225);
                    DataSource.ExecuteNonQuery(strSql);
                }

                //主职添加后，更新A01_ORDER用值
                if (strCurrentOrg != "0")
                {
                    // When the person already had a main post, A01_ORDER is recomputed for
                    // everyone in the organisation through DanWeiSortAction.
                    List<string> B00List = new List<string>();
                    B00List.Add(strA0201B);
                    DanWeiSortAction action = new DanWeiSortAction();
                    action.UpdateA01OrderByB00(B00List);
                }
                // The procedure runs after the insert and the order updates, so it sees the final
                // A02 rows.
                SynA02Function(strA00);

                ShowPosts(strA00, form);
                return mapping.FindForward("show");
            }
            else if (strType == "delete")
            {
                string strRecordID = request["RecordID"] ?? "";

                // The remaining posts keep their A0223 values, so removing a post leaves a gap in
                // the order.
                string strSql = "delete from A02 where RecordID='" + EscapeSql(strRecordID) + "';";
                DataSource.ExecuteNonQuery(strSql);
                SynA02Function(strA00);
                ShowPosts(strA00, form);
                return mapping.FindForward("show");
            }
            else if (strType == "update")
            {
                string strRecordID = request["RecordID"] ?? "";
                string strA0201B = request["A0201B_hidden"] ?? "";
                string strA0201C = request["A0201C"] ?? "";
                string strA0217 = request["A0217"] ?? "";
                string strA0255 = request["A0255"] ?? "";
                string strA0219 = request["A0219"] ?? "";
                string strA0243 = request["A0243"] ?? "";
                string strA0245 = request["A0245"] ?? "";
                string strA0273 = request["A0273"] ?? "";

                //新添加的as内容
                string strsa = "";

                // Uses the same seven-character date rule as add; A0243 is changed only when that
                // rule applies.
                if (strA0243.Length == 7)
                {
                    strA0243 = strA0243 + ".01";
                    strsa = strsa + ",A0243='" + EscapeSql(strA0243) + "'";
                }

                //判断"更改主职务为兼职"功能
                DataTable dt = DataSource.ExecuteQuery("select A0201B,A0255,A0223 from A02 where RecordID='" + EscapeSql(strRecordID) + "';");
                string strA0201BOld = dt.Rows[0]["A0201B"].ToString();
                string strA0255Old = dt.Rows[0]["A0255"].ToString();
                string A0223Old = dt.Rows[0]["A0223"].ToString();
                //判断从主职变为其他类型，且为主职中的第一职务
                if (strA0255Old == "1" && A0223Old == "1" && strA0255 != "1")
                {
                    //判断除第一个任职以外还有无主职
                    DataTable dtA02 = DataSource.ExecuteQuery("SELECT * FROM A02 WHERE A00='" + EscapeSql(strA00) + "' AND A0255='1';");
                    DataTable dtA02_1 = DataSource.ExecuteQuery("SELECT * FROM A02 WHERE A00='" + EscapeSql(strA00) + "' AND A0255!='1';");
                    int count = dtA02.Rows.Count;
                    // This shift also touches the edited record itself, and the next statement
                    // then overwrites its value.
                    DataSource.ExecuteNonQuery("update A02 set A0223=A0223-1 where a00='" + EscapeSql(strA00) + "' and  A0255='1' ;");//方便调用时使用，不会出现两自由职务主职现象
                    DataSource.ExecuteNonQuery("update A02 set A0223=" + count + " where RecordID='" + EscapeSql(strRecordID) + "';");//放在最后主职。
                }
                string strSql = "update  A02 set A0201B='" + EscapeSql(strA0201B) + "' ,A0201C='" + EscapeSql(strA0201C) + "',A0217='" + EscapeSql(strA0217) + "',A0255='" + EscapeSql(strA0255) + "',A0219='" + EscapeSql(strA0219) + "',A0245='" + EscapeSql(strA0245) + "',A0273='" + EscapeSql(strA0273) + "'" + strsa + " where RecordID='" + EscapeSql(strRecordID) + "';";
                //增加一层判断，目的为，如果原来是 现在职务，如果更新过工作单位，必须更新a01order值
                if (strA0201BOld != strA0201B)
                {
                    string strsb = DataSource.ExecuteScalar("SELECT MAX(A0225)+1 from A02 where A0201b='" + EscapeSql(strA0201B) + "';") + "";//获取最大顺序
                    if (string.IsNullOrEmpty(strsb)) strsb = "1";
                    strSql = "update  A02 set A0201B='" + EscapeSql(strA0201B) + "' ,A0201C='" + EscapeSql(strA0201C) + "',A0217='" + EscapeSql(strA0217) + "',A0255='" + EscapeSql(strA0255) + "',A0219='" + EscapeSql(strA0219) + "',A0245='" + EscapeSql(strA0245) + "',A0273='" + EscapeSql(strA0273) + "',A0225='" + strsb + "'" + strsa + " where RecordID='" + EscapeSql(strRecordID) + "';";
                }
                DataSource.ExecuteNonQuery(strSql);

                //更新A01ORDER值
                if (strA0201BOld != strA0201B || strA0255Old != strA0255)
                {
                    List<string> B00List = new List<string>();
                    B00List.Add(strA0201B);
                    B00List.Add(strA0201BOld);
                    DanWeiSortAction action = new DanWeiSortAction();
                    action.UpdateA01OrderByB00(B00List);
                }
                SynA02Function(strA00);
                // Unlike add and delete, this branch ends at the final "success" forward.
                ShowPosts(strA00, form);
            }
            else if (strType == "new")
            {
                // Opens an empty form: only A00 and the "new" flag go to the page.
                form.Ctx.Put("A00", strA00);
                form.Ctx.Put("new", "1");
                return mapping.FindForward("show");
            }
            else if (strType == "order")
            {
                // ridList holds RecordIDs in their new order, separated by '|'. Each one gets
                // A0223 equal to its position from 1, and the loop stops at the first empty entry,
                // so "r1|r2|" gives r1 = 1 and r2 = 2.
                string ridList = request["ridList"] ?? "";
                string strSql = "";
                string A0201B = "";
                string A0201BTop = "";
                List<string> orgChangeList = new List<string>();
                int i = 0;
                string[] aRecordIds = ridList.Split('|');
                foreach (string aR in aRecordIds)
                {
                    //获取顺序改变后，主职机构
                    if (i == 0)
                    {
                        A0201B = DataSource.ExecuteScalar("select A0201B from A02 where RecordID='" + EscapeSql(aR) + "';") + "";
                        A0201BTop = DataSource.ExecuteScalar("select A0201B from A02 where A00='" + EscapeSql(strA00) + "' and a0255='1' and ifnull(A0201B,'')!='' order by A0223 limit 0,1;") + "";
                        if (A0201B != A0201BTop) //变更主职
                        {
                            orgChangeList.Add(A0201B);
                            orgChangeList.Add(A0201BTop);
                        }
                    }
                    i++;
                    if (aR == "")
                    {
                        break;
                    }
                    strSql = @"update A02 set A0223=" + i + " where RecordID='" + EscapeSql(aR) + "';";
                    DataSource.ExecuteNonQuery(strSql);
                }

                if (orgChangeList.Count > 0)
                {
                    DanWeiSortAction action = new DanWeiSortAction();
                    action.UpdateA01OrderByB00(orgChangeList);
                }
                SynA02Function(strA00);
            }
            else if (strType == "dataaudit")
            {
                //材料审核     
                string strRecordID = request["recordid"] ?? "";
                // The audit looks for other posts of the person with A0255 between '1' and '4'.
                // The search is limited to the child organisations of the root when there are any,
                // and it sets result to "1" if such a post exists, otherwise "0".
                string strSql = " select * from a02 where 1=1  and a00 = '" + EscapeSql(strA00) + "' and a0255 in ('1','2','3','4') ";
                string strBrotherOrg = CommonClass.getRootB00();
                string strOrgChildren = CommonClass.getXiaJiB00(strBrotherOrg);

                if (!string.IsNullOrEmpty(strOrgChildren))
                {
                    strSql += " and A0201B in (" + strOrgChildren + ") ";
                }

                if (!string.IsNullOrEmpty(strRecordID))
                {
                    // Leaves out the record being edited, so that a post is not counted against
                    // itself.
                    strSql += "  and recordid <> '" + EscapeSql(strRecordID) + "' ";
                }

                DataTable dtAudit = DataSource.ExecuteQuery(strSql);
                if (dtAudit != null && dtAudit.Rows.Count > 0)
                {
                    form.Ctx.Put("result", "1");
                }
                else
                {
                    form.Ctx.Put("result", "0");
                }
                return mapping.FindForward("dataaudit");
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Puts the person's posts (data), the person's 工作单位及职务 (A0201B) and the person (A00) in the page context.
        /// </summary>
        private static void ShowPosts(string strA00, ActionForm form)
        {
            string strSql = @"SELECT 
                                a02.a0201b,b01.B0101,A0201C,A0217,A0255,ZB14.DmCpt as A0255_cpt,
                                A0219,ZB42.DmCpt as A0219_cpt,DateFmt1(A0243) as A0243 ,ID,RECORDID,
                                A0273,ZB161.DmCpt as A0273_cpt,A0245
                                FROM A02
                                left join b01 on a02.a0201b=b01.b00
                                left join ZB14 on a02.a0255=ZB14.dmcod
                                left join ZB42 on a02.A0219=ZB42.dmcod   
                                left join ZB161 on a02.A0273=ZB161.dmcod  	
                                WHERE a00 ='{0}'
                                ORDER BY   A0223;";
            // The list is ordered by A0223, the same order that the add, update and order branches
            // maintain.
            strSql = string.Format(strSql, EscapeSql(strA00));
            DataTable dt = DataSource.ExecuteQuery(strSql);
            form.Ctx.Put("data", dt);

            string strA0201B = DataSource.ExecuteScalar("SELECT isnull(A0201B,'') from A01 where a00 = '" + EscapeSql(strA00) + "';") + "";
            form.Ctx.Put("A0201B", strA0201B);

            form.Ctx.Put("A00", strA00);
        }

        /// <summary>
        /// Rebuilds the person's A02_Function rows from A02 after a post save.
        /// </summary>
        private static void SynA02Function(string a00)
        {
            DataSource.ExecuteNonQuery("SYNA02_Function", new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@A00", a00) });
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Same escaping as in the attachment action: backslashes and single quotes are doubled
            // for MySQL string literals, and null becomes an empty string.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 修改A01_ORDER中所有单位信息
        /// </summary>
        /// <param name="A00">修改的A00</param>
        public static string updateA0201B(string A00)
        {
            // Reads only the person's main posts, in A0223 order. When b01.b0131 is 'S', the
            // organisation name is prefixed with the result of f_GetParentB00.
            string sql = @"SELECT 
                            a02.a0201b
                            ,concat(ifnull( case b01.b0131 when 'S' then f_GetParentB00(b01.B00,'P') else '' end,''),IFNULL(b01.B0101,'')) as B0101
                            ,A0201C,A0217,
                            A0219,ZB42.DmCpt as A0219_cpt
                            FROM A02
                            left join b01 on a02.a0201b=b01.b00
                            left join ZB42 on a02.A0219=ZB42.dmcod   	
                            left join B01 as B01_2 on b01.b0144b=B01_2.B00 AND b01.B0131='S'
                            WHERE a00 ='{0}' and a02.a0255='1'
                            ORDER BY   A0223; 	";
            sql = string.Format(sql, EscapeSql(A00));
            DataTable dt = DataSource.ExecuteQuery(sql);
            string value = "";

            string temp = "";
            int recordCount = 0;//记录数
            int tempOrder = 0;
            if (dt != null)
            {
                recordCount = dt.Rows.Count;
            }
            // Consecutive posts in the same non-empty organisation add only their duty after "、".
            // A change of organisation adds "，" followed by the organisation name, A0201C and
            // duty. For example, X主任, X书记 and then Y委员 give X主任、书记，Y委员.
            foreach (DataRow dr in dt.Rows)
            {
                if (tempOrder == 0)
                {
                    temp = dr["a0201b"] + "";
                    value = value + dr["B0101"] + dr["A0201C"] + dr["A0217"];
                }
                else
                {
                    if (dr["a0201b"] + "" == temp && !string.IsNullOrEmpty(dr["a0201b"] + ""))
                    {
                        value += "、" + dr["A0217"];
                    }
                    else
                    {
                        temp = dr["a0201b"] + "";
                        value += "，" + dr["B0101"] + dr["A0201C"] + dr["A0217"];
                    }
                }
                tempOrder++;
            }
            //更新a01中A0201B值
            //获取已有A0201B值
            sql = "select A0201B from a01 WHERE A00='" + EscapeSql(A00) + "';";
            // The previous text is read before it is overwritten, so the log below can record both
            // the old and the new value.
            string prevA0201b = DataSource.ExecuteScalar(sql) + "";
            sql = "update A01 set A0201B='" + EscapeSql(value) + "' WHERE A00='" + EscapeSql(A00) + "';";
            sql = string.Format(sql, A00);
            DataSource.ExecuteNonQuery(sql);

            #region 数据日志
            DataEntity myDataEntity = null;
            CommonLog myCommonLog = new CommonLog();
            // The log entry carries the new and old text, the A01 table, an update type and the
            // person's A00.
            myDataEntity = new SolraDex.ezWeb.Log.DataEntity("工作单位及职务," + value, "工作单位及职务," + prevA0201b, "A01", SolraDex.ezWeb.Log.DataOpType.Update, A00);
            myDataEntity.OP_TYPE = "data";
            myDataEntity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
            myDataEntity.USERIP = "";
            myCommonLog.DataModify(myDataEntity);
            #endregion
            // Returns the same text that was written to A01.A0201B.
            return value;
        }
    }
}
