/*
 * Plain record of four read-write properties; RID, B00 and NodeID start as fresh random Guids and
 * Dmcod as an empty string, so a new instance has no null members.
 */
using System;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{
	public class B01_JB02_R
	{
		public B01_JB02_R()
		{}
		private Guid rID=Guid.NewGuid();
		public  Guid RID
		{
			get{ return rID;}
			set{ rID = value;}
		}
		private Guid b00=Guid.NewGuid();
		public  Guid B00
		{
			get{ return b00;}
			set{ b00 = value;}
		}
		private Guid nodeID=Guid.NewGuid();
		public  Guid NodeID
		{
			get{ return nodeID;}
			set{ nodeID = value;}
		}
		private string dmcod="";
		public  string Dmcod
		{
			get{ return dmcod;}
			set{ dmcod = value;}
		}
	}
}
