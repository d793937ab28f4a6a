/*
 * Maintains organization units according to the request's type. An empty type loads one unit for
 * display. "update" rewrites the unit and its ZB02 code-dictionary entry. "delete" removes both,
 * but only when the unit has no child units and no current posts. "add" creates both with a new
 * GUID key and a hierarchical sort code in BJXB0116, made of dash-separated three-digit segments
 * under the parent's code. After an insert, B01_Order and ZB02.InpFrq are renumbered from that
 * code. UpdateOrder moves a subtree's codes to a new prefix and renumbers B01_Order.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Web.ZZBLDGB
{
    /// <summary>
    /// 机构增删改
    /// </summary>
    public class NewAddDepartmentInfoAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing type is handled as the view case; any other unrecognised type falls
            // through to the "success" forward and changes nothing.
            string type = request["type"] ?? "";
            string B00 = request["B00"] ?? "";
            if (type == "")
            {
                // 查看详情
                string sql = @"SELECT b01.B00, b01.B0101, b01.B0104,b01.BJXB0115, ZB04.dmcpt AS B0131_dmcpt,
	                            b01.B0131 AS B0131, b01Parent.B00 as parentB00, b01Parent.B0101  as parentB0101
                            FROM b01
	                            LEFT JOIN ZB04 ON b01.B0131 = ZB04.Dmcod
	                            LEFT JOIN b01 AS b01Parent ON b01.B0144B = b01Parent.B00 
                            where b01.B00='{0}';";
                sql = string.Format(sql, MySqlHelper.EscapeString(B00));
                // The self-join supplies the parent's B00 and name through B0144B; a unit with no
                // parent gets null parent columns, and an unknown B00 gives an empty table.
                DataTable dt = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql);
                form.Ctx.Put("dt", dt);
                form.Ctx.Put("B00", B00);
            }
            else if (type == "update")
            {
                string B0101 = request["B0101"] ?? "";//机构名称
                string B0104 = request["B0104"] ?? "";//单位简称
                string B0144B = request["B0144B"] ?? "";//机构父id
                string B0131 = request["B0131"] ?? "";//根据B0144B的自动赋值
                string sql = "";
                // 修改单位信息
                sql = @"update B01 set B0101='{1}',B0104='{2}',B0131='{3}',B0144B='{4}' where B00='{0}';";
                sql = string.Format(sql, MySqlHelper.EscapeString(B00), MySqlHelper.EscapeString(B0101), MySqlHelper.EscapeString(B0104), MySqlHelper.EscapeString(B0131), MySqlHelper.EscapeString(B0144B));
                // ZB02.Dmcod holds the same key as B01.B00, so the name and short name are written
                // to both tables to keep the dictionary captions matching the unit.
                DataSource.ExecuteNonQuery(sql);
                // 修改组织数据字典
                sql = string.Format("update ZB02 set Dmcpt='{0}',Dmabr1='{1}' where Dmcod = '{2}'", MySqlHelper.EscapeString(B0101), MySqlHelper.EscapeString(B0104), MySqlHelper.EscapeString(B00));
                DataSource.ExecuteNonQuery(sql);
            }
            else if (type == "delete")
            {
                string sql = " SELECT B00 from b01 where B0144B='{0}';";
                sql = string.Format(sql, MySqlHelper.EscapeString(B00));
                DataTable dt = DataSource.ExecuteQuery(sql);
                // Deletion is refused while any unit names this one as its parent in B0144B; the
                // message goes out through the "result" forward and nothing is deleted.
                if (dt.Rows.Count > 0)
                {
                    form.Ctx.Put("result", "该单位有下级单位，无法删除！");
                    return mapping.FindForward("result");
                }
                sql = " SELECT A00 from A02 where A0201B='{0}' and A0255='1';";
                sql = string.Format(sql, MySqlHelper.EscapeString(B00));
                // Rows in A02 with A0255 = '1' that point at this unit through A0201B count as
                // current posts and also block the delete.
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    form.Ctx.Put("result", "该单位有干部任职，无法删除！");
                    return mapping.FindForward("result");
                }

                string B0101 = string.Concat(DataSource.ExecuteScalar("select B0101 FROM B01 WHERE B00='" + MySqlHelper.EscapeString(B00) + "';"));

                sql = "delete from B01 where B00='{0}';";
                sql = string.Format(sql, MySqlHelper.EscapeString(B00));
                // Two separate statements remove the B01 row first, then the ZB02 entry keyed by
                // the same B00.
                DataSource.ExecuteNonQuery(sql);
                // 删除组织数据字典
                sql = string.Format("delete from ZB02 where dmcod = '{0}'", MySqlHelper.EscapeString(B00));
                DataSource.ExecuteNonQuery(sql);
                form.Ctx.Put("result", "success");
                return mapping.FindForward("result");
            }
            else if (type == "add")
            {
                string B0101 = request["B0101"] ?? "";//机构名称
                string B0104 = request["B0104"] ?? "";//单位简称
                string B0144B = request["B0144B"] ?? "";//机构父id
                string B0131 = request["B0131"] ?? "";//根据B0144B的自动赋值
                string BJXB0115 = request["BJXB0115"] ?? "";//是否为市直部门
                string sql = "";
                // 新增单位信息
                B00 = System.Guid.NewGuid().ToString();
                // 插入组织数据字典表
                string maxsql = string.Format("SELECT IFNULL(MAX(InpFrq),0) + 1 from zb02");
                // InpFrq starts one past the current maximum (1 on an empty table); the
                // renumbering loop below overwrites it.
                object inpfrqValue = DataSource.ExecuteScalar(maxsql);
                //获取排序值
                string selParentsql = "select BJXB0116 from B01 where B00='" + MySqlHelper.EscapeString(B0144B) + "';";
                // string.Concat turns a missing parent row or a NULL code into an empty string.
                string parentBJXB0116 = string.Concat(DataSource.ExecuteScalar(selParentsql));
                // Finds the highest direct child code: children start with the parent's code and
                // are exactly four characters longer, a dash plus three digits.
                string selmaxsql = "select max(BJXB0116) from B01 where BJXB0116 like '{0}%' and LENGTH(BJXB0116)=LENGTH('{0}')+4";
                selmaxsql = string.Format(selmaxsql, parentBJXB0116);
                string maxBJXB0116 = string.Concat(DataSource.ExecuteScalar(selmaxsql));
                if (maxBJXB0116 == "")
                {
                    //为父级机构增加第一个子级机构
                    maxBJXB0116 = parentBJXB0116 + "-000";
                }
                int maxBJXB0116Length = maxBJXB0116.Length;
                string left = "";
                string right = "";
                // Example: parent 001 with highest child 001-007 gives left 001 and right 007,
                // which becomes 008 and yields 001-008. With no child yet, 001-000 yields 001-001.
                // After 999 the suffix grows to four digits, because PadLeft does not truncate.
                left = maxBJXB0116.Substring(0, maxBJXB0116Length - 4);
                right = maxBJXB0116.Substring(maxBJXB0116Length - 3, 3);
                maxBJXB0116Length = Convert.ToInt32(right) + 1;
                right = string.Concat(maxBJXB0116Length).PadLeft(3, '0');
                maxBJXB0116 = left + "-" + right;
                sql = string.Format(@"INSERT INTO zb02(Dmcod,Dmgrp,Dmcpt,Dmabr1,DmHnd,InpFrq,YesPrv,Attribute,IsCanUse) VALUES ('{0}','ZB02','{1}','{2}','','{3}','1','7','1');"
                    , B00, MySqlHelper.EscapeString(B0101), MySqlHelper.EscapeString(B0104), inpfrqValue);
                // The dictionary row is inserted first, with the new GUID as Dmcod, so later
                // update and delete calls find it by B00.
                DataSource.ExecuteNonQuery(sql);
                //获取新的排序值
                int b01_order = Convert.ToInt32(DataSource.ExecuteScalar("select max(B01_order) from B01;")) + 1;
                // 插入单位表
                sql = @"insert into B01(B00,b0101,b0104,B0131,B0144B,BJXB0115,BJXB0116) VALUES(
                                '{0}','{1}','{2}','{3}','{4}','{5}','{6}');";
                sql = string.Format(sql, B00, MySqlHelper.EscapeString(B0101), MySqlHelper.EscapeString(B0104), MySqlHelper.EscapeString(B0131), MySqlHelper.EscapeString(B0144B), MySqlHelper.EscapeString(BJXB0115), maxBJXB0116);
                DataSource.ExecuteNonQuery(sql);

                //所有单位排序
                DataTable dt_0 = DataSource.ExecuteQuery("select B00 FROM B01 where b00 not in (select cvalue from s_constant where cname = 'RootB00') ORDER BY BJXB0116;");
                int srnum = 0;
                foreach (DataRow row_dt_0 in dt_0.Rows)
                {
                    srnum++;
                    DataSource.ExecuteNonQuery("update B01 set B01_ORDER=" + srnum + "   where b00='" + row_dt_0["B00"] + "';");
                    DataSource.ExecuteNonQuery("update Zb02 set inpfrq=" + srnum + "   where dmcod='" + row_dt_0["B00"] + "';");
                }

                form.Ctx.Put("result", B00);
                return mapping.FindForward("result");
            }

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 调整排序值
        /// </summary>
        /// <param name="oldOrder"></param>
        /// <param name="newOrder"></param>
        public void UpdateOrder(string oldOrder, string newOrder)
        {
            // Codes whose first len(oldOrder) characters equal oldOrder, except oldOrder itself,
            // get newOrder plus their tail. Example: old 001-002, new 001-005, length 7:
            // 001-002-003 keeps RIGHT(code, 11-7) = -003 and becomes 001-005-003.
            int leftBJXB0116 = oldOrder.Length;
            string sql = "update b01 set BJXB0116=CONCAT('{0}',RIGHT(BJXB0116,LENGTH(BJXB0116)-{2}))  where LEFT(BJXB0116,{2})='{1}' and BJXB0116!='{1}';";
            sql = string.Format(sql, MySqlHelper.EscapeString(newOrder), MySqlHelper.EscapeString(oldOrder), leftBJXB0116);
            DataSource.ExecuteNonQuery(sql);
            // Here all units, including the root, are renumbered by their new codes.
            DataTable dt = DataSource.ExecuteQuery("select B00 FROM B01 ORDER BY BJXB0116;");
            int srnum = 0;
            foreach (DataRow rows in dt.Rows)
            {
                srnum++;
                DataSource.ExecuteNonQuery("update B01 set B01_ORDER=" + srnum + "   where b00='" + rows["B00"] + "';");
            }
        }
    }
}
