/*
 * Holds two actions that reorder people inside one unit. UpDateUnitSortResultAction writes each
 * person's position in the submitted pipe list into A02.A0225 for that unit, then rebuilds
 * A01_ORDER from the unit's B01_order and that A0225. Its static helpers rebuild A01_ORDER for a
 * list, a table or all of A01, and its EscapeSql is shared with the second action.
 * UpDateUnitSortResultNQGBAction builds an order string per person from the BJJA25 bjja2501 value
 * and the list position, and saves it as nqgb_order across the unit's Show_Group. It then
 * refreshes BJJA25.BJJA2517, logs each change and returns the reloaded list.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Diagnostics;

using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Controller;

using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web {
    /// <summary>
    /// 单个单位中人员排序
    /// </summary>
    public class UpDateUnitSortResultAction : SolraDex.ezWeb.Controller.Action
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(SolraDex.GBXXGL.Web.UpDateUnitSortResultAction));
         /// <summary>
         /// Numbering starts at 1 in list order, so for a|b|c person a gets A0225 1 and c gets 3;
         /// only A02 rows of this unit change. Empty entries still take a number. Errors are logged
         /// and put under both err and error, and the success forward is returned either way.
         /// </summary>
         public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {           
            string UnitID = WebCommon.GetContextValue(form, request, "UnitID");//单位ID
            string PersonIDs = WebCommon.GetContextValue(form, request, "PersonIDs");//单位中人员排序信息           
            int num = 0;
            string sqlstr = "";
            try
            {
                foreach (string PersonID in PersonIDs.Split('|'))
                {
                    num += 1;
                    sqlstr = " UPDATE A02 SET A0225={0}  WHERE A00='{1}' AND  A0201B = '{2}';";
                    sqlstr = string.Format(sqlstr, num, EscapeSql(PersonID), EscapeSql(UnitID));
                    DataSource.ExecuteNonQuery(sqlstr);
                }
                //需要对人员信息的职务级别信息进行更新
                setA01_order(PersonIDs);
            }
            catch (SqlException ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                form.Ctx.Put("err", ex.Message);
                form.Ctx.Put("error", ex.Message);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                form.Ctx.Put("err", ex.Message);
                form.Ctx.Put("error", ex.Message);
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Builds three groups of ten zeros, each followed by a dash, then the number left-padded
        /// with zeros to ten digits, 43 characters in all; negatives become 0. The largest int has
        /// ten digits, so the padding count never goes below zero.
        /// </summary>
        public static string intToVarchar(int num_int)
        {
            String num_str = "";
            if (num_int < 0)
            {//负数强制变成0
                num_int = 0;
            }
            
            int num_int1 = num_int;//就是这个数
            int size_int = 0;//它的位数,如果是0,则size_int=0,
            // The loop counts divisions by ten, which is one less than the digit count: 0 to 9
            // give 0 and 10 to 99 give 1. For 42, size_int becomes 10 - 2 = 8, so eight zeros
            // precede 42.
            while (num_int1 >= 10)
            {
                num_int1 = (int)num_int1 / 10;//如果是0,num_int1=0
                size_int++;
            }
            //10位数  同nodeid排序方法
            size_int = 10 - (size_int + 1);
            num_str = "0000000000-0000000000-0000000000-";
            for (int i = 1; i <= size_int; i++)
            {
                num_str += "0";
            }
            num_str += num_int.ToString();
            return num_str;
        }
        /// <summary>
        /// For each non-blank person ID, takes the first current (a0255 '1') A02 row by A0223. It
        /// pads that row's unit B01_order and its A0225 to ten characters with leading zeros and
        /// stores 0000000000-0000000000-B01_order-A0225 in A01_ORDER. For example, B01_order 12 and
        /// A0225 3 end in 0000000012-0000000003.
        /// </summary>
        public static void setA01_order(string A00s)
        {
            foreach (string item in A00s.Split('|'))
            {
                if (item.Trim().Length > 0)
                {

                    string sql = @"SELECT B01_order,A0225
                            from a02 
                            left join B01 on a02.A0201B=B01.b00
                            where a00='{0}'  and A02.a0255='1'
                            ORDER BY A0223
                            LIMIT 0,1;";
                    sql = string.Format(sql, EscapeSql(item));
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    // LIMIT yields at most one row; a person without a current A02 row keeps the
                    // old A01_ORDER.
                    if (dt.Rows.Count == 1)
                    {
                        // A missing B01 match formats as an empty string and so pads to ten zeros;
                        // PadLeft never cuts values longer than ten characters.
                        string B01_order = string.Format("{0}",dt.Rows[0][0]);
                        string A0225 = string.Format("{0}",dt.Rows[0][1]);
                            
                        B01_order = B01_order.PadLeft(10, '0');
                        A0225 = A0225.PadLeft(10, '0');

                        string b01_order_a02_a0225_new = "0000000000-0000000000-" + B01_order + "-" + A0225;

                        DataSource.ExecuteNonQuery("UPDATE A01 SET A01_ORDER ='" + EscapeSql(b01_order_a02_a0225_new) + "' WHERE A00='" + EscapeSql(item) + "';");
                    }
                }
            }
        }

        /// <summary>
        /// Joins the A00 value of every row with pipes and passes the result on. A null table, or
        /// one without an A00 column, yields an empty string, and setA01_order skips that because
        /// its single entry is blank.
        /// </summary>
        public static void SetA01OrderByTable(DataTable dtSource)
        {
            string param = "";
            //如果存在A00则记录
            if (dtSource != null && dtSource.Columns["A00"] != null)
            {
                for (int i = 0; i < dtSource.Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        param += dtSource.Rows[i]["A00"];
                    }
                    else
                    {
                        param += "|" + dtSource.Rows[i]["A00"];
                    }
                }
            }
            setA01_order(param);
        }
        /// <summary>
        /// Recomputes A01_ORDER for every A01 row, running one query and one update per person.
        /// </summary>
        public static void SetA01Order_All()
        {
            string sql = " select a00 from a01 ; ";
            DataTable dtA01 = DataSource.ExecuteQuery(sql);
            SolraDex.GBXXGL.Web.UpDateUnitSortResultAction.SetA01OrderByTable(dtA01);
        }
        /// <summary>
        /// Doubles single quotes for quoted SQL literals and returns null for null; internal so the
        /// NQGB action in this file can use it.
        /// </summary>
        internal static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
    /// <summary>
    /// 依据干部排序规则进行排序
    /// </summary>
    public class UpDateUnitSortResultNQGBAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// paixu saves the new orders and returns the reloaded list for the page, and personId
        /// comes back as the last processed ID. DoObbevik is then called for A01 and A02_Function,
        /// and an exception from it still leads to the success forward.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string UnitID = WebCommon.GetContextValue(form, request, "UnitID");//单位ID
            string PersonIDs = WebCommon.GetContextValue(form, request, "PersonIDs");//单位中人员排序信息
            string selectjb03 = WebCommon.GetContextValue(form, request, "selectjb03");             
            string PersonID = "";
            DataTable dt = paixu(UnitID,PersonIDs,selectjb03,ref PersonID);//重新查询

            form.Ctx.Put("DT", dt);

            #region  指标体系记录值 // 记录根本日期的比较数据

            try
            {
                // Quotes are removed and pipes become commas, so a|b is passed as a,b, once for
                // each of the two tables.
                string[] vals1 = { PersonIDs.Replace("'", "").Replace("|", ","), PersonIDs.Replace("'", "").Replace("|", ",") };

                string tables1 = "A01,A02_Function";
                string[] lodesp = { "UDPerOrderByPerson '" + UnitID + "','" + PersonID + "'" };

                ObbevikCommon.DoObbevik(vals1, tables1, null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "集体内排序:" + tables1);
            }
            catch
            {
                return mapping.FindForward("success");
            }
            #endregion

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 对单位中的人员进行排序
        /// </summary>
        /// <param name="UnitID"></param>
        /// <param name="PersonIDs"></param>
        /// <param name="selectjb03"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        public DataTable paixu(string UnitID, string PersonIDs, string selectjb03, ref string personId)
        {
            // The steps run in this order: build the unit's listing query limited by the user's
            // right subquery, and read it once to get the old values. Then look up each person's
            // bjja2501, save and log each new order, and rerun the query for the result.
            string strQX = SolraDex.GBXXGL.Web.UserRight.GetPersonRight();  //创建查询权限
            string Nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId(); //登陆节点ID
            string ParentID = NodeConstantOption.GetConstantValue("64D08F36-AE27-448D-8CC2-643BB2C1E15E");//cookie中获取
            string strNodeJb03 = NodeConstantOption.GetCurrentNodeJb03();
            // {0} is the escaped unit ID and {1} the permission subquery, joined as a derived
            // table. A person is listed when they have a BJJA25 row with Bjja2599 1 and an empty
            // BJJA2511, and BJXA0109 is 1. They also need an A02_Function post in this unit, or in
            // any unit sharing its Show_Group. Rows sort by 排序1 to 排序5, and the 9999 defaults put
            // missing values last.
            string strSql = string.Format(" select A01.A00 "
	                            + " ,A01.A0101"
                                + ",(CASE A02_ZaiRenZhiWu WHEN '1' THEN a02_function.a02_a0215_bjxa0202 ELSE  a01_function.a02_a0215_all_mingce end) as A02_A0215"
	                            + " ,ZB02.Dmcpt"
                                + " ,ifnull( bjja25.BJJA2517,'9999999999-9999999999-9999999999-9999999999')  as  BJJA2517 "
	                            + " ,BJ251.inpfrq  AS `排序1` "
                                + " ,dbo.GetNQGBOrder('{0}',a01.a00) as `排序2`\r\n"
                                + " , (case when BJ251.dmcod='300' and (A01_Function.A05_A0501B_Dmcod='0122' or A01_Function.A05_A0501B_Dmcod='QY02')  "
                                + " THEN A01_Function.a01_order ELSE '9999999999-9999999999-9999999999-9999999999' END) AS `排序3`\r\n"
                                + " , (case when ifnull(zb09.dmcod,'')='' then 9999 else zb09.inpfrq end) as `排序4`\r\n"
                                + "	,ifnull( a01_function.curgradetime,now()) AS `排序5`\r\n"
                                + " from A01"
                                + "     inner join  (select  * from BJJA25  where	Bjja2599='1' )  bjja25 on bjja25.a00=a01.a00 "
	                            + " LEFT JOIN A02_Function ON A01.A00 = A02_Function.A00 and  a02_function.a0201b='{0}'   "
	                            + " LEFT JOIN ZB02 ON A02_function.A0201B = ZB02.Dmcod "
		                        + " left join BJ251 on bjja25.BJJA2501 = BJ251.Dmcod"
								+ "		left join A01_Function on A01_Function.A00 = A01.A00"
								+ "		left join zb09 on zb09.dmcod = A01_Function.A05_A0501B_Dmcod "
                                + " INNER JOIN (\r\n"
	                            + "    select  distinct a01.a00 as col1 from a01  \r\n"
	                            + "    INNER join a02_function on a01.a00=a02_function.a00 \r\n"
	                            + "    INNER join nqgb_b01_node_r a on a02_function.a0201b=a.b00 \r\n"
	                            + "    INNER join nqgb_b01_node_r b on a.show_group=b.show_group  \r\n"
	                            + "    WHERE  b.b00 = '{0}'   \r\n"
	                            + "    UNION \r\n"
	                            + "    SELECT  distinct a01.a00 as col1 from a01   \r\n"
	                            + "    INNER join a02_function on a01.a00=a02_function.a00  \r\n"
	                            + "    LEFT join nqgb_b01_node_r c on c.b00=a02_function.a0201b \r\n"
	                            + "    WHERE a02_function.a0201b ='{0}'  and c.recordid is null \r\n"
	                            + "    ) t ON t.col1=a01.a00\r\n\r\n"
                                + " inner JOIN  ({1}) as QX on A01.A00 = QX.A00 "
                                + " WHERE bjja25.BJJA2599=1 and  A01.BJXA0109 = 1  and ifnull(bjja25.BJJA2511,'') = ''   order by `排序1` ,`排序2`,`排序3`,`排序4`,`排序5` "
                                ,UpDateUnitSortResultAction.EscapeSql(UnitID),strQX, strNodeJb03);
            string sqlQuery = strSql;
            DataTable dt1 = DataSource.ExecuteQuery(strSql);
            string strPersonId="";
            // IDs are upper-cased before splitting, so the saved and logged IDs are upper case
            // whatever the input.
            string strPersonIds = PersonIDs.ToUpper();
            string[] str = strPersonIds.Split('|');
            int count = str.Length;
            //获取所有人的职务层次字符：1001
            DataTable dtTypes = GetTypeInfo(str);
            
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            conn.Open();
            using (MySql.Data.MySqlClient.MySqlTransaction trans = conn.BeginTransaction())
            {
                // An exception at any person triggers Rollback and is swallowed, so the loop stops
                // at that person but the method still reloads and returns the list.
                try
                {
                    SolraDex.DBLog.Web.CommonLog log = new SolraDex.DBLog.Web.CommonLog();
                    // A person's zero-based place in the list becomes the last group of the order,
                    // so the first ID gets 0000000000.
                    for (int i = 0; i < count; i++)
                    {          
                        //排序字段
                        personId= str[i];
                        string strOrder = GetOrderString(dtTypes, personId, i);
                        SaveOrder(UnitID,personId, strOrder);
                        DataRow[] rows = dt1.Select("A00='" + UpDateUnitSortResultAction.EscapeSql(personId) + "'");
                        // The old value is the person's 排序2 from the query read before any update,
                        // or empty when the person is not in that result.
                        string lastValue = rows.Length == 0 ? "" : "nqgb_order=" + rows[0]["排序2"].ToString() + "&A0201B=" + UnitID + "&A00=" + personId;
                        string nowValue = "nqgb_order=" + strOrder + "&A0201B=" + UnitID + "&A00=" + personId;
                        ezWeb.Log.DataEntity entity = new SolraDex.ezWeb.Log.DataEntity(nowValue, lastValue, "A02_Function", ezWeb.Log.DataOpType.Modify, personId);
                        entity.OP_TYPE = "order";
                        entity.OP_CLASS = "SolraDex.GBXXGL.Web.UpDateUnitSortResultNQGBAction";
                        log.DataModify(entity);
                    }
                    trans.Commit();
                }
                catch (Exception)
                {
                    trans.Rollback();
                }
            }
            conn.Close();
            #region//sql执行
            //格式化数据
            MySql.Data.MySqlClient.MySqlDataAdapter ada = new MySql.Data.MySqlClient.MySqlDataAdapter(sqlQuery, conn);

            DataSet ds = new DataSet();
            // Fill opens the closed connection for the read and closes it again afterwards.
            ada.Fill(ds, "Persons");


            DataTable dt = ds.Tables["Persons"];

            #endregion
            return dt;
            
        }
        /// <summary>
        /// Builds a quoted, comma-separated IN list from the non-blank IDs, so A and B give
        /// 'A','B'. It then returns a00 and bjja2501 from the BJJA25 rows with bjja2599 1 for those
        /// IDs.
        /// </summary>
        public static DataTable GetTypeInfo(string[] arryA00s)
        {
            DataTable dt = new DataTable();
            string sqlstr = "";
            string str = "";
            foreach (string A00 in arryA00s)
            {
                if (!string.IsNullOrEmpty(A00.Trim()))
                {
                    sqlstr = sqlstr + (string.IsNullOrEmpty(sqlstr.Trim()) ? "" : ",") + "'" + UpDateUnitSortResultAction.EscapeSql(A00) + "'";
                }
            }
            str = " select a00,bjja2501 from BJJA25 where a00 in (" + sqlstr + ") and bjja2599=1 ";

            dt = DataSource.ExecuteQuery(str);
            return dt;
        }
        /// <summary>
        /// 获取【文件中】人员【图片中单位下】的【在职情况】的排序信息
        /// 拼接成：0000000000-0000000000-政协人员ORDER（10位）-人员ORDER（10位）
        /// </summary>
        /// <param name="A00"></param>
        /// <param name="num_int"></param>
        /// <returns></returns>
        public static string GetOrderString(DataTable dt, string A00, int num_int)
        {
            string OrderString = "0000000000-0000000000-";//排序字段
            string strA = "";//在职情况所在机构ORDER排序
            string strB = "";//人员信息所在机构Order排序
            string num_str = "";
            DataRow[] drs = dt.Select("a00 = '" + UpDateUnitSortResultAction.EscapeSql(A00) + "'");
            if (drs.Length != 0)
            {
                num_str = drs[0]["bjja2501"].ToString();
            }
            else
            {
                num_str = "";
            }
            strA = num_str.PadLeft(10, '0');
            strB = num_int.ToString().PadLeft(10, '0');
            OrderString = OrderString + strA + "-" + strB;
            return OrderString;
        }
        //通用保存排序字段方法
        public static void SaveOrder(string b00, string a00, string strOrder)
        {
            string sqlstr = "";
            string strB00 = "";
            string str = "  select * from NQGB_B01_NODE_R where Show_Group in \r\n" +
                    " ( select Show_Group from NQGB_B01_NODE_R where B00 = '" + UpDateUnitSortResultAction.EscapeSql(b00) + "' )  ";
            DataTable wbNode = DataSource.ExecuteQuery(str);
            if (wbNode != null && wbNode.Rows.Count > 0)
            {
                for (int i = 0; i < wbNode.Rows.Count; i++)
                {
                    string nodeB00 = UpDateUnitSortResultAction.EscapeSql(wbNode.Rows[i]["b00"].ToString());
                    // Each unit ID is escaped and joined into a quoted list such as 'u1','u2' for
                    // the IN clause below.
                    strB00 += string.IsNullOrEmpty(strB00)?"'"+nodeB00+"'":",'"+nodeB00+"'";
                }
            }
            else
            {
                strB00 = "'" + UpDateUnitSortResultAction.EscapeSql(b00) + "'";
            }
            
            sqlstr = " update A02_Function set nqgb_order ='" + UpDateUnitSortResultAction.EscapeSql(strOrder) + "' where a00 = '" + UpDateUnitSortResultAction.EscapeSql(a00) + "' and a0201b in ("+strB00+") ";
            DataSource.ExecuteNonQuery(sqlstr);
            //更新BJ251使对应a01_function中机构瞬间更新
            str = " UPDATE BJJA25 SET BJJA2517 = dbo.GetBJJA2517('" + UpDateUnitSortResultAction.EscapeSql(a00) + "') where a00='" + UpDateUnitSortResultAction.EscapeSql(a00) + "' and bjja2599='1' ";
            DataSource.ExecuteNonQuery(str);
        }
    }
}
