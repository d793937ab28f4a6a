/*
 * Builds SQL text for template-driven person queries and serves a few small web actions. SQLClause
 * holds the select, from, join and where pieces and assembles them into one distinct select. Its
 * GetJoinString overloads read join predicates from s_TableLinkInf, keyed by source and
 * destination table, and the largest overload uses the table groups in s_InfsetDefine to chain
 * joins across groups. TemplateSQLClause and DisplayTemplateSQLClause fill those pieces from
 * stored template records loaded through DAOs. The Action classes read form or request values,
 * query or update through DataSource, put their results into form.Ctx, and return a named forward
 * from the mapping.
 */
using System;
using System.Collections;
using System.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using System.Web;

namespace SolraDex.Dyxxgl.Web.Controller
{
    /// <summary>
    /// Passes a URL-encoded SQL string from the form or request to the view as "resultsql". It
    /// executes nothing.
    /// </summary>
    class SecondQueryAction : Action
    {

        public override ActionForward Execute(
                      HttpRequest request,
                      HttpResponse response,
                      ActionForm form,
                      ActionMapping mapping)
        {
            string resultxml = QueryWebCommon.GetContextValue(form, request, "resultxml");
            string SqlString = QueryWebCommon.GetContextValue(form, request, "SqlString");
            string forward = QueryWebCommon.GetContextValue(form, request, "forward");

            // The value is decoded before it is stored, so the view receives plain SQL text rather
            // than percent-escaped text.
            SqlString = System.Web.HttpUtility.UrlDecode(SqlString);
            form.Ctx.Put("resultsql", SqlString);

            // A null or empty "forward" value falls back to the "success" forward.
            if (forward != null && forward != "")
            {
                return mapping.FindForward(forward);
            }
            else
            {
                return mapping.FindForward("success");
            }
        }
    }
    
    
    /// <summary>
    /// Holds the clause fragments of one query and joins them into a SELECT DISTINCT statement.
    /// Subclasses fill the fragments from template records.
    /// </summary>
    public class SQLClause
    {
        #region member

        private string selectClause = "";
        private string fromClause = "";
        private string whereClause = "";
        private string joinClause = "";
        /// <summary>
        /// These arrays are only stored and returned here. SqlClause never reads them.
        /// TemplateSQLClause declares IList fields with the same names, which hide these properties
        /// when the object is typed as the subclass.
        /// </summary>
        private string[] whereItem;
        private string[] joinItem;

        private string orderClause = "";

        private string groupId = "";

        #endregion member

        #region property

        #endregion property

        #region 构造函数

        public SQLClause()
        {

        }

        #endregion 构造函数

        #region property
        public string SelectClause
        {
            get { return selectClause; }
            set { selectClause = value; }
        }

        public string FromClause
        {
            get { return fromClause; }
            set { fromClause=value; }
        }

        public string WhereClause
        {
            get { return whereClause; }
            set { whereClause = value; }
        }

        public string JoinClause
        {
            get { return joinClause; }
            set { joinClause = value; }
        }

        public string[] WhereItem
        {
            get { return whereItem; }
            set { whereItem = value; }
        }

        public string[] JoinItem
        {
            get { return joinItem; }
            set { joinItem = value; }
        }

        public string OrderClause
        {
            get { return orderClause; }
            set { orderClause = value; }
        }
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
        #endregion property

        #region PublicMethod

        /// <summary>
        /// Concatenates " select  distinct {from}.{select} from {from} {join} where {where}". The
        /// select part is prefixed with the table name, so it must be a single column of the from
        /// table. For example, from "A01", select "A00", join "" and where "1=1" give " select
        /// distinct A01.A00 from A01  where 1=1". OrderClause is never appended. An empty where
        /// clause leaves the text ending in "where ".
        /// </summary>
        public string SqlClause()
        {
            string str = "";
            str = " select  distinct " + this.fromClause + "." + this.selectClause + " from " + this.fromClause + " " + this.joinClause + " where " + this.whereClause;

            return str;
        }

        public string GetJoinString(string desTbl)
        {
            string strJoin = "";
            // Concatenating the scalar with "" turns a null result into "", so a missing link row
            // yields an empty join string.
            string cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + this.FromClause + "' and destbl='" + desTbl + "'") + "";
            if (cmpExpr != "")
            {
                strJoin = " left JOIN " + desTbl + " ON " + cmpExpr;
            }

            return strJoin;
        }
        /// <summary>
        /// Works like the instance overload, but the source table is passed in instead of taken
        /// from FromClause.
        /// </summary>
        public static string GetJoinString(string srcTbl, string desTbl)
        {
            string strJoin = "";
            string cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + srcTbl + "' and destbl='" + desTbl + "'") + "";
            if (cmpExpr != "")
            {
                strJoin = " left JOIN " + desTbl + " ON " + cmpExpr;
            }

