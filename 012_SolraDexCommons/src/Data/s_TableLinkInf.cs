/*
 * A settable data holder for one s_TableLinkInf record, which s_TableLinkInfDAO loads, saves and
 * queries through NHibernate. String properties start empty rather than null, integers start at
 * zero, and no property checks its value.
 */
namespace SolraDex.Commons.Data
{
	/// <summary>
	/// 表链接信息
	/// </summary>
	public class s_TableLinkInf
	{
		public s_TableLinkInf()
		{
		}

		private int linkId;

		public int LinkId
		{
			get{return linkId;}
			set{linkId=value;}
		}

		private string srcTbl="";

		public string SrcTbl
		{
			get{return srcTbl;}
			set{srcTbl=value;}
		}

		private string desTbl="";

		public string DesTbl
		{
			get{return desTbl;}
			set{desTbl=value;}
		}

		private string cmpExpr="";

		public string CmpExpr
		{
			get{return cmpExpr;}
			set{cmpExpr=value;}
		}

		private string desAggr="";

		public string DesAggr
		{
			get{return desAggr;}
			set{desAggr=value;}
		}

		private int yesSgl;

		public int YesSgl
		{
			get{return yesSgl;}
			set{yesSgl=value;}
		}

		private string linkDsc="";

		public string LinkDsc
		{
			get{return linkDsc;}
			set{linkDsc=value;}
		}

		private int isDefault;

		public int IsDefault
		{
			get{return isDefault;}
			set{isDefault=value;}
		}
	}
}
