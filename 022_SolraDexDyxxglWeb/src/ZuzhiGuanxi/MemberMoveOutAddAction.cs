/*
 * Moves one or more party members out of their current organisation. urlparms holds entries split
 * by colons, each a comma list of key=value pairs giving the person, the target party unit, the
 * apply time and the reason. Each entry is checked against several rules, and a failed rule ends
 * the whole request with an alert, leaving earlier entries already done. A passing entry goes
 * either through ZuzhiGuanxiData.MoveOutOrgan plus a database copy of the person under a new id,
 * or through ZuzhiGuanxiData.MoveFromBranch, depending on judgeSameNode. Log text builds up in the
 * static Person.strLogNewrydc and is written once after the loop.
 */
using System;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using NVelocity.Context;
using System.Web;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Dyxxgl.Data;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.IO;
using System.Configuration;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
	/// <summary>
	/// P008_T1_S01_新增(组织关系)
	/// </summary>
	internal class MemberMoveOutAddAction : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            string urlparms = request["urlparms"];
			string strMsg = "";
            string sql = "";
			if ((urlparms != null) && (urlparms != ""))
			{
				DataTable table;
				string[] args = urlparms.Split(':');
				string ss = "";
				string newA00 = "";
				for (int i = 0; i < args.Length; i++)
				{
					// Each part keeps only the text after its first '=', and an entry needs at
					// least four parts.
					string[] values = args[i].Split(',');
					string personId = values[0].Split('=')[1].Replace("'", "''");
					string partyId = values[1].Split('=')[1].Replace("'", "''");
					string ApplyTime = values[2].Split('=')[1];
					string OutReason = values[3].Split('=')[1];
					// The source node starts as the session node and is replaced by the node
					// linked to the person in a01_node_r when such a row exists.
					string from_nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
					string strGetNode = "select nodeid from a01_node_r where a00 = '" + personId + "'";
                    DataTable dtGetNode = DataSource.ExecuteQuery(strGetNode);
                    if (dtGetNode.Rows.Count > 0)
                    {
                        if (from_nodeid != dtGetNode.Rows[0].ItemArray[0].ToString())
                        {
                            from_nodeid = dtGetNode.Rows[0].ItemArray[0].ToString();
                        }
                    }
					string strGetToNode = "select distinct nodeid from d01_node_r where d00='" + partyId + "'";
					string ToNode = DataSource.ExecuteScalar(strGetToNode).ToString();
					// dbo.GetPersonIDByCopy gives the id the copied person will use; an empty
					// result falls back to a new Guid.
					string sql41 = "select dbo.GetPersonIDByCopy('" + personId + "','" + from_nodeid + "','" + ToNode + "') as newA00";
                    newA00 = DataSource.ExecuteScalar(sql41).ToString();
					if (newA00 == "")
					{
						newA00 = System.Guid.NewGuid().ToString();
					}
					string sql5 = "select bjxa0111 from a01 where a00 = '" + personId + "'";
                    string FlagS = DataSource.ExecuteScalar(sql5).ToString();
                    // bjxa0111 is set to P3 further down once a move-out succeeds, so a second
                    // move of the same person stops here with an alert.
                    if (FlagS == "P3")
                    {
						strMsg = "所选人员已被调出，请勿再次调出！";

						form.Ctx.Put("alert", strMsg);
						return mapping.FindForward("success");
                    }

                    #region 判断所选转往组织是否有转入权限

                    // Only when the session DBType is 2 must the target node have a
                    // Z_NodeTree_PartyMove row whose IsMove is not 0; a missing row counts as no
                    // permission.
                    if (HttpContext.Current.Session["DBType"] + "" == "2")
                    {
                        sql = "select IsMove from Z_NodeTree_PartyMove where nodeid = '" + ToNode + "'";
                        DataTable PartyRule = DataSource.ExecuteQuery(sql);
                        if (PartyRule.Rows.Count == 0 || PartyRule.Rows[0].ItemArray[0].ToString() == "0")
                        {
                            strMsg = "所选转往组织没有人员调转权限！请重新选择转往组织，或选该组织的上级组织进行调转操作！";

                            form.Ctx.Put("alert", strMsg);
                            return mapping.FindForward("success");
                        }
                    }

					#endregion

					#region 组织关系转接使用FSSM数据库则删除掉，解决组织转接报错

					// Looks for a database named fssm on the server. When it exists, the row in
					// fssm.dbo.SMA01 is deleted before the move if its MobileID is the person's
					// a3707c (from the a37 row with a3799 = 1) and its a0101 matches the person's
					// name.
					sql = "select * from master.sys.databases where  name ='fssm'";
					var dtFssm = DataSource.ExecuteQuery(sql);
					if (dtFssm.Rows.Count > 0)
					{
						string fssmId = string.Empty;
						string gfx_sql = "select a3707c from a37 where a00='{0}' and a3799=1";
						gfx_sql = string.Format(gfx_sql, personId);
						fssmId = Convert.ToString(DataSource.ExecuteScalar(gfx_sql));

						gfx_sql = "delete  from fssm.dbo.SMA01 where  MobileID ='{0}' and a0101 in (select a0101 from a01 where a00 ='{1}')";
						gfx_sql = string.Format(gfx_sql, fssmId, personId);
						DataSource.ExecuteNonQuery(gfx_sql);

					}

					#endregion

					string strSql2 = "select A0101 as 党员名 from A01 where A00='" + personId + "'";
                    table = DataSource.ExecuteQuery(strSql2);
					try
					{
                        if (ZuzhiGuanxiData.judgeSameNode(personId, partyId))
                        {
							// Appends to a static string shared by every request; it is cleared on
							// the rejection below and after logging.
							Dyxxgl.Data.Person.Person.strLogNewrydc = Dyxxgl.Data.Person.Person.strLogNewrydc + "人员调出:" + CodeSimple.getLogStringByDataTable(table, 0) + "人员ID," + newA00 + ";调出时间," + ApplyTime + ";";
							string sql42 = "select d0121 from d01 where d00 = '" + partyId + "'";
							string sele42 = DataSource.ExecuteScalar(sql42).ToString();

                            // For a target unit whose d0121 is 611 or 621, the person's BJXA0112
                            // must not be one of the units listed under partyId in
                            // partymana_hiber. A match rejects the entry and drops the pending log
                            // text.
                            if (sele42 == "611" || sele42 == "621")//等于支部转到党委
                            {
                                string sqlString = "select BJXA0112 from a01 where a00='" + personId + "'";
                                string old = DataSource.ExecuteScalar(sqlString).ToString();

                                string sqlString11 = "select dmcod from partymana_hiber where dmparentcod = '" + partyId + "'";
                                DataTable dtable = DataSource.ExecuteQuery(sqlString11);
                                string dmcod = "";

                                for (int j = 0; j < dtable.Rows.Count; j++)
                                {
                                    dmcod = dtable.Rows[j].ItemArray[0].ToString();

                                    if (dmcod==old)
                                    {
                                        strMsg = "所填转往组织为人员所在组织的上级党委,请重新选择";
                                        Dyxxgl.Data.Person.Person.strLogNewrydc = "";
                                        form.Ctx.Put("alert", strMsg);
                                        return mapping.FindForward("success");
                                    }
                                }
                            }

                            // The order matters. The move record is made first, then
                            // Dyxxgl_CopyPerson copies the person to newA00 between the two nodes,
                            // and only then is the old record marked P3, which the check above
                            // relies on.
                            string moveResult = ZuzhiGuanxiData.MoveOutOrgan(personId, newA00, partyId, OutReason, ApplyTime);

							string copyPerson = "exec Dyxxgl_CopyPerson '" + personId + "','" + newA00 + "','" + from_nodeid + "','" + ToNode + "'";

							DataSource.ExecuteNonQuery(copyPerson);

                            string sqldele = "update a01 set bjxa0111 = 'P3' where a00 = '" + personId + "'";
                            DataSource.ExecuteNonQuery(sqldele);

							string sql20 = "select bjxa0106 from a01 where a00 = '" + newA00 + "' ";
							DataTable da = DataSource.ExecuteQuery(sql20);
							// Assumes the copy produced an a01 row for newA00. A non-empty
							// bjxa0106 is renamed to {newA00}.jpg to match the photo file copied
							// below.
							if (da.Rows[0].ItemArray[0].ToString() != "")
							{
								string sql30 = "update a01 set bjxa0106 = '{" + newA00 + "}.jpg' where a00 = '" + newA00 + "'";
								DataSource.ExecuteNonQuery(sql30);

							}
							string tt = "select a00 from a01 where a00 = '" + personId + "'";
							DataTable oldnews = DataSource.ExecuteQuery(tt);

							// The photo folder is the app path plus the ZHAOPIAN_PATH setting with
							// the slash before 照 removed. The old person's {a00}.jpg there is
							// copied to {newA00}.jpg, overwriting any file with that name.
							string dirPath = Constant.AppPath + System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"].ToString().Replace("/照", "照");

							DirectoryInfo direct = new DirectoryInfo(@dirPath);
							FileInfo[] fi = direct.GetFiles();

							for (int j = 0; j < fi.Length; j++)
							{
								if (fi[j].Name == "{" + oldnews.Rows[0].ItemArray[0].ToString() + "}.jpg")
								{
									fi[j].CopyTo(@dirPath + "\\{" + newA00 + "}.jpg", true);
								}
							}

							// A non-empty result from MoveOutOrgan is kept as error text, with a
							// trailing comma, for the final alert.
							if (moveResult != "" && moveResult != null)
							{
								ss = ss + moveResult + ",";
							}
							form.Ctx.Put("result", "successed");
						}
						else
						{
							ZuzhiGuanxiData.MoveFromBranch(personId, partyId, OutReason);
						}
					}
					catch (Exception)
					{
						// Any failure in the move steps sends the user to the "first" forward with
						// the new id and a retry message; entries already handled are not undone
						// here.
						form.Ctx.Put("newA00", newA00);
						strMsg = "保存失败，请稍后重试";
						form.Ctx.Put("alert", strMsg);
						return mapping.FindForward("first");
					}

				}
				DataOpType type;
				// This is also true when ss is empty, because LastIndexOf then returns -1, which
				// equals Length - 1. So the log step runs whether or not errors were collected,
				// and a non-empty ss loses its last comma: "x,y," becomes "x,y".
				if (ss.LastIndexOf(",") == ss.Length - 1)
				{
					type = SolraDex.ezWeb.Log.DataOpType.E;
					IevLog ievlog = LogManage.getLogger(typeof(MemberMoveOutAddAction));
					Regex rx = new Regex(@",\b.*;");

					// The log is written only when the text holds a comma followed by a word
					// character somewhere before a later semicolon. Both static strings are then
					// cleared for the next request.
					if (rx.IsMatch(Dyxxgl.Data.Person.Person.strLogNewrydc) && Dyxxgl.Data.Person.Person.strLogNewrydc != "")
					{
						ievlog.DataModify(Dyxxgl.Data.Person.Person.strLogNewrydc, Dyxxgl.Data.Person.Person.strLogOldrydc, "A01,D01", type, newA00);
						Dyxxgl.Data.Person.Person.strLogNewrydc = "";
						Dyxxgl.Data.Person.Person.strLogOldrydc = "";
					}
					if (ss.Length > 0)
						ss = ss.Substring(0, ss.Length - 1);
				}
				// Collected errors replace strMsg; otherwise strMsg is still empty and an empty
				// alert is sent.
				if (!string.IsNullOrEmpty(ss.Trim()))
				{
					strMsg = "如下人员调出出错：" + ss;
				}
				form.Ctx.Put("alert", strMsg);
				return mapping.FindForward("success");
			}
			else
			{
				return mapping.FindForward("success");
			}
		}
	}
}
