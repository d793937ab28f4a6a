/*
 * Writes one value into one field for a list of selected keys. After each write it runs the
 * table's registered procedure for that key and then passes a history record to
 * ObbevikCommon.obbevik. The request supplies the table (xxj), the field (xxx), the key column
 * (keyid), a comma-separated key list and the value. The field must be registered as
 * batch-editable for the table, or nothing is written. Any exception is swallowed, and the action
 * always forwards to "success".
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
namespace SolraDex.Dyxxgl.Web.PLWH
{
    class MutliModAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string selectedid = request["selectedmodid"].ToString();
                string xxj = request["xxj"].ToString();
                string xxx = request["xxx"].ToString();
                string keyid = request["keyid"].ToString();
                string modvalue = SqlGuard.Escape(request["modvalue"].ToString());
                // Table, field and key column are concatenated unquoted, so each must consist only
                // of letters, digits and underscores.
                if (!SqlGuard.IsIdentifier(xxj) || !SqlGuard.IsIdentifier(xxx) || !SqlGuard.IsIdentifier(keyid))
                {
                    return mapping.FindForward("success");
                }
                string batchFieldSql = "select count(*) from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = '" + xxj + "' and fldcod = '" + xxx + "'";
                object batchFieldCount = DataSource.ExecuteScalar(batchFieldSql);
                // A null, DBNull or zero count means the field is not batch-editable for this
                // table, so the action leaves without writing.
                if (batchFieldCount == null || batchFieldCount == DBNull.Value || Convert.ToInt32(batchFieldCount) <= 0)
                {
                    return mapping.FindForward("success");
                }

                // Escaping happens before the split, so every key already has its quotes doubled;
                // for example, a,b'c gives a and b''c.
                string[] selectedid_string = SqlGuard.Escape(selectedid).Split(',');
                string sqlM = "";
                string strModType = "";
                string strProName = "";

                DataTable dataTableM = DataSource.ExecuteQuery("select isSingleRecord from s_infsetDefine where tblcod ='" + xxj + "'");
                // Holds one history entry per key, filled at the same index as the key.
                string[] sqlMHis = new string[selectedid_string.Length];
                // If s_infsetDefine has no row for the table, neither branch writes anything.
                // Rows[0] further down then throws, the catch absorbs the exception, and obbevik
                // is not called.
                if (dataTableM.Rows.Count > 0)
                {
                    if (dataTableM.Rows[0].ItemArray[0].ToString() == "True")
                    {
                        for (int i = 0; i < selectedid_string.Length; i++)
                        {
                            // Updates the key's row if one exists; otherwise it inserts a row that
                            // sets only the key and the field.
                            sqlM = "if exists(select " + keyid + " from " + xxj + " where " + keyid + "='" + selectedid_string[i] + "') " +
                            "update " + xxj + " set " + xxx + " = '" + modvalue + "' " + "where " + keyid + " = '" + selectedid_string[i] + "' " +
                            "else insert into " + xxj + "(" + keyid + "," + xxx + ") " +
                            "values('" + selectedid_string[i] + "','" + modvalue + "')";
                            DataSource.ExecuteNonQuery(sqlM);
                            string dataTalbeName = "select PName from s_produceList as a inner join jb_systemID_ProduceList_R as b on a.produceID = b.produceID where systemID='2000' and tblname='" + xxj + "'";
                            // If no procedure is registered for the table, the name is empty.
                            strProName = Convert.ToString(DataSource.ExecuteScalar(dataTalbeName));
                            // The sysobjects check means a missing procedure, including an empty
                            // name, runs nothing. The procedure receives the key as its only
                            // argument.
                            string proSql = "if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + strProName + "]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) Execute " + strProName + " '" + selectedid_string[i] + "'";
                            DataSource.ExecuteNonQuery(proSql);
                            // An entry looks like " P   'k1'": the procedure name followed by the
                            // quoted key.
                            sqlMHis[i] = " " + strProName + "   '" + selectedid_string[i] + "'"; 
                        }
                    }
                    else
                    {
                        string getIDSql = "";
                        DataTable dataTableID;
                        for (int i = 0; i < selectedid_string.Length; i++)
                        {
                            // Reads the highest ID stored for this key, or 0 when the key has
                            // none.
                            getIDSql = "select isNull(max(ID),0) from " + xxj + " where " + keyid + "='" + selectedid_string[i] + "'";
                            dataTableID = DataSource.ExecuteQuery(getIDSql);
                            // short.Parse limits the stored maximum to 32767; a larger value
                            // throws OverflowException, which ends the loop through the outer
                            // catch. With a maximum of 4, newid is 5.
                            int newid = short.Parse(dataTableID.Rows[0].ItemArray[0].ToString()) + 1;
                            // Updates the row flagged with table plus "99" equal to 1. If no
                            // flagged row exists, it inserts one with flag 1, the next ID and a
                            // new GUID from newid() as recordid.
                            sqlM = "if exists(select " + keyid + " from " + xxj + " where " + keyid + "='" + selectedid_string[i] + "' and " + xxj + "99=1) " +
                            "update " + xxj + " set " + xxx + " = '" + modvalue + "' " + "where " + keyid + " = '" + selectedid_string[i] + "' and " + xxj + "99=1" +
                            " else insert into " + xxj + "(" + keyid + "," + xxx + "," + xxj + "99,id,recordid) " +
                            "values('" + selectedid_string[i] + "','" + modvalue + "',1," + newid + ",newid())";
                            DataSource.ExecuteNonQuery(sqlM);
                            string dataTalbeName = "select PName from s_produceList as a inner join jb_systemID_ProduceList_R as b on a.produceID = b.produceID where systemID='2000' and tblname='" + xxj + "'";
                            strProName = Convert.ToString(DataSource.ExecuteScalar(dataTalbeName));
                            string proSql = "if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + strProName + "]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) Execute " + strProName + " '" + selectedid_string[i] + "'";
                            DataSource.ExecuteNonQuery(proSql);
                            sqlMHis[i] = " " + strProName + "   '" + selectedid_string[i] + "'" ;
                        }                            
                    }
                }
                // Passes the raw, unescaped key list twice, one copy per entry in groupNo ("a01"
                // and the table) and in modtype.
                string[] registerid = { selectedid, selectedid };
                string groupNo = @"a01," + xxj;
                EnumCommon.HandleTypes[] modtype;
                // The second entry of modtype depends on the same single-record flag that chose
                // the write branch.
                if (dataTableM.Rows[0].ItemArray[0].ToString() == "True")
                {
                    modtype = new EnumCommon.HandleTypes[2] { EnumCommon.HandleTypes.修改, EnumCommon.HandleTypes.修改 };
                }
                else
                {
                    modtype = new EnumCommon.HandleTypes[2] { EnumCommon.HandleTypes.修改, EnumCommon.HandleTypes.批量修改 };
                }
                ObbevikCommon.obbevik(registerid, groupNo, sqlMHis, modtype, 22);
            }
            catch (Exception e)
            { }
            return mapping.FindForward("success");
        }
    }
}
