/*
 * Saves or deletes a cell-comparison record in Stat_RptCellCmpSQL, limited to the current node.
 * Execute picks one of three paths from the request: delete when isdelete is set, a cell-to-cell
 * comparison when hidevalue carries the other cell's area:row:column, or otherwise a free-form
 * comparison SQL taken from the sql field. The two save paths only build a statement into sql, and
 * the single ExecuteNonQuery at the end runs it. cellType and SelectType check the type of both
 * cells before a cell-to-cell comparison is written. Quote escapes each interpolated value, and
 * the outcome text goes to the view context as "result".
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;
using SolraDex.Stat.Web.MeldaLin;
using System.Data.SqlClient;

namespace SolraDex.Stat.Web.DingZhi
{
    internal class saveSjbdAction : ezWeb.Controller.Action
    {
        /// <summary>
        /// Always forwards to "success"; whether the operation worked is carried only by the
        /// "result" value in the context, so the view must show it.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Stays "success" unless a permission or type check fails, in which case it holds the
            // message shown to the user.
            string Result = "success";
            string tid = request["tid"] == null ? "" : (string)request["tid"];
            string hidevalue = request["hidevalue"] == null ? "" : (string)request["hidevalue"];
            string stx = "";
            string name = request["BDName"] == null ? "" : (string)request["BDName"];
            // Concatenating with "" turns a missing session value into an empty string rather than
            // null, so the nodeid comparisons below never see null.
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";//当前选中的节点id
            string optype = request["optype"] == null ? "" : (string)request["optype"];
            // In "dingzhi" mode the session node is replaced by a fixed all-zero GUID, so those
            // records are stored and looked up under that one value instead of the selected node.
            if(optype == "dingzhi")
            {
                nodeid = "00000000-0000-0000-0000-000000000000";
            }
            // An empty ID means insert a new record; a non-empty ID means update or delete the
            // existing one.
            string id = request["ID"] == null ? "" : (string)request["ID"]; 
            string sql="";//保存时的sql
            string SQLDesc = "";//保存时的SQLdesc
            string isdelete = request["isdelete"] == null ? "" : (string)request["isdelete"];
            // Any non-empty isdelete value selects deletion and returns early, so hidevalue and
            // the other save fields are ignored.
            if (isdelete != "")
            {
                //删除数据比对
                sql = "SELECT * FROM dbo.Stat_RptCellCmpSQL WHERE ID='{0}' AND nodeid='{1}'";
                sql = string.Format(sql, Quote(id), Quote(nodeid));
                // The record must exist under both this ID and the current nodeid; a record saved
                // under another node is not found, and that counts as no permission.
                DataTable dtDel = DataSource.ExecuteQuery(sql);
                if (dtDel.Rows.Count > 0)
                {
                    sql = " delete dbo.Stat_RptCellCmpSQL  WHERE ID='{0}' AND nodeid='{1}' ";
                    sql = string.Format(sql, Quote(id), Quote(nodeid));
                    DataSource.ExecuteNonQuery(sql);
                }
                else
                {
                    Result = "您对此对比条件无修改权限！";
                }
                // Returns here, so the shared ExecuteNonQuery at the end is not reached on the
                // delete path.
                form.Ctx.Put("result", Result);
                return mapping.FindForward("success");
            }
            if (hidevalue != "")
            {
                //数据比对的保存
                string[] strId = hidevalue.Split(':');
                string Ccid = request["Ccid"] == null ? "" : (string)request["Ccid"]; 
                string Cgid = request["Cgid"] == null ? "" : (string)request["Cgid"]; 
                string Ctid = request["Ctid"] == null ? "" : (string)request["Ctid"]; 
                // Ccid/Cgid/Ctid describe the compared cell's report, while cid/gid together with
                // tid describe the report of the cell being edited.
                string Ccid1 = request["cid"] == null ? "" : (string)request["cid"]; 
                string Cgid1 = request["gid"] == null ? "" : (string)request["gid"];
                string relrid = request["relrid"] == null ? "" : (string)request["relrid"];  //行
                string rowid = request["rowid"] == null ? "" : (string)request["rowid"];
                string colid = request["colid"] == null ? "" : (string)request["colid"];
                string cellDesc = "";//显示行列数
                // Both cell types are looked up before any text is built, but they are only
                // checked after each cell's description is complete, so the rejection message can
                // name the cell.
                string TID = cellType(tid, relrid, rowid, colid);//对比单元格类型
                string CTID = cellType(Ctid, strId[0], strId[1], strId[2]);

                // SQLDesc is built as readable text: catalog name, then "表" plus group order and
                // template order such as "3.2", then area, row and column.
                sql = "select name from stat_rptcatalog where cid='" + Quote(Ccid1) + "'";
                DataTable dtCatalog = DataSource.ExecuteQuery(sql);
                if (dtCatalog.Rows.Count > 0)
                {
                    SQLDesc = SQLDesc + dtCatalog.Rows[0][0].ToString() + "  ";
                }

                // The displayed table number joins group and template cmpodr with a dot; only the
                // first matching row is used.
                sql = " select (convert(nvarchar(10),Stat_RptGroups.cmpodr,10)+'.'+convert(nvarchar(10),Stat_RptTemplates.cmpodr,10)) as tiddsc from Stat_RptGroupsCatalog_R  \r\n" +
                    "                    inner join Stat_RptGroups on Stat_RptGroups.gid=Stat_RptGroupsCatalog_R.gid inner join Stat_RptTemplates on Stat_RptTemplates.gid = Stat_RptGroups.gid  \r\n" +
                    "                    inner join stat_rptcatalog on stat_rptcatalog.cid=Stat_RptGroupsCatalog_R.cid  where tid = '{0}' ";
                sql = string.Format(sql, Quote(tid));
                dtCatalog = DataSource.ExecuteQuery(sql);
                if (dtCatalog.Rows.Count > 0)
                {
                    SQLDesc = SQLDesc + "表" + dtCatalog.Rows[0][0].ToString() + "  ";
                }
                string cellRowId = "";
                string cellColId = "";
                // Works out the displayed row and column numbers of the edited cell; any failure,
                // such as int.Parse on an empty colid, leaves both empty, so cellDesc reads "行列".
                try
                {
                    //找出单元格的行号，列号

                    ErrorDao dao = new ErrorDao();
                    DataTable MAREA = new DataTable();
                    DataTable DAREA = new DataTable();
                    DataTable COMBINE = new DataTable();
                    string dSql = "select * from Stat_RptAreaDfn where tid='" + Quote(tid) + "'";
                    try
                    {
                        // Each of the three layout tables is loaded separately and left as an
                        // empty DataTable if its query fails, so getDisplayNum still gets a value.
                        MAREA = DataSource.ExecuteQuery(dSql);
                    }
                    catch
                    {
                    }
                    dSql = "select * from Stat_RptAreaDfnDisplay where tid='" + Quote(tid) + "'";
                    try
                    {
                        DAREA = DataSource.ExecuteQuery(dSql);
                    }
                    catch
                    {
                    }
                    dSql = "select * from stat_cellmerge where tid='" + Quote(tid) + "'";
                    try
                    {
                        COMBINE = DataSource.ExecuteQuery(dSql);
                    }
                    catch
                    {
                    }
                    int CELLCOL = int.Parse(colid);
                    int RELRID = int.Parse(relrid);
                    int CELLROW = int.Parse(rowid);

                    // The same arguments are passed twice; only the last flag differs, "R" for the
                    // row number and "C" for the column number.
                    cellRowId = dao.getDisplayNum(RELRID, CELLCOL, CELLROW, MAREA, DAREA, COMBINE, "R").ToString();
                    cellColId = dao.getDisplayNum(RELRID, CELLCOL, CELLROW, MAREA, DAREA, COMBINE, "C").ToString();
                }
                catch
                {

                }
                // SQLDesc keeps the stored area, row and column ids, while cellDesc uses the
                // display numbers worked out above.
                SQLDesc = SQLDesc + "区域" + relrid + "行" + rowid + "列" + colid;
                cellDesc = "行" + cellRowId + "列" + cellColId;
                // An empty type (no definition row matched) and the types "1" and "0" are allowed;
                // any other type stops the save and nothing is written.
                if (TID != "" && (TID != "1" && TID != "0"))
                {
                    //判断是否是人员，不是人，提示用户不允许插入
                    Result = SQLDesc + "的类型不是人员，不允许插入!";
                    form.Ctx.Put("result", Result);
                    return mapping.FindForward("success");
                }
                // The "和" added here marks where the second cell's description starts; the
                // rejection message further down cuts SQLDesc from this character.
                SQLDesc = SQLDesc + " 和 ";

                sql = "select name from stat_rptcatalog where cid='" + Quote(Ccid) + "'";
                dtCatalog = DataSource.ExecuteQuery(sql);
                if (dtCatalog.Rows.Count > 0)
                {
                    SQLDesc = SQLDesc + dtCatalog.Rows[0][0].ToString() + "  ";
                }

                sql = " select (convert(nvarchar(10),Stat_RptGroups.cmpodr,10)+'.'+convert(nvarchar(10),Stat_RptTemplates.cmpodr,10)) as tiddsc from Stat_RptGroupsCatalog_R  \r\n" +
                    "                    inner join Stat_RptGroups on Stat_RptGroups.gid=Stat_RptGroupsCatalog_R.gid inner join Stat_RptTemplates on Stat_RptTemplates.gid = Stat_RptGroups.gid  \r\n" +
                    "                    inner join stat_rptcatalog on stat_rptcatalog.cid=Stat_RptGroupsCatalog_R.cid  where tid = '{0}' ";
                sql = string.Format(sql, Quote(Ctid));
                dtCatalog = DataSource.ExecuteQuery(sql);
                if (dtCatalog.Rows.Count > 0)
                {
                    SQLDesc = SQLDesc + "表" + dtCatalog.Rows[0][0].ToString() + "  ";
                    // Only the compared cell's table number is added to cellDesc; the edited
                    // cell's part holds just its row and column.
                    cellDesc = cellDesc + "表" + dtCatalog.Rows[0][0].ToString() + "  ";
                }

                SQLDesc = SQLDesc + "区域" + strId[0] + "行" + strId[1] + "列" + strId[2];

                string CcellRowId = "";
                string CcellColId = "";

                // Same display-number lookup as above, now for the compared cell's template Ctid
                // with row and column taken from hidevalue.
                try
                {
                    //找出单元格的行号，列号

                    ErrorDao dao = new ErrorDao();
                    DataTable MAREA = new DataTable();
                    DataTable DAREA = new DataTable();
                    DataTable COMBINE = new DataTable();
                    string dSql = "select * from Stat_RptAreaDfn where tid='" + Quote(Ctid) + "'";
                    try
                    {
                        MAREA = DataSource.ExecuteQuery(dSql);
                    }
                    catch
                    {
                    }
                    dSql = "select * from Stat_RptAreaDfnDisplay where tid='" + Quote(Ctid) + "'";
                    try
                    {
                        DAREA = DataSource.ExecuteQuery(dSql);
                    }
                    catch
                    {
                    }
                    dSql = "select * from stat_cellmerge where tid='" + Quote(Ctid) + "'";
                    try
                    {
                        COMBINE = DataSource.ExecuteQuery(dSql);
                    }
                    catch
                    {
                    }
                    int CELLCOL = int.Parse(strId[2]);
                    int RELRID = int.Parse(strId[0]);
                    int CELLROW = int.Parse(strId[1]);

                    CcellRowId = dao.getDisplayNum(RELRID, CELLCOL, CELLROW, MAREA, DAREA, COMBINE, "R").ToString();
                    CcellColId = dao.getDisplayNum(RELRID, CELLCOL, CELLROW, MAREA, DAREA, COMBINE, "C").ToString();
                }
                catch
                {

                }
                cellDesc = cellDesc + "行" + CcellRowId + "列" + CcellColId;

                if (CTID != "" && (CTID != "1" && CTID != "0"))
                {
                    //判断是否是人员，不是人，提示用户不允许插入
                    
                    Result = SQLDesc.Substring(SQLDesc.IndexOf("和"), SQLDesc.Length - SQLDesc.IndexOf("和")) + "的类型不是人员，不允许插入!";
                    form.Ctx.Put("result", Result);
                    return mapping.FindForward("success");
                }

                SQLDesc = SQLDesc + "之间的数据对比";

                // With no name given, the comparison is named by its display position, e.g.
                // "行3列2表3.2  行5列1".
                if (name == "")
                {
                    name = cellDesc;

                }
                //取比对单元格的取数SQL

                sql = " SELECT sql5 FROM Stat_RptCellSQL WHERE  tid='{0}' AND RelRid='{1}' AND RowId='{2}' AND ColId='{3}' ";
                sql = string.Format(sql, Quote(Ctid), Quote(strId[0]), Quote(strId[1]), Quote(strId[2]));
                DataTable dt = DataSource.ExecuteQuery(sql);
                string CDsql = "";
                if (dt.Rows.Count > 0)
                {
                    CDsql = CDsql + dt.Rows[0][0].ToString() + "  ";
                }
                // The whole SQL text, literals included, is lowercased, then both temp-table names
                // are renamed, e.g. "#Stat_TemplateTable" becomes
                // "#Stat_TemplateTable_RptCellCmpSQL".
                CDsql = CDsql.ToLower().Replace("#stat_templatetable", "#Stat_TemplateTable_RptCellCmpSQL").Replace("#stat_templatetemptable", "#Stat_TemplateTempTable_RptCellCmpSQL");
                if (id == "")
                {
                    // The new row's ID comes from newid() on the server; the edited cell and the
                    // compared cell are both stored with the current nodeid.
                    sql = " INSERT INTO dbo.Stat_RptCellCmpSQL(ID,Tid,RelRid,RowId,ColId,SQL,SQLDesc,CmpName,CmpTid,CmpRelRid,CmpRowId,CmpColId,nodeid) values (newid(),'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}')";
                    // CDsql and SQLDesc are escaped with Replace directly rather than Quote, with
                    // the same effect on their single quotes.
                    sql = string.Format(sql, Quote(tid), Quote(relrid), Quote(rowid), Quote(colid), CDsql.Replace("'", "''"), SQLDesc.Replace("'", "''"), Quote(name), Quote(Ctid), Quote(strId[0]), Quote(strId[1]), Quote(strId[2]), Quote(nodeid));
                }
                else
                {
                    sql = "SELECT * FROM dbo.Stat_RptCellCmpSQL WHERE ID='{0}' AND nodeid='{1}'";
                    sql = string.Format(sql, Quote(id), Quote(nodeid));
                    // As in delete, an update needs a record with this ID under the current
                    // nodeid; otherwise only the no-permission message is set.
                    DataTable dt1 = DataSource.ExecuteQuery(sql);
                    if (dt1.Rows.Count > 0)
                    {
                        // Placeholders are out of order: {2} is the ID in the WHERE clause and {3}
                        // is SQLDesc, matching the argument order in the Format call below.
                        sql = " update dbo.Stat_RptCellCmpSQL SET CmpName='{0}' ,SQL='{1}',SQLDesc='{3}',CmpTid='{4}' ,CmpRelRid='{5}' ,CmpRowId='{6}' ,CmpColId='{7}' WHERE ID='{2}'  ";
                        sql = string.Format(sql, Quote(name), CDsql.Replace("'", "''"), Quote(id), SQLDesc.Replace("'", "''"), Quote(Ctid), Quote(strId[0]), Quote(strId[1]), Quote(strId[2]));
                    }
                    else
                    {
                        // On this branch sql still holds the SELECT text, so the shared call at
                        // the end runs that lookup again and changes no rows.
                        Result = "您对此对比条件无修改权限！";
                    }
                }


            }
            else
            {

                string relrid = request["relrid"] == null ? "" : (string)request["relrid"];
                string rowid = request["rowid"] == null ? "" : (string)request["rowid"];
                string colid = request["colid"] == null ? "" : (string)request["colid"];
                // Free-form comparison: the user-supplied SQL is stored as is, after the marker
                // handling and renaming below.
                string Tsql = request["sql"] == null ? "" : (string)request["sql"];
                
                // Only a marker found after the first character is handled; the text before it is
                // kept as the SQL.
                if(Tsql.IndexOf("#比对单元格为：")>0)
                {
                    stx = Tsql.Substring(Tsql.IndexOf("#比对单元格为：") + 9, Tsql.Length - Tsql.IndexOf("#比对单元格为：") - 9);
                    Tsql = Tsql.Substring(0, Tsql.IndexOf("#比对单元格为："));
                }
                // Same lowercasing and temp-table renaming as for the copied cell SQL, so both
                // kinds of record refer to the same table names.
                Tsql = Tsql.ToLower().Replace("#stat_templatetable", "#Stat_TemplateTable_RptCellCmpSQL").Replace("#stat_templatetemptable","#Stat_TemplateTempTable_RptCellCmpSQL");
                stx = "";
                if (id == "")
                {
                    sql = " INSERT INTO dbo.Stat_RptCellCmpSQL(ID,Tid,RelRid,RowId,ColId,SQL,SQLDesc,CmpName,nodeid) values (newid(),'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')";
                    // stx is inserted without escaping, so SQLDesc is written as an empty string
                    // on this path.
                    sql = string.Format(sql, Quote(tid), Quote(relrid), Quote(rowid), Quote(colid), Tsql.Replace("'", "''"), stx, Quote(name), Quote(nodeid));
                }
                else
                {
                    sql = "SELECT * FROM dbo.Stat_RptCellCmpSQL WHERE ID='{0}' AND nodeid='{1}'";
                    sql = string.Format(sql, Quote(id), Quote(nodeid));
                    DataTable dt1 = DataSource.ExecuteQuery(sql);
                    if (dt1.Rows.Count > 0)
                    {
                        // An update on this path changes only the name and SQL; the cell position
                        // and SQLDesc stay as first saved.
                        sql = " update dbo.Stat_RptCellCmpSQL SET CmpName='{0}' ,SQL='{1}' WHERE ID='{2}' ";
                        sql = string.Format(sql, Quote(name), Tsql.Replace("'", "''"), Quote(id));
                    }
                    else
                    {
                        Result = "您对此对比条件无修改权限！";
                    }
                }
            }
            // Runs whichever statement the chosen path left in sql: an INSERT, an UPDATE, or the
            // permission SELECT when that check failed.
            DataSource.ExecuteNonQuery(sql);
            form.Ctx.Put("result", Result);
            return mapping.FindForward("success");
            
        }
        /// <summary>
        /// 找出指点单元格的类型（是否是人员）
        /// </summary>
        public string cellType(string tid, string relrid, string rowid, string colid)
        {
            string sqltyp = "";
            string sql = "";
            // Definition rows with sqltyp 4, 10 or 100 are dropped before any matching, so a cell
            // covered only by such rows falls through to broader rows or returns "".
            sql = "select * from stat_rptrcdfn where tid='{0}' and sqltyp<>4 \r\n" +
                  "                  and sqltyp<>10 and sqltyp<>100 ";
            sql = string.Format(sql, Quote(tid));
            DataTable dtR = DataSource.ExecuteQuery(sql);//获取固定格式行别表
            // A 0 in rowid or colid marks a definition that covers the whole row, column or area,
            // e.g. relrid=2, rowid=0, colid=3 applies to column 3 of area 2.
            string select = "relrid='{0}' and rowid ='{1}' and colid ='{2}'";
            select = string.Format(select, Quote(relrid), Quote(rowid), Quote(colid));
            sqltyp = SelectType(select, dtR);
            if (sqltyp != "") return sqltyp;

            sql = "SELECT * FROM dbo.Stat_RptTemplates WHERE tid='{0}'";
            sql = string.Format(sql, Quote(tid));
            DataTable dt = DataSource.ExecuteQuery(sql);
            string type = "";
            if (dt.Rows.Count > 0)
            {
                type = dt.Rows[0]["CrtDataTyp"] + "";
            }
            // When CrtDataTyp is "1" a column-wide definition wins over a row-wide one; for any
            // other value, including a missing template, the row-wide one is tried first.
            if (type == "1")
            {
                select = "relrid='{0}' and rowid ='0' and colid ='{1}'";
                select = string.Format(select, Quote(relrid), Quote(colid));
                sqltyp = SelectType(select, dtR);
                if (sqltyp != "") return sqltyp;
                select = "relrid='{0}' and rowid ='{1}' and colid ='0'";
                select = string.Format(select, Quote(relrid), Quote(rowid));
                sqltyp = SelectType(select, dtR);
                if (sqltyp != "") return sqltyp;
            }
            else
            {
                 select = "relrid='{0}' and rowid ='{1}' and colid ='0'";
                select = string.Format(select, Quote(relrid), Quote(rowid));
                sqltyp = SelectType(select, dtR);
                if (sqltyp != "") return sqltyp;
                select = "relrid='{0}' and rowid ='0' and colid ='{1}'";
                select = string.Format(select, Quote(relrid), Quote(colid));
                sqltyp = SelectType(select, dtR);
                if (sqltyp != "") return sqltyp;
            }
            select = "relrid='{0}' and rowid ='0' and colid ='0'";
            select = string.Format(select, Quote(relrid));
            sqltyp = SelectType(select, dtR);
            if (sqltyp != "") return sqltyp;
            select = "relrid='0' and rowid ='0' and colid ='0'";
            sqltyp = SelectType(select, dtR);
            if (sqltyp != "") return sqltyp;
                return sqltyp;
        }

        /// <summary>
        /// 判断单元格的数据类型
        /// </summary>
        private string SelectType(string select, DataTable dtS)
        {
            // Runs a DataTable.Select filter in memory on the rows already loaded, so no further
            // database call is made.
            DataRow[] drS = dtS.Select(select);
            string sqltyp= "";
            if (drS.Length != 0)
            {
                // Only the first matching row counts; if several definitions match the same
                // filter, the others are ignored.
                sqltyp = drS[0]["SqlTyp"] + "";
            }
            return sqltyp;
        }

        /// <summary>
        /// 转义字符串中的单引号
        /// </summary>
        private static string Quote(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal; null
            // becomes an empty string, e.g. O'Brien becomes O''Brien.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
