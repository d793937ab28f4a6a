/*
 * Holds one row of a code table as plain properties; the DataRow constructor copies named columns
 * into them, while the other constructors leave the defaults in place.
 */
using System;
using System.Data;

namespace SolraDex.Query.Data
{
    //常用名称对应表
    public class ZB02
    {
        /// <summary>
        /// Strings start empty rather than null, so an object built by the parameterless or
        /// two-argument constructor returns "" for every text property that was not set.
        /// </summary>
        private string dmcod = "", dmGrp = "", dmCpt = "", dmLevCod = "", dmAbr1 = "", dmAbr2 = "";
        private string inpAbr = "", dmHnd = "";
        private int inpFrq, yesPrv, attribute;
        private bool isCanUse;

        public ZB02()
        {
        }
        public ZB02(DataRow dr)
        {
            // Text columns go through ToString, so a DBNull cell becomes an empty string instead
            // of throwing.
            Dmcod = dr["Dmcod"].ToString();
            DmAbr1 = dr["DmAbr1"].ToString();
            DmAbr2 = dr["DmAbr2"].ToString();
            DmGrp = dr["DmGrp"].ToString();
            DmHnd = dr["DmHnd"].ToString();
            DmLevCod = dr["DmLevCod"].ToString();
            InpAbr = dr["InpAbr"].ToString();
            // These direct casts need the columns to hold Int32 and bool values; a DBNull cell or
            // another numeric type throws InvalidCastException.
            InpFrq = (Int32)dr["InpFrq"];
            IsCanUse = (bool)dr["IsCanUse"];
            Attribute = (Int32)dr["Attribute"];
            DmCpt = dr["DmCpt"].ToString();
            // YesPrv is parsed from text instead, so any column type whose text is a whole number
            // works, but DBNull gives "" and int.Parse throws FormatException.
            YesPrv = int.Parse(dr["YesPrv"].ToString());
        }
        public ZB02(string dmcod, int inpfrq)
        {
            // Only the code and frequency are set; YesPrv and Attribute stay 0 and IsCanUse stays
            // false.
            this.dmcod = dmcod;
            InpFrq = inpfrq;
        }
        public String Dmcod
        {
            get { return dmcod; }
            set { dmcod = value; }
        }
        public String DmGrp
        {
            get { return dmGrp; }
            set { dmGrp = value; }
        }
        public String DmCpt
        {
            get { return dmCpt; }
            set { dmCpt = value; }
        }
        public String DmLevCod
        {
            get { return dmLevCod; }
            set { dmLevCod = value; }
        }
        public String DmAbr1
        {
            get { return dmAbr1; }
            set { dmAbr1 = value; }
        }
        public String DmAbr2
        {
            get { return dmAbr2; }
            set { dmAbr2 = value; }
        }
        public String InpAbr
        {
            get { return inpAbr; }
            set { inpAbr = value; }
        }
        public String DmHnd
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
