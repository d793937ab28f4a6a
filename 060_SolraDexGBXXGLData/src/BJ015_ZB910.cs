/*
 * Plain record of four read-write properties; REL_ID and Zb910NodeID start as fresh random Guids
 * and both Dmcod strings start empty. BJ015_ZB910DAO filters and deletes rows by these values.
 */
using System;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{
	public class BJ015_ZB910
	{
		public BJ015_ZB910()
		{}
		private Guid rEL_ID=Guid.NewGuid();
		public  Guid REL_ID
		{
			get{ return rEL_ID;}
			set{ rEL_ID = value;}
		}
		private string bJ015Dmcod="";
		public  string BJ015Dmcod
		{
			get{ return bJ015Dmcod;}
			set{ bJ015Dmcod = value;}
		}
		private Guid zb910NodeID=Guid.NewGuid();
		public  Guid Zb910NodeID
		{
			get{ return zb910NodeID;}
			set{ zb910NodeID = value;}
		}
		private string zb910Dmcod="";
		public  string Zb910Dmcod
		{
			get{ return zb910Dmcod;}
			set{ zb910Dmcod = value;}
		}
	}
}
