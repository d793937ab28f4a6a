/*
 * Shows the parameters stored for one access-log entry. It reads the OP_Parameters XML text of the
 * LOG_ID row in BAP_USERACCESS_LOG, parses it into a DataSet, and gives the first table to the
 * view as "Dt_parameters" together with a new DataSource. Each step catches its own failure, so a
 * missing row or unreadable XML gives the view an empty table instead of an error.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using System;
    using System.Web;
    using SolraDex.ezWeb.Action;
    using NVelocity.Context;
    using System.Data;

    public class ShowExactRecordAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string LOG_ID = "";
            if (request["LOG_ID"] != null)
                LOG_ID = request["LOG_ID"].ToString().Replace("'", "''");

            string sql = @" SELECT OP_Parameters FROM BAP_USERACCESS_LOG 
                                                    WHERE LOG_ID = '{0}' 
                                                ";
            string strSql = string.Format(sql,LOG_ID);


            string OP_Parameters = "";
            try
            {
                // Any exception from the query or from ToString leaves OP_Parameters as an empty
                // string.
                OP_Parameters =  DataSource.ExecuteScalar(strSql).ToString();
            }
            catch (Exception ex)
            {
                //no opration
            }
           

            DataSet dsXml = new DataSet();
            try
            {
                // GetDataSetByXml returns null for text that fails to parse or yields no tables.
                // In that case dsXml becomes null.
                dsXml = GetDataSetByXml(OP_Parameters);                
            }catch(Exception ex)
            {
                //no opration
            }

            DataTable Dt_parameters = new DataTable();
            try
            {
                // When dsXml is null, this throws and is caught, so Dt_parameters keeps the new
                // empty table created above.
                Dt_parameters = dsXml.Tables[0];
            }
            catch (Exception ex)
            {
                //no opration
            }

            form.Ctx.Put("Dt_parameters", Dt_parameters);
            // A new DataSource instance is also placed in the context for the template.
            form.Ctx.Put("dataSource", new DataSource());

            return mapping.FindForward("success");
        }


        /// <summary>
        /// Parses XML text into a DataSet and infers column types from the content. DTD processing
        /// is prohibited and no XmlResolver is set, so no external entities are fetched. It returns
        /// null when parsing throws or produces no tables, and callers must allow for that null.
        /// </summary>
        protected static DataSet GetDataSetByXml(string xmlData)
        {


            try
            {
                DataSet ds = new DataSet();
                using (System.IO.StringReader xmlSR = new System.IO.StringReader(xmlData))
                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(xmlSR, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    ds.ReadXml(xmlReader, XmlReadMode.InferTypedSchema);
                    if (ds.Tables.Count > 0)
                        return ds;
                    else
                        return null;
                }

                
            }
            catch (Exception ex)
            {
                return null;
            }
            

        }

    
    }
}
