/*
 * Saves persons copied from the party-member side into the cadre records of the current node, then
 * queues change messages for them. Execute parses the posted personInfo list and updates each
 * person's A01 row. Depending on the ishavesf and ishavecs flags, it also rewrites the node's
 * A01_jb03_R rows and upserts its A01_jb01_R row. The a00 keys it collects feed one
 * FunctionTableRelationSend for A01 and then one ObbevikCommon.DoObbevik call per table, where
 * IsSingleTable picks the handle type. All database writes finish before messaging starts, and a
 * failure during messaging leaves them in place.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using System.Configuration;
using System.Net.Sockets;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class DY2GBSavePersonAction : SolraDex.ezWeb.Controller.Action
    {
        public DY2GBSavePersonAction()
        {
        }



        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            // personInfo is a '$'-separated list of entries of the form a00:bjxa0109:bjxa0110:b00,
            // for example "P1:2:C1,C2:U1$P2:1:C3:U2". Single quotes are doubled once here for the
            // whole string, so every part later put into SQL text already has its quotes doubled.
            string person_info = (request["personInfo"] ?? "").Replace("'", "''");
            string ishavecs = request["ishavecs"] ?? "";//是否有隶属单位
            string ishavesf = request["ishavesf"] ?? "";//是否有身份
            string[] info = person_info.Split('$');
            // The node ID scopes every relation-table row read or written below to the current
            // node.
            string nodeid = UserRight.GetNodeId();
            // a01_pk collects the a00 keys as one comma-joined string, e.g. "P1,P2". It is the
            // only data handed on to the messaging step.
            string a01_pk = "";

            for (int i = 0; i < info.Length; i++)
            {
                string a00 = "";
                string bjxa0109 = "";
                string bjxa0110 = "";
                string b00 = "";

                // Empty entries, such as the one left by a trailing '$', are skipped. A non-empty
                // entry must have at least four colon-separated parts; otherwise the indexing
                // below throws, and the request fails with the earlier entries already saved.
                if (info[i] != "")
                {
                    string[] para = info[i].Split(':');
                    a00 = para[0];
                    bjxa0109 = para[1];
                    bjxa0110 = para[2];
                    b00 = para[3];
                    if (a00 != null && a00 != "")
                        a01_pk = a01_pk == "" ? a00 : a01_pk + "," + a00;

                    //将机关管理标识改为受管人员
                    string sql = "update a01 set bjxa0109 = '" + bjxa0109 + "',bjxa0198=3 where a00='" + a00 + "'";
                    // bjxa0198 is set to 3 for every saved person. GbDataShareQueryPersonAction
                    // lists persons whose bjxa0198 is 1 or 3, so saved persons stay listed there.
                    DataSource.ExecuteNonQuery(sql);
                    // With ishavesf equal to "1", bjxa0110 is written to A01. It is also treated
                    // as a comma-separated list of codes that replaces this node's A01_jb03_R rows
                    // for the person.
                    if (ishavesf == "1")
                    {
                        string sqlff = "update a01 set bjxa0110 = '" + bjxa0110 + "' where a00='" + a00 + "'";
                        DataSource.ExecuteNonQuery(sqlff);
                        string[] mjzj = bjxa0110.Split(',');
                        //将添加的前台的身份信息加入A01_jb03_R
                        string sqlte = "select * from a01_jb03_r where a00 = '" + a00 + "' and nodeid = '" + nodeid + "'";
                        DataTable idt = DataSource.ExecuteQuery(sqlte);
                        // Existing rows for the person and node are deleted first, so the inserts
                        // below replace the set rather than add to it.
                        if (idt.Rows.Count > 0)
                        {
                            string yibj = "delete from  a01_jb03_r  where a00 = '" + a00 + "' and nodeid = '" + nodeid + "'";
                            DataSource.ExecuteNonQuery(yibj);
                        }
                        // One row is inserted per code: bjxa0110 "C1,C2" yields two rows with
                        // dmcod C1 and C2. An empty bjxa0110 splits into one empty string and
                        // yields one row with an empty dmcod.
                        for (int j = 0; j < mjzj.Length; j++)
                        {

                            string yxsql = "insert a01_jb03_r (rid,a00,dmcod,nodeid) values (newid(),'" + a00 + "','" + mjzj[j] + "','" + nodeid + "')";
                            DataSource.ExecuteNonQuery(yxsql);
                        }

                    }
                    // With ishavecs equal to "1", b00 is stored as the person's dmcod in
                    // A01_jb01_R for this node. The existing row is updated, or a row is inserted
                    // when none exists, so each person and node keeps a single row.
                    if (ishavecs == "1")
                    {
                        string fuff = "select * from a01_jb01_r where a00 = '" + a00 + "' and nodeid = '" + nodeid + "'";
                        DataTable dt = DataSource.ExecuteQuery(fuff);
                        if (dt.Rows.Count > 0)
                        {
                            string sqld = "update a01_jb01_r set dmcod = '" + b00 + "' where a00 = '" + a00 + "' and nodeid = '" + nodeid + "'";
                            DataSource.ExecuteNonQuery(sqld);
                        }
                        else
                        {
                            string aaa = "insert a01_jb01_r (rid,a00,dmcod,nodeid) values (newid(),'" + a00 + "','" + b00 + "','" + nodeid + "')";
                            DataSource.ExecuteNonQuery(aaa);
                        }
                    }
                }
            }
            //给他们发送关于修改的消息
            try
            {
                // Session NODE_ID is read with ToString, so a missing value throws. Like any
                // exception in this block, it is caught below and the action still forwards to
                // success.
                string senderId = HttpContext.Current.Session["NODE_ID"].ToString();
                AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";//消息发送者发送消息的记录日志
                AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
                AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                // The AppVariable log path, picture path and connection are assigned before this
                // constructor runs. All collected keys go in as one comma-joined string with
                // quotes removed, together with the add handle type.
                FunctionTableRelationSend sendMsgA01 = new FunctionTableRelationSend(new string[] { a01_pk.Replace("'", "") }, "A01", null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.add }, 2000, senderId, null, "党员共享人员到干部向党管发送消息", false);

                //添加人员调整
                string sqll = "select distinct a.tblcod, c.grpcod from s_fieldsdefine a left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID left join s_infsetdefine c on c.tblcod = a.tblcod where  b.systemid = '1011' and (c.grpcod = 'A' or c.grpcod = 'E') order by a.tblcod";
                string GB = "";
                // Lists distinct table codes from the field metadata for system 1011 whose info
                // set group is A or E. bjja23 and a23z3 are left out, compared case-insensitively
                // after trimming.
                DataTable dtGB = DataSource.ExecuteQuery(sqll);
                if (dtGB.Rows.Count > 0)
                {
                    for (int i = 0; i < dtGB.Rows.Count; i++)
                    {
                        DataRow dr = dtGB.Rows[i];
                        if (dr["tblcod"].ToString().ToLower().Trim() != "bjja23"
                            && dr["tblcod"].ToString().ToLower().Trim() != "a23z3")
                        {
                            GB = GB == "" ? dr["tblcod"].ToString() : GB + "," + dr["tblcod"].ToString();
                        }
                    }

                }

                // The IndexOf checks are case-insensitive substring tests on the joined list.
                // a01_function and a02_function are appended only when no name already contains
                // them.
                if (GB.ToLower().IndexOf("a01_function") == -1)
                {
                    GB += ",a01_function";
                }
                if (GB.ToLower().IndexOf("a02_function") == -1)
                {
                    GB += ",a02_function";
                }

                // The fixed relation tables are always appended after the metadata tables, so they
                // are handled last.
                GB += ",a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history";
                string[] GBSplit = GB.Split(',');
                for (int i = 0; i < GBSplit.Length; i++)
                {
                    // Each call receives a one-element array holding the whole comma-joined key
                    // string, not one element per person.
                    string[] js = new string[] { a01_pk.Replace("'", "") };
                    string paixu = "1";
                    // Handle type value 1 is used for single-record tables and 9 for the rest.
                    // Enum.Parse turns the numeric string into the HandleTypes value with that
                    // number.
                    if (!IsSingleTable(GBSplit[i].ToString()))
                    {
                        paixu = "9";
                    }
                    EnumCommon.HandleTypes[] ht = new EnumCommon.HandleTypes[]{(EnumCommon.HandleTypes)Enum.Parse(typeof(EnumCommon.HandleTypes),paixu)};
                    ObbevikCommon.DoObbevik(js, GBSplit[i].ToString(),null, ht, 20, "党员共享人员到干部时上报人员(" + GBSplit[i].ToString() + ")");
                }
            }
            catch (System.Exception se)
            {

            }



            return mapping.FindForward("success");
        }
        /// <summary>
        /// 判断要调整的表是不是单表信息
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns>是返回true,不是返回false</returns>
        private bool IsSingleTable(string tablename)
        {
            // Defaults to true, so a table code with no row in s_InfsetDefine counts as
            // single-record.
            bool result = true;
            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + (tablename ?? "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // The same query runs again through ExecuteScalar, and the issinglerecord value of its
            // first row is converted with Convert.ToBoolean.
            if (dt.Rows.Count > 0)
            {
                //单表信息为true
                if (Convert.ToBoolean(DataSource.ExecuteScalar(sql)))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
