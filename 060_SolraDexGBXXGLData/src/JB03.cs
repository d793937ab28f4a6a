/*
 * Mutable record for JB03 data. Strings start empty, NodeID starts as a fresh random Guid, and
 * numbers and flags start at their defaults. JB03DAO reads and deletes a single record by the pair
 * of Dmcod and NodeID.
 */
using System;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{
	public class JB03
	{
		public JB03()
		{}
		private string dmcod="";
		public  string Dmcod
		{
			get{ return dmcod;}
			set{ dmcod = value;}
		}
		private Guid nodeID=Guid.NewGuid();
		public  Guid NodeID
		{
			get{ return nodeID;}
			set{ nodeID = value;}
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
		/// <summary>
		/// JB03DAO's delete methods remove only records whose Attribute is not 0, so a value of 0
		/// keeps a record from being deleted there.
		/// </summary>
		private int attribute;
		public  int Attribute
		{
			get{ return attribute;}
			set{ attribute = value;}
		}
        private bool isCanUse;
        public bool IsCanUse
        {
            get { return isCanUse; }
            set { isCanUse = value; }
        }

        /// <summary>
        /// IsCommon is not among the columns JB03DAO.GetJB03 reads, so records built there keep
        /// IsCommon false.
        /// </summary>
        private bool isCommon;
        public bool IsCommon
        {
            get { return isCommon; }
            set { isCommon = value; }
        }
	
	}
}
