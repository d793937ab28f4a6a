/*
 * Holds one report row as a mutable object whose properties map one-to-one onto the BAP_REPORT
 * columns named in each summary. BAP_REPORTDAO loads these objects through NHibernate, hands them
 * to callers and writes them back with Save or Update, so every property must stay readable and
 * writable. The field initialisers give a new instance a distinct key, empty strings and the
 * current time, so an object built with new can be saved without setting every value first.
 */
using System;
using NHibernate;
using log4net;

namespace SolraDex.Report.Data
{
    public class BAP_REPORT
    {
		#region 属性
        /// <summary>
        /// A fresh Guid per instance, so two reports built with new never share a key unless a
        /// caller assigns one.
        /// </summary>
        private System.Guid rEPORT_ID = System.Guid.NewGuid();
        /// <summary>
        /// 主键，报表ID:REPORT_ID
        /// </summary>
        public System.Guid REPORT_ID
        {
            get{ return rEPORT_ID; }
            set{ rEPORT_ID = value; }
        }
        private string nAME = "";
        /// <summary>
        /// 名称:NAME
        /// </summary>
        public string NAME
        {
            get{ return nAME; }
            set{ nAME = value; }
        }
        private int cUSER;
        /// <summary>
        /// 创建人:CUSER
        /// </summary>
        public int CUSER
        {
            get{ return cUSER; }
            set{ cUSER = value; }
        }
        /// <summary>
        /// Set to local time when the object is constructed, not when it is saved.
        /// </summary>
        private System.DateTime cDATE = System.DateTime.Now;
        /// <summary>
        /// 创建时间:CDATE
        /// </summary>
        public System.DateTime CDATE
        {
            get{ return cDATE; }
            set{ cDATE = value; }
        }
        private System.Guid dANWEI;
        /// <summary>
        /// 单位:DANWEI
        /// </summary>
        public System.Guid DANWEI
        {
            get{ return dANWEI; }
            set{ dANWEI = value; }
        }
        private System.Guid tAOBIAO_ID;
        /// <summary>
        /// 套表:TAOBIAO_ID
        /// </summary>
        public System.Guid TAOBIAO_ID
        {
            get{ return tAOBIAO_ID; }
            set{ tAOBIAO_ID = value; }
        }
        private System.Guid tEMPLATE_ID;
        /// <summary>
        /// 模板:TEMPLATE_ID
        /// </summary>
        public System.Guid TEMPLATE_ID
        {
            get{ return tEMPLATE_ID; }
            set{ tEMPLATE_ID = value; }
        }
        private bool iS_GENERATED;
        /// <summary>
        /// 是否生成:IS_GENERATED
        /// </summary>
        public bool IS_GENERATED
        {
            get{ return iS_GENERATED; }
            set{ iS_GENERATED = value; }
        }
        /// <summary>
        /// Also defaults to construction time whatever IS_GENERATED holds, so a report not yet
        /// generated still carries a date here.
        /// </summary>
        private System.DateTime gENERATE_DATE = System.DateTime.Now;
        /// <summary>
        /// 生成日期:GENERATE_DATE
        /// </summary>
        public System.DateTime GENERATE_DATE
        {
            get{ return gENERATE_DATE; }
            set{ gENERATE_DATE = value; }
        }
        private string dATA = "";
        /// <summary>
        /// 生成数据:DATA
        /// </summary>
        public string DATA
        {
            get{ return dATA; }
            set{ dATA = value; }
        }
		#endregion
    }
}
