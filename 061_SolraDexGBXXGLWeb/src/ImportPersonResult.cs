/*
 * Carries the outcome of a person import back to its caller as six plain values: two message
 * strings, an error string, a success flag, a finished flag and a log archive path. Nothing here
 * is computed or checked; the constructor stores what it receives and every property can be
 * overwritten afterwards.
 */
namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 导入人员信息返回的业务Model实体
    /// </summary>
    public class ImportPersonResult
    {
        /// <summary>
        /// 成功数
        /// </summary>
        private string alertMessage;

        /// <summary>
        /// 失败性数
        /// </summary>
        private string notimport;

        /// <summary>
        /// 信息所在日志压缩文件路径
        /// </summary>
        private string logZipPath = "";
        public string AlertMessage
        {
            get
            {
                return alertMessage;
            }
            set
            {
                alertMessage = value;
            }
        }
        public string NotImport
        {
            get
            {
                return notimport;
            }
            set
            {
                notimport = value;
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        private string error;
        public string Error
        {
            get
            {
                return error;
            }
            set
            {
                error = value;
            }
        }

        /// <summary>
        /// 是否成功
        /// </summary> 
        private bool FlagSuccess = false;
        public bool FLAGSuccess
        {
            get
            {
                return FlagSuccess;
            }
            set
            {
                FlagSuccess = value;
            }
        }

        /// <summary>
        /// 是否结束
        /// </summary>
        private bool FlagEnd = false;
        public bool FLAGEnd
        {
            get
            {
                return FlagEnd;
            }
            set
            {
                FlagEnd = value;
            }
        }

        /// <summary>
        /// The "" initializer is always replaced by the constructor, so this holds exactly the
        /// logpath argument, null included.
        /// </summary>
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
        /// 构造函数
        /// </summary>
        public ImportPersonResult(string importperson, string notimportperson, string err, bool issuccess, bool isend, string logpath)
        {
            // Arguments map by position, not by name: importperson goes to AlertMessage,
            // notimportperson to NotImport, err to Error, issuccess to FLAGSuccess, isend to
            // FLAGEnd and logpath to LogZipPath, each through its setter into the backing field.
            AlertMessage = importperson;
            NotImport = notimportperson;
            Error = err;
            FLAGSuccess = issuccess;
            FLAGEnd = isend;
            LogZipPath = logpath;
        }
    }
}
