/*
 * Creates a reporting unit or updates an existing one, depending on whether the form posts a unit
 * id. Every call first loads the department code list for the period in session, so the form can
 * render its drop-down. With no Name posted, it only shows the blank form through "first". With a
 * Name it builds the row from the posted fields, then either inserts it with a new GUID, the next
 * display order and unit type 1 and links it into the hierarchy through
 * UnitControlCommon.setUnitRelation, or updates the row with that uid. Both of those paths forward
 * to "success".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin.GanBu
{
    /// <summary>
    ///	创建一个单位或修改一个单位
    /// </summary>
    class UnitEditAction : SolraDex.ezWeb.Controller.Action
    {
        public UnitEditAction()
        {         
        }
     
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The period id comes from session and must be set before this action runs. Otherwise
            // it is empty and the catalog lookup below finds nothing.
            string CurrentPid = string.Concat(System.Web.HttpContext.Current.Session["CurrentPid"]);
            string ParentUid = "";
            if (request["ParentUid"] != null) ParentUid = request["ParentUid"];
            form.Ctx.Put("ParentUid", ParentUid);
            // The parent id is also exposed as "Uid" so the form can use it before any unit id
            // exists.
            form.Ctx.Put("Uid", ParentUid);

            //变量
            string Uid = "";
            string Name = "";
            string Rptname = "";
            string Tel = "";
            string Uspell = "";
            string Address = "";
            string Relman = "";
            string RegionCode = "";
            string UnitCode1 = "";
            string UnitCode2 = "";
            string PostCode = "";
            string Dept = "";
            string Subject = "";
            string IsCenter = "";
            string UnitLevel = "";
            string PrepareLevel = "";
            string GkDmcod = "";
            string MobileTel ="";
            string Email="";
            string defaultCid="";
            int maxOrder = 0;

            if (request["txtUid"] != null) Uid = request["txtUid"].ToString().Trim().Replace("'", "''");
            if (request["Name"] != null) Name = request["Name"].ToString().Trim().Replace("'", "''");
            if (request["Rptname"] != null) Rptname = request["Rptname"].ToString().Trim().Replace("'", "''");
            if (request["txtTel"] != null) Tel = request["txtTel"].ToString().Trim().Replace("'", "''");
            if (request["txtUSpell"] != null) Uspell = request["txtUSpell"].ToString().Trim().Replace("'", "''");
            if (request["txtAddress1"] != null) Address = request["txtAddress1"].ToString().Trim().Replace("'", "''");
            // Address parts are joined with "|". For example, "A", "B" and "C" give "A|B|C". When
            // txtAddress1 is absent but txtAddress2 is sent, the value starts with "|".
            if (request["txtAddress2"] != null) Address = Address + "|" + request["txtAddress2"].ToString().Trim().Replace("'", "''");
            if (request["txtAddress3"] != null) Address = Address + "|" + request["txtAddress3"].ToString().Trim().Replace("'", "''");
            if (request["txtAddress4"] != null) Address = Address + "|" + request["txtAddress4"].ToString().Trim().Replace("'", "''");
            if (request["txtRelman"] != null) Relman = request["txtRelman"].ToString().Trim().Replace("'", "''");
            if (request["txtRegionCode"] != null) RegionCode = request["txtRegionCode"].ToString().Trim().Replace("'", "''");
            if (request["txtUnitCode1"] != null) UnitCode1 = request["txtUnitCode1"].ToString().Trim().Replace("'", "''");
            // The second code part is appended to UnitCode1 after a hyphen, so "110" and "01"
            // become "110-01". The UnitCode2 variable itself stays empty.
            if (request["txtUnitCode2"] != null) UnitCode1 = UnitCode1 + "-" + request["txtUnitCode2"].ToString().Trim().Replace("'", "''");
            if (request["txtPostCode"] != null) PostCode = request["txtPostCode"].ToString().Trim().Replace("'", "''");
            if (request["txtDept"] != null) Dept = request["txtDept"].ToString().Trim().Replace("'", "''");
            if (request["txtSubject"] != null) Subject = request["txtSubject"].ToString().Trim().Replace("'", "''");
            if (request["txtIsCenter"] != null) IsCenter = request["txtIsCenter"].ToString().Trim().Replace("'", "''");
            if (request["txtUnitLevel"] != null) UnitLevel = request["txtUnitLevel"].ToString().Trim().Replace("'", "''");
            if (request["txtPrepareLevel"] != null) PrepareLevel = request["txtPrepareLevel"].Replace("'", "''");
            if (request["txtGkDmcod"] != null) GkDmcod = request["txtGkDmcod"].ToString().Trim().Replace("'", "''");
            if (request["txtMobileTel"] != null) MobileTel = request["txtMobileTel"].ToString().Trim();
            if (request["txtEmail"] != null) Email = request["txtEmail"].ToString().Trim();

            // Picks the catalogs with rptstyle 1 that are linked to the session period, and takes
            // the first one returned as the default catalog.
            string sqlstring = "select cid from stat_rptcatalog  where rptstyle=1 and cid in(select cid from stat_rptperiodscatalog_r where pid ='" + CurrentPid + "')";
            DataTable dt = DataSource.ExecuteQuery(sqlstring);
            if (dt.Rows.Count > 0)
            {
                defaultCid = dt.Rows[0][0].ToString();
                // The code table name is built by appending the catalog id to Stat_RptUnitDMDfn,
                // so each catalog has its own table. Only rows of type Dept are listed, each shown
                // as code followed by caption.
                sqlstring = "select dmcod as [val],dmcod+dmcpt as [tex] from [Stat_RptUnitDMDfn"+defaultCid+"] where type='Dept'";
                DataTable dtdmcod = DataSource.ExecuteQuery(sqlstring);
                form.Ctx.Put("ds", dtdmcod);
            }

            //保存单位记录
            if (Name != "")
            {
                string SQL = "";

                // isnull turns an empty table into 0, so the first unit gets order 1 and every
                // later one gets the current maximum plus 1.
                string sql = "select isnull(max(Uorder),0) from Stat_RptUnits";
                DataTable temp = DataSource.ExecuteQuery(sql);
                if (temp.Rows.Count > 0)
                    maxOrder = Int32.Parse(temp.Rows[0][0].ToString()) + 1;
                else
                    maxOrder = 1;

                // An empty txtUid means a new unit. The GUID generated here becomes its key and is
                // also used for the hierarchy link.
                if (Uid == "")//新建子单位
                {
                    Uid = System.Guid.NewGuid().ToString();

                    // New units from this form are always stored with UnitType 1.
                    SQL = "insert into Stat_RptUnits (uid,Uorder,name,RptName,Tel,Uspell,UnitCode,Address,Relman,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GkDmcod,UnitType) " +
                              "values('" + Uid + "'," + maxOrder + ",'" + Name + "','" + Rptname + "','" + Tel + "','" + Uspell + "','" + UnitCode1 + "','" + Address + "','" + Relman + "','" + RegionCode + "','" + PostCode + "','" + Dept + "','" + Subject + "','" + IsCenter + "','" + UnitLevel + "','" + PrepareLevel + "','" + GkDmcod + "',1)";
                     
                    DataSource.ExecuteNonQuery(SQL);
                    //将单位和当前单位的父节点做关系
                    UnitControlCommon.setUnitRelation(Uid, ParentUid);
                }
                else//修改
                {
                    // The update keeps the unit's Uorder and UnitType and rewrites only the
                    // descriptive fields.
                    SQL = "update Stat_RptUnits set name='" + Name + "',RptName='" + Rptname + "',Tel='" + Tel + "',Uspell='" + Uspell + "',UnitCode='" + UnitCode1 + "',Address='" + Address + "',Relman='" + Relman + "',RegionCode='" + RegionCode + "',PostCode='" + PostCode + "',Dept='" + Dept + "',Subject='" + Subject + "',IsCenter='" + IsCenter + "',UnitLevel='" + UnitLevel + "',PrepareLevel='" + PrepareLevel + "',GkDmcod='" + GkDmcod + "'  where uid='" + Uid + "'";
                    DataSource.ExecuteNonQuery(SQL);
                }
                return mapping.FindForward("success");

            }
            // Reached only when no Name was posted, that is, when the empty edit form is first
            // opened.
            return mapping.FindForward("first");
        }
    }
}
