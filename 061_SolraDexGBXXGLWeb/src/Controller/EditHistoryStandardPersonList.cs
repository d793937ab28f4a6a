/*
 * Renames or deletes one saved history roster chosen by RecordID. It then reloads up to six roster
 * headers for the requested B00 that belong to users in the current user's group, and puts them
 * into the view context as "dt". Any type other than "rename" takes the delete path, so a missing
 * type deletes. The session must hold "User_ID"; calling ToString on a missing entry throws.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class EditHistoryStandardPersonList : SolraDex.ezWeb.Controller.Action
    {
        public EditHistoryStandardPersonList()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing request values become empty strings, so the Replace calls below always get a
            // non-null string.
            string type = request["type"] == null ? "" : request["type"];
            string RecordID = request["RecordID"] == null ? "" : request["RecordID"];
            string B00 = request["B00"] == null ? "" : request["B00"];

            string SQL = "";
            //可以选择两种操作类型 rename重命名 delete删除
            if (type == "rename")
            {
                //获取重命名文件名
                string FileName = request["FileName"] == null ? "" : request["FileName"];

                // Single quotes are doubled, so a name a'b becomes the SQL literal 'a''b' and is
                // stored as a'b.
                SQL = "update BAP_PersonListName_Standard_History set RecordName = '" + FileName.Replace("'", "''") + "' where RecordID = '"+RecordID.Replace("'", "''")+"'";
            }
            else
            {
                // Both statements run in one batch: one removes the header row, the other removes
                // every link row whose ListRecordID equals that RecordID.
                SQL = "delete from BAP_PersonListName_Standard_History where RecordID = '" + RecordID.Replace("'", "''") + "';delete from BAP_PersonList_Name_Data_Standard_History where ListRecordID = '"+RecordID.Replace("'", "''")+"';";                        
            }
            DataSource.ExecuteNonQuery(SQL);

            BAP_PersonListData_Standard standard_Data = new BAP_PersonListData_Standard();
            string userID = System.Web.HttpContext.Current.Session["User_ID"].ToString();
            string unitID = standard_Data.GetGroupIDByUserID(userID);
            // Placeholders {0} and {1} are filled by string.Format below. The B00 value sits
            // inside one quoted IN item, so a value such as a,b is compared as a whole rather than
            // split. The group filter first finds the current user's GroupID and then every user
            // in that group.
            SQL = @"SELECT DISTINCT TOP 6
                                        BAP_PersonListName_Standard_History.*
                                FROM    dbo.BAP_PersonListName_Standard_History
                                        LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListName_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.ListRecordID
                                        LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID
                                WHERE   UserID IN (
                                        SELECT  user_ID
                                        FROM    dbo.BAP_USER
                                        WHERE   GroupID IN (
                                                SELECT  GroupID
                                                FROM    dbo.BAP_USER
                                                WHERE   User_ID = '{0}' ) )
                                AND B00 in ('{1}') and isnull(BAP_PersonListName_Standard_History.mctype,'')=''
            ";

            SQL = string.Format(SQL, userID, B00.Replace("'", "''"));

            DataTable dt = DataSource.ExecuteQuery(SQL);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("dt", dt);
            return mapping.FindForward("success");
          
        }
    }
}
