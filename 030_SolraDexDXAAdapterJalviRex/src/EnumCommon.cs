using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// EnumCommon 的摘要说明。
	/// </summary>
	public class EnumCommon
	{
		public EnumCommon()
		{}

		public enum EventTypes{Person=1,Unit=3,Organize=4}

		public enum HandleTypes{Add=1, Update=3, Delete=5, DeleteAdd=6, UserDefineFunction=7, ThenUserDefineFunction=8 ,ContrastInfoSet=9,DeleteByX00=10,DelGBShare=11,DelGBShare2=12}
		//发送来的通信XML分类
		public enum TableOperateTypes{A=1, B=2, C=3, D=4, E=1, CodNode=5, Code=6 ,R=7, Hiber=8, OtherTableType=9, Procedure=10};
		/// <summary>
		/// 报表设计器编辑单位的过滤类型
		/// </summary>
        public enum UnitFilterTypes { NoNode = 0, LocalNode = 1, LocalandBelow = 2 }
	}
}
