// SelfDefiningPersonList: the self-defined roster writer SavePersonListData calls, writing what the
// readers in 060 BAP_PersonListName_SelfDefining (GetHistoryPersonData, GetHistoryColumnSet) read:
// listData is the grid's JSON array of person objects keyed by column code (as 069
// ExportSelfDefiningPersonList reads it); each person's selected columns become rows of
// BAP_PersonListData_SelfDefining under the current user and one save time. The caller runs the list in
// one transaction (DataSource.ExecuteNonQueryLst takes SQL texts), so values are escaped.
using System;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace SolraDex.GBXXGL.Web.Controller.SelfDefiningPersonList
{
    public class BAP_PersonListData_SelfDefining
    {
        private static string Q(string v)
        {
            return "'" + (v ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        public ArrayList GetSqlList(string listData, string[] columns)
        {
            ArrayList list = new ArrayList();
            string user = UserRight.GetUserId();
            string saveDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            JArray persons = JArray.Parse(listData);
            for (int i = 0; i < persons.Count; i++)
            {
                JObject p = (JObject)persons[i];
                for (int j = 0; j < columns.Length; j++)
                    list.Add("INSERT INTO BAP_PersonListData_SelfDefining (UserID, SaveDate, RecordName, A00, FldCod, Value, PersonOrder, FldOrder) VALUES ("
                        + Q(user) + ", " + Q(saveDate) + ", " + Q(saveDate) + ", " + Q(p["A00"] + "") + ", " + Q(columns[j]) + ", "
                        + Q(p[columns[j]] + "") + ", " + i + ", " + j + ")");
            }
            return list;
        }
    }
}
