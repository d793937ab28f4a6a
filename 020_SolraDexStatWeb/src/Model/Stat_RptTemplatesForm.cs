/*
 * Binds a report template's request fields onto a Stat_RptTemplates entity held by the form. Each
 * value is applied only when present and non-empty. The two Guid ids ignore malformed input. The
 * dates and the integer fields CrtDataTyp, JoinId and PrnState are parsed without a guard, so bad
 * text throws and leaves every later field unparsed.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptTemplatesForm: ActionForm
  {
    private Stat_RptTemplates data = new Stat_RptTemplates();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptTemplates Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // If Gid or Tid is not a valid Guid, the text is ignored and the previous value stays.
      if ((request["Gid"] ?? "") != "") { try { if ((request["Gid"]??"") != "") data.Gid = new System.Guid(request["Gid"]); } catch {} }
      if ((request["Tid"] ?? "") != "") { try { if ((request["Tid"]??"") != "") data.Tid = new System.Guid(request["Tid"]); } catch {} }
      if ((request["Name"] ?? "") != "") data.Name = request["Name"];
      if ((request["Description"] ?? "") != "") data.Description = request["Description"];
      // Createdate and Updatedate go through DateTime.Parse, which reads the text using the
      // current culture's formats. The same string can therefore parse differently under different
      // culture settings.
      if ((request["Createdate"] ?? "") != "") if ((request["Createdate"]??"") != "") data.Createdate = DateTime.Parse(request["Createdate"]);
      if ((request["Updatedate"] ?? "") != "") if ((request["Updatedate"]??"") != "") data.Updatedate = DateTime.Parse(request["Updatedate"]);
      if ((request["CrtDataTyp"] ?? "") != "")
      {
          // For example, CrtDataTyp=3 sets 3, while CrtDataTyp=3.5 throws a FormatException out of
          // ParseRequest.
          data.CrtDataTyp = int.Parse(request["CrtDataTyp"]);
      }
      if ((request["Compt"] ?? "") != "") data.Compt = request["Compt"];
      if ((request["Cmpodr"] ?? "") != "") data.Cmpodr = request["Cmpodr"];
      if ((request["JoinId"] ?? "") != "") data.JoinId = int.Parse(request["JoinId"]);
      if ((request["PrnState"] ?? "") != "") data.PrnState = int.Parse(request["PrnState"]);
    }
  }
}
