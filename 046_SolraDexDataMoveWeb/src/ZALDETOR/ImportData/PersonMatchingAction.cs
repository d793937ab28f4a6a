/*
 * Prepares the person-import matching page. It loads A01_Agent.xml from the upload folder named in
 * the session and keeps the rows whose 单位 contains one of the requested unit names. Each kept row
 * is annotated with whether the person already exists, whether the person may be imported into
 * this node, and code-to-caption lookups. Node-constant counts for the session's NODE_ID decide
 * which lookups run (haveglcs, havegbsf), and the node type decides whether the main post unit is
 * resolved. Each lookup writes its result into a "新…" column, with an empty code and "代码无对应项" when
 * nothing is found, and everything is handed to the template through form.Ctx.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Collections;
using System.Collections.Generic;
using NVelocity;
using SolraDex.ezWeb.Util;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SqlClient;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class PersonMatchingAction : SolraDex.ezWeb.Controller.Action
    { 
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            
            //单位 数组
            ArrayList datum = new ArrayList();
            
          
            // danweis is a comma-separated list of unit names; when it is empty, every row is
            // kept.
            string danweis = request["danweis"] ?? "";
            //获取Sission中文件名路径
            string path =Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            // Forward slashes become backslashes so the session path joins the backslash-separated
            // base folder.
            path = path.Replace("/", "\\");
            string de_path = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            
           
            DataSet ds_person = new DataSet();
            if (path != null && path != "")
            {
                // this.path is the fixed file name A01_Agent.xml. For example, the session value
                // "batch/pkg" reads ...\DataImport\batch\pkg\A01_Agent.xml.
                de_path = de_path + path + "\\" + this.path;
                ds_person.ReadXml(de_path, XmlReadMode.Auto);
            }
            form.Ctx.Put("dataSource", new DataSource());
            // With no session path, or an XML that yields no table, only dataSource is placed in
            // the context before returning.
            if (ds_person.Tables.Count == 0)
            {
                return mapping.FindForward("success");
            }
            DataTable dt = ds_person.Tables[0];

            // flag and the "新…" columns below are added unconditionally, so the XML must not
            // already contain them. The source columns are added only when missing, which makes
            // later reads of them return empty values.
            dt.Columns.Add("flag", typeof(System.String));
          if(!dt.Columns.Contains("干部类别"))
            dt.Columns.Add("干部类别", typeof(System.String));
          if(!dt.Columns.Contains("人员管理分类"))
            dt.Columns.Add("人员管理分类", typeof(System.String));
          if (!dt.Columns.Contains("人员所属管理处室"))
            dt.Columns.Add("人员所属管理处室", typeof(System.String));
            if (!dt.Columns.Contains("主要任职单位"))
                dt.Columns.Add("主要任职单位", typeof(System.String));
            if (!dt.Columns.Contains("主要任职单位代码"))
                dt.Columns.Add("主要任职单位代码", typeof(System.String));
            if (!dt.Columns.Contains("人事关系所在单位"))
                dt.Columns.Add("人事关系所在单位", typeof(System.String));
      
          dt.Columns.Add("新干部类别", typeof(System.String));
          dt.Columns.Add("新人员管理分类", typeof(System.String));
          dt.Columns.Add("新人员所属管理处室", typeof(System.String));
          dt.Columns.Add("新干部类别代码", typeof(System.String));
          dt.Columns.Add("新人员管理分类代码", typeof(System.String));
          dt.Columns.Add("新人员所属管理处室代码", typeof(System.String));
            dt.Columns.Add("新主要任职单位代码", typeof(System.String));
            dt.Columns.Add("新主要任职单位", typeof(System.String));
            dt.Columns.Add("新人事关系所在单位代码", typeof(System.String));
            dt.Columns.Add("新人事关系所在单位", typeof(System.String));
         
          dt.Columns.Add("是否覆盖", typeof(System.String));
          dt.Columns.Add("disimport", typeof(System.String));



            //判断有无干部管理，有小工具
            string haveglcs = "true";
            // These flags are the strings "true" or "false". They are compared as strings below
            // and passed to the template as they are.
            string havegbsf = "true";

            //先给他赋个初始值，读取URL传过来的参数（根据模块来导入数据）

            //当前人员管理处室
            string glcs = request["glcs"] ?? "";
            // glcs and glcsDmcpt from the request become the new management division for every row
            // when haveglcs is "true".
            string glcsDmcpt = request["glcsDmcpt"] ?? ""; ;

            //当前岗位类别
            string gblbcod = string.Empty;
            string gblbcpt = string.Empty;

            //获取NODE_ID
            string node_id = HttpContext.Current.Session["NODE_ID"].ToString();
            //获取干部管理的SN
            string sql = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='9128AF02-96E5-4DCE-866A-58EB4E5455B2' and nodeid='" + node_id + "' and cvalue = 1";
            //获取指标集所属节点类型
            string nodetype = string.Format("select nodetype from z_nodetree where nodeid='{0}' ", node_id);
            // Joins jb01 with the current user's permitted codes for this node; only the first
            // returned row is used.
            string gblb = string.Format("select jb01.dmcod,jb01.dmcpt from jb01 inner join({0})tbljb01 on jb01.dmcod=tbljb01.dmcod and nodeid='{1}' ", SolraDex.GBXXGL.Web.UserRight.GetJB01Right(), node_id);
            //获取人管分管是否有SN
            string sqlGbsf = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='64D08F36-AE27-448D-8CC2-643BB2C1E15E' and nodeid='" + node_id + "' and cvalue = 1";
            //如果没有获取到SN 或者值为空，则没有干部管理
            if (Convert.ToInt32(DataSource.ExecuteScalar(sql)) == 0)
            {
                // A count of 0 for the node constant means the management-division lookups are
                // skipped for every row.
                haveglcs = "false";
            }
            if (Convert.ToInt32(DataSource.ExecuteScalar(sqlGbsf)) == 0)
            {
                havegbsf = "false";
            }
            //判断是否存在干部管理，有些机构没有干部管理
            DataTable dt_gblb= DataSource.ExecuteQuery(gblb);
            // When the query returns no rows, gblbcod and gblbcpt stay empty and the template gets
            // empty defaults.
            if (dt_gblb.Rows.Count > 0)//如果人管分管，获取该人管分管的值
            {
                gblbcod = dt_gblb.Rows[0][0].ToString();
                gblbcpt = dt_gblb.Rows[0][1].ToString();
            }

            //现任职务层次
            string glcscodtemp =gblbcod;
            string glcstemp = gblbcpt;
            //机构类型
            string nodetypeTemp = DataSource.ExecuteScalar(nodetype).ToString();

            form.Ctx.Put("haveglcs", haveglcs);
            form.Ctx.Put("havegbsf", havegbsf);
            form.Ctx.Put("glcscodtemp", glcscodtemp);
            form.Ctx.Put("glcstemp", glcstemp);
            form.Ctx.Put("nodetypeTemp", nodetypeTemp);


            string[] arry = danweis.Split(',');
            List<System.Data.DataRow> list1 = new List<System.Data.DataRow>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow r = dt.Rows[i];
                // When the XML has no 单位 column, the column is added empty, and only a filter
                // containing an empty name can then keep rows.
                if (!dt.Columns.Contains("单位")) {
                    dt.Columns.Add("单位", typeof(System.String)); 
                }
                string danwei = r["单位"].ToString();
                for (int j = 0; j < arry.Length; j++) {
                    // An empty danweis splits into one element, so each row is added exactly once.
                    if (danweis != "")
                    {
                        // This is a substring test: filter "Office" keeps a row whose unit is
                        // "North Office". A trailing comma in danweis adds an empty name, which
                        // every unit contains, so every row is kept.
                        if (danwei.Contains(arry[j].ToString()))
                        {
                            list1.Add(r);
                            break;
                        }
                    }
                    else
                        list1.Add(r);
                }
            }

            // The kept rows still belong to dt, so the updates below change dt as well.
            DataRow[] s = list1.ToArray();



            try
            {
                foreach (DataRow dr in s)
                {


                    try
                    {
                        // A parsable birth date is rewritten in the current culture's short date
                        // form; anything unparsable is left unchanged.
                        DateTime time1 = Convert.ToDateTime(dr["出生日期"].ToString());
                        dr["出生日期"] = time1.ToShortDateString();
                    }
                    catch { }
                    // A nonzero count of a01 rows with this 编码 marks the row "覆盖"/Update_; zero
                    // marks it "增加"/New_.
                    if (CheckData(dr["编码"].ToString(), dr["姓名"].ToString(), dr["出生日期"].ToString(), dr["主要任职单位代码"].ToString()) == 0)
                    {
                        dr["是否覆盖"] = "增加";
                        dr["flag"] = "New_";
                    }
                    else
                    {
                        dr["是否覆盖"] = "覆盖";
                        dr["flag"] = "Update_";
                    }
                    // disimport becomes true when the person is already a pk=1 member of a
                    // different node.
                    if (CheckCanImport(dr["编码"].ToString(), node_id) == 0)
                    {
                        dr["disimport"] = false;
                    }
                    else { dr["disimport"] = true; }

                    //对转储过来的数据做对应检查
                    DataTable dt1;
                    //检查人员的岗位类别是否能与当前机构的基层人员管理分类对应

                    try
                    {
                        // Looks the 干部类别代码 up in BJ015. A match fills the new code and caption; no
                        // match or a failed query leaves an empty code and "代码无对应项".
                        dt1 = DataSource.ExecuteQuery("select * from  BJ015  where  dmcod='" + dr["干部类别代码"].ToString().Replace("'", "''") + "'");
                        if (dt1.Rows.Count > 0)
                        {
                            dr["新干部类别代码"] = dt1.Rows[0]["dmcod"].ToString();
                            dr["新干部类别"] = dt1.Rows[0]["dmcpt"].ToString();
                            dr["干部类别"] = dt1.Rows[0]["dmcpt"].ToString();
                        }
                        else
                        {

                            dr["新干部类别代码"] = "";
                            dr["新干部类别"] = "代码无对应项";
                            dr["干部类别"] = "";

                        }
                    }
                    catch
                    {
                        dr["新干部类别代码"] = "";
                        dr["新干部类别"] = "代码无对应项";
                        dr["干部类别"] = "";

                    }
                    if (havegbsf == "true")
                    {
                        //获取干部管类别的SN
                        try
                        {
                            // This count depends only on the node, so it gives the same answer for
                            // every row.
                            string havegblbSn = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='43A846C2-DE64-4E7E-B5BA-954524528111' and nodeid='" + node_id + "'";
                            DataTable dt_havegblbSn = DataSource.ExecuteQuery(havegblbSn);
                            if (Convert.ToInt32(dt_havegblbSn.Rows[0][0]) > 0)//如果有干部类别，获取该干部类别的值
                            {
                                // When the node has this constant configured, its value and the
                                // jb03 caption become the new classification for every row. The
                                // person's own code only decides the displayed 人员管理分类 caption.
                                string glcsDmcptSql = "select cvalue from s_node_constant_r where nodeconstantid='43A846C2-DE64-4E7E-B5BA-954524528111'and nodeid='" + node_id + "'";
                                string glcsDmcptSqlValue = DataSource.ExecuteScalar(glcsDmcptSql) + "";
                                form.Ctx.Put("gblb", glcsDmcptSqlValue);
                                string sql01 = "select dmcpt from jb03 where dmcod='" + glcsDmcptSqlValue + "' and nodeid = '" + node_id + "'";
                                string value_sql01 = DataSource.ExecuteScalar(sql01) + "";
                                form.Ctx.Put("gblbDmcpt", value_sql01);
                                string sql1 = "";
                                // A code list such as "01,02" becomes in ('01','02'); the caption
                                // comes from the first returned row.
                                if (dr["人员管理分类代码"].ToString().IndexOf(",") < 0)
                                {
                                    sql1 = "select * from  JB03  where  dmcod='" + dr["人员管理分类代码"].ToString().Replace("'", "''") + "' and nodeid='" + node_id + "'";
                                }
                                else
                                {
                                    sql1 = "select * from  JB03  where  dmcod in ('" + dr["人员管理分类代码"].ToString().Replace("'", "''").Replace(",", "','") + "')  and nodeid='" + node_id + "'";
                                }
                                dt1 = DataSource.ExecuteQuery(sql1);
                                if (dt1.Rows.Count > 0)
                                {
                                    dr["新人员管理分类代码"] = glcsDmcptSqlValue;
                                    dr["新人员管理分类"] = value_sql01;
                                    dr["人员管理分类"] = dt1.Rows[0]["dmcpt"].ToString();
                                }
                                else
                                {
                                    dr["新人员管理分类代码"] = glcsDmcptSqlValue;
                                    dr["新人员管理分类"] = value_sql01;
                                    dr["人员管理分类"] = "";
                                }
                            }
                            else
                            {
                                // Without the node constant, the new classification comes from the
                                // person's own code when jb03 knows it for this node.
                                string sql1 = "";
                                if (dr["人员管理分类代码"].ToString().IndexOf(",") < 0)
                                {
                                    sql1 = "select * from  JB03  where  dmcod='" + dr["人员管理分类代码"].ToString().Replace("'", "''") + "' and nodeid='" + node_id + "'";
                                }
                                else
                                {
                                    sql1 = "select * from  JB03  where  dmcod in ('" + dr["人员管理分类代码"].ToString().Replace("'", "''").Replace(",", "','") + "')  and nodeid='" + node_id + "'";
                                }
                                dt1 = DataSource.ExecuteQuery(sql1);
                                if (dt1.Rows.Count > 0)
                                {
                                    dr["新人员管理分类代码"] = dt1.Rows[0]["dmcod"].ToString();
                                    dr["新人员管理分类"] = dt1.Rows[0]["dmcpt"].ToString();
                                    dr["人员管理分类"] = dt1.Rows[0]["dmcpt"].ToString();

                                }
                                else
                                {

                                    dr["新人员管理分类代码"] = "";
                                    dr["新人员管理分类"] = "代码无对应项";
                                    dr["人员管理分类"] = "";

                                }
                            }
                        }
                        catch
                        {
                            dr["新人员管理分类代码"] = "";
                            dr["新人员管理分类"] = "代码无对应项";
                            dr["人员管理分类"] = "";

                        }
                    }

                    if (haveglcs == "true")
                    {
                        try
                        {
                            dt1 = DataSource.ExecuteQuery("select * from  JB01  where  dmcod='" + dr["人员所属管理处室代码"].ToString().Replace("'", "''") + "' and nodeid='" + node_id + "'");
                            // Whether or not the person's division code exists in JB01 for this
                            // node, the new division is the one from the request; the lookup only
                            // fills the displayed caption.
                            if (dt1.Rows.Count > 0)
                            {
                                dr["新人员所属管理处室代码"] = glcs;
                                dr["新人员所属管理处室"] = glcsDmcpt;
                                dr["人员所属管理处室"] = dt1.Rows[0]["dmcpt"].ToString();
                            }
                            else
                            {
                                dr["新人员所属管理处室代码"] = glcs;
                                dr["新人员所属管理处室"] = glcsDmcpt;
                                dr["人员所属管理处室"] = "";
                            }
                        }
                        catch
                        {
                            dr["新人员所属管理处室代码"] = "";
                            dr["新人员所属管理处室"] = "代码无对应项";
                            dr["人员所属管理处室"] = "";
                        }
                    }
                    //处理主要任职单位

                    if (nodetypeTemp == "1")
                    {
                        // An empty code skips the query and goes straight to the no-match values.
                        if (dr["主要任职单位代码"].ToString() != "")
                        {
                            dt1 = DataSource.ExecuteQuery(string.Format("select dmcod,dmcpt from zb02 where dmcod='{0}'", dr["主要任职单位代码"].ToString().Replace("'", "''")));
                            try
                            {
                                if (dt1.Rows.Count > 0)
                                {
                                    dr["新主要任职单位代码"] = dt1.Rows[0]["dmcod"].ToString();
                                    dr["新主要任职单位"] = dt1.Rows[0]["dmcpt"].ToString();
                                    dr["主要任职单位"] = dt1.Rows[0]["dmcpt"].ToString();
                                }
                                else
                                {
                                    dr["新主要任职单位代码"] = "";
                                    dr["新主要任职单位"] = "代码无对应项";
                                    dr["主要任职单位"] = "";

                                }
                            }
                            catch
                            {
                                dr["新主要任职单位代码"] = "";
                                dr["新主要任职单位"] = "代码无对应项";
                                dr["主要任职单位"] = "";

                            }
                        }
                        else
                        {
                            dr["新主要任职单位代码"] = "";
                            dr["新主要任职单位"] = "代码无对应项";
                            dr["主要任职单位"] = "";
                        }

                    }

                    //检查原A01表中人员管理处室是否存在
                    if (haveglcs == "true")
                    {
                        // Splits the permitted jb01 codes into those in ('2','1','3','5') and the
                        // rest, each ordered by Inpfrq.
                        string sql1 = "select * from jb01 where dmcod in (" + SolraDex.GBXXGL.Web.UserRight.GetJB01Dmcod() + ") and Dmcod in ('2','1','3','5') order by Inpfrq";
                        DataTable dt_jb01_1 = DataSource.ExecuteQuery(sql1);
                        string sql2 = "select * from jb01 where dmcod in (" + SolraDex.GBXXGL.Web.UserRight.GetJB01Dmcod() + ") and Dmcod not in ('2','1','3','5') order by Inpfrq";
                        DataTable dt_jb01_2 = DataSource.ExecuteQuery(sql2);
                        form.Ctx.Put("dt_jb01_1", dt_jb01_1);
                        form.Ctx.Put("dt_jb01_2", dt_jb01_2);
                    }
 
                    // These context entries are rewritten on every iteration with the same
                    // objects. When no row passes the unit filter, the loop body never runs and
                    // none of them is set.
                    form.Ctx.Put("personDataRow", s);
                    form.Ctx.Put("personDataTble", dt);
           
                    // cCount is the column index of disimport in dt.
                    form.Ctx.Put("cCount", dt.Columns["disimport"].Ordinal);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// The file name that is appended to the session's upload folder.
        /// </summary>
        private string path = "A01_Agent.xml";

        /// <summary>
        /// 人员匹配
        /// </summary>
        private int CheckData(string a00 ,string strA0101, string strA0107,string BJXA0118)
        {
            string Criteria = "select count(*) from a01 where a00 = '" + a00.Replace("'", "''") + "'";
            return Convert.ToInt32( DataSource.ExecuteScalar(Criteria));
        }

        /// <summary>
        /// 人员匹配
        /// </summary>
        int CheckCanImport(string A00,string NodeID)
        {
            string Criteria = "select count(*) from a01_node_r where a00 = '" + A00.Replace("'", "''") + "' and pk=1 and nodeid <> '" + NodeID + "'";
            return Convert.ToInt32(DataSource.ExecuteScalar(Criteria));
        }
   }
    
}
