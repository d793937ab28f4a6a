/*
 * Holds one person's record, with string fields plus a list of family members, and moves it
 * between four forms: a template Hashtable, an XML document, a quoted comma-separated string, and
 * a DataTable whose first row carries that string. GetPersonFromDataBase fills a new Person from
 * two SQL queries and a photo file. XMLToObject and DataTableToObject normalize names and dates on
 * the way in, using the static Format helpers and the nested TimeRule. The static ConfigInfo
 * fields are shared process-wide and supply the name separators and keyword list, so they must be
 * set before names are formatted. Both loaders append to List_JiaTingChengYuan, so each load needs
 * a fresh Person.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

using System.IO;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 类说明：本类为个人信息对象
    /// -----------对数据库的输出操作，结果对象，包括数据结构、静态空间和动态空间的内存释放
    /// </summary>
    public class Person
    {
        /// <summary>
        /// One entry of List_JiaTingChengYuan. Every field starts as "" so that the Length checks
        /// in the _OutPut getters and the comparisons in IsNULL work on a fresh member; assigning
        /// null to ChengWei or ZhengZhiMianMao makes the matching _OutPut getter throw.
        /// </summary>
        public class Person_FamilyMember
        {
            private string _ChengWei = "";
            private string _XingMing = "";
            private string _XingMing_Output = "";
            private string _ChuShengRiQi = "";
            private string _NianLing = "";
            private string _ZhengZhiMianMao = "";
            private string _GongZuoDanWeiJiZhiWu = "";

            public string ChengWei
            {
                get { return _ChengWei; }
                set { _ChengWei = value; }
            }
            public string ChengWei_OutPut
            {
                get
                {
                    // A four-character value is split into two lines of two characters, so "ABCD"
                    // becomes "AB\nCD" with a bare "\n". Any other length, including the empty
                    // string, is returned as it is.
                    if (this._ChengWei.Length == 4)
                    {
                        string s1 = this._ChengWei.Substring(0, 2);
                        string s2 = this._ChengWei.Substring(2);
                        return s1 + "\n" + s2;
                    }
                    else
                        return this._ChengWei;
                }
            }
            public string XingMing
            {
                get { return _XingMing; }
                set { _XingMing = value; }
            }
            public string XingMing_Output
            {
                get { return _XingMing_Output; }
                set { _XingMing_Output = value; }
            }

            public string ChuShengRiQi
            {
                get { return _ChuShengRiQi; }
                set { _ChuShengRiQi = value; }
            }
            public string NianLing
            {
                get { return _NianLing; }
                set { _NianLing = value; }
            }
            public string ZhengZhiMianMao
            {
                get { return _ZhengZhiMianMao; }
                set { _ZhengZhiMianMao = value; }
            }
            public string ZhengZhiMianMao_OutPut
            {
                get
                {
                    // Same two-by-two line split as ChengWei_OutPut, applied to ZhengZhiMianMao;
                    // only an exactly four-character value is broken.
                    if (this._ZhengZhiMianMao.Length == 4)
                    {
                        string s1 = this._ZhengZhiMianMao.Substring(0, 2);
                        string s2 = this._ZhengZhiMianMao.Substring(2);
                        return s1 + "\n" + s2;
                    }
                    else
                        return this._ZhengZhiMianMao;
                }
            }

            public string GongZuoDanWeiJiZhiWu
            {
                get { return _GongZuoDanWeiJiZhiWu; }
                set { _GongZuoDanWeiJiZhiWu = value; }
            }
            /// <summary>
            /// True only when all five of ChengWei, XingMing, ChuShengRiQi, ZhengZhiMianMao and
            /// GongZuoDanWeiJiZhiWu equal "". NianLing and XingMing_Output are not checked. A null
            /// field counts as filled because null == "" is false. GetPersonFromDataBase uses this
            /// to drop blank family rows.
            /// </summary>
            public bool IsNULL()
            {
                if (this._ChengWei == "" && 
                    this._XingMing == "" && this._ChuShengRiQi == "" && 
                    this._ZhengZhiMianMao == "" && this._GongZuoDanWeiJiZhiWu == "")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Puts two spaces between the characters of a two-character name, so "AB" becomes "A
            /// B". Names of any other length, including empty, come back unchanged.
            /// </summary>
            public string GetXingMing_Formatted()
            {
                string tmpStr = "";
                if (this._XingMing.Length == 2)
                {
                    tmpStr = this._XingMing.Substring(0, 1) + "  " + this._XingMing.Substring(1, 1);
                }
                else
                {
                    tmpStr = this._XingMing;
                }

                return tmpStr;
            }
            /// <summary>
            /// Returns true when strText contains any comma-separated keyword from
            /// ConfigInfo.Keyword_DepartFamilyMember; with "a,b" and the text "xbx", the second
            /// keyword hits. If the setting is "" or holds an empty entry such as "a,,b", Split
            /// yields an empty keyword, IndexOf("") returns 0, and every text matches.
            /// </summary>
            public static bool IsDepart(string strText)
            {
                string[] tmpArr = null;
                string keyword = ConfigInfo.Keyword_DepartFamilyMember;
                tmpArr = keyword.Split(',');

                foreach (string tmpstr in tmpArr)
                {
                    if (strText.IndexOf(tmpstr) >= 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Static settings shared by every Person in the process. Only a few have initializers; the
        /// rest start as null or 0 until assigned.
        /// </summary>
        public class ConfigInfo
        {
            public static string strLogInfo;
            public static string RMBType;
            public static string RMBDOCTEMP;
            public static string RMBDOCTemplates;
            public static int iViewCount;
            public static System.Collections.ArrayList Templates;
            public static string SupportInfo_PhoneNum = "";
            /// <summary>
            /// Separator that GetFormattedName writes in place of each accepted variant.
            /// </summary>
            public static char SeparatorForName_Standard = '·';
            /// <summary>
            /// Each character of this string counts as an accepted name separator and is replaced
            /// by SeparatorForName_Standard. The empty default replaces nothing.
            /// </summary>
            public static string SeparatorsForName_Accepted = "";
            /// <summary>
            /// Comma-separated keywords tested by Person_FamilyMember.IsDepart; an empty value
            /// makes every text match there.
            /// </summary>
            public static string Keyword_DepartFamilyMember = "";
            public static string MaxFileSize_Photo = "";
            public static string FontSize_Common;
            public static string FontSize_JianLi;
            public static string FontSize_JianLi_PX;
            public static System.Collections.Hashtable DocTemplate = new System.Collections.Hashtable();
            public static System.Collections.ArrayList PersonDoc = new System.Collections.ArrayList();
            public static System.IO.FileStream lic;
            public static string TemporaryPath;
            public static string CurrentExePath;
        }

        /// <summary>
        /// 记录主要成员及重要社会关系
        /// </summary>
        public List<Person_FamilyMember> List_JiaTingChengYuan;


        /// <summary>
        /// Fixed number of family-member slots that ObjectToString writes into each of its five
        /// '@'-joined lists. Members past the thirteenth are left out, and shorter lists are padded
        /// with empty slots, so each list always has twelve '@' separators.
        /// </summary>
        private static int _MaxCount_JiaTingZhuYaoChengYuanJiZhongYaoSheHuiGuanXi = 13;


        /// <summary>
        /// The backing fields start as "" so that concatenation and comparisons with "" behave on a
        /// fresh object. ClearObject later sets most of them to null, and after that the
        /// empty-string checks no longer match.
        /// </summary>
        private string _XingMing = "";//姓名
        private string _XingMing_Output = "";//姓名
        private string _XingBie = "";//性别
        private string _ShenFenZheng = "";//身份证
        private string _ChuShengNianYue = "";//出生年月        
        private string _ChuShengNianYue_Output = "";//出生年月
        private string _NianLing = "";//年龄
        /// <summary>
        /// _ZhaoPian holds the photo as Base64 text when GetPersonFromDataBase finds the image
        /// file; it travels through the XML form but not through the comma-separated string.
        /// </summary>
        private string _ZhaoPian = "";//照片
        private string _ZhaoPianLuJing = "";//照片
        private string _MinZu = "";//民族
        private string _JiGuan = "";//籍贯
        private string _ChuShengDi = "";//出生地
        private string _RuDangShiJian = "";//入党时间及民主党派
        private string _RuDangShiJian_Output = "";//入党时间及民主党派
        private string _CanJiaGongZuoShiJian = "";//参加工作时间
        private string _CanJiaGongZuoShiJian_Output = "";//参加工作时间
        private string _JianKangZhuangKuang = "";//健康状况
        private string _ZhuanYeJiShuZhiWu = "";//专业技术职务
        private string _ShuXiZhuanYeYouHeZhuanChang = "";//熟悉专业有何专长
        private string _QuanRiZhiJiaoYu_XueLi = "";//全日制教育学历        
        private string _QuanRiZhiJiaoYu_XueWei = "";//全日制教育学位
        /// <summary>
        /// The _Output fields hold display forms. GetPersonFromDataBase fills the education ones by
        /// turning each '#' of the packed pair into a CRLF.
        /// </summary>
        private string _QuanRiZhiJiaoYu_XueLiXueWei_Output = "";
        private string _QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = "";//全日制教育院校系专业
        private string _QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = "";//全日制教育院校系专业            
       
        private string _QuanRiZhiJiaoYu_BiYeYuanXiaoXi_Output = "";
        private string _ZaiZhiJiaoYu_XueLi = "";//在职教育学历
        private string _ZaiZhiJiaoYu_XueWei = "";//在职教育学位
        private string _ZaiZhiZhiJiaoYu_XueLiXueWei_Output = "";

        private string _ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = "";//在职教育院校系专业            
        private string _ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = "";//在职教育院校系专业
        private string _ZaiZhiJiaoYu_BiYeYuanXiaoXi_Output = "";
        private string _XianRenZhiWu = "";//现任职务
        private string _NiRenZhiWu = "";//拟任职务
        private string _NiMianZhiWu = "";//拟免职务
        private string _JianLi = "";
        private int _JianLi_IndentCharCount = 0;
        private string _JianLi_Output = "";
        private string _JiangChengQingKuang = "";//奖惩情况
        private string _NianDuKaoHeJieGuo = "";//年度考核结果
        private string _RenMianLiYou = "";//任免理由
        private string _ChengBaoDanWei = "";//呈报单位
        /// <summary>
        /// After the loaders run these through GetFormattedTimeStr, dotted or 年月日 input is stored
        /// as compact digits, such as "20000705". Text matching neither pattern is kept verbatim.
        /// </summary>
        private string _JiSuanNianLingShiJian = "";//计算年龄时间
        private string _TianBiaoShiJian = "";//填表时间
        private string _TianBiaoShiJian_Output = "";//填表时间
        private string _TianBiaoRen = "";//填表人
        private string _Version = "";

        #region 属性访问器
        public string XingMing
        {
            get { return _XingMing; }
            set { _XingMing = value; }
        }
        public string XingMing_Output
        {
            get { return _XingMing_Output; }
            set { _XingMing_Output = value; }
        }
        
        public string XingBie
        {
            get { return _XingBie; }
            set { _XingBie = value; }
        }
        public string ShenFenZheng
        {
            get { return _ShenFenZheng; }
            set { _ShenFenZheng = value; }
        }
        public string ChuShengNianYue
        {
            get { return _ChuShengNianYue; }
            set { _ChuShengNianYue = value; }
        }
        public string ChuShengNianYue_Output
        {
            get { return _ChuShengNianYue_Output; }
            set { _ChuShengNianYue_Output = value; }
        }
        public string NianLing
        {
            get { return _NianLing; }
            set { _NianLing = value; }
        }
        public string ZhaoPianLuJing
        {
            get { return _ZhaoPianLuJing; }
            set { _ZhaoPianLuJing = value; }
        }
        public string MinZu
        {
            get { return _MinZu; }
            set { _MinZu = value; }
        }
        public string JiGuan
        {
            get { return _JiGuan; }
            set { _JiGuan = value; }
        }
        public string ChuShengDi
        {
            get { return _ChuShengDi; }
            set { _ChuShengDi = value; }
        }
        public string RuDangShiJian
        {
            get { return _RuDangShiJian; }
            set { _RuDangShiJian = value; }
        }
        public string RuDangShiJian_Output
        {
            get { return _RuDangShiJian_Output; }
            set { _RuDangShiJian_Output = value; }
        }
        public string CanJiaGongZuoShiJian
        {
            get { return _CanJiaGongZuoShiJian; }
            set { _CanJiaGongZuoShiJian = value; }
        }
        public string CanJiaGongZuoShiJian_Output
        {
            get { return _CanJiaGongZuoShiJian_Output; }
            set { _CanJiaGongZuoShiJian_Output = value; }
        }
        public string JianKangZhuangKuang
        {
            get { return _JianKangZhuangKuang; }
            set { _JianKangZhuangKuang = value; }
        }
        public string ZhuanYeJiShuZhiWu
        {
            get { return _ZhuanYeJiShuZhiWu; }
            set { _ZhuanYeJiShuZhiWu = value; }
        }
        public string ShuXiZhuanYeYouHeZhuanChang
        {
            get { return _ShuXiZhuanYeYouHeZhuanChang; }
            set { _ShuXiZhuanYeYouHeZhuanChang = value; }
        }
        public string QuanRiZhiJiaoYu_XueLi
        {
            get { return _QuanRiZhiJiaoYu_XueLi; }
            set { _QuanRiZhiJiaoYu_XueLi = value; }
        }
        public string QuanRiZhiJiaoYu_XueWei
        {
            get { return _QuanRiZhiJiaoYu_XueWei; }
            set { _QuanRiZhiJiaoYu_XueWei = value; }
        }
        public string QuanRiZhiJiaoYu_XueLiXueWei_Output
        {
            get { return _QuanRiZhiJiaoYu_XueLiXueWei_Output; }
            set { _QuanRiZhiJiaoYu_XueLiXueWei_Output = value; }
        }
        public string QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi
        {
            get { return _QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi; }
            set { _QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = value; }
        }
        public string QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi
        {
            get { return _QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi; }
            set { _QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = value; }
        }
        public string QuanRiZhiJiaoYu_BiYeYuanXiaoXi_Output
        {
            get { return _QuanRiZhiJiaoYu_BiYeYuanXiaoXi_Output; }
            set { _QuanRiZhiJiaoYu_BiYeYuanXiaoXi_Output = value; }
        }
        public string ZaiZhiJiaoYu_XueLi
        {
            get { return _ZaiZhiJiaoYu_XueLi; }
            set { _ZaiZhiJiaoYu_XueLi = value; }
        }
        public string ZaiZhiJiaoYu_XueWei
        {
            get { return _ZaiZhiJiaoYu_XueWei; }
            set { _ZaiZhiJiaoYu_XueWei = value; }
        }
        public string ZaiZhiZhiJiaoYu_XueLiXueWei_Output
        {
            get { return _ZaiZhiZhiJiaoYu_XueLiXueWei_Output; }
            set { _ZaiZhiZhiJiaoYu_XueLiXueWei_Output = value; }
        }
        public string ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi
        {
            get { return _ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi; }
            set { _ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = value; }
        }
        public string ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi
        {
            get { return _ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi; }
            set { _ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = value; }
        }
        public string ZaiZhiJiaoYu_BiYeYuanXiaoXi_Output
        {
            get { return _ZaiZhiJiaoYu_BiYeYuanXiaoXi_Output; }
            set { _ZaiZhiJiaoYu_BiYeYuanXiaoXi_Output = value; }
        }
        public string XianRenZhiWu
        {
            get { return _XianRenZhiWu; }
            set { _XianRenZhiWu = value; }
        }
        public string NiRenZhiWu
        {
            get { return _NiRenZhiWu; }
            set { _NiRenZhiWu = value; }
        }
        public string NiMianZhiWu
        {
            get { return _NiMianZhiWu; }
            set { _NiMianZhiWu = value; }
        }
        public string JianLi
        {
            get { return _JianLi; }
            set { _JianLi = value; }
        }
        public int JianLi_IndentCharCount
        {
            get { return _JianLi_IndentCharCount; }
            set { _JianLi_IndentCharCount = value; }
        }
        public string JianLi_Output
        {
            get { return _JianLi_Output; }
            set { _JianLi_Output = value; }
        }
        public string JiangChengQingKuang
        {
            get { return _JiangChengQingKuang; }
            set { _JiangChengQingKuang = value; }
        }
        public string NianDuKaoHeJieGuo
        {
            get { return _NianDuKaoHeJieGuo; }
            set { _NianDuKaoHeJieGuo = value; }
        }
        public string RenMianLiYou
        {
            get { return _RenMianLiYou; }
            set { _RenMianLiYou = value; }
        }
        public string ChengBaoDanWei
        {
            get { return _ChengBaoDanWei; }
            set { _ChengBaoDanWei = value; }
        }
        public string JiSuanNianLingShiJian
        {
            get { return _JiSuanNianLingShiJian; }
            set { _JiSuanNianLingShiJian = value; }
        }
        public string TianBiaoShiJian
        {
            get { return _TianBiaoShiJian; }
            set { _TianBiaoShiJian = value; }
        }
        public string TianBiaoShiJian_Output
        {
            get { return _TianBiaoShiJian_Output; }
            set { _TianBiaoShiJian_Output = value; }
        }
        public string TianBiaoRen
        {
            get { return _TianBiaoRen; }
            set { _TianBiaoRen = value; }
        }
        public string ZhaoPian
        {
            get { return _ZhaoPian; }
            set { _ZhaoPian = value; }
        }
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        #endregion
        /// <summary>
        /// Only the family list needs creating, since the string fields already have initializers.
        /// Every converter and loader dereferences List_JiaTingChengYuan, so it must not be set to
        /// null afterwards.
        /// </summary>
        public Person()
        {
            try
            {
                this.List_JiaTingChengYuan = new List<Person_FamilyMember>();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 类型转换函数Person to Hashtable
        /// </summary>        
        public System.Collections.Hashtable GetPerson2Hash()
        {
            // Keys are template slot names. Hashtable.Add throws on a repeated key; the fixed keys
            // are all distinct and the family keys differ by member index, so no repeat arises.
            System.Collections.Hashtable hash = new System.Collections.Hashtable();

            hash.Add("ds.main1.0-1", this.XingMing);
            hash.Add("ds.main1.0-2", this.XingBie);
            // Birth value and age share one slot on two lines: "200007" and "(19岁)" give
            // "200007\r\n(19岁)". An empty NianLing still leaves the CRLF in place.
            string tmpChuShengNianYueNianLing = this.ChuShengNianYue + "\r\n" + this.NianLing;
            hash.Add("ds.main1.0-3", tmpChuShengNianYueNianLing);
            hash.Add("ds.main1.0-6", this.MinZu);
            hash.Add("ds.main1.0-4", this.JiGuan);
            hash.Add("ds.main1.0-5", this.ChuShengDi);
            hash.Add("ds.mainD.0-0", this.RuDangShiJian);
            hash.Add("ds.main1.0-13", this.CanJiaGongZuoShiJian);
            hash.Add("ds.main1.0-8", this.JianKangZhuangKuang);
            hash.Add("ds.main1.0-7", this.ZhuanYeJiShuZhiWu);
            hash.Add("ds.main1.0-15", this.ShuXiZhuanYeYouHeZhuanChang);
            // The four education slots each join two values with a bare "\n", unlike the "\r\n"
            // used for the birth slot. An empty half still leaves the newline, so two empty values
            // give "\n".
            string tmpQuanRiZhiJiaoYu_XueLiXueWei = this.QuanRiZhiJiaoYu_XueLi + "\n" + this.QuanRiZhiJiaoYu_XueWei;
            hash.Add("ds.main1.0-9", tmpQuanRiZhiJiaoYu_XueLiXueWei);
            string tmpQuanRiZhiJiaoYu_BiYeYuanXiaoXi = this.QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi + "\n" + this.QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi;
            hash.Add("ds.main1.0-11", tmpQuanRiZhiJiaoYu_BiYeYuanXiaoXi);
            string tmpZaiZhiJiaoYu_XueLiXueWei = this.ZaiZhiJiaoYu_XueLi + "\n" + this.ZaiZhiJiaoYu_XueWei;
            hash.Add("ds.main1.0-10", tmpZaiZhiJiaoYu_XueLiXueWei);
            string tmpZaiZhiJiaoYu_BiYeYuanXiaoXi = this.ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi + "\n" + this.ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi;
            hash.Add("ds.main1.0-12", tmpZaiZhiJiaoYu_BiYeYuanXiaoXi);
            hash.Add("ds.main1.0-17", this.XianRenZhiWu);
            hash.Add("ds.main1.0-19", this.NiRenZhiWu);
            hash.Add("ds.main1.0-20", this.NiMianZhiWu);
            hash.Add("ds.main2.0-0", this.JianLi);
            hash.Add("ds.mainC.0-0", this.JiangChengQingKuang);
            hash.Add("ds.main3.0-0", this.NianDuKaoHeJieGuo);
            hash.Add("ds.main1.0-18", this.RenMianLiYou);
            hash.Add("ds.main5.0-0", this.TianBiaoRen);
            // Each family member i gets five keys, ds.main4.i-0 through ds.main4.i-4; member 1's
            // GongZuoDanWeiJiZhiWu lands under "ds.main4.1-4". Every member in the list is
            // written, with no thirteen-slot cap, and slot 2 takes NianLing rather than
            // ChuShengRiQi.
            string strName = "ds.main4.";
            for (int i = 0; i < this.List_JiaTingChengYuan.Count; i++)
            {
                string tmpStr = i.ToString() + "-";
                string[] strArr = new string[5];
                for (int j = 0; j < 5; j++)
                {
                    string tmpStr2 = j.ToString();
                    strArr[j] = strName + tmpStr + tmpStr2;
                }
                Person_FamilyMember m = this.List_JiaTingChengYuan[i];
                hash.Add(strArr[0], m.ChengWei);
                hash.Add(strArr[1], m.XingMing);
                hash.Add(strArr[2], m.NianLing);
                hash.Add(strArr[3], m.ZhengZhiMianMao);
                hash.Add(strArr[4], m.GongZuoDanWeiJiZhiWu);
            }
            return hash;
        }
        /// <summary>
        /// 型转换函数Person to XmlDocument
        /// </summary>        
        public System.Xml.XmlDocument ObjectToXML()
        {
            // Builds a document with a utf-8 declaration and a single Person root. Each scalar
            // field becomes a child element whose text is the raw property value; CreateNode sets
            // it through InnerText, which escapes markup characters.
            System.Xml.XmlDocument retXmlDocument = new System.Xml.XmlDocument();
            System.Xml.XmlNode node_xmlDeclaration = retXmlDocument.CreateXmlDeclaration("1.0", "utf-8", "");
            retXmlDocument.AppendChild(node_xmlDeclaration);
            System.Xml.XmlNode node_Person = retXmlDocument.CreateElement("Person");
            retXmlDocument.AppendChild(node_Person);
            this.CreateNode(retXmlDocument, node_Person, "XingMing", this.XingMing);
            this.CreateNode(retXmlDocument, node_Person, "XingBie", this.XingBie);
            this.CreateNode(retXmlDocument, node_Person, "ChuShengNianYue", this.ChuShengNianYue);
            this.CreateNode(retXmlDocument, node_Person, "ShenFenZheng", this.ShenFenZheng);
            this.CreateNode(retXmlDocument, node_Person, "MinZu", this.MinZu);
            this.CreateNode(retXmlDocument, node_Person, "JiGuan", this.JiGuan);
            this.CreateNode(retXmlDocument, node_Person, "ChuShengDi", this.ChuShengDi);
            this.CreateNode(retXmlDocument, node_Person, "RuDangShiJian", this.RuDangShiJian);
            this.CreateNode(retXmlDocument, node_Person, "CanJiaGongZuoShiJian", this.CanJiaGongZuoShiJian);
            this.CreateNode(retXmlDocument, node_Person, "JianKangZhuangKuang", this.JianKangZhuangKuang);
            this.CreateNode(retXmlDocument, node_Person, "ZhuanYeJiShuZhiWu", this.ZhuanYeJiShuZhiWu);
            this.CreateNode(retXmlDocument, node_Person, "ShuXiZhuanYeYouHeZhuanChang", this.ShuXiZhuanYeYouHeZhuanChang);
            this.CreateNode(retXmlDocument, node_Person, "QuanRiZhiJiaoYu_XueLi", this.QuanRiZhiJiaoYu_XueLi);
            this.CreateNode(retXmlDocument, node_Person, "QuanRiZhiJiaoYu_XueWei", this.QuanRiZhiJiaoYu_XueWei);
            this.CreateNode(retXmlDocument, node_Person, "QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi", this.QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi);
            this.CreateNode(retXmlDocument, node_Person, "QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi", this.QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi);            
            this.CreateNode(retXmlDocument, node_Person, "ZaiZhiJiaoYu_XueLi", this.ZaiZhiJiaoYu_XueLi);
            this.CreateNode(retXmlDocument, node_Person, "ZaiZhiJiaoYu_XueWei", this.ZaiZhiJiaoYu_XueWei);
            this.CreateNode(retXmlDocument, node_Person, "ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi", this.ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi);
            this.CreateNode(retXmlDocument, node_Person, "ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi", this.ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi);            
            this.CreateNode(retXmlDocument, node_Person, "XianRenZhiWu", this.XianRenZhiWu);
            this.CreateNode(retXmlDocument, node_Person, "NiRenZhiWu", this.NiRenZhiWu);
            this.CreateNode(retXmlDocument, node_Person, "NiMianZhiWu", this.NiMianZhiWu);
            this.CreateNode(retXmlDocument, node_Person, "JianLi", this.JianLi);
            this.CreateNode(retXmlDocument, node_Person, "JiangChengQingKuang", this.JiangChengQingKuang);
            this.CreateNode(retXmlDocument, node_Person, "NianDuKaoHeJieGuo", this.NianDuKaoHeJieGuo);
            this.CreateNode(retXmlDocument, node_Person, "RenMianLiYou", this.RenMianLiYou);

            // The JiaTingChengYuan container is appended now, before its Item children exist. This
            // fixes its place between RenMianLiYou and ChengBaoDanWei in the output; the Items are
            // filled in further down.
            System.Xml.XmlNode node_List_JiaTingChengYuan = retXmlDocument.CreateNode(System.Xml.XmlNodeType.Element, "JiaTingChengYuan", null);
            node_Person.AppendChild(node_List_JiaTingChengYuan);

            this.CreateNode(retXmlDocument,
                node_Person, "ChengBaoDanWei", this.ChengBaoDanWei);
            this.CreateNode(retXmlDocument,
                node_Person, "JiSuanNianLingShiJian", this.JiSuanNianLingShiJian);
            // An empty TianBiaoShiJian is replaced by today's date in TimeRule format 3 (yyyyMMdd)
            // and stored back on the object, so exporting also changes the Person. A null value is
            // not replaced, because "" == null is false.
            if ("" == this.TianBiaoShiJian)
            {
                DateTime nowDateTime = DateTime.Now;
                TianBiaoShiJian = TimeRule.GetFormattedTimeStr(nowDateTime, 3);
            }
            this.CreateNode(retXmlDocument,
                node_Person, "TianBiaoShiJian", this.TianBiaoShiJian);
            this.CreateNode(retXmlDocument,
                node_Person, "TianBiaoRen", this.TianBiaoRen);


            // Each member becomes an Item with five children in a fixed order. NianLing is not
            // written here, and ChuShengRiQi is written as stored.
            for (int i = 0; i < this.List_JiaTingChengYuan.Count; i++)
            {
                System.Xml.XmlNode node_Item = retXmlDocument.CreateNode(System.Xml.XmlNodeType.Element, "Item", null);
                node_List_JiaTingChengYuan.AppendChild(node_Item);

                Person_FamilyMember p = this.List_JiaTingChengYuan[i];

                this.CreateNode(retXmlDocument, node_Item, "ChengWei", p.ChengWei);
                this.CreateNode(retXmlDocument, node_Item, "XingMing", p.XingMing);
                this.CreateNode(retXmlDocument, node_Item, "ChuShengRiQi", p.ChuShengRiQi);
                this.CreateNode(retXmlDocument, node_Item, "ZhengZhiMianMao", p.ZhengZhiMianMao);
                this.CreateNode(retXmlDocument, node_Item, "GongZuoDanWeiJiZhiWu", p.GongZuoDanWeiJiZhiWu);
            }
            // ZhaoPian and Version are appended after the family container, so they follow
            // JiaTingChengYuan inside Person.
            this.CreateNode(retXmlDocument,
                node_Person, "ZhaoPian", this.ZhaoPian);
            this.CreateNode(retXmlDocument,
                node_Person, "Version", this.Version);

            return retXmlDocument;
        }
        /// <summary>
        /// Creates an element with no namespace, sets its text, and appends it as the last child of
        /// parentNode. The call order in ObjectToXML therefore decides the element order.
        /// </summary>
        public void CreateNode(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNode parentNode, string name, string value)
        {
            System.Xml.XmlNode node = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, name, null);
            node.InnerText = value;
            parentNode.AppendChild(node);
        }
        /// <summary>
        /// 型转换函数XmlDocument to Person
        /// </summary>        
        public int XMLToObject(System.Xml.XmlDocument xmldoc)
        {
            // Always returns 0. A field that cannot be read shows up as an empty string rather
            // than as a return code.
            int retInt = 0;
            //解析XML，读取对象
            string tmpstr = "";
            DateTime t;
            // SelectSingleNode("Person") on the document finds the root element only when it is
            // named Person. Otherwise retXmlNode is null, every field read below comes back "",
            // and the SelectNodes call for the family items throws.
            System.Xml.XmlNode retXmlNode = xmldoc.SelectSingleNode("Person");
            // Single-line fields are read with allowEnter false, so CRLF pairs are removed. The
            // name is then passed through GetFormattedName with the configured separators.
            this._XingMing = this.GetXMLNodeInnerText(retXmlNode, "XingMing", false);
            this._XingMing = GetFormattedName(this._XingMing);
            this._XingBie = this.GetXMLNodeInnerText(retXmlNode, "XingBie", false);
            this._ChuShengNianYue = this.GetXMLNodeInnerText(retXmlNode, "ChuShengNianYue", false);
            // Birth values must be bare digits. Six digits are checked as the first of that month
            // and stored with "01" appended, so "200007" becomes "20000701". Eight digits are
            // checked as a full date. Any other length, or a value DateTime.TryParse rejects such
            // as "200013", is cleared to "".
            if (this._ChuShengNianYue.Length == 6)
            {
                tmpstr = ChuShengNianYue.Substring(0, 4) + "-" + ChuShengNianYue.Substring(4, 2) + "-01";
                if (!DateTime.TryParse(tmpstr, out t))
                {
                    this._ChuShengNianYue = "";
                }
                else
                {
                    this._ChuShengNianYue += "01";
                }
            }
            else if (this._ChuShengNianYue.Length == 8)
            {
                tmpstr = ChuShengNianYue.Substring(0, 4) + "-" + ChuShengNianYue.Substring(4, 2) + "-" + ChuShengNianYue.Substring(6, 2);
                if (!DateTime.TryParse(tmpstr, out t))
                {
                    this._ChuShengNianYue = "";
                }
            }
            else
            {
                this._ChuShengNianYue = "";
            }
            this._ShenFenZheng = this.GetXMLNodeInnerText(retXmlNode, "ShenFenZheng", false);
            this._MinZu = this.GetXMLNodeInnerText(retXmlNode, "MinZu", false);
            this._JiGuan = this.GetXMLNodeInnerText(retXmlNode, "JiGuan", false);
            this._ChuShengDi = this.GetXMLNodeInnerText(retXmlNode, "ChuShengDi", false);

            this._RuDangShiJian = this.GetXMLNodeInnerText(retXmlNode, "RuDangShiJian", false);
            // ASCII ';' becomes the full-width '；' before formatting, because
            // GetFormattedRuDangShiJian and the TimeRule helpers split only on the full-width
            // form.
            this._RuDangShiJian = this._RuDangShiJian.Replace(";", "；");
            this._RuDangShiJian = GetFormattedRuDangShiJian(this._RuDangShiJian);

            this._CanJiaGongZuoShiJian = this.GetXMLNodeInnerText(retXmlNode, "CanJiaGongZuoShiJian", false);

            // Unlike the birth value, this one first goes through GetFormattedTimeStr, so "2000.7"
            // becomes "200007" and then "20000701" below. A bare year "2000" stays four characters
            // long and is cleared.
            this._CanJiaGongZuoShiJian = GetFormattedTimeStr(this._CanJiaGongZuoShiJian);

            if (this._CanJiaGongZuoShiJian.Length == 6)
            {
                tmpstr = CanJiaGongZuoShiJian.Substring(0, 4) + "-" + CanJiaGongZuoShiJian.Substring(4, 2) + "-01";
                if (!DateTime.TryParse(tmpstr, out t))
                {
                    this._CanJiaGongZuoShiJian = "";
                }
                else
                {
                    this._CanJiaGongZuoShiJian += "01";
                }
            }
            else if (CanJiaGongZuoShiJian.Length == 8)
            {
                tmpstr = CanJiaGongZuoShiJian.Substring(0, 4) + "-" + CanJiaGongZuoShiJian.Substring(4, 2) + "-" + CanJiaGongZuoShiJian.Substring(6, 2);
                if (!DateTime.TryParse(tmpstr, out t))
                {
                    this._CanJiaGongZuoShiJian = "";
                }
            }
            else
            {
                this._CanJiaGongZuoShiJian = "";
            }



            this._JianKangZhuangKuang = this.GetXMLNodeInnerText(retXmlNode, "JianKangZhuangKuang", false);
            this._ZhuanYeJiShuZhiWu = this.GetXMLNodeInnerText(retXmlNode, "ZhuanYeJiShuZhiWu", false);
            this._ShuXiZhuanYeYouHeZhuanChang = this.GetXMLNodeInnerText(retXmlNode, "ShuXiZhuanYeYouHeZhuanChang", false);
            this._QuanRiZhiJiaoYu_XueLi = this.GetXMLNodeInnerText(retXmlNode, "QuanRiZhiJiaoYu_XueLi", false);
            this._QuanRiZhiJiaoYu_XueWei = this.GetXMLNodeInnerText(retXmlNode, "QuanRiZhiJiaoYu_XueWei", false);
            this._QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = this.GetXMLNodeInnerText(retXmlNode, "QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi", false);
            this._QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = this.GetXMLNodeInnerText(retXmlNode, "QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi", false);
            this._ZaiZhiJiaoYu_XueLi = this.GetXMLNodeInnerText(retXmlNode, "ZaiZhiJiaoYu_XueLi", false);
            this._ZaiZhiJiaoYu_XueWei = this.GetXMLNodeInnerText(retXmlNode, "ZaiZhiJiaoYu_XueWei", false);
            this._ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = this.GetXMLNodeInnerText(retXmlNode, "ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi", false);
            this._ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = this.GetXMLNodeInnerText(retXmlNode, "ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi", false);


            this._XianRenZhiWu = this.GetXMLNodeInnerText(retXmlNode, "XianRenZhiWu", false);
            this._NiRenZhiWu = this.GetXMLNodeInnerText(retXmlNode, "NiRenZhiWu", false);
            this._NiMianZhiWu = this.GetXMLNodeInnerText(retXmlNode, "NiMianZhiWu", false);
            // JianLi and the free-text fields after it use the default allowEnter true, so their
            // line breaks survive; only '~' and outer whitespace are removed.
            this._JianLi = this.GetXMLNodeInnerText(retXmlNode, "JianLi");
            this._JiangChengQingKuang = this.GetXMLNodeInnerText(retXmlNode, "JiangChengQingKuang");
            this._NianDuKaoHeJieGuo = this.GetXMLNodeInnerText(retXmlNode, "NianDuKaoHeJieGuo");
            this._RenMianLiYou = this.GetXMLNodeInnerText(retXmlNode, "RenMianLiYou");
            this._ChengBaoDanWei = this.GetXMLNodeInnerText(retXmlNode, "ChengBaoDanWei");
            this._JiSuanNianLingShiJian = this.GetXMLNodeInnerText(retXmlNode, "JiSuanNianLingShiJian", false);
            // These two dates are normalized but not length-checked. A value matching neither
            // pattern in GetFormattedTimeStr is kept verbatim.
            this._JiSuanNianLingShiJian = GetFormattedTimeStr(this._JiSuanNianLingShiJian);
            this._TianBiaoShiJian = this.GetXMLNodeInnerText(retXmlNode, "TianBiaoShiJian", false);
            this._TianBiaoShiJian = GetFormattedTimeStr(this._TianBiaoShiJian);
            this._TianBiaoRen = this.GetXMLNodeInnerText(retXmlNode, "TianBiaoRen", false);

            // Items are appended to whatever List_JiaTingChengYuan already holds, so calling this
            // on a filled Person doubles its members. Each member's date goes through the same
            // six- or eight-digit check as the birth value.
            System.Xml.XmlNodeList nodeList = retXmlNode.SelectNodes("JiaTingChengYuan/Item");
            for (int k = 0; k < nodeList.Count; k++)
            {
                System.Xml.XmlNode tmpNode = nodeList[k];

                Person_FamilyMember m = new Person_FamilyMember();

                m.ChengWei = this.GetXMLNodeInnerText(tmpNode, "ChengWei", false);
                m.XingMing = this.GetXMLNodeInnerText(tmpNode, "XingMing", false);
                m.ChuShengRiQi = this.GetXMLNodeInnerText(tmpNode, "ChuShengRiQi", false);

                if (m.ChuShengRiQi.Length == 6)
                {
                    tmpstr = m.ChuShengRiQi.Substring(0, 4) + "-" + m.ChuShengRiQi.Substring(4, 2) + "-01";
                    if (!DateTime.TryParse(tmpstr, out t))
                    {
                        m.ChuShengRiQi = "";
                    }
                    else
                    {
                        m.ChuShengRiQi += "01";
                    }
                }
                else if (m.ChuShengRiQi.Length == 8)
                {
                    tmpstr = m.ChuShengRiQi.Substring(0, 4) + "-" + m.ChuShengRiQi.Substring(4, 2) + "-" + m.ChuShengRiQi.Substring(6, 2);
                    if (!DateTime.TryParse(tmpstr, out t))
                    {
                        m.ChuShengRiQi = "";
                    }
                }
                else
                {
                    m.ChuShengRiQi = "";
                }
                m.ZhengZhiMianMao = this.GetXMLNodeInnerText(tmpNode, "ZhengZhiMianMao", false);
                m.GongZuoDanWeiJiZhiWu = this.GetXMLNodeInnerText(tmpNode, "GongZuoDanWeiJiZhiWu", false);

                this.List_JiaTingChengYuan.Add(m);
            }

            // ZhaoPian is read with line breaks kept; apart from '~' removal and trimming, Base64
            // text comes back as written.
            this.ZhaoPian = this.GetXMLNodeInnerText(retXmlNode, "ZhaoPian");
            this.Version = this.GetXMLNodeInnerText(retXmlNode, "Version");
            return retInt;
        }

        /// <summary>
        /// Reads the text of the first child matching childNodeName, drops every '~', and trims.
        /// With allowEnter false it also drops CRLF pairs, while a lone '\n' stays. A missing child
        /// or a null parent throws inside the try and is swallowed, so the result is "".
        /// </summary>
        public string GetXMLNodeInnerText(System.Xml.XmlNode parentNode, string childNodeName, bool allowEnter = true)
        {
            string retStr = "";
            try
            {
                retStr = parentNode.SelectSingleNode(childNodeName).InnerText;
                retStr = retStr.Replace("~", "");
                retStr = retStr.Trim();
                if (!allowEnter)
                {
                    retStr = retStr.Replace("\r\n", "");
                }
            }
            catch
            {
            }
            return retStr;
        }
        /// <summary>
        /// 型转换函数DataTable to Person
        /// </summary>        
        public int DataTableToObject(DataTable dt)
        {
            // Returns -1 for a null or empty table and 0 otherwise, even when some fields could
            // not be read. Only column "info" of the first row is read; further rows are ignored.
            int retInt = 0;
            if (dt == null || dt.Rows.Count == 0)
            {
                return -1;
            }
            //解析数据表/////////////////////////////////////////////            
            string row_1 = dt.Rows[0]["info"].ToString();
            // '~' is removed from the whole row before splitting, matching what
            // GetXMLNodeInnerText does per field.
            row_1 = row_1.Replace("~", "");
            // The row has the ObjectToString layout, each field quoted and joined by commas.
            // Splitting on the three-character sequence quote-comma-quote yields one slot per
            // field, leaving only the outer quotes on the first and last slot to strip. A value
            // that itself contains that sequence shifts every later index by one.
            string[] Split_1 = { "\",\"" };
            string[] ResultArr = row_1.Split(Split_1, StringSplitOptions.None);
            ResultArr[0] = ResultArr[0].Replace("\"", "");
            // Split never returns an empty array, so iLength is at least 1 and the last-slot index
            // cannot go out of range, even for a row without separators.
            int iLength = ResultArr.Length;
            ResultArr[iLength - 1] = ResultArr[iLength - 1].Replace("\"", "");
            // Each field sits in its own try. A row with too few slots throws
            // IndexOutOfRangeException only for the missing indices; those fields keep their
            // previous values and the others still load.
            try
            {
                this._XingMing = ResultArr[0].Trim();
                this._XingMing = this._XingMing.Replace("\r\n", "");
                this._XingMing = GetFormattedName(this._XingMing);

            }
            catch (Exception xmObjException) { }
            try
            {
                this._XingBie = ResultArr[1].Trim();
                this._XingBie = this._XingBie.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._ChuShengNianYue = ResultArr[2].Trim();
                this._ChuShengNianYue = this._ChuShengNianYue.Replace("\r\n", "");
                this._ChuShengNianYue = GetFormattedTimeStr(this._ChuShengNianYue);
            }
            catch (Exception xmObjException) { }

            try
            {
                this._MinZu = ResultArr[3].Trim();
                this._MinZu = this._MinZu.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._JiGuan = ResultArr[4].Trim();
                this._JiGuan = this._JiGuan.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                // Slot indices follow ObjectToString, not the order of these blocks: RuDangShiJian
                // is slot 5, JianKangZhuangKuang slot 6, ChuShengDi slot 7 and
                // CanJiaGongZuoShiJian slot 8.
                this._ChuShengDi = ResultArr[7].Trim();
                this._ChuShengDi = this._ChuShengDi.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._RuDangShiJian = ResultArr[5].Trim();
                this._RuDangShiJian = this._RuDangShiJian.Replace("\r\n", "");
                this._RuDangShiJian = this._RuDangShiJian.Replace(";", "；");
                this._RuDangShiJian = GetFormattedRuDangShiJian(this._RuDangShiJian);
            }
            catch (Exception xmObjException) { }
            try
            {
                this._CanJiaGongZuoShiJian = ResultArr[8].Trim();
                this._CanJiaGongZuoShiJian = this._CanJiaGongZuoShiJian.Replace("\r\n", "");
                this._CanJiaGongZuoShiJian = GetFormattedTimeStr(this._CanJiaGongZuoShiJian);
            }
            catch (Exception xmObjException) { }
            try
            {
                this._JianKangZhuangKuang = ResultArr[6].Trim();
                this._JianKangZhuangKuang = this._JianKangZhuangKuang.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                // Slots 12 to 15 are never read; ObjectToString always writes them as empty
                // strings.
                this._ZhuanYeJiShuZhiWu = ResultArr[11].Trim();
                this._ZhuanYeJiShuZhiWu = this._ZhuanYeJiShuZhiWu.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._ShuXiZhuanYeYouHeZhuanChang = ResultArr[16].Trim();
                this._ShuXiZhuanYeYouHeZhuanChang = this._ShuXiZhuanYeYouHeZhuanChang.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._XianRenZhiWu = ResultArr[25].Trim();
                this._XianRenZhiWu = this._XianRenZhiWu.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._NiRenZhiWu = ResultArr[26].Trim();
                this._NiRenZhiWu = this._NiRenZhiWu.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                this._NiMianZhiWu = ResultArr[27].Trim();
                this._NiMianZhiWu = this._NiMianZhiWu.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                // JianLi keeps its line breaks and only passes through GetFormattedJianLi.
                // JiangChengQingKuang, NianDuKaoHeJieGuo, RenMianLiYou and ChengBaoDanWei below
                // are likewise kept multi-line and only trimmed.
                this._JianLi = ResultArr[17].Trim();
                this._JianLi = GetFormattedJianLi(this._JianLi);
            }
            catch (Exception xmObjException) { }
            try
            {
                this._JiangChengQingKuang = ResultArr[18].Trim();
            }
            catch (Exception xmObjException) { }
            try
            {
                this._NianDuKaoHeJieGuo = ResultArr[19].Trim();
            }
            catch (Exception xmObjException) { }
            try
            {
                this._RenMianLiYou = ResultArr[28].Trim();
            }
            catch (Exception xmObjException) { }
            try
            {
                this._ChengBaoDanWei = ResultArr[29].Trim();
            }
            catch (Exception xmObjException) { }
            try
            {
                this._JiSuanNianLingShiJian = ResultArr[30].Trim();
                this._JiSuanNianLingShiJian = this._JiSuanNianLingShiJian.Replace("\r\n", "");
                this._JiSuanNianLingShiJian = GetFormattedTimeStr(this._JiSuanNianLingShiJian);
            }
            catch (Exception xmObjException) { }
            try
            {
                // TianBiaoShiJian is slot 32, after TianBiaoRen at 31. This is the order in which
                // ObjectToString appends them as its last two slots.
                this._TianBiaoShiJian = ResultArr[32].Trim();
                this._TianBiaoShiJian = this._TianBiaoShiJian.Replace("\r\n", "");
                this._TianBiaoShiJian = GetFormattedTimeStr(this._TianBiaoShiJian);
            }
            catch (Exception xmObjException) { }
            try
            {
                this._TianBiaoRen = ResultArr[31].Trim();
                this._TianBiaoRen = this._TianBiaoRen.Replace("\r\n", "");
            }
            catch (Exception xmObjException) { }
            try
            {
                // Education is packed as
                // "fulltime_degree#fulltime_title@inservice_degree#inservice_title", the same
                // layout ObjectToString builds in xueLiXueWei. If a '@' or '#' is missing, the indexing
                // throws and none of the four fields are set.
                string tmpQuanRiZhiJiaoYu_XueLiWeiAndZaiZhiJiaoYu_XueLiWei = ResultArr[9];
                string[] tmpQuanZaiArr = tmpQuanRiZhiJiaoYu_XueLiWeiAndZaiZhiJiaoYu_XueLiWei.Split(new char[] { '@' });
                string tmpQuanRiZhiJiaoYu_XueLiWei = tmpQuanZaiArr[0];
                string[] tmpQuanArr = tmpQuanRiZhiJiaoYu_XueLiWei.Split(new char[] { '#' });
                string tmpZaiZhiJiaoYu_XueLiWei = tmpQuanZaiArr[1];
                string[] tmpZaiArr = tmpZaiZhiJiaoYu_XueLiWei.Split(new char[] { '#' });

                this._QuanRiZhiJiaoYu_XueLi = tmpQuanArr[0].Trim();
                this._QuanRiZhiJiaoYu_XueLi = this._QuanRiZhiJiaoYu_XueLi.Replace("\r\n", "");
                this._QuanRiZhiJiaoYu_XueWei = tmpQuanArr[1].Trim();
                this._QuanRiZhiJiaoYu_XueWei = this._QuanRiZhiJiaoYu_XueWei.Replace("\r\n", "");

                this._ZaiZhiJiaoYu_XueLi = tmpZaiArr[0].Trim();
                this._ZaiZhiJiaoYu_XueLi = this._ZaiZhiJiaoYu_XueLi.Replace("\r\n", "");
                this._ZaiZhiJiaoYu_XueWei = tmpZaiArr[1].Trim();
                this._ZaiZhiJiaoYu_XueWei = this._ZaiZhiJiaoYu_XueWei.Replace("\r\n", "");

            }
            catch (Exception xmObjException) { }
            try
            {
                // School names use the same '@' and '#' layout as the degree slot, built as
                // biYeYuanXiaoXi in ObjectToString. A missing '@' sets none of the four fields. A
                // missing '#' stops at the first index that does not exist, so the fields assigned
                // before it keep their new values.
                string tmpBiYeYuanXiaoXi_XiMingZhuanYeWei = ResultArr[10];
                string[] tmpArr = tmpBiYeYuanXiaoXi_XiMingZhuanYeWei.Split(new char[] { '@' });
                string tmpQuanRiZhiJiaoYu_BiYeYuanXiaoXi_XiMingZhuanYeWei = tmpArr[0];
                string[] tmpArr1 = tmpQuanRiZhiJiaoYu_BiYeYuanXiaoXi_XiMingZhuanYeWei.Split(new char[] { '#' });
                string tmpZaiZhiJiaoYu_BiYeYuanXiaoXi_XiMingZhuanYeWei = tmpArr[1];
                string[] tmpArr2 = tmpZaiZhiJiaoYu_BiYeYuanXiaoXi_XiMingZhuanYeWei.Split(new char[] { '#' });

                this._QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = tmpArr1[0].Trim();
                this._QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = this._QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi.Replace("\r\n", "");
                this._QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = tmpArr1[1].Trim();
                this._QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = this._QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi.Replace("\r\n", "");

                this._ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = tmpArr2[0].Trim();
                this._ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = this._ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi.Replace("\r\n", "");
                this._ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = tmpArr2[1].Trim();
                this._ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = this._ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi.Replace("\r\n", "");


            }
            catch (Exception xmObjException) { }
            // The five family slots are parallel '@'-joined lists, and member j takes element j of
            // each. The loop runs over the ChengWei list, so ObjectToString's thirteen-slot
            // padding produces thirteen members, blank ones included, since IsNULL is not applied
            // here. If another list is shorter, the exception ends the loop and the members
            // already added stay.
            try
            {
                string[] tmpArr_ChengWei = ResultArr[20].Split(new char[] { '@' });
                string[] tmpArr_XingMing = ResultArr[21].Split(new char[] { '@' });
                string[] tmpArr_ChuShengRiQi = ResultArr[22].Split(new char[] { '@' });
                string[] tmpArr_ZhengZhiMianMao = ResultArr[23].Split(new char[] { '@' });
                string[] tmpArr_GongZuoDanWeiJiZhiWu = ResultArr[24].Split(new char[] { '@' });

                for (int j = 0; j < tmpArr_ChengWei.Length; j++)
                {
                    Person_FamilyMember m = new Person_FamilyMember();
                    // Only XingMing is name-formatted. ChuShengRiQi is stored as written, without
                    // the six- or eight-digit check that XMLToObject applies.
                    m.ChengWei = tmpArr_ChengWei[j].Trim();
                    m.ChengWei = m.ChengWei.Replace("\r\n", "");
                    m.XingMing = tmpArr_XingMing[j].Trim();
                    m.XingMing = m.XingMing.Replace("\r\n", "");
                    m.XingMing = GetFormattedName(m.XingMing);
                    m.ChuShengRiQi = tmpArr_ChuShengRiQi[j].Trim();
                    m.ChuShengRiQi = m.ChuShengRiQi.Replace("\r\n", "");
                    m.ZhengZhiMianMao = tmpArr_ZhengZhiMianMao[j].Trim();
                    m.ZhengZhiMianMao = m.ZhengZhiMianMao.Replace("\r\n", "");
                    m.GongZuoDanWeiJiZhiWu = tmpArr_GongZuoDanWeiJiZhiWu[j].Trim();
                    m.GongZuoDanWeiJiZhiWu = m.GongZuoDanWeiJiZhiWu.Replace("\r\n", "");

                    this.List_JiaTingChengYuan.Add(m);
                }
            }
            catch (Exception xmObjException)
            {
            }

            return retInt;
        }
        /// <summary>
        /// 型转换函数Person to String
        /// </summary>            
        public string ObjectToString()
        {
            // Produces the row text that DataTableToObject parses: 33 quoted slots, each at a
            // fixed index. Changing the order or count here requires the same change to the
            // indices there.
            string strPerson = "";

            // With all four values empty these still yield "#@#". DataTableToObject splits that
            // into two pairs of empty strings and sets each field to "".
            string xueLiXueWei = this.QuanRiZhiJiaoYu_XueLi + "#" + this.QuanRiZhiJiaoYu_XueWei + "@" + this.ZaiZhiJiaoYu_XueLi + "#" + this.ZaiZhiJiaoYu_XueWei;
            string biYeYuanXiaoXi = this.QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi + "#" + this.QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi + "@" + this.ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi + "#" + this.ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi;
            string chengWeiList = "";
            string xingMingList = "";
            string chuShengRiQiList = "";
            string zhengZhiMianMaoList = "";
            string gongZuoDanWeiJiZhiWuList = "";
            // Example with 2 members: chengWeiList becomes "a@b@@@@@@@@@@@", which is 13 slots.
            for (int i = 0; i <= _MaxCount_JiaTingZhuYaoChengYuanJiZhongYaoSheHuiGuanXi - 1; i++)
            {
                // Separators go before every slot except the first, so thirteen slots need twelve
                // '@' whatever the member count; a Person with no members gives twelve '@' and
                // nothing else.
                if (i != 0)
                {
                    chengWeiList += "@";
                    xingMingList += "@";
                    chuShengRiQiList += "@";
                    zhengZhiMianMaoList += "@";
                    gongZuoDanWeiJiZhiWuList += "@";
                }
                // An index past the end of the list leaves its slot empty. A member value that
                // contains '@' adds an extra slot, and when the string is parsed back, later
                // members shift by one.
                if (i <= List_JiaTingChengYuan.Count - 1)
                {
                    chengWeiList += List_JiaTingChengYuan[i].ChengWei;
                    xingMingList += List_JiaTingChengYuan[i].XingMing;
                    chuShengRiQiList += List_JiaTingChengYuan[i].ChuShengRiQi;
                    zhengZhiMianMaoList += List_JiaTingChengYuan[i].ZhengZhiMianMao;
                    gongZuoDanWeiJiZhiWuList += List_JiaTingChengYuan[i].GongZuoDanWeiJiZhiWu;
                }
                else
                {
                    chengWeiList = chengWeiList == null ? "" : chengWeiList;
                    xingMingList = xingMingList == null ? "" : xingMingList;
                    chuShengRiQiList = chuShengRiQiList == null ? "" : chuShengRiQiList;
                    zhengZhiMianMaoList = zhengZhiMianMaoList == null ? "" : zhengZhiMianMaoList;
                    gongZuoDanWeiJiZhiWuList = gongZuoDanWeiJiZhiWuList == null ? "" : gongZuoDanWeiJiZhiWuList;
                }
            }

            // Each value is wrapped in double quotes and followed by a comma, except the last
            // slot, which carries no trailing comma.
            strPerson += "\"" + this.XingMing + "\"";
            strPerson += ",";
            strPerson += "\"" + this.XingBie + "\"";
            strPerson += ",";
            strPerson += "\"" + this.ChuShengNianYue + "\"";
            strPerson += ",";
            strPerson += "\"" + this.MinZu + "\"";
            strPerson += ",";
            strPerson += "\"" + this.JiGuan + "\"";
            strPerson += ",";
            strPerson += "\"" + this.RuDangShiJian + "\"";
            strPerson += ",";
            strPerson += "\"" + this.JianKangZhuangKuang + "\"";
            strPerson += ",";
            strPerson += "\"" + this.ChuShengDi + "\"";
            strPerson += ",";
            strPerson += "\"" + this.CanJiaGongZuoShiJian + "\"";
            strPerson += ",";
            strPerson += "\"" + xueLiXueWei + "\"";
            strPerson += ",";
            strPerson += "\"" + biYeYuanXiaoXi + "\"";
            strPerson += ",";
            strPerson += "\"" + this.ZhuanYeJiShuZhiWu + "\"";
            strPerson += ",";
            // Slots 12 to 15 are written as empty strings so that every later slot keeps the index
            // DataTableToObject expects.
            strPerson += "\"\"";
            strPerson += ",";
            strPerson += "\"\"";
            strPerson += ",";
            strPerson += "\"\"";
            strPerson += ",";
            strPerson += "\"\"";
            strPerson += ",";
            strPerson += "\"" + this.ShuXiZhuanYeYouHeZhuanChang + "\"";
            strPerson += ",";
            strPerson += "\"" + this.JianLi + "\"";
            strPerson += ",";
            strPerson += "\"" + this.JiangChengQingKuang + "\"";
            strPerson += ",";
            strPerson += "\"" + this.NianDuKaoHeJieGuo + "\"";
            strPerson += ",";
            strPerson += "\"" + chengWeiList + "\"";
            strPerson += ",";
            strPerson += "\"" + xingMingList + "\"";
            strPerson += ",";
            strPerson += "\"" + chuShengRiQiList + "\"";
            strPerson += ",";
            strPerson += "\"" + zhengZhiMianMaoList + "\"";
            strPerson += ",";
            strPerson += "\"" + gongZuoDanWeiJiZhiWuList + "\"";
            strPerson += ",";
            strPerson += "\"" + this.XianRenZhiWu + "\"";
            strPerson += ",";
            strPerson += "\"" + this.NiRenZhiWu + "\"";
            strPerson += ",";
            strPerson += "\"" + this.NiMianZhiWu + "\"";
            strPerson += ",";
            strPerson += "\"" + this.RenMianLiYou + "\"";
            strPerson += ",";
            strPerson += "\"" + this.ChengBaoDanWei + "\"";
            strPerson += ",";
            strPerson += "\"" + this.JiSuanNianLingShiJian + "\"";
            strPerson += ",";
            strPerson += "\"" + this.TianBiaoRen + "\"";
            // As in ObjectToXML, an empty TianBiaoShiJian is set on the object to today's yyyyMMdd
            // before it is written as the last slot.
            if ("" == this.TianBiaoShiJian)
            {
                DateTime nowDateTime = DateTime.Now;
                TianBiaoShiJian = TimeRule.GetFormattedTimeStr(nowDateTime, 3);
            }

            strPerson += ",";
            strPerson += "\"" + this.TianBiaoShiJian + "\"";

            return strPerson;
        }

        /// <summary>
        /// Sets most string fields to null and empties the family list. ShenFenZheng, NianLing,
        /// ZhaoPianLuJing, Version and the _Output fields keep their values. Because "" == null is
        /// false, the exporters will not refill TianBiaoShiJian after this.
        /// </summary>
        public void ClearObject()
        {
            this._XingMing = null;
            this._XingBie = null;
            this._ChuShengNianYue = null;
            this._ZhaoPian = null;
            this._MinZu = null;
            this._JiGuan = null;
            this._ChuShengDi = null;
            this._RuDangShiJian = null;
            this._CanJiaGongZuoShiJian = null;
            this._JianKangZhuangKuang = null;
            this._ZhuanYeJiShuZhiWu = null;
            this._ShuXiZhuanYeYouHeZhuanChang = null;
            this._QuanRiZhiJiaoYu_XueLi = null;
            this._QuanRiZhiJiaoYu_XueWei = null;
            this._ZaiZhiJiaoYu_XueLi = null;
            this._ZaiZhiJiaoYu_XueWei = null;
            this._QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = null;
            this._QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = null;
            this._ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = null;
            this._ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = null;
            this._XianRenZhiWu = null;
            this._NiRenZhiWu = null;
            this._NiMianZhiWu = null;
            this._JianLi = null;
            this._JiangChengQingKuang = null;
            this._NianDuKaoHeJieGuo = null;
            this._RenMianLiYou = null;
            this.List_JiaTingChengYuan.Clear();
            this._ChengBaoDanWei = null;
            this._JiSuanNianLingShiJian = null;
            this._TianBiaoShiJian = null;
            this._TianBiaoRen = null;

        }

        /// <summary>
        /// Looks up a public instance property by its exact, case-sensitive name through reflection
        /// and returns its value via Convert.ToString, so a null value gives "". A name with no
        /// matching property makes GetProperty return null and the GetValue call throw.
        /// List_JiaTingChengYuan is a field, not a property, so it cannot be read this way.
        /// </summary>
        public string GetAttValue(string name)
        {
            return Convert.ToString(this.GetType().GetProperty(name).GetValue(this, null));
        }

        /// <summary>
        /// 名字格式化，统一使用标准分隔符
        /// </summary>
        public static string GetFormattedName(string strText)
        {
            // First maps every accepted separator to the standard one. It then upper-cases an
            // ASCII a-z letter at the start of the string and right after each '.'. With no
            // accepted separators configured, "ab.cd" becomes "Ab.Cd", while a letter after '·'
            // stays as it is: "a·b" gives "A·b".
            string retStr = "";
            char sep = ConfigInfo.SeparatorForName_Standard;
            string seps_str = ConfigInfo.SeparatorsForName_Accepted;
            char[] seps = seps_str.ToCharArray();
            retStr = strText;
            foreach (char cc in seps)
            {
                retStr = retStr.Replace(cc, sep);
            }
            char[] c = retStr.ToCharArray();
            retStr = "";
            bool IsBeginOfSection = true;
            for (int i = 0; i <= c.Length - 1; i++)
            {
                if (IsBeginOfSection)
                {
                    if (c[i] >= 'a' && c[i] <= 'z')
                    {
                        // Subtracting 32 turns ASCII 'a'..'z' into 'A'..'Z'; letters outside that
                        // range, including non-ASCII ones, are untouched.
                        c[i] = (char)(c[i] - 32);
                    }
                }
                // The flag is set by '.' only and cleared by any other character, so only the
                // character directly after a dot is affected.
                if ('.' == c[i])
                {
                    IsBeginOfSection = true;
                }
                else
                {
                    IsBeginOfSection = false;
                }
                retStr += c[i].ToString();
            }

            return retStr;
        }
        /// <summary>
        /// 日期时间字符串格式化
        /// </summary>
        private static string GetFormattedTimeStr(string strText)
        {
            // Accepts two shapes and leaves anything else untouched: dotted digits "yyyy[.m[.d]]"
            // or "yyyy年[m月[d日]]". The first regex match must equal the whole string, so "2000.7"
            // passes while "20000701" and "2000/7" come back unchanged.
            string retStr = "";
            System.Text.RegularExpressions.Regex obj_Regex1 = new System.Text.RegularExpressions.Regex("[0-9]{4}([.][0-9]{1,2}([.][0-9]{1,2})?)?");
            System.Text.RegularExpressions.Match obj_Match1 = obj_Regex1.Match(strText);
            if (obj_Match1.Value != strText)
            {
                System.Text.RegularExpressions.Regex obj_Regex2 = new System.Text.RegularExpressions.Regex(@"[0-9]{4}[年]([0-9]{1,2}[月]([0-9]{1,2}[日])?)?");
                System.Text.RegularExpressions.Match obj_Match2 = obj_Regex2.Match(strText);
                if (obj_Match2.Value != strText)
                {
                    return strText;
                }
            }

            
            // Dots and the 年 and 月 markers become '#', 日 is dropped, and one-digit parts get a
            // leading zero. "2000年7月5日" becomes "2000#7#5" and then "20000705"; "2000.12" gives
            // "200012". An empty input passes the first check, because the empty match equals it,
            // and comes out as "".
            char sep = '#';
            string tmpstr = "";
            tmpstr=strText.Replace("日", "");
            tmpstr = tmpstr.Replace('.', sep).Replace('年', sep).Replace('月', sep);
            string[] arrText = tmpstr.Split(new char[] { sep });
            foreach (string t in arrText)
            {
                if (1 == t.Length)
                {
                    retStr = retStr + "0" + t;
                }
                else
                {
                    retStr =retStr+ t;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Formats only the date before the first full-width '；' and keeps the rest verbatim, so
        /// "2000.7；X" becomes "200007；X". When '；' is absent or at index 0, the whole string goes
        /// to GetFormattedTimeStr, which returns non-date text unchanged.
        /// </summary>
        private static string GetFormattedRuDangShiJian(string strText)
        {
            string retStr = "";
            char sepMin = '；';
            int pos = strText.IndexOf(sepMin);
            if (pos > 0)
            {
                string tmpStr_1 = strText.Substring(0, pos);
                retStr = GetFormattedTimeStr(tmpStr_1);
                retStr += sepMin.ToString();
                // The separator is appended before this check, so a trailing '；' survives:
                // "2000.7；" gives "200007；".
                if (pos < strText.Length - 1)
                {
                    string tmpStr_2 = strText.Substring(pos + 1);
                    retStr += tmpStr_2;
                }
            }
            else
            {
                string tmpStr_1 = strText;
                retStr = GetFormattedTimeStr(tmpStr_1);
            }

            return retStr;
        }
        /// <summary>
        /// Converts full-width spaces and full-width hyphens to ASCII and trims. It then doubles
        /// the first interior space unless another space already follows it, so "2000.09－2004.07 X"
        /// becomes "2000.09-2004.07  X". Strings with no interior space are returned after the
        /// conversions and the trim.
        /// </summary>
        private static string GetFormattedJianLi(string strText)
        {
            string retStr = "";
            retStr = strText;
            retStr = retStr.Replace("　", " ");
            retStr = retStr.Replace("－", "-");

            retStr = retStr.Trim();
            int pos = retStr.IndexOf(' ');
            if (pos > 0 && pos < retStr.Length - 1)
            {
                string tmpstring1 = retStr.Substring(0, pos + 1);
                string tmpstring2 = retStr.Substring(pos + 1);
                if (tmpstring2.IndexOf(' ') != 0)
                {
                    retStr = tmpstring1 + " " + tmpstring2;
                }
            }

            return retStr;
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each backslash and each single quote so the value can sit inside a
            // single-quoted SQL literal: a'b\c becomes a''b\\c. A null value becomes "".
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 从数据库获得个人信息
        /// </summary>        
        public static Person GetPersonFromDataBase(string personid)
        {
            // The returned Person stays all-empty when no row matches, and a caller cannot tell
            // that apart from a record whose fields are blank.
            Person retPerson = new Person();
            string strSql = "";

            #region strSql

            string StringSqlWhere_a01 = "";
            if (personid != "")
            {
                // The id is escaped with EscapeSqlValue, wrapped in single quotes, and appended
                // after "where".
                StringSqlWhere_a01 = "  a01.a00 = '" + EscapeSqlValue(personid) + "' ";

                // DATE_FORMAT returns a0107 and a0134 as yyyyMM and date as yyyyMMdd. qrzxlxw and
                // zzxlxw are built as "degree#title". For qrzbyyx and zzbyyx, equal values from
                // the paired s_Get functions are written once with a trailing '#', otherwise as
                // "a#b". Null or empty A1401 becomes '无', and rmly is always the empty string.
                strSql += "select distinct a01.a00 as a00, A0106 as BJXA0106,A0184, a01.a0101 as A0101 , a01_a0104_gb22611.dmcpt as sex,DATE_FORMAT(a0107,'%Y%m') as a0107 , a01_a0117_gb3304.dmcpt as a0117,  A0114C as a0111b , A0111C as bjxa0111c,A0144B as a01_a0144 , CASE A0127 WHEN '7' THEN A0128 WHEN '2' THEN A0128 ELSE GB22613.DmCpt END as A0127, A0601B as a06_a0601 ,A0187A  as A0187A, CONCAT(ifnull(A01_A0801A_ZB64.dmcpt,''),'#',ifnull(A01_A0830A_GB6864.dmcpt,'')) AS qrzxlxw, case s_Getqrzbyyxxl(A01.a00)=s_Getqrzbyyxxw(A01.a00) when 1 then   CONCAT(s_Getqrzbyyxxl(A01.a00),'#') else  CONCAT(s_Getqrzbyyxxl(A01.a00),'#',s_Getqrzbyyxxw(A01.a00)) end  AS qrzbyyx, CONCAT(ifnull(A01_A0801B_ZB64.dmcpt,''),'#',ifnull(A01_A0830B_GB6864.dmcpt,'')) AS zzxlxw,  case s_Getzzbyyxxl(A01.a00)=s_Getzzbyyxxw(A01.a00) when 1 then   CONCAT(s_Getzzbyyxxl(A01.a00),'#') else CONCAT(s_Getzzbyyxxl(A01.a00),'#',s_Getzzbyyxxw(A01.a00)) end  AS zzbyyx, A0201B as a02_a0215_all,DATE_FORMAT(a0134,'%Y%m') as a0134,DATE_FORMAT(now(),'%Y%m%d') as date,  A01.a01_order as 排序,  A1701 AS GetPersonBaseInf, A1501 as rmb ,  case ifnull(A1401,'') when '' then '无' else A1401 end  as a14_a14z2_a14z3, '' as rmly   from a01    left join (SELECT  aa.A00,GROUP_CONCAT(bb.DmCpt) dmcpt  from A01 aa,GB6864 bb where LOCATE(CONCAT(',',bb.Dmcod,','),CONCAT(',',aa.A0830A,','))>0 GROUP BY aa.A00) A01_A0830A_GB6864 on A01_A0830A_GB6864.A00 = A01.A00   left join (SELECT  aa.A00,GROUP_CONCAT(bb.DmCpt) dmcpt  from A01 aa,GB6864 bb where LOCATE(CONCAT(',',bb.Dmcod,','),CONCAT(',',aa.A0830B,','))>0 GROUP BY aa.A00) A01_A0830B_GB6864 on A01_A0830B_GB6864.A00 = A01.A00   left outer join gb3304 a01_a0117_gb3304 on a01.a0117 = a01_a0117_gb3304.dmcod   left outer join gb22611 a01_a0104_gb22611 on a01.a0104 = a01_a0104_gb22611.dmcod  left outer join ZB64 A01_A0801A_ZB64 on a01.A0801A = A01_A0801A_ZB64.dmcod  left outer join ZB64 A01_A0801B_ZB64 on a01.A0801B = A01_A0801B_ZB64.dmcod  left outer join GB22613 on gb22613.Dmcod=a01.A0127 where" + StringSqlWhere_a01;
            }

            #endregion            
            DataTable dt = DataSource.ExecuteQuery(strSql);

            // Every returned row rewrites the same retPerson, so with several rows the last row's
            // values are returned. The family list is cleared per row for the same reason.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Strips the trailing 市 from the four municipality names in the birthplace and
                    // native-place columns, so "上海市X区" becomes "上海X区". Only the in-memory row
                    // changes; these two columns later feed ChuShengDi and JiGuan.
                    dr["a0111b"] = dr["a0111b"].ToString().Replace("北京市", "北京").Replace("天津市", "天津").Replace("上海市", "上海").Replace("重庆市", "重庆");
                    dr["bjxa0111c"] = dr["bjxa0111c"].ToString().Replace("北京市", "北京").Replace("天津市", "天津").Replace("上海市", "上海").Replace("重庆市", "重庆");
                    // A second query per row fetches that person's family rows from A36, ordered
                    // by A3647, with the id escaped the same way. Its columns chengwei, a3601,
                    // strcsdate (yyyyMM), a3627 and a3611 feed Person_FamilyMember below.
                    string b00_table = "SELECT A01.A00,A0101,A3604C AS chengwei,A3601,DATE_FORMAT(a3607,'%Y%m') AS strcsdate,GB4762_A3627.DmCpt AS A3627,A3611 FROM A36 \r\n                                    INNER JOIN A01 ON A36.A00 = A01.A00\r\n                                    Left Outer Join GB4762 as GB4762_A3627 on GB4762_A3627.Dmcod=A36.A3627\r\n                                    WHERE A36.A00 = '{0}'\r\n                                    ORDER BY A36.A3647  ";
                    b00_table = string.Format(b00_table, EscapeSqlValue(dr["a00"].ToString()));
                    DataTable dt_b00 = DataSource.ExecuteQuery(b00_table);

                    // A '#' is appended so that Split always yields at least two parts. A DB null
                    // column gives "" + "#" = "#", which splits into two empty strings, so index
                    // [1] cannot go out of range.
                    string strXueLiXueWei1 = dr["qrzxlxw"].ToString() + "#";
                    string strXueLiXueWei2 = dr["qrzbyyx"].ToString() + "#";
                    string strXueLiXueWei3 = dr["zzxlxw"].ToString() + "#";
                    string strXueLiXueWei4 = dr["zzbyyx"].ToString() + "#";


                    //*********************赋值开始*****************
                    retPerson.XingMing = dr["A0101"].ToString();
                    retPerson.XingBie = dr["sex"].ToString();
                    retPerson.ChuShengNianYue = dr["a0107"].ToString();
                    DateTime nowDateTime = DateTime.Now;
                    // NianLing is "(N岁)", computed from a0107 against today's yyyyMMdd, or "" when
                    // no age can be computed. For example, a0107 "200007" and today "20200315"
                    // give 2020 - 2000 - 1 = 19, because March comes before July.
                    retPerson.NianLing = GetAgeStr_Output(dr["a0107"].ToString(), TimeRule.GetFormattedTimeStr(DateTime.Now, 3));
                    // The display form puts "yyyy.MM" and the bracketed age on two lines, as in
                    // "2000.07\r\n(19岁)".
                    retPerson.ChuShengNianYue_Output = TimeRule.GetFormattedStr_Output(dr["a0107"].ToString()) + "\r\n" + GetAgeStr_Output(dr["a0107"].ToString(), TimeRule.GetFormattedTimeStr(nowDateTime, 3));
                    retPerson.ShenFenZheng = dr["A0184"] + "";
                    retPerson.MinZu = dr["a0117"].ToString();
                    retPerson.JiGuan = dr["bjxa0111c"].ToString();
                    retPerson.ChuShengDi = dr["a0111b"].ToString();
                    // Dots are removed, so "2000.07；X" reaches TimeRule as "200007；X", which
                    // GetFormatType recognizes as six digits. The _Output form then becomes
                    // "X\r\n（2000.07）".
                    retPerson.RuDangShiJian = dr["a01_a0144"].ToString().Replace(".", "");
                    retPerson.RuDangShiJian_Output = TimeRule.GetRuDangShiJian_MinZhuDangPai_Output(dr["a01_a0144"].ToString().Replace(".", ""));
                    retPerson.CanJiaGongZuoShiJian = dr["a0134"].ToString();
                    retPerson.CanJiaGongZuoShiJian_Output = TimeRule.GetFormattedStr_Output(dr["a0134"].ToString());
                    retPerson.JianKangZhuangKuang = dr["a0127"] + "";
                    retPerson.ZhuanYeJiShuZhiWu = dr["a06_a0601"].ToString();



                    retPerson.ShuXiZhuanYeYouHeZhuanChang = dr["A0187A"].ToString();
                    // Parts [0] and [1] of each '#'-split pair go to the degree and title fields,
                    // or to the two school fields. A school pair written once as "S#" becomes
                    // "S##", so its second field is "".
                    retPerson.QuanRiZhiJiaoYu_XueLi = strXueLiXueWei1.Split(new char[] { '#' })[0];
                    retPerson.QuanRiZhiJiaoYu_XueWei = strXueLiXueWei1.Split(new char[] { '#' })[1];
                    // The _Output forms turn every '#' into CRLF, including the one appended
                    // above, so they end with a line break: "A#B#" becomes "A\r\nB\r\n".
                    retPerson.QuanRiZhiJiaoYu_XueLiXueWei_Output = strXueLiXueWei1.Replace("#", "\r\n");
                    retPerson.QuanRiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = strXueLiXueWei2.Split(new char[] { '#' })[0];
                    retPerson.QuanRiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = strXueLiXueWei2.Split(new char[] { '#' })[1];
                    retPerson.QuanRiZhiJiaoYu_BiYeYuanXiaoXi_Output = strXueLiXueWei2.Replace("#", "\r\n");
                    retPerson.ZaiZhiJiaoYu_XueLi = strXueLiXueWei3.Split(new char[] { '#' })[0];
                    retPerson.ZaiZhiJiaoYu_XueWei = strXueLiXueWei3.Split(new char[] { '#' })[1];
                    retPerson.ZaiZhiZhiJiaoYu_XueLiXueWei_Output = strXueLiXueWei3.Replace("#", "\r\n");
                    retPerson.ZaiZhiJiaoYu_XueLi_BiYeYuanXiaoXi = strXueLiXueWei4.Split(new char[] { '#' })[0];
                    retPerson.ZaiZhiJiaoYu_XueWei_BiYeYuanXiaoXi = strXueLiXueWei4.Split(new char[] { '#' })[1];
                    retPerson.ZaiZhiJiaoYu_BiYeYuanXiaoXi_Output = strXueLiXueWei4.Replace("#", "\r\n");


                    retPerson.XianRenZhiWu = dr["a02_a0215_all"].ToString();
                    // Each full-width hyphen '－' in the resume becomes two ASCII hyphens.
                    retPerson.JianLi = dr["GetPersonBaseInf"].ToString().Replace("－", "--");
                    retPerson.JiangChengQingKuang = dr["a14_a14z2_a14z3"].ToString();
                    retPerson.NianDuKaoHeJieGuo = dr["rmb"].ToString();
                    // rmly is the literal '' in the query, so RenMianLiYou is always empty from
                    // this loader.
                    retPerson.RenMianLiYou = dr["rmly"].ToString();

                    retPerson.List_JiaTingChengYuan.Clear();
                    for (int i = 0; i < dt_b00.Rows.Count; i++)
                    {
                        Person_FamilyMember p = new Person_FamilyMember();
                        p.ChengWei = dt_b00.Rows[i]["chengwei"].ToString();
                        p.XingMing = dt_b00.Rows[i]["a3601"].ToString();
                        p.ChuShengRiQi = dt_b00.Rows[i]["strcsdate"].ToString();
                        p.ZhengZhiMianMao = dt_b00.Rows[i]["a3627"].ToString();
                        p.GongZuoDanWeiJiZhiWu = dt_b00.Rows[i]["a3611"].ToString();
                        // Family rows whose five values are all empty are dropped.
                        // DBNull.ToString() returns "", so rows with only null columns are dropped
                        // too.
                        if (p.IsNULL())
                        {

                        }
                        else
                        {
                            retPerson.List_JiaTingChengYuan.Add(p);
                        }
                    }

                    // JiSuanNianLingShiJian is set to today's yyyyMMdd, the same reference used
                    // for NianLing above.
                    retPerson.JiSuanNianLingShiJian = TimeRule.GetFormattedTimeStr(DateTime.Now, 3);

                    // 读取照片文件并转为Base64
                    string zhaoPianPath = SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"] + "";
                    // A leading '/' and then a leading '\' are removed so that Path.Combine does
                    // not treat the configured folder as rooted, which would discard AppPath. Each
                    // check removes only one character.
                    if (zhaoPianPath.IndexOf("/") == 0)
                    {
                        zhaoPianPath = zhaoPianPath.Substring(1, zhaoPianPath.Length - 1);
                    }
                    if (zhaoPianPath.IndexOf("\\") == 0)
                    {
                        zhaoPianPath = zhaoPianPath.Substring(1, zhaoPianPath.Length - 1);
                    }
                    string zhaoPianFileName = dr["BJXA0106"] + "";
                    // '/' becomes '\' so the whole path uses backslash separators. The file name
                    // comes from the A0106 column, aliased BJXA0106. If that column is empty, the
                    // path names the folder itself, and File.Exists returns false for a directory.
                    string zhaoPianFullPath = Path.Combine(SolraDex.ezWeb.Constant.AppPath, zhaoPianPath.Replace("/", "\\"), zhaoPianFileName);
                    if (File.Exists(zhaoPianFullPath))
                    {
                        // The photo is read whole and stored as Base64 in ZhaoPian. A missing file
                        // leaves ZhaoPian at "", the value of a new Person.
                        byte[] zhaoPianBytes = ReadFileToBytes(zhaoPianFullPath);
                        string zhaoPianBase64 = Convert.ToBase64String(zhaoPianBytes);
                        retPerson.ZhaoPian = zhaoPianBase64;
                    }
                }
            }
            else
            {

            }
            return retPerson;
        }


        /// <summary>
        /// Opens the file read-only and reads fs.Length bytes in a single ReadBytes call; the using
        /// blocks close the reader and the stream even when reading throws. FileMode.Open throws
        /// FileNotFoundException for a missing path, and the Int32 cast only fits lengths up to
        /// Int32.MaxValue.
        /// </summary>
        public static byte[] ReadFileToBytes(string strFilePath)
        {
            byte[] bufferBytes = null;
            // 打开文件
            using (FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    bufferBytes = br.ReadBytes((Int32)fs.Length);
                }
            }
            return bufferBytes;
        }

        /// <summary>
        /// 得到年龄格式(xx岁)，无法计算时为(   岁)
        /// </summary>
        public static string GetAgeStr(string str_Birthday, string str_NowTime)
        {
            // Wraps GetAge as "(N岁)". When GetAge returns -1, it falls back to "(   岁)" with three
            // spaces, so the label is always present.
            string retStr = "";
            int int_Age = GetAge(str_Birthday, str_NowTime);
            if (int_Age >= 0)
            {
                retStr = "(" + int_Age.ToString() + "岁)";
            }
            else
            {
                retStr = "(   岁)";
            }

            return retStr;
        }
        /// <summary>
        /// 得到输出用的年龄格式(xx岁)，无法计算时为空
        /// </summary>
        public static string GetAgeStr_Output(string str_Birthday, string str_NowTime)
        {
            // Same as GetAgeStr, except that a failed age gives "" instead of the placeholder;
            // GetPersonFromDataBase uses this form.
            string retStr = "";
            int int_Age = GetAge(str_Birthday, str_NowTime);
            if (int_Age >= 0)
            {
                retStr = "(" + int_Age.ToString() + "岁)";
            }
            else
            {
                retStr = "";
            }
            return retStr;
        }
        /// <summary>
        /// Returns the bare number, such as "19", or "" when GetAge returns -1.
        /// </summary>
        public static string GetAgeStr_FamilyMember(string str_Birthday, string str_NowTime)
        {
            string retStr = "";
            int int_Age = GetAge(str_Birthday, str_NowTime);
            if (int_Age >= 0)
            {
                retStr = int_Age.ToString();
            }
            else
            {
                retStr = "";
            }
            return retStr;
        }
        public static string GetAgeStr_FamilyMember(string str_Birthday)
        {
            // Builds today's date as yyyyMMdd by zero-padding month and day by hand, the same
            // layout as TimeRule format 3, and passes it as the reference date.
            string retStr = "";
            string strNowDate = "";
            DateTime nowDateTime = DateTime.Now;
            strNowDate += nowDateTime.Year.ToString();
            if (nowDateTime.Month < 10)
            {
                strNowDate += "0";
            }
            strNowDate += nowDateTime.Month.ToString();
            if (nowDateTime.Day < 10)
            {
                strNowDate += "0";
            }
            strNowDate += nowDateTime.Day.ToString();
            retStr = GetAgeStr_FamilyMember(str_Birthday, strNowDate);
            return retStr;
        }

        /// <summary>
        /// Normalizes the input to eight digits with TimeRule.GetFormattedStr, so "2000冬" gives
        /// "20001201", and builds a DateTime from it. Nothing is caught here: unrecognized input
        /// yields "", whose Substring throws, and an impossible day such as "20000231" makes the
        /// DateTime constructor throw.
        /// </summary>
        public static DateTime GetDate(string dateTime)
        {
            string dateString = TimeRule.GetFormattedStr(dateTime);
            int year = Convert.ToInt32(dateString.Substring(0, 4));
            int month = Convert.ToInt32(dateString.Substring(4, 2));
            int day = Convert.ToInt32(dateString.Substring(6, 2));
            DateTime d = new DateTime(year, month, day);
            return d;

        }

        /// <summary>
        /// 得到年龄（按年和月计算）
        /// </summary>
        private static int GetAge(DateTime obj_DateTime_Birthday, DateTime obj_DateTime_NowTime)
        {
            // Counts years by year and month only; days are ignored, so a birthday on the 20th
            // counts as reached on the 1st of that month. A later birth year gives -1, and so does
            // a birth later in the same year, since 0 - 1 = -1. Birth 2000-07 and now 2020-07-01
            // give 20.
            int retInt = -1;
            if (obj_DateTime_NowTime.Year < obj_DateTime_Birthday.Year)
            {
                retInt = -1;
            }
            else if (obj_DateTime_NowTime.Year >= obj_DateTime_Birthday.Year)
            {
                if (obj_DateTime_NowTime.Month < obj_DateTime_Birthday.Month)
                {
                    retInt = obj_DateTime_NowTime.Year - obj_DateTime_Birthday.Year - 1;
                }
                else if (obj_DateTime_NowTime.Month >= obj_DateTime_Birthday.Month)
                {
                    retInt = obj_DateTime_NowTime.Year - obj_DateTime_Birthday.Year;
                }
            }
            return retInt;
        }
        /// <summary>
        /// 根据出生日期字符串和当前时间字符串得到年龄
        /// </summary>        
        public static int GetAge(string str_Birthday, string str_NowTime)
        {
            //根据出生日期字符串得到时间对象/////////////////////////
            int retInt = -1;
            // Both strings are expanded to yyyyMMdd by TimeRule.GetFormattedStr and turned into
            // DateTime values; str_Birthday_Temp holds the reference date first. Any failure is
            // caught and leaves -1. Examples are an unrecognized format, which gives an empty
            // string whose Substring throws, or month 00, which the DateTime constructor rejects.
            try
            {
                string str_Birthday_Temp;
                str_Birthday_Temp = TimeRule.GetFormattedStr(str_NowTime);
                int year1 = Convert.ToInt32(str_Birthday_Temp.Substring(0, 4));
                int month1 = Convert.ToInt32(str_Birthday_Temp.Substring(4, 2));
                int day1 = Convert.ToInt32(str_Birthday_Temp.Substring(6, 2));
                DateTime nowDateTime = new DateTime(year1, month1, day1);

                str_Birthday_Temp = TimeRule.GetFormattedStr(str_Birthday);
                int year2 = Convert.ToInt32(str_Birthday_Temp.Substring(0, 4));
                int month2 = Convert.ToInt32(str_Birthday_Temp.Substring(4, 2));
                int day2 = Convert.ToInt32(str_Birthday_Temp.Substring(6, 2));
                DateTime birthday = new DateTime(year2, month2, day2);
                retInt = GetAge(birthday, nowDateTime);
            }
            catch (Exception ex)
            {

            }
            return retInt;
        }

        /// <summary>
        /// 时间类
        /// </summary>        
        private class TimeRule
        {
            /// <summary>
            /// Classifies the string with GetFormatType and expands it to yyyyMMdd; input of type 0
            /// yields "".
            /// </summary>
            public static string GetFormattedStr(string str_Time)
            {
                string retStr = "";
                int formatType = GetFormatType(str_Time);
                retStr = GetFormattedStr(str_Time, formatType);
                return retStr;
            }
            /// <summary>
            /// Uses the same classification but renders "yyyy.MM" for eight- and six-digit values,
            /// and returns year-only and season forms unchanged.
            /// </summary>
            public static string GetFormattedStr_Output(string str_Time)
            {
                string retStr = "";
                int formatType = GetFormatType(str_Time);
                retStr = GetFormattedStr_Output(str_Time, formatType);
                return retStr;
            }

            /// <summary>
            /// 获得日期类型
            /// </summary>            
            public static int GetFormatType(string str_Time)
            {
                /* 8位数字(如20201225) 返回1
                 * 6位数字(如202003)   返回2
                 * 4位数字(如2020)     返回3
                 * 4位数字加春夏秋冬初中底 返回4
                 * 其他返回0
                 */
                int retInt = 0;
                // Tries formats 1 to 4 in order and returns the first one IsFormatted accepts.
                // "200003" fails format 1 and stops at 2. "200013" fails format 2 on its month and
                // ends as 0, because formats 3 and 4 need the whole string to match.
                bool ifJudge = false;
                int int_FormatType = 0;



                int_FormatType = 1;
                ifJudge = IsFormatted(str_Time, int_FormatType);
                if (ifJudge)
                {
                    return int_FormatType;
                }

                int_FormatType = 2;
                ifJudge = IsFormatted(str_Time, int_FormatType);
                if (ifJudge)
                {
                    return int_FormatType;
                }

                int_FormatType = 3;
                ifJudge = IsFormatted(str_Time, int_FormatType);
                if (ifJudge)
                {
                    return int_FormatType;
                }
                int_FormatType = 4;
                ifJudge = IsFormatted(str_Time, int_FormatType);
                if (ifJudge)
                {
                    return int_FormatType;
                }

                return retInt;
            }
            /// <summary>
            /// Each case compares the first regex match with the whole input, which acts as a
            /// full-string match. Against "[0-9]{8}", the input "2000" finds nothing, the empty
            /// Value differs from the input, and the check fails.
            /// </summary>
            private static bool IsFormatted(string str_Time, int i_FormatType)
            {
                bool retBool = false;
                try
                {
                    switch (i_FormatType)
                    {
                        case 1:
                            System.Text.RegularExpressions.Regex obj_Regex_1 = new System.Text.RegularExpressions.Regex("[0-9]{8}");
                            Match obj_Match_1 = obj_Regex_1.Match(str_Time);
                            if (obj_Match_1.Value != str_Time)
                            {
                                return false;
                            }
                            else
                            {
                                // Format 1 also rejects a month above 12 or a day above 31. Month
                                // or day 00, and day 31 in a shorter month, still pass here and
                                // fail later in the DateTime constructor.
                                if (Convert.ToInt32(obj_Match_1.Value.Substring(4, 2)) > 12)
                                {
                                    return false;
                                }
                                if (Convert.ToInt32(obj_Match_1.Value.Substring(6, 2)) > 31)
                                {
                                    return false;
                                }
                                return true;
                            }
                        case 2:
                            System.Text.RegularExpressions.Regex obj_Regex_2 = new System.Text.RegularExpressions.Regex("[0-9]{6}");
                            Match obj_Match_2 = obj_Regex_2.Match(str_Time);
                            if (obj_Match_2.Value != str_Time)
                            {
                                return false;
                            }
                            else
                            {
                                // Format 2 rejects only a month above 12, so "200000" is accepted.
                                if (Convert.ToInt32(obj_Match_2.Value.Substring(4, 2)) > 12)
                                {
                                    return false;
                                }
                                return true;
                            }
                        case 3:
                            System.Text.RegularExpressions.Regex obj_Regex_3 = new System.Text.RegularExpressions.Regex("[0-9]{4}");
                            Match obj_Match_3 = obj_Regex_3.Match(str_Time);
                            if (obj_Match_3.Value != str_Time)
                            {
                                return false;
                            }
                            return true;

                        case 4:
                            // Format 4 is four digits followed by one of the season or period
                            // characters, as in "2000秋". A longer string such as "2000秋季" is
                            // rejected, because the match ends after that character.
                            System.Text.RegularExpressions.Regex obj_Regex_4 = new System.Text.RegularExpressions.Regex("[0-9]{4}[春|夏|秋|冬|初|中|底]");
                            Match obj_Match_4 = obj_Regex_4.Match(str_Time);
                            if (obj_Match_4.Value != str_Time)
                            {
                                return false;
                            }
                            return true;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An empty input reaches this catch through case 1. The empty match equals it,
                    // the month Substring then throws, and "" is classed as format 1.
                    // GetFormattedStr then returns "" unchanged, and GetFormattedStr_Output
                    // catches its own Substring failure and also returns "".
                    return true;
                }
                return retBool;
            }

            /// <summary>
            /// 按日期类型格式化为8位日期字符串
            /// </summary>            
            public static string GetFormattedStr(string str_Time, int i_FormatType)
            {
                // Pads to eight digits by format: type 2 adds day "01", type 3 adds "0101", and
                // type 4 maps the character after the year to a month start (春 0401, 夏 0701, 秋
                // 1001, 冬 1201, 初 0301, 中 0601, 底 1201). Type 0 and unknown types return "".
                string retStr = "";
                try
                {
                    switch (i_FormatType)
                    {
                        case 1:
                            retStr = str_Time;
                            break;
                        case 2:
                            retStr = str_Time + "01";
                            break;
                        case 3:
                            retStr = str_Time + "0101";
                            break;
                        case 4:
                            string tmpstr4 = str_Time.Substring(0, 4);
                            // The characters are tested in this order, but format 4 allows exactly
                            // one of them after the year, so only one branch can match.
                            if (str_Time.IndexOf("春") >= 0)
                            {
                                retStr = tmpstr4 + "0401";
                            }
                            else if (str_Time.IndexOf("夏") >= 0)
                            {
                                retStr = tmpstr4 + "0701";
                            }
                            else if (str_Time.IndexOf("秋") >= 0)
                            {
                                retStr = tmpstr4 + "1001";
                            }
                            else if (str_Time.IndexOf("冬") >= 0)
                            {
                                retStr = tmpstr4 + "1201";
                            }
                            else if (str_Time.IndexOf("初") >= 0)
                            {
                                retStr = tmpstr4 + "0301";
                            }
                            else if (str_Time.IndexOf("中") >= 0)
                            {
                                retStr = tmpstr4 + "0601";
                            }
                            else if (str_Time.IndexOf("底") >= 0)
                            {
                                retStr = tmpstr4 + "1201";
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                }
                return retStr;
            }
            public static string GetFormattedStr_Output(string str_Time, int i_FormatType)
            {
                string retStr = "";
                try
                {
                    switch (i_FormatType)
                    {
                        case 1:
                            // Type 1 drops the day, so "20000705" and "200007" both display as
                            // "2000.07".
                            retStr = str_Time.Substring(0, 4) + "." + str_Time.Substring(4, 2);
                            break;
                        case 2:
                            retStr = str_Time.Substring(0, 4) + "." + str_Time.Substring(4, 2);
                            break;
                        case 3:
                            retStr = str_Time;
                            break;
                        case 4:
                            retStr = str_Time;
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                }

                return retStr;
            }

            /// <summary>
            /// Takes the text before the first '；' and expands it with GetFormattedStr, so
            /// "200007；X" gives "20000701". If that part is not a recognized date, the result is
            /// "".
            /// </summary>
            public static string GetRuDangShiJianStr(string str_RuDangShiJian_MinZhuDangPai)
            {
                string retStr = "";
                char sepMin = '；';//'；' 作为日期分割符
                string[] splitStrArr = str_RuDangShiJian_MinZhuDangPai.Split(new char[] { sepMin });
                retStr = splitStrArr[0];
                retStr = GetFormattedStr(retStr);
                return retStr;
            }
            /// <summary>
            /// Splits on the full-width '；' and fills the two ref outputs. If the first part starts
            /// with an ASCII digit and is a recognized date, it becomes str_RuDangShiJian in
            /// "yyyy.MM" form and the remaining parts go to list_MinZhuDangPai. Otherwise
            /// str_RuDangShiJian is "" and every part goes to the list. An empty input returns 0
            /// before touching either output.
            /// </summary>
            public static int GetRuDangShiJian_MinZhuDangPai_Struct(string str_RuDangShiJian_MinZhuDangPai, ref string str_RuDangShiJian, ref List<string> list_MinZhuDangPai)
            {
                int retInt = 0;
                try
                {
                    if ("" == str_RuDangShiJian_MinZhuDangPai)
                    {
                        return 0;
                    }
                    char sepMin = '；';//'；' 作为日期分割符
                    string[] splitStrArr = str_RuDangShiJian_MinZhuDangPai.Split(new char[] { sepMin });
                    bool ifHasRuDangShiJian = false;

                    if ((splitStrArr[0].Length > 0) && (IsDigital(splitStrArr[0].ToCharArray()[0])))
                    {
                        if (GetFormatType(splitStrArr[0]) > 0)
                        {
                            ifHasRuDangShiJian = true;
                        }
                        else
                        {
                            // A digit-led first part that is not a date makes the method return
                            // -1. That part then goes through the else branch below and is listed
                            // like any other part.
                            ifHasRuDangShiJian = false;
                            retInt = -1;
                        }
                    }
                    else
                    {
                        ifHasRuDangShiJian = false;
                    }

                    if (ifHasRuDangShiJian)
                    {
                        // GetFormattedStr_Output turns "200007" into "2000.07" and returns "2000秋"
                        // as it is.
                        str_RuDangShiJian = Person.TimeRule.GetFormattedStr_Output(splitStrArr[0]);
                        if (splitStrArr.Length > 1)
                        {
                            for (int i = 1; i <= splitStrArr.Length - 1; i++)
                            {
                                // Only an empty last part is skipped, which drops the piece left
                                // by a trailing '；'. Empty parts in the middle, as in "X；；Y", are
                                // kept.
                                if (i == splitStrArr.Length - 1)
                                {
                                    if ("" == splitStrArr[i])
                                    {
                                        continue;
                                    }
                                }
                                list_MinZhuDangPai.Add(splitStrArr[i]);
                            }
                        }
                    }
                    else
                    {
                        str_RuDangShiJian = "";
                        if (splitStrArr.Length > 0)
                        {
                            for (int i = 0; i <= splitStrArr.Length - 1; i++)
                            {
                                if (i == splitStrArr.Length - 1)
                                {
                                    if ("" == splitStrArr[i])
                                    {
                                        continue;
                                    }
                                }
                                list_MinZhuDangPai.Add(splitStrArr[i]);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                }
                return retInt;
            }

            /// <summary>
            /// Combines the two outputs. A date alone gives "2000.07", and parties alone give
            /// "（X、Y）". Both together give the parties, a CRLF and the date in full-width brackets:
            /// "X、Y\r\n（2000.07）". Neither gives "". Parties are joined with '、'.
            /// </summary>
            public static string GetRuDangShiJian_MinZhuDangPai_Output(string str_RuDangShiJian_MinZhuDangPai)
            {
                string retStr = "";
                try
                {
                    string strRuDangShiJian = "";
                    List<string> listMinZhuDangPai = new List<string>();
                    GetRuDangShiJian_MinZhuDangPai_Struct(str_RuDangShiJian_MinZhuDangPai, ref strRuDangShiJian, ref listMinZhuDangPai);
                    bool hasRuDangShiJian = false;
                    bool hasMinZhuDangPai = false;
                    string strMinZhuDangPai = "";
                    char sepArr = '、';
                    if ("" == strRuDangShiJian)
                    {
                        hasRuDangShiJian = false;
                    }
                    else
                    {
                        hasRuDangShiJian = true;
                    }
                    if (listMinZhuDangPai.Count == 0)
                    {
                        hasMinZhuDangPai = false;
                    }
                    else
                    {
                        hasMinZhuDangPai = true;
                        for (int i = 0; i <= listMinZhuDangPai.Count - 1; i++)
                        {
                            if (i == 0)
                            {
                            }
                            else
                            {
                                strMinZhuDangPai = strMinZhuDangPai + sepArr.ToString();
                            }
                            strMinZhuDangPai = strMinZhuDangPai + listMinZhuDangPai[i];
                        }
                    }

                    if (hasRuDangShiJian && (!hasMinZhuDangPai))
                    {
                        retStr = strRuDangShiJian;
                        return retStr;
                    }
                    if (hasRuDangShiJian && hasMinZhuDangPai)
                    {
                        retStr = strMinZhuDangPai + "\r\n（" + strRuDangShiJian + "）";
                        return retStr;
                    }
                    if ((!hasRuDangShiJian) && hasMinZhuDangPai)
                    {
                        retStr = "（" + strMinZhuDangPai + "）";
                        return retStr;
                    }
                    if ((!hasRuDangShiJian) && (!hasMinZhuDangPai))
                    {
                        return "";
                    }
                }
                catch (Exception exp)
                {
                }
                return retStr;
            }



            /// <summary>
            /// Type 1 gives "yyyy.MM.dd  HH:mm", with two spaces before the 24-hour time. Type 2
            /// gives "yyyy-MM-dd" and type 3 "yyyyMMdd"; any other type returns "". Month, day,
            /// hour and minute are zero-padded by hand to two digits.
            /// </summary>
            public static string GetFormattedTimeStr(DateTime obj_DateTime, int i_formattedType)
            {
                string retStr = "";
                switch (i_formattedType)
                {
                    case 1:
                        retStr += obj_DateTime.Year.ToString();
                        retStr += ".";
                        if (obj_DateTime.Month < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Month.ToString();
                        retStr += ".";
                        if (obj_DateTime.Day < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Day.ToString();
                        retStr += "  ";
                        if (obj_DateTime.Hour < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Hour.ToString();
                        retStr += ":";
                        if (obj_DateTime.Minute < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Minute.ToString();
                        break;

                    case 2:
                        retStr += obj_DateTime.Year.ToString();
                        retStr += "-";
                        if (obj_DateTime.Month < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Month.ToString();
                        retStr += "-";
                        if (obj_DateTime.Day < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Day.ToString();
                        break;

                    case 3:
                        retStr += obj_DateTime.Year.ToString();
                        if (obj_DateTime.Month < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Month.ToString();
                        if (obj_DateTime.Day < 10)
                        {
                            retStr += "0";
                        }
                        retStr += obj_DateTime.Day.ToString();
                        break;
                }
                return retStr;
            }

            /// <summary>
            /// 判断字符是否为数字
            /// </summary>
            private static bool IsDigital(char c)
            {
                // Accepts only ASCII '0' to '9'. Full-width digits and other Unicode digits return
                // false, unlike char.IsDigit.
                if (c == '0' || c == '1' || c == '2' || c == '3' || c == '4' || c == '5' || c == '6' || c == '7' || c == '8' || c == '9')
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// 转换全角符号为半角符号
            /// </summary>
            public static string ToDBC(string input)
            {
                // Maps the ideographic space U+3000 (12288) to an ASCII space. It shifts
                // full-width forms 65281..65374 down by 65248 onto ASCII '!'..'~', so '０' (65296)
                // becomes '0'. The full-width semicolon 65307 is skipped, so the '；' that the
                // RuDangShiJian parsing splits on is kept.
                char[] c = input.ToCharArray();

                for (int i = 0; i < c.Length; i++)
                {
                    if (c[i] == 12288)
                    {
                        c[i] = (char)32;
                        continue;
                    }
                    if (c[i] > 65280 && c[i] < 65375)
                        if (c[i] == 65307)
                            continue;
                        else
                            c[i] = (char)(c[i] - 65248);
                }
                return new string(c);
            }
        }
    }
}
