/*
 * Plain record of four read-write properties; a new instance gets fresh random Guids for RID, A00
 * and NodeID and an empty Dmcod, so no property starts out null.
 */
using System;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;

namespace SolraDex.GBXXGL.Data
{
	public class A01_JB03_R
	{
		public A01_JB03_R()
		{}

		private Guid rID=Guid.NewGuid();
		public  Guid RID
		{
			get{ return rID;}
			set{ rID = value;}
		}
		private Guid a00=Guid.NewGuid();
		public  Guid A00
		{
			get{ return a00;}
			set{ a00 = value;}
		}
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
	}
}
