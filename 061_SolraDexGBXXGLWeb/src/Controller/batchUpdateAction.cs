/*
 * Saves a batch edit of one table for several people and then rebuilds the edit grid. Execute
 * parses the edited values from LastStr into a person-by-column matrix. For each changed column it
 * calls BatchUpdater with either the values or the names, joined by ':'. It then runs batchstep4
 * through the form context to reload the grid, records the change with obbevik, calls ThreadWork
 * for the edited people and writes a security log entry. Every request parameter read here must be
 * present, because ToString on a missing one throws.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
using SolraDex.GBXXGL.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.DBLog.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    internal class batchUpdateAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared by all requests; used only for the security log entry at the end.
        /// </summary>
        private static CommonLog logger = new CommonLog();
       
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strAllPersonId = request.Params["PersonsID"].ToString();//取得ID数组
            string strAllPersons = request.Params["personsAndRecord"].ToString();//获得有记录的人
            string strAllRecordId = request.Params["RecordsID"].ToString();//取得RECORDID
            string strColumn = request.Params["LastStr"].ToString();//取得用户编辑的数据
            string strTempId = request.Params["tempid"].ToString();
            string strChangedColumnsCounts = request.Params["ChangedColumnsCounts"].ToString();//页面可批量编辑的列数
            string strCodeIdName = request.Params["CodeIdDescription"].ToString();//列ID，描述key 对，以;相连
            string strConvene = request.Params["tableId"].ToString();//表选择
            string strP_Ids = request.Params["p_id"].ToString();//存储初始选择人ID
            string strType = request.Params["type"].ToString();//存储标志是字典维护批量编辑还是批量编辑

            int ChangedColumnsCounts = int.Parse(strChangedColumnsCounts);




            //取得用户输入
            int intP_IDS = (strAllPersonId.Split(new char[] { ',' })).Length;//选择人员数量
            //存储可编辑的列名和输入的值
            string[,] strClolumnName = new string[intP_IDS, ChangedColumnsCounts];
            string[,] strInputData = new string[intP_IDS, ChangedColumnsCounts];

            string strLastStr = "";//将记录拼接后的ID返回默认选中
            string strUpdateRecordId = "";//需更新的记录ID

            string strNodeId = UserRight.GetNodeId();
            s_FieldsDefineDao BatchEditor = new s_FieldsDefineDao(); //批量编辑
            int intTableCount = 1;

            //存储更新人员的ID
            string[] hashtable = new string[2];

            strLastStr = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(strAllPersonId, ",");


            //取得用户数据
            string[] strChangedData = strColumn.Split(new char[] { '.' });//大的切分
            // LastStr is split by '.' into one chunk per person, and each chunk by ';'. The first
            // two pieces are skipped, and each later 'name:value' piece fills column i-2. Example:
            // 'x;y;c1:v1;c2:v2' gives names c1, c2 and values v1, v2. A chunk count above the
            // person count, or more than ChangedColumnsCounts+2 pieces in a chunk, makes the array
            // writes throw.
            for (int row = 0; row < strChangedData.Length; row++)
            {
                string[] strSmallDate = strChangedData[row].Split(new char[] { ';' });//小的切分

                //填入数组
                for (int i = 2; i < strSmallDate.Length; i++)
                {
                    string strName = strSmallDate[i].Split(new char[] { ':' })[0];
                    string strValue = strSmallDate[i].Split(new char[] { ':' })[1];
                    
                    strClolumnName[row, (i - 2)] = strName;
                    strInputData[row, (i - 2)] = strValue;
                }



            }

            //开始更新：循环更新每列
            string[] ary = strCodeIdName.Split(new char[] { ';' });
            for (int j = 0; j < ChangedColumnsCounts; j++)
            {
                string column = ary[j].Split(new char[] { ',' })[1];
                string updatestep = ary[j].Split(new char[] { ',' })[2];
                string selectstep = ary[j].Split(new char[] { ',' })[3];
                
                //准备好修改的列和值
                string[] tempColumns = new string[intP_IDS];
                string[] tempDatas = new string[intP_IDS];
                // Copies column j of both matrices into per-person arrays.
                for (int i = 0; i < intP_IDS; i++)
                {
                    tempColumns[i] = strClolumnName[i, j];
                    tempDatas[i] = strInputData[i, j];
                }

                // When tempid is 'true', the record IDs go to BatchUpdater; otherwise
                // strUpdateRecordId stays empty.
                if (strTempId == "true")
                {
                    strUpdateRecordId = strAllRecordId;
                }

                try
                {
                    // A non-empty update step sends the typed values, and an empty one sends the
                    // names from the left of each 'name:value' pair. Either list is joined with
                    // ':' in person order.
                    if (updatestep != "")
                    {
                        BatchEditor.BatchUpdater(strAllPersonId, strConvene, column, String.Join(":", tempDatas), strUpdateRecordId, strNodeId);
                    }
                    else
                    {
                        BatchEditor.BatchUpdater(strAllPersonId, strConvene, column, String.Join(":", tempColumns), strUpdateRecordId, strNodeId);
                    }
                }
                catch (Exception e)
                { form.Ctx.Put("error", e.Message); }
            }



            //如果是通过个人基本信息更新的命名方式则需要返回所有记录
            if (strTempId == "true")
            {
                strUpdateRecordId = strAllRecordId;
            }


           

            //初始化的时更新人员
            if (strUpdateRecordId != "")
            {
                strUpdateRecordId = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(strUpdateRecordId, ",");
                hashtable.SetValue(strUpdateRecordId, 1);
            }
            else
            {
                hashtable.SetValue(strLastStr, 1);
            }
           


            // batchstep4 prefers request values. convene and personidAndRecord therefore come from
            // these context entries, while p_id and type, which this request also carries, are
            // read from the request.
            batchstep4 main = new batchstep4();
            form.Ctx.Put("convene", strConvene);
            form.Ctx.Put("p_id", strLastStr);
            form.Ctx.Put("type", strType);
            form.Ctx.Put("personidAndRecord", strAllPersons);

            // Its forward result is discarded; it runs only for the grid data it puts into
            // form.Ctx.
            main.Execute(request, response, form, mapping);




            // The person IDs for obbevik are read from BatchEditor.strProcName after the
            // BatchUpdater calls, with the trailing comma removed.
            string[] strPersonId = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(BatchEditor.strProcName,",").Split(new char[] { ',' });
            string strSql = "a01," + strConvene;
            //编辑人员,决定存入哪个表中

            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] type = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[intTableCount + 1];
            
            type[0] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update;
            type[1] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update;
            hashtable.SetValue(strP_Ids, 0);
           
        

            //host信息,type
            Data.ObbevikCommon.obbevik(hashtable, strSql, strPersonId, type, intTableCount + 1, "批量维护保存更改:" + strSql);


            //更新任免表个人简历信息，应用线程
            ThreadWork thtest = new ThreadWork(strLastStr);
            // Called with strLastStr, which is the person IDs without the trailing comma.
            thtest.runwork();

            //日志规范
            string str_txtSql = @"
                                            SELECT A01.A00,A01.A0101 AS '姓名',A01_function.A02_A0215_All AS '单位及职务',CONVERT(varchar(100),A0107,23) AS '出生日期' FROM A01
                                            INNER JOIN A01_function ON A01_function.A00 = A01.A00
                                            WHERE A01.A00 IN ({0})
                                            ";
            // Example: PersonsID a,b becomes 'a','b' for the IN list, after quotes are doubled.
            string str_txtA00 = "'" + strAllPersonId.Replace("'", "''").Replace(",", "','") + "'";

            str_txtSql = string.Format(str_txtSql, str_txtA00);
            DataSet dsLog = null;
            // A failed query leaves dsLog null, and it is still passed to the logger. Both steps
            // swallow exceptions, so logging never stops the forward.
            try
            {
                dsLog = DataSource.ExecuteDataset(str_txtSql);                
            }
            catch
            {
                //防止出现异常信息
             }
            

            try
            {
                logger.Security("/gbxxgl/piliangweihu/batchUpdateAction.do", dsLog);
            }
               
            catch
            { }

            // 'judgement' is set to '1' whether or not any column update failed.
            form.Ctx.Put("judgement", "1");

 

            return mapping.FindForward("success");                        
        }
    }
}
