/*
 * Two plain holders. dbTableDZ describes a table with codes, descriptions, a property value, and
 * usage and deletion flags. The assembly-internal dbGroupDZ describes a group with its own code,
 * description, property, deletion flag, and the table and field codes it points to. Neither
 * contains logic beyond getters and setters.
 */
using System;
using System.Data.SqlClient;

namespace SolraDex.XTDZ.Data.dbTableDZ
{
	/// <summary>
	/// dbTableDZ 的摘要说明。
	/// </summary>
	public class dbTableDZ
	{
		/// <summary>
		/// 是否只支持单条记录
		/// </summary>
		private Boolean isSingleRecord;
		/// <summary>
		/// 表属性
		/// </summary>
		private int tableProp;
		/// <summary>
		/// 是否有被其他引用
		/// </summary>
		private int isUseCnt;
		/// <summary>
		/// 是否允许删除
		/// </summary>
		private bool isCanDel;

        /// <summary>
        /// String fields start as empty strings; the numeric and bool fields above start at their
        /// defaults of 0 and false.
        /// </summary>
        private string tblCod = "";

        private string grpCod = "";

        private string tableDsc = "";

        /// <summary>
        /// tableDEsc differs from tableDsc only in letter case and is a separate value, exposed as
        /// TableDEsc rather than TableDsc.
        /// </summary>
        private string tableDEsc = "";
		public dbTableDZ()
        {
		}

        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }

        public string GrpCod
        {
            get { return grpCod; }
            set { grpCod = value; }
        }

        public string TableDsc
        {
            get { return tableDsc; }
            set { tableDsc = value; }
        }

        /// <summary>
        /// 是否只支持单条记录
        /// </summary>
        public bool IsSingleRecord
        {
            get { return isSingleRecord; }
            set { isSingleRecord = value; }
        }

        /// <summary>
        /// 表属性
        /// </summary>
        public int TableProp
        {
            get { return tableProp; }
            set { tableProp = value; }
        }

        /// <summary>
        /// 是否有被其他引用
        /// </summary>
        public int IsUseCnt
        {
            get { return isUseCnt; }
            set { isUseCnt = value; }
        }

        /// <summary>
        /// 是否允许删除
        /// </summary>
        public bool IsCanDel
        {
            get { return isCanDel; }
            set { isCanDel = value; }
        }

        public string TableDEsc
        {
            get { return tableDEsc; }
            set { tableDEsc = value; }
        }
	}

		
	/// <summary>
	/// GroupDZ 的摘要说明。
	/// </summary>
	internal class  dbGroupDZ
	{
        /// <summary>
        /// dbGroupDZ is internal, so only code in the same assembly can create or read it.
        /// </summary>
        private string grpCod = "";

        private string groupDsc = "";

        private int groupProp;

        /// <summary>
        /// isCanDel is an int here, whereas dbTableDZ keeps a field of the same name as a bool.
        /// </summary>
        private int isCanDel;

        private string tableCod = "";

        private string fieldCod = "";
		/// <summary>
		/// Sets nothing; all fields keep their initial values.
		/// </summary>
		public dbGroupDZ()
		{
		}

        public string GrpCod
        {
            get { return grpCod; }
            set { grpCod = value; }
        }

        public string GroupDsc
        {
            get { return groupDsc; }
            set { groupDsc = value; }
        }

        public int GroupProp
        {
            get { return groupProp; }
            set { groupProp = value; }
        }

        public int IsCanDel
        {
            get { return isCanDel; }
            set { isCanDel = value; }
        }

        public string TableCod
        {
            get { return tableCod; }
            set { tableCod = value; }
        }

        public string FieldCod
        {
            get { return fieldCod; }
            set { fieldCod = value; }
        }
	}
}
