/*
 * Plain entity for one ZB910 code entry, holding the same fields as JB01, including NodeID and
 * IsCanUse.
 */
using System;
namespace SolraDex.GBXXGL.Data 
{
	/// <summary>
	/// Fields default to empty strings and zeros rather than null, so a property of a new instance
	/// returns null only after a setter stores null.
	/// </summary>
	public class ZB910  
	{
		public ZB910()
		{
		}
		//委托键
		private string dmcod="";
		//委托机构ID
		private Guid nodeID = Guid.NewGuid();
		//代码分组
		private string dmGrp="";
		//代码名称
		private string dmCpt="";
		//代码级次
		private string dmLevCod="";
		//代码缩写1
		private string dmAbr1="";
		//代码缩写2
		private string dmAbr2="";
		//拼音缩写
		private string inpAbr="";
		//层级PATH
		private string dmHnd="";
		//排序ID
		private int inpFrq=0;
		//专项标识
		private int yesPrv=0;
		//属性
		private int attribute=0;
        //是否使用
        private bool isCanUse = false;
		public string Dmcod
		{
			get { return dmcod;}
			set {dmcod= value;}
		}
		/// <summary>
		/// Every new instance gets a random NodeID, so code that creates entries for an existing
		/// node must assign it.
		/// </summary>
		public Guid NodeID
		{
			get { return nodeID;}
			set {nodeID= value;}
		}
		public string DmGrp
		{
			get { return dmGrp;}
			set {dmGrp= value;}
		}
		public string DmCpt
		{
			get { return dmCpt;}
			set {dmCpt= value;}
		}
		public string DmLevCod
		{
			get { return dmLevCod;}
			set {dmLevCod= value;}
		}
		public string DmAbr1
		{
			get { return dmAbr1;}
			set {dmAbr1= value;}
		}
		public string DmAbr2
		{
			get { return dmAbr2;}
			set {dmAbr2= value;}
		}
		public string InpAbr
		{
			get { return inpAbr;}
			set {inpAbr= value;}
		}
		public string DmHnd
		{
			get { return dmHnd;}
			set {dmHnd= value;}
		}
		public int InpFrq
		{
			get { return inpFrq;}
			set {inpFrq= value;}
		}
		public int YesPrv
		{
			get { return yesPrv;}
			set {yesPrv= value;}
		}
		public int Attribute
		{
			get { return attribute;}
			set {attribute= value;}
		}
        /// <summary>
        /// Defaults to false, as every number here defaults to 0.
        /// </summary>
        public bool IsCanUse
        {
            get { return isCanUse; }
            set { isCanUse = value; }
        }
	}
}
