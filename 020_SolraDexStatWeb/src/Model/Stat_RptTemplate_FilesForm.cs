/*
 * Reads a template file record's FileId and FileName from the request into a
 * Stat_RptTemplate_Files entity exposed through Data. Only non-empty values are applied.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Model
{
  public class Stat_RptTemplate_FilesForm: ActionForm
  {
    private Stat_RptTemplate_Files data = new Stat_RptTemplate_Files();

    /// <summary>
    /// 获取或设置实体对象
    /// </summary>
    public Stat_RptTemplate_Files Data
    {
      get { return data; }
      set { data = value; }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    public override void ParseRequest(HttpRequest request)
    {
      // A FileId that is not a valid Guid is swallowed and leaves FileId unchanged.
      if ((request["FileId"] ?? "") != "") { try { if ((request["FileId"]??"") != "") data.FileId = new System.Guid(request["FileId"]); } catch {} }
      // FileName is copied verbatim, with no trimming applied.
      if ((request["FileName"] ?? "") != "") data.FileName = request["FileName"];
      if ((request["FileExcelData"] ?? "") != "") { }
      if ((request["FileCellData"] ?? "") != "") { }
      if ((request["FileOtherData"] ?? "") != "") { }
    }
  }
}
