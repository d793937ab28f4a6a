/*
 * Runs one SQL query on a connection of its own and saves the result, with its schema, as an XML
 * file in a bag folder. The caller creates it with the folder, the query and the file name, calls
 * WriteXmlFile, then disposes it, which releases the connection and table if WriteXmlFile stopped
 * part way.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using SolraDex.ezWeb;
namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    /// <summary>
    /// 打包文件
    /// </summary>
    class ExportObj : IDisposable
    {
        private string strSql; //sql语句
        private string BagPath; //文件包路径
        private string XmlFileName; //XML文件名

        private SqlConnection conn;
        private DataTable dt;
        private bool disposed = false;

        public ExportObj(string BagPath, string strSql, string XmlFileName)
        {
           this.BagPath =BagPath;
            this.strSql =strSql;
            this.XmlFileName=XmlFileName;
        }

        /// <summary>
        /// 将SQL语句转化为xml文件
        /// </summary>
        public void WriteXmlFile()
        {
            string FullName="";

            conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]); //数据连接
            conn.Open();
            SqlCommand cmd = new SqlCommand(strSql, conn);
            // A 6000-second timeout lets large queue exports run well past SqlCommand's default of
            // 30 seconds.
            cmd.CommandTimeout = 6000;
            dt = new DataTable();
            //填充数据集
            SqlDataAdapter adp = new SqlDataAdapter(cmd);
            adp.Fill(dt);
            
            //设置DataTable名称
            dt.TableName =XmlFileName;
           
            //保存路径
            FullName =BagPath + "\\" + XmlFileName;
           
            dt.WriteXml(FullName, XmlWriteMode.WriteSchema);
            dt.Dispose();

            adp.Dispose();
            conn.Close();
        }

     
        #region IDisposable 成员
        /// <summary>
        /// 实现IDisposable接口的Dispose方法，
        /// 公共方法摧毁该对象的内部存储对象。
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                // Dispose is an explicit interface member, reachable only through an IDisposable
                // reference such as BagMessage's using block.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch
            {
                throw new Exception("The method or operation is not implemented.");
            }

        }
        /// <summary>
        /// 释放内存
        /// </summary>
        /// <param name="p"></param>
        private void Dispose(bool p)
        {
            // The disposed flag makes any later Dispose call do nothing.
            if (!this.disposed)
            {
                if (conn != null) conn.Dispose();
                if (dt != null) dt.Dispose();

            }
            this.disposed = true;
        }
        #endregion
    }
}
