/*
 * Populates a Stat_RptNodePeriods entity from the request for the form's Data property. Null or
 * empty values are skipped, so untouched fields keep their previous contents.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptNodePeriodsForm: ActionForm
  {
    private Stat_RptNodePeriods data = new Stat_RptNodePeriods();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptNodePeriods Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // Pid and NodeId are Guids parsed inside a try block. Its empty catch leaves the field
      // unchanged when the text is bad.
      if ((request["Pid"] ?? "") != "") { try { if ((request["Pid"]??"") != "") data.Pid = new System.Guid(request["Pid"]); } catch {} }
      // SystemID and OrderID use int.Parse with no guard, so a non-numeric or out-of-range value
      // throws out of ParseRequest.
      if ((request["SystemID"] ?? "") != "") data.SystemID = int.Parse(request["SystemID"]);
      if ((request["NodeId"] ?? "") != "") { try { if ((request["NodeId"]??"") != "") data.NodeId = new System.Guid(request["NodeId"]); } catch {} }
      if ((request["Description"] ?? "") != "") data.Description = request["Description"];
      if ((request["OrderID"] ?? "") != "") data.OrderID = int.Parse(request["OrderID"]);
    }
  }
}
