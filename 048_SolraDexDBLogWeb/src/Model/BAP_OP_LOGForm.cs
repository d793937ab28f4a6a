/*
 * Binds an HTTP request to a BAP_OP_LOG record. The framework calls ParseRequest on the form, and
 * actions then read the filled record through Data.
 */
namespace SolraDex.DBLog.Web.Model
{
using System;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


using SolraDex.BAP.Util.DB;
using SolraDex.ezWeb;
using NVelocity.Context;
using SolraDex.DBLog.Data;
using System.Web;

public class BAP_OP_LOGForm : ActionForm
{
    /// <summary>
    /// Starts as a fresh record, so any field the request leaves out keeps whatever default
    /// BAP_OP_LOG gives it.
    /// </summary>
    private BAP_OP_LOG data = new BAP_OP_LOG();

    public BAP_OP_LOGForm()
    {
    }
		
    public BAP_OP_LOG Data
    {
        get { return data; }
        // Replacing the record here means a later ParseRequest fills the new object, not the old
        // one.
        set { data = value; }
    }

    //parse request
    public override void ParseRequest(HttpRequest request)
    {
        // A field is copied only when its request value is present and non-empty; ?? turns a
        // missing value into "", so absent and blank are treated alike. int.Parse and
        // DateTime.Parse throw FormatException on text they cannot read, such as LOG_ID=abc.
        if ((request["LOG_ID"] ?? "") != "")
            data.LOG_ID = int.Parse(request["LOG_ID"]);
        if ((request["LOG_DATE"] ?? "") != "")
        {
            if ((request["LOG_DATE"] ?? "") != "")
                data.LOG_DATE = DateTime.Parse(request["LOG_DATE"]);
        }
        if ((request["LOG_TYPE"] ?? "") != "")
            data.LOG_TYPE = request["LOG_TYPE"];
        if ((request["OP_NAME"] ?? "") != "")
            data.OP_NAME = request["OP_NAME"];
        if ((request["OP_TYPE"] ?? "") != "")
            data.OP_TYPE = request["OP_TYPE"];
        if ((request["OP_TABLE"] ?? "") != "")
            data.OP_TABLE = request["OP_TABLE"];
        if ((request["OP_PK_VALUE"] ?? "") != "")
            data.OP_PK_VALUE = request["OP_PK_VALUE"];
        if ((request["OP_USER_NAME"] ?? "") != "")
            data.OP_USER_NAME = request["OP_USER_NAME"];
        if ((request["OP_USER_ID"] ?? "") != "")
            data.OP_USER_ID = int.Parse(request["OP_USER_ID"]);
        if ((request["OP_OLD"] ?? "") != "")
            data.OP_OLD = request["OP_OLD"];
        if ((request["OP_NEW"] ?? "") != "")
            data.OP_NEW = request["OP_NEW"];
        if ((request["OP_DIFF"] ?? "") != "")
            data.OP_DIFF = request["OP_DIFF"];
        if ((request["OP_CLASS"] ?? "") != "")
            data.OP_CLASS = request["OP_CLASS"];
    }
}
}
