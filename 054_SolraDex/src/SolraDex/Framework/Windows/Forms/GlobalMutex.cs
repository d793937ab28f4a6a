/*
 * Enforces a single running instance by creating a named system mutex at startup. A later process
 * that finds the name already taken shows a warning and exits with code 1.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace SolraDex.Framework.Windows.Forms
{
    /// <summary>
    /// 全局互斥类
    /// </summary>
    /// <example>
    ///  static void Main()
    ///  {
    ///      GlobalMutex.SetMutext("MutextName");
    ///      Application.Run(new Form1());
    ///  }
    /// </example>
    public class GlobalMutex
    {
        #region 属性
        /// <summary>
        /// Kept in a static field so the mutex stays referenced for the life of the process and its
        /// name stays taken.
        /// </summary>
        private static Mutex _mutex = null;
        #endregion

        #region 方法
        /// <summary>
        ///  判断程序仅能启动一个实例
        /// </summary>
        /// <param name="mutextName"></param>
        public static void SetMutext(string mutextName)
        {
            bool createdNew = false;

            try
            {
                // The mutex is not initially owned; createdNew alone tells whether this call made
                // it. The caller's name is prefixed, so any other check must use the same prefix.
                _mutex = new Mutex(false, "Cmj_Global_" + mutextName, out createdNew);
            }
            catch (Exception ex)
            {
                // Any failure to open the mutex also ends the process, with the same exit code as
                // a duplicate instance.
                System.Console.WriteLine("Cmj Error:" + ex.Message);
                Thread.Sleep(1000);
                Environment.Exit(1);
            }

            if (createdNew)
            {
                System.Console.WriteLine("程序已启动！");
            }
            else
            {
                MessageBox.Show("程序正在运行中,无法启动另一个实例！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Thread.Sleep(1000);
                Environment.Exit(1);
            }
        }
        #endregion
    }
}
