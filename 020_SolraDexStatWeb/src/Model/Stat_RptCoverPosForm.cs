/*
 * Fills a Stat_RptCoverPos entity from the request. ID and Cid are Guids, four text fields are
 * copied when non-empty, and PosSheet, PosRow and PosCol are integers. The integer fields use
 * TryParse, so bad numbers are ignored rather than thrown.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptCoverPosForm: ActionForm
  {
    private Stat_RptCoverPos data = new Stat_RptCoverPos();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptCoverPos Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // An invalid Guid is swallowed by the empty catch, which leaves ID or Cid unchanged.
      if ((request["ID"] ?? "") != "") { try { if ((request["ID"]??"") != "") data.ID = new System.Guid(request["ID"]); } catch {} }
      if ((request["Cid"] ?? "") != "") { try { if ((request["Cid"]??"") != "") data.Cid = new System.Guid(request["Cid"]); } catch {} }
      if ((request["Dsc"] ?? "") != "") data.Dsc = request["Dsc"];
      if ((request["TblName"] ?? "") != "") data.TblName = request["TblName"];
      if ((request["FldName"] ?? "") != "") data.FldName = request["FldName"];
      if ((request["Pos"] ?? "") != "") data.Pos = request["Pos"];
      // n is reused for all three fields and is read only after TryParse returns true. For
      // example, PosRow=12 sets 12, while PosRow=x or a missing key leaves PosRow as it was.
      int n;
      if (int.TryParse(request["PosSheet"], out n)) data.PosSheet = n;
      if (int.TryParse(request["PosRow"], out n)) data.PosRow = n;
      if (int.TryParse(request["PosCol"], out n)) data.PosCol = n;
    }
  }
}
