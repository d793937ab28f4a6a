/*
 * Builds the folder-browsing page for department or personal file storage. It lists the files and
 * subfolders under the chosen folder, the unit or person that owns them, and the path down to that
 * folder. Entries live in DeptAndPersonFile, and DeptAndPersonFile_Relation links each entry to
 * its parent through ParentFRecID, the same links FileUpAndDown writes on upload. Execute sets the
 * field isnqgbzl from the request at its start, and GetFileList and GetFilePath then read it, so
 * those methods depend on Execute running first on the same instance.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System.Web.Configuration;
using SolraDex.GBXXGL.Web.gerenanddanweiziliao;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class FileShow : SolraDex.ezWeb.Controller.Action
    {
        //机构中默认文件夹的GroupID
        private const string CommonGroupGuid = "00000000-0000-0000-0000-000000000000";
        private string isnqgbzl = "";
        //是否允许新建文件夹
        private string allowMakeDIr = "";
        public FileShow()
        {
        }
        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            isnqgbzl = request["isnqgbzl"] ?? "";
            allowMakeDIr = request["allowMakeDIr"] ?? "";//权限控制是否可以新建文件夹    
            string forward = "success";
            #region 获取传递过来的数据
            string FRecordID = request["FRecordID"] ?? ""; //FRecordID节点的RecordID
            // B00 and orderDwid read the same parameter, but B00 can be null while orderDwid falls
            // back to an empty string.
            string B00 = request["orderDwid"];             //机构编码，如果是个人资料则取个人表A01的A00,单位资料则取B01的B00 
            string orderDwid = request["orderDwid"]??"";//目录树上选择的id 
            string FileViewOrder = request["FileViewOrder"] ?? "";//文件排序方式  ByTime -- 按时间排序，否则按名称排序
            string OpType = request["OpType"] ?? "";//用于判断是个人资料还是单位资料  OpType=1--个人资料
            #endregion
            string sql = "select groupId from BAP_USER where user_ID = '" + UserRight.GetUserId() + "' and nodeID = '" + UserRight.GetNodeId() + "'";
            // Appending an empty string turns a null result, when the user has no BAP_USER row,
            // into an empty GroupID.
            string GroupID = DataSource.ExecuteScalar(sql)+"";
            #region 如果B00等于TId，又是个人资料，则需要初始化树形目录结构(如果已经为该人员建好硬盘目录和个人资料目录则会直接返回建好的对象)
            if (OpType == "1" && allowMakeDIr == "1")
            {
                // The object is only constructed; any directory setup happens inside its
                // constructor.
                InitNianQingGanBuDIR init = new InitNianQingGanBuDIR(B00);
            }
            #endregion

            // With an empty FRecordID, the listing shows the top level under orderDwid itself.
            DataTable dataList = GetFileList(FRecordID, orderDwid, FileViewOrder,OpType, GroupID);
            //每次点击文件夹，都会对form重新赋值
            form.Ctx.Put("FRecordID", FRecordID);// 文件夹的数据库Unique id
            form.Ctx.Put("LeftTreeB00", orderDwid);// class L1 跟TID 数据库中B00相对应
            form.Ctx.Put("dataList", dataList); //数据列表dataList 当前文件夹下的文件列表 以表格形式展现
            string unitInfo = GetUnitName(orderDwid, OpType);//优化为直接传id和显示名称,没有转换
            // GetUnitName returns 'id,name', or an empty string when nothing matches; in that case
            // both UnitID and UnitName come out empty.
            string[] unitParts = unitInfo.Split(',');
            form.Ctx.Put("UnitID", unitParts[0]); //页面中建立文件夹
            form.Ctx.Put("UnitName", unitParts.Length > 1 ? unitParts[1] : ""); //页面中 uploadFile 操作

            DataTable pathDT = GetFilePath(FRecordID,orderDwid, OpType);
            form.Ctx.Put("pathDT", pathDT);
            
            // The DanWeiZiLiaoString setting must exist, since ToString is called on it directly.
            string uploadstring = WebConfigurationManager.AppSettings["DanWeiZiLiaoString"].ToString();
            form.Ctx.Put("UploadGeShi", uploadstring);
            if (isnqgbzl == "true") { forward = "nqgbzlsuccess"; }
            return mapping.FindForward(forward);
        }
        #region 返回数据集的方法
        /// <summary>
        /// 根据RecordID获得文件列表（文件夹或文件） 添加dateType控制
        /// </summary>
        /// <param name="B00"></param>
        /// <returns></returns>
        public DataTable GetFileList(string recordID,string B00, string FileViewOrder,string DataType,string GroupID)
        {
            DataTable datatable = new DataTable();
            string isteam = "";

            string FIDstr="";
            // The parent to list is the clicked folder when one is given. Otherwise it is the
            // owning unit or person id, which top-level entries use as their ParentFRecID.
            if (recordID == string.Empty)
            {
                FIDstr = B00;
            }
            else
            {
                FIDstr = recordID;
            }
            string strnqgb = "";
            if (isnqgbzl == "true")
            {
                strnqgb = " and dap.attachmentType in (select dmcod from attachmentType) ";
                // In nqgbzl mode at the top level, where recordID equals B00, the condition 1<>1
                // empties the file half so that only folders show.
                if (recordID != "" && B00 == recordID)
                    isteam = " and 1<>1";
            }
            //权限位GroupID=unit.getGroupID()排序放在sql语句中
            string sqlstr = "select *,CONVERT(INT,ISNULL(attachmentType,0)) " +
            " from DeptAndPersonFile dap left join DeptAndPersonFile_Relation ffr on dap.RecordID=ffr.FRecID" +
                " where  ParentFRecID='" + SqlValue(FIDstr) + "' and (GroupID='" + CommonGroupGuid  + "' OR GroupID='" + SqlValue(GroupID) + "'  )   AND dap.IsFolder=0 " + isteam ;
            // For personal data (DataType 1), files must also have attachmentTimeStatus 1 or null;
            // folders always get that filter.
            if (DataType == "1")
            {
                sqlstr = sqlstr + " AND DataType=" + DataType+" and isnull(attachmentTimeStatus,1)=1 ";
            }
            sqlstr = sqlstr + " union " +
               "select *,CONVERT(INT,ISNULL(attachmentType,0)) " +
                " from DeptAndPersonFile dap left join DeptAndPersonFile_Relation ffr on dap.RecordID=ffr.FRecID" +
                " where  ParentFRecID='" + SqlValue(FIDstr) + "' and (GroupID='" + CommonGroupGuid  + "' OR GroupID='" + SqlValue(GroupID) + "'  ) AND dap.IsFolder=1 and isnull(attachmentTimeStatus,1)=1 " + strnqgb;
            if (DataType == "1")
            {
                sqlstr = sqlstr + " AND DataType=" + DataType+" ";
            }
            // Sorting on IsFolder desc puts folders before files. Then rows sort by UpdateTime
            // ascending by default or when ByTime is asked, and otherwise by attachment type and
            // then FName.
            if (FileViewOrder == "" || FileViewOrder == "ByTime")
            {
                sqlstr += " order by IsFolder desc, UpdateTime,CONVERT(INT,ISNULL(attachmentType,0)) ";
            }
            else
            {
                sqlstr += " order by IsFolder desc,CONVERT(INT,ISNULL(attachmentType,0)) , FName";
            }
            
            datatable = DataSource.ExecuteQuery(sqlstr);
            //记录文件或文件夹是否是机构中默认的，实际以解决问题是对文件夹操作的区分，如重命名和删除，不能改变默认文件夹
            datatable.Columns.Add("FGroup");
            // Each row is marked so the page can forbid renaming or deleting shared default
            // entries.
            for (int i = 0; i < datatable.Rows.Count; i++)
            {
                datatable.Rows[i]["FGroup"] = datatable.Rows[i]["GroupID"].ToString().Equals(CommonGroupGuid) ? "0" : "1";
            }
            return datatable;
        }
        /// <summary>
        /// 显示路径信息
        /// </summary>
        /// <param name="recordID"></param>
        /// <param name="b00"></param>
        /// <param name="DataType"></param>
        /// <returns></returns>
        public DataTable GetFilePath(string recordID, string b00,string DataType)
        {
            DataTable dt = new DataTable();
            string sqlstr = "";
            string strnqgb = "";
            
            if (isnqgbzl == "true")
            {
                strnqgb=" and a.attachmentType in (select dmcod from attachmentType) ";
            }
            if (DataType == "1")
            {
                // All entries of this unit or person are loaded at once, so the walk up the tree
                // runs in memory instead of one query per level.
                sqlstr = "select a.*,b.* from DeptAndPersonFile a inner join DeptAndPersonFile_Relation b on a.RecordID = b.FRecID LEFT JOIN dbo.A01 a1 ON a1.A00=a.FID where FID='{0}' " + strnqgb;
            }
            else 
            {
                sqlstr = "select a.*,b.* from DeptAndPersonFile a inner join DeptAndPersonFile_Relation b on a.RecordID = b.FRecID where FID='{0}'"+strnqgb;
            } 
            string sql = string.Format(sqlstr,SqlValue(b00));
            dt = DataSource.ExecuteQuery(sql);
            DataTable dt1 = dt.Clone();
            dt1.Clear();
            // dt1 is filled from the current folder upward to the top.
            GetParentFolder(dt, recordID, ref dt1);
            DataTable dt_new = dt.Clone();
            dt_new.Clear();
            // dt1 is copied backwards so the path reads from the top down. For folder C inside B
            // inside A, dt1 holds C, B, A and the result holds A, B, C.
            for (int i = dt1.Rows.Count; i > 0; i--)
            {
                dt_new.Rows.Add(dt1.Rows[i - 1].ItemArray);
            }

            return dt_new;
        }
        /// <summary>
        /// 回溯父目录，显示当前目录的路径
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="RecordID"></param>
        /// <param name="resultDt"></param>
        public void GetParentFolder(DataTable dt, string RecordID, ref DataTable resultDt)
        {

            DataRow[] rows = dt.Select("FRecID='" + SqlValue(RecordID) + "'");
            // The walk ends when no entry has that FRecID. This happens at the top, where
            // ParentFRecID is the unit or person id, and when recordID is empty.
            if (rows.Length == 0) return;    //递归出口 如果ParentFRecID为"",即父目录为根目录，则返回（不加此判断递归时会出错）
            DataRow dr = rows[0];

            resultDt.Rows.Add(dr.ItemArray);
            GetParentFolder(dt, rows[0]["ParentFRecID"].ToString(), ref resultDt);
        }

        /// <summary>
        ///  返回部门名称，和编码
        /// </summary>
        /// <param name="b00"></param>
        /// <param name="DataType"></param>
        /// <returns> DmCod,DmAbr1 / A00， A0101 </returns>
        public string GetUnitName(string b00, string DataType)
        {
            string s = "";
            string sqlstr = "";
            if (DataType == "1")
            {
                // Personal data resolves the id through A01 (A00, A0101); other data resolves it
                // through zb02 (DmCod, DmAbr1).
                sqlstr = "SELECT A00,A0101 FROM A01 WHERE A00='" + SqlValue(b00) + "'";

            }
            else
            {
                sqlstr = "select DmCod,DmAbr1 from zb02 where DmCod='" + SqlValue(b00) + "'";
            }
            
            DataTable dt = DataSource.ExecuteQuery(sqlstr);
            if (dt.Rows.Count > 0)
            {
                s = dt.Rows[0][0].ToString() + "," + dt.Rows[0][1].ToString();
            }
            return s;
        }

        #endregion

        /// <summary>
        /// 转义字符串中的单引号，用于拼接查询条件
        /// </summary>
        private static string SqlValue(string value)
        {
            // Null becomes empty, and a value such as ab'c becomes ab''c so it can sit inside a
            // quoted SQL literal.
            return (value ?? "").Replace("'", "''");
        }
    }
}
