/*
 * Creates a new experience mark of work or study type for the current user, and builds the SQL
 * text that the other mark actions run. Execute validates the person and the name, checks the name
 * against the marks the user may act on, then queues the JLMark row and its group link together
 * and logs the addition. The remaining methods only return SQL strings, passing every inserted
 * value through SqlText. The methods without a user parameter depend on the userID field, which is
 * filled from the session when the instance is created, so an instance needs a live session.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 加标记
    /// </summary>
    public class JLMarkAction : SolraDex.ezWeb.Controller.Action
    {

        /// <summary>
        /// This is read once, at construction, so creating an instance without USER_ID in the
        /// session fails here. Every method that takes no user argument uses this value.
        /// </summary>
        private string userID = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
        
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string biaoji = WebCommon.GetContextValue(form, request, "biaoji");
            string personid = WebCommon.GetContextValue(form, request, "personid");
            string markType = WebCommon.GetContextValue(form, request, "marktype");
            string showtype = WebCommon.GetContextValue(form, request, "showtype");
            // Concatenating with an empty string turns a missing NODE_ID into "" instead of
            // throwing, unlike the USER_ID read above.
            String NodeId = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string success = "success";
            // The checks run in this order, and the first failure ends the request. Each one
            // reports through the success context entry rather than an error entry.
            if (personid.Length == 0)
            {
                form.Ctx.Put("success", "请选择人员");
                return mapping.FindForward(success);
            }
            if (biaoji.Length == 0)
            {
                form.Ctx.Put("success", "请输入经历名");
                return mapping.FindForward(success);
            }
            // Length counts UTF-16 characters, so a 20-character name passes and a 21-character
            // name is rejected.
            if (biaoji.Length > 20)
            {
                form.Ctx.Put("success", "经历名最大长度为20");
                return mapping.FindForward(success);
            }
            System.Collections.ArrayList lst = new System.Collections.ArrayList();
            // The duplicate check matches the exact display name (dmcpt) only among the marks
            // GetJLMarkRight lists for this user and type. The same name may therefore still exist
            // among marks the user cannot reach.
            string sql = "select * from jlmark where dmcpt = '" + SqlText(biaoji) + "' and dmcod in ({0})";
            // The subquery is pasted into the in (...) list. Its own placeholders are already
            // filled by GetJLMarkRight, so only {0} remains here.
            sql = string.Format(sql, GetJLMarkRight(markType)); 
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                form.Ctx.Put("success", "经历已经存在");
            }
            else
            {
                string luid = "";
                // The new Guid string is the mark's Dmcod. It is shared by the JLMark row, the
                // group link and the hidvalue returned to the page.
                string dmcod = Guid.NewGuid().ToString();  
                // Only "2" selects the study insert; an empty marktype or any other value creates
                // a work mark.
                if (markType == "2")
                {
                    //学习
                    lst.Add(addXXJLMark(dmcod, NodeId, biaoji));
                    luid = "学习经历," + biaoji;
                }
                else
                {
                    lst.Add(addJLMark(dmcod, NodeId, biaoji));
                    luid = "工作经历," + biaoji;
                }
                lst.Add(insertGropuMarkR(dmcod, NodeId, userID, showtype));
                // The mark row is queued ahead of its group link, and both statements are handed
                // over together in one call.
                DataSource.ExecuteNonQueryLst(lst);
                //各级计算机用户操作日志
                CommonLog commonLog = new CommonLog();
                DataEntity log = null;
                // luid holds the type label and the entered name, and personid is passed as the
                // last argument.
                log = new DataEntity(luid, "", "A01", DataOpType.Add, personid);
                log.OP_TYPE = "data";
                log.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                log.USERIP = GetIP();
                commonLog.DataModify(log);
                // hidvalue carries the new Dmcod back to the page alongside the success message.
                form.Ctx.Put("hidvalue", dmcod);
                form.Ctx.Put("success", "添加成功!");
            }
            return mapping.FindForward(success);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        internal static string SqlText(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal; for
            // example, O'Brien becomes O''Brien. A null input returns null, which string
            // concatenation then treats as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 得到用户的IP地址
        /// </summary>
        public string GetIP()
        {
            string sIPAddress = string.Empty;
            //穿越代理，如果存在这个HTTP头部，且不为空，默认取这个，这是得到本机IP的一个办法
            sIPAddress = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            //可能通过了多层代理，得到真正的IP
            if (sIPAddress == null || sIPAddress == string.Empty)
            {
                sIPAddress = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            //没有使用代理，直接用ASP.NET 内置对象得到IP
            if (sIPAddress == null || sIPAddress == string.Empty)
            {
                sIPAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
            }
            //没有IP，显示为本机IP
            if (sIPAddress == null || sIPAddress == string.Empty)
            {
                return "0.0.0.0";
            }
            return sIPAddress;
        }

        /// <summary>
        /// Returns 1 when personID appears in the A00 column of the rows produced by the query from
        /// UserRight.GetPersonEditRight. It returns 0 for an empty id or no match. The filter runs
        /// in memory on the DataTable.
        /// </summary>
        private int GetpersonRight(string personID)
        {
            int success = 0;
            if (personID != "")
            {
                string sql = UserRight.GetPersonEditRight();
                DataTable dt = DataSource.ExecuteQuery(sql);
                DataRow[] drs = dt.Select("A00='" + SqlText(personID) + "'");
                if (drs.Length != 0) success = 1;
            }
            return success;
        }
        /// <summary>
        /// 查询个人信息标记
        /// </summary>
        public string getPersonJLMark(string personid)
        {
            //权限组成 系统组+权限组+公共组+个人的节点授权
            string sql =
                      @"SELECT Dmcod ,DmCpt,dmcpt1,rid,InpFrq,relcount,beizhu FROM  (SELECT  a.Dmcod ,
                                    a.DmCpt ,
                                    REPLACE(a.dmcod, '-', '') AS dmcpt1,
                                    b.rid,a.InpFrq,
                                    CASE WHEN c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                    THEN '0' 
                                    ELSE '-1' 
                                    END AS relcount,  
                                    isnull(beizhu,'') as beizhu
                            FROM    dbo.JlMark a
                                    LEFT JOIN dbo.A01_JLMark_R b ON a.Dmcod = b.Dmcod  AND b.A00 = '" + SqlText(personid) + @"'             LEFT JOIN dbo.Bap_Group_JLMark_R c ON a.Dmcod = c.Dmcod  
                            WHERE   Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND a.IsCanUse = 1
                                    AND MarkType = 1
                                    AND ( c.GroupID = '00000000-0000-0000-0000-000000000000' 
                                        OR c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                        ) 
                            UNION
                            SELECT  d.Dmcod ,
                                    d.DmCpt ,
                                    REPLACE(d.dmcod, '-', '') AS dmcpt1,
                                    e.rid,d.InpFrq,(SELECT COUNT(RID) FROM dbo.A01_JLMark_R WHERE A00=e.A00) AS relcount,'' as beizhu
                            FROM    dbo.JlMark d
                                    LEFT JOIN dbo.A01_JLMark_R e ON d.Dmcod = e.Dmcod  AND e.A00 = '" + SqlText(personid) + @"'            LEFT JOIN dbo.Bap_Group_JLMark_R f ON d.Dmcod = f.Dmcod
                                    LEFT JOIN dbo.BAP_USER g ON f.GroupID = g.GroupID
                            WHERE   d.Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND d.IsCanUse = 1
                                    AND d.MarkType = 1
                                    AND g.User_ID='" + SqlText(userID) + "') a ORDER BY a.InpFrq";
            // The query unions two sets of top-level, usable work marks (MarkType 1, with Parentid
            // equal to the constant addJLMark writes). The first set holds marks linked to either
            // constant group, with relcount '0' for the 1111… group and '-1' otherwise. The second
            // set holds marks linked to any group of the session user, where relcount counts all
            // of this person's A01_JLMark_R rows. rid is the person's link row, or null when the
            // person has not picked the mark. Results are ordered by InpFrq.
            return sql;
        }
        
        /// <summary>
        /// 查询个人信息标记
        /// </summary>
        public string getPersonJLMark(string flag,string userid)
        {
            //权限组成 系统组+权限组+公共组+个人的节点授权
            string sql =
                      @"SELECT DISTINCT Dmcod ,DmCpt,InpFrq FROM  (SELECT  a.Dmcod ,
                                    a.DmCpt ,
                                    REPLACE(a.dmcod, '-', '') AS dmcpt1,
                                    b.rid,a.InpFrq,
                                    CASE WHEN c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                    THEN '0' 
                                    ELSE '-1' 
                                    END AS relcount,  
                                    isnull(beizhu,'') as beizhu
                            FROM    dbo.JlMark a
                                    LEFT JOIN dbo.A01_JLMark_R b ON a.Dmcod = b.Dmcod  
                                    LEFT JOIN dbo.Bap_Group_JLMark_R c ON a.Dmcod = c.Dmcod  
                            WHERE   Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND a.IsCanUse = 1
                                    AND MarkType = 1
                                    AND ( c.GroupID = '00000000-0000-0000-0000-000000000000' 
                                        OR c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                        ) 
                            UNION
                            SELECT  d.Dmcod ,
                                    d.DmCpt ,
                                    REPLACE(d.dmcod, '-', '') AS dmcpt1,
                                    e.rid,d.InpFrq,(SELECT COUNT(RID) FROM dbo.A01_JLMark_R WHERE A00=e.A00) AS relcount,'' as beizhu
                            FROM    dbo.JlMark d
                                    LEFT JOIN dbo.A01_JLMark_R e ON d.Dmcod = e.Dmcod  
                                    LEFT JOIN dbo.Bap_Group_JLMark_R f ON d.Dmcod = f.Dmcod
                                    LEFT JOIN dbo.BAP_USER g ON f.GroupID = g.GroupID
                            WHERE   d.Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND d.IsCanUse = 1
                                    AND d.MarkType = 1
                                    AND g.User_ID='" + SqlText(userid) + "') a ORDER BY a.InpFrq";
            // Unlike the one-argument version, the join to A01_JLMark_R is not limited to one
            // person. Only Dmcod, DmCpt and InpFrq are returned, with DISTINCT, so each mark
            // visible to userid appears once however many persons picked it.
            return sql;
        }
        /// <summary>
        /// 查询个人信息标记
        /// </summary>
        public string getPersonXXJLMark(string personid)
        {
            //权限组成 系统组+权限组+公共组+个人的节点授权
            string sql =
                      @"SELECT Dmcod ,DmCpt,dmcpt1,rid,InpFrq,relcount,beizhu FROM  (SELECT  a.Dmcod ,
                                    a.DmCpt ,
                                    REPLACE(a.dmcod, '-', '') AS dmcpt1,
                                    b.rid,a.InpFrq,
                                    CASE WHEN c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                    THEN '0' 
                                    ELSE '-1' 
                                    END AS relcount,                                    
                                    isnull(beizhu,'') as beizhu
                            FROM    dbo.JlMark a
                                    LEFT JOIN dbo.A01_JLMark_R b ON a.Dmcod = b.Dmcod  AND b.A00 = '" + SqlText(personid) + @"'             LEFT JOIN dbo.Bap_Group_JLMark_R c ON a.Dmcod = c.Dmcod  
                            WHERE   Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND a.IsCanUse = 1
                                    AND MarkType = 2
                                    AND ( c.GroupID = '00000000-0000-0000-0000-000000000000' 
                                        OR c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                        ) 
                            UNION
                            SELECT  d.Dmcod ,
                                    d.DmCpt ,
                                    REPLACE(d.dmcod, '-', '') AS dmcpt1,
                                    e.rid,d.InpFrq,(SELECT COUNT(RID) FROM dbo.A01_JLMark_R WHERE A00=e.A00) AS relcount,'' as beizhu
                            FROM    dbo.JlMark d
                                    LEFT JOIN dbo.A01_JLMark_R e ON d.Dmcod = e.Dmcod  AND e.A00 = '" + SqlText(personid) + @"'            LEFT JOIN dbo.Bap_Group_JLMark_R f ON d.Dmcod = f.Dmcod
                                    LEFT JOIN dbo.BAP_USER g ON f.GroupID = g.GroupID
                            WHERE   d.Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND d.IsCanUse = 1
                                    AND d.MarkType = 2
                                    AND g.User_ID='" + SqlText(userID) + "') a ORDER BY a.InpFrq";
            // This has the same shape as the work query but is restricted to MarkType 2 study
            // marks. The per-user branch again filters on the userID field. dmcpt1 is Dmcod with
            // its hyphens stripped, so a 36-character Guid string becomes 32 characters.
            return sql;
        }
        /// <summary>
        /// 查询个人信息标记
        /// </summary>
        public string getPersonXXJLMark(string flag, string userid)
        {
            //权限组成 系统组+权限组+公共组+个人的节点授权
            string sql =
                      @"SELECT DISTINCT Dmcod ,DmCpt,InpFrq  FROM  (SELECT  a.Dmcod ,
                                    a.DmCpt ,
                                    REPLACE(a.dmcod, '-', '') AS dmcpt1,
                                    b.rid,a.InpFrq,
                                    CASE WHEN c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                    THEN '0' 
                                    ELSE '-1' 
                                    END AS relcount,                                    
                                    isnull(beizhu,'') as beizhu
                            FROM    dbo.JlMark a
                                    LEFT JOIN dbo.A01_JLMark_R b ON a.Dmcod = b.Dmcod 
                                    LEFT JOIN dbo.Bap_Group_JLMark_R c ON a.Dmcod = c.Dmcod  
                            WHERE   Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND a.IsCanUse = 1
                                    AND MarkType = 2
                                    AND ( c.GroupID = '00000000-0000-0000-0000-000000000000' 
                                        OR c.GroupID = '11111111-1111-1111-1111-111111111111' 
                                        ) 
                            UNION
                            SELECT  d.Dmcod ,
                                    d.DmCpt ,
                                    REPLACE(d.dmcod, '-', '') AS dmcpt1,
                                    e.rid,d.InpFrq,(SELECT COUNT(RID) FROM dbo.A01_JLMark_R WHERE A00=e.A00) AS relcount,'' as beizhu
                            FROM    dbo.JlMark d
                                    LEFT JOIN dbo.A01_JLMark_R e ON d.Dmcod = e.Dmcod  
                                    LEFT JOIN dbo.Bap_Group_JLMark_R f ON d.Dmcod = f.Dmcod
                                    LEFT JOIN dbo.BAP_USER g ON f.GroupID = g.GroupID
                            WHERE   d.Parentid = '00000000-0000-0000-0000-000000000000'
                                    AND d.IsCanUse = 1
                                    AND d.MarkType = 2
                                    AND g.User_ID='" + SqlText(userid) + "') a ORDER BY a.InpFrq";
            // This is the study counterpart of the two-argument work query: DISTINCT over Dmcod,
            // DmCpt and InpFrq for type-2 marks visible to userid, ordered by InpFrq.
            return sql;
        }
        #region 删除当选个人的经历
        public string delPersonJLMark(string personid, string dmcod)
        {
            // Removes only the one link between this person and this mark; the JLMark row and its
            // group links stay.
            string sql = @"DELETE  FROM a01_jlmark_r WHERE   A00 = '" + SqlText(personid) + "' and dmcod ='" + SqlText(dmcod) + "'";
            return sql;
        }
        #endregion 
        #region 新增当前个人的标记
        public string insertPersonJLMark(string personid, string markid, string userid)
        {
            // The if not EXISTS guard means a repeated call for the same mark and person adds no
            // second row. The insert selects from BAP_USER, so it writes one row per BAP_USER row
            // with that User_ID, taking that row's GroupID, and writes none when the user is
            // missing. StartTime and EndTime are stored as empty strings.
            string sql =
                          @"
                            if not EXISTS(select RID from A01_JLMark_R where dmcod='{0}'  and a00 = '{1}')
                            begin
                                INSERT INTO dbo.A01_JLMark_R   ( RID , Dmcod ,  A00 , StartTime ,  EndTime ,   GroupID , MarkTime ,  IsCanUse ,UserID )
                                select newid() , '{0}','{1}' ,'' ,'' ,GroupID,   GETDATE() ,  1 ,'{2}'  FROM dbo.BAP_USER WHERE User_ID='{2}'
                            end
                          ";
            // {0} is the mark id, {1} the person and {2} the user, and each one appears twice in
            // the template.
            sql = string.Format(sql, SqlText(markid), SqlText(personid), SqlText(userid));

            return sql;
        }
        #endregion
        #region 标记类型参数
        public string addJLMark(string newid, string nodeid, string markname)
        {
            // InpFrq is computed in SQL as one more than the current largest among type-1 marks: a
            // largest value of 7 gives 8, and an empty set gives ISNULL(…,0)+1 = 1. The name fills
            // DmGrp, DmCpt, DmAbr1, DmAbr2 and InpAbr, and DmHnd comes from dbo.GetPy applied to
            // the name.
            string sql = "INSERT INTO dbo.JLMark( Dmcod,NodeID,DmGrp,DmCpt,DmAbr1,DmAbr2,InpAbr,InpFrq,YesPrv,Attribute,IsCanUse,Parentid,GrpCod,CreateTime,DmLevCod,DmHnd,MarkType)"
                + @" VALUES ( '" + SqlText(newid) + "', '" + SqlText(nodeid) + "', '" + SqlText(markname) + "','" + SqlText(markname) + "','" + SqlText(markname) + "','" + SqlText(markname) + "','" + SqlText(markname) + "',(SELECT ISNULL(MAX(InpFrq),0)+1 FROM jlmark where marktype = '1'), 1, 0, 1,'00000000-0000-0000-0000-000000000000','A',GETDATE(),'',(SELECT dbo.GetPy('" + SqlText(markname) + "')),1 )";

            return sql;
        }

        public string addXXJLMark(string newid, string nodeid, string markname)
        {
            // This matches addJLMark except that InpFrq is counted among type-2 marks and MarkType
            // is written as 2, so work marks and study marks keep separate orderings.
            string sql = "INSERT INTO dbo.JLMark( Dmcod,NodeID,DmGrp,DmCpt,DmAbr1,DmAbr2,InpAbr,InpFrq,YesPrv,Attribute,IsCanUse,Parentid,GrpCod,CreateTime,DmLevCod,DmHnd,MarkType)"
                + @" VALUES ( '" + SqlText(newid) + "', '" + SqlText(nodeid) + "', '" + SqlText(markname) + "','" + SqlText(markname) + "','" + SqlText(markname) + "','" + SqlText(markname) + "','" + SqlText(markname) + "',(SELECT ISNULL(MAX(InpFrq),0)+1 FROM jlmark where marktype = '2'), 1, 0, 1,'00000000-0000-0000-0000-000000000000','A',GETDATE(),'',(SELECT dbo.GetPy('" + SqlText(markname) + "')),2 )";

            return sql;
        }
        /// <summary>
        /// 关联标记与用户组权限
        /// </summary>
        public string insertGropuMarkR(string markid, string nodeid, string userid, string showtype)
        {
            // Only the exact string "1" links the mark to the user's own group. Any other
            // showtype, including empty, links it to the constant 1111… group, which the listing
            // queries' first branch returns without any user filter.
            string sql = "";
            //1表示该权限分配给所有人员都可以有增删改查权限
            if (showtype.Equals("1"))
            {
                // Both branches select from BAP_USER by User_ID, so no link is written when the
                // user is not found, and one link is written per matching user row otherwise. A
                // mark without a link then drops out of the listing queries, because they require
                // a group.
                sql = @"INSERT  INTO dbo.Bap_Group_JLMark_R( RID ,GroupID ,NodeID ,Dmcod )
				            SELECT  NEWID() ,
                            GroupID,
                            '" + SqlText(nodeid) + "' , '" + SqlText(markid) + @"'  FROM dbo.BAP_USER WHERE User_ID='" + SqlText(userid) + "'";
            }
            //2表示该权限分配给权限组用户有增删改查权限，其他人只能看
            else
            {
                sql = @"INSERT  INTO dbo.Bap_Group_JLMark_R( RID ,GroupID ,NodeID ,Dmcod )
				            SELECT  NEWID() ,
                            '11111111-1111-1111-1111-111111111111',
                            '" + SqlText(nodeid) + "' , '" + SqlText(markid) + @"'  FROM dbo.BAP_USER WHERE User_ID='" + SqlText(userid) + "'";
            }
            return sql;
        }

        /// <summary>
        /// 获取可操作的标记
        /// </summary>
        public string GetJLMarkRight(string markType)
        {
            // Lists the Dmcod of every top-level, usable mark of the given type that is linked
            // either to one of the two constant groups or to a group of the session user. Execute
            // embeds this text as a subquery.
            string sql =
                          @"SELECT  distinct a.Dmcod 
                            FROM    dbo.JlMark a
                            LEFT JOIN dbo.Bap_Group_JLMark_R c ON a.Dmcod = c.Dmcod  
                            WHERE   Parentid = '00000000-0000-0000-0000-000000000000'
                            AND a.IsCanUse = 1
                            AND MarkType = '{1}'
                            AND (c.GroupID = '00000000-0000-0000-0000-000000000000' or c.GroupID = '11111111-1111-1111-1111-111111111111')
                            union
                            SELECT  distinct a.Dmcod 
                            FROM    dbo.JlMark a
                            LEFT JOIN dbo.Bap_Group_JLMark_R c ON a.Dmcod = c.Dmcod  
                            inner JOIN dbo.BAP_USER g ON c.GroupID = g.GroupID
                            WHERE   Parentid = '00000000-0000-0000-0000-000000000000'
                            AND a.IsCanUse = 1
                            AND MarkType = '{1}'
                            and g.User_ID='{0}'";
            // {0} takes the userID field and {1} takes the mark type, so the arguments are filled
            // in reverse of the order in which the placeholders appear in the text.
            sql = string.Format(sql, SqlText(userID), SqlText(markType));
            return sql;
        }
        #endregion

    }
}
