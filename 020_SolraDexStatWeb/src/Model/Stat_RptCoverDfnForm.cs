/*
 * Binds a report cover definition's request values onto a Stat_RptCoverDfn entity held by the form
 * and exposed through Data. Each key is read by the same name as the entity member. Null or empty
 * values are skipped, so existing values survive. Text fields are copied as they are, and the two
 * Guid ids tolerate bad input while the three dates do not.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptCoverDfnForm: ActionForm
  {
    /// <summary>
    /// Created with the form so that parsing always has a target. Setting Data swaps in another
    /// entity, and later parsing fills that one.
    /// </summary>
    private Stat_RptCoverDfn data = new Stat_RptCoverDfn();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptCoverDfn Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // If Cid or Gid is not a valid Guid, the failure is caught and ignored, and the field keeps
      // its prior value.
      if ((request["Cid"] ?? "") != "") { try { if ((request["Cid"]??"") != "") data.Cid = new System.Guid(request["Cid"]); } catch {} }
      if ((request["Gid"] ?? "") != "") { try { if ((request["Gid"]??"") != "") data.Gid = new System.Guid(request["Gid"]); } catch {} }
      if ((request["Title1"] ?? "") != "") data.Title1 = request["Title1"];
      if ((request["Title2"] ?? "") != "") data.Title2 = request["Title2"];
      if ((request["Scope"] ?? "") != "") data.Scope = request["Scope"];
      if ((request["Unit1"] ?? "") != "") data.Unit1 = request["Unit1"];
      if ((request["Unit2"] ?? "") != "") data.Unit2 = request["Unit2"];
      // DateTime.Parse is not guarded here. An unparseable Time1, Time2 or CmtTime stops parsing
      // with an exception and leaves the later fields, such as Secret, unset.
      if ((request["Time1"] ?? "") != "") if ((request["Time1"]??"") != "") data.Time1 = DateTime.Parse(request["Time1"]);
      if ((request["Time2"] ?? "") != "") if ((request["Time2"]??"") != "") data.Time2 = DateTime.Parse(request["Time2"]);
      if ((request["CmtTime"] ?? "") != "") if ((request["CmtTime"]??"") != "") data.CmtTime = DateTime.Parse(request["CmtTime"]);
      if ((request["Secret"] ?? "") != "") data.Secret = request["Secret"];
    }
  }
}
