/*
 * A plain settable data holder with no logic, carrying a dmgrp name and four integers; the string
 * starts empty rather than null and the integers start at zero.
 */
namespace SolraDex.Commons.Data
{
	/// <summary>
	/// s_CodeLevelDefine 的摘要说明。
	/// </summary>
	public class s_CodeLevelDefine
	{
		public s_CodeLevelDefine()
		{
		}


		private string dmGrp="";	    


		public string DmGrp
		{
			get{return dmGrp;}
			set{dmGrp=value;}
		}

		private int levelNum;

		public int LevelNum
		{
			get{return levelNum;}
			set{levelNum=value;}
		}
		
		private int bit;

		public int Bit
		{
			get{return bit;}
			set{bit=value;}
		}

		private int bitOffset;

		public int BitOffset
		{
			get{return bitOffset;}
			set{bitOffset=value;}
		}

		private int ineffective;

		public int Ineffective
		{
			get{return ineffective;}
			set{ineffective=value;}
		}	
	}
}
