/*
 * Builds and runs the SQL for saving, archiving and reading personnel roster rows through the
 * static DataSource helper. Every statement is plain concatenated text, and each string value
 * passes through PersonListSqlText.Escape first. The insert methods collect a column list and a
 * value list side by side, then put both into an INSERT template with string.Format. Callers fill
 * the public properties first and then call add, AddPersonList or a delete method, so the instance
 * fields are the only state passed between calls. The archive classes link a roster name row to
 * person rows by RecordID, ListRecordID and PersonRecordID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// 拼接SQL文本时对字符串值进行转义。
    /// </summary>
    internal static class PersonListSqlText
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal. It does not
        /// add the surrounding quotes, which every caller writes itself.
        /// </summary>
        internal static string Escape(string value)
        {
            // A null input comes back as null. When that result is concatenated into SQL text it
            // becomes empty, so the literal ends up as ''.
            if (value == null)
                return null;
            // For example, O'Neil becomes O''Neil, and inside quotes that reads back as the single
            // text O'Neil.
            return value.Replace("'", "''");
        }
    }

	/// <summary>
	/// BAP_PersonListData 的摘要说明。
	/// </summary>
    public class BAP_PersonListData_Standard
	{
        /// <summary>
        /// Each field backs the property of the same name, and every field starts as null.
        /// AddPersonList treats null and the empty string alike: such a column is either filled
        /// with a default or left out of the insert.
        /// </summary>
        protected string _RecordID;
        protected string _GroupID;
        protected string _UserID;
        protected string _B00;
        protected string _A00;
        protected string _A0101;
        protected string _A0201B;
        protected string _A0107;
        protected string _A0111B;
        protected string _BJJA08_BJJA0812_BJJA0830;
        protected string _BJJA08_BJJA0806_BJJA0809;
        protected string _A0601B;
        protected string _A0144B;
        protected string _A0134;
        protected string _A02_A0243_A0253;
        protected string _RenXianZhiJiShiJian;
        protected string _UnitMemo;
        protected string _SaveDate;
        protected string _jiguan;
        protected string _zhengzhimianmao;
        protected string _ShuXiLingYu;
        protected string _PeiYangFangXiang;
        protected string _PeiYangCuoShi;
        protected string _MCType;
        private string _BJJA2501;

        public string RecordID
        {
            set { _RecordID = value; }
            get { return _RecordID; }
        }
        public string GroupID
        {
            set { _GroupID = value; }
            get { return _GroupID; }
        }
        public string UserID
        {
            set { _UserID = value; }
            get { return _UserID; }
        }
        public string B00
        {
            set { _B00 = value; }
            get { return _B00; }
        }
        public string A00
        {
            set { _A00 = value; }
            get { return _A00; }
        }
        public string A0101
        {
            set { _A0101 = value; }
            get { return _A0101; }
        }
        public string A0201B
        {
            set { _A0201B = value; }
            get { return _A0201B; }
        }
        public string A0107
        {
            set { _A0107 = value; }
            get { return _A0107; }
        }
        public string A0111B
        {
            set { _A0111B = value; }
            get { return _A0111B; }
        }
        public string BJJA08_BJJA0812_BJJA0830
        {
            set { _BJJA08_BJJA0812_BJJA0830 = value; }
            get { return _BJJA08_BJJA0812_BJJA0830; }
        }
        public string BJJA08_BJJA0806_BJJA0809
        {
            set { _BJJA08_BJJA0806_BJJA0809 = value; }
            get { return _BJJA08_BJJA0806_BJJA0809; }
        }
        public string A0601B
        {
            set { _A0601B = value; }
            get { return _A0601B; }
        }
        public string A0144B
        {
            set { _A0144B = value; }
            get { return _A0144B; }
        }
        public string A0134
        {
            set { _A0134 = value; }
            get { return _A0134; }
        }
        public string A02_A0243_A0253
        {
            set { _A02_A0243_A0253 = value; }
            get { return _A02_A0243_A0253; }
        }
        public string RenXianZhiJiShiJian
        {
            set { _RenXianZhiJiShiJian = value; }
            get { return _RenXianZhiJiShiJian; }
        }
        public string UnitMemo
        {
            set { _UnitMemo = value; }
            get { return _UnitMemo; }
        }
        public string SaveDate
        {
            set { _SaveDate = value; }
            get { return _SaveDate; }
        }
        public string Jiguan
        {
            set { _jiguan = value; }
            get { return _jiguan; }
        }
        public string Zhengzhimianmao
        {
            set { _zhengzhimianmao = value; }
            get { return _zhengzhimianmao; }
        }
        public string ShuXiLingYu
        {
            set { _ShuXiLingYu = value; }
            get { return _ShuXiLingYu; }
        }
        public string PeiYangFangXiang
        {
            set { _PeiYangFangXiang = value; }
            get { return _PeiYangFangXiang; }
        }
        public string PeiYangCuoShi
        {
            set { _PeiYangCuoShi = value; }
            get { return _PeiYangCuoShi; }
        }
        public string MCType
        {
            set { _MCType = value; }
            get { return _MCType; }
        }
        /// <summary>
        /// Unlike the other fields, the BJJA2501 field is private, so derived classes can reach it
        /// only through this property.
        /// </summary>
        public string BJJA2501
        {
            set { _BJJA2501 = value; }
            get { return _BJJA2501; }
        }

        /// <summary>
        /// 2012-5-18：增加添加人员的方法：添加人员（不在历史库）
        /// </summary>
        public void AddPersonList()
        {
            // The name filed and its partner values grow in step. Every block below appends to
            // both or to neither, which keeps the column at position n paired with the value at
            // position n.
            string filed = "";
            string values = "";
            filed += "RecordID";
            // RecordID, GroupID and UserID are always inserted. A missing value makes the server
            // generate one with NEWID(), so these three columns are never null in the new row.
            if (_RecordID != null && _RecordID != "")
                values += "'" + PersonListSqlText.Escape(_RecordID) + "'";
            else
                values += "NEWID()";
            filed += ",GroupID";
            if (_GroupID != null && _GroupID != "")
                values += ",'" + PersonListSqlText.Escape(_GroupID) + "'";
            else
                values += ",NEWID()";
            filed += ",UserID";
            if (_UserID != null && _UserID != "")
                values += ",'" + PersonListSqlText.Escape(_UserID) + "'";
            else
                values += ",NEWID()";
            // B00 and A00 are always listed as columns. When they are unset, a SQL null is written
            // instead of a generated id.
            filed += ",B00";
            if (_B00 != null && _B00 != "")
                values += ",'" + PersonListSqlText.Escape(_B00) + "'";
            else
                values += ",null";
            filed += ",A00";
            if (_A00 != null && _A00 != "")
                values += ",'" + PersonListSqlText.Escape(_A00) + "'";
            else
                values += ",null";
            // Each column from here on is added only when its value is non-empty. An unset column
            // is left out of the INSERT entirely, so the table default applies to it rather than
            // an explicit null.
            if (_A0101 != null && _A0101 != "")
            {
                filed += ",A0101";
                values += ",'" + PersonListSqlText.Escape(_A0101) + "'";
            }
            if (_A0201B != null && _A0201B != "")
            {
                filed += ",A0201B";
                values += ",'" + PersonListSqlText.Escape(_A0201B) + "'";
            }
            if (_A0107 != null && _A0107 != "")
            {
                filed += ",A0107";
                values += ",'" + PersonListSqlText.Escape(_A0107) + "'";
            }
            if (_A0111B != null && _A0111B != "")
            {
                filed += ",A0111B";
                values += ",'" + PersonListSqlText.Escape(_A0111B) + "'";
            }
            if (_BJJA08_BJJA0812_BJJA0830 != null && _BJJA08_BJJA0812_BJJA0830 != "")
            {
                filed += ",BJJA08_BJJA0812_BJJA0830";
                values += ",'" + PersonListSqlText.Escape(_BJJA08_BJJA0812_BJJA0830) + "'";
            }
            if (_BJJA08_BJJA0806_BJJA0809 != null && _BJJA08_BJJA0806_BJJA0809 != "")
            {
                filed += ",BJJA08_BJJA0806_BJJA0809";
                values += ",'" + PersonListSqlText.Escape(_BJJA08_BJJA0806_BJJA0809) + "'";
            }
            if (_A0601B != null && _A0601B != "")
            {
                filed += ",A0601B";
                values += ",'" + PersonListSqlText.Escape(_A0601B) + "'";
            }
            if (_A0144B != null && _A0144B != "")
            {
                filed += ",A0144B";
                values += ",'" + PersonListSqlText.Escape(_A0144B) + "'";
            }
            if (_A0134 != null && _A0134 != "")
            {
                filed += ",A0134";
                values += ",'" + PersonListSqlText.Escape(_A0134) + "'";
            }
            if (_A02_A0243_A0253 != null && _A02_A0243_A0253 != "")
            {
                filed += ",A02_A0243_A0253";
                values += ",'" + PersonListSqlText.Escape(_A02_A0243_A0253) + "'";
            }
            if (_RenXianZhiJiShiJian != null && _RenXianZhiJiShiJian != "")
            {
                filed += ",RenXianZhiJiShiJian";
                values += ",'" + PersonListSqlText.Escape(_RenXianZhiJiShiJian) + "'";
            }
            if (_UnitMemo != null && _UnitMemo != "")
            {
                filed += ",UnitMemo";
                values += ",'" + PersonListSqlText.Escape(_UnitMemo) + "'";
            }
            // From here on the values are read through their properties rather than the fields.
            // The getters return the fields unchanged, so the SQL that results is the same either
            // way.
            if (Jiguan != null && Jiguan != "")
            {
                filed += ",jiguan";
                values += ",'" + PersonListSqlText.Escape(Jiguan) + "'";
            }
            if (Zhengzhimianmao != null && Zhengzhimianmao != "")
            {
                filed += ",Zhengzhimianmao";
                values += ",'" + PersonListSqlText.Escape(Zhengzhimianmao) + "'";
            }
            if (ShuXiLingYu != null && ShuXiLingYu != "")
            {
                filed += ",ShuXiLingYu";
                values += ",'" + PersonListSqlText.Escape(ShuXiLingYu) + "'";
            }
            if (PeiYangFangXiang != null && PeiYangFangXiang != "")
            {
                filed += ",PeiYangFangXiang";
                values += ",'" + PersonListSqlText.Escape(PeiYangFangXiang) + "'";
            }
            if (PeiYangCuoShi != null && PeiYangCuoShi != "")
            {
                filed += ",PeiYangCuoShi";
                values += ",'" + PersonListSqlText.Escape(PeiYangCuoShi) + "'";
            }
            if (MCType != null && MCType != "")
            {
                filed += ",MCType";
                values += ",'" + PersonListSqlText.Escape(MCType) + "'";
            }
            if (BJJA2501 != null && BJJA2501 != "")
            {
                filed += ",BJJA2501";
                values += ",'" + PersonListSqlText.Escape(BJJA2501) + "'";
            }
            // SaveDate is sent as quoted text and comes last in both lists. Any conversion to a
            // date type is left to the database.
            if (_SaveDate != null && _SaveDate != "")
            {
                filed += ",SaveDate";
                values += ",'" + PersonListSqlText.Escape(_SaveDate) + "'";
            }

            // For example, if only B00 is set to u1, the statement becomes INSERT INTO
            // BAP_PersonListData_Standard(RecordID,GroupID,UserID,B00,A00)VALUES(NEWID(),NEWID(),NEWID(),'u1',null).
            string command = "INSERT INTO BAP_PersonListData_Standard({0})VALUES({1})";
            command = string.Format(command, filed, values);
            // Any exception from the insert is caught and dropped. The caller gets no result and
            // no error either way, so it cannot tell whether the row was stored.
            try
            {
                DataSource.ExecuteNonQuery(command);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 2012-5-18：增加按照单位删除人员
        /// </summary>
        public void DeletePersonList()
        {
            // Deletes every row that matches both the current GroupID and B00, so both properties
            // must be set first. A null value turns into an empty literal, and the delete then
            // matches only rows whose column equals ''.
            string command = "delete from BAP_PersonListData_Standard where GroupID = '" + PersonListSqlText.Escape(_GroupID) + "' and B00 = '" + PersonListSqlText.Escape(_B00) + "'";
            try
            {
                DataSource.ExecuteNonQuery(command);
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// 得到用户的GroupID
        /// </summary>
        public string GetGroupIDByUserID(string UserID)
        {
            string groupId = "";
            // Looks up the group of a user by User_ID. Only the first column of the first row is
            // used.
            string command = "select GroupID from Bap_User where User_ID = '" + PersonListSqlText.Escape(UserID) + "'";
            // If the user has no row, Rows[0] throws, and nothing here catches it. A database null
            // in the first row comes back as an empty string through ToString.
            groupId = DataSource.ExecuteQuery(command).Rows[0][0].ToString();
            return groupId;
        }
    }


    /// <summary>
    /// BAP_PersonListData 的摘要说明。
    /// </summary>
    public class BAP_PersonListData_Standard_History
    {
        /// <summary>
        /// Holds the same person columns as BAP_PersonListData_Standard, minus GroupID, UserID and
        /// SaveDate. It is meant for writing rows into the history table.
        /// </summary>
        protected string _RecordID;
        protected string _B00;
        protected string _A00;
        protected string _A0101;
        protected string _A0201B;
        protected string _A0107;
        protected string _A0111B;
        protected string _BJJA08_BJJA0812_BJJA0830;
        protected string _BJJA08_BJJA0806_BJJA0809;
        protected string _A0601B;
        protected string _A0144B;
        protected string _A0134;
        protected string _A02_A0243_A0253;
        protected string _RenXianZhiJiShiJian;
        protected string _UnitMemo;
        protected string _jiguan;
        protected string _zhengzhimianmao;
        protected string _ShuXiLingYu;
        protected string _PeiYangFangXiang;
        protected string _PeiYangCuoShi;
        protected string _MCType;
        private string _BJJA2501;

        public string RecordID
        {
            set { _RecordID = value; }
            get { return _RecordID; }
        }
        public string B00
        {
            set { _B00 = value; }
            get { return _B00; }
        }
        public string A00
        {
            set { _A00 = value; }
            get { return _A00; }
        }
        public string A0101
        {
            set { _A0101 = value; }
            get { return _A0101; }
        }
        public string A0201B
        {
            set { _A0201B = value; }
            get { return _A0201B; }
        }
        public string A0107
        {
            set { _A0107 = value; }
            get { return _A0107; }
        }
        public string A0111B
        {
            set { _A0111B = value; }
            get { return _A0111B; }
        }
        public string BJJA08_BJJA0812_BJJA0830
        {
            set { _BJJA08_BJJA0812_BJJA0830 = value; }
            get { return _BJJA08_BJJA0812_BJJA0830; }
        }
        public string BJJA08_BJJA0806_BJJA0809
        {
            set { _BJJA08_BJJA0806_BJJA0809 = value; }
            get { return _BJJA08_BJJA0806_BJJA0809; }
        }
        public string A0601B
        {
            set { _A0601B = value; }
            get { return _A0601B; }
        }
        public string A0144B
        {
            set { _A0144B = value; }
            get { return _A0144B; }
        }
        public string A0134
        {
            set { _A0134 = value; }
            get { return _A0134; }
        }
        public string A02_A0243_A0253
        {
            set { _A02_A0243_A0253 = value; }
            get { return _A02_A0243_A0253; }
        }
        public string RenXianZhiJiShiJian
        {
            set { _RenXianZhiJiShiJian = value; }
            get { return _RenXianZhiJiShiJian; }
        }
        public string UnitMemo
        {
            set { _UnitMemo = value; }
            get { return _UnitMemo; }
        }
        public string Jiguan
        {
            set { _jiguan = value; }
            get { return _jiguan; }
        }
        public string Zhengzhimianmao
        {
            set { _zhengzhimianmao = value; }
            get { return _zhengzhimianmao; }
        }
        public string ShuXiLingYu
        {
            set { _ShuXiLingYu = value; }
            get { return _ShuXiLingYu; }
        }
        public string PeiYangFangXiang
        {
            set { _PeiYangFangXiang = value; }
            get { return _PeiYangFangXiang; }
        }
        public string PeiYangCuoShi
        {
            set { _PeiYangCuoShi = value; }
            get { return _PeiYangCuoShi; }
        }

        public string MCType
        {
            set { _MCType = value; }
            get { return _MCType; }
        }
        public string BJJA2501
        {
            set { _BJJA2501 = value; }
            get { return _BJJA2501; }
        }
        /// <summary>
        /// 2012-5-26 ：增加到历史表:_History
        /// </summary>
        public void add()
        {
            string filed = "";
            string values = "";
            filed += "RecordID";
            // Unlike AddPersonList, RecordID, B00 and A00 are checked only for null here. An empty
            // string is inserted as '' rather than NEWID() or null.
            if (_RecordID != null )
                values += "'" + PersonListSqlText.Escape(_RecordID) + "'";
            else
                values += "NEWID()";
            filed += ",B00";
            if (_B00 != null )
                values += ",'" + PersonListSqlText.Escape(_B00) + "'";
            else
                values += ",null";
            filed += ",A00";
            if (_A00 != null )
                values += ",'" + PersonListSqlText.Escape(_A00) + "'";
            else
                values += ",null";
            // The optional columns follow the same include-only-if-non-empty rule as
            // AddPersonList, in the same order. There is no SaveDate column at the end.
            if (_A0101 != null && _A0101 != "")
            {
                filed += ",A0101";
                values += ",'" + PersonListSqlText.Escape(_A0101) + "'";
            }
            if (_A0201B != null && _A0201B != "")
            {
                filed += ",A0201B";
                values += ",'" + PersonListSqlText.Escape(_A0201B) + "'";
            }
            if (_A0107 != null && _A0107 != "")
            {
                filed += ",A0107";
                values += ",'" + PersonListSqlText.Escape(_A0107) + "'";
            }
            if (_A0111B != null && _A0111B != "")
            {
                filed += ",A0111B";
                values += ",'" + PersonListSqlText.Escape(_A0111B) + "'";
            }
            if (_BJJA08_BJJA0812_BJJA0830 != null && _BJJA08_BJJA0812_BJJA0830 != "")
            {
                filed += ",BJJA08_BJJA0812_BJJA0830";
                values += ",'" + PersonListSqlText.Escape(_BJJA08_BJJA0812_BJJA0830) + "'";
            }
            if (_BJJA08_BJJA0806_BJJA0809 != null && _BJJA08_BJJA0806_BJJA0809 != "")
            {
                filed += ",BJJA08_BJJA0806_BJJA0809";
                values += ",'" + PersonListSqlText.Escape(_BJJA08_BJJA0806_BJJA0809) + "'";
            }
            if (_A0601B != null && _A0601B != "")
            {
                filed += ",A0601B";
                values += ",'" + PersonListSqlText.Escape(_A0601B) + "'";
            }
            if (_A0144B != null && _A0144B != "")
            {
                filed += ",A0144B";
                values += ",'" + PersonListSqlText.Escape(_A0144B) + "'";
            }
            if (_A0134 != null && _A0134 != "")
            {
                filed += ",A0134";
                values += ",'" + PersonListSqlText.Escape(_A0134) + "'";
            }
            if (_A02_A0243_A0253 != null && _A02_A0243_A0253 != "")
            {
                filed += ",A02_A0243_A0253";
                values += ",'" + PersonListSqlText.Escape(_A02_A0243_A0253) + "'";
            }
            if (_RenXianZhiJiShiJian != null && _RenXianZhiJiShiJian != "")
            {
                filed += ",RenXianZhiJiShiJian";
                values += ",'" + PersonListSqlText.Escape(_RenXianZhiJiShiJian) + "'";
            }
            if (_UnitMemo != null && _UnitMemo != "")
            {
                filed += ",UnitMemo";
                values += ",'" + PersonListSqlText.Escape(_UnitMemo) + "'";
            }
            if (Jiguan != null && Jiguan != "")
            {
                filed += ",jiguan";
                values += ",'" + PersonListSqlText.Escape(Jiguan) + "'";
            }
            if (Zhengzhimianmao != null && Zhengzhimianmao != "")
            {
                filed += ",Zhengzhimianmao";
                values += ",'" + PersonListSqlText.Escape(Zhengzhimianmao) + "'";
            }
            if (ShuXiLingYu != null && ShuXiLingYu != "")
            {
                filed += ",ShuXiLingYu";
                values += ",'" + PersonListSqlText.Escape(ShuXiLingYu) + "'";
            }
            if (PeiYangFangXiang != null && PeiYangFangXiang != "")
            {
                filed += ",PeiYangFangXiang";
                values += ",'" + PersonListSqlText.Escape(PeiYangFangXiang) + "'";
            }
            if (PeiYangCuoShi != null && PeiYangCuoShi != "")
            {
                filed += ",PeiYangCuoShi";
                values += ",'" + PersonListSqlText.Escape(PeiYangCuoShi) + "'";
            }
            if (MCType != null && MCType != "")
            {
                filed += ",MCType";
                values += ",'" + PersonListSqlText.Escape(MCType) + "'";
            }
            if (BJJA2501 != null && BJJA2501 != "")
            {
                filed += ",BJJA2501";
                values += ",'" + PersonListSqlText.Escape(BJJA2501) + "'";
            }

            // The statement is built the same way as in AddPersonList, and any exception is caught
            // and dropped in the same way.
            string command = "INSERT INTO BAP_PersonListData_Standard_History({0})VALUES({1})";
            command = string.Format(command, filed, values);
            try
            {
                DataSource.ExecuteNonQuery(command);
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// 2012-5-26 ：按照记录编号删除人员
        /// </summary>
        public void delete()
        {
            // Removes the rows of BAP_PersonListData_Standard whose RecordID equals the stored
            // _RecordID. A null _RecordID becomes '' in the filter.
            string command = "delete from BAP_PersonListData_Standard where RecordID = '" + PersonListSqlText.Escape(_RecordID) + "'";
            try
            {
                DataSource.ExecuteNonQuery(command);
            }

            catch (Exception e)
            {
            }
        }

    }


    /// <summary>
    /// 名册归档历史库 的摘要说明。
    /// </summary>
    public class BAP_PersonListName_Standard_History
    {
        /// <summary>
        /// 成员表记录节点
        /// </summary>
        protected string _RecordID;
        /// <summary>
        /// 保存名册的帐户
        /// </summary>
        protected string _UserID;
        /// <summary>
        /// 修改日期
        /// </summary>
        protected string _ModifiedDate;
        /// <summary>
        /// 名册名称
        /// </summary>
        protected string _RecordName;
        /// <summary>
        /// RecordID identifies this roster entry. BAP_PersonList_Name_Data_Standard_History refers
        /// to it through its ListRecordID.
        /// </summary>
        private string _MCType;

        public string RecordID
        {
            set { _RecordID = value; }
            get { return _RecordID; }
        }
        public string UserID
        {
            set { _UserID = value; }
            get { return _UserID; }
        }
        public string ModifiedDate
        {
            set { _ModifiedDate = value; }
            get { return _ModifiedDate; }
        }
        public string RecordName
        {
            set { _RecordName = value; }
            get { return _RecordName; }
        }
        public string MCType
        {
            set { _MCType = value; }
            get { return _MCType; }
        }
        /// <summary>
        /// 2012-5-18 ：增加名册到历史库
        /// </summary>
        public void add()
        {
            string filed = "";
            string values = "";
            // Only RecordID falls back to NEWID(). A missing UserID is written as null, and
            // RecordName, ModifiedDate and MCType are simply left out when empty.
            filed += "RecordID";
            if (_RecordID != null && _RecordID != "")
                values += "'" + PersonListSqlText.Escape(_RecordID) + "'";
            else
                values += "NEWID()";
            filed += ",UserID";
            if (_UserID != null && _UserID != "")
                values += ",'" + PersonListSqlText.Escape(_UserID) + "'";
            else
                values += ",null";
            if (_RecordName != null && _RecordName != "")
            {
                filed += ",RecordName";
                values += ",'" + PersonListSqlText.Escape(_RecordName) + "'";
            }
            
            // ModifiedDate is sent as quoted text, so its format must be one the database can
            // convert.
            if (_ModifiedDate != null && _ModifiedDate != "")
            {
                filed += ",ModifiedDate";
                values += ",'" + PersonListSqlText.Escape(_ModifiedDate) + "'";
            }
            if (MCType != null && MCType != "")
            {
                filed += ",MCType";
                values += ",'" + PersonListSqlText.Escape(MCType) + "'";
            }

            string command = "INSERT INTO BAP_PersonListName_Standard_History({0})VALUES({1})";
            command = string.Format(command, filed, values);
            // Insert failures are swallowed, as in the other add methods.
            try
            {
                DataSource.ExecuteNonQuery(command);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 2012-5-18：删除信息
        /// </summary>
        public void delete()
        {
            // Deletes only the roster name row with this RecordID. The linked rows in
            // BAP_PersonList_Name_Data_Standard_History are not touched here.
            string sql = "delete from BAP_PersonListName_Standard_History where RecordID = '" + PersonListSqlText.Escape(_RecordID) + "'";
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 2012-5-16：得到上次保存的名册数据
        /// </summary>
        /// <param name="UserID">用户ID</param>
        public DataTable GetLastSaveData(string UserID, string unitIDs)
        {
            // This fallback query reads live person data for one unit, with {0} replaced by the
            // unit id. Line feeds in the two resume columns become <br/> so they display as HTML
            // line breaks. A0134 is cut down to year and month, for example 2010-03. Nulls turn
            // into empty strings, and the rows are sorted by A01_order.
            string command = @"select DISTINCT 
                        A01.A00, A01.A0157B as B00,A01.A0101 ,A01.A0201B,A01.A0107 , zb01.DmCpt as  A0111B,
                        replace(CONCAT(IFNULL(A0801A,''),IFNULL(A0830A,'')),char(10),'<br/>') as BJJA08_BJJA0812_BJJA0830,
                        replace(IFNULL(A0806A,''),char(10),'<br/>')  as BJJA08_BJJA0806_BJJA0809,
                        IFNULL(A0601B,'') as A0601B ,
                        IFNULL(A0144B,'') as A0144B, 
                        DATE_FORMAT(A0134,'%Y-%m')  as A0134,A01_order
                        From A01
                        left join zb01 on a01.A0111B=zb01.Dmcod
                        WHERE   A01.A0157B='{0}'
                        ORDER BY A01_order;";

            // Nine person columns are copied by name from either source. They sit in the result
            // between B00 and A01_Order.
            string[] Fileds = "A0101,A0201B,A0107,A0111B,BJJA08_BJJA0812_BJJA0830,BJJA08_BJJA0806_BJJA0809,A0601B,A0144B,A0134".Split(new char[] { ',' });
            DataTable tmpdt = new DataTable();
            DataTable dt = new DataTable();
            // The result table has a fixed layout: A00, B00, the nine fields, then A01_Order, all
            // as string columns. The caller therefore always sees the same shape, whichever source
            // each row came from.
            dt.Columns.Add("A00");
            dt.Columns.Add("B00");
            for (int i = 0; i < Fileds.Length; i++)
            {
                dt.Columns.Add(Fileds[i]);
            }
            dt.Columns.Add("A01_Order");
            // Trailing commas are stripped before the split, so "u1,u2," gives two unit ids rather
            // than an empty third one. An empty unitIDs still gives one pass with an empty id, and
            // a null unitIDs throws.
            unitIDs = unitIDs.TrimEnd(new char[] { ',' });
            // Both session keys must exist in the current HTTP session. Otherwise ToString on the
            // missing value throws, so this overload works only inside a web request.
            string userid = HttpContext.Current.Session["User_ID"].ToString();
            string nodeid = HttpContext.Current.Session["Node_ID"].ToString();
            string[] str = unitIDs.Split(new char[] { ',' });
            for (int i = 0; i < str.Length; i++)
            {
                string b00 = str[i];
                // Saved roster rows win. If the saved table has any rows for a unit, only those
                // are used for it, and the live query runs only for units with nothing saved.
                string query = "SELECT DISTINCT * FROM bap_personlistData_Standard a  where b00 = '" + PersonListSqlText.Escape(b00) + "'";
                tmpdt = DataSource.ExecuteQuery(query);
                if (tmpdt.Rows.Count > 0)
                {
                    for (int j = 0; j < tmpdt.Rows.Count; j++)
                    {
                        DataRow dr = dt.NewRow();
                        dr["A00"] = tmpdt.Rows[j]["A00"].ToString();
                        dr["B00"] = tmpdt.Rows[j]["B00"].ToString();
                        dr["A0101"] = tmpdt.Rows[j]["A0101"].ToString();
                        dr["A0201B"] = tmpdt.Rows[j]["A0201B"].ToString();
                        dr["A0107"] = tmpdt.Rows[j]["A0107"].ToString();
                        dr["A0111B"] = tmpdt.Rows[j]["A0111B"].ToString();
                        dr["BJJA08_BJJA0812_BJJA0830"] = tmpdt.Rows[j]["BJJA08_BJJA0812_BJJA0830"].ToString();
                        dr["BJJA08_BJJA0806_BJJA0809"] = tmpdt.Rows[j]["BJJA08_BJJA0806_BJJA0809"].ToString();
                        dr["A0601B"] = tmpdt.Rows[j]["A0601B"].ToString();
                        dr["A0144B"] = tmpdt.Rows[j]["A0144B"].ToString();
                        dr["A0134"] = tmpdt.Rows[j]["A0134"].ToString();
                        // The saved table must have an A01_Order column. The fallback query
                        // returns A01_order, which the DataTable lookup still finds because a
                        // lookup by name that has no exact match falls back to ignoring case.
                        dr["A01_Order"] = tmpdt.Rows[j]["A01_Order"].ToString();
                        dt.Rows.Add(dr);
                    }
                }
                else
                {
                    // The unit id is escaped and put into the {0} slot of the fallback template
                    // above.
                    string sql = string.Format(command, PersonListSqlText.Escape(b00));
                    tmpdt = DataSource.ExecuteQuery(sql);
                    for (int j = 0; j < tmpdt.Rows.Count; j++)
                    {
                        DataRow dr = dt.NewRow();
                        dr["A00"] = tmpdt.Rows[j]["A00"].ToString();
                        dr["B00"] = tmpdt.Rows[j]["B00"].ToString();
                        dr["A0101"] = tmpdt.Rows[j]["A0101"].ToString();
                        dr["A0201B"] = tmpdt.Rows[j]["A0201B"].ToString();
                        dr["A0107"] = tmpdt.Rows[j]["A0107"].ToString();
                        dr["A0111B"] = tmpdt.Rows[j]["A0111B"].ToString();
                        dr["BJJA08_BJJA0812_BJJA0830"] = tmpdt.Rows[j]["BJJA08_BJJA0812_BJJA0830"].ToString();
                        dr["BJJA08_BJJA0806_BJJA0809"] = tmpdt.Rows[j]["BJJA08_BJJA0806_BJJA0809"].ToString();
                        dr["A0601B"] = tmpdt.Rows[j]["A0601B"].ToString();
                        dr["A0144B"] = tmpdt.Rows[j]["A0144B"].ToString();
                        dr["A0134"] = tmpdt.Rows[j]["A0134"].ToString();
                        dr["A01_Order"] = tmpdt.Rows[j]["A01_Order"].ToString();
                        dt.Rows.Add(dr);
                    }
                }

            }

            // Rows are appended unit by unit in the order of unitIDs. Within a unit they come from
            // one source only.
            return dt;

        }

        /// <summary>
        /// 2012-6-4 ：获取上次保存的名册数据
        /// </summary>
        public DataTable GetLastSaveData(string UserID, string unitIDs, string templateName, string personright)
        {
            // CreateSQL gives the select text, filter and ordering for the named template. They
            // are combined below with the role join passed in personright.
            SolraDex.Report.Data.out_SQLInfo sqlInfo = SolraDex.Report.Web.Controller.MingCeData.CreateSQL(templateName);
            string sqlComArr = @"{1}  inner join ({2}) roletable on roletable.a00 = a01.a00  {3} {4}  ";
            // After this format, the template piece strSQL takes slot {1}, personright takes {2},
            // WhereSql takes {3} and OrderSql takes {4}. The unitIDs argument in slot {0} is not
            // referenced by the format text.
            sqlComArr = string.Format(sqlComArr, unitIDs, sqlInfo.strSQL, personright, sqlInfo.WhereSql, sqlInfo.OrderSql);

            string[] Fileds = "A0101,A0201B,A0107,A0111B,BJJA08_BJJA0812_BJJA0830,BJJA08_BJJA0806_BJJA0809,A0601B,A0144B,A0134,A02_A0243_A0253,RenXianZhiJiShiJian,UnitMemo,jiguan,zhengzhimianmao,ShuXiLingYu,PeiYangFangXiang,PeiYangCuoShi,MCType".Split(new char[] { ',' });
            DataTable dt = new DataTable();
            unitIDs = unitIDs.TrimEnd(new char[] { ',' });
            string[] str = unitIDs.Split(new char[] { ',' });
            for (int i = 0; i < str.Length; i++)
            {
                string b00 = str[i];
                // Only saved rows with mctype '01' for the unit count here, ordered by A02_Order.
                // Each query result replaces dt rather than being added to it.
                string command = "SELECT DISTINCT * FROM bap_personlistData_Standard a where b00 = '" + PersonListSqlText.Escape(b00) + "' and a.mctype='01' ORDER BY A02_Order";
                dt = DataSource.ExecuteQuery(command);
                if (dt.Rows.Count <= 0)
                {
                    // A second format runs over the composed text with the escaped unit id. Any
                    // {0} left in the template pieces receives that id, and any other braces in
                    // those pieces would make string.Format throw.
                    string sql = string.Format(sqlComArr, PersonListSqlText.Escape(b00));
                    dt = DataSource.ExecuteQuery(sql);
                }
            }

            return dt;

        }
        /// <summary>
        /// 2012-5-18 ：读取历史库数据
        /// </summary>
        public DataTable GetHistoryData()
        {
            DataTable dt = new DataTable();
            // Returns every row of the person history table, with no filter by user, unit or
            // roster.
            string command = "select * from BAP_PersonListData_Standard_History";
            dt = DataSource.ExecuteQuery(command);
            return dt;
        }
        /// <summary>
        /// 根据用户ID得到用户的名字
        /// </summary>
        public string GetUserNameByUserID(string UserID)
        {
            string userName = "";
            // Unlike GetGroupIDByUserID, an unknown user gives an empty string here instead of an
            // exception.
            string command = "select NAME from BAP_USER where User_ID = '" + PersonListSqlText.Escape(UserID) + "'";
            DataTable dt = DataSource.ExecuteQuery(command);
            if (dt.Rows.Count > 0)
            {
                userName = dt.Rows[0][0].ToString();
            }
            return userName;

        }

    }
    /// <summary>
    /// 名册成员关系表 历史库 的摘要说明。
    /// </summary>
    public class BAP_PersonList_Name_Data_Standard_History
    {
        /// <summary>
        ///  归档ID
        /// </summary>
        protected string _RecordID;
        /// <summary>
        /// 归档名册表ID
        /// </summary>
        protected string _ListRecordID;
        /// <summary>
        /// PersonRecordID points at a RecordID in BAP_PersonListData_Standard_History. ListRecordID
        /// points at the RecordID of a roster name row.
        /// </summary>
        protected string _PersonRecordID;
        public string RecordID
        {
            set { _RecordID = value; }
            get { return _RecordID; }
        }
        public string ListRecordID
        {
            set { _ListRecordID = value; }
            get { return _ListRecordID; }
        }
        public string PersonRecordID
        {
            set { _PersonRecordID = value; }
            get { return _PersonRecordID; }
        }
        /// <summary>
        /// 2012-5-18 :保存到 归档名册历史
        /// </summary>
        public void Add()
        {
            string filed = "";
            string values = "";
            filed += "RecordID";
            // Only this link row's own RecordID falls back to NEWID() when empty.
            if (_RecordID != null && _RecordID != "")
                values += "'" + PersonListSqlText.Escape(_RecordID) + "'";
            else
                values += "NEWID()";
            filed += ",ListRecordID";
            // The two reference ids are checked only for null. An empty string is stored as ''
            // rather than null.
            if (_ListRecordID != null)
                values += ",'" + PersonListSqlText.Escape(_ListRecordID) + "'";
            else
                values += ",null";
            filed += ",PersonRecordID";
            if (_PersonRecordID != null )
                values += ",'" + PersonListSqlText.Escape(_PersonRecordID) + "'";
            else
                values += ",null";

            string command = "INSERT INTO BAP_PersonList_Name_Data_Standard_History({0})VALUES({1})";
            command = string.Format(command, filed, values);
            try
            {
                DataSource.ExecuteNonQuery(command);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 2012-7-12 删除信息
        /// </summary>
        public void delete()
        {
            // Removes every link row of one archived roster. The person and roster name rows are
            // left in place.
            string command = "delete from BAP_PersonList_Name_Data_Standard_History where ListRecordID = '" + PersonListSqlText.Escape(_ListRecordID) + "'";
            try
            {
                DataSource.ExecuteNonQuery(command);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 2012-7-12 按照单位来删除归档的人员
        /// </summary>
        public void deleteByUnit(string Unit, string ListRecordID)
        {
            // Removes the links of one roster whose person row has the given B00. A link with no
            // matching person row gets a null B00 from the LEFT JOIN, so it never matches and is
            // kept.
            string command = "DELETE FROM BAP_PersonList_Name_Data_Standard_History WHERE RecordID IN (SELECT BAP_PersonList_Name_Data_Standard_History.RecordID FROM dbo.BAP_PersonList_Name_Data_Standard_History LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID WHERE ListRecordID = '" + PersonListSqlText.Escape(ListRecordID) + "' AND B00 = '" + PersonListSqlText.Escape(Unit) + "')";
            // Unlike the other methods, this one does not catch exceptions, so a failed delete
            // reaches the caller.
            DataSource.ExecuteNonQuery(command);
        }
    }


}
