/*
 * Loads a person's detail records into the view: the base A01 data, several related tables and the
 * photo path. Each table is read through the Person data class for the person and node, with table
 * set P1. The person and node IDs come from the request or, failing that, from values already in
 * the context. When either ID is missing, the main keys are set to null and the success forward
 * still runs. A failing load instead goes to the error forward with the exception message.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using NVelocity.Context;
using System.Configuration;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class ShowA01Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string tableSet = "P1";
            
            string personID = "";
            bool againFlag = false;//再此标识
            personID = request["personid"] == null ? "" : request["personid"];
            string nodeID = request["nodeid"] == null ? "" : request["nodeid"];
            string noheader = request["noheader"] == null ? "" : request["noheader"];
            string againFlags = request["againFlag"] == null ? "" : request["againFlag"];
            string ap0101 = request["ap0101"] == null ? "" : request["ap0101"];

            //借调人员查询时传ap0101=BJXA0112     
            if (!WebCommon.IsGuid(ap0101))
            {
                // When the request gives no GUID organisation code, the person's own BJXA0112 is
                // used instead. The person ID must itself be a GUID before it is placed in that
                // query.
                if (WebCommon.IsGuid(personID))
                {
                    ap0101 = DataSource.ExecuteScalar("select BJXA0112 from dbo.A01 WHERE A00 = '" + personID + "'") + "";
                }
            }
            bool canEditAndDelete = false;
            if (againFlags == "1")
            {
                againFlag = true;
            }
            // A null from Ctx.Get plus an empty string gives an empty ID, so a value found nowhere
            // ends in the empty-data branch.
            if (personID == "")
                personID = form.Ctx.Get("personid") + "";
            if (nodeID == "")
                nodeID = form.Ctx.Get("nodeid") + "";
            DataTable table;
            // The organisation is only looked up when ap0101 is set or no node is given.
            // FlagOfOrgan returning true, or againFlag=1, then puts that organisation's code and
            // name into the view as zhiBuPutIdAndName.
            if (ap0101 != "" || nodeID == "")
            {
                //添加借调人员的情况(是专干人员，但是是属于他所在的那级党组织，就不让编辑、删除)
                canEditAndDelete = Data.Organ.FlagOfOrgan(nodeID, ap0101);
                if (canEditAndDelete||againFlag)
                {
                    table = DataSource.ExecuteQuery("select dmcod as zhiBu_hidden,dmcpt as zhiBu from partymana where dmcod = '" + ap0101.Replace("'", "''") + "'");
                    form.Ctx.Put("zhiBuPutIdAndName", table);
                }
            }

            if (personID == "" || nodeID == "")
            {
                form.Ctx.Put("A01s", null);
                form.Ctx.Put("A37s", null);
                form.Ctx.Put("A39s", null);
                form.Ctx.Put("BJJA99s", null);
                form.Ctx.Put("SuperXueli", null);
                form.Ctx.Put("SuperXueWei", null);
                form.Ctx.Put("SuperZhicheng", null);
            }
            else
            {
                // Any exception from the loads below skips the rest and returns the error forward
                // with its message.
                try
                {
                    table = Person.GetPersonA01(personID, nodeID, tableSet);
                    form.Ctx.Put("A01s", table);

                    table = Person.GetPersonA37(personID, nodeID, tableSet);
                    form.Ctx.Put("A37s", table);

                    table = Person.GetPersonA39(personID, nodeID, tableSet);
                    form.Ctx.Put("A39s", table);

                    table = Person.GetPersonBJJA99(personID, nodeID, tableSet);
                    form.Ctx.Put("BJJA99s", table);

                    table = Person.GetPersonC02(personID, nodeID, tableSet);
                    form.Ctx.Put("C02s", table);

                    //添加员管员工作简历表（共青团）
                    table = Person.GetPersonBJJC09(personID, nodeID, tableSet);
                    form.Ctx.Put("BJJC09s", table);

                    table = Person.GetPersonSuperXueli(personID, nodeID, tableSet);
                    form.Ctx.Put("SuperXueli", table);

                    table = Person.GetPersonSuperXuewei(personID, nodeID, tableSet);
                    form.Ctx.Put("SuperXuewei", table);

                    table = Person.GetPersonSuperZhicheng(personID, nodeID, tableSet);
                    form.Ctx.Put("SuperZhicheng", table);

                    //照片
                    string strAppPath = ConfigurationManager.AppSettings["ZHAOPIAN_PATH"];
                    // The photo path is the ZHAOPIAN_PATH setting plus /{personID}.jpg. ZPPath
                    // receives that relative path only if the file exists under the application
                    // root, and is empty otherwise.
                    string strImageName = strAppPath + "/" + (!string.IsNullOrEmpty(personID)? "{" + personID + "}.jpg":"{00000000-0000-0000-0000-000000000002}.jpg");
                    form.Ctx.Put("ZPPath", System.IO.File.Exists(ezWeb.Constant.AppPath + strImageName) ? strImageName : "");
                    form.Ctx.Put("noheader", noheader);
                    return mapping.FindForward("success");
                }
                catch (Exception e)
                {
                    form.Ctx.Put("errInfo", e.Message);
                    return mapping.FindForward("error");
                }
            }
            // Reached only when personID or nodeID is empty.
            return mapping.FindForward("success");
        }
    }
}
