/*
 * Creating an instance with a person id reads the captions of the usable attachment types. For
 * each caption it asks FileManagerProcessor whether the folder exists for that id, and calls
 * NewFolder when it does not.
 */
using System.Web;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Action;


namespace SolraDex.GBXXGL.Web.gerenanddanweiziliao
{
    public class InitNianQingGanBuDIR
    {
        private ArrayList List = new ArrayList();
        public InitNianQingGanBuDIR(string a00)
        {
            getDir();
            SolraDex.GBXXGL.Web.Controller.FileManagerProcessor myFMP = new Controller.FileManagerProcessor();
            bool flage = true;
            bool flage2 = true;
            for (int i = 0, j = List.Count; i < j; i++)
            {
                string paths = List[i] as string;
                flage2 = myFMP.CheckFolder(paths, a00, a00, "1", "newfolder");
                if (!flage2)
                {
                    // The folder is created with its 1-based position in the ordered list; for
                    // example, the third caption passes "3".
                    flage = myFMP.NewFolder(paths, a00, a00, "1", (i + 1).ToString());
                }
            }
            
        }
        private void getDir()
        {
            string sql = "select dmcpt from attachmentType where IsCanUse = '1' and dmcod<>'0' order by InpFrq ";
            DataTable dt = DataSource.ExecuteQuery(sql);
           
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Concatenating with "" turns a DBNull caption into an empty string.
                    List.Add(dr["dmcpt"] + "");
                    
                }
            }

        }
    }
}
