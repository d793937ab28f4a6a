/*
 * Passes record keys to FunctionTableRelationSend for distribution. obbevik splits comma lists of
 * keys and table codes, together with a parallel HandleTypes array, into batches of No*22 and
 * hands each batch to DoObbevik. getKeys builds such a key list from a query on one table.
 * DoObbevik reads NODE_ID from the current web session and sets the static AppVariable log path,
 * picture path and connection before it constructs the sender, so it must run inside an HTTP
 * request. Connections come from the DBConStr app setting, and one static connection is shared by
 * every call.
 */
using System;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.JalviRex;
using System.Configuration;
using SolraDex.ezWeb;

namespace SolraDex.DataMove.Data
{
    class ObbevikComm
    {
        /// <summary>
        /// Returns a new connection that is not opened; the caller opens and closes it.
        /// </summary>
        private SqlConnection GetConn()
        {
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = ConfigurationSettings.AppSettings["DBConStr"];
            return conn;
        }
        /// <summary>
        /// 子集维护的信息集合
        /// </summary>
        private string d01_ids;
        private string a01_ids;
        private string b01_ids;

        /// <summary>
        /// Built once when the class is first used and never opened here; every DoObbevik call
        /// hands this same object to AppVariable.conn.
        /// </summary>
        public static SqlConnection  conn = new ObbevikComm().GetConn();

        /// <summary>
        /// 组织机构子集
        /// </summary>
        public string D01_ids
        {
            set
            {
                d01_ids = value;
            }
            get
            {
                return d01_ids;
            }

        }
        /// <summary>
        /// 人员子集维护
        /// </summary>
        public string A01_ids
        {
            set
            {
                a01_ids = value;
            }
            get
            {
                return a01_ids;
            }

        }
        /// <summary>
        /// 职务子集维护
        /// </summary>
        public string B01_ids
        {
            set
            {
                b01_ids = value;
            }
            get
            {
                return b01_ids;
            }
        }
        /// <summary>
        /// 发送人员，组织机构，职务信息到中间层
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="tblcod"></param>
        /// <param name="operatetype"></param>
        public static void DoObbevik(string[] keys, string tblcod, string[] procedure,
               EnumCommon.HandleTypes[] OperateType)
        {
            string strlog = Constant.AppPath + "Log\\";

            //获取消息失败次数
            string T00_FAILURE_COUNT = "2000";
            // Throws when there is no current request or NODE_ID is missing from the session,
            // because the value is dereferenced directly.
            string node_id = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath+
                "MessageLog\\Dy\\";
            // Joins the application folder, a backslash and the ZHAOPIAN_PATH constant;
            // AppVariable members are static, so each call overwrites the values set by the
            // previous one.
            AppVariable.PicPath=System.Web.HttpContext.Current.Request.PhysicalApplicationPath +"\\"+Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
            AppVariable.conn = conn;
            // The failure count is the fixed 2000 parsed from the string above, and the last
            // argument is always empty.
            FunctionTableRelationSend send = new FunctionTableRelationSend(keys, tblcod, procedure, OperateType,
                int.Parse(T00_FAILURE_COUNT), node_id, string.Empty);
        }

        /// <summary>
        /// 获取子集的对应记录键值
        /// </summary>
        /// <param name="X00">记录标识</param>
        /// <param name="X01">表名</param>
        /// <param name="columValue">字段值</param>
        /// <param name="ColumName">条件字段名</param>
        /// <returns></returns>
        public static string getKeys(string X00, string X01, string columValue, string ColumName,int CNtype)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string keys = "";
            string cmdtext = "";
            // CNtype picks the filter: 1 binds columValue as a parameter for an equality test, 2
            // inlines it as an IN list such as '1','2', and 3 appends it as raw trailing SQL such
            // as a where clause; any other value leaves the command empty and Fill throws.
            switch (CNtype)
            {
                case 1:
                    cmdtext = "select " + X00 + " from  " + X01 + "  where " + ColumName + " = @columValue";
                    break;
                case 2:
                    cmdtext = "select " + X00 + " from  " + X01 + "  where " + ColumName + " in (" + columValue + ")";
                    break;
                case 3:
                    cmdtext = "select " + X00 + " from  " + X01 + " " + columValue;
                    break;
            }

