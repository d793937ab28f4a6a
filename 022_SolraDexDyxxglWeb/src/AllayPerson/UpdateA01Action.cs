/*
 * Saves one person's record from a single packed request field. Execute reads "allinfo" (from the
 * request, or else from the form context) as '&'-separated key=value pairs and picks out the
 * person id, node, organization and value strings. It opens a transaction and either inserts a new
 * person under a fresh GUID through AddA01s or changes an existing one through UpdateA01s. After
 * commit it fires a follow-up operation and writes change logs from static strings on Person,
 * which are cleared once logged. The form context carries ids and flags on to the next page.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Log;

using SolraDex.Dyxxgl;

namespace SolraDex.Dyxxgl.Web.AllayPerson
{
	public class UpdateA01Action : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string allinfo;
			string[] detailinfo;
			string tmp = "P3",sSql;
			string personid = "";
			string nodeid = "";
			string organid = "";
			string organname = "";
			string stra01values = "";
			string stra37values = "";
			string stra39values = "";
			string strbjja99values = "";
			string strsuperxuelivalues = "";
			string strsuperxueweivalues = "";
			string strsuperzhichengvalues = "";
			bool isAdd;
			SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes dxatype;
			SolraDex.ezWeb.Log.DataOpType optype;
			string[] datainfo;
			DataTable dt;
			int i = 0;

			// A DataSource is put in session state on first use, so later code can assume session
			// "ds" is present.
			if (HttpContext.Current.Session["ds"] == null) {
				HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
			}

			string noheader = request["noheader"] == null ? "" : request["noheader"];
			string gather = request["gather"] == null ? "" : request["gather"];
			if (gather != "") 
			{
			    // The marker is stored as the char '1', not a string, whenever "gather" is present
			    // and non-empty.
			    form.Ctx.Put("gather", '1');
			}
			allinfo = request["allinfo"] == null ? "" : request["allinfo"];
	    	if(allinfo=="")
	    	{
	    		// Concatenating with "" turns a missing context value into "", so the empty check
	    		// below covers both sources.
	    		allinfo=""+form.Ctx.Get("allinfo");
	    	}
			if (allinfo != "")
			{
				allinfo = allinfo.Replace("��", "·").Replace("•", "·");
        // Drops the first character, e.g. "&personid=5&nodeid=2" becomes "personid=5&nodeid=2"
        // before splitting.
        allinfo = allinfo.Substring(1, allinfo.Length - 1);
				detailinfo = allinfo.Split('&');
				// A split yielding exactly 32423 parts goes to "error"; any other count is parsed.
				if (detailinfo.Length != 32423)
				{
					for (i = 0; i < detailinfo.Length; i++)
					{
						// Keys not listed below are ignored; if a key repeats, the later pair
						// overwrites the earlier one.
						datainfo = detailinfo[i].Split('=');
						if (datainfo[0] == "personid")
						{
							personid = datainfo[1];
						}
						if (datainfo[0] == "nodeid")
						{
							nodeid = datainfo[1];
						}

						if (datainfo[0] == "organid")
						{
							organid = datainfo[1];
						}
						if (datainfo[0] == "organname")
						{
							organname = datainfo[1];
						}

						if (datainfo[0] == "stra01values")
						{
							stra01values = datainfo[1];
						}
						if (datainfo[0] == "stra37values")
						{
							stra37values = datainfo[1];
						}
						if (datainfo[0] == "stra39values")
						{
							stra39values = datainfo[1];
						}

						if (datainfo[0] == "strbjja99values")
						{
							strbjja99values = datainfo[1];
						}

						if (datainfo[0] == "strsuperxuelivalues")
						{
							strsuperxuelivalues = datainfo[1];
						}
						if (datainfo[0] == "strsuperxueweivalues")
						{
							strsuperxueweivalues = datainfo[1];
						}
						if (datainfo[0] == "strsuperzhichengvalues")
						{
							strsuperzhichengvalues = datainfo[1];
						}
					}
					SqlConnection conn = SolraDex.Dyxxgl.Data.DataSource.Connection();
					SqlCommand cmd = new SqlCommand();
					// The transaction is bound to cmd, so only SQL run through cmd by AddA01s or
					// UpdateA01s is committed or rolled back together.
					SqlTransaction tran = conn.BeginTransaction();
					cmd.Connection = conn;
					cmd.Transaction = tran;
					// Set after Commit so the catch below can still report success for failures
					// that happen only in post-commit steps.
					bool committed = false;
					try
					{
						// No id means a new person: a GUID is generated and the record is
						// inserted.
						if (personid == "")
						{
							personid = Guid.NewGuid().ToString();
							AddA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, nodeid, organid, tmp, cmd);
							isAdd = true;
						}
						else
						{
							// The existence check uses ExecuteQuery rather than cmd, so it does
							// not run inside the transaction above. An id that is given but not
							// found is replaced by a new GUID and inserted.
							sSql = "select A00 from A01 where A00='"+EscapeSql(personid)+"'";
							dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sSql);
							if (dt.Rows.Count > 0)
							{
								UpdateA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, nodeid, organid, cmd);
								isAdd = false;
							}
							else
							{
								personid = Guid.NewGuid().ToString();
								AddA01s(personid, stra01values, stra37values, stra39values, strbjja99values, strsuperxuelivalues, strsuperxueweivalues, strsuperzhichengvalues, nodeid, organid, tmp, cmd);
								isAdd = true;
							}
						}
						form.Ctx.Put("personid", personid);               		
						form.Ctx.Put("organid", organid);           		
						form.Ctx.Put("organname", organname);               			
						form.Ctx.Put("noheader", noheader);               			
						tran.Commit();
						committed = true;
						// The connection is closed right after commit; everything below works
						// through other calls.
						conn.Close();
						// whether the person's A01 row is stored (an add with no A01 value given writes none)
						form.Ctx.Put("stored", SolraDex.Dyxxgl.Data.Person.Person.IsExistData("A01", personid));
						try
						{
							if (isAdd)
							{
								dxatype = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Add;
							}
							else
							{
								dxatype = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Modify;
							}
							// A failure here returns "success" at once and skips the change
							// logging below, because the data is already committed.
							SolraDex.Dyxxgl.Data.DataSource.obbevikOperation("a01,a37,a39,bjja99,a06,a01_node_r", personid, dxatype, nodeid, "", true);
						}
						catch(Exception)
						{
							return mapping.FindForward("success");
						}
						if(isAdd)
						{
							optype=DataOpType.Add;
							// For an add there is no earlier state, so the old-value strings are
							// emptied before logging.
							Data.Person.Person.strLogOldA01="";
							Data.Person.Person.strLogOldA37="";
							Data.Person.Person.strLogOldA39="";
							Data.Person.Person.strLogOldBJJA99="";
							Data.Person.Person.strLogOldA06="";
						}
						else
						{
							optype=DataOpType.Modify;
						 }
						IevLog log = LogManage.getLogger(typeof(UpdateA01Action));
						// A section is logged only if its new-value string holds a comma, word
						// characters and a semicolon, e.g. "x,abc;". Both strings are static on
						// Person and are cleared after logging so a later request does not log
						// them again.
						System.Text.RegularExpressions.Regex objReg = new System.Text.RegularExpressions.Regex(",\\w+;");
						if(objReg.IsMatch(Data.Person.Person.strLogNewA01)  && Data.Person.Person.strLogNewA01 != "")
						{
							log.DataModify(Data.Person.Person .strLogNewA01 , Data.Person.Person .strLogOldA01,"A01",optype, personid);
							Data.Person.Person .strLogNewA01 = "";
							Data.Person.Person .strLogOldA01 = "";
						}
					 
						if(objReg.IsMatch(Data.Person.Person .strLogNewA37)  && Data.Person.Person.strLogNewA37 != "")
						{
							log.DataModify(Data.Person.Person .strLogNewA37 , Data.Person.Person .strLogOldA37, "A37",optype, personid);
							Data.Person.Person.strLogNewA37 = "";
							Data.Person.Person.strLogOldA37 = "";
						}
						
						if(objReg.IsMatch(Data.Person.Person.strLogNewA39)  && Data.Person.Person.strLogNewA39 != "")
						{
							log.DataModify(Data.Person.Person .strLogNewA39 , Data.Person.Person .strLogOldA39, "A39",optype, personid);
							Data.Person.Person.strLogNewA39 = "";
							Data.Person.Person.strLogOldA39 = "";
						}
					 
						if(objReg.IsMatch(Data.Person.Person.strLogNewBJJA99)  && Data.Person.Person.strLogNewBJJA99 != "")
						{
							log.DataModify(Data.Person.Person .strLogNewBJJA99 , Data.Person.Person .strLogOldBJJA99,"BJJA99",optype, personid);
							Data.Person.Person.strLogNewBJJA99 = "";
							Data.Person.Person.strLogOldBJJA99 = "";
						}
					 
						if(objReg.IsMatch(Data.Person.Person.strLogNewA06) && Data.Person.Person.strLogNewA06 != "")
						{
							log.DataModify(Data.Person.Person .strLogNewA06 , Data.Person.Person .strLogOldA06,"A06",optype, personid);
							Data.Person.Person.strLogNewA06 = "";
							Data.Person.Person.strLogOldA06 = "";
						}
						return mapping.FindForward("success");
					}
					catch (Exception)
					{
						// SqlTransaction.Connection becomes null once the transaction is committed
						// or rolled back, so Rollback runs only if the failure came before Commit.
						if (tran.Connection != null)
							tran.Rollback();
						conn.Close();
						return mapping.FindForward(committed ? "success" : "error");
					}
				}
				else
				{
					return mapping.FindForward("error");
				}
			}
			else
			{
				return mapping.FindForward("error");
			}
		}
		/// <summary>
		/// Builds one SQL batch and runs it on cmd, so it joins the caller's transaction. The batch
		/// always starts with a delete of any A01 row for the id. Everything else, meaning the A37,
		/// A39, BJJA99, SuperXueli and SuperZhicheng statements, the node link and the SynA01 call,
		/// is appended only when stra01values is non-empty. With no A01 values, only the delete
		/// runs, which is why Execute checks afterwards whether the row is stored. flag is passed
		/// through to AddA01 alone.
		/// </summary>
		public void AddA01s(string personid, string stra01values, string stra37values, string stra39values, string strbjja99values, string strsuperxuelivalues,
			string strsuperxueweivalues, string strsuperzhichengvalues, string nodeid, string organid, string flag, SqlCommand cmd)
		{
			string strsql = "delete from A01 where A00='" + EscapeSql(personid) + "'";
			if (stra01values != "")
			{
				strsql += SolraDex.Dyxxgl.Data.Person.Person.AddA01(personid, stra01values, flag, organid, cmd) + ";\n";
				strsql += SolraDex.Dyxxgl.Data.Person.Person.AddA37(personid, stra37values, cmd) + ";\n";
				strsql += SolraDex.Dyxxgl.Data.Person.Person.AddA39(personid, stra39values, cmd) + ";\n";
				strsql += SolraDex.Dyxxgl.Data.Person.Person.AddBJJA99(personid, strbjja99values, cmd) + ";\n";
				strsql += SolraDex.Dyxxgl.Data.Person.Person.AddSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd) + ";\n";
				strsql += SolraDex.Dyxxgl.Data.Person.Person.AddSuperZhicheng(personid, strsuperzhichengvalues, cmd) + ";\n";
				// The node link is inserted with PK 1 and is followed by a newline, not a
				// semicolon, before the exec.
				strsql += "Insert into A01_Node_R(A00,NodeID,PK) Values('" + EscapeSql(personid) + "','" + EscapeSql(nodeid) + "',1)";
				strsql += "\n exec SynA01  '" + EscapeSql(personid) + "'";
			}
			SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(strsql, cmd);
		}
		/// <summary>
		/// UpdateA01 always runs. Every other section is touched only when its value string is
		/// non-empty. If a row already exists for that section, it is updated at once on cmd. If
		/// not, its insert SQL is collected in strAddSql and the collected inserts run together at
		/// the end on the same cmd.
		/// </summary>
		public void UpdateA01s(string personid, string stra01values, string stra37values, string stra39values, string strbjja99values, string strsuperxuelivalues,
			string strsuperxueweivalues, string strsuperzhichengvalues, string nodeid, string organid, SqlCommand cmd)
		{
			bool isExist, isExist1, isExist2;
			string strAddSql = string.Empty;

			SolraDex.Dyxxgl.Data.Person.Person.UpdateA01(personid, stra01values, cmd, organid);
			if (stra37values != "")
			{
				isExist = SolraDex.Dyxxgl.Data.Person.Person.IsExistBS1("A37", "A3799", personid);
				if (isExist)
				{
					SolraDex.Dyxxgl.Data.Person.Person.UpdateA37BS(personid, stra37values, cmd);
				}
				else
				{
					strAddSql = "\n" + strAddSql + "\n" + SolraDex.Dyxxgl.Data.Person.Person.AddA37(personid, stra37values, cmd);
				}
			}
			if (stra39values != "")
			{
				isExist = SolraDex.Dyxxgl.Data.Person.Person.IsExistData("A39", personid);
				if (isExist)
				{
					SolraDex.Dyxxgl.Data.Person.Person.UpdateA39(personid, stra39values, cmd);
				}
				else
				{
					strAddSql = strAddSql + "\n" + SolraDex.Dyxxgl.Data.Person.Person.AddA39(personid, stra39values, cmd);
				}
			}
			if (strbjja99values != "")
			{
				isExist = SolraDex.Dyxxgl.Data.Person.Person.IsExistData("BJJA99", personid);
				if (isExist)
				{
					SolraDex.Dyxxgl.Data.Person.Person.UpdateBJJA99(personid, strbjja99values, cmd);
				}
				else
				{
					strAddSql = strAddSql + "\n" + SolraDex.Dyxxgl.Data.Person.Person.AddBJJA99(personid, strbjja99values, cmd);
				}
			}
			if (strsuperxuelivalues != "" || strsuperxueweivalues != "")
			{
				// Both BJJA08 checks are made, but only the BJJA0812 result decides between update
				// and insert.
				isExist1 = SolraDex.Dyxxgl.Data.Person.Person.IsExistBS1("BJJA08", "BJJA0812", personid);
				isExist2 = SolraDex.Dyxxgl.Data.Person.Person.IsExistBS1("BJJA08", "BJJA0834", personid);
				if (isExist1)
				{
					SolraDex.Dyxxgl.Data.Person.Person.UpdateSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd);
				}
				else
				{
					strAddSql = strAddSql + "\n" + SolraDex.Dyxxgl.Data.Person.Person.AddSuperXueli(personid, strsuperxuelivalues, strsuperxueweivalues, cmd);
				}
			}
			if (strsuperzhichengvalues != "")
			{
				isExist = SolraDex.Dyxxgl.Data.Person.Person.IsExistBS1("A06", "A0699", personid);
				if (isExist)
				{
					SolraDex.Dyxxgl.Data.Person.Person.UpdateSuperZhicheng(personid, strsuperzhichengvalues, cmd);
				}
				else
				{
					strAddSql = strAddSql + "\n" + SolraDex.Dyxxgl.Data.Person.Person.AddSuperZhicheng(personid, strsuperzhichengvalues, cmd);
				}
			}

			// If every section was updated in place or skipped, strAddSql stays empty and no extra
			// batch is run.
			if (strAddSql != null && strAddSql != "")
			{
				SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(strAddSql, cmd);
			}
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside the '...' literals built above, e.g.
		/// O'Neil becomes O''Neil. A null input gives back null.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
