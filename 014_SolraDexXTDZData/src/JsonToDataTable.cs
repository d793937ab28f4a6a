
/*
 * Plain data holder for one query condition row. Every value, including flags such as
 * Value1_IsParameter and And_Or, is a public string field with no behaviour, so callers must parse
 * and validate it themselves.
 */
namespace SolraDex.XTDZ.Data
{
    public class JsonToDataTable
    {
        public string QuerySubID;
        public string TemplateId;
        public string ItemID;
        public string TblCod;
        public string FldCod;
        public string FldCpt;
        public string DmGrp;
        public string DataType;
        public string Operator_ID;
        public string Operator_Name;
        public string Operator_Value;
        public string Operator_Element;
        public string Value1_IsParameter;
        public string Value1_value;
        public string Value2_IsParameter;
        public string Value2_value;
        public string SubCondition;
        public string SubConDesc;
        public string And_Or;
        public string Bracket;

        public string flagView;
    }
}
