/*
 * Checks that a SQL Server database named in a text file is registered on the server and that its
 * data file exists, then reports how many server processes are using it. Main reads the name with
 * ReadName, asks the server for the database's file path with getDbFileName, checks that path on
 * disk, and only then counts connections with Closeline. Errors are shown in message boxes rather
 * than thrown, and getDbFileName reports failure through its ref flag so Main can stop after the
 * first error.
 */
using System;
using System.Data;//在程序中最上面加入
using System.Data.SqlClient;//在程序中最上面加入
using System.IO;
using System.Windows.Forms;

namespace checkdatabase
{
    public class Program
    {
        public string dbname = "";
        // The server is connection string "master" in app.config (here the SQL Server stand-in at
        // 127.0.0.1).
        static readonly string strConnection = System.Configuration.ConfigurationManager.ConnectionStrings["master"].ConnectionString;

        /// <summary>
        /// Counts the process ids in sysprocesses whose dbid matches the named database's dbid in
        /// sysdatabases. The count is written to nanmber, which is reset to zero first so a
        /// caller's initial value never leaks through. For example, three matching rows give
        /// nanmber 3. It returns true whether or not rows are found, and false only after an
        /// exception.
        /// </summary>
        private bool Closeline(string DbName, ref int nanmber)
        {
            string strSql = "select spid from sysprocesses where dbid=(select dbid from sysdatabases where name=@name )";
            bool ret = false;
            nanmber = 0;
             
             
            SqlConnection Connection = new SqlConnection(strConnection);
            // Every call, and so the success message in Main, is held up by this pause before any
            // query runs.
            System.Threading.Thread.Sleep(2000);//我们加上2秒的等待时间。

            try
            {

                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();


                SqlDataAdapter myDataAdapter =
                    new SqlDataAdapter(strSql, Connection);
                myDataAdapter.SelectCommand.Parameters.AddWithValue("@name", DbName ?? "");

                DataSet myDataSet = new DataSet();
                myDataAdapter.Fill(myDataSet);

                if (myDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < myDataSet.Tables[0].Rows.Count; i++)
                    {
                        nanmber = nanmber + 1;//连接总数
                    }
                }
                else
                {
                    // No attached processes: nanmber stays 0 and the method still reports success.
                    return true;
                }



                ret = true;
            }
            catch (Exception err1)
            {
                MessageBox.Show(err1.Message.ToString(), "党内信息管理系统数据库附加");
                return ret;
            }

            Connection.Close();

            return ret;
        }
        /// <summary>
        /// Looks up the file path that sysdatabases records for the database. A failure to open the
        /// connection and a failure of the query both show a message and set err to true. Because
        /// err is never set back to false, the caller must pass it in as false. If the database is
        /// unknown, strFileName becomes "". If the connection fails, strFileName is left as it was
        /// passed in.
        /// </summary>
        private void getDbFileName(string databaseName, ref string strFileName, ref bool err)
        {
            string strSql = "SELECT fileNAME FROM SYSDATABASES WHERE NAME=@name";


            SqlConnection Connection = new SqlConnection(strConnection);
            try
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

            }
            catch (Exception err11)
            {
                MessageBox.Show(".\\SQLEXPRESS 服务没有启用,链接出错！\n     详细信息：\n" + err11.Message.ToString(), "党内信息管理系统数据库检测程序");
                err = true;

                return;
            }
            try
            {
                SqlDataAdapter myDataAdapter =
                    new SqlDataAdapter(strSql, Connection);
                myDataAdapter.SelectCommand.Parameters.AddWithValue("@name", databaseName ?? "");

                DataSet myDataSet = new DataSet();
                myDataAdapter.Fill(myDataSet);

                if (myDataSet.Tables[0].Rows.Count > 0)
                {
                    // Database names are unique on a server, so the first cell of the first row is
                    // the only path.
                    strFileName = myDataSet.Tables[0].Rows[0][0].ToString();

                }
                else
                {
                    strFileName = "";

                }
            }
            catch (Exception err1)
            {
                MessageBox.Show(err1.Message.ToString(), "党内信息管理系统数据库检测程序");
                err = true;

            }
            finally
            {
                Connection.Close();
            }

        }

        /// <summary>
        /// Reads the name from dbname\DbName.txt under the startup folder and strips carriage
        /// returns, tabs and line feeds anywhere in the text, so "MyDb\r\n" becomes "MyDb"; spaces
        /// are kept. Any exception, not only a missing file, shows the not-found message and
        /// returns "".
        /// </summary>
        public string ReadName()
        {
            try
            {
                string strP;

                StreamReader df = File.OpenText(Path.Combine(Application.StartupPath, "dbname\\DbName.txt"));
                strP = df.ReadToEnd();
                strP = strP.Replace("\r", "");
                strP = strP.Replace("\t", "");
                strP = strP.Replace("\n", "");

                return strP;
            }
            catch
            {
                MessageBox.Show(Path.Combine(Application.StartupPath, "dbname\\DbName.txt") + "不存在", "党内信息管理系统数据库检测程序");
                return "";
            }
        }

        static void Main()
        {
            string strFilename = "";
            bool err = false;

            Program program = new Program();
            string strDatabase = program.ReadName();


            // An empty name, from a failed read or an empty file, ends the program silently here.
            if (strDatabase == "")
            {
            }
            else
            {

                program.getDbFileName(strDatabase, ref strFilename, ref err);
                if (err == false)
                {
                    if (strFilename != "")
                    {
                        // The path comes from the server but is tested against this machine's file
                        // system, so the check only holds when both see the file at the same path.
                        if (File.Exists(strFilename))
                        {
                            int m = 0;
                            // The return value is ignored. If counting fails, m stays 0 after the
                            // error box and the success message still follows.
                            program.Closeline(strDatabase, ref m);
                            MessageBox.Show("恭喜，数据库检查正常！\n\n数据库文件目录：\n\n  " + strFilename + "\n\n当前正在使用：\n            "+m+" 个链接！", "党内信息管理系统数据库检测程序");
                        }
                        else
                        {
                            MessageBox.Show("数据库" + strDatabase + "在数据库引擎中存在，但数据库文件可能被意外删除。\n \n\n  " + strFilename + "没有找到！", "党内信息管理系统数据库检测程序");
                        }

                    }
                    else
                    {
                        MessageBox.Show("数据库" + strDatabase + "不存在，您没有附加成功");

                    }
                }
            }


        }
    }
}
