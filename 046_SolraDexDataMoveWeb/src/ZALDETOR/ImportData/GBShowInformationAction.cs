/*
 * Lists which information tables of an import package the current system can show. For group A or
 * B it reads the package's table list (A01Info_Agent.xml or B01Info_Agent.xml) from the named
 * upload folder. It then queries s_InfsetDefine for tables of that group with iscandel = 0 whose
 * fields belong to the session's system, and keeps each table code found in both. The result is a
 * sorted array of "code,description" strings, passed to the view with the group and ids from the
 * request.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class GBShowInformationAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strTag = request["grpcod"];
            string infoIds = request["ids"];
            string XMLFilePath = "";
            DataSet ds = new DataSet();
            DataTable dtSQL = new DataTable();
            string foldername = request["foldername"];

            string FilePathTemp = ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            // Any grpcod other than A or B reads no file, so ds has no tables and the result array
            // is empty.
            if (strTag == "A")
            {
                XMLFilePath = "A01Info_Agent.xml";
                XMLFilePath = FilePathTemp + foldername + "\\" + XMLFilePath;
                try
                {
                    // A missing or unreadable file is ignored and leads to an empty list.
                    ds.ReadXml(XMLFilePath, XmlReadMode.Auto);
                }
                catch { };
            }
            if (strTag == "B")
            {
                XMLFilePath = "B01Info_Agent.xml";
                XMLFilePath = FilePathTemp + foldername + "\\" + XMLFilePath;
                try
                {
                    ds.ReadXml(XMLFilePath, XmlReadMode.Auto);
                }
                catch { };
            }
            // grpcod may be null here, so it is made empty and its quotes are doubled before it
            // goes into the SQL.
            string grpCodSql = (strTag ?? "").Replace("'", "''");
            string sql = "select TblCod from s_InfsetDefine where iscandel =0 and grpCod = '" + grpCodSql + "' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'))  order by grpcod";
            // Group A also takes group C tables and sorts them by code length instead of by group.
            if (strTag == "A")
            {
                sql = "select TblCod from s_InfsetDefine where iscandel =0 and (grpCod = '" + grpCodSql + "' or grpCod = 'C') and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='" + HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'))  order by len(TblCod)";
            }

            dtSQL = DataSource.ExecuteQuery(sql);

            string[] tagstr = null;
            int count = 0;

            // This first pass only counts matches so the array can be sized. The second pass fills
            // it using the same loops.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dtSQL.Rows.Count > 0)
            {
                for (int i = 0; i < dtSQL.Rows.Count; i++)//取数据库中表的行数
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)//取XML文件中表中的行数
                    {
                        string XMLTblCod = ds.Tables[0].Rows[j]["TblCod"].ToString();
                        string dtTblCod = dtSQL.Rows[i]["TblCod"].ToString();//表名编码
                        if (dtTblCod == XMLTblCod)//如果数据表与数据库中表名编码相同
                        {
                            count = count + 1;//数据库中表总数增加
                        }

                    }
                }
            }


            tagstr = new string[count];
            int k = 0;
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dtSQL.Rows.Count > 0)//如果有表名存在
            {
                for (int i = 0; i < dtSQL.Rows.Count; i++)//取数据库中表的行数
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)//取XML文件中表中的行数
                    {
                        string XMLTblCod = ds.Tables[0].Rows[j]["TblCod"].ToString();
                        string dtTblCod = dtSQL.Rows[i]["TblCod"].ToString();//表名编码
                        if (dtTblCod == XMLTblCod)//如果数据表与数据库中表名编码相同
                        {
                            // Each entry joins the table code and its TableDsc from the XML with a
                            // comma. For example, code A01 with description D gives "A01,D".
                            tagstr[k] = dtTblCod + "," + ds.Tables[0].Rows[j]["TableDsc"].ToString();//表名编码

                            k = k + 1;//数组下标增加加
                            break;
                        }

                    }
                }
            }
            form.Ctx.Put("strTag", strTag);
            form.Ctx.Put("infoIds", infoIds);
            // The code comes first in each entry, so sorting the strings orders the entries mainly
            // by table code.
            Array.Sort<string>(tagstr);
            form.Ctx.Put("strTblCod", tagstr);
            return mapping.FindForward("success");
        }
    }
}
