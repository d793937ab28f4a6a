/*
 * Holds one reporting unit's data as mutable properties over plain backing fields, plus Children
 * and Parent references so units can form a tree. Most string fields start as empty strings, while
 * the three time fields start as null. No setter validates its value; only ErrDsc rewrites line
 * breaks, both when storing and when reading.
 */
using System;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// 单位的JavaBean
    /// </summary>
    public class Stat_RptUnits
    {
        /// <summary>
        /// Each instance gets a fresh random Guid, so a newly built unit has its own Uid before one
        /// is assigned.
        /// </summary>
        private Guid uid = Guid.NewGuid();
        /// <summary>
        /// Units never given an order all keep 0 and so share the same sort key.
        /// </summary>
        private int uorder = 0;
        private string name = "";
        private string rptName = "";
        private string tel = "";
        private string uSpell = "";
        /// <summary>
        /// rptTime, statTime and updateRpttime default to null rather than "", so readers of these
        /// three must handle null.
        /// </summary>
        private string rptTime;
        private string statTime;
        private string updateRpttime;
        /// <summary>
        /// Through the ErrDsc property null becomes "" and each CRLF becomes &lt;br/&gt;, e.g.
        /// setting "a\r\nb" stores "a&lt;br/&gt;b"; after any set this field holds no null.
        /// </summary>
        private string errDsc = "";
        private string grade = "";
        private string assess = "";
        private string unitCode = "";
        private string address = "";
        private string relMan = "";
        private string regionCode = "";
        private string postCode = "";
        private string dept = "";
        private string subject = "";
        private string isCenter = "";
        private string unitLevel = "";
        private string prepareLevel = "";
        private string gKDmcod = "";
        /// <summary>
        /// Stays 0 until set; nothing here limits it to the values listed on the UnitType property.
        /// </summary>
        private int unitType = 0;
        private string mobileTel = "";
        private string email = "";
        private string relleader = "";
        /// <summary>
        /// Starts as an empty ArrayList, so Children is not null on a new object unless the setter
        /// assigns null; the setter replaces the whole list.
        /// </summary>
        private System.Collections.IList children = new System.Collections.ArrayList();
        /// <summary>
        /// Null until assigned; nothing here keeps Parent and the parent's Children in step, so
        /// callers must set both sides.
        /// </summary>
        private Stat_RptUnits parent;

        /// <summary>
        /// Does nothing; every default comes from the field initializers above.
        /// </summary>
        public Stat_RptUnits()
        {

        }

        #region 各种属性

        /// <summary>
        /// 单位ID
        /// </summary>
        public Guid Uid { get { return uid; } set { uid = value; } }

        /// <summary>
        /// 排序编号
        /// </summary>
        public int Uorder { get { return uorder; } set { uorder = value; } }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// 调查表中的单位名称
        /// </summary>
        public string RptName { get { return rptName; } set { rptName = value; } }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Tel { get { return tel; } set { tel = value; } }

        /// <summary>
        /// 首字母
        /// </summary>
        public string USpell { get { return uSpell; } set { uSpell = value; } }

        /// <summary>
        /// 填报时间
        /// </summary>
        public string RptTime { get { return rptTime; } set { rptTime = value; } }

        /// <summary>
        /// 统计时间
        /// </summary>
        public string StatTime { get { return statTime; } set { statTime = value; } }

        /// <summary>
        /// 改变填报进度时间
        /// </summary>
        public string updateRptTime { get { return updateRpttime; } set { updateRpttime = value; } }

        /// <summary>
        /// 审核纠错描述，在表中为ErrDsc(不知为啥此处用ErrDesc的话，哪怕给此属性取另外名字也会出现数据库连接超时)        
        /// </summary>
        public string ErrDsc { get { return (errDsc ?? "").Replace("\r\n", "<br/>"); } set { errDsc = (value ?? "").Replace("\r\n", "<br/>"); } }

        /// <summary>
        ///等级
        /// </summary>
        public string Grade { get { return grade; } set { grade = value; } } // 单位等级

        /// <summary>
        /// Like Grade, a free string with a "" default and no check on its value.
        /// </summary>
        public string Assess { get { return assess; } set { assess = value; } } // 评估


        /// <summary>
        ///单位编码
        /// </summary>
        public string UnitCode { get { return unitCode; } set { unitCode = value; } }

        /// <summary>
        ///单位地址
        /// </summary>
        public string Address { get { return address; } set { address = value; } }

        /// <summary>
        ///联系人
        /// </summary>
        public string RelMan { get { return relMan; } set { relMan = value; } }

        /// <summary>
        ///行政区划代码
        /// </summary>
        public string RegionCode { get { return regionCode; } set { regionCode = value; } }

        /// <summary>
        ///邮政编码
        /// </summary>
        public string PostCode { get { return postCode; } set { postCode = value; } }

        /// <summary>
        ///最上级单位
        /// </summary>
        public string Dept { get { return dept; } set { dept = value; } }

        /// <summary>
        ///管理学科
        /// </summary>
        public string Subject { get { return subject; } set { subject = value; } }

        /// <summary>
        ///是否研究生培养单位
        /// </summary>
        public string IsCenter { get { return isCenter; } set { isCenter = value; } }

        /// <summary>
        ///本单位办学层次
        /// </summary>
        public string UnitLevel { get { return unitLevel; } set { unitLevel = value; } }

        /// <summary>
        ///授权学科点数
        /// </summary>
        public string PrepareLevel { get { return prepareLevel; } set { prepareLevel = value; } }

        /// <summary>
        ///隶属部门代码
        /// </summary>
        public string GKDmcod { get { return gKDmcod; } set { gKDmcod = value; } }

        /// <summary>
        ///用于区分单位的类型：单位0---在前台报表中，该单位前是否用图片
        ///单位分直属可报表：1，直属非报表：2，非直属可报表：3，非直属非报表（纯单位）：4
        /// </summary>
        public int UnitType { get { return unitType; } set { unitType = value; } }

        /// <summary>
        ///联系人手机号码
        /// </summary>
        public string MobileTel { get { return mobileTel; } set { mobileTel = value; } }

        /// <summary>
        ///联系人电子邮箱
        /// </summary>
        public string Email { get { return email; } set { email = value; } }

        /// <summary>
        ///分管领导
        /// </summary>
        public string RelLeader { get { return relleader; } set { relleader = value; } }

        /// <summary>
        ///子节点
        /// </summary>
        public System.Collections.IList Children { get { return children; } set { children = value; } }

        /// <summary>
        ///父节点
        /// </summary>
        public Stat_RptUnits Parent { get { return parent; } set { parent = value; } }
        #endregion
    }
}
