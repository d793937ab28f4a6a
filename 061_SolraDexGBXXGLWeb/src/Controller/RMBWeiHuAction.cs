/*
 * Backs a web page that edits one person's records across tables A01, A36 and A39. Execute reads a
 * "type" value from the form or request, runs one branch that loads or saves that person's data
 * into form.Ctx, and forwards to a mapping named after the type, or to "result", "data" or a field
 * name. Saving builds SQL strings from values passed through DealSpecialString, runs them as one
 * list through DataSource.ExecuteNonQueryLst, and records before-and-after text through CommonLog.
 * A session Hashtable under "htRMBWeiHuConfig", keyed by field code, holds the per-field
 * configuration that the "auto", "saveauto", "getbackval" and "inputtemplate" branches read and
 * that "removesession" clears. New records start as a placeholder person that GetpersonRight later
 * recognises by its generated name.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using System.Web;

using NVelocity.Context;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.ezWeb.Log;
using SolraDex.DBLog.Web;
using SolraDex.GBXXGL.Data;

using Newtonsoft.Json;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// RMB维护
    /// </summary>
    public class RMBWeiHuAction : SolraDex.ezWeb.Controller.Action
    {
        public RMBWeiHuAction()
        {
              
        }

        /// <summary>
        /// 执行任免表维护
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            //获取页面传入的变量
            //操作流程
            //1.first加载
            //2.加载人员个人信息
            //3.加载简历
            //4.更新个人信息
            //5.加载子集指数信息
            //6.加载子集职务信息
            //7.根据配置更新自动字段
            string wt_opertype = WebCommon.GetContextValue(form, request, "type");
            // personid selects the person; the branches below compare it with the empty string,
            // and in "success"/"QuanXinXiBiao" an empty value makes a placeholder record instead
            // of loading one.
            string wt_personID = WebCommon.GetContextValue(form, request, "personid");
            // field is the key into the session configuration Hashtable; the "auto", "saveauto",
            // "getbackval" and "inputtemplate" branches act only when both it and personid are
            // non-empty.
            string wt_field = WebCommon.GetContextValue(form, request, "field");
            // gbrmAdd is only handed on to InitPerson and UpdatePersonInfo.
            string wt_islinshi = WebCommon.GetContextValue(form, request, "gbrmAdd");
            string wt_bjxa0110 = WebCommon.GetContextValue(form, request, "bjxa0110");
            // isShowJianLi is passed on as XinXiGaiLanViewGbrmb.ShowJianLi in the "jianli" branch
            // before the resume is read.
            string wt_isShowJianLi = WebCommon.GetContextValue(form, request, "isShowJianLi");
            //查看页面，是否有修改权限

            int wt_isCanAlter = 0;
            int isFirstInit = 0;

            // Each case fills form.Ctx for its view; wt_opertype doubles as the forward name at
            // the end, so a branch that reassigns it picks a different view, and a type matching
            // no case does nothing here but is still used as the forward name.
            switch (wt_opertype)
            {
                // Both initial page types share one branch: without a person ID a placeholder
                // person is inserted and its new ID and name go into the context; otherwise the
                // existing person's info and resume are loaded.
                case "success":
                case "QuanXinXiBiao":
                    if (wt_personID == "")
                    {
                        string personname = "";
                        // InitPerson deletes any earlier placeholder carrying the same generated
                        // name before inserting, so repeated first loads by one user leave a
                        // single placeholder row.
                        string personID = InitPerson(wt_islinshi, wt_bjxa0110, out personname);
                        isFirstInit = 1;
                        //写入到页面中
                        form.Ctx.Put("personid", personID);
                        form.Ctx.Put("newpersonname", personname);
                    }
                    else
                    {
                        LoadPersonInfo(wt_personID, form);
                        XinXiGaiLanViewGbrmb xibGbrm = new XinXiGaiLanViewGbrmb();
                        xibGbrm.GetJianLi(wt_personID, form);
                    }

                    form.Ctx.Put("dataSource", new DataSource());
                    form.Ctx.Put("nowDate", DateTime.Now.ToString("yyyy-MM-dd"));
                    // LoadConfig runs on every initial load, whereas LoadFieldsConfig and
                    // LoadFormFieldsConfig call it only when the session has no "htRMBWeiHuConfig"
                    // entry.
                    RMBWeiHuConfig rmbWeiHuConfig = new RMBWeiHuConfig();
                    rmbWeiHuConfig.LoadConfig();
                    break;
                // Unlike the initial load, this branch also computes canAlter through
                // GetpersonRight, so the view can tell whether editing is allowed; with an empty
                // ID nothing is put into the context.
                case "loadPersonInfo":
                    if (wt_personID != "")
                    {
                        XinXiGaiLanViewGbrmb xibGbrm = new XinXiGaiLanViewGbrmb();
                        xibGbrm.GetJianLi(wt_personID, form);
                        LoadPersonInfo(wt_personID, form);
                        wt_isCanAlter = GetpersonRight(wt_personID);
                        form.Ctx.Put("canAlter", wt_isCanAlter);
                        form.Ctx.Put("nowDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        form.Ctx.Put("dataSource", new DataSource());
                    }
                    break;
                // The "zhishu", "zhiwu", "jianli" and "attachment" branches each load one part of
                // the person's data through XinXiGaiLanViewGbrmb and forward to a view of the same
                // name.
                case "zhishu":
                    if (wt_personID != "")
                    {
                        LoadPersonZhiShuInfo(wt_personID, form);
                    }
                    break;
                case "zhiwu":
                    if (wt_personID != "")
                    {
                        LoadPersonZhiWuInfo(wt_personID, form);
                    }
                    break;
                case "jianli":
                    if (wt_personID != "")
                    {
                        LoadPersonJianLiInfo(wt_personID, wt_isShowJianLi, form);
                    }
                    break;
                case "attachment":
                    if (wt_personID != "")
                    {
                        LoadPersonAttchmentInfo(wt_personID, form);
                    }
                    break;
                // Collects every edited value from the form, fills an RMBPersonInfo, saves it with
                // UpdatePersonInfo and forwards to "result"; with an empty person ID nothing is
                // saved and the forward stays "updatePerson".
                case "updatePerson":
                    if (wt_personID != "")
                    {
                        //更新人员信息
                        //基础信息
                        string wt_sfz = WebCommon.GetContextValue(form, request, "sfz");
                        string wt_xm = WebCommon.GetContextValue(form, request, "xm");
                        string wt_xb = WebCommon.GetContextValue(form, request, "xb");
                        string wt_xb_hidden = WebCommon.GetContextValue(form, request, "xingbie_hidden");
                        string wt_mz = WebCommon.GetContextValue(form, request, "mz");
                        string wt_mz_hidden = WebCommon.GetContextValue(form, request, "mingzu_hidden");
                        string wt_birth = WebCommon.GetContextValue(form, request, "birth");
                        // Month-only input is widened to a full date: a seven-character "yyyy-MM"
                        // value becomes "yyyy-MM-01"; other lengths pass through unchanged and are
                        // sorted by length in UpdatePersonInfo. The same rule is applied to cjgzsj
                        // and cengcinianyue below.
                        if (wt_birth.Length == 7)
                        {
                            wt_birth += "-01";
                        }
                        string wt_jiguan = WebCommon.GetContextValue(form, request, "jiguan");
                        string wt_chushengdi = WebCommon.GetContextValue(form, request, "chushengdi");
                        string wt_gblb = WebCommon.GetContextValue(form, request, "gblb");
                        string wt_gblb_hidden = WebCommon.GetContextValue(form, request, "gblb_hidden");
                        string wt_cjgzsj = WebCommon.GetContextValue(form, request, "cjgzsj");
                        if (wt_cjgzsj.Length == 7)
                        {
                            wt_cjgzsj += "-01";
                        }
                        string wt_zyjszw = WebCommon.GetContextValue(form, request, "zhuanyejishuzhiwu");
                        string wt_zc = WebCommon.GetContextValue(form, request, "zc");
                        string wt_jiankang_yincang = WebCommon.GetContextValue(form, request, "jiankangcheckboxs_yincang");
                        string wt_jiankang_hidden = WebCommon.GetContextValue(form, request, "jiankangcheckboxs_hidden");
                        string wt_jiankang_buchong = WebCommon.GetContextValue(form, request, "jiankangbuchong");
                        string wt_quanrizhi_xueli = WebCommon.GetContextValue(form, request, "quanrizhi_xueli");
                        string wt_quanrizhi_xuewei = WebCommon.GetContextValue(form, request, "quanrizhi_xuewei");
                        string wt_zaizhi_xueli = WebCommon.GetContextValue(form, request, "zaizhi_xueli");
                        string wt_zaizhi_xuewei = WebCommon.GetContextValue(form, request, "zaizhi_xuewei");
                        string wt_quanrizhi_xueli_hidden = WebCommon.GetContextValue(form, request, "quanrizhi_xueli_hidden");
                        string wt_quanrizhi_xuewei_hidden = WebCommon.GetContextValue(form, request, "quanrizhi_xuewei_hidden");
                        string wt_zaizhi_xueli_hidden = WebCommon.GetContextValue(form, request, "zaizhi_xueli_hidden");
                        string wt_zaizhi_xuewei_hidden = WebCommon.GetContextValue(form, request, "zaizhi_xuewei_hidden");
                        string wt_quanrizhi_biyeyuanxiao = WebCommon.GetContextValue(form, request, "quanrizhi_biyeyuanxiao");
                        string wt_zaizhi_biyeyuanxiao = WebCommon.GetContextValue(form, request, "zaizhi_biyeyuanxiao");
                        // Convert.ToBoolean accepts only "true"/"false" text, in any letter case,
                        // and throws FormatException for anything else, an empty string included,
                        // so the form must always send isupdatea01; the flag decides whether A01
                        // and A39 statements are built at all.
                        bool wt_isUpdateA01 = Convert.ToBoolean(WebCommon.GetContextValue(form, request, "isupdatea01"));
                        string wt_jianliInfo = WebCommon.GetContextValue(form, request, "jianliinfo");
                        string wt_a0193 = WebCommon.GetContextValue(form, request, "A0193");
                        string wt_A0193C = WebCommon.GetContextValue(form, request, "A0193C");
                        string wt_shuxilingyu = WebCommon.GetContextValue(form, request, "shuxilingyu");
                        string wt_shuxilingyu_beizhu = WebCommon.GetContextValue(form, request, "shuxilingyu_beizhu");
                        string wt_qiaodeshenfen = WebCommon.GetContextValue(form, request, "qiaodeshenfen");
                        string wt_jiceng_nianshu = WebCommon.GetContextValue(form, request, "jiceng_nianshu");
                        string wt_jiceng_yueshu = WebCommon.GetContextValue(form, request, "jiceng_yueshu");
                        string wt_jiangchengqingkuang = WebCommon.GetContextValue(form, request, "jiangchengqingkuang");
                        string wt_Jiangli_1 = WebCommon.GetContextValue(form, request, "jiangli_1");
                        string wt_Jiangli_2 = WebCommon.GetContextValue(form, request, "jiangli_2");
                        string wt_Jiangli_3 = WebCommon.GetContextValue(form, request, "jiangli_3");
                        string wt_Jiangli_4 = WebCommon.GetContextValue(form, request, "jiangli_4");
                        string wt_Jiangli_5 = WebCommon.GetContextValue(form, request, "jiangli_5");
                        string wt_Jiangli_6 = WebCommon.GetContextValue(form, request, "jiangli_6");
                        string wt_Jiangli_Else = WebCommon.GetContextValue(form, request, "jiangli_else");
                        string wt_Niandukaohe = WebCommon.GetContextValue(form, request, "niandukaohe");

                        //婚姻状况
                        string wt_hyzk_hidden = WebCommon.GetContextValue(form, request, "hyzk_hidden");
                        string wt_hyzk = WebCommon.GetContextValue(form, request, "hyzk");

                        //家庭成员
                        bool wt_isUpdateA36 = Convert.ToBoolean(WebCommon.GetContextValue(form, request, "isupdatea36"));
                        // jtcyinfo carries the family-member list as JSON and is URL-decoded
                        // before it is deserialised below; isupdatea36 above follows the same
                        // true/false rule as isupdatea01.
                        string wt_jtcyInfo = WebCommon.GetContextValue(form, request, "jtcyinfo");
                        wt_jtcyInfo = HttpUtility.UrlDecode(wt_jtcyInfo);

                        //管理岗位
                        string wt_xianrenzhiwu = WebCommon.GetContextValue(form, request, "xianrenzhiwu");
                        string wt_zhiwucengci = WebCommon.GetContextValue(form, request, "zhiwucengci");
                        string wt_zhiwucengci_hidden = WebCommon.GetContextValue(form, request, "zhiwucengci_hidden");
                        string wt_cengcinianyue = WebCommon.GetContextValue(form, request, "cengcinianyue");
                        if (wt_cengcinianyue.Length == 7)
                        {
                            wt_cengcinianyue += "-01";
                        }

                        // RMBPersonInfo is a plain carrier: members ending in _Hidden/_hidden
                        // receive the code values posted from hidden inputs, and UpdatePersonInfo
                        // writes those codes, not the visible text, into A01.
                        RMBPersonInfo person = new RMBPersonInfo(wt_personID, wt_xm);
                        person.SFZ = wt_sfz;
                        person.XB = wt_xb;
                        person.xingbie_Hidden = wt_xb_hidden;
                        person.MZ =wt_mz;
                        person.mingzu_Hidden = wt_mz_hidden;
                        person.chushengriqi =wt_birth;
                        person.jiguan = wt_jiguan;
                        person.chushengdi = wt_chushengdi;
                        person.gblb =wt_gblb;
                        person.gblb_Hidden = wt_gblb_hidden;
                        person.CJGZSJ =wt_cjgzsj;
                        person.zhuanyejishuzhiwu = wt_zyjszw;
                        person.ZC = wt_zc;
                        person.jiankang = wt_jiankang_yincang;
                        person.jiankang_hidden =wt_jiankang_hidden;
                        person.jiankang_buchong = wt_jiankang_buchong;
                        person.quanrizhi_xueli = wt_quanrizhi_xueli;
                        person.quanrizhi_xuewei =wt_quanrizhi_xuewei;
                        person.zaizhi_xueli =wt_zaizhi_xueli;
                        person.zaizhi_xuewei =wt_zaizhi_xuewei;
                        person.quanrizhi_xueli_hidden =wt_quanrizhi_xueli_hidden;
                        person.quanrizhi_xuewei_hidden =wt_quanrizhi_xuewei_hidden;
                        person.zaizhi_xueli_hidden = wt_zaizhi_xueli_hidden;
                        person.zaizhi_xuewei_hidden =wt_zaizhi_xuewei_hidden;
                        person.quanrizhi_biyeyuanxiao =wt_quanrizhi_biyeyuanxiao;
                        person.zaizhi_biyeyuanxiao =wt_zaizhi_biyeyuanxiao;
                        person.isUpdateA01 =wt_isUpdateA01;
                        person.jianliInfo = wt_jianliInfo;
                        person.Shuxilingyu =wt_shuxilingyu;
                        person.Shuxilingyu_beizhu =wt_shuxilingyu_beizhu;
                        person.Qiaodeshenfen = wt_qiaodeshenfen;
                        person.A0193 = wt_a0193;
                        person.A0193C = wt_A0193C;
                        person.Jiceng_nianshu =wt_jiceng_nianshu;
                        person.Jiceng_yueshu =wt_jiceng_yueshu;
                        person.jiangchengqingkuang = wt_jiangchengqingkuang;
                        person.Jiangli_1 = wt_Jiangli_1;
                        person.Jiangli_2 = wt_Jiangli_2;
                        person.Jiangli_3 = wt_Jiangli_3;
                        person.Jiangli_4 = wt_Jiangli_4;
                        person.Jiangli_5 = wt_Jiangli_5;
                        person.Jiangli_6 = wt_Jiangli_6;
                        person.Jiangli_Else = wt_Jiangli_Else;
                        person.Niandukaohe = wt_Niandukaohe;
                        person.IsUpdateA36 = wt_isUpdateA36;
                        person.hyzk = wt_hyzk_hidden;
                        person.hyzk_Hidden = wt_hyzk;

                        //家庭成员
                        List<JTCYInfo> jtcyList = JsonConvert.DeserializeObject<List<JTCYInfo>>(wt_jtcyInfo);
                        // Each JSON array element becomes a JTCYInfo; UpdatePersonInfo matches
                        // them to stored A36 rows by recordid for logging and rewrites all of the
                        // person's A36 rows from this list.
                        person.jtcyList = jtcyList;

                        //管理岗位
                        person.xianrenzhiwu = wt_xianrenzhiwu;
                        person.zhiwucengci = wt_zhiwucengci;
                        person.zhiwucengci_hidden = wt_zhiwucengci_hidden;
                        person.cengcinianyue = wt_cengcinianyue;

                        // UpdatePersonInfo catches its own exceptions and reports them in the
                        // returned ExcuteResult, so the "result" view shows either success or the
                        // error text.
                        ExcuteResult result = UpdatePersonInfo(person, form, wt_islinshi);
                        form.Ctx.Put("result", result);
                        wt_opertype = "result";
                    }
                    break;
                // Loads the current value of every field configured under this key for the person,
                // plus canAlter; LoadFieldsConfig stores the values on the configuration items it
                // reads from the session.
                case "auto":
                    if (wt_field != ""
                        && wt_personID != "")
                    {
                        LoadFieldsConfig(wt_field, wt_personID, form);
                        wt_isCanAlter = GetpersonRight(wt_personID);
                        form.Ctx.Put("canAlter", wt_isCanAlter);
                    }
                    break;
                // Writes each configured field from the posted form, then reports the refreshed
                // display value in ExcuteResult.BackVal.
                case "saveauto":
                    if (wt_field != ""
                        && wt_personID != "")
                    {
                        ExcuteResult r = SaveAutoInfo(wt_field, wt_personID, request, form);
                        form.Ctx.Put("result", r);
                        wt_opertype = "result";
                    }
                    break;
                // GetBackVal fills "main4", "RenYuanJianLi" or "info" depending on the field, so
                // the forward follows suit: the two special fields have views named after
                // themselves and every other field uses "data".
                case "getbackval":
                    if (wt_field != ""
                        && wt_personID != "")
                    {
                        GetBackVal(wt_field, wt_personID, request, form);
                        wt_opertype = "data";
                        if (wt_field == "jiatingchenyuan" ||
                            wt_field == "jianli")
                        {
                            wt_opertype = wt_field;
                        }
                    }
                    break;
                // Puts the configured child templates and their URLs into the context; the forward
                // stays "inputtemplate".
                case "inputtemplate":
                    if (wt_field != ""
                      && wt_personID != ""
                      )
                    {
                        LoadFormFieldsConfig(wt_field, wt_personID, form);
                        form.Ctx.Put("dataSource", new DataSource());
                    }
                    break;
                // Dropping the cached configuration makes the next LoadFieldsConfig or
                // LoadFormFieldsConfig rebuild it through LoadConfig; a default ExcuteResult is
                // the answer.
                case "removesession":
                    if (HttpContext.Current.Session["htRMBWeiHuConfig"] != null)
                    { HttpContext.Current.Session.Remove("htRMBWeiHuConfig"); }
                    ExcuteResult result1 = new ExcuteResult();
                    form.Ctx.Put("result", result1);
                    wt_opertype = "result";
                    break;
            }

            //写入到页面中
            form.Put("int", 1);

            // FindForward receives the type as possibly rewritten by the branch above.
            return mapping.FindForward( wt_opertype );
        }

        /// <summary>
        /// 根据隐藏交流人员，初始化人员信息
        /// </summary>
        /// <param name="islinshi"></param>
        /// <param name="bjxa0110"></param>
        private string InitPerson(string islinshi, string bjxa0110, out string personname)
        {
            // The new A00 key is a fresh GUID string, the same value Execute puts into the page as
            // "personid".
            string personID = Guid.NewGuid().ToString();
            //1.新增人员
            //用户ID
            string node_id = UserRight.GetNodeId();
            string userid = UserRight.GetUserId();
            // The placeholder name is the fixed prefix 新建人员 followed by the user ID;
            // GetpersonRight and the A01 change log both look for this prefix to recognise the
            // placeholder record.
            personname = "新建人员" + userid;
            string bjxa0106 = "9";//一般人员
            string bjxa0109 = "1";
            // The DELETE runs before the INSERT in the same batch, removing an earlier placeholder
            // with the same name so each user keeps at most one.
            string sql = @"DELETE FROM A01 WHERE A0101='{4}';
                           INSERT INTO A01( A00 ,A0101,BJXA0109,A0106,BJXA0198) VALUES  ('{0}' ,N'{4}','{3}','{2}','{5}');
                           ";
            string pthoto = "{" + personID + "}.jpg";//照片
            // Placeholders map as follows: {0} personID into A00, {4} the name into A0101 as a
            // Unicode literal, {3} the bjxa0106 value into BJXA0109, {2} an empty string into
            // A0106, {5} the bjxa0109 value into BJXA0198.
            sql = string.Format(sql, personID, node_id, "", bjxa0106, personname, bjxa0109);
            DataSource.ExecuteNonQuery(sql);

            return personID;
        }

        /// <summary>
        /// 确认该用户是否有修改权限
        /// </summary>
        /// <param name="personID">人员ID</param>
        /// <returns></returns>
        private int GetpersonRight(string personID)
        {
            // Returns 1 when the current user may edit the person and 0 otherwise; an empty ID
            // always gives 0.
            int IsCanAlter = 0;
            if (personID != "")
            {
                //1.获得当前人员姓名与地址栏传入的姓名是否一致
                string sql = UserRight.GetPersonEditRight();
                // GetPersonEditRight supplies the SQL text for the rows this user may edit; the
                // whole result is loaded and then filtered in memory.
                DataTable dt = DataSource.ExecuteQuery(sql);
                // DataTable.Select filters on column A00; any matching row grants edit rights.
                DataRow[] dr = dt.Select("A00='" + personID + "'");
                if (dr.Length != 0)
                {
                    IsCanAlter = 1;
                }
                //2.获取是否为当天注册的虚拟人员
                if (IsCanAlter == 0)
                {
                    // Without a listed right, the user may still edit the placeholder created for
                    // them by InitPerson, found by the prefix plus the lower-cased user ID.
                    string tstUserID = UserRight.GetUserId().ToLower();
                    string sql1 = "select top 1 a00 from a01 where a0101='新建人员" + tstUserID + "'";
                    // Concatenating with "" turns a null or DBNull scalar into an empty string,
                    // which never equals a non-empty ID.
                    string fegbrm_new = DataSource.ExecuteScalar(sql1) + "";
                    // Both sides are upper-cased, so GUID text differing only in letter case still
                    // matches.
                    IsCanAlter = fegbrm_new.ToUpper() == personID.ToUpper() ? 1 : 0;
                }
            }
            return IsCanAlter;
        }

        /// <summary>
        /// 加载个人信息
        /// </summary>
        /// <param name="personID">人员ID</param>
        private void LoadPersonInfo(string personID,ActionForm form)
        {
            // Loads the person's form data through GetGBRMBInfo with the mode string "rmbwh"; what
            // it reads goes into form.Ctx.
            XinXiGaiLanViewGbrmb xxgllb = new XinXiGaiLanViewGbrmb();
            xxgllb.GetGBRMBInfo(personID, "rmbwh", form);
        }

        /// <summary>
        /// 获取人员简历
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="form"></param>
        private void LoadPersonJianLiInfo(string personID,string isShowJianLi, ActionForm form)
        {
            XinXiGaiLanViewGbrmb xbr = new XinXiGaiLanViewGbrmb();
            // The posted isShowJianLi value is set on the reader before GetJianLi runs.
            xbr.ShowJianLi = isShowJianLi;
            xbr.GetJianLi(personID, form);
        }

        
        /// <summary>
        /// 获取人员职务信息
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="form"></param>
        private void LoadPersonZhiWuInfo(string personID, ActionForm form)
        {
            XinXiGaiLanViewGbrmb xbr = new XinXiGaiLanViewGbrmb();
            xbr.GetZhiWuInfo(personID, form);
        }
        /// <summary>
        /// 获取人员专业技术信息
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="form"></param>
        private void LoadPersonZhiShuInfo(string personID, ActionForm form)
        {
            XinXiGaiLanViewGbrmb xbr = new XinXiGaiLanViewGbrmb();
            xbr.GetZhiShuInfo(personID, form);
        }


        /// <summary>
        /// 获取附件
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="form"></param>
        private void LoadPersonAttchmentInfo(string personID, ActionForm form)
        {
            XinXiGaiLanViewGbrmb xbr = new XinXiGaiLanViewGbrmb();
            xbr.GetAttachmentInfo(personID, form);
        }
        /// <summary>
        /// 更新个人信息
        /// </summary>
        /// <param name="PersonInfo"></param>
        private ExcuteResult UpdatePersonInfo(RMBPersonInfo person, ActionForm form, string islinshi)
        {
            // Saves every part of the edit in one ExecuteNonQueryLst call: the A39 upsert and A01
            // update when isUpdateA01 is set, and the A36 rewrite when IsUpdateA36 is set; change
            // logs are written around that call and the resume is saved last. Any exception stops
            // the remaining steps and sets IsOk false.
            ExcuteResult result = new ExcuteResult();
            JLMarkAction action = new JLMarkAction();
            try
            {
                // Statement list in execution order: A39 upsert, A01 update, then the A36 delete
                // and inserts.
                ArrayList arList = new ArrayList();
                CommonLog log = new CommonLog();
                DataEntity entity = null;
                string oldvalue = "";
                string newvalue = "";
                string newOp = "";
                string fields = "";
                string nameStr = "";
                DataTable dt = new DataTable();
                //获取节点ID 添加至当前单位人员单位中
                string node_id = HttpContext.Current.Session["NODE_ID"].ToString();

                // Only with isUpdateA01 are the A01/A39 statements built and the before and after
                // snapshots taken; with it false, nameStr stays empty and no A01 log entry is
                // written.
                if (person.isUpdateA01)
                {
                    // The base SET list holds 33 placeholders, {0} to {32}; the date columns
                    // A0107, A0134 and A0504 and the WHERE clause are appended afterwards so they
                    // can be set to null or left out.
                    fields = "UPDATE A01 SET  A0101='{0}',bjxa0109='1',A0104='{1}',A0117='{2}',\r\n                            A0111C='{3}',A0114C='{4}',A0127='{5}',\r\n                            A0128='{6}',A0601B='{7}',A0187A='{8}',\r\n                            A0801A='{9}',A0830A='{10}',A0806A='{11}',\r\n                            A0801B='{12}',A0830B='{13}',A0806B='{14}',\r\n                            A0201B='{15}',A1401='{16}',\r\n                            A0151='{17}',A0184='{18}',A0501B='{19}',\r\n                            A1401A='{20}',A1401B='{21}',A1401C='{22}',A1401D='{23}',A1401F='{24}',A1401G='{25}',A1401H='{26}'\r\n                            ,A0194='{27}',A0195='{28}',A0193='{29}',A0193C='{30}',A0194C='{31}',A1501='{32}' ";

                    // Every value goes through DealSpecialString so a value containing a single
                    // quote stays inside its SQL literal; the argument order must match the
                    // placeholder numbers exactly.
                    fields = string.Format(fields, DealSpecialString(person.XM), DealSpecialString(person.xingbie_Hidden), DealSpecialString(person.mingzu_Hidden), DealSpecialString(person.jiguan), DealSpecialString(person.chushengdi), DealSpecialString(person.jiankang_hidden), DealSpecialString(person.jiankang_buchong),
                        DealSpecialString(person.zhuanyejishuzhiwu), DealSpecialString(person.ZC), DealSpecialString(person.quanrizhi_xueli_hidden), DealSpecialString(person.quanrizhi_xuewei_hidden), DealSpecialString(person.quanrizhi_biyeyuanxiao), DealSpecialString(person.zaizhi_xueli_hidden), DealSpecialString(person.zaizhi_xuewei_hidden),
                        DealSpecialString(person.zaizhi_biyeyuanxiao), DealSpecialString(person.xianrenzhiwu), DealSpecialString(person.jiangchengqingkuang), DealSpecialString(person.gblb_Hidden), DealSpecialString(person.SFZ), DealSpecialString(person.zhiwucengci_hidden), DealSpecialString(person.Jiangli_1), DealSpecialString(person.Jiangli_2), DealSpecialString(person.Jiangli_3), DealSpecialString(person.Jiangli_4), DealSpecialString(person.Jiangli_5), DealSpecialString(person.Jiangli_6), DealSpecialString(person.Jiangli_Else), DealSpecialString(person.Shuxilingyu), DealSpecialString(person.Qiaodeshenfen), DealSpecialString(person.A0193), DealSpecialString(person.A0193C), DealSpecialString(person.Shuxilingyu_beizhu), DealSpecialString(person.Niandukaohe));

                    //保存基层年数 基层月数
                    string jiceng_nianshu = string.IsNullOrEmpty(person.Jiceng_nianshu.Trim()) ? "null" : "'" + DealSpecialString(person.Jiceng_nianshu) + "'";
                    // A blank or whitespace-only count is written as bare SQL null, any other
                    // value as a quoted literal, so "3" becomes '3'; the same holds for
                    // jiceng_nianshu above.
                    string jiceng_yueshu = string.IsNullOrEmpty(person.Jiceng_yueshu.Trim()) ? "null" : "'" + DealSpecialString(person.Jiceng_yueshu) + "'";
                    string sql = "";
                    // The A39 row is created or updated by dropping and re-creating a temporary
                    // stored procedure that counts the person's rows and then inserts or updates;
                    // {0} is the person ID and {1}/{2} the already quoted or null counts.
                    sql = " DROP PROCEDURE IF EXISTS PROCEDURE_Temp;   \r\n                                    CREATE PROCEDURE PROCEDURE_Temp() BEGIN   \r\n\t                                    declare num int;\r\n\t                                    select count(*) into num from a39 where a00 = '{0}';\r\n\t                                    if(num=0)\r\n\t                                    Then\r\n\t\t                                    insert into  a39 (a00,A3909,A3911) values ('{0}',{1},{2}) ;\r\n\t                                    ELSE\r\n\t\t                                    update a39 set  A3909={1},A3911={2} where a00='{0}';\r\n\t                                    end if;\r\n                                    END  ;  \r\n                                    CALL PROCEDURE_Temp(); ";
                    sql = string.Format(sql, DealSpecialString(person.PersonID), jiceng_nianshu, jiceng_yueshu);
                    arList.Add(sql);
                    //出生日期，参加工作时间, 这两个是hidden传出来的
                    if (person.chushengriqi.Length == 7)
                    {
                        // Dates arrive as 7, 10 or 0 characters: seven characters get ".01"
                        // appended, ten are written as is, empty sets the column to null, and any
                        // other length leaves A0107 untouched. A0134 and A0504 below follow the
                        // same rule.
                        fields = fields + ",A0107='" + DealSpecialString(person.chushengriqi) + ".01'";
                    }
                    else if (person.chushengriqi.Length == 10)
                    {
                        fields = fields + ",A0107='" + DealSpecialString(person.chushengriqi) + "'";
                    }
                    else if (person.chushengriqi == "")
                    {
                        fields += ",A0107 = null";
                    }

                    if (person.CJGZSJ.Length == 7)
                    {
                        fields = fields + ",A0134='" + DealSpecialString(person.CJGZSJ) + ".01'";
                    }
                    else if (person.CJGZSJ.Length == 10)
                    {
                        fields = fields + ",A0134='" + DealSpecialString(person.CJGZSJ) + "'";
                    }
                    else if (person.CJGZSJ == "")
                    {
                        fields += ",A0134 = null";
                    }

                    if (person.cengcinianyue.Length == 7)
                    {
                        fields = fields + ",A0504='" + DealSpecialString(person.cengcinianyue) + ".01'";
                    }
                    else if (person.cengcinianyue.Length == 10)
                    {
                        fields = fields + ",A0504='" + DealSpecialString(person.cengcinianyue) + "'";
                    }
                    else if (person.cengcinianyue == "")
                    {
                        fields += ",A0504 = null";
                    }
                    // The WHERE clause goes last, after the optional date assignments, limiting
                    // the update to the single A00 key.
                    fields = fields + "  WHERE a00='" + DealSpecialString(person.PersonID) + "';";
                    arList.Add(fields);
                   
                    // Snapshot query for the change log: the person's A01 fields with code columns
                    // turned into captions through left joins to the code tables, flag columns
                    // into fixed labels, and month-precision dates as yyyy-MM.
                    nameStr = @" SELECT A0101,A01.A0104 as A0104_hidden, GB22611.dmcpt as A0104, 
                                    DATE_FORMAT(A01.A0107,'%Y-%m') as A0107, A01.A0117 as A0117_hidden,  GB3304.dmcpt as A0117,
                                    A0111C, A0114C, DATE_FORMAT(A01.A0134,'%Y-%m') as A0134,
                                    CASE  WHEN A01.A0127='1' THEN  '健康' WHEN A01.A0127='2' THEN  '其他' ELSE '' END  as A0127,
                                    A01.A0127  as A0127_hidden, A0128,A0601B,A0187A,
                                    A01.A0801A  as A0801A_hidden,ZB64_qrz.DmCpt as A0801A,A01.A0830A  as A0830A_hidden,
                                    GB6864_qrz.DmCpt as A0830A,A0806A,A01.A0801B  as A0801B_hidden,
                                    ZB64_zz.DmCpt as A0801B,A01.A0830B  as A0830B_hidden, GB6864_zz.DmCpt as A0830B,
                                    A0806B,A1701,A1401,A01.A0151  as A0151_hidden,ZB125.DmCpt as A0151,A0184,
                                    A01.A0501B  as A0501B_hidden,ZB09.DmCpt as A0501B,DATE_FORMAT(A01.A0504,'%Y-%m') as A0504,
	                                
                                    A1501,A01_A0193_Dmcpt(A0193) as A0193,A01_A0194_Dmcpt(A0194) as A0194,
	                                CASE  WHEN A01.A1401A='1' THEN  '获得省部级以上奖励' WHEN A01.A1401A='0' THEN  '' ELSE '' END  as A1401A,
	                                CASE  WHEN A01.A1401B='1' THEN  '全国优秀共产党员' WHEN A01.A1401B='0' THEN  '' ELSE '' END  as A1401B,
	                                CASE  WHEN A01.A1401C='1' THEN  '全国优秀党务工作者' WHEN A01.A1401C='0' THEN  '' ELSE '' END  as A1401C,
	                                CASE  WHEN A01.A1401D='1' THEN  '全国优秀县委书记' WHEN A01.A1401D='0' THEN  '' ELSE '' END  as A1401D,
	                                CASE  WHEN A01.A1401F='1' THEN  '全国劳动模范' WHEN A01.A1401F='0' THEN  '' ELSE '' END  as A1401F,
	                                CASE  WHEN A01.A1401G='1' THEN  '其他奖励' WHEN A01.A1401G='0' THEN  '' ELSE '' END  as A1401G,
	                                CASE  WHEN A01.A0195='1' THEN  '归侨侨眷' WHEN A01.A0195='0' THEN  '' ELSE '' END  as A0195,
	                                A01.A1401H
                                    from A01
                                    left join GB22611 on GB22611.Dmcod=A01.A0104	
                                    left join GB3304 on GB3304.Dmcod=A01.A0117	
                                    left join ZB64  as ZB64_qrz on ZB64_qrz.Dmcod=A01.A0801A	
                                    left join GB6864 as  GB6864_qrz on GB6864_qrz.Dmcod=A01.A0830A
                                    left join ZB64  as ZB64_zz on ZB64_zz.Dmcod=A01.A0801B	
                                    left join GB6864 as  GB6864_zz on GB6864_zz.Dmcod=A01.A0830B
                                    left join ZB125  on ZB125.Dmcod=A01.A0151
                                    left join ZB09  on ZB09.Dmcod=A01.A0501B
                                    WHERE   A01.A00 ='" + DealSpecialString(person.PersonID) + "';";

                    // Run before the statements execute, so this read captures the values as they
                    // stood before the save.
                    dt = DataSource.ExecuteQuery(nameStr);

                    // Log template of label,value pairs separated by semicolons, with 33
                    // placeholders; it is filled twice, from this read and from the re-read after
                    // saving.
                    newOp = @"姓名,{0};性别,{1};出生年月,{2};民族,{3};籍贯,{4};出生地,{5};参加工作时间,{6};
                        健康状况,{7};健康状况补充,{8};专业技术职务,{9};熟悉专业有何特长,{10};全日制学历名称,{11};
                        全日制学位名称,{12};全日制毕业院校系及专业,{13};在职学历名称,{14};在职学位名称,{15};
                        在职毕业院校系及专业,{16};奖惩情况,{17};
                        人员类别,{18};身份证号,{19};现职务层次,{20};任现职务层次时间,{21};
                        年度考核结果,{22};历任主要职务,{23};熟悉领域,{24};获得省部级以上奖励,{25};
                        全国优秀共产党员,{26};全国优秀党务工作者,{27};全国优秀县委书记,{28};全国劳动模范,{29};
                        其他奖励,{30};其他奖励备注,{31};归侨侨眷,{32};";
                    string cjgzsj = person.CJGZSJ;
                    if (person.CJGZSJ.Length > 7)
                    {
                        cjgzsj = person.CJGZSJ.Substring(0, 7);
                    }
                    string cengcinianyue = person.cengcinianyue;
                    if (person.cengcinianyue.Length > 7)
                    {
                        cengcinianyue = person.cengcinianyue.Substring(0, 7);
                    }
                    string chushengriqi = person.chushengriqi;
                    if (person.chushengriqi.Length > 7)
                    {
                        chushengriqi = person.chushengriqi.Substring(0, 7);
                    }
                    newvalue = "";
                    // If the person has no A01 row this snapshot string stays empty.
                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        string A0101 = DealSpecialString(dr["A0101"] + "");
                        // A name still carrying the placeholder prefix is logged as blank rather
                        // than as the generated name.
                        A0101 = A0101.IndexOf("新建人员") > -1 ? "" : A0101;
                        string A0104 = DealSpecialString(dr["A0104"] + "");
                        string A0107 = DealSpecialString(dr["A0107"] + "");
                        string A0117 = DealSpecialString(dr["A0117"] + "");
                        string A0111C = DealSpecialString(dr["A0111C"] + "");
                        string A0114C = DealSpecialString(dr["A0114C"] + "");
                        string A0134 = DealSpecialString(dr["A0134"] + "");
                        string A0127 = DealSpecialString(dr["A0127"] + "");
                        string A0128 = DealSpecialString(dr["A0128"] + "");
                        string A0601B = DealSpecialString(dr["A0601B"] + "");
                        string A0187A = DealSpecialString(dr["A0187A"] + "");
                        string A0801A = DealSpecialString(dr["A0801A"] + "");
                        string A0830A = DealSpecialString(dr["A0830A"] + "");
                        string A0806A = DealSpecialString(dr["A0806A"] + "");
                        string A0801B = DealSpecialString(dr["A0801B"] + "");
                        string A0830B = DealSpecialString(dr["A0830B"] + "");
                        string A0806B = DealSpecialString(dr["A0806B"] + "");
                        string A1701 = DealSpecialString(dr["A1701"] + "");
                        string A1401 = DealSpecialString(dr["A1401"] + "");
                        string A0151 = DealSpecialString(dr["A0151"] + "");
                        string A0184 = DealSpecialString(dr["A0184"] + "");
                        string A0501B = DealSpecialString(dr["A0501B"] + "");
                        string A0504 = DealSpecialString(dr["A0504"] + "");
                        string A1501 = DealSpecialString(dr["A1501"] + "");
                        string A0193 = DealSpecialString(dr["A0193"] + "");
                        string A0194 = DealSpecialString(dr["A0194"] + "");
                        string A1401A = DealSpecialString(dr["A1401A"] + "");
                        string A1401B = DealSpecialString(dr["A1401B"] + "");
                        string A1401C = DealSpecialString(dr["A1401C"] + "");
                        string A1401D = DealSpecialString(dr["A1401D"] + "");
                        string A1401F = DealSpecialString(dr["A1401F"] + "");
                        string A1401G = DealSpecialString(dr["A1401G"] + "");
                        string A1401H = DealSpecialString(dr["A1401H"] + "");
                        string A0195 = DealSpecialString(dr["A0195"] + "");
                        newvalue = string.Format(newOp, A0101, A0104, A0107, A0117, A0111C, A0114C, A0134, A0127, A0128, A0601B, A0187A, A0801A, A0830A, A0806A, A0801B, A0830B, A0806B, A1401, A0151, A0184, A0501B, A0504, A1501, A0193, A0194, A1401A, A1401B, A1401C, A1401D, A1401F, A1401G, A1401H, A0195);
                    }
                }


                // Family members: stored rows are read for logging, and the delete-and-reinsert
                // statements join the same batch as the A01 statements.
                if (person.IsUpdateA36)
                {
                    // Read before ExecuteNonQueryLst runs, so dtA36 holds the rows and RecordIDs
                    // as they were before the rewrite; every comparison below depends on that.
                    DataTable dtA36 = DataSource.ExecuteQuery("select * from A36 where A00='" + DealSpecialString(person.PersonID) + "';");
                    // GetUpdateJTCYInfo runs before the comparisons and pads seven-character birth
                    // dates on the same JTCYInfo objects, so HasSameInfo sees the padded
                    // yyyy-MM-dd form.
                    ArrayList arJTCY = GetUpdateJTCYInfo(person);
                    if (arJTCY.Count > 0)
                    {
                        arList.AddRange(arJTCY);
                    }
                    // With an empty list no Add, Alter or Delete entries are logged here, while
                    // the delete statement from GetUpdateJTCYInfo is still in the batch.
                    if (person.jtcyList.Count > 0)
                    {
                        bool isNewJTCY = true;
                        foreach (JTCYInfo jtcyInfo in person.jtcyList)
                        {
                            isNewJTCY = true;
                            foreach (DataRow drJTCY in dtA36.Rows)
                            {
                                // Submitted members are matched to stored rows only by recordid;
                                // the first match ends the inner loop.
                                if (jtcyInfo.recordid == drJTCY["RecordID"].ToString())
                                {
                                    isNewJTCY = false;
                                    // An Alter entry is logged only when some compared field
                                    // differs; the new text comes from GetJTCYOpNew and the old
                                    // from GetJTCYOpOld.
                                    if (!HasSameInfo(jtcyInfo, drJTCY))
                                    {
                                        entity = new DataEntity(GetJTCYOpNew(jtcyInfo, person.PersonID), GetJTCYOpOld(drJTCY), "A36", DataOpType.Alter, person.PersonID);
                                        entity.OP_TYPE = "data";
                                        entity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                                        entity.USERIP = GetIP();
                                        log.DataModify(entity);
                                    }

                                    break;
                                }
                            }
                            // A member whose recordid matched no stored row, such as one added on
                            // the page without a known recordid, is logged as an Add.
                            if (isNewJTCY)
                            {
                                entity = new DataEntity(GetJTCYOpNew(jtcyInfo, person.PersonID), "", "A36", DataOpType.Add, person.PersonID);
                                entity.OP_TYPE = "data";
                                entity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                                entity.USERIP = GetIP();
                                log.DataModify(entity);
                            }
                        }
                        // 删除关系
                        foreach (DataRow drJTCY in dtA36.Rows)
                        {
                            // Reverse pass: a stored row whose RecordID appears in no submitted
                            // member is logged as a Delete.
                            bool isDelJTCY = true;
                            foreach (JTCYInfo jtcyInfo in person.jtcyList)
                            {
                                if (drJTCY["RecordID"].ToString() == jtcyInfo.recordid)
                                {
                                    isDelJTCY = false;
                                    break;
                                }
                                isDelJTCY = true; 
                            }

                            if (isDelJTCY)
                            {
                                entity = new DataEntity("", GetJTCYOpOld(drJTCY), "A36", DataOpType.Delete, person.PersonID);
                                entity.OP_TYPE = "data";
                                entity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                                entity.USERIP = GetIP();
                                log.DataModify(entity);
                            }

                        }
                    }
                }

                // All collected statements run here; an exception from this call skips the A01
                // change log and the resume update.
                DataSource.ExecuteNonQueryLst(arList);
                if (person.isUpdateA01)
                {
                    //获得新值
                    dt = DataSource.ExecuteQuery(nameStr);
                    // The second read of nameStr gives the values after the save, filled into the
                    // same template as the first read.
                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        string A0101 = DealSpecialString(dr["A0101"] + "");
                        A0101 = A0101.IndexOf("新建人员") > -1 ? "" : A0101;
                        string A0104 = DealSpecialString(dr["A0104"] + "");
                        string A0107 = DealSpecialString(dr["A0107"] + "");
                        string A0117 = DealSpecialString(dr["A0117"] + "");
                        string A0111C = DealSpecialString(dr["A0111C"] + "");
                        string A0114C = DealSpecialString(dr["A0114C"] + "");
                        string A0134 = DealSpecialString(dr["A0134"] + "");
                        string A0127 = DealSpecialString(dr["A0127"] + "");
                        string A0128 = DealSpecialString(dr["A0128"] + "");
                        string A0601B = DealSpecialString(dr["A0601B"] + "");
                        string A0187A = DealSpecialString(dr["A0187A"] + "");
                        string A0801A = DealSpecialString(dr["A0801A"] + "");
                        string A0830A = DealSpecialString(dr["A0830A"] + "");
                        string A0806A = DealSpecialString(dr["A0806A"] + "");
                        string A0801B = DealSpecialString(dr["A0801B"] + "");
                        string A0830B = DealSpecialString(dr["A0830B"] + "");
                        string A0806B = DealSpecialString(dr["A0806B"] + "");
                        string A1701 = DealSpecialString(dr["A1701"] + "");
                        string A1401 = DealSpecialString(dr["A1401"] + "");
                        string A0151 = DealSpecialString(dr["A0151"] + "");
                        string A0184 = DealSpecialString(dr["A0184"] + "");
                        string A0501B = DealSpecialString(dr["A0501B"] + "");
                        string A0504 = DealSpecialString(dr["A0504"] + "");
                        string A1501 = DealSpecialString(dr["A1501"] + "");
                        string A0193 = DealSpecialString(dr["A0193"] + "");
                        string A0194 = DealSpecialString(dr["A0194"] + "");
                        string A1401A = DealSpecialString(dr["A1401A"] + "");
                        string A1401B = DealSpecialString(dr["A1401B"] + "");
                        string A1401C = DealSpecialString(dr["A1401C"] + "");
                        string A1401D = DealSpecialString(dr["A1401D"] + "");
                        string A1401F = DealSpecialString(dr["A1401F"] + "");
                        string A1401G = DealSpecialString(dr["A1401G"] + "");
                        string A1401H = DealSpecialString(dr["A1401H"] + "");
                        string A0195 = DealSpecialString(dr["A0195"] + "");


                        oldvalue = string.Format(newOp, A0101, A0104, A0107, A0117, A0111C, A0114C, A0134, A0127, A0128, A0601B, A0187A, A0801A, A0830A, A0806A, A0801B, A0830B, A0806B, A1401, A0151, A0184, A0501B, A0504, A1501, A0193, A0194, A1401A, A1401B, A1401C, A1401D, A1401F, A1401G, A1401H, A0195);

                    }
                    // One Alter entry for A01 carries both snapshot strings and the person ID; it
                    // is written only after the batch returned without an exception.
                    entity = new DataEntity(oldvalue, newvalue, "A01", DataOpType.Alter, person.PersonID);
                    entity.OP_TYPE = "data";
                    entity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                    entity.USERIP = GetIP();
                    log.DataModify(entity);
                }

                //更新简历
                UpdateBJJA16Action bj = new UpdateBJJA16Action();
                // The resume is saved through UpdateBJJA16Action after and outside the batch, and
                // only if nothing above threw.
                bj.UpdateJianLi(person.PersonID, person.jianliInfo, "", "1");



            }
            catch (Exception ex)
            {
                // Any failure sets a fixed message and the exception text with CRLF pairs removed,
                // so the result view can show it on one line.
                result.IsOk = false;
                result.Mess = "人员信息保存失败";
                result.Detail = ex.Message.Replace("\r\n", "");
            }

            return result;
        }

        /// <summary>
        /// 维护简历复选框
        /// </summary>
        /// <param name="biaojistr"></param>
        /// <param name="userID"></param>
        /// <param name="personID"></param>
        /// <param name="markType"></param>
        /// <returns></returns>
        private ArrayList getJlArrayList(string biaojistr, string userID, string personID, string markType)
        {
            ArrayList arList = new ArrayList();
            DataTable dt = null;
            JLMarkAction action = new JLMarkAction();
            string insertStr = "";
            string strQX = biaojistr;
            string strConvert = "'" + strQX.Replace(",", "','") + "'";
            string deleteSQL = "";
            if (strQX.Length > 0)
            {
                deleteSQL = @"
                        select distinct a.dmcod from jlmark a 
                        inner join a01_jlmark_r b on a.dmcod=b.dmcod 
                        where b.a00='{0}' and b.dmcod not in ({1}) and a.MarkType = {2}";
                deleteSQL = string.Format(deleteSQL, personID, strConvert, markType);
            }
            else
            {
                deleteSQL = @"
                        select distinct a.dmcod from jlmark a 
                        inner join a01_jlmark_r b on a.dmcod=b.dmcod 
                        where b.a00='{0}' and a.MarkType = {1}";
                deleteSQL = string.Format(deleteSQL, personID, markType);
            }
            dt = DataSource.ExecuteQuery(deleteSQL);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    insertStr = action.delPersonJLMark(personID, dt.Rows[i][0].ToString());
                    arList.Add(insertStr);
                }
            }
            if (strQX.Length > 0)
            {
                string[] strArrayQX = strQX.Split(',');
                string bjSQL = "";
                foreach (string strQXElement in strArrayQX)
                {
                    bjSQL = bjSQL + " select '" + strQXElement + "' as dmcod union";
                }
                bjSQL = bjSQL.Remove(bjSQL.LastIndexOf("union"), 5);
                bjSQL = bjSQL + @"
                        EXCEPT
                        SELECT DISTINCT
                                a.dmcod AS dmcod
                        FROM    jlmark a
                                INNER JOIN a01_jlmark_r b ON a.dmcod = b.dmcod
                        WHERE   b.a00 = '" + personID + "'";
                DataTable dtAdd = DataSource.ExecuteQuery(bjSQL);
                if (dtAdd.Rows.Count > 0)
                {
                    for (int j = 0; j < dtAdd.Rows.Count; j++)
                    {
                        insertStr = action.insertPersonJLMark(personID, dtAdd.Rows[j][0].ToString(), userID);
                        arList.Add(insertStr);
                    }
                }
            }
            return arList;
        }
        /// <summary>
        /// 获取修改插入成员信息
        /// </summary>
        /// <param name="jtcyList"></param>
        /// <param name="A00"></param>
        /// <returns></returns>
        private ArrayList GetUpdateJTCYInfo(RMBPersonInfo person)
        {
            //将家庭成员中的指数关系全部清除掉。在重新插入
            ArrayList arList = new ArrayList();
            // All of the person's A36 rows are deleted first and every submitted member is
            // inserted again, so after a successful batch the stored set equals the submitted
            // list.
            IList jtcyList = person.jtcyList;
            string sql = " delete from A36 where a00='" + DealSpecialString(person.PersonID) + "';";
            arList.Add(sql);
            // RecordID is generated by the database with uuid() on each insert, and ID receives
            // the member's position in the list.
            string sqlInsert = @"insert into A36(ID,A00,RecordID,A3601,A3604C,A3607,A3627,A3611,A3647)
                                   values('{0}','{1}',uuid(),'{2}','{3}','{4}','{5}','{6}','{7}');";
            // The second template writes null to A3607 for members without a birth date and is
            // otherwise identical.
            string sqlInsert1 = @"insert into A36(ID,A00,RecordID,A3601,A3604C,A3607,A3627,A3611,A3647)
                                   values('{0}','{1}',uuid(),'{2}','{3}',null,'{4}','{5}','{6}');";
            // orderNO counts from 1, so three members get IDs 1, 2 and 3 in list order.
            int orderNO = 0;
            foreach (JTCYInfo jk in jtcyList)
            {
                orderNO += 1;
                string recordid = jk.recordid;

                sql = "";
                // Name, relationship and employer text are URL-decoded before quoting, while
                // political status and order are written as received.
                if (jk.chushengriqi == "")
                {
                    sql = string.Format(sqlInsert1, orderNO, DealSpecialString(person.PersonID), DealSpecialString(HttpUtility.UrlDecode(jk.xingming)), DealSpecialString(HttpUtility.UrlDecode(jk.chengwei)),
                         DealSpecialString(jk.zhengzhimianmao), DealSpecialString(HttpUtility.UrlDecode(jk.gongzuodanweijizhiwu)), DealSpecialString(jk.order));
                }
                else
                {
                    // A seven-character birth date gets "-01" appended on the list item itself,
                    // which the later comparison in UpdatePersonInfo also sees.
                    if (jk.chushengriqi.Length == 7)
                    {
                        jk.chushengriqi = jk.chushengriqi + "-01";
                    }
                    sql = string.Format(sqlInsert, orderNO, DealSpecialString(person.PersonID), DealSpecialString(HttpUtility.UrlDecode(jk.xingming)), DealSpecialString(HttpUtility.UrlDecode(jk.chengwei)),
                         DealSpecialString(jk.chushengriqi), DealSpecialString(jk.zhengzhimianmao), DealSpecialString(HttpUtility.UrlDecode(jk.gongzuodanweijizhiwu)), DealSpecialString(jk.order));
                }
                arList.Add(sql);
            }
            return arList;
        }

        /// <summary>
        /// 比较家庭成员信息
        /// </summary>
        /// <param name="drJTCYInfo"></param>
        /// <param name="personInfo"></param>
        /// <returns></returns>
        private bool HasSameInfo(JTCYInfo jtcyInfo, DataRow drJTCY)
        {
            // Compares one submitted member with one stored A36 row field by field, returning
            // false at the first difference and true otherwise.
            try
            {
                //recordId
                if (jtcyInfo.recordid != drJTCY["RecordID"].ToString())
                {
                    return false;
                }

                // 称谓
                if (jtcyInfo.chengwei != drJTCY["A3604C"].ToString())
                {
                    return false;
                }

                // 亲属姓名
                if (jtcyInfo.xingming != drJTCY["A3601"].ToString())
                {
                    return false;
                }

                // 出生日期
                if (jtcyInfo.chushengriqi != ((DateTime)drJTCY["A3607"]).ToString("yyyy-MM-dd"))
                {
                    // The stored date is formatted as yyyy-MM-dd, so the submitted date must use
                    // exactly that form to count as equal.
                    return false;
                }

                // 政治面貌
                if (jtcyInfo.zhengzhimianmao != drJTCY["A3627"].ToString())
                {
                    return false;
                }

                // 工作单位及职务
                if (jtcyInfo.gongzuodanweijizhiwu != drJTCY["A3611"].ToString())
                {
                    return false;
                }

                // 是否随迁 
                string A3641 = "";
                object suifaZhi = drJTCY["BJXA3605"];
                if (suifaZhi == null)
                {
                    A3641 = "0";
                }
                else
                {
                    A3641 = suifaZhi.ToString().Replace("NULL", "0");
                }
            }
            catch
            {
                // If a column is missing, or A3607 is null or not a DateTime, the cast throws and
                // the member is treated as unchanged.
                return true;
            }

            return true;
        }

        /// <summary>
        /// 获取修改前的操作数据
        /// </summary>
        /// <param name="drJTCYInfo"></param>
        /// <returns></returns>
        private string GetJTCYOpOld(DataRow drJTCYInfo)
        {
            // Builds the old-value log text for one stored row, turning codes into captions with
            // one scalar lookup per code table; a code that is not found leaves its caption empty.
            string strSQL = @"select dmcpt from {0} where dmcod='{1}'";
            string strZZMM = "";
            object zzmmValue = DataSource.ExecuteScalar(string.Format(strSQL, "GB4762", drJTCYInfo["A3627"].ToString()));
            if (zzmmValue != null)
            {
                strZZMM = zzmmValue.ToString();
            }

            string strCHENGWEI = "";
            object chenghweiValue = DataSource.ExecuteScalar(string.Format(strSQL, "GB4761", drJTCYInfo["A3604C"].ToString()));
            if (chenghweiValue != null)
            {
                strCHENGWEI = chenghweiValue.ToString();
            }

            string strA3641 = "";
            // A3641 is translated through ZB56 the same way; BJXA3605 is logged as 是 when its text
            // is "1" and as 否 for anything else.
            object suiqianValue = DataSource.ExecuteScalar(string.Format(strSQL, "ZB56", drJTCYInfo["A3641"].ToString()));
            if (suiqianValue != null)
            {
                strA3641 = suiqianValue.ToString();
            }

            string A3641 = "";
            object suifaZhi = drJTCYInfo["BJXA3605"];
            if (suifaZhi == null)
            {
                A3641 = "0";
            }
            else
            {
                A3641 = suifaZhi.ToString().Replace("NULL", "0");
            }

            string A3607 = "";
            // A null or non-date A3607 makes the cast throw, and the date is then logged as empty.
            try
            {
                A3607 = ((DateTime)drJTCYInfo["A3607"]).ToString("yyyy-MM-dd");
            }
            catch
            {
            }

            // Old-value text uses label,value pairs separated by semicolons, ending with RecordID
            // and A00 so the entry identifies the row.
            string strOpValueOld = "姓名,{0};与该人关系,{1};出生日期,{2};工作单位及职务,{3};政治面貌,{4};RecordID,{5};A00,{6};A3641,{7};BJXA3605,{8}";
            strOpValueOld = string.Format(strOpValueOld, drJTCYInfo["A3601"].ToString(), strCHENGWEI, A3607,
                drJTCYInfo["A3611"].ToString(), strZZMM, drJTCYInfo["RecordID"].ToString(), drJTCYInfo["A00"].ToString(), strA3641, A3641.Equals("1") ? "是" : "否");
            return strOpValueOld;
        }

        /// <summary>
        /// 获取修改后的操作数据
        /// </summary>
        /// <param name="jtcyInfo"></param>
        /// <param name="A00"></param>
        /// <returns></returns>
        private string GetJTCYOpNew(JTCYInfo jtcyInfo, string A00)
        {
            // Builds the new-value log text from the submitted member; political status is
            // translated through GB4762 and stays empty when no caption is found.
            string strSQL = @"select dmcpt from {0} where dmcod='{1}'";
            string strZZMM = "";
            object zzmmValue = DataSource.ExecuteScalar(string.Format(strSQL, "GB4762", DealSpecialString(jtcyInfo.zhengzhimianmao)));
            if (zzmmValue != null)
            {
                strZZMM = zzmmValue.ToString();
            }

            // The relationship falls back to the raw submitted code when GB4761 has no caption for
            // it.
            string strCHENGWEI = jtcyInfo.chengwei;
            object chenghweiValue = DataSource.ExecuteScalar(string.Format(strSQL, "GB4761", DealSpecialString(jtcyInfo.chengwei)));
            if (chenghweiValue != null)
            {
                strCHENGWEI = chenghweiValue.ToString();
            }

            // New-value text is a query-string style list: table, key columns and key values
            // first, then label=value pairs joined with &.
            string strOpValueNew = "Table=A36&PK=A00,RecordID&PKValue={0},{1}&姓名={2}&与该人关系={3}&出生日期={4}&工作单位及职务={5}&政治面貌={6}";
            strOpValueNew = string.Format(strOpValueNew, A00, jtcyInfo.recordid, jtcyInfo.xingming, strCHENGWEI, jtcyInfo.chushengriqi,
                jtcyInfo.gongzuodanweijizhiwu, strZZMM);
            return strOpValueNew;
        }

        /// <summary>
        /// 加载录入模板配置信息，并返回页面
        /// </summary>
        /// <param name="fldcod"></param>
        /// <param name="personID"></param>
        /// <param name="form"></param>
        private void LoadFormFieldsConfig(string fldcod, string personID, ActionForm form)
        {
            //1.获取基础字段集
            //获取降级子集
            if (HttpContext.Current.Session["htRMBWeiHuConfig"] == null)
            {
                // When the session has no configuration yet, a new RMBWeiHuConfig loads it before
                // the Hashtable is read from the session below.
                RMBWeiHuConfig rmbWeiHuConfig = new RMBWeiHuConfig();
                rmbWeiHuConfig.LoadConfig();
            }
            Hashtable ht = (Hashtable)HttpContext.Current.Session["htRMBWeiHuConfig"];
            // The Hashtable maps field codes to RMBWeiHuConfig entries; an unknown code gives null
            // and nothing is put into the context.
            RMBWeiHuConfig con = (RMBWeiHuConfig)ht[fldcod];
            string xformname = "";
            string xformnameSource = "";
            if (con != null
                && con.ChildConfig != null)
            {
                IList childList = con.ChildConfig;
                // The template and source URLs come from the first child entry only, while the
                // full child list goes to the page as "list".
                RMBTemplate rmbTemplate = (RMBTemplate)childList[0];
                xformname = rmbTemplate.TemplateURL;
                xformnameSource = rmbTemplate.SourceUrl;

                form.Ctx.Put("list", childList);
                form.Ctx.Put("personID", personID);
                form.Ctx.Put("xformName", xformname);
                form.Ctx.Put("xformNameSource", xformnameSource);
            }
        }

        /// <summary>
        /// 加载配置信息
        /// </summary>
        /// <param name="fldcod">基础子集</param>
        /// <param name="personID">人员ID</param> 
        /// <param name="form">表单</param> 
        private void LoadFieldsConfig(string fldcod, string personID, ActionForm form)
        {
            //1.获取基础字段集
            //获取降级子集
            if (HttpContext.Current.Session["htRMBWeiHuConfig"] == null)
            {
                // Same lazy loading of the session configuration as in LoadFormFieldsConfig.
                RMBWeiHuConfig rmbWeiHuConfig = new RMBWeiHuConfig();
                rmbWeiHuConfig.LoadConfig();
            }
            Hashtable ht = (Hashtable)HttpContext.Current.Session["htRMBWeiHuConfig"];
            RMBWeiHuConfig con = (RMBWeiHuConfig)ht[fldcod];
            if (con != null)
            {
                string sql = "";
                DataTable dt = null;
                // Without a code group the raw column is read with an empty caption; with one the
                // code table is left-joined for code and caption. For TblCod A01, FldCod A0104 and
                // Dmgrp GB22611 the query selects dmgrp.dmcod and dmgrp.dmcpt from A01 left join
                // GB22611 as dmgrp on dmgrp.dmcod=A01.A0104 for the person.
                string sqlNodmcod = @"select {2} as fldval,'' as fldval_dmcpt from {1} where a00='{0}';";
                string sqlHasDmcod = @"select dmgrp.dmcod as fldval,dmgrp.dmcpt as fldval_dmcpt from {1} left join {2} as dmgrp on dmgrp.dmcod={1}.{3} where a00='{0}'";
                ArrayList arList = new ArrayList();
                foreach (RMBWeiHuConfig item in con.ChildConfig)
                {
                    string A1908C = item.FldCod;
                    if (item.Dmgrp != "")
                        sql = string.Format(sqlHasDmcod, DealSpecialString(personID), item.TblCod, item.Dmgrp, A1908C);
                    else
                        sql = string.Format(sqlNodmcod, DealSpecialString(personID), item.TblCod, A1908C);
                    dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        string val = dr[0] + "";
                        // Values of type "T" are reparsed and rewritten as yyyy-MM-dd;
                        // DateTime.Parse throws on text it cannot read.
                        if (item.FldTyp == "T"
                            && val != "")
                        {
                            val = DateTime.Parse(val).ToString("yyyy-MM-dd");
                        }
                        // Values are stored on the configuration item itself; SaveAutoInfo later
                        // reads FldValue and FldValueDmcpt from the configuration when it builds
                        // its log text.
                        item.FldValue = val;
                        item.FldValueDmcpt = dr[1] + "";
                    }
                    // Every child is listed even when the person has no row, in which case its
                    // value fields keep whatever they held before.
                    arList.Add(item);
                }

                //8.页面配置信息和相关数据写入到页面中
                form.Ctx.Put("fconfig", con);
                // "fconfig" is the parent entry and "configlist" the children in configuration
                // order.
                form.Ctx.Put("configlist", arList);
            }
        }

        /// <summary>
        /// 初始化操作自动更新字段
        /// </summary>
        /// <param name="list"></param>
        /// <param name="personID"></param>
        private void GetBackVal(string fldcod, string personID, HttpRequest request, ActionForm form)
        {
            // Reads the configuration only from the session and does not reload it.
            Hashtable ht = (Hashtable)HttpContext.Current.Session["htRMBWeiHuConfig"];
            RMBWeiHuConfig con = (RMBWeiHuConfig)ht[fldcod];
            // Any exception inside is swallowed, so the view simply receives no entry for this
            // field.
            try
            {
                if (con != null)
                {
                    string valSQL = con.ValSQL;
                    string autoCalcateSql = con.AutoCalacuteField;
                    // The configured recalculation statement runs first so the value query below
                    // sees the recalculated data; {0} in it becomes the escaped person ID.
                    if (autoCalcateSql != "")
                    {
                        autoCalcateSql = string.Format(autoCalcateSql, DealSpecialString(personID));
                        DataSource.ExecuteNonQuery(autoCalcateSql);
                    }
                    // "!=" in the configured SQL is rewritten to "<>" before use.
                    valSQL = valSQL.Replace("!=", "<>");
                    if (valSQL != "")
                    {
                        // Configured SQL goes through string.Format, so {0} is the person ID and
                        // any other brace in it must be doubled or the call throws
                        // FormatException.
                        valSQL = string.Format(valSQL, DealSpecialString(personID));
                        DataTable dt = DataSource.ExecuteQuery(valSQL);
                        // Family members go to the view as the whole DataTable under "main4".
                        if (fldcod == "jiatingchenyuan")
                        {
                            form.Ctx.Put("main4", dt);
                        }
                        else if (fldcod == "jianli")
                        {
                            XinXiGaiLanViewGbrmb xib = new XinXiGaiLanViewGbrmb();
                            // For the resume, the first cell of the first row is taken as the
                            // resume ID; an empty result throws and ends up in the catch.
                            IList list = xib.GetChildResume(dt.Rows[0][0].ToString());//简历ID
                            form.Ctx.Put("RenYuanJianLi", list);
                        }
                        else
                        {
                            // Other fields are flattened into "column:value," pairs taken from the
                            // first row.
                            StringBuilder sb = new StringBuilder("");
                            foreach (DataColumn dc in dt.Columns)
                            {
                                sb.Append(dc.ColumnName);
                                sb.Append(":");
                                string val = dt.Rows[0][dc.ColumnName] + "";
                                // Quotes are backslash-escaped and line breaks turned into "~",
                                // with one doubled "~~" collapsed: "a\r\nb" becomes "a~~b" and
                                // then "a~b".
                                val = val.Replace("\"", "\\\"").Replace("\n", "~").Replace("\r", "~").Replace("~~", "~");
                                sb.Append(val);
                                sb.Append(",");
                            }
                            form.Ctx.Put("info", sb.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 保存简单子集表单内的内容
        /// </summary>
        /// <param name="fldcod"></param>
        /// <param name="personID"></param>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        private ExcuteResult SaveAutoInfo(string fldcod, string personID, HttpRequest request, ActionForm form)
        {
            // Saves one configured group of simple fields for a person: one upsert per child
            // field, then the optional recalculation, all in one batch, followed by the refreshed
            // display value and a log entry.
            Hashtable ht = (Hashtable)HttpContext.Current.Session["htRMBWeiHuConfig"];
            RMBWeiHuConfig con = (RMBWeiHuConfig)ht[fldcod];
            ExcuteResult result = new ExcuteResult();
            try
            {
                // An unknown field code returns a default ExcuteResult without saving anything.
                if (con != null)
                {
                    #region 执行已配置的自动生成字段
                    //执行已配置的自动生成字段
                    string autoCalcateSql = con.AutoCalacuteField;
                    string valSql = con.ValSQL;
                    string isSingle = con.IsSingle;
                    ArrayList arList = new ArrayList();
                    //isSingle 保存时是否允许快速保存
                    string update = @"if not exists(select a00 from {0} where a00='{3}')
                                        begin
                                           insert into {0}(A00,{1}) values('{3}','{2}')
                                        end
                                        else
                                        begin
                                            update {0} set {1}='{2}' where a00='{3}'
                                        end;";
                    // Both upsert templates look for the person's row in table {0}: update inserts
                    // the row with column {1} set to the quoted value or updates that column;
                    // update1 inserts a bare row or sets {1} to null.
                    string update1 = @"if not exists(select a00 from {0} where a00='{2}')
                                        begin
                                           insert into {0}(A00) values('{2}')
                                        end
                                        else
                                        begin
                                            update {0} set {1}=null where a00='{2}'
                                        end;";
                    string updateSql = "";
                    string newValue = "";
                    string oldValue2 = "";
                    //循环取出表单值
                    foreach (RMBWeiHuConfig item in con.ChildConfig)
                    {
                        string fldCod = item.FldCod;//基础字段集代码
                        string tblCod = item.TblCod;//子集表名
                        string dmgrp = item.Dmgrp;//代码组，后台来做指定码表
                        string fldTyp = item.FldTyp;//基础字段类型
                        string hiddenName = fldCod;
                        // Fields with a code group take their value from the "<field>_hidden"
                        // input holding the code, so A0104 reads A0104_hidden; other fields read
                        // the input named after the field.
                        if (dmgrp != "")
                        {
                            // Log texts collect "field,value;" pairs per field, with an extra
                            // "_hidden" pair for coded fields; one side comes from the values
                            // carried by the configuration item, the other from the request.
                            newValue = newValue + item.FldCod + "," + item.FldValueDmcpt + ";" + item.FldCod + "_hidden," + item.FldValue + ";";
                            oldValue2 = oldValue2 + item.FldCod + "," + request[fldCod] + ";" + item.FldCod + "_hidden," + request[fldCod + "_hidden"] + ";";
                            hiddenName += "_hidden";
                        }
                        else
                        {
                            newValue = newValue + item.FldCod + "," + item.FldValue + ";";
                            oldValue2 = oldValue2 + item.FldCod + "," + request[fldCod] + ";";
                        }
                        //字段还是要根据配置来的。
                        string fldVal = WebCommon.GetContextValue(form, request, hiddenName);//基础字段表单隐藏input中的值
                        // An empty date-type field is written as null through update1 rather than
                        // as an empty string literal.
                        if (fldTyp == "T" && fldVal == "")
                        {
                            updateSql = string.Format(update1, tblCod, fldCod, DealSpecialString(personID));

                        }
                        else
                            updateSql = string.Format(update, tblCod, fldCod, DealSpecialString(fldVal), DealSpecialString(personID));
                        arList.Add(updateSql);

                    }
                    // The recalculation statement is added after all field writes so it runs on
                    // the newly saved values within the same batch.
                    if (autoCalcateSql != "")
                    {
                        autoCalcateSql = string.Format(autoCalcateSql, DealSpecialString(personID));
                        arList.Add(autoCalcateSql);
                    }

                    // If any statement fails, the exception skips the back-value query and the log
                    // entry.
                    DataSource.ExecuteNonQueryLst(arList);
                    if (valSql != "")
                    {
                        valSql = string.Format(valSql, DealSpecialString(personID));
                        // The scalar becomes text ("" for null) and CRLF pairs become "~" before
                        // it is returned in BackVal.
                        string backValue = (DataSource.ExecuteScalar(valSql) + "").Replace("\r\n", "~");
                        result.BackVal = backValue;
                    }

                    //执行简单子集的日志记录
                    CommonLog log = new CommonLog();
                    DataEntity entity = null;
                    // One Alter entry against "A01" is logged for the whole group, whichever table
                    // its fields belong to.
                    entity = new DataEntity(oldValue2, newValue, "A01", DataOpType.Alter, personID);
                    entity.OP_TYPE = "data";
                    entity.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                    entity.USERIP = GetIP();
                    log.DataModify(entity);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Failure sets a fixed message and the exception text without CRLF pairs.
                result.IsOk = false;
                result.Mess = "保存更新失败";
                result.Detail = ex.Message.Replace("\r\n", "");
            }
            return result;
        }

        /// <summary>
        /// 获取ip
        /// </summary>
        /// <returns></returns>
        public string GetIP()
        {
            //获取ip地址
            string IPAddress = string.Empty;
            // Sources are tried in order, X-Forwarded-For header, REMOTE_ADDR, then
            // UserHostAddress, and the first non-empty one is returned unchanged, so a forwarded
            // header listing several comma-separated addresses is returned whole.
            IPAddress = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];                                    //反向代理获取客户端真实Ip

            if (IPAddress == null || IPAddress == string.Empty)                                                                 //如果设有反向代理
            {
                IPAddress = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (IPAddress == null || IPAddress == string.Empty)                                                                 //还是未获取到IP
            {
                IPAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
            }
            if (IPAddress == null || IPAddress == string.Empty)                                                                 //还是没取到
            {
                return "0.0.0.0";
            }
            return IPAddress;
        }
        /// <summary>
        /// 特殊处理字符串把'变成'''
        /// </summary>
        /// <param name="oldString"></param>
        /// <returns></returns>
        private string DealSpecialString(string oldString)
        {
            // Null and empty input both give an empty string, so callers can pass DataRow text or
            // optional fields without their own checks.
            string str = "";
            if (!string.IsNullOrEmpty(oldString))
            {
                // Every single quote is doubled, so it's becomes it''s; no other character is
                // changed.
                str = System.Text.RegularExpressions.Regex.Replace(oldString, "'", "''"); //转换字段
            }
            return str;
        }
    }
}
