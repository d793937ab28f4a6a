/*
 * Serves the folder tree of a file area plus the title of the record it belongs to. Execute reads
 * parentid, RID and datatype from the context or request. GetFileTable fetches the folders visible
 * to the current user's group, and SortTreeTable puts them into depth-first order with a level per
 * row. GetB00Name fetches the id and name of the record parentid names in A01 or B01, and both
 * results go into the form context. GetTreeSql only builds a SQL text, and NewOrgTree is a plain
 * holder of node values.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>获取文件树的根节点</summary>
    public class UnitData : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string parentid = WebCommon.GetContextValue(form, request, "parentid");
            string RID = WebCommon.GetContextValue(form, request, "RID");
            string datatype = WebCommon.GetContextValue(form, request, "datatype");
            DataTable filetable = GetFileTable(parentid, RID);
            string B00TitleAndB00ID = GetB00Name(parentid, datatype);
            form.Ctx.Put("FileTable", filetable);
            // GetB00Name returns "id,name" or an empty string, so B00ID gets the id or empty and
            // B00Title the name or empty. A name that contains a comma is cut off at that comma.
            form.Ctx.Put("B00Title", B00TitleAndB00ID.Split(',').Length > 1 ? B00TitleAndB00ID.Split(',')[1] : "");
            form.Ctx.Put("B00ID", B00TitleAndB00ID.Split(',')[0]);
            return mapping.FindForward("success");
        }
        public string GetB00Name(string B00ID, string DataType)
        {
            string Sql = "";
            string b00name = "";
            // datatype "1" searches A01 by A00, and any other value searches B01 by B00. The first
            // two columns of the first row are joined with a comma, and no match returns an empty
            // string.
            if (DataType == "1")
            {
                Sql = "SELECT A00,A0101 FROM dbo.A01 WHERE A00='" + (B00ID ?? "").Replace("'", "''") + "'";
            }
            else
            {
                Sql = "SELECT B00,B0101 FROM dbo.B01 WHERE B00='" + (B00ID ?? "").Replace("'", "''") + "'";
            }
             
            DataTable table = DataSource.ExecuteQuery(Sql);
            if (table.Rows.Count > 0)
            {
                b00name = table.Rows[0][0].ToString() + "," + table.Rows[0][1].ToString();
            }
            return b00name;
        }
        public DataTable GetFileTable(string parentid, string rid)
        {
            BAP_PersonListData_Standard bap = new BAP_PersonListData_Standard();
            // The group id is looked up from the session's User_ID, so a session with that value
            // is required.
            string GroupId = bap.GetGroupIDByUserID(System.Web.HttpContext.Current.Session["User_ID"].ToString());
            // Only folders (IsFolder=1) of file area parentid, in the user's group or the fixed
            // shared group, and other than rid are fetched, oldest upload first. NumBer and CengJi
            // start as empty columns and are filled during sorting.
            string sql = "SELECT a.RecordID,a.FID,a.FName,a.IsFolder,b.ParentFRecID,'' as NumBer,'' as CengJi FROM DeptAndPersonFile a left join DeptAndPersonFile_Relation b on a.RecordID=b.FRecID " +
                               "WHERE a.FID='" + (parentid ?? "").Replace("'", "''") + "' AND (a.GroupID='" + GroupId + "' OR a.GroupID='00000000-0000-0000-0000-000000000000') AND a.IsFolder=1 and a.RecordID <>'" + (rid ?? "").Replace("'", "''") + "' ORDER BY UploadTime ASC";
            DataTable fileall = DataSource.ExecuteQuery(sql);
            // Clone copies only the columns, so the sorted table starts empty with the same
            // schema.
            DataTable newfiledt = fileall.Clone();
            int number = 0;
            int cengji = 0;
            // parentid acts as both the FID filter and the parent of the top level, so the tree
            // starts from rows whose ParentFRecID equals it.
            newfiledt = SortTreeTable(parentid, number, cengji, fileall, newfiledt);
            return newfiledt;
        }

        /// <summary>排序文件表</summary>
        /// <param name="parentid">父级节点</param>
        /// <param name="number">串</param>
        /// <param name="cengji">层级</param>
        /// <param name="olddt">旧数据源</param>
        /// <param name="newdt">新数据源</param>
        /// <returns></returns>
        public DataTable SortTreeTable(string parentid, int number, int cengji, DataTable olddt, DataTable newdt)
        {
            // Each call adds one level and scans every row. A row whose parent matches,
            // case-insensitively, is copied with its level and number, and its children follow at
            // once by recursion. number is a local copy raised per scanned row. For example, R1
            // under P and R2 under R1 give R1 with NumBer 1, CengJi 1 and then R2 with NumBer 3,
            // CengJi 2.
            cengji++;
            for (int i = 0; i < olddt.Rows.Count; i++)
            {
                number++;
                if (olddt.Rows[i]["ParentFRecID"].ToString().ToLower() == parentid.ToLower())
                {
                    newdt.ImportRow(olddt.Rows[i]);
                    newdt.Rows[newdt.Rows.Count - 1]["NumBer"] = number;
                    newdt.Rows[newdt.Rows.Count - 1]["CengJi"] = cengji;
                    SortTreeTable(newdt.Rows[newdt.Rows.Count - 1]["RecordID"].ToString(), number, cengji, olddt, newdt);
                }
            }
            return newdt;
        }

        /// <summary>获取树sql</summary>
        /// <param name="parenid">父级ID</param>
        /// <param name="thisid">本身ID</param>
        /// <returns></returns>
        public string GetTreeSql(string parenid, string thisid)
        {
            // Returns the SQL text without running it: the files of area parenid other than
            // thisid, each with its parent and a haschild value from dbo.IsExistChildOfHBGBUNIT.
            // Quotes in both ids are doubled.
            string Sql = "SELECT a.RecordID,a.FName ,b.ParentFRecID,dbo.IsExistChildOfHBGBUNIT(a.RecordID) as haschild FROM DeptAndPersonFile a left join DeptAndPersonFile_Relation b on a.RecordID=b.FRecID " +
                               "WHERE a.FID='" + (parenid ?? "").Replace("'", "''") + "' and a.RecordID<>'" + (thisid ?? "").Replace("'", "''") + "'"; //左连接关系表

            return Sql;
        }


        /// <summary>保存新建机构弹出框的编辑信息</summary>
        public class NewOrgTree
        {
            /*
             * hasChildren:是否有子节点 
             */
            /// <summary>鼠标悬浮提示框文本</summary>
            private string title;
            /// <summary>自动生成CODE</summary>
            private string inpFrq;

            /// <summary>
            /// Every value is a field behind a get/set property with no checks. String fields start
            /// empty, except title and inpFrq, which start null, and treejb02type, which starts as
            /// "0".
            /// </summary>
            private string nodeType = "";
            private string group = "";
            private string node = "";
            private string treejb02type = "0";
            private string guiKou = "";
            private string dmCod = "";
            private string dmLevCod = "";
            private string dmCpt = "";
            private bool hasChildren;
            private string dmparentlev = "";
            private string inpAbr = "";
            private bool isvirtual = false;
            private string nodeclass = "";
            public NewOrgTree()
            {
            }

            public string NodeType
            {
                get { return nodeType; }
                set { nodeType = value; }
            }
            public string Group
            {
                get { return group; }
                set { group = value; }
            }
            public string Node
            {
                get { return node; }
                set { node = value; }
            }
            public string TreeJb02Type
            {
                get { return treejb02type; }
                set { treejb02type = value; }
            }
            public string GuiKou
            {
                get { return guiKou; }
                set { guiKou = value; }
            }
            public string DmCod
            {
                get { return dmCod; }
                set { dmCod = value; }
            }
            public string DmLevCod
            {
                get { return dmLevCod; }
                set { dmLevCod = value; }
            }
            public string DmCpt
            {
                get { return dmCpt; }
                set { dmCpt = value; }
            }
            public bool HasChildren
            {
                get { return hasChildren; }
                set { hasChildren = value; }
            }
            public string DmParentLev
            {
                get { return dmparentlev; }
                set { dmparentlev = value; }
            }

            public string InpAbr
            {
                get { return inpAbr; }
                set { inpAbr = value; }
            }


            public string InpFrq
            {
                get { return inpFrq; }
                set { inpFrq = value; }
            }
            /// <summary>
            /// titlevalue is the property that exposes the field title.
            /// </summary>
            public string titlevalue
            {
                get { return title; }
                set { title = value; }
            }
            public bool Isvirtual
            {
                get { return isvirtual; }
                set { isvirtual = value; }
            }
            public string NodeClass
            {
                get { return nodeclass; }
                set { nodeclass = value; }
            }
        }
    }
}
