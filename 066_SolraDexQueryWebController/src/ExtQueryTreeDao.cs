/*
 * Builds the two-level table/field tree for the query-condition picker from the field-definition
 * tables. GetSubNode routes on the node type: a root request lists tables through GetTable, and a
 * table request lists that table's fields through GetField. Both go through GetQryTypeSql, which
 * assembles one SQL string from the user's system id, the field-rights subquery, the
 * query-or-statistics flag and an optional order list. For system ids "2000" and "7000" that SQL
 * is replaced, either by a fixed table-group query from getSqlDyTblGroup or by an IsQryField
 * listing of the requested tables. Rows become ExtQueryTree objects with CRLF pairs stripped, and
 * a failed query yields an empty list.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Web;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 树相关的DAO
    /// </summary>
    public class ExtQueryTreeDao
    {
        /// <summary>
        /// Turns a comma-separated list of table codes into a quoted SQL IN list. Each item is
        /// trimmed, one pair of surrounding single quotes is removed, inner quotes are doubled, and
        /// the item is wrapped in quotes again. For example "A01, 'B02'" becomes "'A01','B02'". A
        /// null or empty input becomes the single literal "''", so the IN clause is still well
        /// formed.
        /// </summary>
        private static string QuoteTblcodList(string tblcod)
        {
            List<string> items = new List<string>();
            foreach (string part in (tblcod + "").Split(','))
            {
                string item = part.Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2);
                items.Add("'" + item.Replace("'", "''") + "'");
            }
            return string.Join(",", items.ToArray());
        }

        /// <summary>
        /// Accepts the order list only when every comma-separated part is a column name of word
        /// characters and dots, optionally followed by asc or desc in any case. "FldCod
        /// desc,tb.tabledsc" passes. A part with brackets, parentheses, a semicolon or a space
        /// inside the name fails, and so does the empty part left by a trailing comma. A null input
        /// is treated as "" and fails.
        /// </summary>
        private static bool IsOrderFieldList(string orderfields)
        {
            foreach (string part in (orderfields + "").Split(','))
            {
                if (!Regex.IsMatch(part, @"^\s*[\w.]+(\s+(asc|desc))?\s*$", RegexOptions.IgnoreCase))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the children of a tree node. nodetype "Root" or "" gives the table level and
        /// "Table" gives the fields of tblcod. Any other value, including null, matches no case and
        /// returns the empty ArrayList created here. tblcod is read only in the "Table" case.
        /// </summary>
        public IList GetSubNode(string QryOrRctj, string nodetype, string tblcod, string orderfields)
        {
            IList nodeList = new ArrayList();

            switch (nodetype)
            {
                case "Root":
                case "":   //数据类型查询树的一级目录
                    nodeList = GetTable(QryOrRctj, orderfields);
                    break;
                case "Table":   //查询树的表结点，获取字段
                    nodeList = GetField(QryOrRctj, tblcod, orderfields);
                    break;

            }
            return nodeList;
        }

        /// <summary>
        /// Builds and runs the query behind both tree levels and returns its DataTable, or null
        /// when execution throws. With isfield false it lists distinct tables; with isfield true it
        /// adds the field columns and restricts rows to the tables in tblcod. QryOrRctj "1" filters
        /// on isqryfield, and any other value filters on IsRCTJ.
        /// </summary>
        private DataTable GetQryTypeSql(string QryOrRctj, bool isfield, string tblcod, string orderfields)
        {
            string sysId = UserRight.GetSysID();
            // rightStr is spliced in as a derived table that must expose an sfdid column; only
            // fields whose id appears there are returned.
            string rightStr = UserRight.GetFieldsRight();

            string qryorrcjSql = ((QryOrRctj == "1") ? "c.isqryfield ='1' " : "c.IsRCTJ ='1' "); //如果是查询条件，则增加字段的属性为“是查询字段”，否则为“是排序统计条件”，程序增加一个属性为isqryfield的字段；
            string fields = isfield ? ",s_fieldsdefine.FldCpt,s_fieldsdefine.FldCod,s_fieldsdefine.DmGrp,s_fieldsdefine.FldTyp,s_fieldsdefine.FieldDsc " : "";
            string orderBy = isfield ? " order by s_fieldsdefine.FldCod " : " order by s_fieldsdefine.tblcod ";
            // Quoted once here because both the general query and the system-2000 fallback below
            // use the same IN list.
            string tblcodList = QuoteTblcodList(tblcod);
            string tblcodSql = isfield ? " and s_fieldsdefine.tblcod in(" + tblcodList + ") " : "";
            string selectFields = " s_fieldsdefine.tblcod,tb.tabledsc " + fields;
            // A caller-supplied order replaces the default (FldCod for fields, tblcod for tables)
            // only when it passes IsOrderFieldList; a null order fails that check and keeps the
            // default.
            if (orderfields != "" && IsOrderFieldList(orderfields))//默认排序： 
            {
                orderBy = " order by " + orderfields;
                // Columns named in the custom order are added to the select list, because select
                // distinct requires ordered columns to appear there. Example: with isfield false
                // and orderfields "FldCpt desc", the list reduces to "fldcpt". That is not found
                // in " s_fieldsdefine.tblcod,tb.tabledsc ", so ",fldcpt" is appended. With isfield
                // true, "FldCod" is found as a substring of s_fieldsdefine.fldcod and is not added
                // again.
                string[] fieldArr = (orderfields.ToLower().Replace(" asc", "").Replace(" desc", "").Trim()).Split(',');
                for (int i = 0; i < fieldArr.Length; i++)
                {
                    if (fieldArr[i] != "" && selectFields.ToLower().IndexOf(fieldArr[i]) < 0)
                        selectFields = selectFields + "," + fieldArr[i];
                }
            }
            // The join to S_FieldDefine_SysID carries the query-or-statistics flag, and the where
            // clause keeps only fields registered for the current system id.
            string cmdText = "select distinct " + selectFields + " from s_fieldsdefine inner join (" + rightStr + ") as s_infset_temp on s_fieldsdefine.id = s_infset_temp.sfdid inner join s_infsetdefine tb on tb.tblcod=s_fieldsdefine.tblcod inner join S_FieldDefine_SysID c on s_fieldsdefine.id = c.S_FieldDefineID and " + qryorrcjSql + "where c.SystemID='" + sysId + "' " + tblcodSql + orderBy;
            DataTable dt = null;
            // For these two system ids the query built above is discarded. A non-empty QryOrRctj
            // selects a table-group query, and an empty one lists the IsQryField fields of the
            // requested tables under system "2000".
            if (sysId == "2000" || sysId == "7000") //生产发布更改为发布用户对应的默认体系
            {
                sysId = "2000";//强行更改为生产发布-临时方案

                if (QryOrRctj != "")
                {
                    // The group query depends only on QryOrRctj; isfield, tblcod and orderfields
                    // have no effect on it.
                    cmdText = getSqlDyTblGroup(QryOrRctj);
                }
                else
                {
                    cmdText = "  select distinct s_fieldsdefine.* " +
                            ",tabledsc from s_fieldsdefine " +
                            "   inner join s_infsetdefine on s_infsetdefine.tblcod=s_fieldsdefine.tblcod " +
                            "   inner join   S_FieldDefine_SysID   on " +
                            "       S_FieldDefine_SysID.s_fielddefineid= s_fieldsdefine.id " +
                            "   and  IsQryField=1  " +
                            "   and systemid='" + sysId + "' " +
                            " where s_infsetdefine.tblcod in (" + tblcodList + ") order by s_fieldsdefine.fldcod";
                }
            }
            // Any exception from the query is swallowed and dt stays null; GetTable and GetField
            // treat null the same as an empty result.
            try
            {
                dt = DataSource.ExecuteQuery(cmdText);
            }
            catch (Exception)
            {
            }
            return dt;
        }

        /// <summary>
        /// Maps a group code to a fixed query over s_infsetdefine. The code is compared after
        /// upper-casing and trimming, so " a_p3" matches "A_P3". Most groups take tables of grpcod
        /// a or c that have fields registered for system "2000", drop codes containing "function",
        /// and exclude a group-specific list of codes. A_P1 and the default branch produce the same
        /// query.
        /// </summary>
        private string getSqlDyTblGroup(string type)
        {
            switch (type.ToUpper().Trim())
            {
                case "A_P1":
                    return " select * from s_infsetdefine " +
                            "  where (grpcod='a' or grpcod='c') " +
                            "  and not tblcod like '%function%'" +
                            " and tblcod in (select distinct a.tblcod " +
                            "          from s_FieldsDefine as a,S_FieldDefine_SysID as b" +
                            "         where a.id = b.s_FieldDefineID" +
                            "         and b.systemid = '2000') " +
                            "  and not tblcod in ('BJJA01','BJJA98','C01') " +      //除i且为非空信息更正表和名册表外
                            "  order by tblcod"; //A_P1 职务任免酬情统计 100% 不变
                // A_P2 has a different shape: table C01 is always included through the OR, and the
                // group-a branch lists its excluded codes explicitly instead of using the like
                // filter.
                case "A_P2":
                    return " select * from s_infsetdefine  " +//A_P2要求 去掉职级 工人岗位字段
                           "   where tblcod ='C01'  or (grpcod='a' " + //干部备案表 或a组表
                           "  and tblcod in (select distinct a.tblcod " +
                           "  from s_FieldsDefine as a,S_FieldDefine_SysID as b " +
                           " where a.id = b.s_FieldDefineID " +
                           " and b.systemid = '2000') " +
                           " and not tblcod in ('A01_function', " +
                           "  'A01_function_GBJY','A01_function_GBTJ', " +
                           "  'A02_function','A02_function_GBTJ', " +
                           "  'BJJA01','BJJA90','BJJA91','BJJA92', " +
                           "  'BJJA95','BJJA98','BJJA99'))  " +
                           "  order by tblcod"; //A_P2 干部人才统计 75% 分组类型修改为按信息集类型 命名规则直接带有新增

                case "A_P3":
                    return " select * from s_infsetdefine  " +
                            "   where (grpcod='a' or grpcod='c')  " +
                            "   and not tblcod like '%function%' " +
                            "  and tblcod in (select distinct a.tblcod " +
                            "  from s_FieldsDefine as a,S_FieldDefine_SysID as b " +
                            " where a.id = b.s_FieldDefineID " +
                            " and b.systemid = '2000') " +
                            " and not tblcod in ('BJJA01','BJJA98','BJJA95','C01') " +      //除i且为非空信息更正表和名册表外
                            " order by tblcod";    //A_P3 离退休干部统计 90% 不变
                case "A_P4":
                    return " select * from s_infsetdefine " +
                          "   where (grpcod='a' or grpcod='c') " +
                          "   and not tblcod like '%function%'" +
                          "  and tblcod in (select distinct a.tblcod " +
                          "   from s_FieldsDefine as a,S_FieldDefine_SysID as b" +
                          "  where a.id = b.s_FieldDefineID" +
                          "  and b.systemid = '2000') " +
                          "  and not tblcod in ('BJJA01','BJJA95','C01') " +     //除i且为非空信息更正表和名册表外
                          "  order by tblcod ";    //A_P4 离退休干部成员 增加干部备案表 采用分组类型  "a组"+"干部备案表"+"独有的i组表"
                // Group D has no system-id filter and sorts by code length first, so "D2" comes
                // before "D10".
                case "D":
                    return " select * from s_infsetdefine" +
                          " where	grpcod='D' " +
                          " and not tblcod like '%function%' " +
                          " order   by len(tblcod),tblcod";
                // Group B keeps the system "2000" filter but has no exclusion list.
                case "B":
                    return " select * from s_infsetdefine " +
                           "  where	grpcod='B'  " +
                           "  and not tblcod like '%function%' " +
                           "  and tblcod in (select distinct a.tblcod " +
                           "   from s_FieldsDefine as a,S_FieldDefine_SysID as b" +
                           "  where a.id = b.s_FieldDefineID" +
                           "  and b.systemid = '2000') " +
                           "  order by tblcod";

                default:
                    return   " select * from s_infsetdefine  " +
                            "  where (grpcod='a' or grpcod='c') " +
                            "  and not tblcod like '%function%'" +
                            " and tblcod in (select distinct a.tblcod " +
                            "          from s_FieldsDefine as a,S_FieldDefine_SysID as b" +
                            "         where a.id = b.s_FieldDefineID" +
                            "         and b.systemid = '2000') " +
                            "  and not tblcod in ('BJJA01','BJJA98','C01') " +      //除i且为非空信息更正表和名册表外
                            "  order by tblcod";
            }
        }



        #region 获取树的子结点，GetTable和GetField，第0级结点是表，第1级结点是字段

        /// <summary>
        /// Builds the first tree level: one "Table" node per row, with HasChildren true so the
        /// client can ask for its fields. Values are read with + "", so a DBNull cell becomes "".
        /// An empty or null result gives an empty list.
        /// </summary>
        private IList GetTable(string QryOrRctj, string orderfields)
        {
            IList list = new ArrayList();
            DataTable dt = GetQryTypeSql(QryOrRctj, false, "", orderfields);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ExtQueryTree node = new ExtQueryTree();
                    node.NodeType = "Table";
                    node.TblCod = dr["tblcod"] + "";
                    node.TblDesc = dr["tabledsc"] + "";
                    //以下四个属性也是为了显示用
                    node.DmCod = dr["tblcod"] + "";
                    node.DmCpt = dr["tabledsc"] + "";
                    node.HasChildren = true;

                    // Only CRLF pairs are removed; a lone line feed or carriage return stays in
                    // the value.
                    node.TblCod = node.TblCod.Replace("\r\n", "");
                    node.TblDesc = node.TblDesc.Replace("\r\n", "");
                    node.DmCod = node.DmCod.Replace("\r\n", "");
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    list.Add(node);
                }
            }
            return list;
        }
        /// <summary>
        /// Builds the second tree level: one leaf "Field" node per row, with the field code and
        /// caption in DmCod and DmCpt plus its code group and type. The query result must contain
        /// the FldCod, FldCpt, DmGrp and FldTyp columns, or reading the row throws.
        /// </summary>
        private IList GetField(string QryOrRctj, string tblcod, string orderfields)
        {
            IList list = new ArrayList();
            DataTable dt = GetQryTypeSql(QryOrRctj, true, tblcod, orderfields);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ExtQueryTree node = new ExtQueryTree();
                    node.NodeType = "Field";
                    node.TblCod = dr["tblcod"] + "";
                    node.TblDesc = dr["tabledsc"] + "";
                    node.DmCod = dr["FldCod"] + "";
                    node.DmCpt = dr["FldCpt"] + "";
                    node.DmGrp = dr["DmGrp"] + "";
                    node.FldType = dr["FldTyp"] + "";

                    node.TblCod = node.TblCod.Replace("\r\n", "");
                    node.TblDesc = node.TblDesc.Replace("\r\n", "");
                    node.DmCod = node.DmCod.Replace("\r\n", "");
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmGrp = node.DmGrp.Replace("\r\n", "");
                    node.FldType = node.FldType.Replace("\r\n", "");
                    // Fields are leaves, so the client never requests children below this level.
                    node.HasChildren = false;
                    list.Add(node);
                }
            }
            return list;
        }



        #endregion
    }

    /// <summary>
    /// 数据对象
    /// </summary>
    public class ExtQueryTree
    {
        /// <summary>
        /// Data carrier read by the view template. Every string starts as "", so an unset property
        /// renders empty, and HasChildren defaults to false.
        /// </summary>
        private string nodeType = "";
        private string dmCod = "";
        private string dmCpt = "";
        private string tblcod = "";
        private string tbldsc = "";
        private string dmgrp = "";
        private string fldtyp = "";
        private bool hasChildren;

        /// <summary>
        /// 结点类型
        /// </summary>
        public string NodeType
        {
            get { return nodeType; }
            set { nodeType = value; }
        }


        /// <summary>
        /// 代码或字段列
        /// </summary>
        public string DmCod
        {
            get { return dmCod; }
            set { dmCod = value; }
        }


        /// <summary>
        /// 代码或字段名
        /// </summary>
        public string DmCpt
        {
            get { return dmCpt; }
            set { dmCpt = value; }
        }

        /// <summary>
        /// 表名代码
        /// </summary>
        public string TblCod
        {
            get { return tblcod; }
            set { tblcod = value; }
        }

        /// <summary>
        /// 表名描述
        /// </summary>
        public string TblDesc
        {
            get { return tbldsc; }
            set { tbldsc = value; }
        }

        /// <summary>
        /// 代码组
        /// </summary>
        public string DmGrp
        {
            get { return dmgrp; }
            set { dmgrp = value; }
        }


        /// <summary>
        /// 字段类型
        /// </summary>
        public string FldType
        {
            get { return fldtyp; }
            set { fldtyp = value; }
        }

        /// <summary>
        /// 是否有子节点
        /// </summary>
        public bool HasChildren
        {
            get { return hasChildren; }
            set { hasChildren = value; }
        }


    }
}
