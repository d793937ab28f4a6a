/*
 * Starts the attach window with an install folder from the command line, joining the first two
 * arguments with a space so that a path split at one space is rebuilt.
 */
using System;
using System.Windows.Forms;

namespace AttachDb
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string strPath = "";
            try
            {
                // With no arguments, args[0] throws; the message goes to the console and the path
                // stays empty, so the form uses the registry.
                strPath = args[0];
                if (args.Length > 1)
                {
                    strPath = strPath+" "+args[1];
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_AttchDb(strPath));
        }
    }
}
