/*
 * Maps a report group's request fields onto a Stat_RptGroups entity exposed via Data, copying only
 * values that are present and non-empty.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptGroupsForm: ActionForm
  {
    /// <summary>
    /// Created with the form so that ParseRequest always has a target. Replacing it through Data
    /// makes later parsing fill the supplied object instead.
    /// </summary>
    private Stat_RptGroups data = new Stat_RptGroups();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptGroups Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // Gid is set only when the text is a valid Guid. Otherwise the exception is swallowed and
      // Gid keeps its prior value.
      if ((request["Gid"] ?? "") != "") { try { if ((request["Gid"]??"") != "") data.Gid = new System.Guid(request["Gid"]); } catch {} }
      if ((request["Name"] ?? "") != "") data.Name = request["Name"];
      if ((request["Description"] ?? "") != "") data.Description = request["Description"];
      if ((request["GrpType"] ?? "") != "") data.GrpType = request["GrpType"];
      if ((request["Cmpodr"] ?? "") != "") data.Cmpodr = request["Cmpodr"];
    }
  }
}
