/*
 * Holds one expanded report cell and its links during calculation. A cell whose result is a list
 * is expanded into several cells collected in extCells, while a single result keeps extCells as
 * just this cell. Each expanded cell remembers the dataset Group or Row it came from. Cells that
 * take this one as left or top head are registered in leftSubCellList and topSubCellList, which
 * the lookup and expand methods search. setDSCurrent uses the stored Group and Row, together with
 * the head chains, to point the datasets' current group and row back at this cell's context.
 */
using System;
using System.Collections;
using com.fenterel.report.cellset;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine
{
	
	/// <summary> 扩展单元格类
	/// </summary>
	public class ExtCell2:ExtCell,ICloneable{
		public override System.Collections.IList getLeftSubCells(){
			return leftSubCellList;
		}
		
		public override System.Collections.IList getTopSubCells(){
			return topSubCellList;
		}
		
		public virtual void  setLeftSubCells(System.Collections.ArrayList list){
			leftSubCellList=list;
		}
		
		public virtual void  setTopSubCells(System.Collections.ArrayList list){
			topSubCellList=list;
		}

		/// <summary>
		/// Both sizes read 0 until a sub cell is registered, because the lists are created only
		/// when first needed.
		/// </summary>
		public override int LeftSubSize
		{
			get
			{
				return leftSubCellList==null?0:leftSubCellList.Count;
			}
        }

        public override int TopSubSize
        {
            get
            {
                return topSubCellList==null?0:topSubCellList.Count;
            }
        }

        public override ExtCell[] ExtCells
		{
			get
			{
				return extCells;
			}
			
			set
			{
				extCells=value;
			}
			
		}
		
		/// <summary>
		/// Plain index into the list; it throws if no sub cell was ever registered or the index is
		/// out of range.
		/// </summary>
		public override ExtCell getLeftSubCell(int index){
			return (ExtCell)leftSubCellList[index];
		}
		
		public override ExtCell getTopSubCell(int index){
			return (ExtCell)topSubCellList[index];
		}
		
		/// <summary>
		/// Creates the list on first use with capacity 10 and appends; the same cell can be added
		/// twice.
		/// </summary>
		protected internal override void  setLeftHead1(ExtCell sub){
			if (leftSubCellList==null){
				leftSubCellList=new System.Collections.ArrayList(10);
			}
			leftSubCellList.Add(sub);
		}
		
		protected internal override void  setTopHead1(ExtCell sub){
			if (topSubCellList==null){
				topSubCellList=new System.Collections.ArrayList(10);
			}
			topSubCellList.Add(sub);
		}
		
		public override int Position
		{
			get
			{
				// Gives the index of this cell among its expansion siblings, found by reference.
				// It is 0 with no expansion, and a SystemException is thrown when extCells is set
				// but does not contain this cell.
				if (extCells==null){
					return 0;
				}else{
					for(int i=0;i<extCells.Length;i++){
                        if(ReferenceEquals(this , extCells[i])){
							return i;
						}
					}
					throw new System.SystemException();
				}
			}
		}
		
		/// <summary>
		/// Returns 1 with no expansion because the cell then stands for itself, matching
		/// getExtCell(0) returning this.
		/// </summary>
		public override int extCellSize(){
			return extCells==null?1:extCells.Length;
		}
		
		public override ExtCell getExtCell(int index){
			if (extCells==null){
				if (index==0){
					return this;
				}else return null;
			}else if (index<0 || index>=extCells.Length){
				return null;
			}else return extCells[index];
		}
		
		/// <summary>
		/// Returns the sibling at position, or null when there is no expansion or position is
		/// outside 0..Length-1. Unlike getExtCell, a missing extCells does not fall back to this.
		/// </summary>
		protected internal override ExtCell getLeftHead1(int position){
			if (extCells==null){
				return null;
			}else if (position<0 || position>=extCells.Length){
				return null;
			}else return extCells[position];

		}
		
		protected internal override ExtCell getTopHead1(int position){
			if (extCells==null){
				return null;
			}else if (position<0 || position>=extCells.Length){
				return null;
			}else return extCells[position];

		}
		
		/// <summary>
		/// Finds the sub cell produced from the given template cell by comparing its engine.source
		/// by reference; gives null when there is no list or no match.
		/// </summary>
		public override ExtCell getLeftSubCell(ExtCell source){
			if (leftSubCellList==null){
				return null;
			}
			
			for (int i=0,u=leftSubCellList.Count;i<u;i++){
				ExtCell ex=(ExtCell) leftSubCellList[i];
				if (ReferenceEquals(ex.engine.source , source)){
					return ex;
				}
			}
			return null;
		}
		
		public override ExtCell getTopSubCell(ExtCell source){
			if (topSubCellList==null){
				return null;
			}

            for (int i = 0, u = topSubCellList.Count; i < u; i++)
            {
				ExtCell ex=(ExtCell) topSubCellList[i];
				if (ReferenceEquals(ex.engine.source , source)){
					return ex;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Works in two steps: finds the sub cell made from source, then returns that sub's sibling
		/// at position. leftSubCellList must exist.
		/// </summary>
		public virtual ExtCell getLeftSubCell(ExtCell source,int position){
			for (int i=0,u=leftSubCellList.Count;i<u;i++){
				ExtCell ex=(ExtCell) leftSubCellList[i];
				if (ReferenceEquals(ex.engine.source , source)){
					return ex.getLeftHead1(position);
				}
			}
			return null;
		}
		
		public virtual ExtCell getTopSubCell(ExtCell source,int position){
			for (int i=0,u=topSubCellList.Count;i<u;i++){
				ExtCell ex=(ExtCell) topSubCellList[i];
				if (ReferenceEquals(ex.engine.source , source)){
					return ex.getTopHead1(position);
				}
			}
            
			return null;
		}
		
		/// <summary>
		/// Grows every other registered left sub cell whose rows include cur by mergeInc rows; sub
		/// itself is skipped. The list must exist.
		/// </summary>
		protected internal override void  expandLeftHead1(ExtCell sub,ExtCell cur,int mergeInc){
			for (int i=0,u=leftSubCellList.Count;i<u;i++){
				ExtCell ex=(ExtCell) leftSubCellList[i];
				if (!ReferenceEquals(ex, sub) && ex.containRow(cur)){
					ex.expand(mergeInc,0);
				}
			}
		}
		
		/// <summary>
		/// Same as expandLeftHead1 but for top sub cells containing cur's column, grown by mergeInc
		/// columns.
		/// </summary>
		protected internal override void  expandTopHead1(ExtCell sub,ExtCell cur,int mergeInc){
			for (int i=0,u=topSubCellList.Count;i<u;i++){
				ExtCell ex=(ExtCell) topSubCellList[i];
				if (!ReferenceEquals(ex, sub) && ex.containCol(cur)){
					ex.expand(0,mergeInc);
				}
			}
		}
		
		public override System.Object Clone(){
			// The copy keeps the base fields but drops expansion siblings, sub cell lists and data
			// binding, so it shares none of them with the original.
			ExtCell2 cs2=(ExtCell2) base.Clone();
			cs2.extCells=null;
			cs2.leftSubCellList=null;
			cs2.topSubCellList=null;
			cs2.group=null;
			cs2.dsRow=null;
			return cs2;
		}
		
		public ExtCell2(ExtCellSet cs,int row,int col):base(cs,row,col){
		}
		
		public ExtCell2(ExtCellSet cs,int row,int col,bool isNullCell):base(cs,row,col,isNullCell){
		}
        
		internal ExtCell[] extCells;
		internal System.Collections.ArrayList leftSubCellList;
		internal System.Collections.ArrayList topSubCellList;
        
        //对应的Group
		internal Group group;
        
        //对应的数据集的一行
		internal Row dsRow;
		
		public override bool isDirectLeftHeadOf(ExtCell sub){
			// Needs both sides: sub names this as its left head, and this has sub registered.
			return ReferenceEquals(sub.leftHead , this) && (leftSubCellList!=null) && leftSubCellList.Contains(sub);
		}
		
		public override bool isDirectTopHeadOf(ExtCell sub){
            return ReferenceEquals(sub.topHead , this) && (topSubCellList!=null) && topSubCellList.Contains(sub);
		}
		
		/// <summary>
		/// Used while walking up the left head chain. A cursor is set only if none is set yet, so
		/// what the cell itself and nearer heads set wins over farther heads.
		/// </summary>
		protected internal override void  setDSCurrentLeftHead(){
			if (group!=null && group.DataSet.CurrentGroup==null){
				group.DataSet.CurrentGroup=group;
			}
			if (dsRow!=null && dsRow.DataSet.CurrentRow==null){
				dsRow.DataSet.CurrentRow=dsRow;
			}
		}
        
		/// <summary>
		/// For top heads the group is always applied, combined through cross with the dataset's
		/// current group so the left-side grouping also takes part. The row still only fills an
		/// empty cursor.
		/// </summary>
		protected internal override void  setDSCurrentTopHead(){
			if (group!=null){
				Group g=group.DataSet.CurrentGroup;
				if (g!=null){
					g=g.cross(group);
				}else{
					g=group;
				}
				g.DataSet.CurrentGroup=g;
			}
            
			if (dsRow!=null && dsRow.DataSet.CurrentRow==null){
				dsRow.DataSet.CurrentRow=dsRow;
			}
		}
		
		public override void  setDSCurrent(){
			// Order matters: reset all cursors, set this cell's own group and row, walk the left
			// head chain, then walk the top head chain so cross sees the left grouping, and
			// finally let the cell set finish.
			engine.cs.resetDSCurrent();
			if (group!=null){
				group.DataSet.CurrentGroup=group;
			}
			if (dsRow!=null){
				dsRow.DataSet.CurrentRow=dsRow;
			}
			ExtCell head=leftHead;
			while (head!=null){
				head.setDSCurrentLeftHead();
				head=head.leftHead;
			}
			head=topHead;
			while (head!=null){
				head.setDSCurrentTopHead();
				head=head.topHead;
			}
			engine.cs.setDSCurrent();
		}
		
		protected internal override void  prepareCalculate1(){
			// Chooses a direction only while extensible is still the default, based on which heads
			// are the corner cell (0,0). Left head the corner and top head not gives horizontal;
			// neither head the corner gives none; any case with the top head as the corner gives
			// vertical.
			if (!CellPropertyDefine.CEX_DEFAULT.Equals(this.engine.extensible))
                return;
			ExtCell topLeftCell=engine.cs.getCell(0,0);
		
		    if (ReferenceEquals(leftHead, topLeftCell) && !ReferenceEquals(topHead, topLeftCell))
		    {
		        engine.extensible=CellPropertyDefine.CEX_HORIZONTAL;
		    }else if(!ReferenceEquals(leftHead, topLeftCell) && !ReferenceEquals(topHead,topLeftCell))
		    {
		        engine.extensible=CellPropertyDefine.CEX_NONE;
		    }else{
		        engine.extensible=CellPropertyDefine.CEX_VERTICAL;
		    }
		}
		
		protected internal override void  calculate1(Object result){
			// A list result other than byte[], which is also an IList, expands into one cell per
			// element; any other result stays a single cell.
			if (result is System.Collections.IList && !(result is byte[])){
				System.Collections.IList list=(System.Collections.IList) result;
				int size=list.Count;
				// An empty list clears the value and does not expand, leaving extCells unchanged.
				if (size==0){
					cellValue=null;
				}else{
					// Values and display text are worked out before expanding, because
					// calcDispValue briefly rebinds this cell to each element.
					Object[] cellvalues=new Object[size];
					Object[] dispvalues=new Object[size];
					for (int i=0;i<size;i++){
						Object obj=list[i];
						cellvalues[i]=Variant2.getValue(obj);
						dispvalues[i]=calcDispValue(obj);
					}
                    
					// Any direction other than vertical expands by columns. The loop below relies
					// on extendRow or extendCol having filled extCells with size cells.
					int extType=Extensible;
					if (CellPropertyDefine.CEX_VERTICAL.Equals(extType)){
						//垂直扩展
						engine.cs.extendRow(this,size);
					}else{
						//水平扩展
						engine.cs.extendCol(this,size);
					}
					for (int i=0;i<size;i++){
						extCells[i].cellValue=cellvalues[i];
						if (dispvalues[i]!=null){
							Object type=extCells[i].getPropValue(CellPropertyDefine.CELL_DATA_TYPE);
							// Display text is stored only for cells with no data type or the text
							// type.
							if (type==null || CellPropertyDefine.CDT_TEXT.Equals(type)){
								extCells[i].setPropResult(4105,dispvalues[i]);
							}
						}
                        
						Object res=list[i];
						if (res is Row){
							((ExtCell2) extCells[i]).dsRow=(Row) res;
						}else if (res is Group){
							// A Group binds both the group and its first row, when it has rows.
							Group g=(Group) res;
							((ExtCell2) extCells[i]).group=g;
							if (g.RowCount>0){
								((ExtCell2) extCells[i]).dsRow=g.getRow(0);
							}
						}
					}
				}
			}else{
				cellValue=Variant2.getValue(result);
				Object type=getPropValue(CellPropertyDefine.CELL_DATA_TYPE);
				if (type==null || CellPropertyDefine.CDT_TEXT.Equals(type)){
					setPropResult(4105,calcDispValue(result));
				}
				extCells=new ExtCell[]{this};
				if (result is Row){
					dsRow=(Row) result;
				}else if (result is Group){
					group=(Group) result;
					if (group.RowCount>0){
						dsRow=group.getRow(0);
					}
				}
			}
		}
		
        protected internal override string calcDispValue(Object result)
        {
            // A null format from calcDispValue1 means there is no display text. The value, group,
            // row and dataset cursors are pointed at result while calcDispValue2 runs. The finally
            // block restores the three fields even on an exception, but the dataset cursors keep
            // the values set here.
            String format = calcDispValue1();
            if (format == null) return null;

            Object oldValue = this.cellValue;
            Group oldGroup = this.group;
            Row oldRow = this.dsRow;
            try
            {
                this.cellValue = Variant2.getValue(result);
                if (result is Group)
                {
                    this.group = (Group)result;
                }
                if (result is Row)
                {
                    this.dsRow = (Row)result;
                }
                if (this.group != null)
                {
                    this.group.DataSet.CurrentGroup = this.group;
                }
                if (this.dsRow != null)
                {
                    this.dsRow.DataSet.CurrentRow = this.dsRow;
                }
                format = calcDispValue2(format);
            }
            finally
            {
                this.cellValue = oldValue;
                this.group = oldGroup;
                this.dsRow = oldRow;
            }
            return format;
        }
		
		//清除和数据集相关的引用
		public override void  clearDSRef(){
			group=null;
			dsRow=null;
		}
		
		//清除和cellset相关的引用，主要是防止不必要的信息被序列化
        public override void clearCellRef()
        {
            // group and dsRow are left alone here and are cleared by clearDSRef.
            this.engine.source = null;
            leftHead = null;
            topHead = null;
            extCells = null;
            leftSubCellList = null;
            topSubCellList = null;
		}
	}
}
