/*
 * Keeps two lists of lower-case table names, which its comment ties to telling single tables from
 * multi tables; each instance gets its own lists.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections;


namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// SqlPlate 的摘要说明。
	/// </summary>
	internal class SqlPlate
	{
		System.Data.DataTable sqlPlateTable;

		//单表和多表的判断
		public System.Collections.ArrayList table1Name=new System.Collections.ArrayList(new string[]{"zb02","partymana","jb001","jb002"});
		public System.Collections.ArrayList table2Name=new System.Collections.ArrayList(new string[]{"jb01","jb02"});
		public  SqlPlate(string  tablename)
		{

		}
	}
}
