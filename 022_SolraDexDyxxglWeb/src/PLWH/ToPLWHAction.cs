/*
 * Prepares the batch-maintenance selection page for the record type in "plwhtype", then forwards
 * to "mutlicheckpage". First it settles the selected key list in session "selectedid". Without
 * isHref=1 the list is set from the request, or kept from the session. With isHref=1 the request
 * keys are appended to the session list, and the combined list is reduced to keys that exist in
 * the type's base table. It then loads the eligible tables as "dtXXJ" and the fields as "dtXXX";
 * session "singlePLWH", when set, narrows both to one table.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Web.PLWH
{
    class ToPLWHAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = "";
            string sqlwhere = "";
            string strType = request["plwhtype"];
            // The request value wins, then the session value, then an empty string.
            string selectedId = (request["selectedid"] != null) ? request["selectedid"] : (HttpContext.Current.Session["selectedid"] != null) ? HttpContext.Current.Session["selectedid"].ToString() : "";
            string isHref = (request["isHref"] != null) ? request["isHref"] : "";
            // Without isHref=1 the session receives selectedId, which is its own old value when
            // the request carried no key list.
            if (isHref != "1")
            {
                HttpContext.Current.Session["selectedid"] = selectedId;
            }
            else
            {

                // With isHref=1 and no request keys, the session list is left unchanged.
                if (selectedId != "")
                {
                    if (HttpContext.Current.Session["selectedid"] != null && HttpContext.Current.Session["selectedid"].ToString().Trim().Length > 0)
                    {
                        // A session list of 1,2 plus request keys 3 gives 1,2,3.
                        ids = HttpContext.Current.Session["selectedid"] + "," + selectedId;
                    }
                    else
                    {
                        ids = selectedId;
                    }
                    // Only A, B and D are handled; any other type leaves the session list
                    // unchanged.
                    switch (strType)
                    {
                        case "A":
                            // The list is rebuilt from the query rows in result order, so keys
                            // missing from a01 are dropped. For example, 1,9 with only 1 in a01
                            // becomes 1, and no match at all sets the session list to an empty
                            // string.
                            sqlwhere = "select a00 from a01 where a00 in('" + SqlGuard.Escape(ids).Replace(",", "','") + "')";
                            DataTable dtaa = DataSource.ExecuteQuery(sqlwhere);
                            if (dtaa.Rows.Count > 0)
                            {
                                ids = "";
                                for (int k = 0; k < dtaa.Rows.Count; k++)
                                {
                                    ids = ids + dtaa.Rows[k].ItemArray[0].ToString() + ",";
                                }
                                // Rows.Count > 0 guarantees there is a trailing comma to remove.
                                ids = ids.Substring(0, ids.Length - 1);
                                HttpContext.Current.Session["selectedid"] = ids;
                            }
                            else
                            {
                                HttpContext.Current.Session["selectedid"] = "";
                            }
                            break;
                        case "B":
                            // Same rebuild as type A, checked against b01.
                            sqlwhere = "select b00 from b01 where b00 in('" + SqlGuard.Escape(ids).Replace(",", "','") + "')";
                            DataTable dtb = DataSource.ExecuteQuery(sqlwhere);
                            if (dtb.Rows.Count > 0)
                            {
                                ids = "";
                                for (int k = 0; k < dtb.Rows.Count; k++)
                                {
                                    ids = ids + dtb.Rows[k].ItemArray[0].ToString() + ",";
                                }
                                ids = ids.Substring(0, ids.Length - 1);
                                HttpContext.Current.Session["selectedid"] = ids;
                            }
                            else
                            {
                                HttpContext.Current.Session["selectedid"] = "";
                            }
                            break;
                        case "D":
                            // Same rebuild as type A, checked against D01.
                            sqlwhere = "select D00 from D01 where D00 in('" + SqlGuard.Escape(ids).Replace(",", "','") + "')";
                            DataTable dtc = DataSource.ExecuteQuery(sqlwhere);
                            if (dtc.Rows.Count > 0)
                            {
                                ids = "";
                                for (int k = 0; k < dtc.Rows.Count; k++)
                                {
                                    ids = ids + dtc.Rows[k].ItemArray[0].ToString() + ",";
                                }
                                ids = ids.Substring(0, ids.Length - 1);
                                HttpContext.Current.Session["selectedid"] = ids;
                            }
                            else
                            {
                                HttpContext.Current.Session["selectedid"] = "";
                            }
                            break;
                    }
                }    
            }
            // Any non-null session value, including one with no comma, takes the single-table path
            // below.
            string singlePLWH = (HttpContext.Current.Session["singlePLWH"] != null) ? HttpContext.Current.Session["singlePLWH"].ToString() : "";
            string strSqlJ = "";
            string strSqlX = "";
            // Without singlePLWH, the page offers every eligible table for the type and starts
            // with the fields of the type's base table.
            if (singlePLWH == "")
            { 
                switch (strType)
                { 
                    case "A":
                        // Type A also offers tables whose fields belong to grpcod C, not only A.
                        strSqlJ = "select tblcod,tabledsc from s_infsetDefine where tblcod in (select distinct Tblcod from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000'  and (grpcod = 'A' or grpcod = 'C'))";
                        strSqlX = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = 'a01'";
                        break;
                    case "B":
                        strSqlJ = "select tblcod,tabledsc from s_infsetDefine where tblcod in (select distinct Tblcod from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000'  and (grpcod = 'B'))";
                        strSqlX = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = 'B01'";
                        break;
                    case "D":
                        strSqlJ = "select tblcod,tabledsc from s_infsetDefine where tblcod in (select distinct Tblcod from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000'  and (grpcod = 'D'))";
                        strSqlX = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = 'D01'";
                        break;
                }
                DataTable dtXXJDs = DataSource.ExecuteQuery(strSqlJ);
                form.Ctx.Put("dtXXJ", dtXXJDs);
                DataTable dtXXXDs = DataSource.ExecuteQuery(strSqlX);
                form.Ctx.Put("dtXXX", dtXXXDs);
                form.Ctx.Put("plwhtype", strType);
            }
            else
            {
                // Only the second comma-separated part is used, as the table code. With a single
                // part, strpLWH[1] below throws IndexOutOfRangeException, and nothing here catches
                // it.
                string[] strpLWH = singlePLWH.Split(',');
                if (strpLWH.Length > 1)
                {
                    strpLWH[1] = SqlGuard.Escape(strpLWH[1]);
                }
                switch (strType)
                {
                    case "A":
                        // The table list can hold only this one table, and only if it is eligible
                        // for the type. The fields come from that table instead of the base table.
                        strSqlJ = "select tblcod,tabledsc from s_infsetDefine where tblcod in (select distinct Tblcod from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000'  and (grpcod = 'A' or grpcod = 'C') and tblcod='"+strpLWH[1]+"')";
                        strSqlX = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = '"+strpLWH[1]+"'";
                        break;
                    case "B":
                        strSqlJ = "select tblcod,tabledsc from s_infsetDefine where tblcod in (select distinct Tblcod from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000'  and (grpcod = 'B') and tblcod='"+strpLWH[1]+"')";
                        strSqlX = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = '"+strpLWH[1]+"'";
                        break;
                    case "D":
                        strSqlJ = "select tblcod,tabledsc from s_infsetDefine where tblcod in (select distinct Tblcod from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000'  and (grpcod = 'D') and tblcod='"+strpLWH[1]+"')";
                        strSqlX = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = '"+strpLWH[1]+"'";
                        break;
                }
                DataTable dtXXJDs = DataSource.ExecuteQuery(strSqlJ);
                form.Ctx.Put("dtXXJ", dtXXJDs);
                DataTable dtXXXDs = DataSource.ExecuteQuery(strSqlX);
                form.Ctx.Put("dtXXX", dtXXXDs);
                form.Ctx.Put("plwhtype", strType);
            }

            
            // Both paths forward to the same page, with dtXXJ, dtXXX and plwhtype set in the
            // context.
            return mapping.FindForward("mutlicheckpage");
        }
    }
}
