/*
 * Copies selected units into the cadre records of the current node, then queues change messages
 * for them. Execute marks each posted unit in B01, optionally stores its parent unit code in B01,
 * and upserts the node's b01_jb01_r row, collecting the unit keys as it goes. The messaging step
 * builds a table list from metadata plus fixed tables and calls ObbevikCommon.DoObbevik once per
 * table, with IsSingleTable choosing the handle type. For zb02_hiber the key list is first
 * rewritten into child=parent pairs. Database writes are finished before messaging, and messaging
 * failures are caught without undoing them.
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
    class DY2GBSaveUnitAction : SolraDex.ezWeb.Controller.Action
    {
        public DY2GBSaveUnitAction()
        {
        }
        //保存将单位复制到干部的方法
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            // Example value: "U1:P1,U2:U1". Quotes are doubled once for the whole string. Each
            // non-empty entry needs a colon, otherwise para[1] throws.
            string unitid = (request["unitid"] ?? "").Replace("'", "''");//选择的单位的ID和单位的隶属单位以及是不是机关 如 b00:dmcod 
            string ishavecs = request["ishavecs"] ?? "";//是否有隶属单位
            string nodeid = UserRight.GetNodeId();
            string[] info = unitid.Split(',');
            // b01_pk collects the b00 values comma-joined, e.g. "U1,U2".
            string b01_pk = "";
            for (int i = 0; i < info.Length; i++)
            {
                if (info[i] != "")
                {
                    string[] para = info[i].Split(':');
                    string b00 = para[0];
                    string dmcod = para[1];
                    if (b00 != null && b00 != "")
                        b01_pk = b01_pk == "" ? b00 : b01_pk + "," + b00;
                    //否复制过来就将此单位设置为机关管理单位
                    string sql = "Update b01 set bjxb0199=1 where b00='" + b00 + "'";
                    // This runs for every unit, whatever ishavecs holds.
                    DataSource.ExecuteNonQuery(sql);
                    // With ishavecs "1", the dmcod part is stored both in B01.BJXB0115 and in this
                    // node's b01_jb01_r row. The select decides between update and insert, so each
                    // unit and node keeps one row.
                    if (ishavecs == "1")
                    {
                        string uname = "Update b01 set BJXB0115='" + dmcod + "' where b00='" + b00 + "'";
                        DataSource.ExecuteNonQuery(uname);
                        //将隶属单位添加到单位节点隶属关系表中
                        string sszbsql = "select * from b01_jb01_r where b00 = '" + b00 + "' and nodeid = '" + nodeid + "'";
                        DataTable dt = DataSource.ExecuteQuery(sszbsql);

                        if (dt.Rows.Count > 0)
                        {
                            //将已有的隶属单位修改
                            string uupdate = "update b01_jb01_r set dmcod = '" + dmcod + "' where b00 = '" + b00 + "' and nodeid = '" + nodeid + "'";
                            DataSource.ExecuteNonQuery(uupdate);
                        }
                        else
                        {
                            //添加新的隶属关系
                            string usss = "insert b01_jb01_r (rid,b00,nodeid,dmcod) values (newid(),'" + b00 + "','" + nodeid + "','" + dmcod + "')";
                            DataSource.ExecuteNonQuery(usss);
                        }
                    }
                }
            }
            //给他们发送消息
            try
            {
                // A missing NODE_ID in session throws here. The catch below absorbs any exception
                // in this block, and the action still forwards to success.
                string senderId = HttpContext.Current.Session["NODE_ID"].ToString();
                AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\";//消息发送者发送消息的记录日志
                AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];
                AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                // The unit keys are passed as one comma-joined string in a one-element array, with
                // the add handle type.
                FunctionTableRelationSend sendMsgB01 = new FunctionTableRelationSend(new string[] { b01_pk.Replace("'", "") }, "B01", null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.add }, 2000, senderId, null, "党员共享单位到干部向党管发送消息", false);


                //添加单位调整
                string sqlGB = "select distinct a.tblcod, c.grpcod from s_fieldsdefine a left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID left join s_infsetdefine c on c.tblcod = a.tblcod where  b.systemid = '1011' and c.grpcod = 'B' order by a.tblcod";
                string GB = "";
                // Table codes come from the field metadata for system 1011 whose info set group is
                // B.
                DataTable dtGB = DataSource.ExecuteQuery(sqlGB);
                if (dtGB.Rows.Count > 0)
                {
                    for (int i = 0; i < dtGB.Rows.Count; i++)
                    {
                        DataRow dr = dtGB.Rows[i];
                        GB = GB == "" ? dr["tblcod"].ToString() : GB + "," + dr["tblcod"].ToString();
                    }

                }
                // The fixed tables are appended after the metadata tables, with zb02_hiber last.
                GB += ",b01_node_r,b01_jb01_r,b01_jb02_r,b01_infoset_modify_r,zb02,zb02_hiber";
                string[] GBSplit = GB.Split(',');
                for (int i = 0; i < GBSplit.Length; i++)
                {
                    // For zb02_hiber, b01_pk is replaced by "child=parent" pairs read from
                    // zb02_hiber rows at parent level 0 or 1, ordered by parent level and then by
                    // GetUnitLev. Example: keys "U1,U2" become the IN list ('U1','U2'), and rows
                    // U1=P1 and U2=U1 give b01_pk "U1=P1,U2=U1". Because zb02_hiber is the last
                    // table, earlier calls receive the plain keys. With no matching rows, b01_pk
                    // is left unchanged.
                    if (GBSplit[i].ToString() == "zb02_hiber")//zb02_hiber表的数据是 先处理的一级单位 然后是二级单位
                    {
                        string bbb = "";
                        string sqlZb02_hiber = "select distinct (cast(zb02_hiber.dmcod as varchar(36))+'='+cast(zb02_hiber.dmparentcod as varchar(36))) as tempb00,dbo.[GetUnitLev](zb02_hiber.dmcod) as unitlev,dmparentlev   from zb02_hiber where dmcod in('" + b01_pk.Replace(",", "','") + "') and (dmparentlev='0' or dmparentlev='1') order by dmparentlev,unitlev";
                        DataTable dtZb02_hiber = DataSource.ExecuteQuery(sqlZb02_hiber);
                        if (dtZb02_hiber.Rows.Count > 0)
                        {
                            for (int t = 0; t < dtZb02_hiber.Rows.Count; t++)
                            {
                                DataRow dr = dtZb02_hiber.Rows[t];
                                bbb = bbb == "" ? dr["tempb00"].ToString() : bbb + "," + dr["tempb00"].ToString();
                            }
                            b01_pk = bbb;
                        }

                    }
                    string[] js = new string[] { b01_pk.Replace("'", "") };
                    string paixu = "1";
                    // Value 1 is used for single-record tables and 9 for the rest. Enum.Parse maps
                    // the numeric string to HandleTypes.
                    if (!IsSingleTable(GBSplit[i].ToString()))
                    {
                        paixu = "9";
                    }
                    EnumCommon.HandleTypes[] ht = new EnumCommon.HandleTypes[]{(EnumCommon.HandleTypes)Enum.Parse(typeof(EnumCommon.HandleTypes),paixu)};
                    ObbevikCommon.DoObbevik(js, GBSplit[i].ToString(), null, ht, 20, "党员共享单位到干部上报单位(" + GBSplit[i].ToString() + ")");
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
            // A table code without a row in s_InfsetDefine counts as single-record. Otherwise the
            // first row's issinglerecord, fetched again through ExecuteScalar, decides.
            bool result = true;
            string sql = "select issinglerecord from s_InfsetDefine where tblcod ='" + (tablename ?? "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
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
