/*
 * Copies a report catalog's request fields into a Stat_RptCatalog entity, which the form exposes
 * through Data. ParseRequest applies only values that are present and non-empty, so any field the
 * request leaves out keeps whatever the entity already holds.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptCatalogForm: ActionForm
  {
    /// <summary>
    /// A fresh entity exists from construction, so ParseRequest can write into it without a null
    /// check. Assigning Data replaces it, and later parsing then updates the assigned object
    /// instead.
    /// </summary>
    private Stat_RptCatalog data = new Stat_RptCatalog();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptCatalog Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // Text that is not a valid Guid or integer is swallowed by the empty catch, and the field is
      // left unchanged. For example, SystemId=abc leaves SystemId as it was.
      if ((request["Cid"] ?? "") != "") { try { if ((request["Cid"]??"") != "") data.Cid = new System.Guid(request["Cid"]); } catch {} }
      if ((request["SystemId"] ?? "") != "") { try { if ((request["SystemId"]??"") != "") data.SystemId = int.Parse(request["SystemId"]); } catch {} }
      if ((request["Name"] ?? "") != "") data.Name = request["Name"];
      if ((request["Description"] ?? "") != "") data.Description = request["Description"];
      if ((request["RptStyle"] ?? "") != "") data.RptStyle = request["RptStyle"];
      // Unlike the ids, the dates and OrderId have no try block. A value that DateTime.Parse or
      // int.Parse rejects throws out of ParseRequest, after the earlier fields have already been
      // set.
      if ((request["StartTime"] ?? "") != "") if ((request["StartTime"]??"") != "") data.StartTime = DateTime.Parse(request["StartTime"]);
      if ((request["EndTime"] ?? "") != "") if ((request["EndTime"]??"") != "") data.EndTime = DateTime.Parse(request["EndTime"]);
      if ((request["OrderId"] ?? "") != "") data.OrderId = int.Parse(request["OrderId"]);
    }
  }
}
