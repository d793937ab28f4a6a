/*
 * Reads per-node constants from S_NODE_CONSTANT_R joined to S_NODE_CONSTANT, for the node that
 * UserRight.GetNodeId returns. GetCurrentNodeContant groups the values of eleven listed constant
 * IDs into a NodeContant. GetConstantValue fetches the values of one constant ID.
 * GetCurrentNodeJb03 only builds query text for the caller to run. GetConstantDBValue turns a
 * comma-separated value list into a list of single-quoted items.
 */
using System;

using System.Data;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 临时类
    /// </summary>
    public class NodeConstantOption
    {

        #region 获取当前节点所有常量定义
        /// <summary>
        /// 获取当前节点所有常量定义
        /// </summary>
        public static NodeContant GetCurrentNodeContant()
        {
            string nodeid = UserRight.GetNodeId();
            string sysid=UserRight.GetSysID();

            // The CASE gives each of eleven listed constant IDs a slot number from 1 to 11 as
            // text, and every other ID slot 12, which the loop below never reads.
            string sql = "SELECT DISTINCT cr.CVALUE, c.ID as cID, cr.PORDER, "
                + " (CASE c.ID WHEN '{763AF4F4-24A4-4C83-93E1-E78D8FF93585}' THEN '1' WHEN '{7BE5BFF4-4FE2-4E93-AE93-A66C53AAA140}' THEN '2' WHEN '{5D08A23D-5B13-4EBE-B458-0D830064D939}' THEN '3'  WHEN '{BB58C1C8-10A9-4EFE-93F3-13AA92564BB1}' THEN '4' WHEN '{FCFF1119-0F8F-4B19-9150-194D0604EB5C}' THEN '5'  WHEN '{009EF5F6-E644-43EF-9EAB-0554789DB255}' THEN '6' WHEN '{287302C8-FFA2-4DB9-97AE-8FFE3916F472}' THEN '7' WHEN '{18FFA047-1030-4779-BE85-A94D65D7F01B}' THEN '8' WHEN '{18A44E34-F723-44C1-9A40-EB230797F527}' THEN '9'  WHEN '{50FA80DB-0AA5-45C6-8310-BC1AFBD76C2A}' THEN '10'   when '{88F4C1E8-1313-4B3E-B36E-817A1009D9BC}' then '11'  ELSE '12' END) AS pindex "
           + " FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + (nodeid ?? "").Replace("'", "''") + "') " 
            + " ORDER BY pindex, cr.PORDER ";

            DataTable dt = DataSource.ExecuteQuery(sql);
            // These strings match the text values pindex takes; allz[i] collects the values for
            // slot i+1.
            string[] s = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11" };
            string[] allz = new string[11];
            NodeContant nodecontant = null;
            // When the node has no constants the method returns null, not an empty NodeContant.
            if (dt.Rows.Count > 0)
            {
                nodecontant = new NodeContant();
                for (int i = 0; i < s.Length; i++)
                {
                    // dt.Select filters in memory. A slot with no rows leaves allz[i] null rather
                    // than "".
                    DataRow[] rows = dt.Select("pindex='" + s[i] + "'");
                    if (rows.Length > 1)
                    {
                        for (int j = 0; j < rows.Length; j++)
                        {
                            // Multiple rows are joined with commas: values x and y give "x,y".
                            allz[i] = (allz[i] ?? "") == "" ? rows[j][0].ToString() : allz[i] + "," + rows[j][0].ToString();
                        }
                    }
                    else if (rows.Length == 1)
                    {
                        allz[i] = rows[0][0].ToString();
                    }
                }

                // Slots 1 to 3 feed the three level strings that NodeContant.JB03 later combines.
                nodecontant.BJ_JB03 = allz[0];
                nodecontant.SJ_JB03 = allz[1];
                nodecontant.XJ_JB03 = allz[2];

                nodecontant.HB_ZB09 = allz[3];

                nodecontant.ZB09_1 = allz[4];
                nodecontant.ZB09_2 = allz[5];
                nodecontant.ZB09_3 = allz[6];

                nodecontant.Reward_ZB03 = allz[7];

                nodecontant.ZB03_1 = allz[8];
                nodecontant.ZB03_2 = allz[9];
                // Slot 11 holds a number. Empty or missing gives 0, while a non-numeric value
                // makes int.Parse throw FormatException.
                nodecontant.IsHaveGK = (allz[10] ?? "") == String.Empty ? 0 : int.Parse(allz[10] ?? "");
            }
            return nodecontant;
        }
        #endregion
        #region 获取当前节点对应id的常量值
        /// <summary>
        /// 获取当前节点对应id的常量值
        /// </summary>
        public static string GetConstantValue(string id)
        {
            string nodeid = UserRight.GetNodeId();
            string sysid = UserRight.GetSysID();
            // id must parse as a GUID or the Guid constructor throws. Put back into the SQL, it
            // appears in the default hyphenated form without braces.
            Guid _id = new Guid(id);
            string sql = "SELECT DISTINCT cr.CVALUE, c.ID as cID, cr.PORDER FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + (nodeid ?? "").Replace("'", "''") + "') and (c.ID='" + _id + "') ORDER BY cr.PORDER ";
            string values = "";
            DataTable dt = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string t = dt.Rows[i]["CVALUE"].ToString();
                // Values are joined with commas in PORDER order; no rows give "".
                values = values == "" ? t ?? "" : values + "," + t ?? "";
            }
            return values;
        }
        #endregion
        #region 获取节点常量
        public static string GetCurrentNodeJb03()
        {
            string nodeid = UserRight.GetNodeId();

            // Returns the query text without running it. It names the same three IDs as slots 1 to
            // 3 of GetCurrentNodeContant, written without braces and further limited to SYSTEMID
            // '1011'.
            string sql = "SELECT DISTINCT cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c "
                + "ON cr.NODECONSTANTID = c.[ID] WHERE (cr.NODEID = '" + (nodeid ?? "").Replace("'", "''") + "') AND (c.SYSTEMID = '1011') "
                + "and (c.[ID]='763AF4F4-24A4-4C83-93E1-E78D8FF93585' or c.[ID]='7BE5BFF4-4FE2-4E93-AE93-A66C53AAA140' or "
                + "c.[ID]='5D08A23D-5B13-4EBE-B458-0D830064D939') ";
            return sql;
        }
        #endregion

        #region 将常量由 e5f7c39f-0fab-4c8f-a43f-e51cbeaa85dc,ce533f84-023f-47ee-9649-295cdd55c455 变为 '列值1','列值2'
        /// <summary>
        /// 将常量由 e5f7c39f-0fab-4c8f-a43f-e51cbeaa85dc,ce533f84-023f-47ee-9649-295cdd55c455 变为 '列值1','列值2'
        /// </summary>
        public static string GetConstantDBValue(string constant)
        {
            string t = "";
            // constant must not be null; an empty string returns "".
            if (constant.Length > 0)
            {
                string[] val = constant.Split(',');
                for (int i = 0; i < val.Length; i++)
                {
                    if (val[i] != "")
                    {
                        // Empty items are skipped: "x,,y" becomes 'x','y'.
                        t = t == "" ? "'" + val[i] + "'" : t + ",'" + val[i] + "'";
                    }
                }
            }
            return t;
        }
        #endregion
    }
}
