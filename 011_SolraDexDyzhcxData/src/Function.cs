namespace SolraDex.Dyzhcx.Data
{
    /// <summary>
    /// The privilege check 005's landing pages call as new Function().IsHasPrivilege(functionId, userId)
    /// with the function id as text. 040's Function does the check for a Guid id.
    /// </summary>
    public class Function : SolraDex.User.Data.Function
    {
        public bool IsHasPrivilege(string functionId, string userId)
        {
            return IsHasPrivilege(new System.Guid(functionId), userId);
        }
    }
}
