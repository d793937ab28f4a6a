/*
 * Loads the overview data for the given personid and puts it in the form context. This covers the
 * basic fields from A01 and its code tables, the resume and yearly result from database functions,
 * and either the A36 relations or, when sysname is "gbjy", the A11 training records. It then
 * builds per-section right values from the input-template rows, chooses the forward (success,
 * gbjygl, or an explicit forward parameter), and stores a chosen TemplateID in BAP_Userconfig for
 * the session user. An empty personid skips the data queries, but the rights step and the template
 * save still run.
 */
using System;
using System.Data;
using System.Collections;
using NVelocity.Context;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class XinXiGaiLanAction : SolraDex.ezWeb.Controller.Action
    {
        public XinXiGaiLanAction()
        {
        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
        ActionForm form, ActionMapping mapping)
        {
            string forward = string.Empty;
            string personid = WebCommon.GetContextValue(form, request, "personid");
            string TemplateID = WebCommon.GetContextValue(form, request, "TemplateID");
            string sysname = WebCommon.GetContextValue(form, request, "sysname");

            //个人基本信息语句
            #region
            string strsql = @" select A01.A00 as [编码],A01.A0101 as [姓名],GB22611_A0104.DmCpt as [性别],
            dbo.DateFmt1(A01.A0107) as [出生日期],GB3304_A0117.DmCpt as [民族],
            dbo.a01_a0144(a01.a00) as [入党时间],dbo.DateFmt1(A01.A0134) as [参加工作日期],
            isnull(ZB01_A0111B.DmCpt,'') +isnull(A01.BJXA0111C,'')  as [籍贯],
            isnull(ZB01_A0114B.DmCpt,'') +isnull(A01.BJXA0114C,'') as [出生地],
            A01_Function.A02_A0215_All_MingCe as [现任职务],dbo.A06_A0601(a01.A00)  as [职称],
            A01_Function.BJJA08_BJJA0814_BJJA0830_QRZ as [全日制学历],
            A01_Function.BJJA08_BJJA0806_BJJA0809_QRZ  as [全日制毕业院校],
            A01_Function.BJJA08_BJJA0814_BJJA0830_ZZ as [在职学历], 
            A01_Function.BJJA08_BJJA0806_BJJA0809_ZZ  as [在职毕业院校], 
            A01.A0187A as [专长] ,GB22613_A0127.DmCpt as [健康状况], 
            A01_Function.A14_A14Z2_A14Z3 as [奖惩],GB22611_A0104.dmcod,
            GB3304_A0117.dmcod,ZB01_A0111B.dmcod,ZB01_A0114B.dmcod,dbo.DateFmt4(a01.a0107),
            dbo.DateFmt4(a0134),dbo.DateFmt4(a0144),A0141,A01.BJXA0106 as [照片],GB22612.DmCpt as [婚姻状况],dbo.GB4762.DmCpt as [政治面貌]
           {1}
        From A01 Left join A01_Function on a01.a00 = A01_Function.A00 
        Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104 
        Left Outer Join ZB01 as ZB01_A0111B on ZB01_A0111B.Dmcod=A01.A0111B 
        Left Outer Join ZB01 as ZB01_A0114B on ZB01_A0114B.Dmcod=A01.A0114B 
        LEFT JOIN dbo.GB22612 ON dbo.A01.A0131=dbo.GB22612.Dmcod
        LEFT JOIN dbo.GB4762 ON dbo.A01.A0141=dbo.GB4762.Dmcod
        Left Outer Join GB3304 as GB3304_A0117 on GB3304_A0117.Dmcod=A01.A0117 
        Left Outer Join GB22613 as GB22613_A0127 on GB22613_A0127.Dmcod=A01.A0127 
         left outer join A06 on A01.A00=A06.A00 and A0699=1
         left outer join GB8561 as GB8561_A0601 on A06.A0601=GB8561_A0601.dmcod
        {2} where A01.A00='{0}'";
            #endregion

            // strsql's placeholders are {0} the escaped personid, {1} extra select columns and {2}
            // extra joins; {1} and {2} stay empty unless sysname is gbjy.
            if (personid != "")
            {
                string strsqlhome;
                DataTable dtresult, dthome, dteduction;
                string strsqleduction;
                string personidSql = (personid ?? "").Replace("'", "''");

                string jbinf = "";
                string jbtable = "";
                if (sysname == "gbjy")
                {
                    jbinf = @" , GetPersonBaseInf as [基本信息]  , 
                               isnull(BJJA11_GB.BJJA1115,'') AS [培训总体体情况], BJJA11_GB.RecordID ";

                    // The derived table keeps only the BJJA11_GB row with the highest ID for this
                    // A00, so the join adds at most one row per A01 row.
                    jbtable = @" LEFT JOIN (SELECT TOP 1 * FROM dbo.BJJA11_GB WHERE A00 = '{0}' ORDER BY ID DESC) BJJA11_GB ON BJJA11_GB.A00 = a01.A00 ";
                    jbtable = string.Format(jbtable, personidSql);
                }

                dtresult = DataSource.ExecuteQuery(string.Format(strsql, personidSql, jbinf, jbtable)); //个人基本信息
                form.Ctx.Put("dtresult", dtresult);
                // dtresult is reused here: column 0 holds the resume text and column 1 the yearly
                // result. A SELECT without FROM always returns exactly one row, so Rows[0] exists.
                dtresult = DataSource.ExecuteQuery(string.Format(@"select dbo.a17_jianli('{0}'),dbo.a15_rmb('{0}')", personidSql)); //个人简历
                form.Ctx.Put("yearcheck", (dtresult.Rows[0][1]).ToString());//年度考核结果

               string Resume = (dtresult.Rows[0][0]).ToString();
                // resumeList is put only when the resume contains a CRLF; otherwise the key is
                // absent from the context.
                if (Resume.ToString().IndexOf("\r\n") >= 0)//简历若无换行符则不显示
                {
                    System.Collections.IList ResumeList = GetChildResume(Resume);
                    form.Ctx.Put("resumeList", ResumeList);
                }


                if (sysname != "gbjy")
                {

                    strsqlhome = @" Select A36.A3601 as [姓名],GB4761_A3604B.DmCpt as [称谓],dbo.A3607_Years(A36.RecordID) as [年龄],
                A36.A3611 as [工作单位及职务],GB4762_A3627.DmCpt as [政治面貌],GB4761_A3604B.dmcod as [序号] 
                 From A36 Left Outer Join GB4761 as GB4761_A3604B on GB4761_A3604B.Dmcod=A36.A3604B  
                 Left Outer Join GB4762 as GB4762_A3627 on GB4762_A3627.Dmcod=A36.A3627
                 where A36.A00='{0}' order by [序号] Asc;";

                    dthome = DataSource.ExecuteQuery(string.Format(strsqlhome, personidSql));  //家庭成员或主要社会关系                     
                    form.Ctx.Put("dthome", dthome);
                }
                else  //获得国网管理系统培训经历
                {
                    strsqleduction = @" select dbo.DateFmt1(A1107),dbo.DateFmt1(A1111),A1131,A1101_BJZB29.DmCpt,
                                        BJXA1109_BJ065.Dmcpt,A1104_ZB30.Dmcpt, A1114B_ZB02.Dmcpt, A1118B_ZB02.Dmcpt, 
                                        cast(BJXA1111 as int),BJXA1119 "
                                     + " from a11 "
                                     + " left join BJZB29 A1101_BJZB29 on A1101_BJZB29.Dmcod=A11.A1101 "
                                     + " left join BJ065 BJXA1109_BJ065 on BJXA1109_BJ065.Dmcod=A11.BJXA1109 "
                                     + " left join ZB30 A1104_ZB30 on A1104_ZB30.Dmcod=A11.A1104 "
                                     + " left join ZB02 A1114B_ZB02 on A1114B_ZB02.Dmcod=A11.A1114B "
                                     + " left join ZB02 A1118B_ZB02 on A1118B_ZB02.Dmcod=A11.A1118B"
                                     + " where a11.a00='{0}' order by A1107 ";
                    dteduction = DataSource.ExecuteQuery(string.Format(strsqleduction, personidSql));
                    form.Ctx.Put("dteduction", dteduction);
                }

                form.Ctx.Put("DTnow", DateTime.Now.ToString("yyyy-MM-dd"));
                forward = "success";
            }
            // This step runs even when personid is empty. The returned SQL's rows are read for
            // templatename, rightvalue and InputTemplateID.
            string strHasRightSql = UserRight.GetPersonInputTemplate(personid);
            DataTable dtHasRight = DataSource.ExecuteQuery(strHasRightSql);
            Hashtable HasRight = new Hashtable();
            Hashtable HasRight_InputTemplateID = new Hashtable();

            // The sixth section name depends on sysname, so the HasRight keys differ between the
            // two systems.
            string fzcy = sysname== "gbjy" ? "培训信息" : "家庭成员信息";
            string[] childRight = new string[] {"基本信息", "行政职务信息", "专业技术资格信息",
                 "学位学历信息", "奖励信息",fzcy , "履历信息" };
            if (dtHasRight != null && dtHasRight.Rows.Count > 0)
            {
                for (int i = 0; i < childRight.Length; i++)
                {
                    DataRow[] dt = dtHasRight.Select("templatename='" + childRight[i] + "'");
                    // For gbjy every section gets right "0" and no template ID. Otherwise, a
                    // section missing from the rows also gets "0". With no rows at all, both
                    // tables stay empty.
                    if (dt.Length > 0 && sysname!="gbjy")
                    {
                        HasRight.Add(childRight[i], dt[0]["rightvalue"].ToString());
                        HasRight_InputTemplateID.Add(childRight[i], dt[0]["InputTemplateID"].ToString());
                    }
                    else
                    {
                        HasRight.Add(childRight[i], "0");
                    }
                }
            }

            form.Ctx.Put("HasRight", HasRight);
            form.Ctx.Put("HasRight_InputTemplateID", HasRight_InputTemplateID);


            // The forward is chosen in order of increasing priority: "success" when data was
            // loaded, then gbjygl for gbjy, then a non-empty forward parameter.
            if (sysname != "" && sysname == "gbjy")
            {
                forward = "gbjygl";
            }


            if (WebCommon.GetContextValue(form, request, "forward") != "")
                forward = WebCommon.GetContextValue(form, request, "forward");

            if ((TemplateID ?? "") != "")
            {
                InsertOrUpdateBAP_Userconfig(TemplateID);
            }

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// 插入（如果已经存在则更新）选中的模板到BAP_Userconfig表
        /// </summary>
        /// <param name="TemplateID"></param>
        public static void InsertOrUpdateBAP_Userconfig(string TemplateID)
        {
            // A USER_ID must be in the session. The scalar finds this user's existing row under
            // the fixed config key, and an empty result means a new row is inserted.
            string userid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string templateIdSql = (TemplateID ?? "").Replace("'", "''");

            string sqlscalar = "SELECT UserConfigID FROM BAP_Userconfig WHERE Userid='{0}' AND ConfigKey='BAP_Template_XinXiGaiLan'";
            sqlscalar = string.Format(sqlscalar, userid, templateIdSql);
            string UserConfigID = Convert.ToString(DataSource.ExecuteScalar(sqlscalar));
            if (UserConfigID != "")
            {
                sqlscalar = "UPDATE BAP_Userconfig SET ConfigValue='{1}' WHERE UserConfigID='{2}'";
            }
            else
            {
                sqlscalar = @"INSERT INTO BAP_Userconfig
                        SELECT NEWID(),'{0}','BAP_Template_XinXiGaiLan','{1}'";
            }
            // One format call serves both statements: {0} is the user id, {1} the escaped
            // TemplateID and {2} the found UserConfigID. The column-less INSERT supplies four
            // values in table column order.
            sqlscalar = string.Format(sqlscalar, userid, templateIdSql, UserConfigID);
            DataSource.ExecuteNonQuery(sqlscalar);
        }

        /// <summary>
        /// Splits the resume at CRLF. In each line of 16 or more characters, characters 0–14 become
        /// the date and everything from index 16 becomes the text, so character 15 is dropped;
        /// shorter lines are skipped. The lines come back as rows of a UNION of constant SELECTs.
        /// The line index porder keeps the rows distinct under UNION and sets their order.
        /// </summary>
        public IList GetChildResume(string Resume)
        {
            string str = Resume.ToString().Replace("\r\n", "$");
            string[] arr = str.ToString().Split('$');
            str = str.ToString().Replace("．", ".");
            IList reList = new System.Collections.ArrayList();
            string strInsert = "";
            for (int i = 0; i < arr.Length; i++)
            {

                string tdresume = arr[i].ToString();
                if (tdresume != "" && tdresume.Length >= 16)
                {
         
                  string date=tdresume.Substring(0,15).Replace("'", "''");
                  string resume=tdresume.Substring(16, tdresume.Length - 16).Replace("'", "''");
                  strInsert += "SELECT '" + date + "' as date,'" + resume + "' as Resume," + i + " as [porder]  Union ";
                }
            }
            // The trailing " Union" (six characters) is cut before ORDER BY is added. When no line
            // qualified, strInsert is empty and the list is returned without a query.
            if (strInsert.Length >= 6)
            {
                strInsert = strInsert.Substring(0, strInsert.Length - 6) + " order by [porder]";
                DataTable DtHistory = DataSource.ExecuteQuery(strInsert);
                //按照页面顺序循环每行内容并添加到ArrayList中
                for (int i = 0; i < DtHistory.Rows.Count; i++)
                {
                    // Each entry is a DataRow with the columns date, Resume and porder.
                    reList.Add(DtHistory.Rows[i]);
                }
            }
            return reList;
        }

    }
}
