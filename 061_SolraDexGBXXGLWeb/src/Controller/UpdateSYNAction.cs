/*
 * Runs the GBXXGL_UpdateSYNTimer stored procedure for a posted list of units when the request asks
 * for execution, and logs failures to a file. Without the excute parameter, the action forwards to
 * success and does nothing. When the procedure succeeds, it forwards to success. On any exception,
 * the message goes into the form context as error and is appended to the log file, and the action
 * forwards to error.
 */
using System;
using System.Text;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using System.Configuration;
using System.Net.Sockets;
using System.Web;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.GBXXGL.Web.Controller
{
    class UpdateSYNAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Set once, when the type is first used, from the physical path of the request current at
        /// that time plus the tick count. All later failures in the application therefore append to
        /// the same file, which has no extension.
        /// </summary>
        public static string LogFileName = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\" + System.DateTime.Now.Ticks;
        public UpdateSYNAction()
        {
        }

        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {

            string delb00 = string.Empty;
            string b00 = string.Empty;

            string strazuj = string.Empty;
            //是执行属性，如果是执行的才有下面的操作
            if ((request["excute"] ?? "") != "")
            {
                // The b00s value is passed unchanged as a parameter; when it is absent, the
                // procedure receives an empty string.
                if (request["b00s"] != null && (request["b00s"] ?? "") != "") 
                    strazuj = request["b00s"] ?? "";
              
                try
                {
                    string strConn = ConfigurationSettings.AppSettings["DBConStr"];
                    string proName = "GBXXGL_UpdateSYNTimer";
                    SqlParameter[] argspara = new SqlParameter[1] 
                {new SqlParameter("@b00s", strazuj)
                };
                    SqlConnection cnconn = new SqlConnection(strConn);
                    cnconn.Open();
                    SqlCommand cm = cnconn.CreateCommand();
                    cm.CommandType = CommandType.StoredProcedure;
                    for (int i = 0; i < argspara.Length; i++)
                    {
                        cm.Parameters.Add(argspara[i]);
                    }
                    cm.CommandText = proName;
                    // The procedure may run for up to 120 seconds before the command times out.
                    cm.CommandTimeout = 120;
                    cm.ExecuteNonQuery();
                    cm.Parameters.Clear();
                    cnconn.Close();
                    return mapping.FindForward("success");
                }
                catch (Exception ex)
                {


                    string s = ex.Message;
                    form.Ctx.Put("error", s);
                    // Each log line holds the time, machine name and error message separated by
                    // tabs, ends with CRLF, and is written as UTF-8.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(DateTime.Now);
                    sb.Append("\t");
                    sb.Append(System.Environment.MachineName);

                    sb.Append("\t");
                    sb.Append(s);
                    sb.Append("\r\n");
                    // FileShare.Write lets other requests open the same file for writing at the
                    // same time.
                    using (FileStream fs = new FileStream(LogFileName, FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }


                }
                return mapping.FindForward("error");
            }
            else
                return mapping.FindForward("success");

        }
    }
}
