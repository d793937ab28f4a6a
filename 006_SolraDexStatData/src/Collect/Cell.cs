/*
 * Plain holder of eight string values, T, C, R, Rel, V1, V2, Tname and Uname. Each is a property
 * over its own field with no checks or conversion, and every value stays null until it is set.
 */
namespace SolraDex.Stat.Data.Collect
{
	/// <summary>
	/// Summary description for Cell.
	/// </summary>
	public class Cell
	{
		public Cell()
		{
		}

		string t;
		public string T
		{
			get{return t;}
			set{t=value;}
		}

		string c;
		public string C
		{
			get{return c;}
			set{c=value;}
		}

		string r;
		public string R
		{
			get{ return r;}
			set{ r=value;}
		}

		string rel;
		public string Rel
		{
			get{return rel;}
			set{rel=value;}
		}

		string v1;
		public string V1
		{
			get{return v1;}
			set{v1=value;}
		}
		string v2;
		public string V2
		{
			get{return v2;}
			set{v2=value;}
		}

		string tname;
		public string Tname
		{
			get{return tname;}
			set{tname=value;}
		}
		string uname;
		public string Uname
		{
			get{ return uname;}
			set{uname=value;}
		}

	}
    
}
