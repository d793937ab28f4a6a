/*
 * Moves Word documents between files and image columns of the BJGZ01 and BJGZ02 tables, and reads
 * cell-to-field conditions from an XML file. The Word2DB overloads build an UPDATE with an
 * @wordFile parameter and pass it to DoWord2DB, which reads the whole file and runs the command on
 * a connection from GetSqlCommmand. The DB2Word overloads build a SELECT and pass it to DoDB2Word,
 * which writes the returned bytes into FileFolder and returns only the file name.
 * GetCheckCondition stands apart and returns null on any problem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Report.Data;
namespace SolraDex.Report.Web.GBGZ
{
    /// <summary>
    /// 存取word文件
    /// </summary>
    class WriteWordToDB
    {
        /// <summary>
        /// Folder read by the three-argument Word2DB and written by DoDB2Word; the two-argument
        /// Word2DB takes a full path instead.
        /// </summary>
        public string FileFolder = ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
        public WriteWordToDB()
        {
        }

        /// <summary>
        /// 执行导出word文件到DB
        /// </summary>
        /// <param name="sql">数据库操作SQL</param>
        /// <param name="wordPath">word物理路径</param>
        /// <returns></returns>
        public bool DoWord2DB(string sql, string wordPath)
        {
            // Returns false when the file is missing or when reading or executing throws; the
            // exception is not rethrown.
            bool tag = true;
            if (File.Exists(wordPath))
            {

                FileStream fs = File.Open(wordPath, FileMode.Open);
                try
                {
                    //文件的长度
                    long len = fs.Length;
                    // The whole file is held in memory and bound as the @wordFile image parameter,
                    // so the sql passed in must reference @wordFile.
                    byte[] buffer = new byte[len];
                    //写入buffer
                    int size = fs.Read(buffer, 0, (int)len);

                    string strsql = sql;
                    SqlParameter param = new SqlParameter("@wordFile", SqlDbType.Image);
                    param.Value = buffer;

                    // The command comes with an unopened connection, which is opened for this one
                    // statement and closed right after it.
                    SqlCommand cmd = GetSqlCommmand();
                    cmd.CommandText = strsql;
                    cmd.Parameters.Add(param);
                    cmd.Connection.Open();
                    cmd.ExecuteNonQuery();
                    cmd.Connection.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    fs.Close();
                    string str = ex.Message;
                    tag = false;
                }
            } //判断条件end
            else
            {
                tag = false;
            }
            return tag;
        }

        #region 导出操作
        #region 导出word到DB
        /// <summary>
        /// 把word存到db(PersonFile)
        /// </summary>
        /// <param name="wordName">word名称</param>
        /// <param name="strA00">主键</param>
        /// <param name="batchId">批次</param>
        /// <returns></returns>
        public bool Word2DB(string wordName, string strA00, string batchId)
        {
            string wordPath = FileFolder + wordName;
            // A00 and BatchID pick one BJGZ02 row; quotes in both values are doubled for the
            // string literals.
            string sql = "update  BJGZ02 set PersonFile=@wordFile where A00 = '" + strA00.Replace("'", "''") + "' and BatchID = '" + batchId.Replace("'", "''") + "'";
            return DoWord2DB(sql, wordPath);
        }

        /// <summary>
        /// 把word存到db(UploadFile)
        /// </summary>
        /// <param name="wordPath">物理路径</param>
        /// <param name="batchID">批次</param>
        /// <returns></returns>
        public bool Word2DB(string wordPath, string batchID)
        {
            string sql = "update BJGZ01 set UploadFile = @wordFile where batchid = '" + batchID.Replace("'", "''") + "'";
            return DoWord2DB(sql, wordPath);
        }
        #endregion -->end导出word到DB

        #region 导出数据
        /// <summary>
        /// 返回person的word文档
        /// </summary>
        /// <param name="strA00">主键</param>
        /// <param name="batchId">批次</param>
        /// <returns></returns>
        public string DB2Word(string strA00, string batchId)
        {
            string Sql = "select PersonFile from BJGZ02 where A00='" + strA00.Replace("'", "''") + "' and BatchID='" + batchId.Replace("'", "''") + "'";
            // The output name joins key and batch directly, so A00 "12" and batch "7" give
            // "127.doc".
            string _fileName = strA00 + batchId + ".doc";
            return DoDB2Word(Sql, _fileName);
        }

        /// <summary>
        /// 返回人员word
        /// </summary>
        /// <param name="batchId">批次</param>
        public string DB2Word(string batchId)
        {
            string Sql = "select UploadFile from BJGZ01 where BatchID='" + batchId.Replace("'", "''") + "'";
            string _fileName = batchId + ".doc";
            return DoDB2Word(Sql, _fileName);
        }

        /// <summary>
        /// 执行导出DB中的word文档
        /// </summary>
        /// <param name="sql">查询DB操作语句</param>
        /// <param name="_fileName">Word名称</param>
        /// <returns></returns>
        public string DoDB2Word(string sql, string _fileName)
        {
            string _filename = _fileName;
            // The scalar is read once to check for content; a DBNull value, whose ToString is
            // empty, leads to the "document missing" exception.
            object _iPhoto = ProjectDataSource.ExecuteScalar(sql);
            if (_iPhoto.ToString() != "")
            {
                // The query runs a second time to take the bytes. An empty array writes no file,
                // and the name is returned either way.
                byte[] _iwordFile = (byte[])ProjectDataSource.ExecuteScalar(sql);
                FileStream fs;
                BinaryWriter bw;
                string FilePath = FileFolder + _filename;
                if (_iwordFile.Length != 0)
                {
                    //创建文件
                    fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
                    //创建写入word二进制流
                    bw = new BinaryWriter(fs, Encoding.Default);
                    bw.Write(_iwordFile);
                    bw.Flush();  //写入，将数据刷入管道
                    bw.Close();
                    fs.Close();
                }
            }
            else
            {
                throw new Exception("文档不存在，请重新导入");
            }
            // Returns the bare name; the file itself lies under FileFolder.
            return _filename;
        }
        #endregion -->end

        #endregion -->end导出操作

        #region 获取文义对照表条件
        /// <summary>
        /// Returns null when GBGZChecked.xml is missing or when loading or parsing throws.
        /// </summary>
        public IList GetCheckCondition(string promType)
        {
            #region 定义
            IList checkCondition = new ArrayList();
            // 配置文件地址写入
            string configurl = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_PATH + "GBGZChecked.xml";
            //判断对比文件是否存在
            if (!File.Exists(configurl))
            {
                checkCondition = null;
                return null;
            }
            #endregion -->end定义

            string proid = promType;
            //读取Xml标签数据
            //应用Xml
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the loader fetches no external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(configurl);

                #region 逐条读取Xml中数据
                //获取模板下所有节点(item)
                XmlNodeList node = doc.SelectSingleNode("templates").ChildNodes;
                // Each child of the root templates element is cast to XmlElement, so a comment or
                // text node there throws and the method returns null.
                foreach (XmlNode xn in node)
                {
                    XmlElement xel = (XmlElement)xn;
                    //判断节点是否是此项目
                    if (xel.GetAttribute("id") == proid)
                    {
                        // 读取所有子节点
                        XmlNodeList childnode = xel.ChildNodes;
                        foreach (XmlNode xchildn in childnode)
                        {
                            //子节点
                            XmlElement xchildel = (XmlElement)xchildn;
                            if (xchildel.Name == "condition")
                            {
                                // The condition text lists entries separated by ':', each
                                // "row,column,fieldId". "3,2,A01:4,2,A02" adds (3,2,A01) and
                                // (4,2,A02). A missing part or a non-numeric index throws and
                                // nulls the whole result.
                                string childvalue = xchildel.InnerText;
                                string[] childvalues = childvalue.Split(':');
                                for (int j = 0; j < childvalues.Length; j++)
                                {
                                    string[] tvalues = childvalues[j].Split(',');
                                    CheckCondition cc = new CheckCondition();
                                    cc.RowIndex = long.Parse(tvalues[0]);
                                    cc.ColIndex = long.Parse(tvalues[1]);
                                    cc.TextFieldID = tvalues[2];
                                    checkCondition.Add(cc);
                                }
                            }
                        }
                    }
                }
                #endregion -->end读取
            }
            catch (Exception e)
            {
                checkCondition = null;
                return null;
            }
            return checkCondition;
        }
        #endregion

        /// <summary>
        /// 获取数据库连接，查询命令
        /// </summary>
        /// <returns></returns>
        public SqlCommand GetSqlCommmand()
        {
            // The connection string comes from the DBConStr app setting. The returned command
            // carries a new, closed connection that the caller must open and close.
            string connString = ProjectDataSource.GetAppValue("DBConStr");
            // 数据库连接
            SqlConnection conn = new SqlConnection(connString);
            SqlCommand cmd = conn.CreateCommand();
            return cmd;
        }
    }
}
