/*
 * Resolves a table code into the key and link-column names used for it, by reading the table's row
 * in s_infsetdefine when the constructor runs. The first matching row's single-record flag and
 * group code decide the result. Groups A and C, and any unrecognised group, map to the A family,
 * while B and D map to their own. The local key is the family key for single-record tables and
 * RECORDID otherwise. When no definition row exists, SpecialTbl matches the name against fixed
 * lists instead, and a name found in none leaves the type and key names null.
 */
using System;
using System.Data;

namespace SolraDex.DXA.Adapter.JalviRex.DYGL
{
    /// <summary>
    /// 数据表的表结构对象
    /// </summary>
    public class Tbl
    {
        /// <summary>
        /// Starts true so that a table with no definition row and no special-list match still reads
        /// as single-record.
        /// </summary>
        private bool issingleTable = true;
        /// <summary>
        /// 定义表是否是一张表
        /// </summary>
        public bool IssingleTable
        {
            get { return issingleTable; }
            set { issingleTable = value; }
        }
        private string x00Name;
        /// <summary>
        /// 主键名字
        /// </summary>
        public string X00Name
        {
            get { return x00Name; }
            set { x00Name = value; }
        }
        private string tbltype;
        /// <summary>
        /// 表的种类
        /// </summary>
        public string Tbltype
        {
            get { return tbltype; }
            set { tbltype = value; }
        }
        private string tblCod;
        /// <summary>
        /// 表名
        /// </summary>
        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }

        private string x01_NODE_R;
        /// <summary>
        /// 表的外键
        /// </summary>
        public string X01_NODE_R
        {
            get { return x01_NODE_R; }
            set { x01_NODE_R = value; }
        }

        private string localKeyName;
        /// <summary>
        /// 表的本地主键
        /// </summary>
        public string LocalKeyName
        {
            get { return localKeyName; }
            set { localKeyName = value; }
        }


        /// <summary>
        /// 数据表的表对象
        /// </summary>
        public Tbl(string tbl)
        {
            tblCod = tbl;
            // Every construction runs this query. A null name is queried as an empty name, and
            // embedded quotes are doubled so the name stays inside the literal.
            DataTable dt = DataSource.ExecuteDataTable("select * from s_infsetdefine where tblcod='"
                + (tblCod ?? "").Replace("'", "''") + "'");
            if (dt.Rows.Count > 0)  //从信息设置定义表里面可以查到数据
            {
                // The flag text is compared case-insensitively with TRUE. Any other text,
                // including an empty or NULL column, makes the table multi-record.
                if (dt.Rows[0]["issinglerecord"].ToString().ToUpper() == "TRUE")
                    issingleTable = true;
                else
                    issingleTable = false;
                // Group codes compare exactly, so a lowercase code falls through to the final
                // branch, which also yields the A family.
                if (dt.Rows[0]["grpcod"].ToString() == "A"
                    || dt.Rows[0]["grpcod"].ToString() == "C")
                {
                    tbltype = "A";
                    x01_NODE_R = "A01_NODE_R";
                    x00Name = "A00";
                    // For example, a multi-record table in group C gets tbltype A, key A00, link
                    // A01_NODE_R and local key RECORDID.
                    if (issingleTable)
                        localKeyName = "A00";
                    else
                        localKeyName = "RECORDID";
                }
                else if (dt.Rows[0]["grpcod"].ToString() == "B")
                {
                    tbltype = "B";
                    x01_NODE_R = "B01_NODE_R";
                    x00Name = "B00";
                    if (issingleTable)
                        localKeyName = "B00";
                    else
                        localKeyName = "RECORDID";
                }
                else if (dt.Rows[0]["grpcod"].ToString() == "D")
                {
                    tbltype = "D";
                    x01_NODE_R = "D01_NODE_R";
                    x00Name = "D00";
                    if (issingleTable)
                        localKeyName = "D00";
                    else
                        localKeyName = "RECORDID";
                }
                else
                {
                    tbltype = "A";
                    x01_NODE_R = "A01_NODE_R";
                    x00Name = "A00";
                    if (issingleTable)
                        localKeyName = "A00";
                    else
                        localKeyName = "RECORDID";
                }
            }
            else
            {
                SpecialTbl();
            }
        }

        /// <summary>
        /// 针对某些禁止定义是信息集的表进行规则设置
        /// </summary>
        private void SpecialTbl()
        {
            // Each list is wrapped in commas so the containment tests below match whole names
            // only: A01_NODE_R finds ,A01_NODE_R, in the first list, while NODE_R matches none.
            // The name is trimmed and uppercased before each test, and no entry appears in two
            // lists, so at most one branch applies.
            string a = ",A01_NODE_R,A01_NODE_HISTORY,";
            string b = ",B01_NODE_R,S_SYSTEMID_B01_R,";
            string d = ",D01_NODE_R,D01_B01_R,";
            string d1 = ",ZB02,ZB02_HIBER,";
            string d2 = ",PARTYMANA,PARTYMANA_HIBER,";
            string f = ",T_TRANSFERPERSON,";
            if (a.Contains("," + tblCod.Trim().ToUpper() + ","))
            {
                x00Name = "A00";
                issingleTable = true;
                Tbltype = "A";
                x01_NODE_R = "A01_NODE_R";
                localKeyName = "A00";
            }
            else if (b.Contains("," + tblCod.Trim().ToUpper() + ","))
            {
                x00Name = "B00";
                issingleTable = true;
                Tbltype = "B";
                x01_NODE_R = "B01_NODE_R";
                localKeyName = "B00";
            }
            else if (d.Contains("," + tblCod.Trim().ToUpper() + ","))
            {
                x00Name = "D00";
                issingleTable = true;
                x01_NODE_R = "D01_NODE_R";
                Tbltype = "D";
                localKeyName = "D00";
            }
            else if (d1.Contains("," + tblCod.Trim().ToUpper() + ","))
            {
                // The ZB02 tables use DMCOD as both key names but take their link column and type
                // from the B family.
                x00Name = "DMCOD";
                issingleTable = true;
                x01_NODE_R = "B01_NODE_R";
                Tbltype = "B";
                localKeyName = "DMCOD";
            }
            else if (d2.Contains("," + tblCod.Trim().ToUpper() + ","))
            {
                // The PARTYMANA tables use DMCOD as both key names but take their link column and
                // type from the D family.
                x00Name = "DMCOD";
                issingleTable = true;
                x01_NODE_R = "D01_NODE_R";
                Tbltype = "D";
                localKeyName = "DMCOD";
            }
            else if (f.Contains("," + tblCod.Trim().ToUpper() + ","))
            {
                x00Name = "A00";
                issingleTable = true;
                Tbltype = "A";
                x01_NODE_R = "A01_NODE_R";
                // This table takes the A family's type, link and key name, but its local key is
                // APPLYID rather than A00.
                localKeyName = "APPLYID";
            }

        }
    }
}
