/*
 * For table A15 only, checks whether rows already exist for the posted groups and reports them.
 * Execute reads TableId, PersonsID and YearsPids and passes them to Analysis. Analysis splits
 * YearsPids into 'key:id,id' groups, fills the GetSql template for each group and runs it through
 * CheckA15. CheckA15 appends every matching row to resultlist and returns 'name:values', which
 * Analysis gathers into checkA15result. Both fields belong to the instance and only grow, so the
 * row count and message cover everything this instance has checked. Execute then puts them into
 * the form context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.GBXXGL.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 保存更改————数据重复性校验
    /// </summary>
    internal class CheckTable:SolraDex.ezWeb.Controller.Action//执行拟免校验
    {
        #region---保存校验结果
        /// <summary>
        /// 校验结果集
        /// </summary>
        private IList resultlist = new ArrayList();
        /// <summary>
        /// Accumulated message. Each non-empty CheckA15 result is appended after a ';', so a
        /// non-empty value always starts with ';', for example ';Name:2019,2020;Other:2021'.
        /// </summary>
        private string checkA15result = "";
        /// <summary>
        /// 获取结果集
        /// </summary>
        /// <returns></returns>
        public IList getResultlist()
        {
            // Returns the field itself rather than a copy, so rows added later appear in it too.
            return resultlist;
        }
        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="dr"></param>
        public void addResultlist(DataRow dr)
        {
            // Called by CheckA15 for every row the query returns; getResultListCounts counts these
            // rows.
            resultlist.Add(dr);
        }
        #endregion

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //取得ID数组
            string strAllPersonId = request.Params["PersonsID"] ?? "";
            string strAllTeams = request.Params["YearsPids"] ?? "";
            string strTeamsName = request.Params["Years"] ?? "";
            string StrTableId = request.Params["TableId"] ?? "";

           // Analysis fills resultlist and checkA15result as a side effect. Its switch matches
           // TableId exactly, while the check below upper-cases it, so 'a15' reaches that branch
           // with rows 0 and an empty result.
           int rows= Analysis(StrTableId,strAllPersonId,strAllTeams);
           if (StrTableId.ToUpper() == "A15")
           {
               form.Ctx.Put("row", rows);
               // Substring(1) drops the leading ';' that Analysis adds. The empty case is passed
               // as is, because Substring(1) on an empty string throws.
               if (checkA15result == "")
               {
                   form.Ctx.Put("result", checkA15result);
               }
               else
               {
                   form.Ctx.Put("result", checkA15result.Substring(1));
               }
               return mapping.FindForward("success");
           }
            // Any other table forwards without putting row or result.
            return mapping.FindForward("success");

        }

        /// <summary>
        /// 通过表ID获取专门SQLSTR
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        private string GetSql(string tableId,string PersonsID)
        {
            // Every table except A15 gets an empty template; the match ignores case. PersonsID
            // takes no part in building it.
            string strSql = "";
            switch (tableId.ToUpper())
            {
                case "A15":
                    // {0} receives the value compared with A15.A00. {1} receives a list already
                    // joined with "','", which the quotes here turn into IN('a','b'). The join to
                    // A01 adds the name A0101 to each match.
                    strSql = @"select A0101,A15.A00 as A00,A15.Bjxa1502 as Bjxa1502  from A15 
                                INNER JOIN dbo.A01 ON dbo.A01.A00=dbo.A15.A00 
                                WHERE A15.A00 ='{0}' AND A15.Bjxa1502 IN('{1}')";
                    break;
                default:
                    break;
            }
            return strSql;
        }

        /// <summary>
        ///  解析数据
        /// </summary>
        /// <param name="TableID"></param>
        /// <param name="PersonsID"></param>
        /// <param name="YearsPids"></param>
        /// <returns></returns>
        public int Analysis(string TableID,string PersonsID,string YearsPids)
        {
            // Stays 0 unless TableID is exactly 'A15', because this switch is case-sensitive.
            int result=0;
            switch (TableID)
            {
                case "A15":
                    //取得拟免表的SQL模版
                    string sqlA15 = GetSql(TableID,PersonsID);

                    // Groups are separated by ';', and each is written as 'key:id1,id2'.
                    string[] YearsAndPersonsArrA15 = YearsPids.Split(new char[]{';'});
                    // When YearsPids is empty no query runs, and the result is the current list
                    // count.
                    if(YearsPids!="")
                    {
                        foreach(string YearsAndPersons in YearsAndPersonsArrA15)//遍历年份任职信息组
                        {
                            // Groups without ':', such as the empty piece after a trailing ';',
                            // are skipped, so index [1] below always exists.
                            if(YearsAndPersons.IndexOf(':') < 0) continue;
                            // Single quotes are doubled before the values enter the quoted
                            // template. Example: '2019:p1,p2' gives key '2019' and persons p1 and
                            // p2. Text after a second ':' is ignored.
                            string Year=YearsAndPersons.Replace("'", "''").Split(new char[]{':'})[0];
                            string[] persons=YearsAndPersons.Replace("'", "''").Split(new char[]{':'})[1].Split(new char[]{','});
                            // Joining with "','" yields p1','p2, which the template's outer quotes
                            // turn into IN('p1','p2').
                            string Personsin=string.Join("','",persons);
                            string SqlStr=string.Format(sqlA15,Year,Personsin);
                            string CheckA15Result= CheckA15(SqlStr);
                            if(CheckA15Result=="")
                            {

                            }
                            else
                            {
                                checkA15result= checkA15result +";"+ CheckA15Result;
                            }

                        }
                    }
                    // Counts every row this instance has collected so far, not only the rows from
                    // this call.
                    result = getResultListCounts();
                    break;
            
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取校验结果
        /// </summary>
        /// <param name="Sql"></param>
        /// <returns>存在则返回被拟免时间集，不存在返回空</returns>
        public string CheckA15(string Sql)
        {
            // Every returned row is a match, so any row means the values are already present.
            DataTable dt = DataSource.ExecuteQuery(Sql);//获取有重复记录
            if (dt.Rows.Count > 0)
            {
                string NYTeams = "";
                // Values are gathered as ',v1,v2'. The Substring(1) after the loop removes the
                // leading comma, which always exists here because this branch has at least one
                // row.
                foreach (DataRow yearRow in dt.Rows)
                {
                    string year =yearRow["BJXA1502"]+"";
                    NYTeams = NYTeams  + "," + year;
                    addResultlist(yearRow);
                }
                NYTeams = NYTeams.Substring(1);
                // The name comes from the first row only, since the template filters on a single
                // A00 per call. Example result: 'Name:2019,2020'.
                string Name = dt.Rows[0]["A0101"] + "";
                string A00 = dt.Rows[0]["A00"] + "";

                string error = Name + ":" + NYTeams;
                return error;
            }
            else
            {
                // An empty string means no match, and Analysis ignores it.
                return "";
            }
        }
        /// <summary>
        /// 获取拟免出错记录的行数
        /// </summary>
        /// <returns></returns>
        public int getResultListCounts()
        {               
             IList temp = getResultlist();
             int counts = temp.Count;
             return counts;
        
        }

    }

}
