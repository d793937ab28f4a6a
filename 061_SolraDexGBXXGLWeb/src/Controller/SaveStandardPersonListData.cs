/*
 * Saves the edited roster of one unit and records it as a history roster. Execute parses the
 * posted JSON into BAP_PersonListData_Standard items. When SaveType is "SaveAndNew", it first adds
 * a new history header built from the user's last saved data for the B00s codes. It then replaces
 * the current roster for B00 through SavePersonListData and links that roster's persons to ListID
 * through SavePersonListData2His. History person rows are reused when dtHistory, loaded once
 * before any insert, already holds an identical person; after the save, even if a step throws, up
 * to six headers for B00 go to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using NVelocity.Context;
using System.Data;

using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    class SaveStandardPersonListData : SolraDex.ezWeb.Controller.Action
    {
        public SaveStandardPersonListData()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard Data_Standard = new BAP_PersonListData_Standard();
            BAP_PersonListName_Standard_History ListName_Data = new BAP_PersonListName_Standard_History();
            BAP_PersonListData_Standard_History HisData = new BAP_PersonListData_Standard_History();
            BAP_PersonList_Name_Data_Standard_History His_Name_Data = new BAP_PersonList_Name_Data_Standard_History();

            // listData holds the JSON array of edited rows; SaveType selects whether a new history
            // header is created first.
            string listData = request["listData"]==null?"":request["listData"];
            string SaveType = request["SaveType"] == null ? "" : request["SaveType"];
            // The session must hold "User_ID"; calling ToString on a missing entry throws before
            // the try block.
            string UserID = System.Web.HttpContext.Current.Session["User_ID"].ToString();

            //历史名册的用户名
            string UserName = ListName_Data.GetUserNameByUserID(UserID);

            string B00 = request["B00"] == null ? "" : request["B00"];
            string B00s = request["B00s"] == null ? "" : request["B00s"];

            // ListID is generated once per request. It is the new header's RecordID in the
            // SaveAndNew path and the ListRecordID of every link written by
            // SavePersonListData2His, which writes links under it even when no header was added in
            // this request.
            string ListID = Guid.NewGuid().ToString();

            try
            {
                 
            List<BAP_PersonListData_Standard> DataList = new List<BAP_PersonListData_Standard>();

            // The whole JSON payload becomes the list that SavePersonListData later writes as the
            // current roster.
            DataList = FCSqlsfunction.JSONStringToList<Data.BAP_PersonListData_Standard>(listData);

                //保存名册之前 先查是否是第一次保存，
                //如果是第一次保存 则把上一次的保存操作记录下来

                //获取历史名册表中的记录
                //用来对比历史名册的数据
            DataTable dtHistory = new DataTable();

            // dtHistory is read once, before any insert, and is never updated, so persons added
            // later in this request are not matched. For example, two identical persons absent
            // from history each get their own new history row.
            dtHistory = ListName_Data.GetHistoryData();
                if (SaveType == "SaveAndNew")
                {
                    // Drops trailing commas, so "a,b," becomes "a,b" before it goes to
                    // GetLastSaveData and to the comma test below.
                    B00s = B00s.TrimEnd(',');
                    //获取用户上次保存行政编码的基础名册内容
                    DataTable dtLastData = new DataTable();
                    dtLastData = ListName_Data.GetLastSaveData(UserID, B00s);
                    //单位名
                    string head = "select B0101 from B01 where b00 = '" + EscapeSql(B00) + "'";
                    // Takes B0101 of the first B01 row for B00; if none matches, Rows[0] throws
                    // and the catch skips every remaining save step.
                    string DWName = DataSource.ExecuteQuery(head).Rows[0][0].ToString();
                    // When B00s still holds a comma, meaning more than one code, "等" is appended
                    // to the unit name.
                    if (B00s.IndexOf(',') > -1)
                    {
                        DWName += "等";
                    }

                    // The yyyyMMddHHmm stamp has minute resolution and ends the header name, which
                    // becomes unit name + "名册" + stamp.
                    string TimeSTR = DateTime.Now.ToString("yyyyMMddHHmm");
                    string ListName = DWName + "名册" + TimeSTR;

                    // If the user already has a header whose name contains this stamp, that header
                    // and its links are removed first, so repeated SaveAndNew saves in the same
                    // minute leave one header.
                    if (isSaveThisTime(TimeSTR, UserID))
                    {
                        this.deleteName_Person(TimeSTR, UserID);
                    }

                    ListName_Data.RecordID = ListID;
                    ListName_Data.UserID = UserID;
                    ListName_Data.RecordName = ListName;
                    // ModifiedDate is stored as DateTime.Now text in the server's current culture
                    // format.
                    ListName_Data.ModifiedDate = DateTime.Now.ToString();

                    // The header is added before its links, which refer to it through ListID.
                    ListName_Data.add();

                    for (int i = 0; i < dtLastData.Rows.Count; i++)
                    {
                        DataRow A02_Data = dtLastData.Rows[i];
                        string A00 = A02_Data["A00"] + "";
                        string B00_A02Data=A02_Data["B00"]+"";
                        string A0101 = A02_Data["A0101"] + "";
                        string A0201B = A02_Data["A0201B"] + "";
                        string A0107 = A02_Data["A0107"] + "";
                        string A0111B = A02_Data["A0111B"] + "";
                        string BJJA08_BJJA0812_BJJA0830 = A02_Data["BJJA08_BJJA0812_BJJA0830"] + "";
                        string  BJJA08_BJJA0806_BJJA0809= A02_Data["BJJA08_BJJA0806_BJJA0809"] + "";
                        string  A0601B= A02_Data["A0601B"] + "";
                        string A0144B = A02_Data["A0144B"] + "";
                        string A0134 = A02_Data["A0134"] + "";

                        // The filter matches a history person on ten columns. B00 is not among
                        // them, so the same person under another unit is reused. DBNull values
                        // become empty strings through + "", and the replacements below turn those
                        // tests into is null tests.
                        string expr = string.Format(
                                            @"A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' 
                                            and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and 
                                            BJJA08_BJJA0806_BJJA0809='{6}' and A0601B='{7}' and 
                                            A0144B='{8}' and A0134='{9}'", A00, A0101, A0201B, A0107, A0111B, BJJA08_BJJA0812_BJJA0830, BJJA08_BJJA0806_BJJA0809, A0601B, A0144B, A0134);

                        // Example: a DBNull A00 first gives A00='' in the filter, which is
                        // rewritten to A00 is null so it matches history rows where A00 is also
                        // null.
                        if (A02_Data.IsNull("A00"))
                        {
                            expr = expr.Replace("A00=''", "A00 is null");
                        }
                        if (A02_Data.IsNull("A0101"))
                        {
                            expr = expr.Replace("A0101=''", "A0101 is null");
                        }
                        if (A02_Data.IsNull("A0201B"))
                        {
                            expr = expr.Replace("A0201B=''", "A0201B is null");
                        }
                        if (A02_Data.IsNull("A0107"))
                        {
                            expr = expr.Replace("A0107=''", "A0107 is null");
                        }
                        if (A02_Data.IsNull("A0111B"))
                        {
                            expr = expr.Replace("A0111B=''", "A0111B is null");
                        }
                        if (A02_Data.IsNull("BJJA08_BJJA0812_BJJA0830"))
                        {
                            expr = expr.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null");
                        }
                        if (A02_Data.IsNull("BJJA08_BJJA0806_BJJA0809"))
                        {
                            expr = expr.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null");
                        }
                        if (A02_Data.IsNull("A0601B"))
                        {
                            expr = expr.Replace("A0601B=''", "A0601B is null");
                        }
                        if (A02_Data.IsNull("A0144B"))
                        {
                            expr = expr.Replace("A0144B=''", "A0144B is null");
                        }
                        if (A02_Data.IsNull("A0134"))
                        {
                            expr = expr.Replace("A0134=''", "A0134 is null");
                        }
                        //自动新增，出这页面，过后再回来新建名册库中会有重复人员
                        DataRow[] Dr = dtHistory.Select(expr);
                        string RecordID = "";
                        // The first match's RecordID is reused, so an existing history person gets
                        // only a new link.
                        if (Dr.Length > 0)
                        {
                            RecordID = Dr[0]["RecordID"].ToString();
                        }
                        else
                        {
                            RecordID = Guid.NewGuid().ToString();

                      
                            // HisData is one object reused for every new person; each field is
                            // overwritten before add(), and only the ten matched columns plus B00
                            // are set.
                            HisData.RecordID = RecordID;
                            HisData.A00 = A02_Data["A00"] + "";
                            HisData.B00 = A02_Data["B00"] + "";
                        
                           
                            HisData.A0101 = A02_Data["A0101"] + "";
                      

                         
                            HisData.A0201B = A02_Data["A0201B"] + "";
    

                        
                            HisData.A0107 = A02_Data["A0107"] + "";
                 
                            HisData.A0111B = A02_Data["A0111B"] + "";
                        

                        
                            HisData.BJJA08_BJJA0812_BJJA0830 = A02_Data["BJJA08_BJJA0812_BJJA0830"] + "";
      

                        
                            HisData.BJJA08_BJJA0806_BJJA0809 = A02_Data["BJJA08_BJJA0806_BJJA0809"] + "";


                     
                            HisData.A0601B = A02_Data["A0601B"] + "";
           
                            HisData.A0144B = A02_Data["A0144B"] + "";

                       
                            HisData.A0134 = A02_Data["A0134"] + "";


                            HisData.add();

                        }

                        // Each person gets a fresh link RecordID, giving one link row per person
                        // per roster even when the history row was reused.
                        His_Name_Data.RecordID = Guid.NewGuid().ToString();
                        His_Name_Data.PersonRecordID = RecordID;
                        His_Name_Data.ListRecordID = ListID;

                        His_Name_Data.Add();

                    }
                }
                
                // Order matters: the current roster for B00 is replaced first, because
                // SavePersonListData2His reads BAP_PersonListData_Standard for B00 to build the
                // snapshot.
                this.SavePersonListData(DataList, B00);

                //根据名册记录号保存数据到基本人员最近保存信息名册表中
                this.SavePersonListData2His(ListID, B00,dtHistory);

            }
            catch (Exception e)
            { 
                    
            }

            //向页面中传递最新保存的6条记录数据
            string unitID = Data_Standard.GetGroupIDByUserID(UserID);
            // Unlike the query in EditHistoryStandardPersonList, this listing has no group filter,
            // and it tests mctype on the person history table rather than on the header. Headers
            // linked to any person with this B00 qualify.
            string strSql = @"SELECT DISTINCT TOP 6
                                        BAP_PersonListName_Standard_History.*
                                FROM    dbo.BAP_PersonListName_Standard_History
                                        LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListName_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.ListRecordID
                                        LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID
                                WHERE   B00 in ('{1}')  and isnull(BAP_PersonListData_Standard_History.mctype,'')='';";
                               
            strSql = string.Format(strSql, UserID,EscapeSql(B00));
            DataTable dt = DataSource.ExecuteQuery(strSql);
            form.Ctx.Put("dt", dt);

            return mapping.FindForward("success");
            
        }

        //通过名册记录号保存数据到基本人员最近保存信息名册表中
        public void SavePersonListData2His(string ListRecordID, string unit,DataTable hisDt)
        {
            //查询名册记录号是否存在 

            string strSql = @"   SELECT  BAP_PersonList_Name_Data_Standard_History.RecordID
                                        FROM    dbo.BAP_PersonList_Name_Data_Standard_History
                                                LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID
                                        WHERE   ListRecordID = '{0}'
                                                AND B00 = '{1}'  and isnull(BAP_PersonListData_Standard_History.mctype,'')=''";

            // Rebuilds the links of roster ListRecordID for one unit. Existing links whose person
            // has B00 equal to unit and an empty mctype are deleted first, so calling it again for
            // the same roster and unit adds no duplicate links; links for other units in the
            // roster stay. Then every current row of BAP_PersonListData_Standard with that B00,
            // from any user, is matched against hisDt and linked.
            strSql = string.Format(strSql, EscapeSql(ListRecordID), EscapeSql(unit));
            DataTable dt = DataSource.ExecuteQuery(strSql);

            // Nothing is deleted when the roster has no links for this unit yet, as on a first
            // save.
            if (dt.Rows.Count > 0)
            {
                //若存在 
                //拼凑出 recordid 串
                string DeleteStr = "";
                foreach (DataRow row in dt.Rows)
                {
                    // Builds a quoted list such as 'x','y', whose trailing comma is trimmed before
                    // it goes into the IN clause.
                    DeleteStr += "'" + row[0] + "',";
                }

                DeleteStr = DeleteStr.TrimEnd(',');
                strSql = "DELETE  FROM BAP_PersonList_Name_Data_Standard_History WHERE   RecordID IN ( " + DeleteStr + " ) ;";
                DataSource.ExecuteNonQuery(strSql);
            }

            string UserID = System.Web.HttpContext.Current.Session["User_ID"].ToString();


            BAP_PersonListData_Standard_History History_Person_Data = new BAP_PersonListData_Standard_History();
            BAP_PersonList_Name_Data_Standard_History History_Name_Person = new BAP_PersonList_Name_Data_Standard_History();

            // All current rows for the unit are read, not only the ones from DataList, so the
            // snapshot follows the table state after SavePersonListData.
            strSql = @"SELECT * FROM dbo.BAP_PersonListData_Standard WHERE  B00 = '{0}'";
                                           
            strSql = string.Format(strSql, EscapeSql(unit));

            DataTable PersonList = DataSource.ExecuteQuery(strSql);

            for (int i = 0; i < PersonList.Rows.Count; i++)
            {
                DataRow Historyrow = PersonList.Rows[i];
                string B00=Historyrow["B00"]+"";
                string A00 = Historyrow["A00"] + "";
                string A0101 = Historyrow["A0101"] + "";
                string A0201B = Historyrow["A0201B"] + "";
                string A0107 = Historyrow["A0107"] + "";
                string A0111B = Historyrow["A0111B"] + "";
                string BJJA08_BJJA0812_BJJA0830 = Historyrow["BJJA08_BJJA0812_BJJA0830"] + "";
                string BJJA08_BJJA0806_BJJA0809 = Historyrow["BJJA08_BJJA0806_BJJA0809"] + "";
                string A0601B = Historyrow["A0601B"] + "";
                string A0144B = Historyrow["A0144B"] + "";
                string A0134 = Historyrow["A0134"] + "";

                // Uses the same ten-column match as Execute, with the same null rewrites; hisDt is
                // not refreshed as rows are added.
                string expr = string.Format(@"A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' 
                                    and A0601B='{7}' and A0144B='{8}' and A0134='{9}'", A00, A0101, A0201B, A0107, A0111B, BJJA08_BJJA0812_BJJA0830, BJJA08_BJJA0806_BJJA0809, A0601B, A0144B, A0134);

                if (Historyrow.IsNull("A00"))
                {
                    expr = expr.Replace("A00=''", "A00 is null");
                }
                if (Historyrow.IsNull("A0101"))
                {
                    expr = expr.Replace("A0101=''", "A0101 is null");
                }
                if (Historyrow.IsNull("A0201B"))
                {
                    expr = expr.Replace("A0201B=''", "A0201B is null");
                }
                if (Historyrow.IsNull("A0107"))
                {
                    expr = expr.Replace("A0107=''", "A0107 is null");
                }
                if (Historyrow.IsNull("A0111B"))
                {
                    expr = expr.Replace("A0111B=''", "A0111B is null");
                }
                if (Historyrow.IsNull("BJJA08_BJJA0812_BJJA0830"))
                {
                    expr = expr.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null");
                }
                if (Historyrow.IsNull("BJJA08_BJJA0806_BJJA0809"))
                {
                    expr = expr.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null");
                }
                if (Historyrow.IsNull("A0601B"))
                {
                    expr = expr.Replace("A0601B=''", "A0601B is null");
                }
                if (Historyrow.IsNull("A0144B"))
                {
                    expr = expr.Replace("A0144B=''", "A0144B is null");
                }
                if (Historyrow.IsNull("A0134"))
                {
                    expr = expr.Replace("A0134=''", "A0134 is null");
                }
                //自动新增，出这页面，过后再回来新建名册库中会有重复人员
                DataRow[] Dr = hisDt.Select(expr);
                string RecordID = "";
                if (Dr.Length > 0)
                {
                    RecordID = Dr[0]["RecordID"].ToString();
                }
                else
                {
                    RecordID = Guid.NewGuid().ToString();

                    // History_Person_Data is reused for every new person; all copied fields are
                    // overwritten before each add().
                    History_Person_Data.RecordID = RecordID;
                    History_Person_Data.A00 = Historyrow["A00"] + "";
                    History_Person_Data.B00 = Historyrow["B00"] + "";
                    History_Person_Data.A0101 = Historyrow["A0101"] + "";
                    History_Person_Data.A0201B = Historyrow["A0201B"] + "";
                    History_Person_Data.A0107 = Historyrow["A0107"] + "";
                    History_Person_Data.A0111B = Historyrow["A0111B"] + "";
                    History_Person_Data.BJJA08_BJJA0812_BJJA0830 = Historyrow["BJJA08_BJJA0812_BJJA0830"] + "";
                    History_Person_Data.BJJA08_BJJA0806_BJJA0809 = Historyrow["BJJA08_BJJA0806_BJJA0809"] + "";
                    History_Person_Data.A0601B = Historyrow["A0601B"] + "";
                    History_Person_Data.A0144B = Historyrow["A0144B"] + "";
                    History_Person_Data.A0134 = Historyrow["A0134"] + "";

                    History_Person_Data.add();
                }

                // One link per current row, tying its history person to the roster.
                History_Name_Person.RecordID = Guid.NewGuid().ToString();
                History_Name_Person.PersonRecordID = RecordID;
                History_Name_Person.ListRecordID = ListRecordID;

                History_Name_Person.Add();

            }
        }

        /// <summary>
        ///人员列表保存之前会清空之前保存的人员列表，再逐条添加
        /// </summary>
        /// <param name="DataList">保存的名册数据</param>
        /// <param name="B00"></param>
        public void SavePersonListData(List<BAP_PersonListData_Standard> DataList, string B00)
        {
            // Replaces the current roster: DeletePersonList runs on an object already holding
            // UserID, GroupID, SaveDate and B00, then each item is added with a fresh RecordID.
            // UserID, GroupID and SaveDate keep those values for every item. B00 is overwritten by
            // each item's own B00, so an item may be stored under a different code than the
            // parameter.
            BAP_PersonListData_Standard Data_Standard = new BAP_PersonListData_Standard();

            #region 保存到名册库中的代码
            //保存到名册库中的代码
            Data_Standard.UserID = (System.Web.HttpContext.Current.Session["User_ID"]).ToString();
            Data_Standard.GroupID = Data_Standard.GetGroupIDByUserID(System.Web.HttpContext.Current.Session["User_ID"].ToString());
            Data_Standard.SaveDate = DateTime.Now.ToString();
            Data_Standard.B00 = B00;

            Data_Standard.DeletePersonList();

            for (int i = 0; i < DataList.Count; i++)
            {
                string RecordID = Guid.NewGuid().ToString();
                Data_Standard.RecordID = RecordID;
                Data_Standard.A00 = DataList[i].A00;
                Data_Standard.A0101 = DataList[i].A0101;
                // Windows line breaks in A0201B are reduced to \n; a null A0201B throws here.
                Data_Standard.A0201B = DataList[i].A0201B.Replace("\r\n", "\n");//更换换行符号
                Data_Standard.A0107 = DataList[i].A0107;
                Data_Standard.A0111B = DataList[i].A0111B;
                Data_Standard.BJJA08_BJJA0812_BJJA0830 = DataList[i].BJJA08_BJJA0812_BJJA0830;
                Data_Standard.BJJA08_BJJA0806_BJJA0809 = DataList[i].BJJA08_BJJA0806_BJJA0809;
                Data_Standard.A0601B = DataList[i].A0601B;
                Data_Standard.A0144B = DataList[i].A0144B;
                // A02_A0243_A0253, RenXianZhiJiShiJian and UnitMemo are stored here, but
                // SavePersonListData2His copies none of them into history.
                Data_Standard.A02_A0243_A0253 = DataList[i].A02_A0243_A0253;
                Data_Standard.RenXianZhiJiShiJian = DataList[i].RenXianZhiJiShiJian;
                Data_Standard.A0134 = DataList[i].A0134;
                Data_Standard.UnitMemo = DataList[i].UnitMemo;
                Data_Standard.B00 = DataList[i].B00;

                Data_Standard.AddPersonList();
            }

            

            #endregion

        }

        /// <summary>
        /// Returns true when this user has any history header whose RecordName contains timeStr.
        /// The % on both sides makes it a substring test, and unlike deleteName_Person it does not
        /// check mctype.
        /// </summary>
        public bool isSaveThisTime(string timeStr, string userID)
        {
            bool flag = false;

            string sql = @"SELECT * FROM dbo.BAP_PersonListName_Standard_History where UserID = '{0}' and RecordName like '%{1}%'";

            sql = string.Format(sql, EscapeSql(userID), EscapeSql(timeStr));
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                flag = true;
            }

            return flag;
        }

        //删除刚新建的名册
        public void deleteName_Person(string timeStr, string UserID)
        { 
            // Deletes the links of the user's headers whose RecordName contains timeStr and whose
            // mctype is empty, then deletes those headers. Links go first because their subquery
            // finds them through a join on the header row; deleting the headers first would leave
            // those links unmatched.
            string SQL = @"
                            DELETE  FROM BAP_PersonList_Name_Data_Standard_History
                            WHERE   RecordID IN (
                                    SELECT  BAP_PersonList_Name_Data_Standard_History.RecordID
                                    FROM    dbo.BAP_PersonList_Name_Data_Standard_History
                                            LEFT JOIN dbo.BAP_PersonListName_Standard_History ON ListRecordID = dbo.BAP_PersonListName_Standard_History.RecordID
                                    WHERE   RecordName LIKE '%{0}%'
                                    AND UserID = '{1}'  and isnull(mctype,'')=''
                            );
                            DELETE FROM BAP_PersonListName_Standard_History 
                            WHERE RecordName LIKE '%{0}%' AND UserID = '{1}'  and isnull(mctype,'')=''
";
            SQL = string.Format(SQL,EscapeSql(timeStr),EscapeSql(UserID));

            DataSource.ExecuteNonQuery(SQL);
        }

        /// <summary>
        /// 保存人员的职务变动及单位备注
        /// </summary>
        /// <param name="A00"></param>
        /// <param name="B00"></param>
        /// <param name="duty">职务变动信息</param>
        /// <param name="memo"></param>
        public void UpdateListDuty(string A00, string B00, string duty, string memo)
        {
            // Sets a02_a0215_bjxa0202 and unitmemo on every A02_Function row with this A00 and
            // with A0201B equal to the B00 argument; all four values are escaped.
            string str = @" 
                        update a02_function 
                            set a02_a0215_bjxa0202 = '{0}',
                            unitmemo='{1}' 
                        where A00='{2}' 
                            and A0201B='{3}'";

            str = string.Format(str, EscapeSql(duty), EscapeSql(memo), EscapeSql(A00), EscapeSql(B00));

            DataSource.ExecuteNonQuery(str);
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, so a'b becomes a''b; null
        /// becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
