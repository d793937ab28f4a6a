/*
 * Reads and writes zb02 unit rows for the unit list and for the up/down move. GetMinDmcod finds
 * the starting unit for the current node, and GetAllNode loads one level of the org or unit tree.
 * GetPreUnits and GetNextUnits find a unit's neighbor in that list, and updateInpfrq then writes
 * the swapped inpfrq values back one row at a time. Update rewrites every editable column of a
 * single row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class ZB02Dao
    {
        private static string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
        private static string unitright = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();

        /// <summary>
        /// Returns at most one DataRow: the unit under the current node whose zb02_hiber
        /// dmparentlev is '0', taken first by bjxb0114 and then by inpfrq, with b00 as dmcod, b0101
        /// as dmcpt and BJXB0114 as Guikou. The list is empty when the node has no such unit.
        /// </summary>
        public IList GetMinDmcod()
        {
            string sql = "select distinct top 1  b01.b00 as dmcod ,b01.b0101 as dmcpt,b01.BJXB0114 as Guikou,zb02.dmlevcod,zb02.inpfrq from b01 inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod inner join b01_node_R bn on b01.b00=bn.b00 and bn.NodeID='" + nodeid + "' where s.dmparentlev='0' order by b01.bjxb0114,zb02.inpfrq";
            DataTable temdataTable = DataSource.ExecuteQuery(sql);
           
            int totalcount = temdataTable.Rows.Count;
            IList returnValue = new System.Collections.ArrayList(totalcount);

            for (int i = 0; i < totalcount; i++)
            {
                returnValue.Add(temdataTable.Rows[i]);
            }
            return returnValue;
        }

        /// <summary>
        /// Delegates by tree type. "1" reads the org tree through NewOrgTreeDAO, passing nodetype,
        /// unitsId, dw, a fixed "0" and the node id. "2" reads the unit tree through NewDWTreeDAO,
        /// starting from dw. Any other tree type returns null, and the node id is read for the
        /// current user on each call.
        /// </summary>
        public IList GetAllNode(string unitsId, string nodetype, string dw,string treetype)
        {
            NewOrgTreeAction orgTreeAction = new NewOrgTreeAction();
            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();

            IList objects=null;
            if (treetype == "1")
            {
                NewOrgTreeDAO dao1 = new NewOrgTreeDAO();
                objects = dao1.GetSubNode(nodetype, unitsId, dw, "0", nodeid,"");
            }
            else if(treetype=="2")
            {
                NewDWTreeDAO dao2 = new NewDWTreeDAO();
                objects = dao2.GetSubNode(nodetype, dw, nodeid, "");
            }

            return objects;
        }
        /// <summary>
        /// Returns the list unchanged and sets total to its count.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total,  IList ret)
        {
            total = ret.Count;
            return ret;
        }

        public IList GetPageZb02Sort(int pageno, int pagesize, ref int total, string orderby, IList ret)
        {
             DataTable newDt = new DataTable();
            for (int i = 0; i < ret.Count; i++)
            {
                DataRow dr = (DataRow)ret[i];
                newDt.Rows.Add( dr );
            }
            DataView dv=new DataView(newDt,"",newDt.Columns.Count == 0 ? "" : orderby,DataViewRowState.CurrentRows);

            IList objects = new System.Collections.ArrayList(dv.Count);
            for (int i = 0; i < dv.Count;  i++)
            {
                DataRowView dr = dv[i];
                objects.Add(dr);
            }
            total = objects.Count;
            return objects;
        }



        /// <summary>
        /// Loads the zb02 row with that dmcod, or returns null when there is none.
        /// </summary>
        public ZB02 GetZb02(string id)
        {
            string sql = "select * from zb02 where dmcod='" + SqlText(id) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            ZB02 r = null;
            if (dt.Rows.Count > 0)
            {
                DataRow dataRow = dt.Rows[0];

                r = new ZB02(dataRow);
            }
            return r;
        }
        //查找是否有上一单位
        public ZB02 GetPreUnits(ZB02 p, IList list)
        {
            // Finds p by dmcod in the list and returns the entry before it as a new ZB02 holding
            // only its dmcod and inpfrq. A unit at index 0, or one not found, gives null.
            int j = 0;
            for (int i = 0; i < list.Count; i++)
            {
                NewOrgTree o = (NewOrgTree)list[i];
                if ((o.DmCod ?? "") == p.Dmcod)
                {
                    j = i;
                    break;
                }
            }

            ZB02 r = null;
            if ((j < list.Count) && ((j - 1) >= 0))
            {
                NewOrgTree o = (NewOrgTree)list[j - 1];
                string dmcod = o.DmCod ?? "";
                // InpFrq goes through Convert.ToInt16, so an empty value throws a FormatException
                // and one above 32767 throws an OverflowException.
                int inpfrq = System.Convert.ToInt16(o.InpFrq ?? "");
                r = new ZB02(dmcod, inpfrq);
            }
            return r;
        }
        //查找是否有下一单位
        public ZB02 GetNextUnits(ZB02 p, IList list)
        {
            // Does the same scan as GetPreUnits but returns the entry after the match; a match at
            // the last index gives null.
            int j = 0;
            for (int i = 0; i < list.Count; i++)
            {
                NewOrgTree o = (NewOrgTree)list[i];
                if ((o.DmCod ?? "") == p.Dmcod)
                {
                    j = i;
                    break;
                }
            }

            ZB02 r = null;
            if ((j + 1) < list.Count)
            {
                NewOrgTree o = (NewOrgTree)list[j + 1];
                string dmcod = o.DmCod ?? "";
                int inpfrq = System.Convert.ToInt16(o.InpFrq ?? "");
                r = new ZB02(dmcod, inpfrq);
            }
            return r;
        }

        public void updateInpfrq(ZB02 dw, string id)
        {
            // InpFrq is numeric and is written unquoted; the row is chosen by id, not by dw.Dmcod.
            string sqlString = "update zb02 set inpFrq=" + dw.InpFrq + " where dmcod='" + SqlText(id) + "'";
            try
            {
                DataSource.ExecuteNonQuery(sqlString);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        public void Update(ZB02 table, string id)
        {
            // IsCanUse is stored as 1 when its text is "true" in any letter case (a bool true
            // prints "True") and as 0 otherwise.
            string isCanUse = table.IsCanUse.ToString().ToLower() == "true" ? "1" : "0";
            // InpFrq, YesPrv and Attribute are numeric and go in unquoted, while the text columns
            // go through SqlText.
            string sql = "update zb02 set DmGrp='" + SqlText(table.DmGrp) + "',DmCpt='" + SqlText(table.DmCpt)
               + "',DmLevCod='" + SqlText(table.DmLevCod) + "',DmAbr1='" + SqlText(table.DmAbr1) + "',DmAbr2='" + SqlText(table.DmAbr2)
               + "',InpAbr='" + SqlText(table.InpAbr) + "',DmHnd='" + SqlText(table.DmHnd)
               + "',inpFrq=" + table.InpFrq + ",YesPrv=" + table.YesPrv + ",Attribute=" + table.Attribute
               +",IsCanUse="+isCanUse+ " where dmcod='" + SqlText(id) + "'";

            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

    }
}
