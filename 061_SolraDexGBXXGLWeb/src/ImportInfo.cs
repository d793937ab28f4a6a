/*
 * Runs one batch of a multi-batch import, where each request carries the batch number, the total
 * batch count and an id list. Execute opens a new log file for batch 1, or reopens the log named
 * by logFileName for later batches. It then calls ImportData, which runs stored procedure
 * proc_HR_GBAlterInfoImport and turns the returned rows into success, failure and summary texts.
 * The log is zipped after every batch. Results go into form.Ctx as strings, and the page sends
 * logFileName back so the following batches append to the same log. ImportObject carries the input
 * and ImportResult carries the output.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.GBXXGL.Data.DataMoveObbevik;

using System.Data.SqlClient;
using System.Data;

namespace SolraDex.GBXXGL.Web
{
    class ImportInfoAction : SolraDex.ezWeb.Controller.Action
    {
        #region override Execute
        /// <summary>
        /// Convert.ToInt16 turns a missing Index or pccount into 0 and throws on values outside the
        /// short range.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //计数器
            int Index = Convert.ToInt16(request["Index"]);
            //分成多少批
            int PCCount = Convert.ToInt16(request["pccount"]);
            //ids
            string ids = WebCommon.GetContextValue(form, request, "ids");

            string logFileName=WebCommon.GetContextValue(form, request, "logFileName");

            WriteMyLog myLog = null;

            // Only batch 1 creates and names a fresh log; every later batch depends on the page
            // returning the logFileName it received.
            if (Index == 1)
            {
                myLog = new WriteMyLog("怀柔区处级干部变更信息导入");
                myLog.SetFileName("怀柔区处级干部变更信息导入");
            }
            else
                myLog = new WriteMyLog(logFileName,"开始下一批信息导入");

            ImportObject obj = new ImportObject(ids, Index, PCCount);

            ImportResult ret = this.ImportData(obj, myLog);

            // The log file name is handed back so that the next batch request can continue writing
            // to the same file.
            form.Ctx.Put("Index", Index.ToString());
            form.Ctx.Put("AlertMessage", ret.AlertMessage.ToString());
            form.Ctx.Put("FLAGSuccess", ret.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", ret.FLAGEnd.ToString());
            form.Ctx.Put("logFileName", myLog.FFileName);
            form.Ctx.Put("LogZip", ret.LogZipPath);
            form.Ctx.Put("Erro", ret.Error.ToString());
            return mapping.FindForward("success");
        }
        #endregion

        /// <summary>
        /// 批量执行导入
        /// </summary>
        /// <param name="obj">导入对象(批次及ids)</param>
        /// <param name="log">日志</param>
        /// <returns>返回result结果对象</returns>
        private ImportResult ImportData(ImportObject obj, WriteMyLog log)
        {
            ImportResult info = null;
            string notimport = "";
            string import = "";
            string import_notimport = "";
            string error = "";
            bool flag = false;
            bool isend = false;

            // This text is only written to the log; the procedure receives the ids through the
            // SqlParameter array below.
            string paramvalues = "@isAll=0,@IDStr=" + obj.IDs;
            string zipurl;
            try
            {
                log.WriteLoge("开始执行存储过程:proc_HR_GBAlterInfoImport,参数值为：" + paramvalues);
                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = new SqlParameter("@isAll", SqlDbType.Bit);
                parms[1] = new SqlParameter("@IDStr", obj.IDs);

                // @isAll is 0, so the procedure is asked to work only on the ids in @IDStr.
                parms[0].Value = 0;
                DataTable dt = DataSource.ExecuteQuery("proc_HR_GBAlterInfoImport", parms, 0);
                string keyname = "";
                string isimport = "";
                string mess = "";
                string mess1="";
                string errormess = "";
                int successcount=0;
                int failcount = 0;
                // Every row adds keyname plus mess to import, joined by "、". As an example, rows A
                // (isimport True, mess1 "ok") and B (isimport 0, mess "x", mess1 "y") give
                // import_notimport "Aok", notimport "B", errormess "xy", one success and one
                // failure.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    keyname = dt.Rows[i]["keyname"] + "";
                    isimport = dt.Rows[i]["isimport"] + "";
                    mess = dt.Rows[i]["mess"] + "";
                    mess1 = dt.Rows[i]["mess1"] + "";
                    import = import == "" ? keyname + mess : import + "、" + keyname + mess;
                    // A bit column turns into the text "True" and an int column turns into "1", so
                    // both count as imported.
                    if (isimport == "1" || isimport == "True")
                    {
                        import_notimport = import_notimport == "" ? keyname + mess1 : import_notimport + "、" + keyname + mess1;
                        successcount++;
                    }
                    else
                    {
                        notimport = notimport == "" ? keyname : notimport + "、" + keyname;
                        failcount++;
                        errormess = errormess=="" ? mess + mess1 : errormess + "；<br/>" + mess + mess1;
                    }
                }
                // The batch counts as successful whenever the procedure returns, even if every row
                // failed; the row failures appear only in the error text.
                flag = true;
                error = "第" + obj.Index + "批次信息导入成功数量为：" + successcount + "条，导入失败数量为：" + failcount + "条";
                error = errormess == "" ? error : error + ",其中：<br/>" + errormess;
                
            }
            catch (Exception ex)
            {
                // On an exception flag stays false and import keeps only the rows handled before
                // the failure.
                error = "第" + obj.Index + "批次信息导入失败！";
            }
            log.WriteLoge("第" + obj.Index + "批次执行结果:" + import);
            // The final batch is the one whose Index equals PCCount; the log is still zipped on
            // every batch.
            if (obj.Index == obj.PCCount)
                isend = true;

           zipurl= ZipMyLog(log);
            return info = new ImportResult(import_notimport, notimport, error, flag, isend,zipurl);
        }
       
        /// <summary>
        /// 压缩日志文件
        /// </summary>
        /// <param name="log"></param>
        /// <returns>返回url</returns>
        public string ZipMyLog(WriteMyLog log)
        {
            // array[0] is the log file and array[1] the zip target in the same folder. Every dot
            // is removed from the name, so "a.log" becomes "alog.zip", and only this name is
            // returned without PPath.
            string[] array=new string[2];
            array[0]=log.PPath+log.FFileName;
            array[1]=log.PPath+log.FFileName.Replace(".","")+".zip";
            CompressData com=new CompressData();
            com.ZipFile(array);
            return log.FFileName.Replace(".","")+".zip";
            
        }



    }
    #region 导入对象类
    /// <summary>
    /// Input for one batch: the id list, this batch's number and the total number of batches.
    /// </summary>
    public class ImportObject
    {
        private string _ids;
        private int index;
        private int all;
        public string IDs
        {
            get { return _ids; }
            set { _ids = value; }
        }
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public int PCCount
        {
            get { return all; }
            set { all = value; }
        }
        public ImportObject(string ids,int icount,int pccount)
        {
            IDs = ids;
            Index = icount;
            PCCount = pccount;
        }

    }
    #endregion
    #region 导入结果集
    /// <summary>
    /// 导入结果集
    /// </summary>
    public class ImportResult
    {
        private string alertMessage;
        private string notimport;
        private string error;
        private bool FlagSuccess = false;
        private bool FlagEnd = false;
        private string logZipPath="";
        public string AlertMessage
        {
            get { return alertMessage; }
            set { alertMessage = value; }
        }
        public string NotImport
        {
            get { return notimport; }
            set { notimport = value; }
        }
        public string Error
        {
            get { return error; }
            set { error = value; }
        }
        public bool FLAGSuccess
        {
            get { return FlagSuccess; }
            set { FlagSuccess = value; }
        }
        public bool FLAGEnd
        {
            get { return FlagEnd; }
            set { FlagEnd = value; }
        }
        public string LogZipPath
        {
            get
            {
                return logZipPath;
            }
            set
            {
                logZipPath = value;
            }
        }
        /// <summary>
        /// AlertMessage receives the success messages and NotImport the failed key names, joined by
        /// "、".
        /// </summary>
        public ImportResult(string import, string notimport, string err, bool issuccess, bool isend,string logpath)
        {
            AlertMessage = import;
            NotImport = notimport;
            Error = err;
            FLAGSuccess = issuccess;
            FLAGEnd = isend;
            LogZipPath = logpath;
        }

    }
    #endregion
}
