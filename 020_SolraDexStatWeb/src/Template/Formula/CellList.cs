/*
 * CellList collects cells and indexes them by "row,col" text, so callers can test for and fetch a
 * position by integer coordinates. Marge appends every cell to the list, while the index keeps
 * only the last cell for a repeated position. It returns the whole collected list rather than its
 * input.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace SolraDex.Stat.Web.Template.Formula
{
    public class CellList
    {
        IList<Cell> list;
        Hashtable ht = new Hashtable();
        public CellList()
        {
            list = new List<Cell>();
        }
        public IList<Cell> Marge(IList<Cell> list)
        { 
            foreach (Cell item in list)
            {
                ht[ item.RowID + "," + item.ColID] = item;
                this.list.Add(item);
            }
            return this.list;
        }
        /// <summary>
        /// The key is built from the integers, so a cell is found only when its RowID and ColID
        /// text is the plain decimal form, e.g. "3" but not "03".
        /// </summary>
        public bool Contains(int x, int y)
        {
            string key = x + "," + y;
            return ht.Contains(key);
        }
        public Cell Get(int x, int y)
        {
            string key = x + "," + y;
            // Returns null when no cell sits at the position.
            return ht[key ] as Cell;
        }
        public IList<Cell> Cells
        {
            get
            {
                return list;
            }
        }
    }
}
