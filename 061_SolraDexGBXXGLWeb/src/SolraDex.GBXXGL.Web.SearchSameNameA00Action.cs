/*
 * Finds people who may be the same person as the one being entered: same name ignoring spaces and,
 * where given, the same sex code and birth year and month. A first query counts such people who
 * have no A0184 value. A second query lists A0101, the GB22611 DmCpt text, A0107 and a02_a0215_all
 * for the matches within the user's rights, puts that table in the form context under "dt" and
 * forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DBLog.Web;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace SolraDex.GBXXGL.Web 
{
    /// <summary>
    /// 查询出重名的人员
    /// </summary>
    class SearchSameNameA00Action : SolraDex.ezWeb.Controller.Action
    {
        public SearchSameNameA00Action()
		{
		}

        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string success = "success";
            // Missing parameters become empty strings, and each single quote is doubled because
            // the values are pasted into SQL text.
            string personName = request["personName"] == null ? "" : request["personName"].Replace("'", "''");
            string a00 = request["a00"] == null ? "" : request["a00"].Replace("'", "''");
            string sex = request["sex"] == null ? "" : request["sex"].Replace("'", "''");
            string personBirthday = request["personBirthday"] == null ? "" : request["personBirthday"].Replace("'", "''");
            string personID = request["personID"] == null ? "" : request["personID"].Replace("'", "''");
            // Its text is placed as a derived table joined on a00, so the list holds only people
            // it returns.
            string right = UserRight.GetPersonRight_All();
            string sqlMM = @"SELECT  COUNT(*) FROM A01
                                            INNER JOIN GB22611 ON a01.a0104 = gb22611.dmcod AND bjxa0198 IN ( '1', '3' )
                                            LEFT OUTER JOIN a01_function ON a01.a00 = a01_function.a00
                                    WHERE   REPLACE(a0101, ' ', '') = REPLACE('{0}', ' ', '')
                                            AND a01.a0104 = '{1}'
                                            AND YEAR(a01.A0107)=YEAR('{2}')
                                            AND MONTH(a01.A0107)=MONTH('{3}')
                                            AND ISNULL(A0184,'')=''";
                            // With no a00 the count covers everyone; with one, that person is left
                            // out so a record is not counted as its own match.
                            if (a00 == "")
                            {
                                sqlMM += "AND a01.a00 IS NOT NULL";
                                sqlMM = string.Format(sqlMM, personName, sex, personBirthday, personBirthday);
                            }
                            else
                            {
                                sqlMM += "AND a01.a00 <> '{4}'";
                                sqlMM = string.Format(sqlMM, personName, sex, personBirthday, personBirthday, a00);
                            }
            // strResult is the count as text, and it is "0" when no matching person lacks an A0184
            // value.
            string strResult = DataSource.ExecuteScalar(sqlMM).ToString();
                    
            string sql = @"select A0101,GB22611.DmCpt,A0107,a01_function.a02_a0215_all from A01
                                inner join ({1}) tblA on a01.a00=tblA.a00
                                inner join  GB22611 on a01.a0104=gb22611.dmcod and bjxa0198 in ('1','3')
                                left outer join a01_function on a01.a00=a01_function.a00
                                where replace(a0101,' ','')=replace('{0}',' ','') ";
            sql = string.Format(sql, personName, right);
            if (sex != "")
            {
                sql += string.Format(" and a01.a0104='{0}'", sex);
            }
            if (a00 != "")
            {
                sql += string.Format(" and a01.a00<>'{0}'", a00);
            }

            if (personBirthday != "")
            {
                sql += string.Format(" and YEAR(a01.A0107)=YEAR('{0}')", personBirthday);
                sql += string.Format(" and MONTH(a01.A0107)=MONTH('{0}')", personBirthday);
            }
            // Only when that count is zero does a supplied personID narrow the list to people with
            // that A0184; otherwise matches are listed regardless of it.
            if (strResult == "0")
            {
                if (personID != "")
                {
                    sql += string.Format(" and a01.A0184='{0}'", personID);
                }
            }
            form.Ctx.Put("dt", DataSource.ExecuteQuery(sql));
            return mapping.FindForward(success);
        }
    }
}
