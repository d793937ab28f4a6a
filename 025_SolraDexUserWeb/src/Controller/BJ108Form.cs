/*
 * Carries one BJ108 record and copies request parameters into it. Each field is set only when its
 * parameter is present and not empty. Missing or blank parameters leave whatever the record
 * already held.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.User.Data;
using System.Web;
using SolraDex.ezWeb;
using log4net;
namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// BJ108Form 的摘要说明。
    /// </summary>
    public class BJ108Form : ActionForm
    {
        public BJ108Form()
        {
        }
        /// <summary>
        /// Each form starts with a fresh record. Actions reach it through Data after calling
        /// ParseRequest.
        /// </summary>
        private SolraDex.User.Data.BJ108 data = new BJ108();

        public SolraDex.User.Data.BJ108 Data
        {
            get { return data; }
            set { data = value; }
        }
        public override void ParseRequest(HttpRequest request)// 从客户端页面解析参数
        {
            if (( request["Dmcod"] ?? "") != "") data.Dmcod = request["Dmcod"];            
            if ((request["NodeID"] ?? "") != "")
            {
                // A NodeID that is not a valid Guid is ignored, and the record keeps its previous
                // NodeID.
                try
                {
                    if ((request["NodeID"] ?? "") != "") data.NodeID = new Guid(request["NodeID"]);          
                }
                catch
                {
                }
            }
            if ((request["DmGrp"] ?? "") != "") data.DmGrp = request["DmGrp"];
            if ((request["DmCpt"]??"")!="")data.DmCpt = request["DmCpt"];   
            if ((request["DmLevCod"]??"")!="")data.DmLevCod = request["DmLevCod"];
            // DmAbr1 feeds three fields. When it is sent, DmAbr1, DmAbr2 and InpAbr always end up
            // equal.
            if ((request["DmAbr1"]??"")!="") data.DmAbr1 = request["DmAbr1"];
            if ((request["DmAbr1"]??"")!="") data.DmAbr2 = request["DmAbr1"];
            if ((request["DmAbr1"]??"")!="") data.InpAbr = request["DmAbr1"];
            if ((request["DmHnd"]??"")!="")data.DmHnd = request["DmHnd"];
            // InpFrq, YesPrv and Attribute are parsed with no guard, so non-numeric text raises a
            // FormatException out of ParseRequest.
            if ((request["InpFrq"]??"")!="")data.InpFrq = int.Parse(request["InpFrq"]);
            if ((request["YesPrv"]??"")!="")data.YesPrv = Convert.ToByte(request["YesPrv"]);   
            if ((request["Attribute"]??"")!="")data.Attribute = int.Parse(request["Attribute"]);   
            if ((request["IsCanUse"]??"")!="")
            {
                // bool.Parse accepts only true or false in any letter case. Any other text raises
                // a FormatException.
                if ((request["IsCanUse"]??"")!="")data.IsCanUse = bool.Parse(request["IsCanUse"]);     
            }
        }
		
    }

}