            return strJoin;
        }

        /// <summary>
        /// 通过多表获取对应的连接语句
        /// </summary>
        /// <param name="JoinStr">已求出来的连接语句</param>
        public static string GetJoinString(string srcTbl, string desTbl,string JoinStr)
        {
            string strJoin = JoinStr;
            // The lookup is skipped when desTbl already appears in JoinStr as a space-delimited or
            // bracketed name. For example, with desTbl "B01", text containing " B01 " is returned
            // unchanged, so a table is never joined twice by this overload.
            if (JoinStr.IndexOf(" " + desTbl + " ") < 0 && JoinStr.IndexOf(" [" + desTbl + "] ") < 0)
            {
                string cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + srcTbl + "' and destbl='" + desTbl + "'") + "";
                if (cmpExpr != "")
                {
                    strJoin = JoinStr + " left JOIN " + desTbl + " ON " + cmpExpr;
                }
            }

            return strJoin;
        }

        /// <summary>
        /// 用于解决多表查询关联问题(获取联机语句)
        /// 具体使用请参考(查询服务替换旧方案)调用方法进行考察
        /// </summary>
        /// <param name="MainTable">子集表编号</param>
        /// <param name="ArrTable">子集数组(里面包含人员基本信息和主集表)</param>
        /// <param name="isSingleRow">主集表是否一行(A02是否跟据A0201B来过滤)</param>
        public static string GetJoinString(string MainTable, IList ArrTable, bool isSingleRow)
        {
            // Uppercasing the main table and its group code keeps the equality checks and IndexOf
            // probes below consistent with the uppercased table codes in the loop.
            MainTable = MainTable.ToUpper();
            //子集组群
            string MGrp = DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + MainTable + "' ") + "";
            MGrp = MGrp.ToUpper();

            string RJoin = "";//主集表部分语句
            string MJoin = ""; //主集表王记录的前置查询的语句

            // The group code gives both the group's master table and its shared key. For example,
            // group "A" gives A01 and the key column A00.
            string FirstTable = MGrp + "01";// 主集表
            string PKey = MGrp + "00";//子集表公共字段
            string JoinClause = " left join ";//两个表关联的固定值

            string SubJoin = "";//其他关联语句


            // A02 is the bridge between groups A and B. Its A0201B column matches B01.B00. A2MFlag
            // restricts the A02 rows to A0226='1', or to A0299='1' when isSingleRow is true.
            string A2Table = "A02";
            string A2PKey = "A0201B";
            string A2MFlag = " and A02.A0226='1'";

            if (isSingleRow)
            {
                A2MFlag = " and A02.A0299='1'";
            }

            // Empty codes and the main table itself are skipped, because they need no join.
            foreach (string tblcode in ArrTable)
            {
                String itblcode = tblcode.ToString().ToUpper();
                if (itblcode == "")
                {
                    continue;
                }
                if (itblcode == MainTable)
                {
                    continue;
                }
                //将子集组群
                String srcgrpcod = DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + itblcode + "' ") + "";
                srcgrpcod = srcgrpcod.ToUpper();
                if (srcgrpcod == MGrp)
                {
                    // A table in the main table's own group only needs the group's 01 table joined
                    // once. When the main table already is that 01 table, no join is needed.
                    if (MJoin == "" && FirstTable != MainTable)
                    {
                        MJoin = JoinClause + " " + FirstTable + " on " + MainTable + "." + PKey + "=" + FirstTable + "." + PKey + " ";
                    }
                }
                else
                {
                    // For a table from another group the same master join is added, except when
                    // the main table is A02. Here the bridge joins below already reach the 01
                    // table.
                    if (MJoin == "" && A2Table != MainTable && FirstTable != MainTable)
                    {
                        MJoin = JoinClause + " " + FirstTable + " on " + MainTable + "." + PKey + "=" + FirstTable + "." + PKey + " ";
                    }

                    // The cross-group bridge is built only once, for the first table from another
                    // group. A to B joins A02 from the master table on the shared key, unless A02
                    // is already present, then joins B01 on A02.A0201B. B to A joins A02 on B01's
                    // key against A02.A0201B.
                    if (RJoin == "")
                    {
                        if (MGrp == "A" && srcgrpcod == "B")
                        {
                            if (MainTable != A2Table && MJoin.ToUpper().IndexOf(" " + A2Table + " ") < 0 && SubJoin.ToUpper().IndexOf(" " + A2Table + " ") < 0)
                            {
                                RJoin = JoinClause + " " + A2Table + " on " + FirstTable + "." + PKey + "=" + A2Table + "." + PKey + A2MFlag + " ";
                            }
                            RJoin = RJoin + " " + JoinClause + " B01  on " + A2Table + "." + A2PKey + "=B01.B00 ";
                        }
                        else if (MGrp == "B" && srcgrpcod == "A")
                        {
                            RJoin = JoinClause + " " + A2Table + " on " + FirstTable + "." + PKey + "=" + A2Table + "." + A2PKey + A2MFlag;
                        }
                    }

                    if (MGrp == "B" && srcgrpcod == "A")
                    {
                        // When B reaches into A, A01 is joined through A02.A00. The probe for "
                        // A01 " stops it from being added again for later A tables, and an A02
                        // table itself needs no A01 join.
                        if (itblcode.ToUpper() != A2Table && RJoin.ToUpper().IndexOf(" A01 ") < 0)
                        {
                            RJoin = RJoin + JoinClause + " A01 on " + A2Table + ".A00 = A01.A00 " + A2MFlag;
                        }
                    }
                }

                // Every table except its group's 01 table is joined from that 01 table through the
                // s_TableLinkInf lookup, unless its name already appears space-delimited in
                // SubJoin or RJoin.
                if (itblcode != srcgrpcod + "01" && SubJoin.ToUpper().IndexOf(" " + (itblcode) + " ") < 0 && RJoin.ToUpper().IndexOf(" " + (itblcode) + " ") < 0)
                {
                    SubJoin = SubJoin + " " + SolraDex.Dyxxgl.Web.Controller.SQLClause.GetJoinString(srcgrpcod + "01", itblcode);
                    if (isSingleRow)
                    {
                        // When only one row per person is wanted, a table whose isSingleRecord is
                        // "0" or "false" is limited to its flag column. For example, A05 gets "
                        // and A05.A0599=1 " added to its ON condition, unless that condition is
                        // already present.
                        if (SubJoin.IndexOf(itblcode + "." + itblcode + "99") < 0)
                        {
                            string isSingleRecord = DataSource.ExecuteScalar("SELECT isSingleRecord FROM s_InfsetDefine where tblcod ='" + itblcode + "'") + "";
                            if (isSingleRecord == "0" || isSingleRecord.ToLower() == "false")
                            {
                                SubJoin = SubJoin + " and " + itblcode + "." + itblcode + "99=1 ";
                            }
                        }
                    }


                }
            }

            // The order matters because each ON clause may reference only tables joined earlier.
            // RJoin uses the master table that MJoin brings in, and SubJoin may use B01 from
            // RJoin.
            string qryResult = MJoin + " " + RJoin + " " + SubJoin;

            return qryResult;
        }

        #endregion PublicMethod

        
    }

    
    /**
     * 模板查询SQL生成类
     */
    public class TemplateSQLClause : SQLClause
    {
        #region member
        /// <summary>
        /// 单项条件集合
        /// </summary>
        public IList WhereItem = new ArrayList();
        /// <summary>
        /// 连接子集集合
        /// </summary>
        public IList JoinItem = new ArrayList();
        #endregion member

        #region 构造函数
        /// <summary>
        /// Leaves every clause empty, as set by the base field initialisers.
        /// </summary>
        public TemplateSQLClause()
        {
            
        }
        /// <summary>
        /// 根据模板ID生成SQL
        /// </summary>
        public TemplateSQLClause(string TemplateID)
        {
            // Copies the stored template's main field, main table, join SQL, where SQL and group
            // into the base properties, then loads the template's condition rows.
            BAP_QUERY_TEMPLATEDAO DAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_TEMPLATE TEMPLATE = DAO.GetBAP_QUERY_TEMPLATE(TemplateID);

            base.SelectClause = TEMPLATE.MainField;
            base.FromClause = TEMPLATE.MainTable;
            base.JoinClause = TEMPLATE.JoinSQL;
            base.WhereClause = TEMPLATE.WhereSQL;
            base.GroupId = TEMPLATE.GroupId;
            ini(TemplateID);
        }


        /// <summary>
        /// Loads the template again and then its descriptor rows. Every descriptor goes into
        /// WhereItem, and table codes other than the main table go into JoinItem.
        /// </summary>
        private void ini(string TemplateID)
        {
            BAP_QUERY_TEMPLATEDAO TMPLATEDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_TEMPLATE TEMPLATE = TMPLATEDAO.GetBAP_QUERY_TEMPLATE(TemplateID);

            BAP_QUERY_TEMPLATEDESCDAO DAO = new BAP_QUERY_TEMPLATEDESCDAO();
            IList TJS = DAO.GetByTemplateID(TemplateID);
            int len = TJS.Count;
            if (len > 0)
            {
                string joinstr = "";
                for (int i = 0; i < len; i++)
                {
                    BAP_QUERY_TEMPLATEDESC TJ = TJS[i] as BAP_QUERY_TEMPLATEDESC;
                    //单项条件处理
                    if (i == 0 || (joinstr.ToLower().IndexOf(" " + TJ.TblCod.ToLower() + " ") == -1))
                    {
                        if (TJ.TblCod.ToLower() != TEMPLATE.MainTable.ToLower())
                        {
                            //统一生成连接条件
                            string cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + TEMPLATE.MainTable + "' and destbl='" + TJ.TblCod + "'") + "";
                            //连接子集条件部分
                            if (cmpExpr != "")
                            {
                                joinstr += "  " + TJ.TblCod;
                            }
                            JoinItem.Add(TJ.TblCod);
                        }
                    }
                    // Every descriptor is kept as a single condition, including those on the main
                    // table.
                    WhereItem.Add(TJ);
                }
            }
        }

        #endregion 构造函数
    }


    /// <summary>
    /// 展现模板SQL生成
    /// </summary>
    public class DisplayTemplateSQLClause : SQLClause
    {
        #region 构造函数
        /// <summary>
        /// 根据模板ID生成SQL
        /// </summary>
        /// <param name="DisplayTemplateID"></param>
        public DisplayTemplateSQLClause(string DisplayTemplateID)
		{
            // Loads the display template and maps its stored select, join, where and order-by text
            // onto the base clause properties.
            BAP_QUERY_DISPLAY_TEMPLATEDAO DAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATE TEMPLATE = DAO.GetBAP_QUERY_DISPLAY_TEMPLATE(DisplayTemplateID);

            base.SelectClause = TEMPLATE.SqlSelect;

            //FromClause是主集表名称就是组群编号+01
            base.FromClause = TEMPLATE.GroupId + "01";

            //除了组群01集以外的其他的别表通过连接子集语句与主集表连接
            base.JoinClause = TEMPLATE.SqlJoin;
            base.WhereClause = TEMPLATE.SqlWhere;
            base.GroupId = TEMPLATE.GroupId;
            // OrderClause is kept for callers only, because SqlClause() does not append it.
            base.OrderClause = TEMPLATE.SqlOrderBy;
		}
        #endregion 构造函数
    }

    /// <summary>
    /// 查询模板类型列表
    /// </summary>
    public class TemplateTypeListAction : Action
    {
        public override ActionForward Execute(
                      HttpRequest request,
                      HttpResponse response,
                      ActionForm form,
                      ActionMapping mapping)
        {
            // A supplied id selects one template type by codeid. Without an id, the type whose
            // codevalue is 'dyxxgl_query_template_3' is used.
            string id = QueryWebCommon.GetContextValue(form, request, "id");

            string sql;
            if (id != null && id != "")
            {
                sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where  codeid='" + id.Replace("'", "''") + "' order by pindex";
            }
            else
            {
                sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where  codevalue='dyxxgl_query_template_3' order by pindex";
            }

            DataTable dt = DataSource.ExecuteQuery(sql);
            BAP_CT_QUERY_TEMPLATE_TYPE templateType = new BAP_CT_QUERY_TEMPLATE_TYPE();
            // Only the first row is used. With no rows, the list still holds one template type
            // with default fields, so the view always gets exactly one entry.
            if (dt.Rows.Count > 0)
            {
                // CodeID is parsed as a Guid, so a non-GUID value in the column throws
                // FormatException here.
                templateType.CodeID = new Guid(dt.Rows[0]["CodeID"].ToString());
                templateType.CodeName = dt.Rows[0]["CodeName"].ToString();
            }

            IList all = new ArrayList();
            all.Add(templateType);
            form.Ctx.Put("all", all);

            return mapping.FindForward("success");
        }
    }

    public class TemplateTypeListOKAction : Action
    {
        public override ActionForward Execute(
                      HttpRequest request,
                      HttpResponse response,
                      ActionForm form,
                      ActionMapping mapping)
        {
            // Does nothing but return the "success" forward.
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// 设置人员审核标记
    /// </summary>
    class SetPersonCheckAction : Action
    {
        public override ActionForward Execute(
                      HttpRequest request,
                      HttpResponse response,
                      ActionForm form,
                      ActionMapping mapping)
        {
            string reviewId = request["reviewid"] ?? "";
            string isCheck = request["ischeck"] ?? "";

            // Every review's personcheck is cleared first. Then, only when ischeck is "1", the
            // rows with the given Reviewid are set to 1. Any other ischeck value leaves all
            // reviews cleared.
            string sql = "update s_review set personcheck = 0";
            DataSource.ExecuteNonQuery(sql);
            if (isCheck == "1")
            {
                sql = "update s_review set personcheck = " + isCheck + " where Reviewid = '" + reviewId.Replace("'", "''") + "'";
                DataSource.ExecuteNonQuery(sql);
            }

            return mapping.FindForward("success");
        }
    }
    
}
