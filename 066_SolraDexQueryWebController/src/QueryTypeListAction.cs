/*
 * Builds a template tree of query fields and functions as XML, then flattens it for the view.
 * Execute chooses the isqryfield/QryEnable flags when QryOrRctj is "1" and the IsRCTJ/RCTJEnable
 * flags otherwise. It loads fields and functions for system id "1011" in one union query ordered
 * by table, then asks MyTree for one child element per distinct table code and for a flat node
 * list. With no rows it forwards to "failure" before anything is put into the context.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Xml;

using NVelocity;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    class QueryTypeListAction :
        SolraDex.ezWeb.Controller.Action
    {
        public QueryTypeListAction() { }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = doc.CreateElement("node");
            root.SetAttribute("type", "root");
            root.SetAttribute("name", "模板树");

            string infsetRight = UserRight.GetInfsetRight();
            string fieldsRight = UserRight.GetFieldsRight();
            string funRight = UserRight.GetFunRight();

            string QryOrRctj = QueryWebCommon.GetContextValue(form, request, "QryOrRctj");

            string wheresql1 = "";
            string wheresql2 = "";
            if (QryOrRctj == "1")
            {
                wheresql1 = "c.isqryfield ='1' ";
                wheresql2 = "s_Qry_Function.QryEnable='1' ";
            }
            else
            {
                wheresql1 = "c.IsRCTJ ='1' ";
                wheresql2 = "s_Qry_Function.RCTJEnable='1' ";
            }


            string systemid = "1011";

            // The union tags fields with isField 1 and functions with 0, so within each table the
            // fields come first, then the rows follow orders. A function's caption is FntName when
            // TblName is null or empty, otherwise FldName.
            string sql = "select ut.*,s_infsetDefine.tabledsc from " +
                            "(select distinct s_fieldsdefine.tblcod,1 as isField,FldCpt,FldCod,DmGrp,FldTyp,FieldDsc,'' as tblName,fdid as orders  " +
                            "from s_fieldsdefine inner join S_FieldDefine_SysID c on s_fieldsdefine.id = c.S_FieldDefineID and " + wheresql1 + "where c.SystemID='" + systemid + "' " +
                            "union select distinct s_Qry_Function.tblcod,0 as isField,(case ifnull(TblName,'') when '' then FntName else FldName end) as FldCpt,FntMode as FldCod,DmGrp,FldTyp,'' as FieldDsc,tblName,pindex as orders " +
                            "from s_Qry_Function inner join s_Qry_Function_SystemID_R as c "+
                            "on s_Qry_Function.FntID = c.FntID  "+
                            "and c.SystemID='" + systemid + "' where " + wheresql2 + ") ut "+
                            "inner join s_infsetDefine on s_infsetDefine.tblcod=ut.tblcod " +
                            "order by ut.tblcod,ut.isField desc,orders ";
            DataTable dt =DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
            {
                // a collects distinct upper-cased table codes, each followed by a comma, and skips
                // empty tblcod. Example: rows A01, A01, b02 build "A01,B02,", which is trimmed and
                // split into A01 and B02.
                string a=""; //分类树包含的表名

                foreach(DataRow dr in dt.Rows){
                    string tblcod=dr["tblcod"].ToString();
                    if (tblcod == "")
                        continue;
                    if(a.IndexOf(tblcod.ToUpper()+",")<0)
                        a=a+tblcod.ToUpper()+",";
                }
                a = (a.TrimEnd(','));
                string[] b=a.Split(',');
                for (int i = 0; i < b.Length; i++)
                {
                    string itemid = b[i];
                    if (itemid == "")
                        continue;
                    MyTree mt = new MyTree();
                    // Each upper-cased code gets its element from MyTree.GetSubNode over the whole
                    // result table, and the elements are appended under root in first-seen order.
                    XmlElement ele = mt.GetSubNode(doc,itemid, QryOrRctj, dt);
                    root.AppendChild(ele);
                }
            }
            else
            {
                return mapping.FindForward("failure");
            }
            form.Ctx.Put("Root", root);
            IList nodes = new ArrayList();
            MyTree t = new MyTree();
            t.TraverseNode(nodes, root, 0);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("helper", new Helper());

            return mapping.FindForward("success");
            
        }
    }
}
