/*
 * Holds one row of a code table (字典数据) as typed properties. It can be built empty, from a code and
 * input frequency alone, or from a DataRow whose columns have the same names as the properties.
 */
using System;
using System.Data;
namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// 字典数据实体
    /// </summary>
    public class ZB02
    {
        /// <summary>
        /// Strings start as "" and the numeric and bool fields start as 0 and false, so the shorter
        /// constructors leave them at these values.
        /// </summary>
        private string dmcod = "";
        private string dmGrp = "";
        private string dmCpt = "";
        private string dmLevCod = "";
        private string dmAbr1 = "";
        private string dmAbr2 = "";
        private string inpAbr = "";
        private string dmHnd = "";
        private int inpFrq;
        private int yesPrv;
        private int attribute;
        private bool isCanUse;
        public ZB02()
        { }
        /// <summary>
        /// 设置查询和权重实例
        /// </summary>
        public ZB02(string dmcod, int inpfrq)
        {
            this.dmcod = dmcod;
            this.InpFrq = inpfrq;
        }
        /// <summary>
        /// String columns are read through ToString, so a DBNull value becomes "". The column names
        /// used here must match the columns of the source row.
        /// </summary>
        public ZB02(DataRow dr)
        {
            this.Dmcod = dr["Dmcod"].ToString();
            this.DmAbr1 = dr["DmAbr1"].ToString();
            this.DmAbr2 = dr["DmAbr2"].ToString();
            this.DmGrp = dr["DmGrp"].ToString();
            this.DmHnd = dr["DmHnd"].ToString();
            this.DmLevCod = dr["DmLevCod"].ToString();
            this.InpAbr = dr["InpAbr"].ToString();
            // InpFrq and Attribute are unboxed directly, so these columns must be non-null int; a
            // DBNull value or another numeric type throws InvalidCastException. IsCanUse must
            // likewise be a non-null bool.
            this.InpFrq = (int)dr["InpFrq"];
            this.IsCanUse = (bool)dr["IsCanUse"];
            this.Attribute =(int)dr["Attribute"];
            this.DmCpt = dr["DmCpt"].ToString();
            // YesPrv is parsed from its text form instead, so any column type whose text is an
            // integer works; an empty or DBNull value throws FormatException.
            this.YesPrv = int.Parse(dr["YesPrv"].ToString());
        }
        public string Dmcod
        {
            get { return dmcod; }
            set { dmcod = value; }
        }
        public string DmGrp
        {
            get { return dmGrp; }
            set { dmGrp = value; }
        }
        public string DmCpt
        {
            get { return dmCpt; }
            set { dmCpt = value; }
        }
        public string DmLevCod
        {
            get { return dmLevCod; }
            set { dmLevCod = value; }
        }
        public string DmAbr1
        {
            get { return dmAbr1; }
            set { dmAbr1 = value; }
        }
        public string DmAbr2
        {
            get { return dmAbr2; }
            set { dmAbr2 = value; }
        }
        public string InpAbr
        {
            get { return inpAbr; }
            set { inpAbr = value; }
        }
        public string DmHnd
        {
            get { return dmHnd; }
            set { dmHnd = value; }
        }
        public int InpFrq
        {
            get { return inpFrq; }
            set { inpFrq = value; }
        }
        public int YesPrv
        {
            get { return yesPrv; }
            set { yesPrv = value; }
        }
        public int Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }
        public bool IsCanUse
        {
            get { return isCanUse; }
            set { isCanUse = value; }
        }
    }
}
