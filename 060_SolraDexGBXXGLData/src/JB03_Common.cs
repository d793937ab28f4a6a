/*
 * Mutable record with the same fields as JB03 except NodeID and IsCommon; strings start empty and
 * numbers and the flag start at their defaults. JB03_CommonDAO fills one from a single row matched
 * by Dmcod alone, with no node involved.
 */
using System;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{
	public class JB03_Common
	{
		public JB03_Common()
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
		/// <summary>
		/// JB03_CommonDAO fills InpFrq, YesPrv and Attribute with int.Parse, so a stored null in
		/// any of them makes that lookup throw.
		/// </summary>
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
        /// JB03_CommonDAO sets this to true only when the stored text is exactly "1".
        /// </summary>
        private bool isCanUse;

        public bool IsCanUse
        {
            get { return isCanUse; }
            set { isCanUse = value; }
        }

	}
}
