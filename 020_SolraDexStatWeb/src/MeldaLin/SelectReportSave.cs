/*
 * Replaces the set of report templates assigned to a unit. CGTIDs holds ';'-separated Cid,Gid,Tid
 * entries. For each entry, the template's cmpodr is read as its order and an insert is prepared.
 * Only after every entry passes are the unit's Stat_RptUnitRptRelate rows deleted and the inserts
 * run. Check builds a warning for assigned templates that hold data but are missing from the new
 * list.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// 指标分组跟目录
    /// </summary>
    class SelectReportSave : Action
    {
        public SelectReportSave()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string Uid = "";
            string CGTIDs = "";
            string sql = "";
            string msg = "";
            char cFenHao = ';';
            char cDouHao = ',';
            String rt = "success";
             // An absent or empty Uid or CGTIDs stays an empty string.
             if ((request["Uid"] == null ? "" : request["Uid"]) != "")
                {
                    Uid = request["Uid"].ToString();
                }
                if ((request["CGTIDs"] == null ? "" : request["CGTIDs"]) != "")
                {
                    CGTIDs = request["CGTIDs"].ToString();
                }
            try
            {

                if (msg != "")
                {
                    form.Ctx.Put("result", msg);                  
                }
                else
                {
                    List<string> inserts = new List<string>();
                    // Empty entries, such as one after a trailing ';', are skipped. Each remaining
                    // entry needs three comma parts, or indexing throws.
                    string[] entries = CGTIDs.Split(new char[] { cFenHao }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in entries)
                    {
                        string[] parts = item.Split(cDouHao);
                        string Cid = parts[0];
                        string Gid = parts[1];
                        string Tid = parts[2];

                        sql = @"select cmpodr from stat_rptTemplates where tid='{0}'";
                        sql = string.Format(sql, Tid.Replace("'", "''"));
                        object orderObj = DataSource.ExecuteScalar(sql);
                        // A missing template throws here, before the delete, so the existing
                        // assignments stay as they were.
                        if (orderObj == null)
                        {
                            throw new Exception("模板不存在:" + Tid);
                        }
                        string orderid = orderObj.ToString();


                        //Uid, Cid, Gid, Tid, order
                        sql = @"insert into Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, orderid) values ('{0}', '{1}', '{2}', '{3}', '{4}')";
                        sql = string.Format(sql, Uid.Replace("'", "''"), Cid.Replace("'", "''"), Gid.Replace("'", "''"), Tid.Replace("'", "''"), orderid.Replace("'", "''"));

                        inserts.Add(sql);
               
                    }
                    
                    //先删除
                    sql = @"delete from Stat_RptUnitRptRelate where Uid='{0}'";
                    sql = string.Format(sql, Uid.Replace("'", "''"));

                    // The delete runs only after all inserts are prepared, and before any of them
                    // executes.
                    DataSource.ExecuteNonQuery(sql);

                    //再保存
                    foreach (string insertSql in inserts)
                    {
                        DataSource.ExecuteNonQuery(insertSql);
                    }

                    form.Ctx.Put("result", "保存成功");
                }

            }
            catch (Exception ex)
            {

                // Any exception, including a missing template or a malformed entry, is shown as
                // the result text rather than raised.
                form.Ctx.Put("result", "出现异常" + ex.Message);
                return mapping.FindForward(rt);
            }

            return mapping.FindForward(rt);
        }

        //判断是否修改中是否有数据
        private string Check(string uid, string CGTIDs)
        {
            // Finds templates the unit has now that are absent from CGTIDs but already have rows
            // in stat_RptData{cid}, where cid is the last entry's Cid. Returns an empty string
            // when there are none. Otherwise it returns one '(name)表中有数据^' per template, followed
            // by a refresh prompt.
            string result = string.Empty;
            string tids = string.Empty;
            string relateSql = " Select Tid from Stat_RptUnitRptRelate where Uid='{0}'";
            relateSql = string.Format(relateSql, uid.Replace("'", "''"));
            DataTable dtCheck = DataSource.ExecuteQuery(relateSql);
            if (dtCheck.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCheck.Rows)
                {
                    string tid = dr["Tid"] + "";
                    tids += "'" + tid + "',";
                }
                // Drops the trailing comma, leaving a list such as '1','2'.
                tids = tids.Substring(0, tids.Length - 1);
            }

            char cFenHao = ';';
            char cDouHao = ',';

            string[] entries = CGTIDs.Split(cFenHao);
            string newTids = string.Empty;
            string cid = string.Empty;

            
            foreach (string item in entries)
            {
                string[] parts = item.Split(cDouHao);
                string Cid = parts[0];
                string Gid = parts[1];
                string Tid = parts[2];
                cid = Cid;
                newTids += "'" + Tid.Replace("'", "''") + "',";
            }
            // Same trimming for the new list, which feeds the NOT IN filter.
            newTids = newTids.Substring(0, newTids.Length - 1); 
            string dataSql = "Select distinct Tid from [stat_RptData{0}] where Tid in ({1}) and Tid not in ({2})  and Uid = '{3}'";
            dataSql = string.Format(dataSql, cid.Replace("]", "]]"), tids, newTids, uid.Replace("'", "''"));

            
            DataTable dtCompare = DataSource.ExecuteQuery(dataSql);
            if (dtCompare.Rows.Count > 0)
            {
                foreach (DataRow drCompare in dtCompare.Rows)
                {
                    string tid = drCompare["Tid"] + "";
                    string nameSql = "Select Name from Stat_RptTemplates where Tid = '{0}'";
                    nameSql = string.Format(nameSql, tid);

                    string name = DataSource.ExecuteScalar(nameSql).ToString();                    
                    result += "(" + name + ")表中有数据^";
                }
                result = result + "请刷新界面后重新保存!";
            }
             
            return result;
        }
    }
}
