/*
 * Imports one person per request from an uploaded appointment-and-removal form. Execute reads that
 * person's fields and the batch position from the request and builds an ImportPerson. It hands the
 * ImportPerson and a log to ImportPerson, which runs the stored procedure [dbo].[GBRM_RMDataInput]
 * and sorts the outcome into a success list, an already-exists list or an error. After every
 * person the current log file is zipped, and the results go back into the form context. The page
 * can then submit the next person with the accumulated name lists and the same log name; only
 * Index 1 starts a new log.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;

using NVelocity.Context;
using System.Web;
namespace SolraDex.GBXXGL.Web
{
    class ImportRMPersonAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Index and rycount go through Convert.ToInt16, so a missing value becomes 0, while
        /// non-numeric text or a value outside the Int16 range throws before anything is imported.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            int index = System.Convert.ToInt16(request["Index"]);
            int countRy = System.Convert.ToInt16(request["rycount"]);
            int flag = 0;
            // Any non-empty flag text, whatever it says, turns flag into 1; the value is passed on
            // to the procedure as @flag.
            if ((request["flag"] ?? "") != "")
                flag = 1;
            string pname = request["A0101"] ?? "";
            string fileinfo = request["fileInfo"] ?? "";
            string rzzt = request["ryrzzt"] ?? "";
            string gbsf = request["rygbsf"] ?? "";
            string gbcs = request["rygbcs"] ?? "";
            // AlertMessage and NotImport carry the names collected by earlier calls of the same
            // batch, joined with 、; ImportPerson extends them and hands them back.
            string AlertMessage = request["AlertMessage"];
            string NotImport = request["NotImport"] ?? "";
            string logFileName = request["logFileName"];

            // fileInfo arrives URL-encoded with its double quotes written as ^, so it is decoded
            // first and the quotes are restored afterwards; the result is sent as @strInfo.
            fileinfo = HttpUtility.UrlDecode(fileinfo);
            fileinfo = fileinfo.Replace("^", "\"");

            WriteLogGBXXGL log=null;
            // Only the first person of a batch opens a fresh log. Later calls reopen the file
            // named by logFileName, which the page echoes back from the context value set below,
            // so one import writes a single log.
            if (index == 1)
            {
                log=new WriteLogGBXXGL("干部任免表导入");
                log.SetFileName("干部任免表导入");
            }
            else
                log = new WriteLogGBXXGL(logFileName,"开始下一人导入");

            // Request fields map as follows: ryrzzt becomes BJXA0109, rygbsf becomes BJXA0110 and
            // rygbcs becomes GLCS, in the constructor's argument order.
            ImportPerson person = new ImportPerson(pname, fileinfo, rzzt, gbsf, gbcs, flag, index, countRy);
            ImportPersonResult result=ImportPerson(person,AlertMessage,NotImport,log);

            form.Ctx.Put("Index", index.ToString());
            form.Ctx.Put("flag", flag.ToString());
            form.Ctx.Put("NotImport", result.NotImport.ToString());
            // The success names are HTML-encoded before they reach the template; the NotImport
            // list is put unchanged.
            form.Ctx.Put("AlertMessage", HttpUtility.HtmlEncode(result.AlertMessage.ToString()));
            form.Ctx.Put("FLAGSuccess", result.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", result.FLAGEnd.ToString());
            // Returning the log name lets the next request send it back as logFileName.
            form.Ctx.Put("logFileName", log.FFileName);
            form.Ctx.Put("LogZip", result.LogZipPath);
            form.Ctx.Put("Erro", result.Error.ToString());

            string forword = "success";

            return mapping.FindForward(forword);
        }

        /// <summary>
        /// Runs the procedure and maps its return code. -100 and any unlisted code count as
        /// failures, 200 appends the name to NotImport, and 0 appends it to AlertMessage. An
        /// exception from the call also counts as a failure, and its message is what gets logged.
        /// </summary>
        private ImportPersonResult ImportPerson(ImportPerson person,string AlertMessage,string NotImport, WriteLogGBXXGL log)
        {
            ImportPersonResult result = null;
            string error="";
            bool FLAG = true;
            bool FLAGEnd=false;
            string input = "";
            // input is only a readable copy of the parameter values for the log line; the call
            // itself uses mypara.
            input += "@NodeID=" + SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            input += ",@ganburenzhi=" + person.BJXA0109;
            input += ",@guanlichushi=" + person.GLCS;
            input += ",@ganbushenfen=" + person.BJXA0110;
            input += ",@flag=" + person.Flag;
            input += ",@strInfo=" + person.Info;
            try
            {
                SqlParameter[] mypara = new SqlParameter[] { 
                    new SqlParameter("@NodeID", SolraDex.GBXXGL.Web.UserRight.GetNodeId()), 
                    new SqlParameter("@ganburenzhi", person.BJXA0109),
                    new SqlParameter("@guanlichushi", person.GLCS), 
                    new SqlParameter("@ganbushenfen", person.BJXA0110), 
                    new SqlParameter("@flag", person.Flag), 
                    new SqlParameter("@strInfo", person.Info),
                    new SqlParameter("@RETURN_VALUE", SqlDbType.Int)
                   };
                // The seventh parameter receives the procedure's return code, which selects the
                // outcome after the call.
                mypara[6].Direction = ParameterDirection.ReturnValue;
                log.WriteLoge("对人员" + person.Name + "开始执行存储过程:[dbo].[GBRM_RMDataInput],参数值为："+input);
                string sql = "execute [dbo].[GBRM_RMDataInput] '{0}','{1}','{2}','{3}','{4}','{5}'";
                sql = string.Format(sql, mypara[0].SqlValue,mypara[1].SqlValue,mypara[2].SqlValue,mypara[3].SqlValue,mypara[4].SqlValue,mypara[5].SqlValue);
                DataSource.ExecuteNonQuery("[dbo].[GBRM_RMDataInput]", mypara);
                // The code is read through its string form; a parse failure is caught below and
                // treated as a failed insert.
                int retval =int.Parse( mypara[6].Value.ToString());
                //执行结果
                switch (retval)
                {                    
                    case -100:
                        error = person.Name + "插入失败";
                        FLAG = false;
                        break;
                    case 200:
                        error = person.Name + "在数据库中已经存在";
                        // Example: NotImport "A" and person "B" give "A、B"; an empty list gives
                        // just "B".
                        NotImport = NotImport==""?person.Name:NotImport+"、"+person.Name;
                        break;
                    case 0:
                        error = "人员插入成功";
                        AlertMessage = AlertMessage == "" ? person.Name : AlertMessage +"、"+ person.Name;
                        break;
                    default:
                        error = "未知错误";
                        FLAG = false;
                        break;
                }
            }
            catch (Exception myex)
            {
                error = myex.Message;
                FLAG = false;
            }
            
            log.WriteLoge("执行结果:"+error);
            // Once the detailed text has been logged, error shrinks to empty for success or
            // duplicate, or to the name plus the insert-failed text, so the page only learns
            // whether this person failed.
            error = FLAG ? "" : person.Name + "插入失败";
                
            // FLAGEnd marks the last person: with rycount 3 it is set by the call whose Index is
            // 3.
            if (person.Index == person.AllCount)
                FLAGEnd = true;
            // The log is zipped after every person, so the archive covers all work up to the
            // current one.
            string path= ZipLog(log);
            result = new ImportPersonResult(AlertMessage,NotImport,error,FLAG,FLAGEnd,path);
            return result;
        }
        /// <summary>
        /// The archive sits next to the log, and its name is the log name with every dot removed
        /// plus .zip, so import.log becomes importlog.zip. Only that name, without the PPath
        /// directory, is returned for the page.
        /// </summary>
        public string ZipLog(WriteLogGBXXGL log)
        {
            string[] paths = new string[2];
            paths[0] = log.PPath + log.FFileName;
            paths[1] = log.PPath + log.FFileName.Replace(".", "") + ".zip";
            SolraDex.GBXXGL.Data.DataMoveObbevik.CompressData cd = new SolraDex.GBXXGL.Data.DataMoveObbevik.CompressData();
            cd.ZipFile(paths);
            return log.FFileName.Replace(".", "") + ".zip";
        }
    }

    /// <summary>
    /// Holds one person's import values; the constructor copies each argument into the matching
    /// property, and ImportPerson reads them as procedure parameters.
    /// </summary>
    public class ImportPerson
    {
        private string name;public string Name{get{return name;}set{name=value;}}
        private string info; public string Info { get { return info; } set { info = value; } }
        private string bjxa0109; public string BJXA0109 { get { return bjxa0109; } set { bjxa0109 = value; } }
        private string bjxa0110; public string BJXA0110 { get { return bjxa0110; } set { bjxa0110 = value; } }
        private string glcs; public string GLCS { get { return glcs; } set { glcs = value; } }
        private int index; public int Index { get { return index; } set { index = value; } }
        private int flag; public int Flag { get { return flag; } set { flag = value; } }
        private int all; public int AllCount { get { return all; } set { all = value; } }

        public ImportPerson(
            string pname,
            string fileinfo,
            string rzzt,
            string gbsf,
            string gbcs,
            int flag,
            int nowindex,int allcount)
        {
            Name = pname;
            Info = fileinfo;
            BJXA0109 = rzzt;
            BJXA0110 = gbsf;
            GLCS = gbcs;
            Flag = flag;
            Index = nowindex;
            AllCount = allcount;
        }
        
    }
}
