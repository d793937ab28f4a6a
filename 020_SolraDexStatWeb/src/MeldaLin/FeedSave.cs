/*
 * Adds or withdraws reviewer feedback on one cell of a statistical report. It is stored in a
 * Stat_RptFeedbackInfo table whose name ends with the vCid value. Execute copies the request
 * values into instance fields, converts the cell to display row and column numbers through
 * ErrorDao.getDisplayNum, and builds a label holding those numbers and the cell value. A non-empty
 * valData appends an entry through contentSave, and an empty one removes the latest entry through
 * contentUpdate. Both rely on the fields Execute sets, and the outcome string goes to the view as
 * result.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.User.Data;

using NVelocity.Context;


using System.Data.SqlClient;


namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    ///	FeedSave
    /// 统计反馈 Action
    /// </summary>
    class FeedSave : SolraDex.ezWeb.Controller.Action
    {
        #region 网页表单内容
        string Tid = "";
        string Col = "";
        string Row = "";
        string RelRid = "";
        string Uid = "";
        string content = ""; //反馈内容
        /// <summary>
        /// Set from the session when the action object is constructed, not inside Execute. It is
        /// written into every feedback entry.
        /// </summary>
        string nodeid = "" + System.Web.HttpContext.Current.Session["NODE_ID"];
        string nodename = "";
        string time = "";

        string Cid = ""; //数据表对应 ids
        string val = ""; //RptData 对应 val
        string result = "success";
        #endregion

        public FeedSave()
		{
		}
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
		{	
			/***
			 *********************************
			 * 将反馈内容 content  写入 对应的 Tid 对应的 当前反馈内容
			 *********************************
			 */

			string forward="success";

			#region 从前台到后台的参数
			Tid			=request["vTid"]==null?"":request["vTid"];
			Col			=request["ColId"]==null?"":request["ColId"];
			Row			=request["RowId"]==null?"":request["RowId"];
			RelRid      =request["RelRid"]==null?"":request["RelRid"];

			Uid			=request["vUid"]==null?"":request["vUid"];

			content     =request["valData"]==null?"":request["valData"];

			Cid         =request["vCid"]==null?"":request["vCid"];

			val         = request["val"]==null?"":request["val"];

			#endregion

			// Quotes in Tid and Uid are doubled for string literals. ] in Cid is doubled because
			// Cid sits inside a bracketed table name.
			Tid = Tid.Replace("'", "''");
			Uid = Uid.Replace("'", "''");
			Cid = Cid.Replace("]", "]]");

			try
			{
                ErrorDao eDao = new ErrorDao();

                System.Data.DataTable dtDesplay = new System.Data.DataTable();
                System.Data.DataTable dtDisplayNum = new System.Data.DataTable();
                System.Data.DataTable dtMergeCell = new System.Data.DataTable();

                string sql = "select * from Stat_RptAreaDfn where tid='" + Tid + "'";
                try
                {
                    dtDesplay = DataSource.ExecuteQuery(sql);
                }
                catch { }

                sql = "select * from Stat_RptAreaDfnDisplay where tid='" + Tid + "'";
                try
                {
                    dtDisplayNum = DataSource.ExecuteQuery(sql);
                }
                catch { }

                sql = "select * from stat_cellmerge where tid='" + Tid + "'";
                try
                {
                    dtMergeCell = DataSource.ExecuteQuery(sql);
                }
                catch { }

                // int.Parse throws on an empty or non-numeric RelRid, ColId or RowId. The outer
                // catch then reports unsuccess, and nothing is written.
                int  rid = int.Parse(RelRid);

                int iColId = int.Parse(Col);
                int iRowId = int.Parse(Row);
               //计算显示的值

                iRowId = eDao.getDisplayNum(rid, iColId, iRowId, dtDesplay, dtDisplayNum, dtMergeCell, "R");
                // The column is converted using the row number already converted on the line
                // before.
                iColId = eDao.getDisplayNum(rid, iColId, iRowId, dtDesplay, dtDisplayNum, dtMergeCell, "C");

                // With display row 3, column 5 and val 12, the label becomes "(行3列5的数据为：12) "
                // followed by the node name. An empty val shows as 0.
                string error = "行" + iRowId + "列" + iColId;

                nodename = GetNodeName(nodeid);

                if (val == "")
                {
                    nodename = "(" + error + "的数据为：0) " + nodename;
                }
                else
                {
                    nodename = "(" + error + "的数据为：" + val + ") " + nodename;
                }

                time = GetTime();

				// Non-empty content adds an entry, and blank content removes the most recent one.
				if (content.Trim() != "") //save content
				{
					contentSave();
				}
				else // update content
				{
					contentUpdate();
				}
			}
			catch(Exception)
			{
				// Any failure gives result unsuccess, while the forward stays success.
				result = "unsuccess";
			}
			
			form.Ctx.Put("result", result);
  

			return mapping.FindForward(forward);
		}

		/// <summary>
		/// ShenHeDesc holds the entry history, with entries separated by ￡. Each entry is
		/// nodeid§time§nodename§content. ShenHeDescOne holds the latest content on its own.
		/// </summary>
		private void contentSave()
		{
			#region 指标反馈
			string sql = @"select * from [Stat_RptFeedbackInfo{0}]   where [Uid]='{1}' and [Tid]='{2}' and [RelRid]={3} and [RowId]={4} and [ColId]={5} ";
			sql=string.Format(sql, Cid, Uid, Tid, RelRid, Row, Col );
			System.Data.DataTable dt = DataSource.ExecuteQuery(sql);

			string chDesc = "";

			if (dt.Rows.Count > 0)
			{
				
				chDesc = dt.Rows[0]["ShenHeDesc"].ToString();

                string chk_nodeid = dt.Rows[0]["nodeid"].ToString();

                // When this node wrote the last entry, that entry is dropped before appending, so
                // repeated feedback replaces the node's own latest entry. For example, "e1￡e2"
                // becomes "e1" and then "e1￡new". A single entry is cleared entirely.
                if (chk_nodeid == nodeid)     // 当前反馈用户 相同。 则更新本条记录
                {
                    string[] allDesc = chDesc.Split('￡');

                    chDesc = "";
                    if (allDesc.Length > 1)
                    {
                        for (int j = 0; j < allDesc.Length - 1; j++)
                        {
                            if (chDesc != "")
                            {
                                chDesc = chDesc + '￡' + allDesc[j];
                            }
                            else
                            {
                                chDesc += allDesc[j];
                            }
                        }

                    }
                } // chk_nodeid == nodeid


				if (chDesc.Trim() == "")
				{
					chDesc += "{3}§{0}§{1}§{2}";
				}
				else
				{
					chDesc  += "￡{3}§{0}§{1}§{2}";
				}

                // Fills nodeid, time, label and content in the order that contentUpdate later
                // splits on §.
                chDesc = string.Format(chDesc, time, nodename, content,nodeid);

                chDesc = chDesc.Replace("'", "''");

                sql = @" update [Stat_RptFeedbackInfo{0}] set  ShenHeDesc='{6}', nodeid='{7}',ShenHeDescOne='{8}'   where [Uid]='{1}' and [Tid]='{2}' and [RelRid]={3} and [RowId]={4} and [ColId]={5} ";
				sql=string.Format(sql, Cid, Uid, Tid, RelRid, Row, Col, chDesc, nodeid, content.Replace("'","''"));
			}
			else
			{
                // With no stored row for this cell, a new row is inserted with a single entry.
                chDesc = "{3}§{0}§{1}§{2}";
                chDesc = string.Format(chDesc, time, nodename, content, nodeid);

                chDesc = chDesc.Replace("'", "''");

				sql = @" insert into [Stat_RptFeedbackInfo{0}] (Uid,Tid,RelRid,RowId,ColId,ShenHeDesc,nodeid,ShenHeDescOne) values ('{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')";
                sql = string.Format(sql, Cid, Uid, Tid, RelRid, Row, Col, chDesc, nodeid, content.Replace("'", "''"));
			}

			DataSource.ExecuteNonQuery(sql);
			#endregion
		}

		/// <summary>
		/// Removes the newest entry from ShenHeDesc. With several entries, the one before the
		/// newest becomes current: its field 0 goes to nodeid and its field 3 to ShenHeDescOne. For
		/// example, "a￡b" keeps "a". Field 3 must exist, or the exception makes Execute report
		/// unsuccess.
		/// </summary>
		private void contentUpdate()
		{
			#region 指标反馈
			string sql = @"select * from [Stat_RptFeedbackInfo{0}]   where [Uid]='{1}' and [Tid]='{2}' and [RelRid]={3} and [RowId]={4} and [ColId]={5} ";
			sql=string.Format(sql, Cid, Uid, Tid, RelRid, Row, Col );
			System.Data.DataTable dt = DataSource.ExecuteQuery(sql);

			string chDesc = "";
            string chDescOne = "";

			if (dt.Rows.Count > 0)
			{

                chDescOne = dt.Rows[0]["ShenHeDescOne"].ToString();
				chDesc = dt.Rows[0]["ShenHeDesc"].ToString();

       
				string[] allDesc = chDesc.Split('￡');

				if (allDesc.Length > 1)
				{
                    chDescOne = allDesc[allDesc.Length - 2].ToString();

                    string[] all = chDescOne.Split('§');

                    string nodeidl = all[0].ToString();
                         
                        chDesc = "";
                        for (int j = 0; j < allDesc.Length -1 ; j++)
                        {
                            if (chDesc != "")
                            {
                                chDesc = chDesc + '￡' + allDesc[j];
                            }
                            else
                            {
                                chDesc += allDesc[j];
                            }
                        }

                        chDesc = chDesc.Replace("'", "''");

                      
                        chDescOne = all[3].ToString();

                        sql = @" update [Stat_RptFeedbackInfo{0}] set  ShenHeDesc='{6}', nodeid='{7}',ShenHeDescOne='{8}'   where [Uid]='{1}' and [Tid]='{2}' and [RelRid]={3} and [RowId]={4} and [ColId]={5} ";
                        sql = string.Format(sql, Cid, Uid, Tid, RelRid, Row, Col, chDesc, nodeidl, chDescOne.Replace("'", "''"));
                    
				}
				else
				{
                    // With a single entry, the row is deleted only if this node wrote it.
                    // Otherwise result becomes sucess and sql stays empty.
                    string[] all = allDesc[0].Split('§');

                        string nodeidl = all[0].ToString();

                        if (nodeidl == nodeid)
                        {
                            sql = @" delete from  [Stat_RptFeedbackInfo{0}]   where [Uid]='{1}' and [Tid]='{2}' and [RelRid]={3} and [RowId]={4} and [ColId]={5} ";
                            sql = string.Format(sql, Cid, Uid, Tid, RelRid, Row, Col);

                            this.result = "delete";
                        }
                        else
                        {
                            this.result = "sucess";
                        }
				}
			}
			else
			{
                // With no stored row, result becomes none and sql is still empty when it is
                // executed below.
                this.result = "none";
			}
            DataSource.ExecuteNonQuery(sql);

			#endregion
		}


        //取得当前节点 名称
        private string GetNodeName(string nodeid)
        {
            string nodename = "";

            string sql = "";
            // ToString on a null scalar throws NullReferenceException, so an unknown node makes
            // Execute report unsuccess.
            sql = "select distinct TOP 1 name ,getdate() from dbo.Z_NodeTree where nodeid='" + nodeid + "'";
            nodename = DataSource.ExecuteScalar(sql).ToString();

            return nodename;
        }

        private string GetTime()
        {
            string time = "";

            string sql = "";
            // Uses the database server's clock. Style 120 gives yyyy-mm-dd hh:mi:ss, which is 19
            // characters.
            sql = "select convert(nvarchar(19),GETDATE(),120) ";
            time = DataSource.ExecuteScalar(sql).ToString();

            return time;
        }

    }
}
