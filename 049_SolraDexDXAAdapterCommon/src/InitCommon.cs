/*
 * Copies application settings into ConfigInfo's static fields and then builds the message map from
 * the current directory. It returns true only if every step finishes without an exception, which
 * is logged.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using Utility;


namespace SolraDex.DXA.Adapter.Common
{
    public class InitCommon
    {
        private static string classFullName = "SolraDex.DXA.Adapter.Common.";
        public static bool InitConfigInfo()
        {
            bool blnSucc = false;
            try
            {
                // The current directory is the folder that MessageMapConfig scans for DLLs.
                string filepath = @"" + System.IO.Directory.GetCurrentDirectory() + "";
                // The string concatenation turns a missing setting into an empty string.
                ConfigInfo.UpdateWebServiceURL = @"" + ConfigurationManager.AppSettings["UpdateWebService"] + "";
                ConfigInfo.DXAWebServiceURL = @"" + ConfigurationManager.AppSettings["DXAWebService"] + "";

                ConfigInfo.AssembleVersion = @"" + ConfigurationManager.AppSettings["AssembleVersion"] + "";
                // A missing RecordCount converts to 0. A non-numeric value throws, so the method
                // returns false, the fields below keep their earlier values and the map is never
                // built.
                ConfigInfo.RecordCount = Convert.ToInt32(ConfigurationManager.AppSettings["RecordCount"]);
                ConfigInfo.ComputerIP = @"" + ConfigurationManager.AppSettings["ComputerIP"] + "";
                ConfigInfo.strConn = @"" + AppTools.GetConnectString("SolraDex.DXA.Adapter.exe.config") + "";
                ConfigInfo.IfCheckLocalWebService = @"" + ConfigurationManager.AppSettings["IfCheckLocalWebService"] + "";
                ConfigInfo.Bapportal = @"" + ConfigurationManager.AppSettings["bapportal"] + "";

                MessageMapConfig.init(filepath);
                blnSucc = true;
            }
            catch (Exception ea)
            {
                Agent.LOGManager.LogManager.logger.Error(classFullName+"InitConfigInfo"+ea.Message);
            }
            return blnSucc;
            

        }
    }
}
