/*
 * Builds the person list for the move-in page from one of two sources. The first is an import
 * folder holding A01_Agent.xml and DwxxXML.xml. The second is a receive list from TransferPerson,
 * chosen by the movetype parameter. For an import, persons already present in a01 are named and
 * dropped from the list, while every imported id still goes into selectedids. The session flag
 * "baoflag" records the source ("1" for import, "0" otherwise), and all results reach the view
 * through form.Ctx along with the column headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.Common;
using System.Xml;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveInListAction : Action
    {
        /// <summary>
        /// Field ids handed to s_FieldsDefineDao to fetch the header definitions for the person
        /// table.
        /// </summary>
        private string[] communications = {"A0104","A0107","A0117","BJJA0801","BJJA0830","c0411"};

        /// <summary>
        /// Both paths are resolved to absolute form, so a name whose ".." segments climb out of the
        /// folder no longer starts with the root and is rejected. The trailing backslash lets a
        /// name that resolves to the folder itself still match the root, which ends in a backslash
        /// because strXMLfile does. The prefix test ignores case.
        /// </summary>
        private static bool IsInImportFolder(string folder, string name)
        {
            string root = System.IO.Path.GetFullPath(folder);
            string target = System.IO.Path.GetFullPath(folder + "\\" + name);
            if (!target.EndsWith("\\"))
            {
                target += "\\";
            }
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        
        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //上报还是导出结果集
              
               
          
                DataTable aaa = new DataTable();
                DataTable tb = new DataTable();
                string flag = WebCommon.GetContextValue(form, request, "FilePath");
                string outFlag =  request["outFlag"];
                string moveType = request["movetype"];
                string strXMLfile = ezWeb.Constant.AppPath + "modules\\dyxxgl\\view\\Manage\\ZuzhiGuanxi\\ZipFolder\\DataImport\\";//xml文件所在文件夹
                string names = "";
                string selecteds = "";
                string dddate = "";
                string zwzz = "";
                string bdlb = "";
                string bdlb_value = "";

                string selectedids = "";
                // The import branch runs only for a non-empty FilePath that is not the literal
                // "undefined" and resolves inside the import folder; otherwise outFlag or movetype
                // decides.
                if (flag != null && flag !=""&&flag!="undefined" && IsInImportFolder(strXMLfile, flag))
                {
                    DataSet dsA01 = new DataSet();
                    DataSet dsDwxx = new DataSet();
                    XmlReaderSettings xmlSettings = new XmlReaderSettings();
                    // DTDs are prohibited on both readers, so a file carrying a DOCTYPE fails to
                    // load instead of being expanded.
                    xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                    using (XmlReader readerA01 = XmlReader.Create(strXMLfile + "\\" + flag + "//A01_Agent.xml", xmlSettings))
                    {
                        dsA01.ReadXml(readerA01, XmlReadMode.ReadSchema);//得到A01的数据集
                    }
                    using (XmlReader readerDwxx = XmlReader.Create(strXMLfile + "\\" + flag + "//DwxxXML.xml", xmlSettings))
                    {
                        dsDwxx.ReadXml(readerDwxx, XmlReadMode.ReadSchema);//得到单位信息的数据集单
                    }
                    aaa = dsA01.Tables[0];
                    tb = dsDwxx.Tables[0];
                    // Date and unit name come from the last row of the unit table. The change
                    // category comes from row 0 when there are exactly two rows and from row 1
                    // otherwise, so the table must hold at least two rows.
                    dddate = tb.Rows[tb.Rows.Count - 1].ItemArray[4].ToString();//调动时间
                    if (tb.Rows.Count == 2)
                    {
                        bdlb = tb.Rows[0].ItemArray[2].ToString();//变动类别
                    }
                    else
                    {
                        bdlb = tb.Rows[1].ItemArray[2].ToString();//变动类别
                    }
                    zwzz = tb.Rows[tb.Rows.Count - 1].ItemArray[3].ToString();//组织机构，单位名
                    // The category caption is mapped to its code in ZB60B; with no match
                    // bdlb_value stays empty.
                    string selectBL = "select dmcod from ZB60B where dmcpt = '" + bdlb.Replace("'", "''") + "'";
                    DataTable dtBL = DataSource.ExecuteQuery(selectBL);
                    if (dtBL != null && dtBL.Rows.Count > 0)
                    {
                        bdlb_value = dtBL.Rows[0].ItemArray[0].ToString();
                    }

                    int sele = aaa.Rows.Count;

                    ArrayList aList = new ArrayList();
                    for (int i = 0; i < sele; i++)
                    {
                        DataRow dr = aaa.Rows[i];
                        // A row counts as already present only when exactly one a01 row has this
                        // id; its name (column 1) is collected and the row is marked for removal.
                        string isexit = "select * from a01 where a00 = '" + dr["编码"].ToString().Replace("'", "''") + "'";
                        DataTable dtIsexit = DataSource.ExecuteQuery(isexit);
                        if (dtIsexit.Rows.Count == 1)
                        {
                            names = names + dtIsexit.Rows[0].ItemArray[1].ToString()+"、";
                            aList.Add(dr);
                        }
                        // Every imported id is added whether present or not, so for ids a and b
                        // selectedids ends as "a:b" once the trailing colon is trimmed.
                        selecteds = selecteds + aaa.Rows[i].ItemArray[0].ToString() + ":";
                    }
                    if (names != "")
                    {
                        // Cuts from the last separator to the end, so "A、B、" becomes "A、B".
                        names = names.Remove(names.LastIndexOf("、"));
                    }
                    // Rows are removed only after the loop, because removing them inside it would
                    // shift the indexes the loop reads by.
                    for (int j = 0; j < aList.Count; j++)
                    {
                        aaa.Rows.Remove((DataRow)aList[j]);
                    }
                    selectedids = selecteds.TrimEnd(':');
                    HttpContext.Current.Session["baoflag"] = "1";

                    // prc is the row count taken before removal, so it includes persons already
                    // present.
                    form.Ctx.Put("prc", sele);
                    form.Ctx.Put("names", names);
                    form.Ctx.Put("FilePath", flag);
                    form.Ctx.Put("selectedids", selectedids);
                    form.Ctx.Put("dwxxs", tb);
                    form.Ctx.Put("dddate", dddate);
                    form.Ctx.Put("bdlb", bdlb);
                    form.Ctx.Put("bdlb_value", bdlb_value);
                    form.Ctx.Put("zwzz", zwzz);
                }
                else if (outFlag =="out")
                {
                    string strUserid1 = HttpContext.Current.Session["NODE_ID"].ToString();
                    // Export mode publishes no person list; the session outFlag marks the mode.
                    aaa = null;
                    HttpContext.Current.Session["outFlag"] = "out";
                 }
                //下级组织，跨区县，全部调入
                else
                {
                    // An unrecognised or missing movetype leaves the person table empty and leaves
                    // baoflag untouched.
                    if (moveType == "inner")
                    {
                        //单位id
                        string strUserid = HttpContext.Current.Session["NODE_ID"].ToString();
                         aaa = TransferPerson.GetReceiveA00s(strUserid);
                         HttpContext.Current.Session["baoflag"] = "0";
                         
                    }
                    else if (moveType == "outer")
                    {
                        string strUserid = HttpContext.Current.Session["NODE_ID"].ToString();
                         aaa = TransferPerson.GetReceiveA00sForKqx(strUserid);
                         HttpContext.Current.Session["baoflag"] = "0";
                    }
                    else if(moveType=="all")
                    {
                        string strUserid = HttpContext.Current.Session["NODE_ID"].ToString();
                        aaa = TransferPerson.GetReceiveA00sForAll(strUserid);
                        HttpContext.Current.Session["baoflag"] = "0";
                    }
                }
                //表头
                s_FieldsDefineDao defineDao = new s_FieldsDefineDao();
                DataTable header = defineDao.Gets_s_FieldsDefineTableByID(communications);
                
                
                form.Ctx.Put("header", header);
                // These puts run on every branch and rewrite the import branch's keys with the
                // same values; on other branches the strings are empty and dwxxs is an empty
                // table.
                form.Ctx.Put("FilePath", flag);
                form.Ctx.Put("persons", aaa);
                form.Ctx.Put("dwxxs", tb);
                form.Ctx.Put("dddate", dddate);
                form.Ctx.Put("bdlb", bdlb);
                form.Ctx.Put("bdlb_value", bdlb_value);
                form.Ctx.Put("zwzz", zwzz);
                form.Ctx.Put("selectedids", selectedids);
                return mapping.FindForward("success");
           
        }

    }
}
