/*
 * Loads code-mapping tables into Hashtables. GetAL reads the first worksheet of an Excel file
 * downward from startrowindex and maps the value in column rid to the value in column tid; its
 * overload also maps column rid2 to tid2 into Nodeid_Nodename_R. GetA01_node_r fills A00_Node_R
 * from the a01_node_r table. startrowindex advances in place, so a second GetAL call on the same
 * object starts where the first one stopped. Callers read the results through the read-only
 * properties.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using SolraDex.BAP.Util;
using Aspose.Cells;
using System.Web;
using System.Collections;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 交换码表读取
    /// </summary>
    public class R_R
    {

        private string path;
        private int rid;
        private int tid;
        private int startrowindex;
        private string log;

        /// <summary>
        /// Hashtable.Add rejects duplicate keys, so a code that appears twice in the key column
        /// throws and stops loading.
        /// </summary>
        System.Collections.Hashtable table = new System.Collections.Hashtable();
        System.Collections.Hashtable a00_node_r = new System.Collections.Hashtable();
        System.Collections.Hashtable nodeid_nodename_r = new System.Collections.Hashtable();



        /// <summary>
        /// 码表对应的Excel文件的路径
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="startrowindex">起始行数</param>
        public R_R(string path, int startrowindex, int rid, int tid)
        {
            this.path = path;
            this.rid = rid;
            this.tid = tid;
            // Row and column numbers are zero-based cell indexes.
            this.startrowindex = startrowindex;

        }
        /// <summary>
        /// 交换码表
        /// </summary>
        public System.Collections.Hashtable Table
        {
            get
            {
                return table;
            }
        }

        public System.Collections.Hashtable A00_Node_R
        {
            get
            {
                return a00_node_r;
            }
        }
        public System.Collections.Hashtable Nodeid_Nodename_R
        {
            get
            {
                return nodeid_nodename_r;
            }
        }

        public string Log
        {
            set
            {
                // Assigning appends instead of replacing: each value is added on a new line after
                // a timestamp, and the first line starts with a line break because log begins as
                // null.
                log = log + "\r\n" + DateTime.Now.ToString() + "----" + value;
            }
            get
            {
                return log; 
            }


        }


        /// <summary>
        /// 获取对应的Excel里面的数据 Hashtable
        /// </summary>
        public void GetAL ()
        {
            Aspose.Cells.License license = new Aspose.Cells.License();
            // Uses the licence file in the application's bin folder if it exists, otherwise the
            // one under the report module; with neither, no licence is set.
            if (File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
            {
                license.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            }
            else if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
            {
                license.SetLicense(Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");
            }
            Aspose.Cells.Workbook wk = new Aspose.Cells.Workbook();
            wk.Open(path);
            Aspose.Cells.Worksheet ws = wk.Worksheets[0];
            Aspose.Cells.Cells cells = ws.Cells;

            // Stops at the first row where the key or value cell is empty, so a blank row ends the
            // table even if more rows follow; both values are stored as strings.
            while (cells[startrowindex, rid].Value != null && cells[startrowindex, tid].Value != null)
            {
                table.Add(cells[startrowindex, rid].Value.ToString(), cells[startrowindex, tid].Value.ToString());
                // This is the field itself, so after loading it points at the first empty row.
                startrowindex++;
            }
        }
        public void GetAL(int rid2,int tid2)
        {
            Aspose.Cells.License license = new Aspose.Cells.License();
            if (File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
            {
                license.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            }
            else if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
            {
                license.SetLicense(Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");
            }
            
            Aspose.Cells.Workbook wk = new Aspose.Cells.Workbook();
            wk.Open(path);
            Aspose.Cells.Worksheet ws = wk.Worksheets[0];
            Aspose.Cells.Cells cells = ws.Cells;

            while (cells[startrowindex, rid].Value != null && cells[startrowindex, tid].Value != null)
            {
                table.Add(cells[startrowindex, rid].Value.ToString(), cells[startrowindex, tid].Value.ToString());
                // The second pair is optional per row: a row with an empty rid2 or tid2 cell still
                // loads into table but adds nothing to nodeid_nodename_r.
                if (cells[startrowindex, rid2].Value != null && cells[startrowindex, tid2].Value != null)
                {
                    nodeid_nodename_r.Add(cells[startrowindex, rid2].Value.ToString(), cells[startrowindex,tid2].Value.ToString());
                }
                
                startrowindex++;
            }
        }
		/// <summary>
        /// 获取a01_node_r里面的数据 Hashtable
        /// </summary>
        public void GetA01_node_r (string idd)
        {
            string getAL = "";
            string getALForSql = "";
            if (idd == "" || idd == null)
            {
                // With no ids, a fixed placeholder id is used so that the IN list is never empty.
                getAL = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";//默认值
            }
            else
            {
                getAL = idd;
            }
            // idd is inlined as the IN list, so it must already be quoted and comma-separated,
            // e.g. 'id1','id2'; only rows with pk = '1' are read.
            getALForSql = @"select * from  a01_node_r  where a00 in (" + getAL + ") and pk='1' ";
            DataTable dt = DataSource.ExecuteQuery(getALForSql);

            for (int i = 0; i < dt.Rows.Count; i++)
            {

                // Maps A00 to nodeid; an A00 repeated in the result, or one added by an earlier
                // call, makes Add throw.
                a00_node_r.Add(dt.Rows[i]["A00"].ToString(), dt.Rows[i]["nodeid"].ToString());

            }

        }

    }
}
