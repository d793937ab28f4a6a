/*
 * Produces leadership-team or reserve-cadre statistics for one unit. tjtype selects the person
 * source: "1" (the default) joins post records within the unit and the node's grade list, and "2"
 * joins reserve-cadre records, optionally limited by grade. That source, always restricted by the
 * user's rights, is wrapped as a distinct person subquery. It is first used to get the head count
 * and average age. When the count is not zero, GetTongJiSql builds one grouped breakdown per
 * attribute (sex, ethnicity, education, grade, age band, political status), and each result table
 * is put into the context for the view.
 */
using System;
using System.Linq;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：班子统计，如推后备干部统计（去重！）
    /// </summary>
    public class DWstatisticAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The node id limits the A01_Jb03_r join to this node's grade codes.
            string nodeid = UserRight.GetNodeId();
            string forward = "";

            //统计类型，班子6统计后备干部7
            string tjtype = QueryWebCommon.GetContextValue(request, form, "tjtype");

            //后备干部大于多少级界定
            string grade = QueryWebCommon.GetContextValue(request, form, "grade");
            // The grade constant is turned into its stored value. It is later placed verbatim
            // inside an IN (...), so it has to be in SQL list form.
            grade = NodeConstantOption.GetConstantDBValue(grade);
            //默认值
            tjtype = (tjtype ?? "") == "" ? "1" : tjtype;
            //单位ID或者人的ID
            string dw = QueryWebCommon.GetContextValue(request, form, "dw");

            //3班子或者后备干部查询后台连接
            string dblink = "";
            //基础信息性质控制的sql 
            string basesql = "";
            //权限内容
            string personRight = UserRight.GetPersonRight();
            if (dw != string.Empty)//如果不为空执行sql操作
            {
                //定义临时表用于合并去重（已去重）
                int dwallcount = 0;//
                // Stays "0" when no average can be computed, for example when there are no people.
                string avgage = "0";

                // The open person subquery; dblink supplies its FROM part and the alias person.
                // GetTongJiSql's code-table joins refer to person.<field>, so that alias is
                // required.
                string tmptable = @"(select distinct  A01.A00,A01.A0104,A01.A0117,A01.A0141,dbo.A01_A0107_Age(A01.A0107) as fanwei,isnull(af.A02_A0215_DPC,'不详') as A02_A0215_DPC,isnull(af.BJJA08_BJJA0801_Closed,'不详') as BJJA08_BJJA0801_Closed ";
                //获取当前节点的职级信息
                string newjb03 = NodeConstantOption.GetCurrentNodeJb03();

                //班子统计
                if (tjtype == "1")
                {
                    // Type 1 takes people whose posts in this unit have BJXA0226=1, BJXA0204=0 and
                    // A0255 not '0'. The inner join on newjb03 keeps only people whose grade code
                    // for this node appears in that list.
                    dblink = " from A01 inner join A02 on A02.a00=A01.a00 and a02.BJXA0226=1 and a02.a0255 <>'0'"
                           + " inner join ( " + personRight + " ) as pr on pr.a00=A01.a00"
                           + " left join A01_Jb03_r ar on  ar.a00=a01.a00 and ar.NodeID='" + nodeid + "'"
                           + " left join A01_Function af on af.a00=A01.a00"
                           + " inner join (" + newjb03 + ") as pjb03 on pjb03.cvalue=ar.dmcod"
                           + " where a02.a0201b='" + dw.Replace("'", "''") + "' and A01.BJXA0109=1 and A02.BJXA0204=0 and A02.A0255<>'0' ";
                    tmptable = tmptable + dblink + ") as person ";


                }//后备干部统计
                else if (tjtype == "2")
                {
                    // Type 2 takes current reserve-cadre records (BJJA2399=1) for this unit whose
                    // ZB43 code is 2, 3 or 5.
                    dblink = " from A01 inner join  BJJA23  on BJJA23.A00=A01.A00 and BJJA2399=1"
                           + " inner join ZB43 on ZB43.dmcod=BJJA23.BJJA2314"
                           + " inner join ( " + personRight + " ) as pr on pr.a00=A01.a00"
                           + " left join A01_Jb03_r ar on  ar.a00=a01.a00 and ar.NodeID='" + nodeid + "'"
                           + " left join A01_Function af on af.a00=A01.a00"
                           + " where BJJA23.BJJA2301B='" + dw.Replace("'", "''") + "' and A01.BJXA0109=1 and (zb43.dmcod='2' or zb43.dmcod='3' or zb43.dmcod='5')";
                    //后备干部多少级的筛选
                    if (grade != "")
                    {
                        dblink = dblink + " and BJJA23.BJJA2303 in (" + grade + ") ";
                    }
                    tmptable = tmptable + dblink + ") as person ";
                }
                //统计总人数和年龄
                string tmptable2 = "(select distinct a01.a00,af.age " + dblink + ") as t";
                // Counts the distinct people and averages af.age as a float rounded to two places.
                // This uses the same dblink, so both counts share one person set.
                DataTable dt = DataSource.ExecuteQuery("select count(*) as allcount, round(avg(cast(age as float)),2) as avgage from" + tmptable2);
                if (dt.Rows.Count > 0)
                {
                    dwallcount = int.Parse(dt.Rows[0][0].ToString());
                    // An empty average, as returned for zero rows, is shown as "0".
                    avgage = dt.Rows[0][1].ToString() == "" ? "0" : dt.Rows[0][1].ToString();
                }

                // Skipping at zero also keeps GetTongJiSql's percentage from dividing by zero.
                if (dwallcount != 0)//如果总数不为0执行
                {

                    //统计性别
                    string sexSql = GetTongJiSql("A0104", "性别", 1, "GB22611", dw, tmptable, dwallcount);
                    //统计民族
                    string folkSql = GetTongJiSql("A0117", "民族", 1, "GB3304", dw, tmptable, dwallcount);
                    //统计学历
                    string xueliSql = GetTongJiSql("BJJA08_BJJA0801_Closed", "学历", 0, "", dw, tmptable, dwallcount);
                    //统计职级
                    string zhijiSql = GetTongJiSql("A02_A0215_DPC", "职级", 0, "", dw, tmptable, dwallcount);
                    //统计年龄
                    string ageSql = GetTongJiSql("fanwei", "年龄", 0, "", dw, tmptable, dwallcount);
                    //统计政治面貌
                    string politicSql = GetTongJiSql("A0141", "政治面貌", 1, "GB4762", dw, tmptable, dwallcount);

                    // Each query reuses dt in turn; the context keeps a reference to each earlier
                    // table, so reassigning dt does not replace what was put.
                    dt = DataSource.ExecuteQuery(sexSql);
                    form.Ctx.Put("dtSex", dt);
                    dt = DataSource.ExecuteQuery(folkSql);
                    form.Ctx.Put("dtFolk", dt);
                    dt = DataSource.ExecuteQuery(xueliSql);
                    form.Ctx.Put("dtXueLi", dt);
                    dt = DataSource.ExecuteQuery(zhijiSql);
                    form.Ctx.Put("dtZhiJi", dt);
                    dt = DataSource.ExecuteQuery(ageSql);
                    form.Ctx.Put("dtAge", dt);
                    dt = DataSource.ExecuteQuery(politicSql);
                    form.Ctx.Put("dtPolitic", dt);

                }
                form.Ctx.Put("tongjitype", tjtype);
                form.Ctx.Put("dw", dw);
                // Any tjtype other than "1" is titled as the reserve table.
                form.Ctx.Put("Title", tjtype == "1" ? "班子统计表" : "后备统计表");
                form.Ctx.Put("count", dwallcount);
                form.Ctx.Put("avgage", avgage);
                forward = "success";
            }
            // forward is empty when dw is empty.
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// 统计SQL语句获取
        /// </summary>
        /// <param name="field">查询的数据库字段</param>
        /// <param name="fieldname">数据库字段信息显示名称，自定义的字段要区别数据库原有的字段名称，否则生成表格的时候将会覆盖</param>
        /// <param name="type">数据库字段的类型：如果为数据字典对应的字段类型写1；如果为归档类型，其归档表一定为2，并将归档表的名称给typevalue；如果是自定义的名称写0。</param>
        /// <param name="typevalue">如果是数据字典对应的字段则给出数据字典表的表名称，如果为归档类型的字段则给出归档表的名称，statictype=1或者2的时候，typevalue不为空</param>
        /// <param name="dw">机构或者人员的ID</param>
        /// <param name="persontable">人员临时表sql语句</param>
        /// <param name="allcount">总数</param>
        /// <returns></returns>
        public string GetTongJiSql(string field, string fieldname, int type, string typevalue, string dw, string persontable, int allcount)
        {
            // Builds one grouped count over the person subquery. For field A0104, fieldname 性别,
            // type 1, table GB22611 and allcount 40, a group of 10 people gets 比例 25.00% and 人数
            // 10. Only types 0, 1 and 2 set a select expression.
            string fieldselect = "";//记录查询sql
            string fieldjoin = "";//连接语句
            //数据字典
            if (type == 1)
            {
                fieldselect = "isnull(fielddmgrp.dmcpt,'') as " + fieldname;
                // Type 1 resolves codes through the code table joined on person.<field>, and the
                // caption shows '' when no code matches.
                fieldjoin = " left join " + typevalue + " as fielddmgrp on fielddmgrp.dmcod=person." + field;
            }//归档类型
            else if (type == 2)
            {
                fieldselect = "isnull(fielddmgrp.dmcpt,'') as " + fieldname;
                // Type 2 joins on the bare field name, without the person alias.
                fieldjoin = " left join " + typevalue + " as fielddmgrp on fielddmgrp.dmcod=" + field;
            }//自定义类型
            else if (type == 0)
            {
                // Type 0 shows the raw value under the caption, with no join and no extra grouping
                // column.
                fieldselect = field + " as " + fieldname;
            }
            // 100. makes the division decimal before the result is rounded to two places. 比例 uses
            // count(*), while 人数 uses count(field), which skips nulls, so a null group shows 人数 0
            // but still gets a share.
            string sql = "select " + field + " as field," + fieldselect + ",比例=cast(cast(count(*)*100./" + allcount + "   as   decimal(10,2))   as   varchar)+'%',count(" + field + ") as 人数 from " + persontable + fieldjoin + " group by  " + field + (type == 0 ? "" : ",fielddmgrp.dmcpt");

            return sql;
        }
    }
}
