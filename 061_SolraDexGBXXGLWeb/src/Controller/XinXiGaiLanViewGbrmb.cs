/*
 * Two page actions load one person's cadre records into an ActionForm's template context and
 * return a forward from the ActionMapping. XinXiGaiLanViewGbrmb needs a personid. It runs every
 * named SQL query listed in an XML data file under the application base directory and stores each
 * result by name. On the "rmbwh" forward it also loads code captions, marked items and duties, and
 * loads BJJA data when the "main8" query returned rows. It then adds resume rows, a constant, the
 * user name and an edit flag. XinXiGaiLanViewZhbk loads a summary, parsed resume lines, the same
 * XML queries, colleagues in the person's unit and history records. Both actions store a posted
 * TemplateID.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using System.Data;
using SolraDex.GBXXGL.Data;

using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Its only instance state is _showJianLi. Everything else a request loads is written into
    /// form.Ctx under fixed keys, so the methods depend on one another only through that context.
    /// </summary>
    public class XinXiGaiLanViewGbrmb : SolraDex.ezWeb.Controller.Action
    {
        #region 变量
        /// <summary>
        /// With the default "1", GetJianLi returns all of the person's BJJA16 rows. Any other value
        /// makes that query return an empty table with the same columns.
        /// </summary>
        public string _showJianLi = "1";
        #endregion

        #region 构造
        public XinXiGaiLanViewGbrmb()
        { }
        #endregion

        /// <summary>
        /// Action执行
        /// </summary>
        /// <param name="request">request</param>
        /// <param name="response">response</param>
        /// <param name="form">form</param>
        /// <param name="mapping">mapping</param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The value is read from the form or the request. An empty result falls back to
            // "success" on the next line, while "rmbwh" is kept and turns on the extra loads in
            // GetGBRMBInfo.
            string forward = WebCommon.GetContextValue(form, request, "forward");
            forward = forward == "" ? "success" : forward;
            string personid = WebCommon.GetContextValue(form, request, "personid");
            string templateId = WebCommon.GetContextValue(form, request, "TemplateID");  //记录用户使用的模板ID，页面初始化时使用该模板

            // An empty personid stops the request before any query runs. The error text is stored
            // and the "error" forward is returned, so no template id is recorded and no rights are
            // checked.
            if (personid == "")
            {
                form.Ctx.Put("error", "人员不能为空!");
                forward = "error";
                return mapping.FindForward(forward);
            }
            // The forward is passed in because GetGBRMBInfo decides from it whether to load the
            // extended data. It runs before the template is recorded and before the rights check.
            GetGBRMBInfo(personid, forward, form);
            //记录用户使用的模板ID，页面初始化时使用该模板
            if (templateId != "") {
                // The template is recorded only when a TemplateID was supplied.
                XinXiGaiLanAction.InsertOrUpdateBAP_Userconfig(templateId);
            }
            // GetpersonRight returns 1 when the user may edit this person and 0 otherwise. The
            // template receives the number unchanged.
            int canAlter = GetpersonRight(personid);
            form.Ctx.Put("canAlter", canAlter);

            form.Put("int",1);
            // The date comes from the server's local clock as a four-digit year, month and day
            // joined by hyphens.
            form.Ctx.Put("nowDate", System.DateTime.Now.ToString("yyyy-MM-dd"));
            return mapping.FindForward(forward);
        }

        /// <summary>
        /// 获取干部人免审备
        /// </summary>
        /// <param name="personid"></param>
        /// <param name="forward"></param>
        /// <param name="form"></param>
        public void GetGBRMBInfo(string personid, string forward, ActionForm form)
        {
            string SqlString = "";
            //读取Xml配置文件中的所有SQL语句.
            string XmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"modules\gbxxgl\view\xinxiweihu\gbrmspb.doc.data.xml";
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.Load(XmlPath);
            // The root element must be <datasource>. If it is absent, SelectSingleNode returns
            // null and the foreach below throws NullReferenceException.
            System.Xml.XmlNode root = xmldoc.SelectSingleNode("/datasource");
            System.Xml.XmlNode Name;
            System.Xml.XmlNode Sql;

            string keyName = "";
            string keySql = "";
            bool IsExistCore = false;
            //取得Xml文件中的所有 StringSql 的Name及SQL.
            foreach (System.Xml.XmlNode ChildNode in root.ChildNodes)
            {
                // XML comments are skipped. Any other child not named StringSql falls through and
                // is ignored.
                if (ChildNode.NodeType == System.Xml.XmlNodeType.Comment)
                {
                    continue;
                }
                if (ChildNode.Name == "StringSql")
                {
                    #region 存放报表所需数据

                    // Each StringSql needs both a name and a sql child. If either is missing,
                    // SelectSingleNode returns null and reading InnerText throws.
                    Name = ChildNode.SelectSingleNode("name");
                    Sql = ChildNode.SelectSingleNode("sql");

                    keyName = Name.InnerText;
                    keySql = Sql.InnerText;
                    //执行查询的语句.
                    DataTable dt = new DataTable();
                    // The sql text is used as a format string, and {0} receives the quoted
                    // personid. Any literal brace in it must be doubled, or string.Format throws
                    // FormatException.
                    SqlString = string.Format(keySql, SqlText.Quote(personid));
                    dt = DataSource.ExecuteQuery(SqlString);
                    form.Ctx.Put(keyName, dt);
                    // Only the query named main8 matters here. If it returns at least one row,
                    // IsExistCore turns on the later GetNQGBInfo call.
                    if (keyName == "main8" && dt.Rows.Count > 0)
                    { IsExistCore = true; }
                    #endregion
                }
            }
            // The code tables, marked items, duties and BJJA data are loaded only for the "rmbwh"
            // forward. Other forwards get just the XML queries, the resume, the address and the
            // user name.
            if (forward == "rmbwh")
            {
                // This reads NODE_ID from the session. A missing key makes ToString throw
                // NullReferenceException and aborts the request.
                string nodeID = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
                // GetZhiWuInfo also calls GetCodeTable, so this path runs the procedure batch
                // twice and writes "codeTable" twice.
                GetCodeTable(personid, form);
                JLMarkAction action = new JLMarkAction();
                // JLMarkAction supplies SQL text rather than data. The text is executed here and
                // the results are stored as defaultBiaojiItems and defaultXuexiItems.
                string SqlBiaoji = action.getPersonJLMark(personid);
                DataTable dtBiaojiItems = DataSource.ExecuteQuery(SqlBiaoji);
                form.Ctx.Put("defaultBiaojiItems", dtBiaojiItems);
                string sqlXuexi = action.getPersonXXJLMark(personid);
                DataTable dtXuexis = DataSource.ExecuteQuery(sqlXuexi);
                form.Ctx.Put("defaultXuexiItems", dtXuexis);
                GetZhiWuInfo(personid, form);
                //如果找到核心数据,则读取公共人脉库数据
                if (IsExistCore == true)
                {
                    // This runs only when main8 returned rows for the person.
                    GetNQGBInfo(personid, form);
                }


            }

            //读取人员简历
            GetJianLi(personid, form);

            // "address" holds the s_constant value, or "" when no row matches.
            form.Ctx.Put("address", GetIpaddress());
            form.Ctx.Put("username", GetUserName());
        }

        /// <summary>
        /// 读取人员代码信息
        /// </summary>
        /// <param name="personid"></param>
        /// <param name="form"></param>
        public void GetCodeTable(string personid, ActionForm form)
        {
            // This batch creates a procedure under a name unique to this call, calls it and then
            // drops it. Each comma-separated code field is split with Common_split into temp_split, and
            // the captions are joined with a full-width comma. Requests running at the same
            // time each use their own procedure name.
            string procName = "PROCEDURE_Temp_" + Guid.NewGuid().ToString("N");
            // Each of the four blocks reads one comma-separated code field from A01 and splits it
            // into temp_split. It then joins the captions from the matching code table with '，'.
            // For example, A0830A "1,3" becomes the GB6864 captions of 1 and 3 joined by '，'. The
            // final SELECT returns the raw codes beside their captions, plus the gender,
            // nationality and A0127 captions through left joins.
            string sql = @"
                        
                DROP PROCEDURE IF EXISTS " + procName + @";   
                CREATE PROCEDURE " + procName + @"() BEGIN  
          
                DECLARE dmcpt_shuxilingyu NVARCHAR(400);
				DECLARE dmcod_shuxilingyu NVARCHAR(400) ; 
				DECLARE dmcpt_A0193 NVARCHAR(400);
                DECLARE dmcod_A0193 NVARCHAR(400) ; 

                DECLARE dmcpt_qrz_xuewei NVARCHAR(400);
				DECLARE dmcod_qrz_xuewei NVARCHAR(400) ; 
				DECLARE dmcpt_zz_xuewei NVARCHAR(400);
                DECLARE dmcod_zz_xuewei NVARCHAR(400) ; 
 
                set  dmcpt_qrz_xuewei=''  ;
                select   A0830A into dmcod_qrz_xuewei from A01 where a00='" + SqlText.Quote(personid) + @"' ;
				call Common_split(dmcod_qrz_xuewei,','); 

                select GROUP_CONCAT(GB6864.DmCpt SEPARATOR '，') into dmcpt_qrz_xuewei  
                from temp_split
                left join GB6864 on temp_split.col = GB6864.dmcod ;
 
                set  dmcpt_zz_xuewei=''  ;
                select   A0830B into dmcod_zz_xuewei from A01 where a00='" + SqlText.Quote(personid) + @"' ;
				call Common_split(dmcod_zz_xuewei,','); 

                select GROUP_CONCAT(GB6864.DmCpt SEPARATOR '，') into dmcpt_zz_xuewei  
                from temp_split
                left join GB6864 on temp_split.col = GB6864.dmcod ;

                set  dmcpt_shuxilingyu=''  ;
                select   A0194 into dmcod_shuxilingyu from A01 where a00='" + SqlText.Quote(personid) + @"' ;
				call Common_split(dmcod_shuxilingyu,','); 
                select GROUP_CONCAT(DmCpt SEPARATOR '，') into dmcpt_shuxilingyu  from ZB132 
                where Dmcod in (select * from temp_split )  order by ZB132.InpFrq  ;

                set  dmcpt_A0193=''  ;
                select   A0193 into dmcod_A0193 from A01 where a00='" + SqlText.Quote(personid) + @"' ;
				call Common_split(dmcod_A0193,','); 
                select GROUP_CONCAT(DmCpt SEPARATOR '，') into dmcpt_A0193  from ZB131 
                where Dmcod in (select * from temp_split )  order by ZB131.InpFrq  ;

                            SELECT
	                        a01.a00,
	                        GB22611_A0104.DmCpt AS xingbie,
	                        GB22611_A0104.DmCod AS xingbie_hidden,
	                        GB3304_A0117.DmCpt AS mingzu,
	                        GB3304_A0117.DmCod AS mingzu_hidden,
	                        A0127,
	                        GB22613_A0127.dmcpt AS A0127_Dmcpt,
	                        A0128
                            ,dmcpt_shuxilingyu as dmcpt_shuxilingyu
                            ,dmcod_shuxilingyu as dmcod_shuxilingyu
                            ,dmcpt_A0193 as dmcpt_A0193 ##历任主要职务标识
                            ,dmcod_A0193 as dmcod_A0193    ##历任主要职务标识
                            ,a01.A0193C ##历任主要职务标识说明（任职年限，援、派、挂）
                            ,dmcpt_qrz_xuewei as dmcpt_qrz_xuewei
                            ,dmcod_qrz_xuewei as dmcod_qrz_xuewei
                            ,dmcpt_zz_xuewei as dmcpt_zz_xuewei
                            ,dmcod_zz_xuewei as dmcod_zz_xuewei
                            FROM a01
	                        LEFT OUTER JOIN GB3304 AS GB3304_A0117 ON GB3304_A0117.Dmcod = A01.A0117
	                        LEFT OUTER JOIN GB22611 AS GB22611_A0104 ON GB22611_A0104.Dmcod = A01.A0104
	                        LEFT OUTER JOIN GB22613 AS GB22613_A0127 ON GB22613_A0127.Dmcod = A01.A0127
                            where A01.A00='" + SqlText.Quote(personid) + @"' ;
                            END  ;  
                            CALL " + procName + @"(); DROP PROCEDURE IF EXISTS " + procName + @"; ";

            // "codeTable" receives whatever table ExecuteQuery returns for the whole batch.
            DataTable codeTable = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("codeTable", codeTable);
        }

        /// <summary>
        /// 读取公共人脉库数据
        /// </summary>
        /// <param name="personid"></param>
        /// <param name="form"></param>
        public void GetNQGBInfo(string personid, ActionForm form)
        {
            // This takes the newest BJJA26 row, ordered by BJJA2602 and then id descending. isnull
            // turns a null BJJA2601 into ''.
            string sql = @"SELECT top 1 isnull(BJJA2601,'') as zhengzhibiaoxian FROM BJJA26 WHERE a00='{0}' order by BJJA2602 desc,id desc";
            sql = string.Format(sql, SqlText.Quote(personid));
            // Appending "" turns a null scalar, as when no row matches, into the empty string. The
            // following scalar-function lookups rely on the same step.
            string zhengzhibiaoxian = DataSource.ExecuteScalar(sql) + "";
            form.Ctx.Put("zzbxinfo", zhengzhibiaoxian);

            sql = @"SELECT dbo.GetBJJA27Info('{0}') as gongzuoyeji";
            sql = string.Format(sql, SqlText.Quote(personid));
            string gongzuoyeji = DataSource.ExecuteScalar(sql) + "";
            form.Ctx.Put("gzyjinfo", gongzuoyeji);

            sql = @"SELECT dbo.GetBJJA22Info('{0}') as pingshikaohe";
            sql = string.Format(sql, SqlText.Quote(personid));
            string pingshikaohe = DataSource.ExecuteScalar(sql) + "";
            form.Ctx.Put("pskhinfo", pingshikaohe);

            sql = @"SELECT dbo.GetBJJA29Info('{0}') as zhuanxiangkaohe";
            sql = string.Format(sql, SqlText.Quote(personid));
            string zhuanxiangkaohe = DataSource.ExecuteScalar(sql) + "";
            form.Ctx.Put("zxkhinfo", zhuanxiangkaohe);

            sql = @"SELECT dbo.GetBJJA30Info('{0}') as shijianduanlian";
            sql = string.Format(sql, SqlText.Quote(personid));
            string sjdl = DataSource.ExecuteScalar(sql) + "";
            form.Ctx.Put("sjdlinfo", sjdl);

            sql = @"SELECT dbo.GetBJJA24Info('{0}') as tanxiantanhua";
            sql = string.Format(sql, SqlText.Quote(personid));
            string txth = DataSource.ExecuteScalar(sql) + "";
            form.Ctx.Put("txthinfo", txth);

            //附件信息
            GetAttachmentInfo(personid,form);

            // The batch reads the first bjja25 row with bjja2599=1 and splits its BJJA2516 codes.
            // FOR XML path('') then joins the matching BJ258 captions in InpFrq order, each
            // followed by '、'. The final SELECT of variables always yields one row, holding nulls
            // when nothing matched.
            sql = @"DECLARE @BJJA2516 NVARCHAR(200),@BJJA2516dmcpt NVARCHAR(400),@BJJA2516C nvarchar(30)
            SELECT TOP 1 @BJJA2516=BJJA2516,@BJJA2516C=isnull(BJJA2516C,'') FROM bjja25 WHERE a00='{0}' and bjja2599=1 ;
            select @BJJA2516dmcpt=(select DmCpt+'、' from BJ258 where DmCod IN (select sp from dbo.common_split(@BJJA2516,','))
            ORDER by InpFrq FOR XML path('')); 
            select  @BJJA2516 as dmcod,@BJJA2516dmcpt as dmcpt,@BJJA2516C as buchong;";
            sql = string.Format(sql, SqlText.Quote(personid));
            DataTable dtShuxilingyu = DataSource.ExecuteQuery(sql);
            string dmcodShuxilingyu = "";
            string dmcptShuxilingyu = "";
            string bcShuxilingyu = ""; //show buchong text
            if (dtShuxilingyu.Rows.Count > 0)
            {
                // Appending "" turns DBNull into the empty string, so a person without a matching
                // row gets empty strings.
                dmcodShuxilingyu = dtShuxilingyu.Rows[0]["dmcod"] + "";
                dmcptShuxilingyu = dtShuxilingyu.Rows[0]["dmcpt"] + "";
                // The trailing separator is removed, so "A、B、" becomes "A、B".
                dmcptShuxilingyu = dmcptShuxilingyu.TrimEnd('、');
                bcShuxilingyu = dtShuxilingyu.Rows[0]["buchong"] + "";
            }
            form.Ctx.Put("shuxilingyudmcod", dmcodShuxilingyu);
            form.Ctx.Put("shuxilingyudmcpt", dmcptShuxilingyu);
            form.Ctx.Put("shuxilingyubuchong", bcShuxilingyu);

            // This uses the same pattern for BJJA2514 against BJ262, with no supplement column.
            // Here bjja2599 is compared with the string '1'.
            sql = @"DECLARE @BJJA2514 NVARCHAR(100),@dmcpt NVARCHAR(200)
            SELECT TOP 1 @BJJA2514=BJJA2514 FROM bjja25 WHERE a00='{0}' and bjja2599='1';
            select @dmcpt=(select DmCpt+'、' from BJ262 where DmCod IN (select sp from dbo.common_split(@BJJA2514,','))
            ORDER by InpFrq FOR XML path('')); 
            select  @BJJA2514 as dmcod,@dmcpt as dmcpt;";
            sql = string.Format(sql, SqlText.Quote(personid));
            DataTable dtNengliTedian = DataSource.ExecuteQuery(sql);
            string dmcodNenglitedian = "";
            string dmcptNenglitedian = "";
            if (dtNengliTedian.Rows.Count > 0)
            {
                dmcodNenglitedian = dtNengliTedian.Rows[0]["dmcod"] + "";
                dmcptNenglitedian = dtNengliTedian.Rows[0]["dmcpt"] + "";
                dmcptNenglitedian = dmcptNenglitedian.TrimEnd('、');
            }
            form.Ctx.Put("nenglitediandmcod", dmcodNenglitedian);
            form.Ctx.Put("nenglitediandmcpt", dmcptNenglitedian);
        }

        /// <summary>
        /// The query counts, for each folder of the person, the distinct files whose
        /// attachmentTimeStatus is 1 or null. Because the joins are inner joins, a folder without
        /// such a file produces no row. Only types '1' to '10' are considered.
        /// </summary>
        public void GetAttachmentInfo(string personid, ActionForm form) {
            //获取附件信息
            string floderSql = @"SELECT a.RecordID AS floderid,a.attachmentType, COUNT(DISTINCT c.RecordID) FROM dbo.DeptAndPersonFile a
                    INNER JOIN dbo.DeptAndPersonFile_Relation b ON a.RecordID=b.ParentFRecID
                    INNER JOIN DeptAndPersonFile c ON c.RecordID=b.FRecID
                    WHERE a.fid='{0}'
                    AND a.IsFolder=1 AND a.attachmentType IN('1','2','3','4','5','6','7','8','9','10') and isnull(c.attachmentTimeStatus,1)=1
                    GROUP BY a.RecordID,a.attachmentType
                    order BY a.attachmentType ";
            floderSql = string.Format(floderSql, SqlText.Quote(personid));
            DataTable dtFloderInfo = DataSource.ExecuteQuery(floderSql);
            string attachmentType = "";
            for (int i = 0; i < dtFloderInfo.Rows.Count; i++)
            {
                string attachmentTypeNew = dtFloderInfo.Rows[i]["attachmentType"] + "";
                // The types are joined with commas in attachmentType order. Rows of types 2 and 5
                // give "2,5", and an empty result gives "".
                attachmentType = attachmentType == "" ? attachmentTypeNew : attachmentType + "," + attachmentTypeNew;
            }
            form.Ctx.Put("attachmentinfo", attachmentType);
        }

        /// <summary>
        /// 任职情况
        /// </summary>
        /// <param name="personid"></param>
        /// <param name="form"></param>
        public void GetZhiShuInfo(string personid, ActionForm form)
        {
            // The query returns the current positions (A02_ZaiRenZhiWu = 1) ordered by A0223.
            // iszgdw is 1 when the position's unit equals the person's bjxa0118 and exists in
            // ZB02.
            string sql = @"SELECT ZB02.DmAbr2 AS dw ,ZB02.DmCpt AS dw1 ,ZB02.DmAbr1 AS dw2,
                             A02_A0215_BJXA0202 AS zw ,
                             A02_Function.a0201b AS a0201b,
                             dbo.getFeiBanZi(A02_Function.A00, A02_Function.a0201b) AS feibanzi ,
                             dbo.getBuZhanZhiShuYY(A02_Function.A00, A02_Function.a0201b, 'dmcod') AS sfzzs_hidden ,
                             dbo.getBuZhanZhiShuYY(A02_Function.A00, A02_Function.a0201b, 'dmcpt') AS sfzzs ,
                             a02.BJXA0274 as fengong,
                             (case when A02_Function.a0201b=a01.bjxa0118 and zb02.dmcod is not null then 1 else 0 end) iszgdw
                             FROM dbo.A02_Function 
                             left join a01 on a01.a00=A02_Function.a00 
                             LEFT JOIN ZB02 ON A02_Function.A0201B = zb02.DmCod 
                             LEFT JOIN  A02 ON a02.A00 = dbo.A02_Function.A00 AND a02.RECORDID = dbo.A02_Function.RecordID 
                             WHERE A02_ZaiRenZhiWu = 1 
                             AND A02_Function.A00 = '" + SqlText.Quote(personid) + "' order by A02.A0223";

            DataTable dt = DataSource.ExecuteQuery(sql);

            // This checks whether a02_function has any row for the person, current or not. If it
            // has none, SYNA02_Function is executed and the first query is run again on the
            // synchronized data.
            string sql1 = "select recordid from a02_function where a00= '" + SqlText.Quote(personid) + "'";
            DataTable dt1 = DataSource.ExecuteQuery(sql1);
            if (dt1.Rows.Count == 0)
            {
                string syechao = "exec dbo.SYNA02_Function @A00 = '{0}'";
                syechao = string.Format(syechao, SqlText.Quote(personid));
                DataSource.ExecuteNonQuery(syechao);
                dt = DataSource.ExecuteQuery(sql);
            }

            // DataTable.Select filters the rows in memory. The flag is "1" if at least one
            // position has iszgdw=1.
            string zgdwInRzdw = dt.Select("iszgdw=1").Length > 0 ? "1" : "0";
            form.Ctx.Put("zgdwInRzdw", zgdwInRzdw);
            form.Ctx.Put("buzhanzhishu", dt);
        }


        /// <summary>
        /// 读取人员职务信息
        /// </summary>
        /// <param name="personid"></param>
        /// <param name="form"></param>
        public void GetZhiWuInfo(string personid, ActionForm form)
        {
            // The query returns at most one row: the text of all current positions, the managing
            // unit from bjxa0118 and the status from BJXA0109, each as caption and code.
            string sql = @"select top 1 a02_a0215_all_mingce,
            zb02.dmcpt as zhuguandanwei,zb02.dmcod as zhuguandanwei_hidden ,
            BJ015.DmCpt AS zairenzhuangtai ,BJ015.DmCod AS zairenzhuangtai_hidden
            from A01
            Left join a01_function on A01.a00=a01_function.a00 
            left outer join zb02 on zb02.dmcod = a01.bjxa0118 
            LEFT OUTER JOIN BJ015 ON BJ015.Dmcod = A01.BJXA0109
            where a01.A00 = '{0}'";
            sql = string.Format(sql, SqlText.Quote(personid));
            DataTable dtPersonBase = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("dtPersonBase", dtPersonBase);
            // GetCodeTable runs here as well, so any caller of GetZhiWuInfo also gets "codeTable".
            GetCodeTable(personid, form);
        }
        /// <summary>
        /// 读取人员简历
        /// </summary>
        /// <param name="personid"></param>
        /// <param name="form"></param>
        public void GetJianLi(string personid, ActionForm form)
        {
            // The start and end dates come back as year and month separated by a dot. The constant
            // columns give every row the same shape, with isJianLi set to '1'.
            string sql = @"SELECT DATE_FORMAT(BJJA1601,'%Y.%m') as BJJA1601,DATE_FORMAT(BJJA1602,'%Y.%m') as BJJA1602,
                                BJJA1603, id,BJJA1609,
                                BJJA1603 as Info,
                                '' AS OtherInfo,'1' AS 	isJianLi, RecordID,'' AS logid
                                FROM BJJA16
                                where a00='{0}' {1}
                                ORDER BY id;";


            // {1} is filled with an empty string or with " and 1=2 ". The second choice keeps the
            // columns but returns no rows, so "RenYuanJianLi" is always a table.
            if (ShowJianLi == "1")
                sql = string.Format(sql, SqlText.Quote(personid), "");
            else
                sql = string.Format(sql, SqlText.Quote(personid), " and 1=2 ");
            DataTable dtJianli = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("RenYuanJianLi", dtJianli);
        }

        /// <summary>
        /// 获取日志IP地址
        /// </summary>
        /// <returns></returns>
        private string GetIpaddress()
        {
            // This reads the CDscp value of the s_constant row whose Cname matches the fixed key.
            // A null scalar becomes "".
            string ipaddress = "select CDscp from s_constant where Cname='SWGBDAJK'";
            object obj = DataSource.ExecuteScalar(ipaddress);
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        /// <returns></returns>
        private string GetUserName()
        {
            // A missing USER_ID in the session throws NullReferenceException.
            string uid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            //jkid=1000 表示组工共建
            string sqlUserName = "select top 1 username from bap_user_jkuser_r inner join s_jkuser on bap_user_jkuser_r.jkuserid=s_jkuser.jkuserid where jkid='1000' and bap_user_jkuser_r.userid='{0}'";
            sqlUserName = string.Format(sqlUserName, SqlText.Quote(uid));
            object obj = DataSource.ExecuteScalar(sqlUserName);
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return "";
            }
        }

        private string GetCepinggaishu(string personID)
        {
            string rtnText = "";
            // Any exception inside the try yields the empty string, as does a null or empty table.
            try
            {
                string sql = @" SELECT TOP 1 Examine_A01.* FROM dbo.Examine_A01 WHERE Examine_A01.A00 = '" + SqlText.Quote(personID) + "' ORDER BY Niandu DESC ";
                System.Data.DataTable dt = DataSource.ExecuteQuery(sql);
                string niandu = "";
                string pingjunfen = "";
                string paiming = "";
                if (dt != null && dt.Rows.Count > 0)
                {
                    niandu = dt.Rows[0]["niandu"].ToString();
                    // Trailing zeros and then the dot are stripped, so "85.50" becomes "85.5" and
                    // "90.00" becomes "90".
                    pingjunfen = dt.Rows[0]["pingjunfen"].ToString().TrimEnd('0').TrimEnd('.');
                    paiming = dt.Rows[0]["paiming"].ToString();
                    // The sentence combines the year, the average score and the rank from the row
                    // with the highest Niandu.
                    rtnText = niandu + "年总体评价得分" + pingjunfen + "，在单位排名" + paiming + "。";
                }
            }
            catch (Exception) { }
            return rtnText;
        }

        /// <summary>
        /// 是否显示人员简历
        /// </summary>
        public string ShowJianLi
        {
            set
            {
                _showJianLi = value;
            }
            get
            {
                return _showJianLi;
            }
        }

        /// <summary>
        /// 判断登录用户是否对传递过来的person有编辑权限
        /// </summary>
        /// <param name="personID"></param>
        /// <returns></returns>
        private int GetpersonRight(string personID)
        {
            // An empty personID returns 0 without running any query.
            int result = 0;
            if (personID != "")
            {
                string sql = UserRight.GetPersonEditRight();
                DataTable dt = DataSource.ExecuteQuery(sql);
                // The editable-person list is filtered in memory. Single quotes are doubled
                // because the DataTable filter expression uses quoted string literals.
                DataRow[] dr = dt.Select("A00='" + personID.Replace("'", "''") + "'");
                if (dr.Length != 0)
                    result = 1;
                //判断是不是新建的临时人员
                if (result == 0)
                {
                    string userID = UserRight.GetUserId().ToLower();
                    string tempSql = "select top 1 a00 from a01 where a0101='新建人员" + SqlText.Quote(userID) + "'";
                    string tempA00 = DataSource.ExecuteScalar(tempSql) + "";
                    result = tempA00.ToUpper() == personID.ToUpper() ? 1 : 0;
                }
            }
            return result;
        }

        /// <summary>
        /// 递归得到子集
        /// </summary>
        /// <param name="Resume"></param>
        /// <returns></returns>
        public System.Collections.IList GetChildResume(String Resume)
        {
            // The lines are split on CRLF by turning it into '$' and splitting on that. Each piece
            // keeps its index i, which later restores the original order.
            String newResume = Resume.ToString().Replace("\r\n", "$");
            String[] strResumeArrayTemp = newResume.ToString().Split('$');
            newResume = newResume.ToString().Replace("．", ".");

            System.Collections.IList resumeList = new System.Collections.ArrayList();
            String sqlStr = "";
            for (int i = 0; i < strResumeArrayTemp.Length; i++)
            {
                string temp = strResumeArrayTemp[i].ToString();
                // Only lines longer than 15 characters are used. The first 15 characters form the
                // date part, the character at index 15 is skipped, and the rest is the trimmed
                // text. For example, a 20-character line gives a date from characters 0 to 14 and
                // text from characters 16 to 19.
                if (temp != "" && temp.Length > 15)
                {
                    string pre = temp.Substring(0, 15);
                    string aft = temp.Substring(16, temp.Length - 16);
                    // Each line becomes a constant SELECT followed by "Union". The distinct porder
                    // values keep UNION from merging rows with equal date and text.
                    sqlStr += "SELECT '" + SqlText.Quote(pre) + "' as date,'" + SqlText.Quote(aft.Trim()) + "' as Resume," + i + " as [porder]  Union ";
                }
            }
            if (sqlStr.Length >= 6)
            {
                // Cutting the last 6 characters removes the trailing "Union " and leaves only
                // spaces. The ORDER BY then applies to the whole union.
                sqlStr = sqlStr.Substring(0, sqlStr.Length - 6) + " order by [porder]";
                DataTable dt = DataSource.ExecuteQuery(sqlStr);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string datetemp = dt.Rows[i][0] + "";
                    datetemp = datetemp.Trim();
                    string res = dt.Rows[i][1] + "";
                    // A row with a blank date whose text contains a full-width or ASCII opening
                    // parenthesis is added to the previous row's Resume after "*\r\n". The
                    // previous DataRow object is already in resumeList, so the edited text shows
                    // there. The i > 0 check keeps the first row from looking backwards.
                    if (i > 0 && datetemp == "" && (res.IndexOf("（") >= 0 || res.IndexOf("(") >= 0))
                    {
                        DataRow dr = dt.Rows[i - 1];
                        dr[1] = dr[1] + "*\r\n" + res;
                    }
                    else
                    {
                        resumeList.Add(dt.Rows[i]);
                    }
                }
            }
            return resumeList;
        }
    }

    /// <summary>
    /// The summary action shares the XML query file and the resume parsing with
    /// XinXiGaiLanViewGbrmb but keeps no instance state.
    /// </summary>
    public class XinXiGaiLanViewZhbk : SolraDex.ezWeb.Controller.Action
    {

        #region 构造
        public XinXiGaiLanViewZhbk()
        { }
        #endregion

        /// <summary>
        /// Action执行
        /// </summary>
        /// <param name="request">request</param>
        /// <param name="response">response</param>
        /// <param name="form">form</param>
        /// <param name="mapping">mapping</param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The forward is always "success" unless the raw request lacks personid.
            string forward = "success";
            string personid = WebCommon.GetContextValue(form, request, "personid");
            string templateId = WebCommon.GetContextValue(form, request, "TemplateID");  //记录用户使用的模板ID，页面初始化时使用该模板
            // When personid is empty, all person queries are skipped. The template id is still
            // recorded and the history query still runs with an empty id.
            if (personid != "")
            {
                string sql = @" SELECT a01.a0101 as [姓名],A01.BJXA0106 as [照片],GetPersonBaseInf as [基本信息],isnull(A02_A0215_All_MingCe,'') as [现任职务] FROM a01 INNER JOIN A01_Function af ON a01.a00=af.a00 where A01.A00='{0}'";
                DataTable dt = DataSource.ExecuteQuery(string.Format(sql, SqlText.Quote(personid)));
                form.Ctx.Put("dtresult", dt);

                dt = DataSource.ExecuteQuery(string.Format("select dbo.a17_jianli('{0}')", SqlText.Quote(personid)));
                // This assumes the scalar query always returns one row. A null value becomes "".
                string Resume = dt.Rows[0][0].ToString();
                // Only a resume with more than one line is parsed. Otherwise "resumeList" is not
                // set.
                if (Resume.ToString().IndexOf("\r\n") >= 0)
                {
                    System.Collections.IList resumeList = GetChildResume(Resume);
                    form.Ctx.Put("resumeList", resumeList);
                }
                //读取Xml配置文件中的所有SQL语句.
                string XmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"modules\gbxxgl\view\xinxiweihu\gbrmspb.doc.data.xml";

                // This check reads the request directly, while personid may have come from the
                // form. If the request has no personid, "error" is returned after the summary and
                // resume queries have already run.
                if ((request["personid"] ?? "") == "")
                {
                    form.Ctx.Put("error", "人员不能为空!");
                    return mapping.FindForward("error");
                }

                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.Load(XmlPath);
                System.Xml.XmlNode root = xmldoc.SelectSingleNode("/datasource");
                System.Xml.XmlNode Name;
                System.Xml.XmlNode Sql;

                string keyName = "";
                string keySql = "";
                //取得Xml文件中的所有 StringSql 的Name及SQL.
                foreach (System.Xml.XmlNode ChildNode in root.ChildNodes)
                {
                    if (ChildNode.NodeType == System.Xml.XmlNodeType.Comment)
                    {
                        continue;
                    }
                    if (ChildNode.Name == "StringSql")
                    {
                        #region 存放报表所需数据
                        Name = ChildNode.SelectSingleNode("name");
                        Sql = ChildNode.SelectSingleNode("sql");

                        keyName = Name.InnerText;
                        keySql = Sql.InnerText;

                        // The loop is the same as in GetGBRMBInfo but has no main8 check. Each
                        // result goes straight into the context under its XML name.
                        form.Ctx.Put(keyName, DataSource.ExecuteQuery(string.Format(keySql, SqlText.Quote(personid))));
                        #endregion
                    }
                }
                // The query takes the first current position (a0299=1) whose unit exists in zb02.
                sql = @"SELECT TOP 1 A0201B,dmcpt FROM a02 LEFT JOIN zb02 ON a02.A0201B=zb02.dmcod WHERE a00='{0}' AND a0299=1 and zb02.dmcod is not null";
                sql = string.Format(sql, SqlText.Quote(personid));
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    string unitID = dt.Rows[0][0] + "";
                    string unitName = dt.Rows[0][1] + "";
                    // The query lists everyone holding a current position in that unit with a0255
                    // other than '0', ordered by A0215B and then a0221. Its first column joins the
                    // zb08 caption with A0217.
                    sql = @"SELECT DISTINCT isnull(zb08.dmcpt,'')+isnull(A0217,''),a0101,a02.a00,a02.A0215B,a0221 FROM A02 
                            inner join a01 on a01.a00 = a02.a00 
                            LEFT JOIN zb08 ON zb08.dmcod=a02.A0215B
                            LEFT JOIN zb09 ON zb09.dmcod=a02.A0221
                            WHERE A0201B='{0}' AND a0299=1 AND a0255<>'0'
                            ORDER BY a02.A0215B,a0221";
                    sql = string.Format(sql, SqlText.Quote(unitID));
                    dt = DataSource.ExecuteQuery(sql);

                    form.Ctx.Put("UnitName", unitName);
                    form.Ctx.Put("UnitInfo", dt);
                }
            }
            //记录用户使用的模板ID，页面初始化时使用该模板
            if ((templateId ?? "") != "") {
                XinXiGaiLanAction.InsertOrUpdateBAP_Userconfig(templateId);
            }
            #region 读取履历任职消息
            // The history records linked to the person are listed newest first by CreateDate.
            string fwsql = @"select BJQE_LiShiFw.FID,BJQE_LiShiFw.Fname from BJQE_LiShiFw inner join BJQE_LiShiFw_A01_R on BJQE_LiShiFw.fid = BJQE_LiShiFw_A01_R.fid 
                             where BJQE_LiShiFw_A01_R.A00 = '{0}'
                             order by BJQE_LiShiFw.CreateDate desc";
            string sql2 = string.Format(fwsql, SqlText.Quote(personid));
            DataTable dt2 = DataSource.ExecuteQuery(sql2);
            form.Ctx.Put("fwdt", dt2);
            #endregion
            return mapping.FindForward(forward);
        }

        /// <summary>
        /// 递归得到子集
        /// </summary>
        /// <param name="Resume"></param>
        /// <returns></returns>
        public System.Collections.IList GetChildResume(String Resume)
        {
            String newResume = Resume.ToString().Replace("\r\n", "$");
            String[] strResumeArrayTemp = newResume.ToString().Split('$');
            newResume = newResume.ToString().Replace("．", ".");

            System.Collections.IList resumeList = new System.Collections.ArrayList();
            String sqlStr = "";
            for (int i = 0; i < strResumeArrayTemp.Length; i++)
            {
                string temp = strResumeArrayTemp[i].ToString();
                // Length 16 or more is the same test as longer than 15. Unlike the Gbrmb version,
                // the text part is not trimmed and no rows are merged.
                if (temp != "" && temp.Length >= 16)
                {
                    string pre = temp.Substring(0, 15);
                    string aft = temp.Substring(16, temp.Length - 16);
                    sqlStr += "SELECT '" + SqlText.Quote(pre) + "' as date,'" + SqlText.Quote(aft) + "' as Resume," + i + " as [porder]  Union ";
                }
            }
            if (sqlStr.Length >= 6)
            {
                sqlStr = sqlStr.Substring(0, sqlStr.Length - 6) + " order by [porder]";
                DataTable dt = DataSource.ExecuteQuery(sqlStr);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                         // Every parsed row is added in porder order.
                         resumeList.Add(dt.Rows[i]);
                }
            }
            return resumeList;
        }

    }
}
