/*
 * Keeps an ordered list of update definitions. Each definition is a SegmentSet built with ';',
 * parsed from a string whose groups are separated by the '\0' character. Callers address a
 * definition by its list index. The getters and setters read and write the keys name, ds, tbl,
 * keyCol, keyValue, updateCol and updateValue on the SegmentSet returned by getUpdate. ToString
 * joins the groups back with '\0', in the form the constructor reads.
 */
namespace com.fenterel.report.input
{
	using System;
	using System.Collections;
	using com.fenterel.bases.util;
	/// <summary>
	/// 已不用。从2.2版起，更新属性格式定义为：
	/// name=更新名称；ds=数据源名；tbl=表名；keyCol=关键列名；keyValue=关键值；updateCol=更新列名；updateValue=更新值；结束符为分号(“;”)
	/// </summary>
	public class UpdateProp
	{
		private ArrayList sqls=new ArrayList();

		//updateProp : name=更新名称,ds=数据源,tbl=表名,keyCol=关键列名,updateCol=更新列名;结束符为分号(“;”)
		public UpdateProp(string prop)
		{
			// A null or blank string leaves the list empty, so UpdateCount is 0.
			if(prop!=null&&prop.Trim().Length>0)
			{
				ArgumentTokenizer temp = new ArgumentTokenizer(prop , '\0');         //groupbox分开
				while(temp.hasMoreTokens())
				{
					string onegroup = temp.nextToken();
					// Blank groups, such as the text between two consecutive separators, are
					// skipped and take no index.
					if(onegroup == null || onegroup.Trim().Length == 0) continue;
					com.fenterel.bases.util.SegmentSet ss = new com.fenterel.bases.util.SegmentSet(onegroup, true, ';', true);									//groupbox各个属性分开
					sqls.Add(ss);
				}
			}
		}
		
		public virtual int UpdateCount
		{
			 get
			{
				return sqls.Count;
			}
				 
		}
		public virtual int appendUpdate()
		{
			com.fenterel.bases.util.SegmentSet ss = new com.fenterel.bases.util.SegmentSet("",true,';',true);
			sqls.Add(ss);
			// Returns the new entry's index: with two entries already present it returns 2.
			return (sqls.Count)-1;
		}

		public virtual void removeUpdate(int index)
		{
			// Later entries shift down by one, so any index a caller holds past this point now
			// names a different entry.
			sqls.RemoveAt(index);
		}


		public virtual com.fenterel.bases.util.SegmentSet getUpdate(int index)
		{
			// An index outside 0..UpdateCount-1 makes the ArrayList throw
			// ArgumentOutOfRangeException, and so does every getter and setter below.
			com.fenterel.bases.util.SegmentSet ss = (com.fenterel.bases.util.SegmentSet)sqls[index];
			return ss;
		}


		public virtual string getName(int index)
		{
			return  getUpdate(index).get_Renamed("name");
		}

		public virtual string getTableName(int index)
		{
			return  getUpdate(index).get_Renamed("tbl");
		}

		public virtual string getKeyCol(int index)
		{
			return  getUpdate(index).get_Renamed("keyCol");
		}

		public virtual string getKeyValue(int index)
		{
			return  getUpdate(index).get_Renamed("keyValue");
		}

		public virtual string getUpdateCol(int index)
		{
			return  getUpdate(index).get_Renamed("updateCol");
		}

		public virtual string getUpdateValue(int index)
		{
			return  getUpdate(index).get_Renamed("updateValue");
		}

		public virtual string getDataSource(int index)
		{
			return  getUpdate(index).get_Renamed("ds");
		}

		public virtual void setName(int index,string name)
		{
			getUpdate(index).put("name",name);
		}

		public virtual void setTableName(int index,string tbl)
		{
			getUpdate(index).put("tbl",tbl);
		}

		public virtual void setKeyCol(int index,string keyCol)
		{
			getUpdate(index).put("keyCol",keyCol);
		}

		public virtual void setKeyValue(int index,string keyValue)
		{
			getUpdate(index).put("keyValue",keyValue);
		}

		public virtual void setUpdateCol(int index,string updateCol)
		{
			getUpdate(index).put("updateCol",updateCol);
		}

		public virtual void setUpdateValue(int index,string updateValue)
		{
			getUpdate(index).put("updateValue",updateValue);
		}

		public virtual void setDataSource(int index,string ds)
		{
			getUpdate(index).put("ds",ds);
		}

		public override string ToString() {
			string buf="";
			for (int i=0; i<UpdateCount; i++) {
                // The separator goes only between groups: groups A and B give A, then '\0', then
                // B, with nothing at the end.
                if (buf.Length > 0) buf = buf + '\0';
				buf=buf + getUpdate(i).toString(";");
			}

			return buf.ToString();
		}

	}
}
