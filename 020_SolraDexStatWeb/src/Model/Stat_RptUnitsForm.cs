/*
 * Copies a reporting unit's contact and classification details from the request onto a
 * Stat_RptUnits entity exposed through Data. Every key matches the entity member name, including
 * the lower-case updateRptTime. Absent or empty values are skipped, so a partial post updates only
 * the fields it carries. Most members are strings copied verbatim. Uid is a Guid whose bad input
 * is ignored, and Uorder and UnitType are integers parsed with no guard.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptUnitsForm: ActionForm
  {
    private Stat_RptUnits data = new Stat_RptUnits();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptUnits Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // A malformed Uid is swallowed by the empty catch and the field stays unchanged.
      if ((request["Uid"] ?? "") != "") { try { if ((request["Uid"]??"") != "") data.Uid = new System.Guid(request["Uid"]); } catch {} }
      // int.Parse throws on non-numeric text and aborts the rest of the parse, so later fields
      // such as Name stay unset.
      if ((request["Uorder"] ?? "") != "") data.Uorder = int.Parse(request["Uorder"]);
      if ((request["Name"] ?? "") != "") data.Name = request["Name"];
      if ((request["RptName"] ?? "") != "") data.RptName = request["RptName"];
      if ((request["Tel"] ?? "") != "") data.Tel = request["Tel"];
      if ((request["USpell"] ?? "") != "") data.USpell = request["USpell"];
      // RptTime, StatTime and updateRptTime are kept as strings rather than parsed as dates, so
      // any non-empty text is accepted.
      if ((request["RptTime"] ?? "") != "") data.RptTime = request["RptTime"].ToString();
      if ((request["StatTime"] ?? "") != "") data.StatTime = request["StatTime"].ToString();
      if ((request["updateRptTime"] ?? "") != "") data.updateRptTime = request["updateRptTime"].ToString();
      if ((request["ErrDsc"] ?? "") != "") data.ErrDsc = request["ErrDsc"];
      if ((request["Grade"] ?? "") != "") data.Grade = request["Grade"];
      if ((request["Assess"] ?? "") != "") data.Assess = request["Assess"];
      if ((request["UnitCode"] ?? "") != "") data.UnitCode = request["UnitCode"];
      if ((request["Address"] ?? "") != "") data.Address = request["Address"];
      if ((request["RelMan"] ?? "") != "") data.RelMan = request["RelMan"];
      if ((request["RegionCode"] ?? "") != "") data.RegionCode = request["RegionCode"];
      if ((request["PostCode"] ?? "") != "") data.PostCode = request["PostCode"];
      if ((request["Dept"] ?? "") != "") data.Dept = request["Dept"];
      if ((request["Subject"] ?? "") != "") data.Subject = request["Subject"];
      if ((request["IsCenter"] ?? "") != "") data.IsCenter = request["IsCenter"];
      if ((request["UnitLevel"] ?? "") != "") data.UnitLevel = request["UnitLevel"];
      if ((request["PrepareLevel"] ?? "") != "") data.PrepareLevel = request["PrepareLevel"];
      if ((request["GKDmcod"] ?? "") != "") data.GKDmcod = request["GKDmcod"];
      // UnitType is parsed after most string fields are already set. A bad UnitType throws and
      // leaves only MobileTel, Email and RelLeader unparsed.
      if ((request["UnitType"] ?? "") != "") data.UnitType = int.Parse(request["UnitType"]);
      if ((request["MobileTel"] ?? "") != "") data.MobileTel = request["MobileTel"];
      if ((request["Email"] ?? "") != "") data.Email = request["Email"];
      if ((request["RelLeader"] ?? "") != "") data.RelLeader = request["RelLeader"];
    }
  }
}
