/*
 * Prepares the person-matching page from the A01_Agent.xml file left by the upload step. The first
 * table gains columns for the add-or-overwrite decision, an import block flag, and current and new
 * values of several coded fields. Rows are filtered by the posted unit names. Each row is then
 * checked against a01 and a01_node_r, and its codes are resolved in BJ015, JB03, JB01 and zb02.
 * Unmatched codes get the caption 代码无对应项. Node constants decide which lookups run, and all results
 * go on the form context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.SessionState;
using System.Data;
using System.Xml;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Web;
using System.Web;
using System.Web.UI;
namespace  SolraDex.GBDataMove.Web.ImportData
{
    class PersonMatchingAction :Action
    {
        /// <summary>
        /// 人员匹配功能。
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            ArrayList alResult = new ArrayList();           // 结果集
            string getDanweiCodes = request["danweis"] ?? "";  // 部门名称串，以逗号隔开
          
            // This is the value set by the upload actions, such as 638000/data. Slashes become
            // backslashes so it can be joined onto the Windows path. A missing session entry
            // yields an empty string, and then no file is read.
            string _filefullpath = Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            _filefullpath = _filefullpath.Replace("/", @"\");
            //获取根目录
            string filepath = SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            DataSet ds = new DataSet();
            if (_filefullpath != null && _filefullpath != "")
            {
                //拼出文件路径
                filepath = filepath + _filefullpath + @"\" + path;
                // path holds A01_Agent.xml, so the file read is, for example,
                // ...\DataImport\638000\data\A01_Agent.xml.
                using (XmlReader reader = XmlReader.Create(filepath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    ds.ReadXml(reader, System.Data.XmlReadMode.Auto);
                }
            }

            form.Ctx.Put("dataSource", new DataSource());
            // Without a file, or with a file that has no table, the page gets only the data
            // source.
            if (ds.Tables.Count == 0)
            {
                return mapping.FindForward("success");
            }
            DataTable dt = ds.Tables[0];
            // flag and the 新 columns below are added unconditionally, so an XML that already
            // contains one of them makes Columns.Add throw a DuplicateNameException. The source
            // columns in between are added only when missing.
            dt.Columns.Add("flag", typeof(string));
            //添加所有可能用到的列名
            if (!dt.Columns.Contains("干部类别"))
            {
                dt.Columns.Add("干部类别", typeof(string)); 
            }
            if(!dt.Columns.Contains("人员管理分类"))
            {
                dt.Columns.Add("人员管理分类", typeof(string)); 
            }
            if(!dt.Columns.Contains("人员所属管理处室"))
            {
                dt.Columns.Add("人员所属管理处室", typeof(string)); 
            }
            if(!dt.Columns.Contains("主要任职单位"))
            {
                dt.Columns.Add("主要任职单位", typeof(string)); 
            }
            if(!dt.Columns.Contains("主要任职单位代码"))
            {
                dt.Columns.Add("主要任职单位代码", typeof(string)); 
            }
            if(!dt.Columns.Contains("人事关系所在单位"))
            {
                dt.Columns.Add("人事关系所在单位", typeof(string)); 
            }
            // These receive the looked-up code and caption. 是否覆盖 and disimport receive the per-row
            // decisions.
            dt.Columns.Add("新干部类别", typeof(string));
            dt.Columns.Add("新人员管理分类", typeof(string));
            dt.Columns.Add("新人员所属管理处室", typeof(string));
            dt.Columns.Add("新干部类别代码", typeof(string));
            dt.Columns.Add("新人员管理分类代码", typeof(string));
            dt.Columns.Add("新人员所属管理处室代码", typeof(string));
            dt.Columns.Add("新主要任职单位代码", typeof(string));
            dt.Columns.Add("新主要任职单位", typeof(string));
            dt.Columns.Add("新人事关系所在单位代码", typeof(string));
            dt.Columns.Add("新人事关系所在单位", typeof(string));
            dt.Columns.Add("是否覆盖", typeof(string));
            dt.Columns.Add("disimport", typeof(string));
            
            string haveglcs="true";
            string havegbsf = "true";
            string glcscod = request["glcs"]??"";
            string glcscodpt = request["glcsDmcpt"] ?? "";
            string glcscodtemp = string.Empty;
            string glcstemp = string.Empty;
            string nodetypeTemp = string.Empty;

            string NodeID = HttpContext.Current.Session["NODE_ID"].ToString();

            // Each of these two node constants must have a row with cvalue 1 for its feature to
            // stay "true". A count of 0 switches off the management office matching or the
            // classification matching respectively.
            string havegk = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='9128AF02-96E5-4DCE-866A-58EB4E5455B2' and nodeid='" + NodeID + "' and cvalue = 1";
            string havenodetpy = string.Format("select nodetype from z_nodetree where nodeid='{0}' ",NodeID);
            // The first row allowed by GetJB01Right for this node becomes the default office code
            // and caption offered on the page.
            string strsql = string.Format("select jb01.dmcod,jb01.dmcpt from jb01 inner join({0})tbljb01 on jb01.dmcod=tbljb01.dmcod and nodeid='{1}' ", UserRight.GetJB01Right(), NodeID);
            string havegbsftemp = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='64D08F36-AE27-448D-8CC2-643BB2C1E15E' and nodeid='" + NodeID + "' and cvalue = 1";
            if (Convert.ToInt32(DataSource.ExecuteScalar(havegk)) == 0)
            {
                haveglcs = "false";
            }
            if (Convert.ToInt32(DataSource.ExecuteScalar(havegbsftemp)) == 0)
            {
                havegbsf = "false";
            }
            DataTable dttmp = DataSource.ExecuteQuery(strsql);
            if (dttmp.Rows.Count > 0)
            {
                glcscodtemp = dttmp.Rows[0][0].ToString();
                glcstemp = dttmp.Rows[0][1].ToString();
            }
            // A node type of "1" later enables the main unit lookup against zb02.
            nodetypeTemp = DataSource.ExecuteScalar(havenodetpy).ToString();
            form.Ctx.Put("haveglcs", haveglcs);
            form.Ctx.Put("havegbsf", havegbsf);
            form.Ctx.Put("glcscodtemp", glcscodtemp);
            form.Ctx.Put("glcstemp", glcstemp);
            form.Ctx.Put("nodetypeTemp", nodetypeTemp);

            // 按部门过滤数据
            string[] danweis = getDanweiCodes.Split(',');
            // A row is kept when its 单位 contains any listed name; e.g. "财政,教育" keeps a row with 单位
            // 市教育局. Splitting an empty string gives one empty element, so with no filter each row
            // is added exactly once. An empty element from a trailing comma matches every row,
            // because Contains("") is true.
            var dr = new List<DataRow>();
            DataRow[] personData;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var item = dt.Rows[i];
                // When the XML lacks 单位, the column is added on the first row. uname is then an
                // empty string, and only an empty filter element keeps the row.
                if (!(dt.Columns.Contains("单位")))
                {
                    dt.Columns.Add("单位", typeof(string)); 
                }
                var uname = item["单位"].ToString();
                for (int j = 0; j < danweis.Length; j++)
                {
                    if (getDanweiCodes != "")
                    {
                        if (uname.Contains(danweis[j].ToString()))
                        {
                            dr.Add(item);
                            // break keeps a row that matches several names from being added twice.
                            break;
                        }
                    }
                    else
                    {
                        dr.Add(item);
                    }
                }
            }
            personData = dr.ToArray();
     
            try
            {
                foreach (DataRow row in personData)
                {
                    try
                    {
                        // Birthdays are rewritten in the server's short date format, and values
                        // that cannot be parsed stay as they were.
                        DateTime birthday=Convert.ToDateTime(row["出生日期"].ToString());
                        row["出生日期"]=birthday.ToShortDateString();
                       
                    }
                    catch { }
                    //先验证是增加还是覆盖
                    if (CheckData(row["编码"].ToString(), row["姓名"].ToString(), row["出生日期"].ToString(), row["主要任职单位代码"].ToString()) == 0)
                    {
                        // Only the code is compared against a01. A count of 0 marks the row as a
                        // new person (增加, New_), and anything else marks it as an overwrite (覆盖,
                        // Update_).
                        row["是否覆盖"] = "增加";
                        row["flag"] = "New_";
                    }
                    else
                    {
                        row["是否覆盖"] = "覆盖";
                        row["flag"] = "Update_";
                    }

                    // disimport becomes true when another node already holds this person with pk
                    // 1.
                    if (CheckCanImport(row["编码"].ToString(), NodeID) == 0)
                    {
                        row["disimport"] = false;
                    }
                    else
                    {
                        row["disimport"] = true;
                    }

                    //根据值域匹配 以代码为主 流程是：如果代码在值域中存在，就将单位显示 否则显示请选择
                    try
                    {
                        // A missing 干部类别代码 column throws inside this try and lands in the catch,
                        // giving the same result as an unknown code.
                        DataTable gbDt = DataSource.ExecuteQuery("select * from  BJ015  where  dmcod='" + Escape(row["干部类别代码"]) + "'");
                        if (gbDt.Rows.Count > 0)
                        {
                            row["新干部类别代码"] = gbDt.Rows[0]["dmcod"].ToString();
                            row["新干部类别"] = gbDt.Rows[0]["dmcpt"].ToString();
                            row["干部类别"] = gbDt.Rows[0]["dmcpt"].ToString();

                        }
                        else
                        {
                            row["新干部类别代码"] = "";
                            row["新干部类别"] = "代码无对应项";
                            row["干部类别"] = "";
                        }
                    }
                    catch
                    {
                        row["新干部类别代码"] = "";
                        row["新干部类别"] = "代码无对应项";
                        row["干部类别"] = "";
                    }

                    //根据值域匹配 以代码为主 流程是：如果代码在值域中存在，就将单位显示 否则显示请选择

                    //权限设置中是否允许管理处室和干部类别
                    if (havegbsf == "true")
                    {
                        try
                        {
                            // This is queried again for every row. When the node has this
                            // constant, the new classification is always the node's default code
                            // and caption. The row's own codes then only set the displayed 人员管理分类.
                            string havegbsftemps = "select count(*) from [S_NODE_CONSTANT_R] where NODECONSTANTID='43A846C2-DE64-4E7E-B5BA-954524528111' and nodeid='" + NodeID + "'";
                            DataTable havegbsfdt = DataSource.ExecuteQuery(havegbsftemps);
                            if (Convert.ToInt32(havegbsfdt.Rows[0][0]) > 0)
                            {
                                string havegbsftemps2 = "select cvalue from s_node_constant_r where nodeconstantid='43A846C2-DE64-4E7E-B5BA-954524528111'and nodeid='" + NodeID + "'";
                                // String.Concat turns a null result into an empty string.
                                string gblb = String.Concat(DataSource.ExecuteScalar(havegbsftemps2));
                                form.Ctx.Put("gblb", gblb);
                                string havegbsftemps3 = "select dmcpt from jb03 where dmcod='" + Escape(gblb) + "' and nodeid = '" + NodeID + "'";
                                string gblbDmcpt = String.Concat(DataSource.ExecuteScalar(havegbsftemps3));
                                form.Ctx.Put("gblbDmcpt", gblbDmcpt);
                                
                                string sqls;
                                // A comma list becomes an IN list: 01,02 turns into dmcod in
                                // ('01','02'). Escape doubles quotes before the commas are
                                // replaced.
                                if (row["人员管理分类代码"].ToString().IndexOf(",") < 0)
                                {
                                     sqls = "select * from  JB03  where  dmcod='" + Escape(row["人员管理分类代码"]) + "' and nodeid='" + NodeID + "'";
                                }
                                else
                                {
                                    sqls = "select * from  JB03  where  dmcod in ('" + Escape(row["人员管理分类代码"]).Replace(",", "','") + "')  and nodeid='" + NodeID + "'";

                                }
                                
                                DataTable gbsfDt = DataSource.ExecuteQuery(sqls);
                                
                                if (gbsfDt.Rows.Count > 0)
                                {
                                    row["新人员管理分类代码"] = gblb;
                                    row["新人员管理分类"] = gblbDmcpt;
                                    row["人员管理分类"] = gbsfDt.Rows[0]["dmcpt"].ToString();
                                }
                                else
                                {
                                    row["新人员管理分类代码"] = gblb;
                                    row["新人员管理分类"] = gblbDmcpt;
                                    row["人员管理分类"] = "";
                                }
                            }
                            else
                            {
                                string sql;
                                if (row["人员管理分类代码"].ToString().IndexOf(",") < 0)
                                {
                                    sql = "select * from  JB03  where  dmcod='" + Escape(row["人员管理分类代码"]) + "' and nodeid='" + NodeID + "'";
                                }
                                else
                                {
                                    sql = "select * from  JB03  where  dmcod in ('" + Escape(row["人员管理分类代码"]).Replace(",", "','") + "')  and nodeid='" + NodeID + "'";

                                }
                                DataTable gbsfDt = DataSource.ExecuteQuery(sql);
                                // Without a node default, the first matching JB03 entry supplies
                                // the new code and caption as well as the displayed value.
                                if (gbsfDt.Rows.Count > 0)
                                {
                                    row["新人员管理分类代码"] = gbsfDt.Rows[0]["dmcod"].ToString();
                                    row["新人员管理分类"] = gbsfDt.Rows[0]["dmcpt"].ToString();
                                    row["人员管理分类"] = gbsfDt.Rows[0]["dmcpt"].ToString();
                                }
                                else
                                {
                                    row["新人员管理分类代码"] = "";
                                    row["新人员管理分类"] = "代码无对应项";
                                    row["人员管理分类"] = "";
                                }
                            }
                        }
                        catch
                        {
                            row["新人员管理分类代码"] = "";
                            row["新人员管理分类"] = "代码无对应项";
                            row["人员管理分类"] = "";
                        }
                    }
                    if (haveglcs == "true")
                    {
                        try
                        {
                            // The new office always comes from the glcs and glcsDmcpt request
                            // values. Whether the row's code exists in JB01 only decides whether
                            // its caption is shown.
                            DataTable glcsDt = DataSource.ExecuteQuery("select * from  JB01  where  dmcod='" + Escape(row["人员所属管理处室代码"]) + "' and nodeid='" + NodeID + "'");
                            if (glcsDt.Rows.Count > 0)
                            {
                                row["新人员所属管理处室代码"] = glcscod;
                                row["新人员所属管理处室"] = glcscodpt;
                                row["人员所属管理处室"] = glcsDt.Rows[0]["dmcpt"].ToString();
                            }
                            else
                            {
                                row["新人员所属管理处室代码"] = glcscod;
                                row["新人员所属管理处室"] = glcscodpt;
                                row["人员所属管理处室"] = "";
                            }
                        }
                        catch
                        {
                            row["新人员所属管理处室代码"] = "";
                            row["新人员所属管理处室"] = "代码无对应项";
                            row["人员所属管理处室"] = "";

                        }
                    }

                    // Main unit matching runs only for node type "1". An empty main unit code
                    // skips the query and goes straight to the unmatched caption.
                    if (nodetypeTemp == "1")
                    {
						//同上，先验证值域里面有不有这个值,有的话就用xml里的,有这用现有的
                        if (row["主要任职单位代码"].ToString() != "")
                        {
                            DataTable RZDWDt = DataSource.ExecuteQuery(string.Format("select dmcod,dmcpt from zb02 where dmcod='{0}'", Escape(row["主要任职单位代码"])));
                            try
                            {
                                if (RZDWDt.Rows.Count > 0)
                                {
                                    row["新主要任职单位代码"] = RZDWDt.Rows[0]["dmcod"].ToString();
                                    row["新主要任职单位"] = RZDWDt.Rows[0]["dmcpt"].ToString();
                                    row["主要任职单位"] = RZDWDt.Rows[0]["dmcpt"].ToString();
                                }
                                else
                                {
                                    row["新主要任职单位代码"] = "";
                                    row["新主要任职单位"] = "代码无对应项";
                                    row["主要任职单位"] = "";

                                }
                            }
                            catch
                            {
                                row["新主要任职单位代码"] = "";
                                row["新主要任职单位"] = "代码无对应项";
                                row["主要任职单位"] = "";
                            }
                        }
                        else
                        {
                            row["新主要任职单位代码"] = "";
                            row["新主要任职单位"] = "代码无对应项";
                            row["主要任职单位"] = "";
                        }
                    }

                    if (haveglcs == "true")
                    {
                        //获取值域dt:人事关系所在单位

                        String sqljb01 = "select * from jb01 where dmcod in (" + UserRight.GetJB01Dmcod() + ") and Dmcod in ('2','1','3','5') order by Inpfrq";

                        // The two lists split the offices permitted by GetJB01Dmcod into codes 1,
                        // 2, 3 and 5 and all others, each ordered by Inpfrq. They are rebuilt for
                        // every row with the same result.
                        DataTable dt1 = DataSource.ExecuteQuery(sqljb01);
                        sqljb01 = "select * from jb01 where dmcod in (" + UserRight.GetJB01Dmcod() + ") and Dmcod not in ('2','1','3','5') order by Inpfrq";
                        DataTable dt2 = DataSource.ExecuteQuery(sqljb01);

                        form.Ctx.Put("dt_jb01_1", dt1);
                        form.Ctx.Put("dt_jb01_2", dt2);
                       
                    }
                    // These are set inside the loop, so when no row passes the filter the page
                    // receives none of them. cCount is the column index of disimport.
                    form.Ctx.Put("personDataRow", personData);
                    form.Ctx.Put("personDataTble", dt);
                    form.Ctx.Put("cCount", dt.Columns["disimport"].Ordinal);
                }
                
             
            }
            catch (Exception ex)
            { throw ex; }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 检查A00是否已经存在
        /// </summary>
        /// <param name="a00">A00串</param>
        /// <returns>检查结果</returns>
        private int CheckData(string a00, string strA0101, string strA0107,string BJXA0118)
        {
            // Only the code takes part in the query; it counts the a01 rows with that a00.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from a01 where a00 = '" + Escape(a00) + "'"));
        }

        /*检查此人是否已经转入其他的节点*/
        /// <summary>
        /// 检查条目是否可以导入到当前的单位
        /// </summary>
        private int CheckCanImport(string A00, string NodeID)
        {
            //判断a01_node_r中是否已经被其他节点加载
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from a01_node_r where a00 = '" + Escape(A00) + "' and pk=1 and nodeid <> '" + NodeID + "'"));
        }

        /// <summary>
        /// Converts the value to a string, with null becoming empty, and doubles single quotes so
        /// it can sit inside a SQL literal.
        /// </summary>
        private static string Escape(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// The file name looked for inside the upload folder taken from the session.
        /// </summary>
        private  string path = "A01_Agent.xml";
    }
}