            // Uses its own connection rather than the static one, and closes it in finally even
            // when Fill throws.
            SqlConnection conn1 = new ObbevikComm().GetConn();
            conn1.Open();
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(cmdtext, conn1);
                if (CNtype == 1)
                {
                    // A null columValue is bound as an empty string.
                    da.SelectCommand.Parameters.AddWithValue("@columValue", columValue ?? "");
                }
                da.Fill(ds);
            }
            finally
            {
                conn1.Close();
            }
            // Appends each row's X00 value and a comma, so rows 5 and 9 give 5,9, before
            // GetLastSignDelete; no rows leave an empty string.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                keys = keys + ds.Tables[0].Rows[i][X00].ToString() + ",";

            }
            keys = CommonsMethod.GetLastSignDelete(keys, ",");

            return keys;
        }

        /// <summary>
        /// Keys, table codes and HandleTypes are matched by index, so all three must line up, with
        /// at least as many HandleTypes and table codes as keys.
        /// </summary>
        public static void obbevik(string strKeys, string strTbls, string[] proc, EnumCommon.HandleTypes[] HandleTypes, int No)
        {
            try
            {
                string[] temss = new string[0];
                string Keys = CommonsMethod.GetLastSignDelete(strKeys, ",");
                temss = Keys.Split(',');

                string Tbls = CommonsMethod.GetLastSignDelete(strTbls, ",");
                string temss2 = "";
              

                string[] bltse = Tbls.Split(',');
                //远程发布数据
                if (temss.Length > No * 22)
                {
                    // Batch size is No*22, e.g. No=1 and 50 keys give (50+21)/22 = 3 batches of
                    // 22, 22 and 6; No must be positive, since 0 makes the loop's division throw.
                    EnumCommon.HandleTypes[] localeddyhTypes = new EnumCommon.HandleTypes[No * 22];

                    string[] localeddyh = new string[No * 22];
                    for (int j = 0; j < (temss.Length + No * 22 - 1) / (No * 22); j++)
                    {
                        // The first batch is always full because this branch runs only with more
                        // than No*22 keys, so it fills fixed-size arrays without a bounds check.
                        if (j == 0)
                        {
                            for (int c = 0; c < No * 22; c++)
                            {
                                localeddyh[c] = temss[c];
                                temss2 += bltse[c] + ",";
                                localeddyhTypes[c] = HandleTypes[c];
                                
                            }
                            temss2 = CommonsMethod.GetLastSignDelete(temss2, ",");
                            DoObbevik(localeddyh, temss2, proc, localeddyhTypes);
                        }
                        else
                        {

                            string[] itel = new string[No * 22];
                            temss2 = "";
                            EnumCommon.HandleTypes[] itelTypes = new EnumCommon.HandleTypes[No * 22];
                            int item = 0;
                            // Later batches copy from index No*22*j and stop at the last key, e.g.
                            // the third batch with No=1 copies indices 44 to 49.
                            for (int c = No * 22 * j; c < No * 22 * (j + 1); c++)
                            {
                                if (c > (temss.Length - 1))
                                {
                                    break;
                                }
                                itel.SetValue(temss[c], item);
                                temss2 += bltse[c] + ",";
                                itelTypes.SetValue(HandleTypes[c], item);
                                item++;
                            }
                            // The last batch may be short, so both arrays are trimmed to the count
                            // copied, 6 in the example above.
                            Array.Resize(ref itel, item);
                            Array.Resize(ref itelTypes, item);
                            temss2 = CommonsMethod.GetLastSignDelete(temss2, ",");
                            DoObbevik(itel, temss2, proc, itelTypes);
                        }






                    }


                }
                //本地发布数据
                else
                {

                    // With No*22 or fewer keys, everything goes out in one call with the caller's
                    // own HandleTypes array.
                    DoObbevik(temss, Tbls, proc, HandleTypes);

                }

            }
            catch (Exception)
            {
                throw;
            }

           
        }
    }
}
