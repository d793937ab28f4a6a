/*
 * Loads a per-session table of field settings from an XML file, builds the template and
 * person-information objects that the maintenance forms use, and handles a few actions that update
 * the A01 table. RMBWeiHuConfig.LoadConfig reads Field elements into a Hashtable keyed by attname
 * and stores it in the session under "htRMBWeiHuConfig". Autoload fields gain child RMBWeiHuConfig
 * entries whose settings come from s_fieldsdefine. Inputtemplate fields gain RMBTemplate children
 * whose URL RMBTemplate.GetDefaultSourceUrl resolves from the current user and node. The table is
 * built only when that session entry is absent, so later calls reuse it.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Controller;
using System.Web.SessionState;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Settings for one configured field. ChildConfig holds RMBWeiHuConfig items for "autoload"
    /// fields and RMBTemplate items for "inputtemplate" fields, so code reading it must check
    /// EditType before casting the elements.
    /// </summary>
    public class RMBWeiHuConfig
    {
        private string _name="";
        private string _attName="";
        private string _tblcod="";
        private string _fldcod="";
        /// <summary>
        /// "field" is the edit type an entry keeps when no constructor or attribute sets another
        /// one.
        /// </summary>
        private string _edittype="field";
        /// <summary>
        /// The flags below are strings and not bools. IsMust starts at "0" and IsSingle at "1", and
        /// IsSingle is replaced by the database value for autoload children.
        /// </summary>
        private string _fldtyp="C";
        private string _ismust="0";
        private string _issingle="1";
        private string _dmgrp="";
        private string _url="";
        private string _tempName = "";
        /// <summary>
        /// Always starts as an empty list, so Add can be called without a null check.
        /// </summary>
        private ArrayList _childconfig = new ArrayList();
        /// <summary>
        /// Stays 0 unless the s_fieldsdefine lookup in LoadConfig finds a row for the field code.
        /// </summary>
        private int _fldlen = 0;
        private string _autoCalacuteField = "";
        private string _valsql = "";
        private string _fldval = "";
        private string _fldvaldmcpt = "";
        private string _linkfields = "";
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string AttName
        {
            get
            {
                return _attName;
            }
            set
            {
                _attName = value;
            }
        }
        public string TblCod
        {
            get
            {
                return _tblcod;
            }
            set
            {
                _tblcod = value;
            }
        }
        public string FldCod
        {
            get
            {
                return _fldcod;
            }
            set
            {
                _fldcod = value;
            }
        }
        public string EditType
        {
            get
            {
                return _edittype;
            }
            set
            {
                _edittype = value;
            }
        }
        public string FldTyp
        {
            get
            {
                return _fldtyp;
            }
            set
            {
                _fldtyp = value;
            }
        }
        public string IsMust
        {
            get
            {
                return _ismust;
            }
            set
            {
                _ismust = value;
            }
        }
        public string IsSingle
        {
            get
            {
                return _issingle;
            }
            set
            {
                _issingle = value;
            }
        }
        public string Dmgrp
        {
            get
            {
                return _dmgrp;
            }
            set
            {
                _dmgrp = value;
            }
        }
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
        public string TemplateName
        {
            get { return _tempName; }
            set { _tempName = value; }
        }
        public ArrayList ChildConfig
        {
            get { return _childconfig; }
            set { _childconfig = value; }
        }
        public int FldLen
        {
            get
            {
                return _fldlen;
            }
            set
            {
                _fldlen = value;
            }
        }
        public string AutoCalacuteField
        {
            get
            {
                return _autoCalacuteField;
            }
            set
            {
                _autoCalacuteField = value;
            }
        }
        public string ValSQL
        {
            get
            {
                return _valsql;
            }
            set
            {
                _valsql = value;
            }
        }
        public string FldValue
        {
            get
            {
                return _fldval;
            }
            set
            {
                _fldval = value;
            }
        }
        public string FldValueDmcpt
        {
            get
            {
                return _fldvaldmcpt;
            }
            set
            {
                _fldvaldmcpt = value;
            }
        }
        public string LinkFields
        {
            get
            {
                return _linkfields;
            }
            set
            {
                _linkfields = value;
            }
        }
 
        /// <summary>
        /// LoadConfig reads no instance state, so an instance made with this constructor is enough
        /// to run it.
        /// </summary>
        public RMBWeiHuConfig()
        { 
        
        }
        public RMBWeiHuConfig(string name, string attname, string tblcod, string fldcod, string edittype)
        {
            this.Name = name;
            this.AttName = attname;
            this.TblCod = tblcod;
            this.FldCod = fldcod;
            this.EditType = edittype;
        }
        /// <summary>
        /// Used for autoload children. EditType keeps its default of "field".
        /// </summary>
        public RMBWeiHuConfig(string name, string attname, string tblcod, string fldcod)
        {
            this.Name = name;
            this.AttName = attname;
            this.TblCod = tblcod;
            this.FldCod = fldcod;
        }
        /// <summary>
        /// Used for top-level Field elements. TblCod and FldCod stay empty unless the XML supplies
        /// them.
        /// </summary>
        public RMBWeiHuConfig(string name, string attname, string edittype)
        {
            this.Name = name;
            this.AttName = attname;
            this.EditType = edittype;
        }
        /// <summary>
        /// Builds the attname-to-config Hashtable and stores it in the session, not on this
        /// instance. Any exception drops the session entry and is not rethrown, so the next call
        /// tries again from scratch.
        /// </summary>
        public void LoadConfig()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;

            // The relative path is appended directly to the base directory string, and no
            // separator is added between them.
            string xmlpath = "modules\\gbxxgl\\view\\xinxiweihu\\RMBWeiHu\\data\\config.xml";
            xmlpath = baseDir + xmlpath;
            XmlDocument doc = new XmlDocument();
            ArrayList alRet = new ArrayList();
            Hashtable ht = new Hashtable();
            try
            {
                // Once the table is cached, edits to config.xml take effect only after this
                // session entry is cleared or a new session starts.
                if (HttpContext.Current.Session["htRMBWeiHuConfig"] == null)
                {
                    doc.Load(xmlpath);
                    // Only Field elements directly under the formate root are read.
                    XmlNodeList nodeList = doc.SelectNodes("formate/Field");
                    DataTable dt = null;
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlNode nowNode = nodeList[i];
                        if (nowNode != null)
                        {
                            // name, attname and edittype are read without null checks. If any of
                            // them is missing, the resulting exception aborts the whole load.
                            string name = nowNode.Attributes["name"].Value;
                            string attname = nowNode.Attributes["attname"].Value;
                            string edittype = nowNode.Attributes["edittype"].Value;
                            RMBWeiHuConfig rConfig = new RMBWeiHuConfig(name, attname, edittype);
                            // Optional attributes replace the defaults only when they are present
                            // on the element.
                            if (nowNode.Attributes["tblcod"] != null) rConfig.TblCod = nowNode.Attributes["tblcod"].Value.ToString();
                            if (nowNode.Attributes["fldcod"] != null) rConfig.FldCod = nowNode.Attributes["fldcod"].Value.ToString();
                            if (nowNode.Attributes["fldtyp"] != null) rConfig.FldTyp = nowNode.Attributes["fldtyp"].Value.ToString();
                            if (nowNode.Attributes["dmgrp"] != null) rConfig.Dmgrp = nowNode.Attributes["dmgrp"].Value.ToString();
                            if (nowNode.Attributes["ismust"] != null) rConfig.IsMust = nowNode.Attributes["ismust"].Value.ToString();
                            if (nowNode.Attributes["url"] != null) rConfig.URL = nowNode.Attributes["url"].Value.ToString();
                            if (nowNode.Attributes["autoCalacuteField"] != null) rConfig.AutoCalacuteField = nowNode.Attributes["autoCalacuteField"].Value.ToString();
                            if (nowNode.Attributes["valsql"] != null) rConfig.ValSQL = nowNode.Attributes["valsql"].Value.ToString();
                            if (nowNode.Attributes["tempName"] != null) rConfig.TemplateName = nowNode.Attributes["tempName"].Value.ToString();


                            // For autoload fields, every CField child must carry name, attname,
                            // tblcod and fldcod attributes.
                            if (edittype == "autoload")
                            {
                                XmlNodeList cList = nowNode.SelectNodes("CField");
                                foreach (XmlNode cNode in cList)
                                {
                                    string cname = cNode.Attributes["name"].Value;
                                    string cattname = cNode.Attributes["attname"].Value;
                                    string ctblcod = cNode.Attributes["tblcod"].Value;
                                    string cfldcod = cNode.Attributes["fldcod"].Value;

                                    RMBWeiHuConfig crConfig = new RMBWeiHuConfig(cname, cattname, ctblcod, cfldcod);
                                    if (cNode.Attributes["linkfields"] != null) crConfig.LinkFields = cNode.Attributes["linkfields"].Value.ToString();
                                    
                                    // Only fldcod filters the query. issingle becomes 1 or 0 from
                                    // IsSingleRecord, and the rows are ordered by tblcod, so if a
                                    // code exists in tables A02 and A01, the A01 row is the one
                                    // used below.
                                    string sql = "select distinct (case when t.IsSingleRecord=1 then 1 else 0 end) as issingle, f.fldcod,f.tblcod,f.dmgrp,f.fldcpt,f.displaywidth,f.fldtyp from s_fieldsdefine f inner join s_infsetdefine t on t.tblcod=f.tblcod where f.fldcod='{0}' order by f.tblcod,f.fldcod ";
                                    // The field code is placed inside the quoted literal of the
                                    // query text.
                                    sql = string.Format(sql, cfldcod);
                                    dt = DataSource.ExecuteQuery(sql);
                                    // When no definition row exists, the child keeps its defaults:
                                    // FldLen 0, FldTyp "C" and IsSingle "1".
                                    if (dt.Rows.Count > 0)
                                    {
                                        DataRow dr = dt.Rows[0];
                                        // Appending "" turns DBNull into an empty string.
                                        // int.Parse on displaywidth throws if that column is null
                                        // or not numeric, which aborts the whole load.
                                        crConfig.Dmgrp = dr["dmgrp"] + "";
                                        crConfig.FldLen = int.Parse(dr["displaywidth"].ToString());
                                        crConfig.FldTyp = dr["fldtyp"] + "";
                                        crConfig.IsSingle = dr["issingle"] + "";
                                    }
                                    // IsMust is read only from the XML and is never taken from the
                                    // definition row.
                                    if (cNode.Attributes["ismust"] != null) crConfig.IsMust = cNode.Attributes["ismust"].Value.ToString();

                                    rConfig.ChildConfig.Add(crConfig);
                                }
                            }
                            // For inputtemplate fields, each CTemplate child needs name and url
                            // attributes. sourceurl is optional.
                            if (edittype == "inputtemplate")
                            {
                                XmlNodeList cList = nowNode.SelectNodes("CTemplate");
                                foreach (XmlNode cNode in cList)
                                {
                                    string cname = cNode.Attributes["name"].Value;
                                    string curl = cNode.Attributes["url"].Value;
                                    string sourceUrl = "";
                                    if (cNode.Attributes["sourceurl"] != null) sourceUrl = cNode.Attributes["sourceurl"].Value;
                                    RMBTemplate template = new RMBTemplate(curl, cname);
                                    // An empty or missing sourceurl returns "" without a query.
                                    // Otherwise the value is a URL chosen for the current user and
                                    // node.
                                    string UtilUrl = template.GetDefaultSourceUrl(sourceUrl);
                                    template.SourceUrl = UtilUrl;
                                    rConfig.ChildConfig.Add(template);
                                }
                            }

                            // Hashtable.Add throws on a repeated attname, so a duplicate key in
                            // the XML discards everything loaded so far.
                            ht.Add(attname, rConfig);
                        }
                    }
                    // The table is stored only after every element has been processed, so the
                    // session never holds a partly built table.
                    HttpContext.Current.Session.Remove("htRMBWeiHuConfig");
                    HttpContext.Current.Session["htRMBWeiHuConfig"] = ht;
                }
            }
            catch (Exception er)
            {
                // After a failure the session has no configuration entry, and the caller gets no
                // exception.
                HttpContext.Current.Session.Remove("htRMBWeiHuConfig");
            }
        }
    }

    /// <summary>
    /// 运行结果对象
    /// </summary>
    public class ExcuteResult
    {
        /// <summary>
        /// Mess, Detail and BackVal start as empty strings and never as null.
        /// </summary>
        private string _mess="";
        private string _detail="";
        private string _backval="";
        /// <summary>
        /// A result made with the parameterless constructor reports success, with ErrorCode 0,
        /// until a caller changes it.
        /// </summary>
        private bool _isok = true;
        private int _errorCode = 0;
        public string Mess
        {
            get
            {
                return _mess;
            }
            set
            {
                _mess = value;
            }
        }
        public string Detail
        {
            get
            {
                return _detail;
            }
            set
            {
                _detail = value;
            }
        }
        public string BackVal
        {
            get
            {
                return _backval;
            }
            set
            {
                _backval = value;
            }
        }
        public bool IsOk
        {
            get
            {
                return _isok;
            }
            set
            {
                _isok = value;
            }
        }
        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
            set
            {
                _errorCode = value;
            }
        }
        /// <summary>
        /// Detail, BackVal and ErrorCode keep their defaults here.
        /// </summary>
        public ExcuteResult(string mess,bool isok)
        {
            this.Mess = mess;
            this.IsOk = isok;
        }
        public ExcuteResult()
        { }
    }
    /// <summary>
    /// 人名币维护中的模板
    /// </summary>
    public class RMBTemplate
    {
        /// <summary>
        /// TemplateURL and TemplateName come from the constructor. SourceUrl is set later from
        /// GetDefaultSourceUrl.
        /// </summary>
        private string _url = "";
        private string _tempName = "";
        private string _sourceUrl = "";
        public string TemplateURL
        {
            get { return _url; }
            set { _url = value; }
        }
        public string TemplateName
        {
            get { return _tempName; }
            set { _tempName = value; }
        }
        public string SourceUrl
        {
            get { return _sourceUrl; }
            set { _sourceUrl = value; }
        }
        /// <summary>
        /// 获取当前用户、节点下的模板(优先取系统方案中的数据)
        /// </summary>
        /// <param name="oldsource">老人才测评工具从数据库中获取的</param>
        /// <returns></returns>
        public string GetDefaultSourceUrl(string oldsource)
        {
            // The result stays "" when oldsource is empty or neither query returns a row.
            string ret = "";
            if (oldsource != "")
            {
                // Turns a pipe-separated list into quoted IN-list items, for example a.aspx|b.aspx
                // becomes 'a.aspx','b.aspx'.
                string srcWhere = "'" + oldsource.Replace("|", "','") + "'";
                //首先查询系统方案中模板的数据
                string strSql = @"select distinct t.inputtemplateid,t.url,t.templateName from S_SCHEME_NODE_R nr
                    inner join S_SCHEME_POINT_RESOURCE_R pr on pr.RID=nr.POINT_RESOURCE
                    inner join S_SCHEME_POINT p on p.ID=pr.POINTID
                    inner join S_SCHEME_RESOURCE r on r.ID=pr.RESOURCEID
                    inner join s_Input_Template t on t.InputTemplateID=r.id
                    where r.TYPE='0001' and p.ID='3F3B9CCE-2D61-4860-89FB-BB31B97DB585' and p.SYSTEMID='1011'
                    and nr.NODEID='{0}' and t.url in ({1});";
                // The node id fills {0} of the scheme query, which is also restricted by fixed
                // type, point and system literals, and the URL list fills {1}.
                string nodeid = UserRight.GetNodeId();
                strSql = string.Format(strSql, nodeid, srcWhere);
                DataTable dt = DataSource.ExecuteQuery(strSql);
                // The user id fills {0} of the second query, which finds templates linked to the
                // user through the user's roles.
                string userid = UserRight.GetUserId();
                //在查询用户自定义模板的数据
                strSql = @"select distinct t.inputtemplateid,t.url,t.templateName from BAP_Role_Input_Template_R btur
                    inner join BAP_ROLE br on br.Role_ID=btur.RoleID
                    inner join bap_user_role bur on bur.Role_ID=br.Role_ID
                    inner join bap_user bu on bu.User_ID= bur.User_ID
                    inner join s_Input_Template t on t.InputTemplateID=btur.InputTemplateID
                    where bu.User_ID='{0}' and t.url in ({1});";
                strSql = string.Format(strSql, userid, srcWhere);
                // Both queries always run, even though the scheme result is used only when the
                // user query is empty.
                DataTable dtUser = DataSource.ExecuteQuery(strSql);
                //优先使用用户自定义模板
                if (dtUser.Rows.Count > 0)
                {
                    // A template reached through the user's roles wins over the node's scheme
                    // template. Neither query has an ORDER BY, so which row comes first is not
                    // fixed when several match.
                    ret = dtUser.Rows[0]["url"] + "";
                }
                else
                {
                    // Falls back to the first scheme template for the node, or "" when none
                    // matches.
                    if (dt.Rows.Count > 0) ret = dt.Rows[0]["url"] + "";
                }
            }
            return ret;
        }
        /// <summary>
        /// SourceUrl stays empty until a caller sets it.
        /// </summary>
        public RMBTemplate(string url, string name)
        {
            this.TemplateName = name;
            this.TemplateURL = url;
        }
    }
    /// <summary>
    /// 人名币维护人员基本信息
    /// </summary>
    public class RMBPersonInfo
    {
        /// <summary>
        /// Every string getter below goes through DealSpecialString. Setters store raw text, and
        /// reads return it with single quotes doubled.
        /// </summary>
        private string _personid = "";
        private string _sfz = "";
        private string _xm="";
        private string _xb="";
        private string _mz="";
        private string _cjgzsj="";
        private string _zc="";
        /// <summary>
        /// Fields without initializers start as null, but their getters return "" because
        /// DealSpecialString maps null to "".
        /// </summary>
        private string _chukuyuanyin;
        private string _gblb="";
        private string _hyzk="";
        /// <summary>
        /// Null until a caller assigns a list. The getter returns the list as stored, with no
        /// escaping.
        /// </summary>
        private IList _jtcylist = null;
        private string _chushengriqi = "";
        private string _shijizhongdianrenwu_beizhu;
        private string _jiankang;
        private string _jiankang_buchong;
        private string _xianrenzhiwu = "";
        private string _zhuanyejishuzhiwu = "";
        private string _jiankang_hidden = "";
        private string _quanrizhi_xueli = "";
        private string _quanrizhi_xuewei = "";
        private string _zaizhi_xueli = "";
        private string _zaizhi_xuewei = "";
        private string _quanrizhi_xueli_hidden = "";
        private string _quanrizhi_xuewei_hidden = "";
        private string _zaizhi_xueli_hidden = "";
        private string _zaizhi_xuewei_hidden = "";
        private string _quanrizhi_biyeyuanxiao = "";
        private string _zaizhi_biyeyuanxiao = "";
        private string _jiangchengqingkuang = "";
        private string _zhiwucengci = "";
        private string _zhiwucengci_hidden = "";
        private string _cengcinianyue = "";
 
        private string mingzu_hidden;
        private string xingbie_hidden;
        private string gblb_hidden;
        private string jk_hidden;
        private string hyzk_hidden;
        private string jianliinfo;
        /// <summary>
        /// The update flags default to false and are plain bools with no escaping.
        /// </summary>
        private bool updatea01;
        private bool isupdatebjja16;
        private bool isupdatea36;
        private string _jiguan;
        private string _jiguan_hidden;
        private string _chushengdi;
        private string _chushengdi_hidden;
        private string _renzhizhuangtai;
        private string _renzhizhuangtai_hidden;
        private string shuxilingyu;
        private string shuxilingyu_beizhu;
        private string qiaodeshenfen;
        private string jiceng_nianshu;
        private string jiceng_yueshu;
        private string a0193;
        private string a0193C;
        private string jiangli_1;
        private string jiangli_2;
        private string jiangli_3;
        private string jiangli_4;
        private string jiangli_5;
        private string jiangli_6;
        private string jiangli_else;
        private string niandukaohe;


        /// <summary>
        /// 处理单引号等特殊字符
        /// </summary>
        /// <param name="oldString">原始字符串</param>
        /// <returns>处理后的字符串</returns>
        private string DealSpecialString(string oldString)
        {
            // Returns "" for null or empty input.
            string ret = "";
            if (!string.IsNullOrEmpty(oldString))
            {
                // Doubles each single quote, so O'Neil becomes O''Neil. Because this happens on
                // every read, assigning a getter's value back to its setter doubles again, and a
                // second read gives O''''Neil.
                ret = System.Text.RegularExpressions.Regex.Replace(oldString, "'", "''");
            }
            return ret;
        }


        
        public string PersonID
        {
            get
            {
                return DealSpecialString(_personid);
            }
            set
            {
                _personid = value;
            }
        }
        public string SFZ
        {
            get
            {
                return DealSpecialString(_sfz);
            }
            set
            {
                _sfz = value;
            }
        }
        public string XM
        {
            get
            {
                return DealSpecialString(_xm);
            }
            set
            {
                _xm = value;
            }
        }
        public string XB
        {
            get
            {
                return DealSpecialString(_xb);
            }
            set
            {
                _xb = value;
            }
        }
        public string MZ
        {
            get
            {
                return DealSpecialString(_mz);
            }
            set
            {
                _mz = value;
            }
        }
        public string CJGZSJ
        {
            get
            {
                return DealSpecialString(_cjgzsj);
            }
            set
            {
                _cjgzsj = value;
            }
        }
        public string ZC
        {
            get
            {
                return DealSpecialString(_zc);
            }
            set
            {
                _zc = value;
            }
        }
        public string gblb
        {
            get
            {
                return DealSpecialString(_gblb);
            }
            set
            {
                _gblb = value;
            }
        }
        public string hyzk
        {
            get
            {
                return DealSpecialString(_hyzk);
            }
            set
            {
                _hyzk = value;
            }
        }
        /// <summary>
        /// Unlike the string properties, this getter returns the stored list itself.
        /// </summary>
        public IList jtcyList
        {
            set { _jtcylist = value; }
            get { return _jtcylist; }
        }
        public string chushengriqi
        {
            set { _chushengriqi = value; }
            get { return DealSpecialString(_chushengriqi); }
        }

        public string jiankang_buchong
        {
            set { _jiankang_buchong = value; }
            get { return DealSpecialString(_jiankang_buchong); }
        }
        public string jiankang
        {
            set { _jiankang = value; }
            get { return DealSpecialString(_jiankang); }
        }

        //-事迹重点人物备注
        public string shijizhongdianrenwu_beizhu
        {
            set { _shijizhongdianrenwu_beizhu = value; }
            get { return DealSpecialString(_shijizhongdianrenwu_beizhu); }
        }
        public string chukuyuanyin
        {
            set
            {
                _chukuyuanyin = value;
            }
            get {
               return DealSpecialString(_chukuyuanyin);
            }
        }
        /// <summary>
        /// Plain flag with no escaping, false by default.
        /// </summary>
        public bool IsUpdateA36
        {
            set { isupdatea36 = value; }
            get { return isupdatea36; }
        }
        /// <summary>
        /// 名族隐藏值
        /// </summary>
        public string mingzu_Hidden
        {
            get 
            {
                return DealSpecialString(mingzu_hidden);
             }
            set { mingzu_hidden = value; }
        }
        /// <summary>
        /// 性别隐藏值
        /// </summary>
        public string xingbie_Hidden
        {
            get
            {
                return DealSpecialString(xingbie_hidden);
            }
            set { xingbie_hidden = value; }
        }
        /// <summary>
        /// 干部类别隐藏值
        /// </summary>
        public string gblb_Hidden
        {
            get
            {
                return DealSpecialString(gblb_hidden);
            }
            set { gblb_hidden = value; }
        }
        /// <summary>
        /// 健康状况隐藏值
        /// </summary>
        public string jk_Hidden
        {
            get
            {
                return DealSpecialString(jk_hidden);
            }
            set { jk_hidden = value; }
        }
        /// <summary>
        /// 婚姻状况隐藏值
        /// </summary>
        public string hyzk_Hidden
        {
            get
            {
                return DealSpecialString(hyzk_hidden);
            }
            set { hyzk_hidden = value; }
        }
        /// <summary>
        /// Plain flag, false by default.
        /// </summary>
        public bool isUpdateA01
        {
            get { return updatea01; }
            set { updatea01 = value; }
        }
        /// <summary>
        /// Plain flag, false by default.
        /// </summary>
        public bool isUpdateBJJA16
        {
            get { return isupdatebjja16; }
            set { isupdatebjja16 = value; }
        }
        /// <summary>
        /// 简历信息
        /// </summary>
        public string jianliInfo
        {
            // The only string property here that returns the raw stored value, which can be null,
            // without quote doubling.
            get { return jianliinfo; }
            set { jianliinfo = value; }
        }
        #region 基本信息关键日期表单

        /// <summary>
        /// 籍贯
        /// </summary>
        public string jiguan
        {
            get { return DealSpecialString(_jiguan); }
            set { _jiguan = value; }
        }
        /// <summary>
        /// 籍贯
        /// </summary>
        public string jiguan_hidden
        {
            get { return DealSpecialString(_jiguan_hidden); }
            set { _jiguan_hidden = value; }
        }
        /// <summary>
        /// 出生地
        /// </summary>
        public string chushengdi
        {
            get { return DealSpecialString(_chushengdi); }
            set { _chushengdi = value; }
        }
        /// <summary>
        /// 出生地
        /// </summary>
        public string chushengdi_hidden
        {
            get { return DealSpecialString(_chushengdi_hidden); }
            set { _chushengdi_hidden = value; }
        }
        /// <summary>
        /// 人员状态
        /// </summary>
        public string renzhizhuangtai
        {
            get { return DealSpecialString(_renzhizhuangtai); }
            set { _renzhizhuangtai = value; }
        }
        /// <summary>
        /// 人员状态隐藏值
        /// </summary>
        public string renzhizhuangtai_hidden
        {
            get { return DealSpecialString(_renzhizhuangtai_hidden); }
            set { _renzhizhuangtai_hidden = value; }
        }
        /// <summary>
        /// 是否兼任现任专技职务
        /// </summary>
        public string xianrenzhiwu
        {
            get { return DealSpecialString(_xianrenzhiwu); }
            set { _xianrenzhiwu = value; }
        }
        /// <summary>
        /// 是否兼任专业技术现有职务
        /// </summary>
        public string zhuanyejishuzhiwu
        {
            get { return DealSpecialString(_zhuanyejishuzhiwu); }
            set { _zhuanyejishuzhiwu = value; }
        }
        /// <summary>
        /// 健康隐藏变量
        /// </summary>
        public string jiankang_hidden
        {
            get { return DealSpecialString(_jiankang_hidden); }
            set { _jiankang_hidden = value; }
        }
        /// <summary>
        /// 全日制学历
        /// </summary>
        public string quanrizhi_xueli
        {
            get { return DealSpecialString(_quanrizhi_xueli); }
            set { _quanrizhi_xueli = value; }
        }
        /// <summary>
        /// 全日制学位
        /// </summary>
        public string quanrizhi_xuewei
        {
            get { return DealSpecialString(_quanrizhi_xuewei); }
            set { _quanrizhi_xuewei = value; }
        }
        /// <summary>
        /// 在职学历
        /// </summary>
        public string zaizhi_xueli
        {
            get { return DealSpecialString(_zaizhi_xueli); }
            set { _zaizhi_xueli = value; }
        }
        /// <summary>
        /// 在职学位
        /// </summary>
        public string zaizhi_xuewei
        {
            get { return DealSpecialString(_zaizhi_xuewei); }
            set { _zaizhi_xuewei = value; }
        }
        /// <summary>
        /// 全日制学历隐藏变量
        /// </summary>
        public string quanrizhi_xueli_hidden
        {
            get { return DealSpecialString(_quanrizhi_xueli_hidden); }
            set { _quanrizhi_xueli_hidden = value; }
        }
        /// <summary>
        /// 全日制学位隐藏变量
        /// </summary>
        public string quanrizhi_xuewei_hidden
        {
            get { return DealSpecialString(_quanrizhi_xuewei_hidden); }
            set { _quanrizhi_xuewei_hidden = value; }
        }
        /// <summary>
        /// 在职学历隐藏变量
        /// </summary>
        public string zaizhi_xueli_hidden
        {
            get { return DealSpecialString(_zaizhi_xueli_hidden); }
            set { _zaizhi_xueli_hidden = value; }
        }
        /// <summary>
        /// 在职学位隐藏变量
        /// </summary>
        public string zaizhi_xuewei_hidden
        {
            get { return DealSpecialString(_zaizhi_xuewei_hidden); }
            set { _zaizhi_xuewei_hidden = value; }
        }
        /// <summary>
        /// 全日制毕业院校
        /// </summary>
        public string quanrizhi_biyeyuanxiao
        {
            get { return DealSpecialString(_quanrizhi_biyeyuanxiao); }
            set { _quanrizhi_biyeyuanxiao = value; }
        }
        /// <summary>
        /// 在职毕业院校
        /// </summary>
        public string zaizhi_biyeyuanxiao
        {
            get { return DealSpecialString(_zaizhi_biyeyuanxiao); }
            set { _zaizhi_biyeyuanxiao = value; }
        }
        #endregion
        #region 基础分析表单
        public string Shuxilingyu
        {
            get { return DealSpecialString(shuxilingyu); }
            set { shuxilingyu = value; }
        }
        public string Shuxilingyu_beizhu
        {
            get { return DealSpecialString(shuxilingyu_beizhu); }
            set { shuxilingyu_beizhu = value; }
        }
        public string Qiaodeshenfen
        {
            get { return DealSpecialString(qiaodeshenfen); }
            set { qiaodeshenfen = value; }
        }
        public string Jiceng_nianshu
        {
            get { return DealSpecialString(jiceng_nianshu); }
            set { jiceng_nianshu = value; }
        }
        public string Jiceng_yueshu
        {
            get { return DealSpecialString(jiceng_yueshu); }
            set { jiceng_yueshu = value; }
        }
        public string A0193
        {
            get { return DealSpecialString(a0193); }
            set { a0193 = value; }
        }
        public string A0193C
        {
            get { return DealSpecialString(a0193C); }
            set { a0193C = value; }
        }
        public string jiangchengqingkuang
        {
            get { return DealSpecialString(_jiangchengqingkuang); }
            set { _jiangchengqingkuang = value; }
        }
        public string Jiangli_1
        {
            get { return DealSpecialString(jiangli_1); }
            set { jiangli_1 = value; }
        }
        public string Jiangli_2
        {
            get { return DealSpecialString(jiangli_2); }
            set { jiangli_2 = value; }
        }
        public string Jiangli_3
        {
            get { return DealSpecialString(jiangli_3); }
            set { jiangli_3 = value; }
        }
        public string Jiangli_4
        {
            get { return DealSpecialString(jiangli_4); }
            set { jiangli_4 = value; }
        }
        public string Jiangli_5
        {
            get { return DealSpecialString(jiangli_5); }
            set { jiangli_5 = value; }
        }
        public string Jiangli_6
        {
            get { return DealSpecialString(jiangli_6); }
            set { jiangli_6 = value; }
        }
        public string Jiangli_Else
        {
            get { return DealSpecialString(jiangli_else); }
            set { jiangli_else = value; }
        }
        public string Niandukaohe
        {
            get { return DealSpecialString(niandukaohe); }
            set { niandukaohe = value; }
        }

        #endregion
        public string zhiwucengci
        {
            get { return DealSpecialString(_zhiwucengci); }
            set { _zhiwucengci = value; }
        }
        public string zhiwucengci_hidden
        {
            get { return DealSpecialString(_zhiwucengci_hidden); }
            set { _zhiwucengci_hidden = value; }
        }
        public string cengcinianyue
        {
            get { return DealSpecialString(_cengcinianyue); }
            set { _cengcinianyue = value; }
        }

        /// <summary>
        /// Goes through the setters, so the raw id and name are stored and are escaped only when
        /// read.
        /// </summary>
        public RMBPersonInfo(string id, string xm)
        {
            this.PersonID = id;
            this.XM = xm;
        }
    }
    /// <summary>
    /// 家庭成员信息
    /// </summary>
    public class JTCYInfo
    {
        /// <summary>
        /// Most fields start as "". _order has no initializer and starts as null.
        /// </summary>
        private string _recordid = "";
        private string _chengwei = "";
        private string _xingming = "";
        private string _chushengriqi = "";
        private string _zhengzhimianmao = "";
        private string _gongzuodanweijizhiwu = "";
        private string _order;

        public string recordid
        {
            get 
            {
                // On the first read of an empty id, a new GUID is generated and kept, so later
                // reads return the same value. Setting it to "" again makes the next read produce
                // a different GUID. A null id stays null, because null is not equal to "".
                if (_recordid == "")
                {
                    _recordid = Guid.NewGuid().ToString();
                }

                return _recordid;
            }
            set { _recordid = value; }
        }
        public string chengwei
        {
            // The family-member properties return values unchanged, with no quote doubling.
            get { return _chengwei; }
            set { _chengwei = value; }
        }
        public string xingming
        {
            get { return _xingming; }
            set { _xingming = value; }
        }

        public string chushengriqi
        {
            get { return _chushengriqi; }
            set { _chushengriqi = value; }
        }
        public string zhengzhimianmao
        {
            get { return _zhengzhimianmao; }
            set { _zhengzhimianmao = value; }
        }
        public string gongzuodanweijizhiwu
        {
            get { return _gongzuodanweijizhiwu; }
            set { _gongzuodanweijizhiwu = value; }
        }

        public string order
        {
            get { return _order; }
            set { _order = value; }
        }

        public JTCYInfo()
        { 
        
        }
        /// <summary>
        /// Arguments go to title, name, birth date, political status and workplace in that order.
        /// rid is assigned last, and passing "" leaves the id to be generated on first read.
        /// </summary>
        public JTCYInfo(string cw,string name,string birth,string zzmm,string gzdwjzw,string rid)
        {
            this.chengwei = cw;
            this.xingming = name;
            this.chushengriqi = birth;
            this.zhengzhimianmao = zzmm;
            this.gongzuodanweijizhiwu = gzdwjzw;
            this.recordid = rid;
        }
    }
    /// <summary>
    /// 不占职表单
    /// </summary>
    public class BuZhanZhi
    { 
        /// <summary>
        /// Plain holder. Every value starts as "" and is returned unchanged.
        /// </summary>
        private string _b00="";
        private string _sfzz="";
        private string _bzzreason="";
        private string bzz_hidden = "";

        public string b00
        {
            get { return _b00; }
            set { _b00 = value; }
        }

        public string sfzz
        {
            get { return _sfzz; }
            set { _sfzz = value; }
        }

        public string bzzreason
        {
            get { return _bzzreason; }
            set { _bzzreason = value; }
        }

        public string bzz_Hidden
        {
            get { return bzz_hidden; }
            set { bzz_hidden=value; }
        }


        /// <summary>
        /// Leaves all four values as empty strings.
        /// </summary>
        public BuZhanZhi()
        { }
    }

}
#region 动作类


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 该类用于更新人员基本信息中的几个简单值
    /// </summary>
    public class UpdatePersonInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Read when the action object is constructed. If the session has no USER_ID, ToString on
        /// null throws before Execute runs.
        /// </summary>
        string userID = HttpContext.Current.Session["USER_ID"].ToString();
        /// <summary>
        /// 动作类执行方法
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // a00 is the person key and type picks the operation. Both are read through
            // WebCommon.GetContextValue.
            string a00 = WebCommon.GetContextValue(form, request, "a00");
            string type = WebCommon.GetContextValue(form, request, "type");
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            string userid = UserRight.GetUserId();
            // Every branch, including an unrecognised type, forwards to "success". An unrecognised
            // type puts nothing under "info".
            string backStr = "success";

            switch (type)
            {
                case "calculate":
                    // Recomputes A0201B, writes it back, and returns the computed text to the
                    // page.
                    string a0201b = Calculate_A0201B(a00);
                    form.Ctx.Put("info", a0201b);
                    break;
                case "save":
                    string save_a0201b = WebCommon.GetContextValue(form, request, "a0201b");
                    // The && short-circuits, so Save_A0201B runs only when the edit-right check
                    // returns 1. Otherwise "info" is false and the database is not touched.
                    bool ss = GetpersonRight(a00) == 1 && Save_A0201B(a00, save_a0201b);
                    form.Ctx.Put("info", ss);                    
                    break;
                case "get":
                    string get_a0201b = Get_A0201B(a00);
                    form.Ctx.Put("info", get_a0201b);
                    break;
            }


            return mapping.FindForward(backStr);
        }

        /// <summary>
        /// Gets the value from editXianRenZhiWuAction.updateA0201B, stores it in A01.A0201B, and
        /// returns it. Write failures are swallowed, so the caller gets the computed value even
        /// when the update did not happen.
        /// </summary>
        public string Calculate_A0201B(string strA00)
        { 
            string updateSql = editXianRenZhiWuAction.updateA0201B(strA00);

            // Appending "" turns null into an empty string before quotes are doubled, so a null
            // computed value is stored as ''.
            string retval = " UPDATE A01 SET A0201B='" + (updateSql + "").Replace("'", "''") + "' WHERE A00='" + (strA00 + "").Replace("'", "''") + "';  ";

            try
            {
                DataSource.ExecuteNonQuery(retval);
            }
            catch (System.Exception ex)
            {
                ;
            }
            return updateSql;
        }

        //保存任职信息
        public bool Save_A0201B(string stra00, string stra0201b)
        {
            // Reports false only when the update throws. An update that matches no row still
            // returns true.
            bool retVal = true;

            string sql = " update a01 set a0201b = '" + (stra0201b + "").Replace("'", "''") + "' where a00 = '" + (stra00 + "").Replace("'", "''") + "' ";

            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 获取人员的任职信息
        /// </summary>
        /// <param name="a00"></param>
        /// <returns></returns>
        public string Get_A0201B(string a00)
        {
            string retVal = "";

            // The person key is quoted with its single quotes doubled.
            string sql = " select a0201b from a01 where a00 = '" + (a00 + "").Replace("'", "''") + "' ";

            // Appending "" makes both a missing row and a null column come back as "".
            retVal = DataSource.ExecuteScalar(sql) + "";

            return retVal;
        }

        /// <summary>
        /// 得到客户端IP
        /// </summary>
        /// <returns></returns>
        public string GetIP()
        {
            // Tries the X-Forwarded-For header first, then REMOTE_ADDR, then UserHostAddress, and
            // falls back to a fixed all-zero string. A header holding several comma-separated
            // entries is returned as it is.
            string strIP = string.Empty;
            strIP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (strIP == null || strIP == string.Empty)
            {
                strIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (strIP == null || strIP == string.Empty)
                strIP = HttpContext.Current.Request.UserHostAddress;
            if (strIP == null || strIP == string.Empty)
            {
                return "0.0.0.0";
            }
            return strIP;
        }
        /// <summary>
        /// Returns 1 when the row set from UserRight.GetPersonEditRight contains the person's A00,
        /// and 0 otherwise. An empty id returns 0 without a query.
        /// </summary>
        private int GetpersonRight(string personID)
        {
            int ret = 0;
            if (personID != "")
            {
                string strSql = UserRight.GetPersonEditRight();
                // The full permission query runs and is then filtered in memory with
                // DataTable.Select, so its result must contain an A00 column.
                DataTable dt = DataSource.ExecuteQuery(strSql);
                DataRow[] drs = dt.Select("A00='" + personID + "'");
                if (drs.Length != 0) ret = 1;
            }
            return ret;
        }


    }
    /// <summary>
    /// 保存概览信息
    /// </summary>
    public class SaveGaiLanXinXiAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Shown in the alert unless the try block fails.
            string backVal = "保存成功！";
            // Values are read by position. The first nine posted keys must be, in order, id, name,
            // birthday, sex, nation, health, job year, job month and party year. With fewer keys,
            // the index error occurs outside the try block and is not caught.
            string[] keys = request.Form.AllKeys;
            string sID = request.Form[keys[0]] + "";
            string sName=request.Form[keys[1]] + "";
            string sBirthday = request.Form[keys[2]] + "";
            string sSex = request.Form[keys[3]] + "";
            string sNation = request.Form[keys[4]] + "";
            string sHealth = request.Form[keys[5]] + "";
            string sJobYear = request.Form[keys[6]] + "";
            string sJobMonth=request.Form[keys[7]] + "";
            string sPartyYear = request.Form[keys[8]] + "";
            try
            {
                // An empty id skips all writes and still reports the success message.
                if (sID!="")
                {
                        // Column mapping: name to A0101, birthday to A0104, sex to A0107, nation
                        // to A0117, job year to A0134, health to A0144, job month to A0111B and
                        // party year to A0114B. Each value has its single quotes doubled.
                        string upSql="update a01 set A0101='"+sName.Replace("'", "''")+"',A0104='"+sBirthday.Replace("'", "''")+"',A0107='"+sSex.Replace("'", "''")+"',A0117='"+sNation.Replace("'", "''")+"',A0134='"+sJobYear.Replace("'", "''")+"',A0144='"+sHealth.Replace("'", "''")+"',A0111B='"+sJobMonth.Replace("'", "''")+"',A0114B='"+sPartyYear.Replace("'", "''")+"' where A00='"+sID.Replace("'", "''")+"'";
                        DataSource.ExecuteNonQuery(upSql);
                        // The update has already run at this point. If the id is not a GUID, the
                        // constructor throws, the catch shows the error message, and the changed
                        // row stays changed.
                        Guid OprID = new Guid(sID);
                        SqlParameter[] paras = new SqlParameter[1];
                        paras[0] = new SqlParameter("@A00",OprID);
                        // Calls SynA01 with @A00 set to the person's GUID after the A01 update.
                        DataSource.ExecuteNonQuery("SynA01", paras);
                        form.Ctx.Put("pID", sID);
                        string[] nodes = new string[]{sID};
                        string tableName = "a01";
                        string[] sqls = new string[] { "SynA01 '" + paras + "'" };
                        EnumCommon.HandleTypes[] datatpes = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.UpdateSingle };
                        string memo = "信息概览保存:"+tableName;
                        // Passes the person id, table name, UpdateSingle type and memo to
                        // ObbevikCommon.DoObbevik. Because this runs inside the try block, a
                        // failure here also reports an error after the earlier writes have run.
                        ObbevikCommon.DoObbevik(nodes,tableName, null, datatpes, memo);
                }
            }
            catch(Exception er)
            { 
                backVal="保存出错!";
            }
            // The message is wrapped in an alert script for the "complate" view to pick up from
            // "forward".
            form.Ctx.Put("forward", "alert('" + backVal + "')");
            return mapping.FindForward("complate");
        }
        /// <summary>
        /// Takes "full date^year.month" input. Input without exactly one '^' is left unchanged. If
        /// the second part names the same year and month as the parsed first part, the result is
        /// the first date with dashes. Otherwise it is the second part with dots replaced by dashes
        /// plus "-1", or "" when the second part is empty.
        /// </summary>
        private void GetRightDate(ref string strDate)
        {
            string date = "";
            string newdate = "";
            if (strDate.Split(new char[] { '^' }).Length == 2)
            {
                if (strDate.Split(new char[] { '^' })[0] != "")
                {
                    // Convert.ToDateTime parses using the current culture, and the result is
                    // reformatted as yyyy.MM.dd so its first seven characters can be compared with
                    // the yyyy.MM second part.
                    date = Convert.ToDateTime(strDate.Split(new char[] { '^' })[0]).ToString("yyyy.MM.dd");
                }
                newdate = strDate.Split(new char[] { '^' })[1];
                if (newdate != date.Substring(0, 7))
                {
                    strDate = newdate == "" ? "" : newdate.Replace('.', '-') + "-1";
                }
                else
                {
                    strDate = date.Replace('.', '-');
                }
            }
        }
    }
}
#endregion
