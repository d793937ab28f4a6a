/*
 * Edits one constant record. It loads the row for the request's id through ConstantPointData,
 * copies it into an S_Node_Constant_R, and overlays any CNAME, CVALUE, CDESC, CTYPE or PORDER
 * values the request carries. It writes the record back only if at least one of those was present.
 * In both cases the object goes into the context as "object". A write forwards to "first" with the
 * node id under "temp"; otherwise "success" shows the stored values.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.SystemManage.Data;
using System.Data;
namespace SolraDex.SystemManage.Web.Constant
{
    /// <summary>
    /// UpdateConstant 的摘要说明
    /// </summary>
    class UpdateConstant : Action
    {        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            S_Node_Constant_R reConstant = new S_Node_Constant_R();
            ConstantPointData cd = new ConstantPointData();
           
            bool flag=false;
            // A missing id throws here, and a malformed one throws at the Guid constructor below.
            // An id with no matching row throws at Rows[0].
            string id = request["id"].ToString();
            DataTable dt = cd.getnode_constant(id);
            reConstant.ID = new Guid(id);
            reConstant.CNAME = dt.Rows[0]["CNAME"].ToString();
            reConstant.CVALUE = dt.Rows[0]["CVALUE"].ToString();
            reConstant.CDESC = dt.Rows[0]["CDESC"].ToString();
            reConstant.CTYPE = dt.Rows[0]["CTYPE"].ToString();
            reConstant.PORDER = Convert.ToInt32(dt.Rows[0]["PORDER"]);
            reConstant.NODEID = new Guid(dt.Rows[0]["NODEID"].ToString());
            // Presence alone counts as a change, so a field sent empty still sets flag and
            // overwrites the stored value.
            if(request["CNAME"]!=null)
            {
                reConstant.CNAME = request["CNAME"].ToString();
                flag = true;
            }
            if (request["CVALUE"] != null)
            {
                reConstant.CVALUE = request["CVALUE"].ToString();
                flag = true;
            }
            if (request["CDESC"] != null)
            {
                reConstant.CDESC = request["CDESC"].ToString();
                flag = true;
            }

            if (request["CTYPE"] != null)
            {
                reConstant.CTYPE = request["CTYPE"].ToString();
                flag = true;
            }

            if (request["PORDER"] != null)
            {
                // An empty or non-numeric PORDER throws a FormatException here instead of keeping
                // the stored order.
                reConstant.PORDER = Convert.ToInt32(request["PORDER"]);
                flag = true;
            }
            form.Ctx.Put("object", reConstant);
           

            if (flag)
            {
                cd.UpdateConstant(reConstant, id);
                form.Ctx.Put("temp", reConstant.NODEID);
                return mapping.FindForward("first");
              
            }
            return mapping.FindForward("success");
        }
    }
}
