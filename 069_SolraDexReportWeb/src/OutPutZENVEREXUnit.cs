/*
 * Produces a zip holding one XML data file and writes it to the response. CreateZZBXML copies a
 * fixed XML template to a GUID-named temp file and fills the element whose id is "B01" with rows
 * from GWY_Zenverex_B01. That file is then copied into a GUID-named folder, and the folder is
 * zipped and streamed.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;
using System.Xml;
using System.IO;

namespace SolraDex.Report.Web
{
    class OutPutZENVEREXUnit : SolraDex.ezWeb.Controller.Action
    {
        // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
           System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {

            //初始化参数
            string guid = Guid.NewGuid().ToString(); //每次使用新的随机名称，防止误操作
            string xmlPath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xml"; //初始化xml路径
            string templatePath = SolraDex.ezWeb.Constant.AppPath + @"modules\report\doc\zenverexXml\zzbxmldata.xml"; //初始化模板路径

            // A false result means some step in CreateZZBXML threw; the request then fails with
            // this exception.
            if (!CreateZZBXML(templatePath, xmlPath))
            {
                throw new InvalidOperationException("生成XML文件失败");
            }

            //创建压缩子文件夹
            if (!Directory.Exists(SolraDex.ezWeb.Constant.AppPath + @"modules\report\doc\temp\" + guid))
            {
                Directory.CreateDirectory(SolraDex.ezWeb.Constant.AppPath + @"modules\report\doc\temp\" + guid);
            }

            string zipPath = SolraDex.ezWeb.Constant.AppPath + @"modules\report\doc\temp\" + guid + ".zip"; //初始化文件压缩路径
            string destfile = SolraDex.ezWeb.Constant.AppPath + @"modules\report\doc\temp\" + guid + @"\"; //初始化文件压缩子文件夹
            //拷贝xml文件到新的文件夹内
            if (System.IO.File.Exists(xmlPath))
            {
                // Copying the XML into its own folder makes it the only entry in the zip; the temp
                // XML itself stays on disk.
                System.IO.File.Copy(xmlPath, destfile + guid + ".xml");
            }
            //压缩：设置压缩子文件路径为文件压缩路径，这样避免压缩文件为绝对路径
            try
            {
                // Drops the trailing backslash to get the folder path. Setting ServerDir to that
                // folder keeps the zip entries relative to it.
                string fullPath = destfile.Substring(0, destfile.Length - 1);
                ZipUtil.ServerDir = destfile;
                // Any exception from zipping is caught and ignored, and WriteFile below still runs
                // on zipPath.
                ZipUtil.ZipFolder(fullPath, zipPath); 
            }
            catch(Exception ex)
            {
                
            }

            response.Buffer = true;
            response.Clear();
            // No content type is set; the zip bytes are written as they are and End stops the
            // request.
            response.WriteFile(zipPath);
            response.Flush();
            response.End();
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Copies sourcepath to destpath, clears its attributes and loads it with no XmlResolver,
        /// so external references are not fetched. Each child of the root's first child whose id is
        /// "B01" gets one z:row element per data row as its inner XML. Any exception returns false,
        /// for example when destpath already exists or a child has no id attribute.
        /// </summary>
        private bool CreateZZBXML(string sourcepath, string destpath)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                System.IO.File.Copy(sourcepath, destpath);
                System.IO.File.SetAttributes(destpath, System.IO.FileAttributes.Normal); //设置读写权限
                
                xmlDoc.Load(destpath);

                //获取根节点
                XmlNode EndNode = xmlDoc.DocumentElement;
                XmlNodeList EndNodelist = EndNode.FirstChild.ChildNodes;
                //遍历所有子节点
                foreach (XmlNode xn in EndNodelist)
                {
                    // Comments are skipped before their attributes are read, and every id other
                    // than "B01" is skipped as well.
                    if (xn.NodeType == XmlNodeType.Comment || xn.Attributes["id"].Value != "B01")
                        continue;
                    else
                    {
                        if (xn.NodeType == XmlNodeType.Comment) //如果是注释，则直接忽略
                        {
                            continue;
                        }

                        string ZZBID = xn.Attributes["id"].Value; //获取组织部ID        
                        string ZENVEREXTableName = "GWY_Zenverex_" + ZZBID; //获取组织部对应的表名

                        string sql = string.Empty;
                        string sqlColumns = string.Empty;

                        //获取机构的数据集
                        sql = "IF(SELECT OBJECT_ID('GWY_Zenverex_B01')) IS NOT NULL select * from GWY_Zenverex_B01";
                        DataTable dt = DataSource.ExecuteQuery(sql);


                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            StringBuilder sbrow = new StringBuilder();
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                // Null and empty values are left out, so each element carries only
                                // filled columns; a row with every column empty produces no
                                // element.
                                if ((dt.Rows[i][j] + "") != "")
                                {
                                    // Column captions become attribute names and values are
                                    // escaped with SecurityElement.Escape; a column NAME with
                                    // value A&B gives NAME="A&amp;B".
                                    sbrow.Append(" " + dt.Columns[j].Caption.ToString() + "=\"" + System.Security.SecurityElement.Escape(dt.Rows[i][j].ToString()) + "\" ");
                                }
                            }
                            if (sbrow.ToString() != "")
                            {
                                // The "z:" prefix must be declared in the template for InnerXml to
                                // parse; otherwise setting InnerXml throws and the method returns
                                // false.
                                sb.Append("<z:row " + sbrow.ToString() + "/>");
                            }
                        }

                        xn.InnerXml = sb.ToString();

                    }
                }
                // Saves back to the same temp copy that the caller then zips.
                xmlDoc.Save(destpath);//保存文件
            }
            catch (Exception e)
            {
                return false;
            }
            return true;

        }
    }


}
