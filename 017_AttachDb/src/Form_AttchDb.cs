/*
 * Runs once, when the window is shown, to attach a SQL Server database from files under an install
 * folder, and reports each step in the label and the progress bar. The folder comes from the
 * constructor argument or, if that is empty, from a registry value; the database name comes from a
 * text file beside the executable. If the server already has a database of that name, its sessions
 * are killed, it is detached and its two files are copied to a backup folder before the new files
 * are attached. All work runs on the UI thread, so each step calls Refresh and then sleeps to keep
 * its text visible.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
namespace AttachDb
{
    public partial class Form_AttchDb : Form
    {
        /// <summary>
        /// Every call connects to the named SQLEXPRESS instance on this machine with Windows
        /// authentication, against master so the target database can be detached and attached from
        /// outside it.
        /// </summary>
        // The server is connection string "master" in app.config (here the SQL Server stand-in at
        // 127.0.0.1).
        static readonly string strConnection = System.Configuration.ConfigurationManager.ConnectionStrings["master"].ConnectionString;
        public Form_AttchDb(string path)
        {
            // The path may be empty; AttachDb then falls back to the registry.
            g_strPath =path ;
            InitializeComponent();
        }
        /// <summary>
        /// Install folder that holds the DB subfolder and the backup folder; set by the constructor
        /// or by regread.
        /// </summary>
        string g_strPath = "";
        /// <summary>
        /// Set to true only by regread, meaning the folder came from the registry; AttachDb then
        /// expects the database files to be in place already instead of copying them.
        /// </summary>
        bool local = false;
        /// <summary>
        /// Returns, through strFileName, the data file path the server records for databaseName, or
        /// an empty string if no database of that name exists; query failures are rethrown to the
        /// caller.
        /// </summary>
        private void getDbFileName( string databaseName, ref string strFileName)
        {
            string tsql = "SELECT fileNAME FROM SYSDATABASES WHERE NAME=@name";
            SqlConnection con = new SqlConnection(strConnection);
            try
            {
                if (con.State == ConnectionState.Closed)
                    con.Open();
                SqlDataAdapter da = new SqlDataAdapter(tsql, con);
                da.SelectCommand.Parameters.AddWithValue("@name", databaseName);
                DataSet ds = new DataSet();
                da.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    strFileName = ds.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    strFileName = "";
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                con.Close();
            }

        }
        /// <summary>
        /// 断开当前数据库
        /// </summary>
        private bool Closeline(string DbName)
        {
            // Lists the session ids connected to the named database so that each can be ended
            // before the detach.
            string Sql = "select spid from sysprocesses where dbid=(select dbid from sysdatabases where name=@name )";
            bool IsClosed = false;
            SqlConnection con = new SqlConnection(strConnection);
            label_Sysinfo.Text = "正在断开数据库链接";
            // Refresh repaints now, because the sleeps below block the message loop.
            this.Refresh();
            System.Threading.Thread.Sleep(2000);
            try
            {
                

                if (con.State == ConnectionState.Closed) con.Open();
                SqlDataAdapter da = new SqlDataAdapter(Sql, con);
                da.SelectCommand.Parameters.AddWithValue("@name", DbName);
                DataSet ds = new DataSet();
                da.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {

                        // Each id is an integer read from the server and goes into its own KILL
                        // statement.
                        Sql = "kill " + ds.Tables[0].Rows[i][0].ToString();
                        label_Sysinfo.Text = "正在断开数据库链接\n   检测到将要杀掉链接：" + Sql;
                        this.Refresh();

                        System.Threading.Thread.Sleep(1000);

                        SqlCommand cmd = new SqlCommand(Sql, con);
                        cmd.ExecuteNonQuery();
                
                    }
                }
                else
                {
                    // Having no sessions to end counts as success.
                    return true;
                }
                IsClosed = true;
            }
            catch (Exception e)
            {
                // On any failure the user sees the error and the method returns false.
                MessageBox.Show("断开数据库链接出错！" + e.Message.ToString(), "党内年度统计系统（全国版）");
                return IsClosed;
            }
            con.Close();
            return IsClosed;
        }

        /// <summary>
        /// 分离数据库
        /// </summary>
        private bool RemoveDataBase(string DbName)
        {
            // sp_detach_db removes the database from the server but leaves its files on disk, so
            // they can be copied afterwards.
            string Sql = "EXEC sp_detach_db @dbname = @name";
            bool IsClosed = false;
            //断开当前数据库对象的所有连接，否则在分离数据库的时候会出错。
            Closeline(DbName);


            SqlConnection con = new SqlConnection(strConnection);
            try
            {
                if (con.State == ConnectionState.Closed) con.Open();

                SqlCommand cmd = new SqlCommand(Sql, con);
                cmd.Parameters.AddWithValue("@name", DbName);
                cmd.ExecuteNonQuery();
                IsClosed = true;
            }
            catch (Exception e)
            {
                // A failure only shows in the label; the caller gets false.
                label_Sysinfo.Text = "分离数据库错误" + e.Message.ToString();
                
            }
            con.Close();
            return IsClosed;
        }

        /// <summary>
        /// 附加数据库
        /// </summary>
        private bool AttachDataBase(string DbName, string strMdf,string strLdf)
        {

            string Sql;
            bool IsClosed = false;



            SqlConnection con = new SqlConnection(strConnection);
            try
            {
                // sp_attach_db takes the data file first and the log file second.
                Sql = "EXEC sp_attach_db @dbname = @name, @filename1 = @mdf,@filename2 = @ldf";
                Console.WriteLine(Sql.ToString());

                if (con.State == ConnectionState.Closed) con.Open();

                SqlCommand cmd = new SqlCommand(Sql, con);
                cmd.Parameters.AddWithValue("@name", DbName);
                cmd.Parameters.AddWithValue("@mdf", strMdf);
                cmd.Parameters.AddWithValue("@ldf", strLdf);
                // Allows up to 120 seconds for the attach, instead of the default 30.
                cmd.CommandTimeout = 120;
                cmd.ExecuteNonQuery();

                IsClosed = true;
            }
            catch (Exception e)
            {
                label_Sysinfo.Text = "加载数据库错误！" + e.Message.ToString();
                // Shows the error in the label and asks the user to attach by hand; the method
                // then returns false.
                MessageBox.Show("数据库加载失败，请手动加载！", "党内年度统计系统（全国版）");
                
            }
            con.Close();
            return IsClosed;
        }

#region 注册表操作
        /// <summary>
        /// Reads the install folder from the BAPPortalPath value, first under SOFTWARE and then
        /// under SOFTWARE\Wow6432Node, where 32-bit programs' keys appear on 64-bit Windows;
        /// returns an empty string if both fail.
        /// </summary>
        public string regread()
        {
            string strPath = "";
            // Marks the folder as coming from the registry even if the lookup fails.
            local = true;
            try
            {
                Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey SOFTWARE = HKLM.OpenSubKey("SOFTWARE", true);
                
                    
                // A missing key makes OpenSubKey return null, so a later call throws and control
                // moves to the catch.
                Microsoft.Win32.RegistryKey BAP = SOFTWARE.OpenSubKey("selralix", true);
                    Microsoft.Win32.RegistryKey fathercorporation = BAP.OpenSubKey("党内年度统计系统（全国版）", true);
                    Microsoft.Win32.RegistryKey regBAPPortal = fathercorporation.OpenSubKey("Path", true);
                    strPath = regBAPPortal.GetValue("BAPPortalPath").ToString();
            }
            catch
            {
                
                    strPath = "";
            
                    try
                    {
                        Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
                        Microsoft.Win32.RegistryKey SOFTWARE = HKLM.OpenSubKey("SOFTWARE", true);
                        Microsoft.Win32.RegistryKey Wow6432Node = SOFTWARE.OpenSubKey("Wow6432Node", true);
                        Microsoft.Win32.RegistryKey BAP = Wow6432Node.OpenSubKey("selralix", true);
                        Microsoft.Win32.RegistryKey fathercorporation = BAP.OpenSubKey("党内年度统计系统（全国版）", true);
                        Microsoft.Win32.RegistryKey regBAPPortal = fathercorporation.OpenSubKey("Path", true);
                        strPath = regBAPPortal.GetValue("BAPPortalPath").ToString();
                    }
                    catch
                    {
                       
                            strPath = "";
                    }
            
            }
            return strPath;
        }
#endregion
        /// <summary>
        /// Database name read by ReadName; used for the server lookup and to build the file names
        /// dbName_data.mdf and dbName_log.ldf.
        /// </summary>
        string dbName = "";
        /// <summary>
        /// 数据库名
        /// </summary>
        private void ReadName()
        {
            try
            {
                StreamReader ReadName = File.OpenText(Path.Combine(Application.StartupPath, @"dbname\DbName.txt"));
                dbName = ReadName.ReadToEnd();
                // Removes carriage returns, tabs and line feeds anywhere in the text, so a
                // trailing newline does not become part of the name; spaces are kept.
                dbName = dbName.Replace("\r", "");
                dbName = dbName.Replace("\t", "");
                dbName = dbName.Replace("\n", "");
               
            }
            catch
            {
                // If the file is missing or unreadable, its path is shown and the form is asked to
                // close.
                MessageBox.Show(Path.Combine(Application.StartupPath, @"dbname\DbName.txt") + "不存在", "党内年度统计系统（全国版）");
                this.Close();
            }
        }

        /// <summary>
        /// 附加管理系统数据库
        /// </summary>
        private void AttachDb()
        {
            // An empty constructor path lets the registry decide the folder; if that is also
            // empty, the user is told and the form closes.
            if (g_strPath == "")
            {
                g_strPath = regread();
                if (g_strPath == "")
                {
                    MessageBox.Show("没有检测到您有使用权限,请卸载后重新安装", "党内年度统计系统（全国版）");
                    this.Close();
                    return;
                }
            }
            ReadName();
            pBar.Value = 0;
            label_Sysinfo.Text = "正在查询数据库中有没有同名数据库,请稍候...";
            pBar.Value = 10;
            string strFileName = "";
            // An empty result means no database of this name is attached, so detach and backup are
            // skipped.
            getDbFileName(dbName, ref strFileName);
            pBar.Value =20 ;

		 	this.Refresh();
            
            System.Threading.Thread.Sleep(1000);
            if (strFileName != "")
            {
                
                label_Sysinfo.Text = "系统正在分离数据库...";
                this.Refresh();
                // A failed detach only causes a pause; the backup still runs.
                if (!RemoveDataBase(dbName))
                {
                    this.Refresh();
                    System.Threading.Thread.Sleep(2000);
                }
                
                // Rebuilds the data file's folder by dropping the last path part:
                // C:\Data\X_data.mdf splits into C:, Data and X_data.mdf, which gives C:\Data.
                // Each part is trimmed.
                char[] sep = { '\\' };
                string[] strResult = strFileName.Split(sep);
                string strsubPath = "";
                for (int i = 0; i < strResult.Length - 1; i++)
                {
                    if (strsubPath != "")
                    {
                        strsubPath += "\\" + strResult[i].Trim();
                    }
                    else
                        strsubPath += strResult[i].Trim();
                }
                
                pBar.Value = 30;
                label_Sysinfo.Text = "系统正在备份您的数据库文件...";
                this.Refresh();
                try
                {
                    
                    // CreateDirectory also creates missing parent folders and does nothing if the
                    // folder already exists.
                    System.IO.Directory.CreateDirectory(Path.Combine(g_strPath,@"backUpDataBase\database"));

                    // The copies overwrite any earlier backup; the file names are built from
                    // dbName, not taken from strFileName.
                    FileSystem.CopyFile(Path.Combine(strsubPath, dbName + "_data.mdf"), Path.Combine(g_strPath, @"backUpDataBase\database\"+dbName + "_data.mdf"), true);
                    FileSystem.CopyFile(Path.Combine(strsubPath, dbName + "_log.ldf"), Path.Combine(g_strPath, @"backUpDataBase\database\" + dbName + "_log.ldf"), true);
                    pBar.Value = 50;
                    label_Sysinfo.Text = "系统将您的数据库文件备份到:\n" + Path.Combine(g_strPath, @"backUpDataBase\database");
                    this.Refresh();
                    System.Threading.Thread.Sleep(5000);
                }
                catch(Exception)
                {
                    label_Sysinfo.Text = "备份数据库文件出错";
                    this.Refresh();
                    System.Threading.Thread.Sleep(2000);
                    // If the backup fails, the detached files are attached again from their old
                    // folder and the form closes.
                    AttachDataBase(dbName, Path.Combine(strsubPath, dbName + "_data.mdf"), Path.Combine(strsubPath, dbName + "_log.ldf"));
                    this.Close();
                    return;
                }
                
            }
            try
            {
                
                pBar.Value = 70;
                label_Sysinfo.Text = "系统正在加载您的数据库文件,请稍候...";
                this.Refresh();
                // A folder from the command line means the files ship beside the executable, so
                // the whole startup folder is copied into the DB subfolder, overwriting existing
                // files; each of the two files then gets the Archive attribute alone, which clears
                // read-only.
                if (!local)
                {
                    FileSystem.CopyDirectory(Application.StartupPath, Path.Combine(g_strPath, "DB"), true);
                    File.SetAttributes(Path.Combine(g_strPath, "DB\\" + dbName + "_data.mdf"), FileAttributes.Archive);
                    File.SetAttributes(Path.Combine(g_strPath, "DB\\" + dbName + "_log.ldf"), FileAttributes.Archive);
                }
                else
                {
                    // With a registry folder the files must already be in DB; a missing one is
                    // only reported, and the attach below then fails.
                    if (!FileSystem.FileExists(Path.Combine(g_strPath, "DB\\" + dbName + "_data.mdf")))
                    {
                        MessageBox.Show(Path.Combine(g_strPath, "DB\\" + dbName + "_data.mdf") + "不存在", "党内年度统计系统（全国版）");
                    }
                    else if (!FileSystem.FileExists(Path.Combine(g_strPath, "DB\\" + dbName + "_log.ldf")))
                    {
                        MessageBox.Show(Path.Combine(g_strPath, "DB\\" + dbName + "_log.ldf") + "不存在", "党内年度统计系统（全国版）");
                        
                    }
                }
                
            }
            catch (Exception e)
            {
                // A copy failure is shown briefly and the attach is still tried.
                label_Sysinfo.Text = "文件拷贝失败，" + e.Message.ToString();
                this.Refresh();
                System.Threading.Thread.Sleep(2000);
            }

            
            pBar.Value = 90;
            label_Sysinfo.Text = "系统正在附加数据库,请稍候...";
            this.Refresh();

            // On failure AttachDataBase has already reported the error, so the form only waits and
            // then closes.
            if (!AttachDataBase(dbName, Path.Combine(g_strPath, "DB\\" + dbName + "_data.mdf"), Path.Combine(g_strPath, "DB\\" + dbName + "_log.ldf")))
            {
                this.Refresh();
                System.Threading.Thread.Sleep(2000);
                this.Close();
                return;
            }
            label_Sysinfo.Text = "系统加载数据库成功！";
            pBar.Value = 100;
            this.Refresh();
            System.Threading.Thread.Sleep(2000);

            // The form closes on success as well, which ends Application.Run.
            this.Close();
        }

        private void Form_AttchDb_Activated(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Work starts on Shown rather than Load, so the window is visible before the blocking
        /// steps; any exception that escapes AttachDb, such as a failed name lookup, is shown and
        /// closes the form.
        /// </summary>
        private void Form_AttchDb_Shown(object sender, EventArgs e)
        {
            
            //开始加载数据库
            try
            {
                this.AttachDb();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "党内年度统计系统（全国版）");
                this.Close();
            }
        }

        private void Form_AttchDb_Load(object sender, EventArgs e)
        {
           
        }
    }
}
