/*
 * A Windows Forms upgrade tool: on load it finds an install folder from the configured service's
 * registry entry, and on the button click it copies bundled files into that folder and runs
 * bundled SQL scripts against MySQL. Init and InitConfig run from the Load event and fill the
 * read-only text box, and btnImport_Click treats a non-empty text box as proof that the folder was
 * found. The click handler then tests the connection, kills processes by name, copies folders
 * recursively with CopyDirectory, and runs each script in natural file-name order through
 * FileNameSort. Failures in the connection test, the copy or the scripts show one generic message
 * and turn the button back on.
 */
using DataExchange.App;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace DataExchange
{
    /// <summary>
    /// 主进程
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗体载入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmMain_Load(object sender, EventArgs e)
        {
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                //初始化窗口
                this.Text = AppConfig.Instance().SystemName;
                this.MaximizeBox = false;
                //初始化配置
                InitConfig();
            }
            catch (Exception)
            {
                // Any exception from InitConfig ends up here, including the null reference thrown
                // when the service's registry key is missing; the text box then stays empty and
                // enabled.
                MessageBox.Show("信息初始化过程中发生异常，具体信息请查看日志！", "系统提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 配置初始化
        /// </summary>
        private void InitConfig()
        {
            label2.Text = AppConfig.Instance().zhuyi;

            RegistryKey machineKey = Registry.LocalMachine;
            // Opening keys under HKLM as writable needs administrator rights; without them
            // OpenSubKey throws and Init shows its message.
            RegistryKey systemKey = machineKey.OpenSubKey("SYSTEM", true);
            RegistryKey controlSetKey = systemKey.OpenSubKey("CurrentControlSet", true);
            RegistryKey servicesKey = controlSetKey.OpenSubKey("services", true);
            // The service name comes straight from appSettings; if no service has that name,
            // subkey is null and the next line throws.
            RegistryKey subkey = servicesKey.OpenSubKey(ConfigurationManager.AppSettings[Constant.FUWUNAME_CONFIG], true);
            string path = subkey.GetValue("ImagePath").ToString();
            // Quotes around the executable path are removed so the path can be cut by index.
            path = path.Replace("\"", "");
            if (path.IndexOf("mysqld") > -1)
            {
                // For example, C:\App\MySQL\bin\mysqld.exe becomes C:\App (the index of MySQL is
                // 7, minus 1 gives 6 characters). The match is case-sensitive: if mysqld is found
                // but MySQL is not, the index is -2 and Substring throws.
                path = path.Substring(0, path.IndexOf("MySQL") - 1);
                // Once path is empty, each later check can only set it to empty again, so path
                // survives only if all four folders exist.
                if (!Directory.Exists(path + "\\BAPPortal"))
                {
                    path = "";
                }
                if (!Directory.Exists(path + "\\solradexWebSevice"))
                {
                    path = "";
                }
                if (!Directory.Exists(path + "\\Mozilla Firefox"))
                {
                    path = "";
                }
                if (!Directory.Exists(path + "\\MySQL"))
                {
                    path = "";
                }
            }
            else
            {
                path = "";
            }
            // An empty text means no install was found; the box is disabled so the user cannot
            // type a path in.
            txtbxV2DataSource.Text = path;
            txtbxV2DataSource.Enabled = false;
        }


        /// <summary>
        /// Sorts names the way Explorer does, comparing runs of digits as numbers, so 2.sql comes
        /// before 10.sql; null sorts before any value.
        /// </summary>
        public class FileNameSort : IComparer
        {
            [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
            private static extern int StrCmpLogicalW(string param1, string param2);

            public int Compare(Object name1, Object name2)
            {

                if (name1 == null && null == name2)
                {
                    return 0;
                }
                if (null == name1)
                {
                    return -1;
                }
                if (null == name2)
                {
                    return 1;
                }
                // Each FileInfo is compared by its ToString text; files from one folder share the
                // same prefix, so their names decide the order.
                try { return StrCmpLogicalW(name1.ToString(), name2.ToString()); }
                // Shlwapi.dll is Windows-only; elsewhere runs of digits compare as numbers, the rest case-insensitively.
                catch (DllNotFoundException) { return string.Compare(Numbered(name1.ToString()), Numbered(name2.ToString()), StringComparison.OrdinalIgnoreCase); }
            }

            /// <summary>
            /// Pads every run of digits to 20 characters, so file2 becomes file followed by 19
            /// zeros and 2, which sorts before file10 in an ordinal comparison; runs longer than 20
            /// digits are left unchanged.
            /// </summary>
            static string Numbered(string s) { return System.Text.RegularExpressions.Regex.Replace(s, @"\d+", m => m.Value.PadLeft(20, '0')); }
        }
        /// <summary>
        /// 升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImport_Click(object sender, EventArgs e)
        {
            //禁用按钮
            btnImport.Enabled = false;
            label2.Text = "程序升级中，请稍候！                                                                                          ";
            // Refresh repaints the label at once, because the UI thread is busy until this handler
            // returns.
            label2.Refresh();

            string path = System.AppDomain.CurrentDomain.BaseDirectory;
            path = path.TrimEnd('\\');
            // Assumes the tool runs from a folder under "bin" next to "renvitoFile"; the resource
            // root is everything before the last "bin" segment.
            path = path.Substring(0, path.LastIndexOf("bin") - 1);
            // With a base directory of D:\Tool\bin\Debug\, LastIndexOf gives 8, so the root is
            // D:\Tool and files come from D:\Tool\renvitoFile\file\BAPPortal.
            string urlPath = path + "\\renvitoFile\\file\\BAPPortal";
            string sqlPath = path + "\\renvitoFile\\sql";
            // If the install folder was not found the text box is empty, and the upgrade stops.
            if (string.IsNullOrEmpty(txtbxV2DataSource.Text))
            {
                MessageBox.Show("程序升级失败，请联系开发人员！");
                btnImport.Enabled = true;
                return;
            }
            string dist_Path = txtbxV2DataSource.Text.TrimEnd('\\') + "\\BAPPortal";

            DirectoryInfo TheFolder = new DirectoryInfo(sqlPath);
            FileInfo[] sqlFiles = TheFolder.GetFiles();
            // GetFiles throws if the sql folder is missing; that call sits outside any try in this
            // handler.
            Array.Sort(sqlFiles, new FileNameSort());
            string conString = ConfigurationManager.AppSettings[Constant.DBCONSTR_CONFIG] ?? "";
            MySqlConnection conn = new MySqlConnection(conString);
            try
            {
                // The open and close only test the connection string; the upgrade stops here,
                // before any files are copied.
                conn.Open();
                conn.Close();
            }
            catch (MySqlException)
            {
                MessageBox.Show("程序升级失败，请联系开发人员！");
                btnImport.Enabled = true;
                return;
            }
            // This call is outside the try below, so an exception from killing a process is not
            // caught in this handler.
            StopProcess("SolraDexWebService");
            try
            {
                CopyDirectory(urlPath, dist_Path);
                //遍历文件夹
                foreach (FileInfo fileName in sqlFiles)
                {
                    // Each file is sent whole as one command, over a connection that is opened and
                    // closed for that file alone. The loop stops at the first failing script, and
                    // files copied and scripts run before it stay in place.
                    string sqlStr = System.IO.File.ReadAllText(fileName.FullName);
                    MySqlCommand cmd = new MySqlCommand(sqlStr, conn);
                    conn.Open();
                    int result = cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
            catch (Exception)
            {
                // A failure in ExecuteNonQuery leaves the connection open, so it is closed here.
                conn.Close();
                MessageBox.Show("程序升级失败，请联系开发人员！");
                btnImport.Enabled = true;
                return;
            }

            // The success text from configuration appears only after every copy and every script
            // has finished.
            label2.Text = AppConfig.Instance().SuccessStr;
            label2.Refresh();
            //恢复按钮
            btnImport.Enabled = true;
        }
        /// <summary>
        /// 复制文件夹及文件
        /// </summary>
        /// <param name="sourceDirPath">源文件夹目录</param>
        /// <param name="saveDirPath">目的文件夹目录</param>
        public void CopyDirectory(String sourceDirPath, String saveDirPath)
        {
            try
            {
                // 先来复制文件，如果目标路径不存在则创建目标路径
                if (!Directory.Exists(saveDirPath))
                {
                    // CreateDirectory also creates any missing parent folders of the target.
                    Directory.CreateDirectory(saveDirPath);
                }
                string[] fileNames = Directory.GetFiles(sourceDirPath);//得到源目录文件列表，包含路径
                foreach (string fileNamePath in fileNames)
                {
                    string fileDistPath = saveDirPath + "\\" + Path.GetFileName(fileNamePath);
                    // 如果目标文件路径存在同名的文件
                    if (File.Exists(fileDistPath))
                    {
                        // 让目标文件变为可写可删除状态
                        File.SetAttributes(fileDistPath, FileAttributes.Normal);
                    }
                    // Setting Normal clears read-only so the delete succeeds; Delete does nothing
                    // when the file is absent, so this line also runs for new files.
                    File.Delete(fileDistPath);
                    //将文件夹下的所有文件复制到新的目录下
                    File.Copy(fileNamePath, fileDistPath, true);
                }
                // 再来复制文件夹
                String[] sourceDirs = Directory.GetDirectories(sourceDirPath);
                // Each subfolder maps to a folder of the same name under the target, so
                // source\a\b.txt is copied to target\a\b.txt.
                foreach (String sourceDir in sourceDirs)
                {
                    // Subfolders are copied recursively; any exception anywhere is passed on to the
                    // caller.
                    CopyDirectory(sourceDir, saveDirPath + "\\" + Path.GetFileName(sourceDir));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Kills every process whose name matches processName, given without the .exe extension,
        /// and passes any exception on to the caller.
        /// </summary>
        public static void StopProcess(string processName)
        {
            try
            {
                Process[] procs = Process.GetProcessesByName(processName);
                foreach (Process proc in procs)
                {
                    proc.Kill();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
