/*
 * Saves one day's review-check statistics for a review template. Execute reads the staff subquery
 * from Session and refuses a second save for the same review on the same date. It then calls
 * DoProc, which runs the proc_YWShenHe stored procedure and condenses its per-person, per-template
 * error rows through GetCheckInfo into checkInfo summaries per post grade plus one overall "all"
 * entry. The header row and one detail row per summary are inserted under a new GUID. On any
 * exception both are deleted again and the exception message is shown instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;
using System.Collections;
using NVelocity.Context;
namespace SolraDex.Query.Web.Controller
{
    class ReviewSaveAction : ezWeb.Controller.Action
    {
        //当前操作员权限
        private String A00Right = UserRight.GetPersonRight();
        /// <summary>
        /// These field initializers read the operator's rights and node when the action instance is
        /// created; DoProc passes them to the procedure and to the jb01 filter.
        /// </summary>
        private String nodeid = UserRight.GetNodeId();
        private String jb01Right = UserRight.GetJB01Right();
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            //页面参数
            string reviewid = request["reviewid"] ?? "";
            // A missing Session entry becomes an empty string, because the null object is
            // concatenated with "".
            string tsql = System.Web.HttpContext.Current.Session["SQL_" + request["sqlid"]] + "";
            string reviewidSql = reviewid.Replace("'", "''");

            //保存guid
            string guid = Guid.NewGuid() + "";
            //保存时间
            string savetime = System.DateTime.Today.ToString();
            // The existence check uses today's date at midnight as text, so at most one save per
            // review per calendar day goes through; a second attempt on the same day only gets the
            // already-exists tip.
            string sql = "select * from bap_datacheck_YWStat_R where ReviewID='" + reviewidSql + "' and SaveTime='" + savetime + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);

            //返回信息
            String tip = "";
            try
            {
                if (dt.Rows.Count == 0)
                {
                    //执行校核
                    ArrayList alDoProc = DoProc(reviewid, tsql, "all");
                   // An empty list means the procedure returned no error rows, so nothing is
                   // written.
                   if(alDoProc.Count>0){
                    string ret = "insert into bap_datacheck_YWStat_R  values('" + guid + "','" + reviewidSql + "','" + savetime + "')";
                    DataSource.ExecuteNonQuery(ret);
                    for (int index = 0; index < alDoProc.Count; index++)
                    {
                        checkInfo checkinfo = (checkInfo)alDoProc[index];

                        // Entries with an empty post code are skipped; the overall entry has Dmcod
                        // "all" and is stored like any other.
                        if (checkinfo.Dmcod != "")
                        {
                            string insert = "insert into bap_datacheck_YWStat values (newID(),'" + guid + "'," + checkinfo.PersonNo + "," + checkinfo.ErrNo + ",'" + checkinfo.Dmcod + "','" + checkinfo.A00s + "')";
                            DataSource.ExecuteNonQuery(insert);
                        }


                    }
                    tip = "保存成功！";
                }
                else
                {
                    tip = "该模板无人员校核错误信息，不需要进行保存！";
                }
                }
                else
                {
                    tip = "保存信息已经存在!";
                }
            }
            catch (Exception ex)
            {
                // This cleanup deletes the header for this review and date and every detail row
                // under the new GUID, undoing a partial save because each insert runs as a
                // separate statement.
                String retdel = "delete from bap_datacheck_YWStat_R where ReviewID='" + reviewidSql + "' and SaveTime='" + savetime + "'";
                DataSource.ExecuteNonQuery(retdel);

                retdel = "delete from bap_datacheck_YWStat where R_reviewID='" + guid + "'";
                DataSource.ExecuteNonQuery(retdel);
                tip = ex.Message;
            }

          form.Ctx.Put("ErrInfo", tip);
            return mapping.FindForward("success");

        }

        /// <summary>
        /// 执行校核
        /// </summary>
        public ArrayList DoProc(string reviewID, string tsql, string Dmcod)
        {
            ArrayList al = new ArrayList();
            //查看所有验证的List
            string showType = "showall";
            string ryfanwei = tsql; //原表查询条件）
            string Unitstr = "";  //原表查询条件）
            string Jb01 = Dmcod;
            String A00s = "";

            //sql中的参数
            SqlParameter[] sqlParameter =new SqlParameter[]{
                new SqlParameter("@ReviewID",reviewID),
                new SqlParameter("@UserRight",A00Right), //操作员权限
                new SqlParameter("@ryfanwei", ryfanwei),
                new SqlParameter("@Unitstr", Unitstr),
                new SqlParameter("@Jb01", "all"),
                new SqlParameter("@NodeID",nodeid),
                new SqlParameter("@showType",showType)
                };
            DataTable dtProc = DataSource.ExecuteQuery("proc_YWShenHe", CommandType.StoredProcedure, sqlParameter);
            // Starts as the total number of error rows and is reduced for each repeated template
            // of the same person, ending as the count of distinct person-template errors.
            int targetNo = dtProc.Rows.Count;

            int personNo = 0;

            String beforePerson = "";
            string beforeTDFJjjbz = "";
            
            for (int i = 0; i < dtProc.Rows.Count; i++)
            {
                DataRow dr = dtProc.Rows[i];
                string curPerson = dr["A00"] + "";
                // A new person is counted whenever A00 differs from the previous row, so each
                // person's rows must come back together; rows A,t1 A,t1 A,t2 B,t1 give personNo 2,
                // targetNo 3 and A00s A,B.
                if (beforePerson != curPerson)
                {
                    A00s = A00s + curPerson + ",";
                    personNo++;
                    beforePerson = curPerson;
                    beforeTDFJjjbz = dr["templateID"] + "";
                }
                else
                {
                    if (beforeTDFJjjbz.Contains(dr["templateID"] + ""))
                    {
                        targetNo--;
                    }
                    else
                    {
                        beforeTDFJjjbz = beforeTDFJjjbz + "," + dr["templateID"] ?? "";
                    }
                }
            }

            if (A00s.Length > 0)
            {
                A00s = A00s.Substring(0, A00s.Length - 1);
                string basePerson = "'" + A00s.Replace(",", "','") + "'";
                // Maps each listed person to a grade code through the unit's b01_JB01_R row,
                // defaulting to 10 when the unit has none; GetCheckInfo filters this table by that
                // code.
                string dtJ = @"select A00,isnull(br.dmcod,10) as cod from a01 left join b01_JB01_R br on br.b00=a01.BJXA0118 where a00 in(" + basePerson + ")";
                DataTable dtJple = DataSource.ExecuteQuery(dtJ);
                if (Dmcod == "all")
                {
                    // With "all", one summary is built per jb01 grade of the current node that the
                    // operator's right subquery allows, in inpfrq order, and a final entry carries
                    // the totals from the loop above.
                    string jb01sql = @"select * from jb01 inner join ("+jb01Right+") jr on jr.dmcod = jb01.dmcod where nodeid='" + nodeid + "' order by jb01.inpfrq";

                    DataTable jb01dt = DataSource.ExecuteQuery(jb01sql);
                    foreach (DataRow dr in jb01dt.Rows)
                    {

                        checkInfo checkinfo = GetCheckInfo(dr["dmcod"] + "", dtProc, dtJple);
                        al.Add(checkinfo);

                    }
                    checkInfo ginfo = new checkInfo();
                    ginfo.Dmcod = "all";
                    ginfo.PersonNo = personNo;
                    ginfo.ErrNo = targetNo;
                    ginfo.A00s = A00s;
                    al.Add(ginfo);
                }
                else
                {

                    checkInfo ginfo = GetCheckInfo(Dmcod, dtProc, dtJple);
                    al.Add(ginfo);
                }
                }


            return al;
        }

        /// <summary>
        /// 获取校核信息
        /// </summary>
        public checkInfo GetCheckInfo(String Dmcod, DataTable dt, DataTable Jdt)
        {
            checkInfo ginfo = new checkInfo();
            Hashtable hErrNo = new Hashtable();
            try
            {
                // Picks the people whose grade code matches; their count is the PersonNo of this
                // summary, even if some of them have no error rows.
                DataRow[] drJLbs = Jdt.Select("cod = '" + Dmcod + "'");
                string A00NewArray = "";
                int  personNo = drJLbs.Length;
                int targetNo = 0;
                for (int j = 0; j < drJLbs.Length; j++)
                {
                    DataRow[] drS = dt.Select("A00 = '" + drJLbs[j]["A00"] + "'");
                    int errNo = drS.Length;

                    string formTemp = "";
                    for (int i = 0; i < drS.Length; i++)
                    {
                        // Subtracts repeat-1 once per template so that each template counts as one
                        // error. For rows t1,t1,t2, errNo goes from 3 to 2, and the second t1 is
                        // skipped because formTemp already holds t1. This relies on same-template
                        // rows being adjacent.
                        int repeat = dt.Select("A00 = '" + drJLbs[j]["A00"] + "' and templateID ='" + drS[i]["templateID"] + "'").Length;
                        if (repeat > 1 && formTemp != drS[i]["templateID"] + "")
                        {
                            errNo = errNo - repeat + 1;
                            formTemp = drS[i]["templateID"] + "";
                        }
                    }


                    targetNo = targetNo + errNo;
                    //以人员A00为Key,错误个数为Value存在Hashtable里
                    hErrNo.Add(drJLbs[j]["A00"] + "", errNo);

                    A00NewArray = A00NewArray + drJLbs[j]["A00"] + ",";
                }

                if (A00NewArray != "")
                {
                    A00NewArray = A00NewArray.Substring(0, A00NewArray.Length - 1);
                }

                ginfo.A00s = A00NewArray;
                ginfo.Dmcod = Dmcod + "";
                ginfo.PersonNo = personNo;
                ginfo.ErrNo = targetNo;
                ginfo.ErrHt = hErrNo;


            }
            catch (Exception)
            {
                // Any failure here, such as a person A00 appearing twice in Jdt and so being added
                // twice to the Hashtable, is rethrown as a bare ApplicationException; Execute's
                // catch then runs the deletes and shows its message.
                throw new System.ApplicationException();
            }

            return ginfo;
        }

    }
}
