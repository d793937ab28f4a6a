/*
 * A plain holder for four strings (Name, ID, Values, Groupid) with no logic of its own. Each
 * property reads and writes its own backing field, and all start as null.
 */
namespace SolraDex.Dyxxgl.Data
{
    public class DyTree
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string values;

        public string Values
        {
            get { return values; }
            set { values = value; }
        }
        private string groupid;

        public string Groupid
        {
            get { return groupid; }
            set { groupid = value; }
        }
    }
}
