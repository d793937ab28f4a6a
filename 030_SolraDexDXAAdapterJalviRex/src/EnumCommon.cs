/*
 * Enumerations shared by the adapter: event kinds, handling kinds with many alias spellings, kinds
 * of table operation in incoming messages, and unit filters.
 */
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

		/// <summary>
		/// Members that share a value are the same value at run time, so a switch case on Update
		/// also catches Modify or 修改, and converting a value back to text may give any of its
		/// aliases.
		/// </summary>
		public enum HandleTypes{Add=1, Update=3, Delete=5, DeleteAdd=6, UserDefineFunction=7, ThenUserDefineFunction=8 ,ContrastInfoSet=9,DeleteByX00=10,DelGBShare=11,DelGBShare2=12,
			// Names the callers in 007/008/013/022/037/045/060/061 use: a spelling of add, update or delete
			// takes that member's value and is handled as it; the others have values of their own.
			ADD=1, add=1, Insert=1, INSERT=1, insert=1, HandleType_Add=1, HandTypeInsert=1, AFTERADD=1, 增加=1, 新增=1,
			UPDATE=3, update=3, UpData=3, Edit=3, Modify=3, MODIFY=3, to_Modify=3, HandleType_Update=3, UpdateSingle=3, AFTEREDIT=3, 修改=3, 更新=3, 批量修改=3,
			DELETE=5, delete=5, DELET=5, HandleType_Delete=5, to_Del=5, deleteMain=5, deleteSub=5, ROWDELETE=5, AFTERDEL=5, 删除=5, 清除=5,
			Delete_Insert=6, delupinsert=6, Delupinsert=6,
			/// <summary>
			/// The members after Max have no explicit value and count up from 14: cz is 14,
			/// UpdateOrAdd is 15, and so on up to Sql.
			/// </summary>
			Max=13, cz, UpdateOrAdd, AddAndUpdate, InsteadObbevik, DataFromObbevik, CalculateDB, OnlyDmLog, Learn2Logic, Proc, NodeRule, SaveRelation,
			SaveLog, SYNC_JB01_NODE, PEOPLE, Initial, Import, HandleRelatedData, DataBase, Database, DataBatch, CoreManger, BUSIROW, BUSIROWDELETE,
			ArrangePC, ALARM_JB01, AFFAIR_LEVEL_PULL, Sql}
		//发送来的通信XML分类
		public enum TableOperateTypes{A=1, B=2, C=3, D=4, E=1, CodNode=5, Code=6 ,R=7, Hiber=8, OtherTableType=9, Procedure=10};
		/// <summary>
		/// 报表设计器编辑单位的过滤类型
		/// </summary>
        public enum UnitFilterTypes { NoNode = 0, LocalNode = 1, LocalandBelow = 2 }
	}
}
