/*
 * Converts a report grid between CellSet and ExtCellSet in both directions. Going to ExtCellSet,
 * it first copies certain properties from the far edges of each merged area into that area's first
 * cell in the source. It then gives each cell's value and expression maps to a new or existing
 * ExtCell and removes cells that ecs reports as merged. Going back, it writes each ExtCell's
 * property table into the CellSet, and for merged cells re-applies chosen properties on sides that
 * border an empty, merged or outer cell.
 */
using System;
using com.fenterel.report.cellset;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine {
    /// <summary>
    /// <p>描述:用于实现CellSet和ExtCellSet的转换</p>
    /// </summary>
    internal class CellSetTransfer{
        /**
         *返回扩展的结构，即把CellSet转换成ExtCellSet
         */
        public static ExtCellSet transfer(CellSet cs ,ExtCellSet ecs){
            // A null target returns null; unlike the reverse direction, no new set is created.
            if(ecs == null)
                return null;

            CellSetParser csp = new CellSetParser(cs);

            ecs.RowSize = cs.Row;
            ecs.ColSize = cs.Column;

            Object obj =cs.getPropertyValue(0,0,(short)1108);
            ecs.NewInput=cs.NewInputVersion;
            
            // Property 1108 of cell (0,0) is cast directly, so when present it must be a string.
            if(obj!=null) ecs.SubRptList = new SubRptList(((String)(obj)));
            for(int i=0,rows=cs.Row;i<rows;i++){
                for (int j=0,cols=cs.Column;j<cols;j++){
                    // This runs before the cell's maps are read below, so the copied values reach
                    // the ExtCell. The first three codes come from the merge's last column in the
                    // same row, and the other three from its last row in the same column; cs
                    // itself is modified.
                    if(csp.isMergedFirstCell(i,j)){
                        int er=csp.getMergedEndRow(i,j)    ;
                        int ec=csp.getMergedEndCol(i,j);
                        short pro = 0;
                        pro = 4406;
                        cs.setPropertyValue(i,j,pro,cs.getPropertyValue(i,ec,pro));
                        pro = 4404;
                        cs.setPropertyValue(i,j,pro,cs.getPropertyValue(i,ec,pro));
                        pro = 4405;
                        cs.setPropertyValue(i,j,pro,cs.getPropertyValue(i,ec,pro));
                        pro = 4412;
                        cs.setPropertyValue(i,j,pro,cs.getPropertyValue(er,j,pro));
                        pro = 4410;
                        cs.setPropertyValue(i,j,pro,cs.getPropertyValue(er,j,pro));
                        pro = 4411;
                        cs.setPropertyValue(i,j,pro,cs.getPropertyValue(er,j,pro));
                    }

                    Cell cell =cs.getCell(i,j);
                    ExtCell ecell= ecs.getCell(i,j);
                    if(cell!=null){
                        if(i == 0 && j == 0){
                            Object temp = null;
                            temp = cell.getValue(1101);
                            if (temp != null) ecs.reportType = temp;
                            temp = cell.getValue(1109);
                            // drillable becomes true only when the stored value equals boolean
                            // true; any other non-null value sets it false.
                            if (temp != null) ecs.drillable = true.Equals(temp);
                        }
                        if(ecell==null) ecell = ecs.newCell(i,j);
                        ecell.PropValueTable = cell.getValuesMap();
                        ecell.PropExpTable = cell.getExpressionsMap();
                        // Merged cells are removed after their maps are assigned, and
                        // addMergedCells is called once after every cell has been visited.
                        if(ecs.isMerged(i,j)){
                            ecs.remove(i,j);
                        }
                    }
                }
            }
            ecs.addMergedCells();
            return ecs;
        }


      /*把ExtCellSet转换成CellSet
       */
        public static CellSet transfer(ExtCellSet ecs ,CellSet cs) {
          return transfer(ecs,cs,false);
        }

        public static CellSet transfer(ExtCellSet ecs ,CellSet cs, bool only) {
            int rows=ecs.RowSize;
            int cols=ecs.ColSize ;
            // A null target is created with the ExtCellSet's row and column counts.
            if(cs==null){
                cs=new CellSet(rows,cols);
            }
            for(int row=0;row<rows;row++ ){
                for(int col=0;col<cols;col++){
                    ExtCell cell = ecs.getCell(row,col);

                    if (cell != null) {
                        if(!ecs.isMerged(row,col)){
                            cs.setPropertyValueMap(row,col,cell.PropTable);
                        }
                        else{
                            ShortMap pt = cell.PropTable;
                            // Iterating from the end keeps indexes valid while remove shifts later
                            // entries down; codes 4102 and 4105 are dropped from a merged cell's
                            // table.
                            for(int i = pt.size() -1 ; i >= 0 ; i--){
                                short key = pt.getKey(i);
                                if (key == 4102 || key == 4105){
                                  pt.remove(key);
                                }
                            }
                            cs.setPropertyValueMap(row,col,pt);

                            short pro = 4103;
                            // Each edge test re-applies three of the cell's own values. Rows 0 and
                            // 1 always count as a top edge, as do cells whose upper neighbour is
                            // empty or merged; the left test works the same way on columns.
                            if(row<=1||ecs.getCell(row-1,col)==null||ecs.isMerged(row-1,col)){
                                pro = 4407;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4409;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4408;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                            }
                            if(col<=1||ecs.getCell(row ,col -1)==null||ecs.isMerged(row ,col -1)){
                                pro = 4401;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4403;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4402;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                            }
                            // Bottom and right edges count for the last row or column, or when the
                            // neighbour is empty; a merged neighbour does not count here.
                            if(row + 1==ecs.RowSize||ecs.getCell(row + 1,col)==null){
                                pro = 4410;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4412;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4411;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                            }
                            if(col + 1==ecs.ColSize||ecs.getCell(row,col + 1)==null) {
                                pro = 4404;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4406;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                                pro = 4405;
                                cs.setPropertyValue(row,col,pro,cell.getPropValue(pro));
                            }
                        }
                    }
                    // With only set, each ExtCell is cleared from ecs after it is copied, so ecs
                    // is emptied as the CellSet is built.
                    if(only){
                        ecs.setCell(row,col,null);
                    }
                }
            }
            return cs;
        }
        public CellSetTransfer() {
        }
   }
}
