/*
 * Mutable record for BJ015 data. Its strings start empty and its ints and bool start at their
 * defaults, so a new instance has no null strings. BJ015DAO finds and deletes these records by
 * matching Dmcod.
 */
using System;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{
	public class BJ015
	{
		public BJ015()
		{}
		private string dmcod="";
		public  string Dmcod
		{
			get{ return dmcod;}
			set{ dmcod = value;}
		}
		private string dmGrp="";
		public  string DmGrp
		{
			get{ return dmGrp;}
			set{ dmGrp = value;}
		}
		private string dmCpt="";
		public  string DmCpt
		{
			get{ return dmCpt;}
			set{ dmCpt = value;}
		}
		private string dmLevCod="";
		public  string DmLevCod
		{
			get{ return dmLevCod;}
			set{ dmLevCod = value;}
		}
		private string dmAbr1="";
		public  string DmAbr1
		{
			get{ return dmAbr1;}
			set{ dmAbr1 = value;}
		}
		private string dmAbr2="";
		public  string DmAbr2
		{
			get{ return dmAbr2;}
			set{ dmAbr2 = value;}
		}
		private string inpAbr="";
		public  string InpAbr
		{
			get{ return inpAbr;}
			set{ inpAbr = value;}
		}
		private string dmHnd="";
		public  string DmHnd
		{
			get{ return dmHnd;}
			set{ dmHnd = value;}
		}
		private int inpFrq;
		public  int InpFrq
		{
			get{ return inpFrq;}
			set{ inpFrq = value;}
		}
		private int yesPrv;
		public  int YesPrv
		{
			get{ return yesPrv;}
			set{ yesPrv = value;}
		}
		private int attribute;
		public  int Attribute
		{
			get{ return attribute;}
			set{ attribute = value;}
		}
		/// <summary>
		/// KP0108 appears only on this record; JB03 and JB03_Common otherwise carry the same set of
		/// Dm and Inp fields.
		/// </summary>
		private string kP0108="";
		public  string KP0108
		{
			get{ return kP0108;}
			set{ kP0108 = value;}
		}
        private bool isCanUse;
        public bool IsCanUse
        {
            get { return isCanUse; }
            set { isCanUse = value; }
        }
	}
}
